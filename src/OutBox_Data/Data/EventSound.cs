public class EventSound : AbstractLoopSound
{
	public string playSoundEvent;

	public AbstractInteractiveState.OperatedOperation[] operations;

	public override void Play()
	{
	}

	public override void Loop()
	{
	}

	public override void Stop()
	{
	}

	public void PlaySound()
	{
		bool flag = true;
		if (this.operations != null)
		{
			AbstractInteractiveState.OperatedOperation[] array = this.operations;
			for (int i = 0; i < array.Length; i++)
			{
				AbstractInteractiveState.OperatedOperation operatedOperation = array[i];
				if (!operatedOperation.IsValid())
				{
					flag = false;
				}
			}
		}
		if (flag)
		{
			this.PlaySound(this.playSoundEvent);
		}
	}
}

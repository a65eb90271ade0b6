/// <summary>
/// Each PlaySound call posts the event when all configured operations report valid, or when none
/// are set. Play, Loop and Stop do nothing.
/// </summary>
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
		bool conditionsValid = true;
		if (this.operations != null)
		{
			foreach (AbstractInteractiveState.OperatedOperation operatedOperation in this.operations)
			{
				if (!operatedOperation.IsValid())
				{
					conditionsValid = false;
				}
			}
		}
		if (conditionsValid)
		{
			this.PlaySound(this.playSoundEvent);
		}
	}
}

/// <summary>
/// Posts the event at soundId through the base routing; ids at or past the list length are ignored,
/// and the other methods do nothing.
/// </summary>
public class AnimationEventsSound : AbstractLoopSound
{
	public string[] playSoundEvents;

	public override void Play()
	{
	}

	public override void Loop()
	{
	}

	public override void Stop()
	{
	}

	public void PlaySound(int soundId)
	{
		if (soundId < this.playSoundEvents.Length)
		{
			string playSoundEvent = this.playSoundEvents[soundId];
			this.PlaySound(playSoundEvent);
		}
	}

	public void StopAction()
	{
	}
}

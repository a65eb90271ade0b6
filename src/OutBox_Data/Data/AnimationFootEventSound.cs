/// <summary>
/// Posts its one event through the base routing on each FootStep call; every other method is empty.
/// </summary>
public class AnimationFootEventSound : AbstractLoopSound
{
	public string playSoundEvent;

	public override void Play()
	{
	}

	public override void Loop()
	{
	}

	public override void Stop()
	{
	}

	public void FootStep()
	{
		this.PlaySound(this.playSoundEvent);
	}

	public void StopAction()
	{
	}
}

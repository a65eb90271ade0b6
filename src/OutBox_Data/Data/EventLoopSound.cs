/// <summary>
/// Posts the start event once and the stop event once; playSound guards both, so repeated PlaySound
/// or StopSound calls post nothing. Play and Loop are empty.
/// </summary>
public class EventLoopSound : AbstractLoopSound
{
	public string playSoundEvent;

	public string stopSoundEvent;

	public override void Play()
	{
	}

	public override void Loop()
	{
	}

	public override void Stop()
	{
		if (this.playSound)
		{
			this.PlaySound(this.stopSoundEvent);
			this.playSound = false;
		}
	}

	public void PlaySound()
	{
		if (!this.playSound)
		{
			this.PlaySound(this.playSoundEvent);
			this.playSound = true;
		}
	}

	public void StopSound()
	{
		this.Stop();
	}
}

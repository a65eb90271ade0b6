/// <summary>
/// Play posts the loop event. Each Loop sends the place controller's wind force to wind_force on
/// this object, even for a global sound. Stop posts the stop event only after Play.
/// </summary>
public class WindLoopSound : AbstractLoopSound
{
	public string playSoundEvent;

	public string stopSoundEvent;

	public override void Play()
	{
		this.PlaySound(this.playSoundEvent);
		this.playSound = true;
	}

	public override void Loop()
	{
		SoundUtils.SetRTPCValue("wind_force", GameController.GetInstance().GetPlaceController().GetWindForceSound(), base.gameObject);
	}

	public override void Stop()
	{
		if (this.playSound)
		{
			this.PlaySound(this.stopSoundEvent);
			this.playSound = false;
		}
	}
}

/*
 * Base for sound components that start, loop and stop events. Init clears the playing flag and
 * gives a non-global sound its own AkGameObj. PlaySound sends an event either to the global player
 * or to this object.
 */
using UnityEngine;

public abstract class AbstractLoopSound : MonoBehaviour
{
	public bool isGlobalSound;

	protected bool playSound;

	public void Init()
	{
		this.playSound = false;
		// The component is added only when missing, so calling Init twice does not add a second
		// one.
		if (!this.isGlobalSound && base.GetComponent<AkGameObj>() == null)
		{
			base.gameObject.AddComponent<AkGameObj>().isEnvironmentAware = false;
		}
	}

	protected void PlaySound(string playSoundEvent)
	{
		if (this.isGlobalSound)
		{
			GameController.GetInstance().PlayGlobalSound(playSoundEvent, false);
		}
		else
		{
			SoundUtils.PostEvent(playSoundEvent, base.gameObject);
		}
	}

	public abstract void Play();

	public abstract void Loop();

	public abstract void Stop();
}

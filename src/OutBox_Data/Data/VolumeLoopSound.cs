/*
 * Starts and stops a loop event while driving a volume RTPC from the inspector value. Play and
 * Stop force the RTPC to 0 before posting. Loop sends the volume only when it differs from the
 * last value sent. A global sound targets GameController's soundObject instead of this object.
 */
using System;
using UnityEngine;

public class VolumeLoopSound : AbstractLoopSound
{
	public string playSoundEvent;

	public string stopSoundEvent;

	public string volumeRTPC;

	[Range(0f, 100f)]
	public float volume;

	private float previousVolume;

	public override void Play()
	{
		this.UpdateVolume(0f, true);
		if (!this.playSound)
		{
			this.PlaySound(this.playSoundEvent);
			this.playSound = true;
		}
	}

	public override void Loop()
	{
		this.UpdateVolume(this.volume, false);
	}

	public override void Stop()
	{
		this.UpdateVolume(0f, true);
		if (this.playSound)
		{
			this.PlaySound(this.stopSoundEvent);
			this.playSound = false;
		}
	}

	private void UpdateVolume(float newVolume, bool force)
	{
		if (force || this.previousVolume != newVolume)
		{
			this.previousVolume = newVolume;
			if (this.isGlobalSound)
			{
				SoundUtils.SetRTPCValue(this.volumeRTPC, newVolume, GameController.GetInstance().soundObject);
			}
			else
			{
				SoundUtils.SetRTPCValue(this.volumeRTPC, newVolume, base.gameObject);
			}
		}
	}
}

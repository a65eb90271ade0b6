/*
 * Plays a loop while every configured operation is valid and, if speedRoot is set, while that
 * transform moves; the speed goes to an RTPC. Play sets the reference position and runs Loop once,
 * and Loop is then called again for each update.
 */
using UnityEngine;

public class ConditionLoopSound : AbstractLoopSound
{
	public string playSoundEvent;

	public string stopSoundEvent;

	public AbstractInteractiveState.OperatedOperation[] operations;

	public Transform speedRoot;

	public string speedRPTC;

	public float speedRate;

	private Vector3 initPosition;

	public override void Play()
	{
		if (this.speedRoot != null)
		{
			this.initPosition = this.speedRoot.transform.position;
		}
		this.Loop();
	}

	public override void Loop()
	{
		bool shouldPlay = true;
		float speed;
		if (this.speedRoot == null)
		{
			speed = 1f;
		}
		else
		{
			// Distance since the last sample, scaled per second and clamped to 0–100. Example:
			// 0.01 moved over 0.02 s with speedRate 1 gives 0.01 × 100 × 1 / 0.02 = 50.
			speed = Mathf.Clamp(Vector3.Distance(this.speedRoot.transform.position, this.initPosition) * 100f * this.speedRate / Time.deltaTime, 0f, 100f);
		}
		if (speed > 0f)
		{
			if (this.operations != null)
			{
				foreach (AbstractInteractiveState.OperatedOperation operatedOperation in this.operations)
				{
					if (!operatedOperation.IsValid())
					{
						shouldPlay = false;
					}
				}
			}
		}
		else
		{
			shouldPlay = false;
		}
		if (shouldPlay != this.playSound)
		{
			if (this.playSound)
			{
				this.Stop();
			}
			else
			{
				this.PlaySound(this.playSoundEvent);
				this.playSound = true;
			}
		}
		if (this.speedRoot != null && this.playSound)
		{
			SoundUtils.SetRTPCValue(this.speedRPTC, speed, base.gameObject);
			// The reference position advances only while playing, so movement made while stopped
			// adds up into the next sample.
			this.initPosition = this.speedRoot.transform.position;
		}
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

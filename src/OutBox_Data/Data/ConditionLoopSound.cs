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
		bool flag = true;
		float num;
		if (this.speedRoot == null)
		{
			num = 1f;
		}
		else
		{
			num = Mathf.Clamp(Vector3.Distance(this.speedRoot.transform.position, this.initPosition) * 100f * this.speedRate / Time.deltaTime, 0f, 100f);
		}
		if (num > 0f)
		{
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
		}
		else
		{
			flag = false;
		}
		if (flag != this.playSound)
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
			SoundUtils.SetRTPCValue(this.speedRPTC, num, base.gameObject);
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

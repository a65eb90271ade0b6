/*
 * Counts time from Init or Resume and reads 1 once targetTime is reached. Example: a target of 2
 * with 0.5 s frames reads 1 after four Loops, after which accumulation stops. A target of 0 or
 * less reads 1 immediately.
 */
using UnityEngine;

public class TimeCounter : AbstractOperated
{
	public float targetTime;

	private float timeFromStart;

	#region AbstractOperated implementation

	public override void Init ()
	{
		this.timeFromStart = 0f;
	}

	public override void Resume ()
	{
		this.timeFromStart = 0f;
	}

	public override void Loop ()
	{
		if (this.timeFromStart < this.targetTime)
			this.timeFromStart += Time.deltaTime;
	}

	public override void LateLoop ()
	{
	}

	public override void PhysicLoop ()
	{
	}

	public override bool IsOnAction ()
	{
		return false;
	}

	public override bool IsCinematic ()
	{
		return false;
	}

	public void ForceState (int newState)
	{
	}

	public override int GetState ()
	{
		return this.timeFromStart < this.targetTime ? 0 : 1;
	}

	public override int GetNbState ()
	{
		return 2;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}

	#endregion
}

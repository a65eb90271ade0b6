/*
 * ShowRock disables the hit collider and starts a countdown that turns it on when it expires.
 * HideRock disables it and cancels the countdown. Loop sets the countdown length from the frame
 * rate and advances it.
 */
using UnityEngine;

public class RockDisplayer : AbstractOperated
{
	public BoxCollider hitCollider;
	private float switchTimeLeft;
	private float switchTimeTarget;

	#region AbstractOperated implementation

	public override void Init ()
	{
		this.hitCollider.enabled = false;
		this.switchTimeLeft = 0f;
		this.switchTimeTarget = 0f;
	}

	public override void Resume ()
	{
		this.hitCollider.enabled = false;
		this.switchTimeLeft = 0f;
		this.switchTimeTarget = 0f;
	}

	public override void Loop ()
	{
		// At 120 fps, 1/deltaTime is 120, so the target is 0.001*60 = 0.06 s; at 60 fps or slower
		// the value is zero or less and clamps to 0.001 s.
		this.switchTimeTarget = Mathf.Clamp (0.001f * (1f / Time.deltaTime - 60f), 0.001f, 1f);
		if (this.switchTimeLeft > 0f) {
			this.switchTimeLeft -= Time.deltaTime;
			if (this.switchTimeLeft <= 0f) {
				this.switchTimeLeft = 0f;
				// Toggles rather than sets; because ShowRock disabled it first, this turns the
				// collider on.
				this.hitCollider.enabled = !this.hitCollider.enabled;
			}
		}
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
		return 0;
	}

	public override int GetNbState ()
	{
		return 1;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}

	#endregion

	public void ShowRock ()
	{
		this.hitCollider.enabled = false;
		// If no Loop has run since Init or Resume, the target is still 0, so no countdown starts
		// and the collider stays off.
		this.switchTimeLeft = this.switchTimeTarget;
	}

	public void HideRock ()
	{
		this.hitCollider.enabled = false;
		this.switchTimeLeft = 0f;
	}
}

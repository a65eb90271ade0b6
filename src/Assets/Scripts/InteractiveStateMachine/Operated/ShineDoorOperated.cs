/*
 * Places a copy of the UI controller's shine-door animator under this object on Init and otherwise
 * does nothing, reporting a single state 0.
 */
using UnityEngine;

public class ShineDoorOperated : AbstractOperated
{
	public override void Init ()
	{
		GameObject.Instantiate (GameController.GetInstance ().GetUIController ().shineDoorAnimator, this.transform);
	}

	public override void Resume ()
	{
	}

	public override void Loop ()
	{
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
}

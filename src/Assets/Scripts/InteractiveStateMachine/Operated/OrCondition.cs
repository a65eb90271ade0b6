/*
 * Acts as a two-state condition that reads 1 when at least one of its operations is valid and 0
 * otherwise. Every lifecycle hook is empty, so the state is worked out fresh on each GetState
 * call.
 */
using UnityEngine;

public class OrCondition : AbstractOperated
{
	public AbstractInteractiveState.OperatedOperation[] orConditions;

	public override void Init ()
	{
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
		// Stops at the first valid operation; an empty array never enters the loop and so yields
		// 0.
		foreach (AbstractInteractiveState.OperatedOperation c_condition in this.orConditions) {
			if (c_condition.IsValid ()) {
				return 1;
			}
		}

		return 0;
	}

	public override int GetNbState ()
	{
		return 2;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds a random state in 0..nbStates-1, drawn from a shuffle list on Resume and again each time
/// all reset conditions become valid together. GetState returns the drawn value.
/// </summary>
public class RandomCondition : AbstractOperated
{
	public int nbStates;

	public AbstractInteractiveState.OperatedOperation[] resetConditions;

	/// <summary>
	/// Pool of remaining candidates, refilled with 0..nbStates-1 whenever it runs empty.
	/// </summary>
	private List<int> shuffle;
	private int currentState;

	private bool reseted;

	#region AbstractOperated implementation

	public override void Init ()
	{
		this.shuffle = new List<int> ();
		this.currentState = 0;
		this.reseted = false;
	}

	public override void Resume ()
	{
		this.UpdateValue (true);
		this.reseted = this.CheckResetCondition ();
	}

	public override void Loop ()
	{
		// Edge detection: the flag follows the reset conditions, and a new value is drawn only
		// when they go from false to true.
		if (this.reseted != this.CheckResetCondition ()) {
			this.reseted = !this.reseted;
			if (this.reseted)
				this.UpdateValue (true);
		}
	}

	public override void LateLoop ()
	{
	}

	private void UpdateValue (bool canRetry)
	{
		if (this.shuffle.Count <= 0)
			for (int i = 0; i < this.nbStates; i++)
				this.shuffle.Add (i);

		// Picks a random pool entry, then removes the previous state from the pool, not the pick.
		// Example with 3 states and current 0: pool [0,1,2], pick 2, pool becomes [1,2], state 2.
		// On the next draw, pick 2 removes 2 and equals current, so one retry picks 1 from [1].
		int state = this.shuffle.ToArray () [Random.Range (0, this.shuffle.Count)];

		this.shuffle.Remove (this.currentState);
		// A repeat of the current value triggers exactly one retry, which accepts whatever it
		// draws.
		if (canRetry && state == this.currentState) {
			this.UpdateValue (false);
			return;
		}
		this.currentState = state;
	}

	private bool CheckResetCondition ()
	{
		foreach (AbstractInteractiveState.OperatedOperation c_condition in this.resetConditions) {
			if (!c_condition.IsValid ()) {
				return false;
			}
		}
		return true;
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
		return this.currentState;
	}

	public override int GetNbState ()
	{
		return this.nbStates;
	}

	public void ForceStateForTest (int newState)
	{
		this.currentState = newState;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}

	#endregion
}

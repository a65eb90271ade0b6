/*
 * Switches the player's animator between a fixed idle (iddleId) and automatic idle changes,
 * depending on whether all changeIddleConditions are valid. LateLoop calls ChangeIddle only when
 * that result differs from currentIddle, and Resume resets it to false and applies it at once.
 */
using UnityEngine;

public class PlayerIddleOperated : AbstractOperated
{
	public int iddleId;

	public AbstractInteractiveState.OperatedOperation[] changeIddleConditions;

	private bool currentIddle;

	public override void Init ()
	{
	}

	public override void Resume ()
	{
		this.currentIddle = false;
		this.ChangeIddle ();
	}

	public override void Loop ()
	{
	}

	public override void LateLoop ()
	{
		// An empty condition array leaves this true, so the fixed idle starts on the first
		// LateLoop.
		bool l_value = true;

		foreach (AbstractInteractiveState.OperatedOperation c_change in this.changeIddleConditions) {
			if (!c_change.IsValid ()) {
				l_value = false;
				break;
			}
		}

		if (this.currentIddle != l_value) {
			this.currentIddle = l_value;
			this.ChangeIddle ();
		}
	}

	public void ChangeIddle ()
	{
		HumanoidAnimator l_animator = GameController.GetInstance ().GetPlayerController ().GetHumanoid ().GetAnimator ();

		// While the fixed idle plays, automatic idle switching is off; otherwise it is turned back
		// on and idle 0 starts.
		l_animator.autoChangeIddle = !this.currentIddle;
		if (this.currentIddle) {
			l_animator.StartIddle (this.iddleId, true, false);
		} else {
			l_animator.StartIddle (0, false);
		}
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
		return false;
	}
}

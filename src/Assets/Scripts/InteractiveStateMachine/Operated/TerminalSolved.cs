/*
 * Reports 1 once the terminal with terminalId has reached its end and 0 before that. It queries
 * the terminal UI on every GetState call rather than caching the result.
 */
using UnityEngine;

public class TerminalSolved : AbstractOperated
{
	public int terminalId;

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
		return GameController.GetInstance ().GetUIController ().GetTerminalUI ().GetTerminalDefinition (this.terminalId).IsEnd () ? 1 : 0;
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

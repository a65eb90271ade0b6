/*
 * Writes a pulse level into the current place on every Loop, taking it from the first entry whose
 * condition is valid. Resume runs the same step so the level is set right away.
 */
using UnityEngine;

public class PulseOperated : AbstractOperated
{
	[System.Serializable]
	public class PulseValue
	{
		public AbstractInteractiveState.OperatedOperation condition;
		[Range(0, 4)]
		public int value;
	}

	public PulseValue[] pulseValues;

	public override void Init ()
	{
	}

	public override void Resume ()
	{
		Loop ();
	}

	public override void Loop ()
	{
		// Stays 0 when no entry is valid or the array is empty; array order is the priority, so an
		// earlier valid entry hides any later ones.
		int pulseValue = 0;

		foreach (PulseValue c_pulse in this.pulseValues) {
			if (c_pulse.condition.IsValid ()) {
				pulseValue = c_pulse.value;
				break;
			}
		}

		GameController.GetInstance ().GetPlaceController ().GetCurrentPlace ().pulseLevel = pulseValue;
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

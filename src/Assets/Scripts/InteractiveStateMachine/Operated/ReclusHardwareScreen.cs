/*
 * Spawns a screen animator, from the large or the normal template, as a child on Init. On each
 * Resume it shows the screen and fires its animation trigger while simuEnd reads 0, and hides it
 * otherwise.
 */
using UnityEngine;

public class ReclusHardwareScreen : AbstractOperated
{
	/// <summary>
	/// Appended to the trigger name, so 3 fires the Screen3 trigger.
	/// </summary>
	[Range(0, 6)]
	public int animationId;
	public bool large;
	public ExternalState simuEnd;
	private Animator screenAnimator;

	#region AbstractOperated implementation

	public override void Init ()
	{
		if (this.large) {
			this.screenAnimator = GameObject.Instantiate (GameController.GetInstance ().reclusHardwareLargeScreenTemplate, this.transform);
		} else {
			this.screenAnimator = GameObject.Instantiate (GameController.GetInstance ().reclusHardwareScreenTemplate, this.transform);
		}
	}

	public override void Resume ()
	{
		// The external state is read only here, so the screen's visibility changes on Resume and
		// not during Loop.
		if (this.simuEnd.GetState () == 0) {
			this.screenAnimator.gameObject.SetActive (true);
			this.screenAnimator.SetTrigger ("Screen" + this.animationId);
		} else {
			this.screenAnimator.gameObject.SetActive (false);
		}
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

	#endregion
}

/*
 * Shows an in-game tutorial panel once its open state has held for timeToDisplay seconds, and
 * hides it as soon as the state drops, resetting the delay. The open state needs all open
 * conditions, the optional journal and item checks, and no camera animation. With testUseRadar
 * set, the radar being shown closes the tutorial until the next Resume.
 */
using UnityEngine;

public class TutorialOperated : AbstractOperated
{
	public AbstractInteractiveState.OperatedOperation[] openTutorialConditions;
	public bool testFirstJournalOpenning;
	public bool testUseItem;
	public int tutorialId;
	public float timeToDisplay;
	public bool testUseRadar;

	private float timeLeft;
	/// <summary>
	/// Latched by the radar check and cleared only in Resume.
	/// </summary>
	private bool closed;

	#region AbstractOperated implementation

	public override void Init ()
	{
	}

	public override void Resume ()
	{
		this.timeLeft = this.timeToDisplay;
		this.closed = false;
	}

	public override void Loop ()
	{
		GameController l_gameController = GameController.GetInstance ();
		TutorialElementUI l_helper = GameController.GetInstance ().GetUIController ().ingameTutorials [this.tutorialId];

		if (this.testUseRadar && l_gameController.GetUIController ().radarUI.IsDisplayed ()) {
			this.closed = true;
		}

		if (l_helper.gameObject.activeSelf) {
			if (this.GetState () == 0) {
				l_helper.gameObject.SetActive (false);
				this.timeLeft = this.timeToDisplay;
			}
		} else {
			// The countdown runs only while the panel is hidden and the state is 1. It is not
			// reset when the state drops before the panel appears, so interrupted waits add up.
			if (this.GetState () == 1) {
				this.timeLeft -= Time.deltaTime;
				if (this.timeLeft <= 0f) {
					l_helper.gameObject.SetActive (true);
				}
			}
		}
		// The panel's own Loop runs every frame, whether the panel is shown or not.
		l_helper.Loop ();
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
		if (this.closed)
			return 0;

		GameController l_gameController = GameController.GetInstance ();

		foreach (AbstractInteractiveState.OperatedOperation c_condition in this.openTutorialConditions) {
			if (!c_condition.IsValid ()) {
				return 0;
			}
		}
		if (this.testFirstJournalOpenning && !l_gameController.GetLanguageController ().GetLanguageData (LanguageType.DEVOTS).HasNewRunes ()) {
			return 0;
		}
		if (this.testUseItem) {
			AbstractSpot l_spot = l_gameController.GetPlayerController ().GetHumanoid ().GetCurrentSpot ();

			// These are exact type checks, so subclasses of InteractionSpot or UseItemInteractive
			// do not match.
			if (l_spot.GetType ().Equals (typeof(InteractionSpot)) && ((InteractionSpot)l_spot).GetInteractive ().GetType ().Equals (typeof(UseItemInteractive))) {
				return 0;
			}
		}
		if (!l_gameController.GetCameraController ().IsOnAnimation ()) {
			return 1;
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

	#endregion
}

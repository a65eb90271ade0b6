/*
 * Stage scene puzzle that is driven by character states rather than by pieces. Zooming in switches
 * every character in pnjs to state 1. Zooming out or resuming switches them back to state 0 and
 * hides their skins. Zooming out also resumes the active end spectators and forces the curtain
 * off. The puzzle finishes once the character in idiot reaches lastState during the zoomed
 * interaction. Pad browsing is delegated to whichever chorus character is speaking.
 */
using UnityEngine;
using Rewired;

public class ScenePuzzle : AbstractPuzzle {

	public PNJ idiot;
	public PNJ choeur1;
	public PNJ choeur2;

	public PNJ[] pnjs;

	public PNJ[] endSpectactorPnjs;

	/// <summary>
	/// State of the idiot character at or above which IsEnd finishes the scene.
	/// </summary>
	public int lastState;

	public Operated curtain;

	private bool onInteraction;

	public override void Init (AbstractInteractive result) {
		
	}

	public override void Resume () {
		foreach (var pnj in pnjs) {
			pnj.ChangeState (0, true, true);
			pnj.HideSkin ();
		}
		onInteraction = false;
	}

	public override void StartInteraction (HumanoidMove humanoid) {

	}

	protected override void ResumePuzzleElementRunes () {

	}

	public override void StopInteraction (HumanoidMove humanoid) {

	}

	public override void LoopInteraction (HumanoidMove humanoid) {
		
	}

	public override void PhysicLoop () {
		
	}

	public override bool OnAction () {
		// The action stays available only until the scene is finished.
		return GetState () == 0;
	}

	public override void OnZoomCut (HumanoidMove humanoid) {
		foreach (var pnj in pnjs) {
			pnj.ChangeState (1, true, true);
		}
		onInteraction = true;
	}

	public override void OnUnZoomCut (HumanoidMove humanoid) {
		foreach (var pnj in pnjs) {
			pnj.ChangeState (0, true, true);
			pnj.HideSkin ();
		}
		foreach (var spectactor in endSpectactorPnjs) {
			// Only spectators that are currently active are resumed.
			if (spectactor.gameObject.activeSelf) {
				spectactor.Resume ();
			}
		}
		onInteraction = false;
		curtain.Loop ();
		// Loop is called before the trigger, which gives the curtain a frame update before it is
		// forced off.
		curtain.GetAnimator ().SetTrigger ("ForceOff");
	}

	public override void OnUnZoomEnd (HumanoidMove humanoid) {
		
	}

	public override bool IsEnd () {
		// Can only end while zoomed in. This check also has a side effect: it sets the puzzle to
		// state 1 when the end is reached.
		bool isEnd = onInteraction && idiot.GetState () >= lastState;
		if (isEnd) {
			SetState (1);
		}
		return isEnd;
	}

	public override void ClicOnElement (int elementId) {

	}

	public override void ForceElementState (int elementId, int newState) {

	}

	public override bool ElementIsDisplayed (int elementId) {
		return true;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser (AbstractPadInteractiveBrowser previousBrowser) {

		// The first chorus character takes the browser while it is speaking. In every other case
		// the second one does.
		if (choeur1.IsOnSpeech (false)) {
			return choeur1.GetRefreshedBrowser (previousBrowser);
		} else {
			return choeur2.GetRefreshedBrowser (previousBrowser);
		}

	}

	public override int GetNbState () {
		return 2;
	}

	public override AbstractPadInteractive[] GetRadarInteractives () {
		return new AbstractPadInteractive[] {}; 
	}

	protected override AbstractRuneTip[] GetRuneTips () {
		return new AbstractRuneTip[] {};
	}
		
	public override AbstractPadUI GetUIBrowser () {
		return null;
	}

}

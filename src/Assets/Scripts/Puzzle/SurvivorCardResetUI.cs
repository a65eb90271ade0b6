/*
 * Button that resets the whole survivor card. A UI click calls ResetPuzzle on the owning
 * SurvivorCardUI and plays an unslot sound. The button can be hovered only while the zoom view is
 * open, and it is shown only when no drag is in progress.
 */
using UnityEngine;

public class SurvivorCardResetUI : RollButtonUI {

	/// <summary>
	/// Set by Init. A click before Init has no card to reset.
	/// </summary>
	private SurvivorCardUI rootElment;

	public void Init (SurvivorCardUI newRootElment) {
		gameObject.SetActive (true);
		rootElment = newRootElment;
		InitRoll ();
	}

	public void Resume () {
		InitRoll ();
	}

	public void Loop () {
		LoopRoll ();
	}

	public void Quit () {
		ForceExit ();
	}

	public override void CheckClick () {
		GameController gc = GameController.GetInstance ();
		if (gc.GetInputsController ().OnUiClic ()) {
			rootElment.ResetPuzzle ();
			gc.PlayGlobalSound ("Play_journal_runes_unslot", false);
		}
	}

	public override bool IsDisplayed () {
		return !GameController.GetInstance ().GetInputsController ().IsDragging ();
	}

	public override InteractiveCursorType GetCursorType () {
		return InteractiveCursorType.BUTTON;
	}

	public override bool CanOver () {
		return GameController.GetInstance ().GetUIController ().closeZoomUI.IsOnZoom ();
	}

	public override bool ForceCusorOn () {
		return false;
	}

	public override string GetOverSoundEvent () {
		return "Play_runes_hover";
	}

	public override AbstractRuneTip GetRuneTip () {
		return null;
	}

	public override bool DisplayToolTip () {
		return false;
	}

}

/*
 * A clickable ingot spot that only works in the zoomed view. A game click sends -1 to its puzzle
 * when that puzzle is in state 0, the cursor is on and either orState or argentState is 1. The
 * bloom outline follows the same two states and is drawn on orOverMesh first, so argentOverMesh is
 * only outlined when orState is not 1. OnlyOneFrame returns true here, where the other elements in
 * these files return false.
 */
using UnityEngine;
using UnityEngine.Rendering;
public class TransmutationTankLingotPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh {

	//  ELEMENTS  

	public MeshRenderer orOverMesh;
	public MeshRenderer argentOverMesh;
	public ActionInteractive orState;
	public ActionInteractive argentState;

	//  INIT  

	public void Init (AbstractPuzzle newPuzzle) {
		InitPuzzleElement(newPuzzle);
	}

	public override void OnEnter() {
		if (IsDisplayed()) {
			GameController.GetInstance().GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool AutoExit(bool forceExit) {
		GameController.GetInstance().GetInputsController().ExitUI(this);
		return true;
	}

	public void DrawOnFX (CommandBuffer commandBuffer, bool isBloom) {
		GameController c = GameController.GetInstance();
		if (c.IsInGame()) {
			// When both states are 1, only the or outline is drawn.
			if (orState.GetState()==1)
				commandBuffer.DrawRenderer(orOverMesh, c.GetUIController().outlineBloomMat, 0);
			else if (argentState.GetState()==1)
				commandBuffer.DrawRenderer(argentOverMesh, c.GetUIController().outlineBloomMat, 0);
		}
	}

	public override InteractiveCursorType GetCursorType () {
		return InteractiveCursorType.BUTTON;
	}

	public override void CheckClick () {
		// This element listens for game clicks, while the other elements in these files use UI
		// clicks.
		if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
			puzzle.ClicOnElement(-1);
	}

	public override bool IsDisplayed () {
		GameController c = GameController.GetInstance();
		// All four conditions must hold. Once the puzzle's state leaves 0 the element hides, and
		// it stays hidden until the state returns to 0.
		return puzzle.GetState()==0 && !c.GetInputsController().IsCursorOff() && c.GetUIController().closeZoomUI.IsOnZoom() &&
			(orState.GetState()==1 || argentState.GetState()==1);
	}

	public bool OnlyOneFrame() {
		return true;
	}

	//  ELEMENT METHODS  

	public override int GetState () {
		return 0;
	}

	public override bool IsOnAction() {
		return false;
	}

	public override int GetNbState () {
		return 1;
	}

	public override bool TryOpenJournal () {
		return false;
	}

	protected override bool IsActiveRune () {
		return false;
	}

	//  RECEIVER ELEMENT METHODS  

	public override ItemReceiver GetItemReceiver () {
		return null;
	}

	//  CURSOR METHODS  

	public override bool CanBeUsedByPlayer() {
		return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
	}

	public override bool DisplayCursor () {
		return false;
	}

	public override Vector3 GetCursorWorldPosition () {
		return transform.position;
	}

}

/*
 * A weight the player moves between its home spot and the balance pan. A click toggles onPan and
 * plays a different sound each way. It then sends -2 so the balance puzzle re-sums its weight, and
 * Refresh reparents the object to match. ForceState and SwitchState change the state and pose
 * without a sound and without telling the puzzle.
 */
using UnityEngine;
using UnityEngine.Rendering;
public class TransmutationBalanceWeightPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh {

	//  ELEMENTS  

	public MeshRenderer overMesh;

	//  INIT  
	Transform initialParent;
	/// <summary>
	/// Home parent and local position, saved in Init. Refresh relies on them when a weight leaves
	/// the pan, so Init has to run before Resume or ForceState.
	/// </summary>
	Vector3 initialLocalPosition;
	bool onPan;
	public Transform panPosition;

	public void Init (AbstractPuzzle newPuzzle) {
		InitPuzzleElement(newPuzzle);
		onPan = false;
		initialParent = transform.parent;
		initialLocalPosition = transform.localPosition;
	}

	public void Resume () {
		onPan = false;
		Refresh();
	}

	public override void OnEnter() {
		if (IsDisplayed()) {
			GameController.GetInstance().GetInputsController().EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool AutoExit(bool forceExit) {
		GameController.GetInstance().GetInputsController().ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		return true;
	}

	public void DrawOnFX (CommandBuffer commandBuffer, bool isBloom) {
		GameController c = GameController.GetInstance();
		if (c.IsInGame() && overMesh!=null)
			commandBuffer.DrawRenderer(overMesh, c.GetUIController().outlineBloomMat, 0);
	}

	public override InteractiveCursorType GetCursorType () {
		return InteractiveCursorType.BUTTON;
	}

	public override void CheckClick () {
		if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic()) {
			// Sound 1 plays when the weight comes off the pan and sound 0 when it goes on, since
			// the flag is read before it flips.
			PlaySound(onPan ? 1 : 0);
			onPan = !onPan;
			// onPan is flipped before this call because the balance puzzle's UpdateWeight reads
			// GetState to build the new total.
			puzzle.ClicOnElement(-2);
			Refresh();
		}
	}

	public void SwitchState() {
		onPan = !onPan;
		Refresh();
	}

	public override bool TryOpenJournal () {
		return false;
	}

	public override bool IsDisplayed () {
		// Unlike the buttons, this ignores whether the journal is open.
		return !puzzle.IsOnAction();
	}

	public bool OnlyOneFrame() {
		return false;
	}

	//  ELEMENT METHODS  

	public override int GetState () {
		return onPan ? 1 : 0;
	}

	public override bool IsOnAction() {
		return false;
	}

	public override int GetNbState () {
		return 2;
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
		return IsDisplayed();
	}

	public override bool DisplayCursor () {
		return false;
	}

	public override Vector3 GetCursorWorldPosition () {
		return transform.position;
	}

	//  FORCE EVENT METHODS  

	public void ForceState (int state) {
		onPan = state>0;
		Refresh();
	}

	public void Refresh() {
		if (onPan) {
			// Moving under panPosition's parent at panPosition's local spot makes the weight
			// follow that parent when the balance moves it. Rotation is reset on both paths.
			transform.parent = panPosition.parent;
			transform.localPosition = panPosition.localPosition;
			transform.localRotation = Quaternion.identity;
		} else {
			transform.parent = initialParent;
			transform.localPosition = initialLocalPosition;
			transform.localRotation = Quaternion.identity;
		}
	}

}

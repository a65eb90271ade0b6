/*
 * A rune-marked button on the melting puzzle. A click while it is displayed sends its own element
 * id to the puzzle, which launches the alloy on 0 and clears on 1. When the controller is not a
 * mouse it also shows the rune tooltip on hover, draws the rune on the effects pass and opens the
 * journal on the rune's speech line. The rune tip methods all return lookRune's answers, so the
 * button shows the same runes as that LookRune.
 */
using UnityEngine;
using UnityEngine.Rendering;
public class TransmutationMeltingButtonPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, AbstractRuneTip {

	//  ELEMENTS  

	public MeshRenderer overMesh;
	public LookRune lookRune;

	//  INIT  

	public void Init (AbstractPuzzle newPuzzle) {
		InitPuzzleElement(newPuzzle);
		InitSound();
	}

	public override void OnEnter() {
		if (IsDisplayed()) {
			GameController c = GameController.GetInstance();
			InputsController p = c.GetInputsController();
			// The tooltip is entered and left only for non-mouse controllers, and AutoExit uses
			// the same test, so each enter has a matching exit.
			if (p.GetControllerType() != InputsController.ControllerType.MOUSE)
				c.GetUIController().toolTipUI.EnterRune(lookRune);
			p.EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
			// Pushing -0.015 on local z while the click is held gives the pressed look. AutoExit
			// sets it back to zero.
			if (p.IsOnClic())
				overMesh.transform.localPosition = new Vector3(0f, 0f, -0.015f);
		}
	}

	public override bool AutoExit(bool forceExit) {
		GameController c = GameController.GetInstance();
		InputsController p = c.GetInputsController();
		if (p.GetControllerType() != InputsController.ControllerType.MOUSE)
			c.GetUIController().toolTipUI.ExitRune(lookRune);
		p.ExitUI(this);
		PostEffectMaskRenderer.RemoveBloom(this);
		overMesh.transform.localPosition = Vector3.zero;
		return true;
	}

	public void DrawOnFX (CommandBuffer commandBuffer, bool isBloom) {
		GameController c = GameController.GetInstance();
		UIController uiController = c.GetUIController();
		if (c.IsInGame())
			commandBuffer.DrawRenderer(overMesh, uiController.outlineBloomMat, 0);
		// For non-mouse controllers the rune is drawn on the same command buffer, after the
		// outline.
		if (c.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
			lookRune.DrawOnFX(commandBuffer, isBloom);
	}

	public override InteractiveCursorType GetCursorType () {
		return InteractiveCursorType.BUTTON;
	}

	public override void CheckClick () {
		if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic()) {
			puzzle.ClicOnElement(puzzleElementId);
			PlaySound(0);
		}
	}

	public override bool TryOpenJournal () {
		GameController c = GameController.GetInstance();
		// Returning true tells the caller the journal was opened with the rune's speech line. A
		// mouse controller gets false and no journal.
		if (c.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE) {
			c.GetJournal().OpenJournal(new SpeechLine[]{lookRune.GetSpeechLine()}, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
			return true;
		}
		return false;
	}

	public override bool IsDisplayed () {
		// Hidden while the owning puzzle is busy, for example during the launch animation, or
		// while the journal is open.
		return !puzzle.IsOnAction() && GameController.GetInstance().GetJournal().IsClosed();
	}

	public bool OnlyOneFrame() {
		return false;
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

	public void ForceState (int state) {}

	public bool IsKeyRune () {
		return false;
	}

	//  RUNETIP METHODS  

	public int[] GetRunes () {
		// The rune tip members from here on all return what lookRune returns.
		return lookRune.GetRunes();
	}

	public LanguageData GetLanguage () {
		return lookRune.GetLanguage();
	}

	public LanguageType GetLanguageType () {
		return lookRune.GetLanguageType();
	}

	public Vector3 GetPosition () {
		return lookRune.GetPosition();
	}

	public string GetTranslation (I18nType type) {
		return lookRune.GetTranslation(type);
	}

	public SpeechLine GetSpeechLine() {
		return lookRune.GetSpeechLine();
	}

}

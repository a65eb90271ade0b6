/*
 * Stands in for player input during automated tests. Instead of reading a mouse or pad, it asks a
 * TestInstructions sequence each frame where to walk, which interactive or UI element to target,
 * and whether an action may launch. SearchNewSpot sets the shared launchAction flag and the onUI
 * target. A following game or UI click consumes that flag once and advances the sequence through
 * Next. Loop also caps the time scale, drives the radar and registers the runes of each newly
 * entered place. Every shortcut, drag and virtual keyboard query answers false.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestController : InputsController {
	/// <summary>
	/// True between a spot search that allowed an action and the click that consumes it. OnGameClic
	/// clears it, so one search advances the test at most once.
	/// </summary>
	bool launchAction;
	AbstractTestInstruction testInstructions;
	/// <summary>
	/// The UI target handed out by GetOverUI; while it is null, UI clicks are refused.
	/// </summary>
	OverableUI onUI;
	float timeScale;
	bool displayRadar;
	Place currentPlace;

	public TestController(TestDefinition newTestDefinition, float newTimeScale, TestLauncher.RecordMode recordMode, bool newDisplayRadar, Camera mainCamera) : base (mainCamera) {
		testInstructions = new TestInstructions(newTestDefinition, recordMode);
		onUI = null;

		timeScale = newTimeScale;
		displayRadar = newDisplayRadar;
		currentPlace = null;
	}

	public override void Loop() {
		GameController gameController = GameController.GetInstance();
		Place place = gameController.GetPlaceController().GetCurrentPlace();
		// The requested scale is capped by the current instruction's limit. For example, a
		// requested 10 with a limit of 4 runs at 4.
		Time.timeScale = Mathf.Clamp(timeScale, 0f, testInstructions.GetTimeScaleMax(timeScale));
		// The parent is null because this sequence is the top of the instruction tree.
		testInstructions.Loop(null);
		//				###
		// Radar process #
		//				###
		if (displayRadar && gameController.IsInGame() && !IsDragging() && !IsCursorOff()) {
			gameController.GetUIController().radarUI.DisplayInteractives(null, gameController.GetPlayerController().GetHumanoid().GetCurrentSpot().GetRadarInteractives(), false, false);
		} else {
			gameController.GetUIController().radarUI.Hide();
		}

		//										  #
		// Add all runes from current place in #
		//										  #
		if (place != null) {
			// Instance ids are compared so a place's runes are added once per entry, not every
			// frame. Moving to another place object and back adds them again.
			if (currentPlace == null || currentPlace.GetInstanceID() != place.GetInstanceID()) {
				currentPlace = place;
				foreach (PadLookRune padLookRune in currentPlace.padLookRunes) {
					padLookRune.GetLanguage().AddRunes(padLookRune.GetRunes());
				}
			}
		}
	}

	public override void PhysicLoop() {
	}

	public override void EnterUI(OverableUI newUI) {}

	public override void ExitUI(OverableUI newUI) {}

	public override void ExitAllUI() {}

	// Generate instruction
	public override AbstractSpot SearchNewSpot(Vector3 defaultPosition, out InteractiveCursorType outCursorType, out OverableInteractive newInteractive, out ItemReceiver itemReceiver) {
		GameController gameController = GameController.GetInstance();
		HumanoidMove humanoidMove;
		// Test condition
		if (gameController.GetPlayerController() == null) {
			humanoidMove = null;
			// Without a player controller, the instruction's own condition is skipped and only the
			// end and click checks apply.
			launchAction = false == testInstructions.IsEnd() && CanClick();
		} else {
			humanoidMove = gameController.GetPlayerController().GetHumanoid();
			// The order of the && matters: CanChangeAction is reached only while the sequence has
			// not ended, since it indexes the current step.
			launchAction = false == testInstructions.IsEnd() && testInstructions.CanChangeAction(humanoidMove) && CanClick();
		}
		// Test error stack
		if (launchAction == true) {
			List<AbstractTestInstruction.TestError> errorStack = new List<AbstractTestInstruction.TestError>();
			// Prerequisites fill a fresh list on each search. If any entry is present, the
			// sequence logs it, ends the test and reports true.
			testInstructions.CheckPrerequisite(errorStack);
			if (testInstructions.CheckErrorStack(errorStack) == true) {
				// If there is an error
				launchAction = false;
			}
		}
		// Take spot, interactive and ui
		AbstractSpot newSpot;
		AbstractInteractive interactive;
		if (launchAction == true && testInstructions.IsEnd() == false) {
			newSpot = testInstructions.GetSpot(humanoidMove);
			interactive = testInstructions.GetInteractive();
			// GetUI may act on the game, and it runs after launchAction is set, so clicks it
			// triggers through OnGameClic are accepted.
			onUI = testInstructions.GetUI();
		} else {
			if (humanoidMove == null) {
				// When no action launches, the humanoid is told to stay where it stands, or at the
				// origin when there is no humanoid.
				newSpot = new WalkSpot(Vector3.zero, humanoidMove, false, true);
			} else {
				newSpot = new WalkSpot(humanoidMove.transform.position, humanoidMove, false, true);
			}
			interactive = null;
			launchAction = false;
			onUI = null;
		}
		// Cursor
		if (interactive == null) {
			outCursorType = GetCursorType();
		} else {
			outCursorType = interactive.GetCursorType();
		}
		// Output
		newInteractive = interactive;
		itemReceiver = null;
		return newSpot;
	}

	public override InteractiveCursorType GetCursorType() {
		return InteractiveCursorType.MOVE;
	}

	public override void SetCursor(InteractiveCursorType newCursorType, bool newCursorOff) {
		SetCursorOff(newCursorOff, false);
	}

	public override void Interact() {}

	public override bool OnGameClic() {
		if (launchAction == true) {
			launchAction = false;
			// Next may not end the current instruction. In that case the sequence stays on the
			// same step until a later click.
			testInstructions.Next();
			return true;
		} else {
			return false;
		}
	}

	public override bool OnUiClic() {
		// A UI click counts only when the current instruction named a UI element; it then acts
		// like a game click.
		if (onUI == null) {
			return false;
		}
		return OnGameClic();
	}

	public override bool OnDoubleClic() {
		return false;
	}

	public override bool OnTripleClic() {
		return false;
	}

	public override bool OnStartDrag() {
		return false;
	}

	public override bool OnEndDrag() {
		return false;
	}

	public override void ForceExitDrag() {}

	public override OverableUI GetOverUI() {
		return onUI;
	}

	public override Vector2 GetStickDirection() {
		return Vector2.zero;
	}

	public override float GetStickForce() {
		return 0f;
	}

	public override bool CanClick() {
		return false == IsCursorOff() && false == GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition();
	}

	public override void EnterDragUI(DragableUI newDrag) {}

	public override bool IsDragging() {
		return false;
	}

	public override Vector3 GetCursorPosition() {
		return Vector3.zero;
	}

	public override void DisplayCursor(bool displayCursor) {}

	public override void RemovePreviousInteractive() {}

	public override Vector3 MoveDirection(Vector3 center) {
		// Assumes a player controller exists. The result points from center to the instruction's
		// click position.
		return testInstructions.GetClicPosition(GameController.GetInstance().GetPlayerController().GetHumanoid()) - center;
	}

	public override Collider PointerRayCast(int layer) {
		return null;
	}

	public override void OnShortcuts() {}

	public override bool IsShortcutJournal() {
		return false;
	}

	public override bool IsShortcutEscape() {
		return false;
	}

	public override bool IsShortcutValid() {
		return false;
	}

	public override bool IsShortcutPause() {
		return false;
	}

	public override void CheckJournalOngletShortcuts(Journal journal) {}

	public override void CheckTerminalShortcuts() {}

	public override bool ForceTimeScale() {
		return true;
	}

	public override bool OnOpenJournalClic() {
		return OnUiClic();
	}

	public override bool IsShortcutInventory() {
		return false;
	}

	public override bool IsShortcutAnnotation() {
		return false;
	}

	public override bool IsShortcutPrev() {
		return false;
	}

	public override bool IsShortcutNext() {
		return false;
	}

	public override void CheckUseItemShortcuts(Inventory inventory) {}

	public override void CheckInGameShortcuts() {}

	public override ControllerType GetControllerType() {
		return ControllerType.MOUSE;
	}

	public override void PostLoop() {}

	public override bool TrySwitchControllerType(ref InputsController oldInputs, bool isAnnoatationOpen, bool force) {
		return false;
	}

	public override bool IsOnClic() {
		return false;
	}

	protected override ItemReceiver GetCurrentItemReceiver() {
		return null;
	}

	public override InputsController GetStartInputsController() {
		return this;
	}

	public override bool VirtualKeyboardShift() {
		return false;
	}

	public override bool VirtualKeyboardSpace() {
		return false;
	}

	public override bool VirtualKeyboardBackspace() {
		return false;
	}

	public override bool VirtualKeyboardValid() {
		return false;
	}

	public override PadStick GetPadStick() {
		return null;
	}

	public override bool IsShortcutDeleteRune() {
		return false;
	}

	public override OverableUI GetPreviousOverUI() {
		return null;
	}

	public override bool DisplayRappelToolTip() {
		return false;
	}

	public override bool VirtualKeyboardPrevCaret() {
		return false;
	}

	public override bool VirtualKeyboardNextCaret() {
		return false;
	}

	public override float GetRightAxisY() {
		return 0f;
	}

	public override int GetControllerImageId() {
		return 0;
	}

	public override bool IsShortcutFullVersion() {
		return false;
	}
}

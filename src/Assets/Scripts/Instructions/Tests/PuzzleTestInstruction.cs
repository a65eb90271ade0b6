/*
 * Handles a puzzle step in an automated test. The player stays in place, and once it stands at an
 * interaction whose LookInteractive holds a puzzle, one puzzle element is forced to a chosen
 * state. GetUI forces that state on its first call while the puzzle is idle, and fires game clicks
 * on later idle calls. Next then ends the step.
 */
using System.Collections.Generic;
using UnityEngine;

/* This script is a AbstractTestInstruction class that will take a LookInteractive then resolve, force the state of a puzzle and validate */
public class PuzzleTestInstruction : AbstractTestInstruction {
	int puzzleId;
	bool finish;
	/// <summary>
	/// Until this is set, Next does nothing, so the step cannot end before the element has been
	/// forced.
	/// </summary>
	bool hasBeUsed;
	int state;

	/* Constructor
	 * @param newPuzzleId, the id of the puzzle element to change state
	 * @param newState, the state to force for the puzzle element
	*/
	public PuzzleTestInstruction(int newPuzzleId, int newState) : base () {
		puzzleId = newPuzzleId;
		state = newState;

		finish = false;
		hasBeUsed = false;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		return finish;
	}

	/// <summary>
	/// Checks the player's own humanoid, not the argument. An open inventory always allows an
	/// action. The type checks are exact, so subclasses of InteractionSpot or LookInteractive do
	/// not match.
	/// </summary>
	public override bool CanChangeAction(HumanoidMove humanoid) {
		GameController gameController = GameController.GetInstance();
		AbstractSpot spot = gameController.GetPlayerController().GetHumanoid().GetCurrentSpot();
		if (gameController.GetInventory().IsOpened()) {
			return true;
		} else {
			if (gameController.GetJournal().IsClosed() && spot.IsFinishForTest() && spot.GetType().Equals(typeof(InteractionSpot))) {
				AbstractInteractive interactive = ((InteractionSpot)spot).GetInteractive();
				return interactive.GetType().Equals(typeof(LookInteractive)) && ((LookInteractive)interactive).hasPuzzle == true;
			} else {
				return false;
			}
		}
	}

	/// <summary>
	/// Keeps the humanoid where it stands, or uses the origin when there is no humanoid.
	/// </summary>
	public override AbstractSpot GetSpot(HumanoidMove humanoid) {
		if (humanoid == null) {
			return new WalkSpot(Vector3.zero, humanoid, false, true);
		} else {
			return new WalkSpot(humanoid.transform.position, humanoid, false, true);
		}
	}

	public override AbstractInteractive GetInteractive() {
		return null;
	}

	public override OverableUI GetUI() {
		GameController gameController = GameController.GetInstance();
		AbstractSpot spot = gameController.GetPlayerController().GetHumanoid().GetCurrentSpot();
		if (spot != null && spot.GetType().Equals(typeof(InteractionSpot))) {
			AbstractInteractive interactive = ((InteractionSpot)spot).GetInteractive();
			if (interactive.GetType().Equals(typeof(LookInteractive)) && ((LookInteractive)interactive).hasPuzzle) {
				AbstractPuzzle puzzle = ((LookInteractive)interactive).puzzleLoader.SearchPuzzle(GameController.GetInstance().GetPlaceController());
				// Nothing happens while the puzzle is acting, so the forcing and the clicking each
				// wait for it to settle.
				if (puzzle.IsOnAction() == false) {
					// Resolve the puzzle if required
					if (hasBeUsed) {
						// If the inputs controller is the TestController, this click calls Next,
						// because its launchAction is already set when SearchNewSpot reaches
						// GetUI.
						gameController.GetInputsController().OnGameClic();
					} else {
						puzzle.ForceElementState(puzzleId, state);
						hasBeUsed = true;
					}
				}
				// Every branch returns null, so no UI target is handed out for this step.
				return null;
			} else {
				return null;
			}
		} else {
			return null;
		}
	}

	public override Vector3 GetClicPosition(HumanoidMove humanoid) {
		if (humanoid == null) {
			return Vector3.zero;
		}
		return humanoid.transform.position;
	}

	public override void CheckPrerequisite(List<AbstractTestInstruction.TestError> errorStack) {}

	public override bool CheckErrorStack(List<AbstractTestInstruction.TestError> errorStack) { 
		return false;
	}

	public override void Next() {
		// The step ends once the puzzle is idle or the player has left the puzzle spot. While the
		// puzzle still acts, finish stays false and a later click retries.
		if (hasBeUsed) {
			AbstractSpot spot = GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot();
			if (spot != null && spot.GetType().Equals(typeof(InteractionSpot))) {
				AbstractInteractive interactive = ((InteractionSpot)spot).GetInteractive();
				if (interactive.GetType().Equals(typeof(LookInteractive)) && ((LookInteractive)interactive).hasPuzzle) {
					AbstractPuzzle puzzle = ((LookInteractive)interactive).puzzleLoader.SearchPuzzle(GameController.GetInstance().GetPlaceController());
					if (puzzle.IsOnAction() == false) {
						finish = true;
						return;
					}
				} else {
					finish = true;
					return;
				}
			} else {
				finish = true;
			}
		}
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		return parentTimeScaleMax;
	}

	public override void Loop(AbstractTestInstruction testParent) {}
}

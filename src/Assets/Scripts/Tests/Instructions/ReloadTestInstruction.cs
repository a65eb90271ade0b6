using System.Collections.Generic;
using UnityEngine;

/* This script is a AbstractTestInstruction class that will open the journal, save the game and quit the game then load the game and continue to the save point.
 * It has 6 steps :
 * 0 : Open the journal (optional)
 * 1 : Close the journal by the cross (optional)
 * 2 : Open the menu
 * 3 : Confirm when a popup show up
 * 4 : Click on continue when the game is loaded
 * 5 : End
*/
public class ReloadTestInstruction : AbstractTestInstruction {
	PortalLoader portal;
	bool loadSave;
	TestSave testSave;
	// Current step
	int step;

	/* Constructor
	 * @param newPortal, the portal in which the game must reload (can be empty if equal to end of last part)
	 * @param newLoadSave, if true, reload the save at the start of the game.
	 * @param newTestSave, the save to load at the start if loadSave is true. If empty, use the empty date.
	 * @param firstStep, allow to skip the first steps
	*/
	public ReloadTestInstruction(PortalLoader newPortal, bool newLoadSave, TestSave newTestSave, int firstStep) : base () {
		// The first step
		step = firstStep;
		portal = newPortal;
		loadSave = newLoadSave;
		testSave = newTestSave;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		// Clickable steps run from firstStep to 5. Steps 4 and 5 both use the continue button
		// (default case), and the instruction ends once step reaches 6.
		return step > 5;
	}

	public override bool CanChangeAction(HumanoidMove humanoid) {
		// At step 1 only an open journal is required, because the cross click does not depend on
		// the spot.
		if (step == 1) {
			// Step 2, the journal can be show with a transition which can be control
			return GameController.GetInstance().GetJournal().IsOpened();
		}
		return GameController.GetInstance().GetJournal().IsOpened() || humanoid.GetCurrentSpot().IsFinishForTest();
	}
	public override AbstractSpot GetSpot(HumanoidMove humanoid) {
		if (humanoid == null) {
			return new WalkSpot(Vector3.zero, humanoid, false, false);
		} else {
			return new WalkSpot(humanoid.transform.position, humanoid, false, false);
		}
	}

	public override AbstractInteractive GetInteractive() {
		return null;
	}

	public override OverableUI GetUI() {
		switch(step) {
			case 0:
				// Get the journal button for open the journal
				return GameController.GetInstance().GetUIController().journalOpenUI;
			case 1:
				// Get the cross button for close the journal
				return GameController.GetInstance().GetJournal().quitButton;
			case 2:
				// Get the button the quit menu the main menu
				return GameController.GetInstance().GetUIController().mainMenu.pauseMenu.quitterButton;
			case 3:
				// Validate the quit popup
				return GameController.GetInstance().GetUIController().mainMenu.confirmQuitMenu.yesButton;
			default:
				return GameController.GetInstance().GetUIController().mainMenu.playMenu.continueButton;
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
		step++;
		// This block runs on each Next that brings step to 5 or more, so it runs for step 5 and
		// again for step 6. On the second pass the portal is already set.
		if (step > 4) {
			PlaceController placeController = GameController.GetInstance().GetPlaceController();
			GameSave gameSave = placeController.GetGameSave();
			// Set data (only if it was not required)
			if (portal == null) {
				portal = gameSave.GetCurrentPortal();
			}
			// Next save must be updated with test save if needed
			if (loadSave) {
				// Order matters. The data is cleared and the empty places written, the test save
				// (if any) is written through the session, and only then are places and journal
				// reloaded, so memory matches what was written.
				gameSave.ClearAllData();
				gameSave.SavePlaces();
				if (testSave != null) {
					bool isDemo = GameController.GetInstance().GetPlateformController().IsDemo();
					gameSave.GetGameSession().SavePlaces(testSave.placesSaved, isDemo);
					gameSave.GetGameSession().SaveJournal(testSave.journalSaved, isDemo);
				}
				gameSave.LoadPlacesData(placeController.levelDefinition);
				gameSave.LoadJournalData();
			}
			// Set the next portal
			gameSave.SetCurrentPortal(new PlaceId(portal.level, portal.placeId), portal.portalId);
		}
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		return parentTimeScaleMax;
	}

	public override void Loop(AbstractTestInstruction testParent) {}
}

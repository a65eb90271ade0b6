using System.Collections.Generic;
using UnityEngine;

/* This script is a AbstractTestInstruction class that will take a ui element */
public class UiTestInstruction : AbstractTestInstruction {
	TestDefinition.TestUiITemType uiItemType;
	int elementId;
	bool finish;
	bool sucess;
	LanguageType languageType;
	
	/* Constructor
	 * @param newUiItemType, the ui element type
	 * @param newElementId, the element id (need for journal and visiocode element)
	 * @param newLanguageType, the language needed to open the page in the journal
	*/
	public UiTestInstruction(TestDefinition.TestUiITemType newUiItemType, int newElementId, LanguageType newLanguageType) : base () {
		uiItemType = newUiItemType;
		elementId = newElementId;
		languageType = newLanguageType;

		finish = false;
		sucess = false;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		return finish;
	}

	/// <summary>
	/// Each type waits for the state of its own window. Any type not listed, such as OPEN_JOURNAL,
	/// waits for a closed journal and a finished spot, so the humanoid must not be null there.
	/// </summary>
	public override bool CanChangeAction(HumanoidMove humanoid) {
		if (uiItemType == TestDefinition.TestUiITemType.CLOSE_JOURNAL || uiItemType == TestDefinition.TestUiITemType.SOLVE_PAGE) {
			// Journal is open
			return GameController.GetInstance().GetJournal().IsOpened();
		} else {
			if (uiItemType == TestDefinition.TestUiITemType.CLOSE_INVENTORY) {
				// Inventory is open
				return GameController.GetInstance().GetInventory().IsOpened();
			} else {
				if (uiItemType == TestDefinition.TestUiITemType.CLOSE_ZOOM) {
					// Zoom was launched
					UIController uiController = GameController.GetInstance().GetUIController();
					return uiController.closeZoomUI.IsOnZoom() && !uiController.cutoffUI.IsOnTransition();
				} else {
					if (uiItemType == TestDefinition.TestUiITemType.SOLVE_VISIOCOM) {
						// Visiocom is open
						UIController uiController = GameController.GetInstance().GetUIController();
						return uiController.GetVisiocodeUI().IsDisplayed() && !uiController.GetVisiocodeUI().IsOnAnimation() && uiController.closeZoomUI.IsOnZoom() && !uiController.cutoffUI.IsOnTransition();
					} else {
						// These four types all act inside the terminal, so they share one
						// readiness check: displayed, not animating, zoomed in and no cutoff
						// transition.
						if (uiItemType == TestDefinition.TestUiITemType.TERMINAL_LINK_SCREEN || uiItemType == TestDefinition.TestUiITemType.TERMINAL_TRAVEL_SCREEN || uiItemType == TestDefinition.TestUiITemType.SOLVE_LINK || uiItemType == TestDefinition.TestUiITemType.TELEPORT) {
							// Terminal is open and zoom was launched
							UIController uiController = GameController.GetInstance().GetUIController();
							return uiController.GetTerminalUI().IsDisplayed() && !uiController.GetTerminalUI().IsOnAnimation() && uiController.closeZoomUI.IsOnZoom() && !uiController.cutoffUI.IsOnTransition();
						} else {
							if (uiItemType == TestDefinition.TestUiITemType.CLOSE_LANGUAGE_POPUP) {
								// Language is change after entering a ilo language puzzle
								return GameController.GetInstance().GetUIController().languageValidationUI.IsOpen();
							} else {
								// Journal is close and humanoid is in a spot
								return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
							}
						}
					}
				}
			}
		}
	}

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
		switch (uiItemType) {
			// The page is selected before the open button is returned, so it is already set when
			// the button is clicked.
			case TestDefinition.TestUiITemType.OPEN_JOURNAL: // Only the ui element here for know the type of testInstruction
				GameController gameController = GameController.GetInstance();
				// Select the page
				gameController.GetJournal().SelectPage(languageType, elementId);
				// Get the button for show the journal
				return gameController.GetUIController().journalOpenUI;
			case TestDefinition.TestUiITemType.CLOSE_JOURNAL:
				// Get the cross button for close the journal
				return GameController.GetInstance().GetJournal().closeButton;
			case TestDefinition.TestUiITemType.CLOSE_ZOOM:
				// The close button
				return GameController.GetInstance().GetUIController().closeZoomUI;
			case TestDefinition.TestUiITemType.CLOSE_INVENTORY:
				// The close button
				return GameController.GetInstance().GetInventory().closeButton;
			// Types that return null act here directly and set sucess. Loop then ends the
			// instruction once the zoom has closed.
			case TestDefinition.TestUiITemType.SOLVE_VISIOCOM:
				// Get the bulle
				VisiocodeBulleUI bulleVisio = GameController.GetInstance().GetUIController().GetVisiocodeUI().visiocodeLockUI.bulle;
				// Enter in the bulle the global rune if found, can fail if the animation is not ended !
				foreach (VisiocodeRuneUI visioRuneUI in bulleVisio.GetRunes()) {
					if (visioRuneUI.IsDisplayed()) {
						bulleVisio.EnterRune(visioRuneUI.GetTargetRuneData());
					}
				}
				sucess = true;
				return null;
			case TestDefinition.TestUiITemType.TERMINAL_LINK_SCREEN:
				// Get the button for show the terminal UI on link screen
				return GameController.GetInstance().GetUIController().GetTerminalUI().terminalNavigationUI.linkButton;
			case TestDefinition.TestUiITemType.TERMINAL_TRAVEL_SCREEN:
				// Get the button for show terminal UI on travel screen
				return GameController.GetInstance().GetUIController().GetTerminalUI().terminalNavigationUI.travelButton;
			case TestDefinition.TestUiITemType.TELEPORT:
				// Get the travel button with the right index 
				return GameController.GetInstance().GetUIController().GetTerminalUI().terminalTravelUI.travelButtons[elementId];
			case TestDefinition.TestUiITemType.SOLVE_LINK:
				TerminalLinkUI terminalLinkUI = GameController.GetInstance().GetUIController().GetTerminalUI().terminalLinkUI;
				// Runes are entered at most once. While the link is animating, or when there is no
				// current bulle, sucess stays false and the next call tries again.
				if (terminalLinkUI.IsOnAnimation() == false && sucess == false) {
					TerminalBulleUI bulleTerminal = terminalLinkUI.GetCurrentBulle();
					if (bulleTerminal != null) {
						// Enter in the bulle the global rune if found
						foreach (TerminalBlackRuneUI terminalRuneUI in bulleTerminal.GetRunes()) {
							if (terminalRuneUI.IsDisplayed()) {
								bulleTerminal.EnterRune(terminalRuneUI.GetTargetRuneData());
							}
						}
						sucess = true;
					}
				}
				return null; // Can be null as it does not change the ui
			case TestDefinition.TestUiITemType.SOLVE_PAGE:
				Journal journal = GameController.GetInstance().GetJournal();
				// Select all necesary runes
				foreach (JournalSlotUI slot in journal.GetJournalLanguageUI(journal.GetLanguage()).GetCurrentPage().GetPageSlots()) {
					slot.Select(GameController.GetInstance().GetLanguageController().GetLanguageData(slot.language).GetRuneData(slot.runeId), true);
				}
				sucess = true;
				return null;
			case TestDefinition.TestUiITemType.CLOSE_LANGUAGE_POPUP:
				// Get the close button for the languge popup
				return GameController.GetInstance().GetUIController().languageValidationUI.closeButton;
			default:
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
		finish = true;
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		return parentTimeScaleMax;
	}

	public override void Loop(AbstractTestInstruction testParent) {
		// After a direct action, it waits until the zoom is closed and no cutoff transition runs.
		// It then forces the spot to finish, ends itself and advances the parent, because no click
		// will come for a null UI.
		if (sucess) {
			UIController uiController = GameController.GetInstance().GetUIController();
			if (!uiController.closeZoomUI.IsOnZoom() && !uiController.cutoffUI.IsOnTransition()) {
				GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot().ForceFinish(GameController.GetInstance().GetPlayerController().GetHumanoid());
				finish = true;
				testParent.Next();
			}
		}
	}
}

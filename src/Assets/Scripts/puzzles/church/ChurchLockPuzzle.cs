/*
 * Runs the church lock, solved when its four buttons sit on drag targets 2, 0, 3 and 1 in that
 * order. StartInteraction puts the buttons on that answer if already solved, or all on target 0
 * otherwise. IsEnd tests and stores the solution, and after the unzoom ends a solved lock forces
 * the door passed to Init into state 1.
 */
using System;
using UnityEngine;

public class ChurchLockPuzzle : AbstractPuzzle {

    public ChurchButtonPuzzle[] buttons;
    AbstractInteractive churchDoor;

    public override void Init(AbstractInteractive result) {
        this.SetState(0);
        this.churchDoor = result;
        foreach(ChurchButtonPuzzle church in buttons) {
            church.Init(this);
        }
    }

    public override void Resume() {}

    /// <summary>
    /// E.g. a solved lock reopens with buttons at 2, 0, 3, 1, which matches TestIfSolved, so it
    /// stays solved.
    /// </summary>
    public override void StartInteraction(HumanoidMove humanoid) {

        if(IsSolved()) {
            buttons[0].ForceTarget(2);
            buttons[1].ForceTarget(0);
            buttons[2].ForceTarget(3);
            buttons[3].ForceTarget(1);
        } else {
            buttons[0].ForceTarget(0);
            buttons[1].ForceTarget(0);
            buttons[2].ForceTarget(0);
            buttons[3].ForceTarget(0);
        }
    }
    
    protected override void ResumePuzzleElementRunes() {
        LanguageController languageController = GameController.GetInstance().GetLanguageController();
        foreach(ChurchButtonPuzzle churchButton in buttons) {
            languageController.GetLanguageData(churchButton.inscription.inscription.language).AddRunes(churchButton.inscription.inscription);
        }
    }

    public override void StopInteraction(HumanoidMove humanoid) {}

    public override void LoopInteraction(HumanoidMove humanoid) {}

    public override void PhysicLoop() {}

    public override bool OnAction() {
        return false;
    }

    public override void OnZoomCut(HumanoidMove humanoid) {}

    public override void OnUnZoomCut(HumanoidMove humanoid) {}

    /// <summary>
    /// The door is only forced open once the zoom-out has finished.
    /// </summary>
    public override void OnUnZoomEnd(HumanoidMove humanoid) {
        if(IsSolved()) {
            churchDoor.ForceState(1, false);
        }
    }

    /// <summary>
    /// An already solved lock returns false; otherwise the buttons are tested, the result stored,
    /// and true is returned on the call that solves it. Buttons at 0, 0, 0, 0 give false and leave
    /// the state at 0.
    /// </summary>
    public override bool IsEnd() {
        if(IsSolved()) {
            return false;
        } else {
            this.SetSolved(TestIfSolved());
            return IsSolved();
        }
    }

    /// <summary>
    /// Indexes 0 to 3 are read directly, so the lock needs at least four buttons.
    /// </summary>
    public bool TestIfSolved() {
        return (buttons[0].GetCurrentDragTarget() == 2 && 
            buttons[1].GetCurrentDragTarget() == 0 && 
            buttons[2].GetCurrentDragTarget() == 3 && 
            buttons[3].GetCurrentDragTarget() == 1);
    }

    public override void ClicOnElement(int elementId) {}

    /// <summary>
    /// elementId indexes the buttons directly, and newState becomes that button's drag target.
    /// </summary>
    public override void ForceElementState(int elementId, int newState) {
        buttons[elementId].ForceTarget(newState);
    }

    public override bool ElementIsDisplayed(int elementId) {
        return true;
    }

    public bool IsSolved() {
        return GetState() > 0;
    }

    public void SetSolved(bool isSolved) {
        this.SetState(isSolved ? 1 : 0);
    }

    /// <summary>
    /// Reuses the previous browser when its id equals this instance id; otherwise builds a single
    /// row of buttons starting on the first.
    /// </summary>
    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser) {
        if(previousBrowser != null && previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString())) {
            return previousBrowser;
        } else {
            return new ZoomInteractiveBrowser(buttons[0], new AbstractPadInteractive[][]{buttons}, GetInstanceID());
        }
    }

    public override int GetNbState() {
        return 2;
    }

    public override AbstractPadInteractive[] GetRadarInteractives() {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(buttons);
    }

    protected override AbstractRuneTip[] GetRuneTips() {
        return buttons;
    }

    public override AbstractPadUI GetUIBrowser() {
        return null;
    }
}

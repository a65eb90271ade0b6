/*
 * Single-slot puzzle whose slot, LanternSlotPuzzle, reports a successful item through
 * ClicOnElement. The click marks the puzzle COMPLETED at once and sets needQuit, which makes IsEnd
 * true. When the zoom is then cut, OnUnZoomCut launches the lanternUse cinematic through the
 * player controller and clears needQuit, so the cinematic plays once.
 */
using UnityEngine;

public class LanternPuzzle : AbstractPuzzle
{
    public LanternSlotPuzzle     slot;
    public ActionInteractive     lanternUse;

    private bool needQuit;


    // ---------------------------------
    // AbstractPuzzle
    // ---------------------------------
    public override void Init(AbstractInteractive result)
    {
        SetState((int)PuzzleState.FREE);
        slot.Init(this);
        // Resume only clears needQuit, so calling it from Init starts the puzzle with no pending
        // cinematic.
        Resume();
    }


    public override void Resume()
    {
        needQuit = false;
    }


    public override void StartInteraction(HumanoidMove humanoid)
    {
        needQuit = false;
    }


    protected override void ResumePuzzleElementRunes()
    {
        // Runes are not needed here
    }


    public override void StopInteraction(HumanoidMove humanoid)
    {
    }


    public override void LoopInteraction(HumanoidMove humanoid)
    {
    }


    public override void PhysicLoop()
    {
    }


    public override bool OnAction()
    {
        return false;
    }


    public override void OnZoomCut(HumanoidMove humanoid)
    {
    }


    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        if (needQuit)
        {
            // The cinematic starts at the zoom cut, not at the click, so it plays once the
            // close-up has been left.
            GameController.GetInstance().GetPlayerController().LaunchCinematic(lanternUse, false);
            needQuit = false;
        }
    }


    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }


    public override bool IsEnd()
    {
        // OnAction is always false, so this equals needQuit.
        return needQuit && !OnAction();
    }


    public override void ClicOnElement(int elementId)
    {
        needQuit = true;
        // COMPLETED makes the slot's IsDisplayed false, so the slot stops taking items right after
        // a success.
        SetState((int)PuzzleState.COMPLETED);
    }


    public override void ForceElementState(int elementId, int newState)
    {
        // newState is ignored; forcing any element behaves like a successful click.
        ClicOnElement(elementId);
    }


    // Tell if the element with id elementId is displayed. Used by the UI.
    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }


    // Get a new or refreshed browser browser in function of the previous browser.
    // Null if there is not browser.
    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // Is zoom is not displayed
        if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
            return null;

        // If browser is already created, just refresh it
        if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
            return previousBrowser;

        // Create browser
        return new ZoomInteractiveBrowser(slot, new AbstractPadInteractive[][] { new AbstractPadInteractive[] { slot } }, GetInstanceID());
    }


    public override int GetNbState()
    {
        return 2;
    }


    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { slot });
    }


    protected override AbstractRuneTip[] GetRuneTips()
    {
        return new AbstractRuneTip[0];
    }


    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

/*
 * Groups the locker doors and the card into one zoomed puzzle. Init sets FREE and initialises
 * every locker and the card before calling Resume, which refreshes their colliders, renderers and
 * frame counters. LoopInteraction then ticks each of them, and OnAction is true while any one is
 * busy. Only the card click completes the puzzle: ClicOnElement sets COMPLETED, forces look into
 * ZOOM and refreshes the inventory. IsEnd is always false, so this puzzle never ends the
 * interaction by itself.
 */
using UnityEngine;

public class LockersPuzzle : AbstractPuzzle
{
    public LockerPuzzle[]  lockers;
    public LockerCardPuzzle  lockerCard;
    public LookInteractive     look;


    // ---------------------------------
    // AbstractPuzzle
    // ---------------------------------
    public override void Init(AbstractInteractive result)
    {
        SetState((int)PuzzleState.FREE);

        foreach (LockerPuzzle locker in lockers)
        {
            locker.Init(this);
        }

        lockerCard.Init(this);

        Resume();
    }


    public override void Resume()
    {
        foreach (LockerPuzzle locker in lockers)
        {
            locker.Resume();
        }

        lockerCard.Resume();
    }


    public override void StartInteraction(HumanoidMove humanoid)
    {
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
        foreach (LockerPuzzle locker in lockers)
        {
            locker.Loop();
        }

        lockerCard.Loop();
    }


    public override void PhysicLoop()
    {
    }


    public override bool OnAction()
    {
        // Returns at the first busy locker; the card is checked only when no locker is busy.
        foreach (LockerPuzzle locker in lockers)
        {
            if (locker.IsOnAction())
                return true;
        }

        return lockerCard.IsOnAction();
    }


    public override void OnZoomCut(HumanoidMove humanoid)
    {
    }


    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
    }


    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }


    public override bool IsEnd()
    {
        return false;
    }


    public override void ClicOnElement(int elementId)
    {
        GameController gameController = GameController.GetInstance();

        SetState((int)PuzzleState.COMPLETED);
        // look is forced into ZOOM right after completion, the same step IntercomPuzzle takes when
        // the key is used.
        look.ForceState((int)LookInteractive.InteractiveState.ZOOM, false);

        // Refresh inventory
        gameController.GetUIController().inventoryUI.RefreshItems(true, true, gameController.GetPlaceController().GetCurrentPlace());
    }


    public override void ForceElementState(int elementId, int newState)
    {
        // Any negative id stands for the card and completes the puzzle. Other ids index lockers
        // and must be below its length.
        if (elementId < 0)
        {
            ClicOnElement(-1);
            return;
        }

        // Only lockers with a stateSave can be forced open. newState is ignored and the switch is
        // always set ON, while the collider is left for Resume to update.
        if (lockers[elementId].stateSave != null)
        {
            lockers[elementId].stateSave.ForceState((int)SwitchStateBase.ON, false);
        }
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
        return new ZoomInteractiveBrowser(lockers[0],
            new AbstractPadInteractive[][]
            {
                new AbstractPadInteractive[] { lockers[0], lockers[1], lockers[2], lockerCard, lockers[3], lockers[4], lockers[5]}
            }, GetInstanceID());
    }


    public override int GetNbState()
    {
        return 2;
    }


    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        // Same order as the browser row: lockers 0 to 2, then the card, then lockers 3 to 5. Both
        // need at least six lockers, and any locker beyond index 5 is left out.
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { lockers[0], lockers[1], lockers[2], lockerCard, lockers[3], lockers[4], lockers[5] });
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

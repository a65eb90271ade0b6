/*
 * Runs a card-reader lock. Its single slot accepts a card item, which switches the puzzle to its
 * solved state, shows the card, forces a linked look interactive to state 1 and refreshes the
 * inventory. needQuit then asks to leave the zoom, but IsEnd waits until the lights finish acting.
 * After an unzoom or a resume, the card stays visible only when keepCardDisplayed is set and the
 * lock is solved.
 */
using UnityEngine;

public class CardLockPuzzle : AbstractPuzzle
{
    public CardLockSlotPuzzle slot;
    public GameObject card;
    public Operated lights;
    public LookInteractive look;
    public bool keepCardDisplayed;

    /// <summary>
    /// Set by a successful insertion. It is cleared on resume, at interaction start and on unzoom,
    /// so a later visit does not exit at once.
    /// </summary>
    private bool needQuit;

    public override void Init(AbstractInteractive result)
    {
        SetState(0);
        slot.Init(this);
        Resume();
    }

    public override void Resume()
    {
        needQuit = false;
        card.gameObject.SetActive(keepCardDisplayed && GetState() > 0);
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
        needQuit = false;
    }

    protected override void ResumePuzzleElementRunes()
    {
        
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

    /// <summary>
    /// The lock stays busy for as long as the lights are acting.
    /// </summary>
    public override bool OnAction()
    {
        return lights.IsOnAction();
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
        
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        card.gameObject.SetActive(keepCardDisplayed && GetState() > 0);
        needQuit = false;
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
        
    }

    public override bool IsEnd()
    {
        return needQuit && !OnAction();
    }

    /// <summary>
    /// Runs the whole insertion. elementId is ignored, and each call repeats every step.
    /// </summary>
    public override void ClicOnElement(int elementId)
    {
        GameController gc = GameController.GetInstance();
        needQuit = true;
        card.gameObject.SetActive(true);
        SetState(1);
        look.ForceState(1, false);
        gc.GetUIController().inventoryUI.RefreshItems(true, false, gc.GetPlaceController().GetCurrentPlace());
    }

    /// <summary>
    /// Replays the insertion whatever newState is, so forcing any state solves the lock.
    /// </summary>
    public override void ForceElementState(int elementId, int newState)
    {
        ClicOnElement(elementId);
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    /// <summary>
    /// Returns no browser outside the zoom view. Otherwise it reuses the previous browser built for
    /// this instance or makes a one-cell grid holding the slot.
    /// </summary>
    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
            return null;

        if (previousBrowser != null)
        {
            if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
                return previousBrowser;
        }

        return new ZoomInteractiveBrowser(slot, new AbstractPadInteractive[][] { new AbstractPadInteractive[] { slot } }, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { slot});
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

/*
 * Drives an intercom scene: while zoomed in, a screen and the reclus character react to three
 * external conditions, and giving the key to the slot ends the scene. Init creates screenOn from a
 * UI prefab under this transform, so it must run before Resume or any zoom callback. OnZoomCut
 * picks the screen, the door and the reclus state, and OnUnZoomCut restores the idle look.
 * ClicOnElement, called by the slot, sets needQuit so that IsEnd reports true; the next
 * OnUnZoomCut then moves the player and marks the puzzle COMPLETED.
 */
using UnityEngine;

public class IntercomPuzzle : AbstractPuzzle
{
    public IntercomLockPuzzle      slot;
    public LookInteractive         look;
    public GameObject              screenOff;
    public GameObject              leftDoor;
    public PNJ                     reclus;
    public AbstractOperated        survivorCondition;
    public AbstractOperated        endMetaCondition;
    public InvisibleSwitch         onSimuCondition;
    public ExternalState           endSimuCondition;
    public Transform               playerPosition;
    public GameObject              signal;

    /// <summary>
    /// Set by ClicOnElement and cleared by StartInteraction, by Resume and at the end of
    /// OnUnZoomCut.
    /// </summary>
    private bool        needQuit;
    private GameObject  screenOn;


    // ---------------------------------
    // AbstractPuzzle
    // ---------------------------------
    public override void Init(AbstractInteractive result)
    {
        SetState((int)PuzzleState.FREE);
        slot.Init(this);
        screenOn = Instantiate(GameController.GetInstance().GetUIController().intercomScreen, transform);
    }


    public override void Resume()
    {
        int jorunalLayer = LayerMask.NameToLayer("JournalPNJ");

        screenOff.SetActive(true);
        screenOn.SetActive(false);
        leftDoor.SetActive(true);
        needQuit = false;
        slot.Resume();

        // Moves every active renderer under reclus to the JournalPNJ layer;
        // GetComponentsInChildren without an argument skips inactive objects.
        foreach (Renderer render in reclus.GetComponentsInChildren<Renderer>())
        {
            render.gameObject.layer = jorunalLayer;
        }

        // && binds tighter than ||, so this reads (survivor > 0 and endMeta == 0) or endSimu > 0.
        // With survivor 1, endMeta 1 and endSimu 0 the signal is off; with endSimu 1 it is on
        // whatever the other two hold.
        signal.SetActive(survivorCondition.GetState() > 0 && endMetaCondition.GetState() == 0 || endSimuCondition.GetState() > 0);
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
        // Busy while reclus has a positive state and is speaking, so the puzzle does not report
        // itself idle in the middle of a speech.
        return reclus.GetState() > 0 && !reclus.IsOnSpeech(true);
    }


    public override void OnZoomCut(HumanoidMove humanoid)
    {
        // The lit screen uses the same condition as the signal. screenOff is set from it on the
        // next line, so exactly one of the two screens is active.
        screenOn.SetActive(survivorCondition.GetState() > 0 && endMetaCondition.GetState() == 0 || endSimuCondition.GetState() > 0);
        screenOff.SetActive(!screenOn.activeSelf);
        leftDoor.SetActive(GetState() == (int)PuzzleState.FREE);

        // The reclus state is chosen in this order: ANGRY when the screen is off, ACTION when
        // neither end condition is set, and INFORMATIVE once either end condition is positive.
        if (screenOff.activeSelf)
            reclus.ChangeState((int)PNJ.PNJState.ANGRY, false, true);
        else if (endMetaCondition.GetState() == 0 && endSimuCondition.GetState() == 0)
            reclus.ChangeState((int)PNJ.PNJState.ACTION, false, true);
        else
            reclus.ChangeState((int)PNJ.PNJState.INFORMATIVE, false, true);

        GameController.GetInstance().GetCameraController().GetColorEffect().SetTerminal(true);
        signal.SetActive(false);
    }


    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        GameController gameController = GameController.GetInstance();

        screenOff.SetActive(true);
        screenOn.SetActive(false);
        leftDoor.SetActive(true);
        gameController.GetCameraController().GetColorEffect().SetTerminal(false);
        reclus.ChangeState((int)PNJ.PNJState.ANGRY, false, true);
        reclus.GetSpeechUI().ForceHide();
        slot.Resume();

        // needQuit is true only after ClicOnElement, so this branch runs once per key use. The
        // player keeps facing the same direction, flattened to 2D.
        if (needQuit)
        {
            humanoid.ChangePosition(playerPosition.position, Utils.To2D(humanoid.transform.forward), false);
            SetState((int)PuzzleState.COMPLETED);      // Force puzzle UI quit
        }

        needQuit = false;
        signal.SetActive(survivorCondition.GetState() > 0 && endMetaCondition.GetState() == 0 || endSimuCondition.GetState() > 0);
    }


    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }


    public override bool IsEnd()
    {
        return needQuit;
    }


    public override void ClicOnElement(int elementId)
    {
        GameController gameController = GameController.GetInstance();

        // The puzzle is not completed here; completion waits for OnUnZoomCut, so the slot stays
        // displayed until the zoom closes.
        needQuit = true;
        PlaySound(0);
        reclus.ChangeState((int)PNJ.PNJState.END_INFORMATIVE, false, true);
        look.ForceState((int)LookInteractive.InteractiveState.ZOOM, false);

        // Refresh inventory
        gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
    }


    public override void ForceElementState(int elementId, int newState)
    {
        // elementId and newState are ignored; forcing any element replays the whole key use.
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
        if (screenOff.activeSelf)
            return new ZoomFreeInteractiveBrowser(slot, new AbstractPadInteractive[] { slot }, GetInstanceID());
        else
        {
            // With the screen on, the pad list holds the speech UI's extra interactives followed
            // by the slot. For example, two speech entries give an array of three, with the slot
            // at index 2.
            AbstractPadInteractive[] speechInteractives = reclus.GetSpeechUI().GetAdditionnalPadInteractives();
            AbstractPadInteractive[] padInteractives    = new AbstractPadInteractive[speechInteractives.Length + 1];

            for (int i = 0; i < speechInteractives.Length; i++)
            {
                padInteractives[i] = speechInteractives[i];
            }

            padInteractives[speechInteractives.Length] = slot;

            return new ZoomFreeInteractiveBrowser(slot, padInteractives, GetInstanceID());
        }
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

/*
 * Runs a five-state rune puzzle: state 0 is not started, states 1 to 3 are the three cards and
 * state 4 is solved. Init creates a SurvivorPuzzleUI from the journal template and moves its three
 * drag objects onto screenCanvas. Each interaction loop asks the UI for its state. When that state
 * differs, it forces lookInteractive to the new state and saves the current place. Entering the
 * zoom starts activation and leaving it quits the UI. Once the state reaches 4 and animations
 * stop, IsEnd holds, and the unzoom end launches the survivor cinematic.
 */
using UnityEngine;

public class SurvivorPuzzle : AbstractPuzzle
{
    public LookInteractive lookInteractive;
    public Canvas screenCanvas;
    public PNJ survivor;
    /// <summary>
    /// Created in Init; every other method uses it, so Init must run first.
    /// </summary>
    private SurvivorPuzzleUI survivorPuzzleUI;

    public override void Init(AbstractInteractive result)
    {
        SetState(0);
        // Initialiser le puzzle
        survivorPuzzleUI = Instantiate<SurvivorPuzzleUI>(GameController.GetInstance().GetJournal().survivorPuzzleTemplate, transform);
        InitDrag(survivorPuzzleUI.survivorPuzzleUI1.dragObject);
        InitDrag(survivorPuzzleUI.survivorPuzzleUI2.dragObject);
        InitDrag(survivorPuzzleUI.survivorPuzzleUI3.dragObject);
        // Initialiser l'UI
        survivorPuzzleUI.Init();
    }

    /// <summary>
    /// SetParent keeps world scale by default, which changes localScale, so the scale is reset to
    /// one afterwards; the drag object starts hidden.
    /// </summary>
    private void InitDrag(GameObject dragObject)
    {
        dragObject.transform.SetParent(screenCanvas.transform);
        dragObject.transform.localScale = Vector3.one;
        dragObject.SetActive(false);
    }

    public override void Resume()
    {
        // The UI shows the card that matches the saved state.
        survivorPuzzleUI.Resume(GetState());
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
    }

    protected override void ResumePuzzleElementRunes()
    {
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
        survivorPuzzleUI.Stop();
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
        // Loop returns the UI's state, which is one higher on the frame a card is solved.
        int newState = survivorPuzzleUI.Loop();
        int state = GetState();
        // This method does not call SetState itself; it only forces lookInteractive and saves.
        if (newState != state)
        {
            PlaceController placeController=GameController.GetInstance().GetPlaceController();
            lookInteractive.ForceState(newState, false);
            placeController.GetGameSave().SavePlace(placeController.GetCurrentPlace());
        }
    }

    public override void PhysicLoop()
    {
    }

    public override bool OnAction()
    {
        // true while the swapper or the current card is animating.
        return survivorPuzzleUI.IsOnAnimation();
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
        // On the first entry this moves the UI from state 0 to 1; later entries skip the
        // activation animation.
        survivorPuzzleUI.TryLaunchActivaition();
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        survivorPuzzleUI.Quit();

        // Clears pages queued for the player controller when the zoom is left.
        GameController.GetInstance().GetPlayerController().ClearPageToRevele();
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
        if (GetState() >= 4)
        {
            GameController.GetInstance().GetPlayerController().LaunchCinematic(survivor, false);
        }
    }

    public override bool IsEnd()
    {
        // Even with state 4, the puzzle does not end until the solve animations finish.
        return GetState() >= 4 && !OnAction();
    }

    public override void ClicOnElement(int elementId)
    {
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // The current state chooses the card; elementId indexes its runes and newState indexes its
        // slots. For example, state 2 with elementId 1 and newState 0 adds card 2's rune 1 to slot
        // 0 and shows its drop there. States 0 and 4 do nothing.
        switch (GetState())
        {
            case 1:
                this.survivorPuzzleUI.survivorPuzzleUI1.slots[newState].TryAddRune(this.survivorPuzzleUI.survivorPuzzleUI1.runes[elementId].runeId);
                this.survivorPuzzleUI.survivorPuzzleUI1.runes[elementId].drop.Show(this.survivorPuzzleUI.survivorPuzzleUI1.slots[newState]);
                return;
            case 2:
                this.survivorPuzzleUI.survivorPuzzleUI2.slots[newState].TryAddRune(this.survivorPuzzleUI.survivorPuzzleUI2.runes[elementId].runeId);
                this.survivorPuzzleUI.survivorPuzzleUI2.runes[elementId].drop.Show(this.survivorPuzzleUI.survivorPuzzleUI2.slots[newState]);
                return;
            case 3:
                this.survivorPuzzleUI.survivorPuzzleUI3.slots[newState].TryAddRune(this.survivorPuzzleUI.survivorPuzzleUI3.runes[elementId].runeId);
                this.survivorPuzzleUI.survivorPuzzleUI3.runes[elementId].drop.Show(this.survivorPuzzleUI.survivorPuzzleUI3.slots[newState]);
                return;
            default:
                return;
        }
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // No pad browser; navigation goes through GetUIBrowser instead.
        return null;
    }

    public override int GetNbState()
    {
        // States 0 to 4.
        return 5;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        // The radar gets an empty list.
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[0]);
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return null;
    }

    public override AbstractPadUI GetUIBrowser()
    {
        // Returns null during a cutoff transition or an animation, so UI navigation pauses then.
        if (GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition() || survivorPuzzleUI.IsOnAnimation())
        {
            return null;
        }
        return survivorPuzzleUI;
    }
}

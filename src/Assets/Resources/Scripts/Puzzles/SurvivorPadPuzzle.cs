/*
 * Drives a pad puzzle with states 0 (inactive), 1 (circles shown and turnable) and 2 (solved).
 * Init spawns the pad's UI from the journal's prefab list. Each frame LoopInteraction asks that UI
 * for its state, and when the state changes it forces the new value onto lookInteractive and saves
 * the current place. Zooming in activates the UI and teaches the slogan runes, and zooming out
 * resets it. Reaching state 2 marks the puzzle to end once animations finish. The two other pads
 * are read only to decide whether the tutorial plays.
 */
using UnityEngine;

public class SurvivorPadPuzzle : AbstractPuzzle
{
    public LookInteractive lookInteractive;
    public LookRune sloganRunes;
	public int puzzleId;

    public ExternalState otherSurvivorPad1;
    public ExternalState otherSurvivorPad2;

    private SurvivorPadPuzzleUI survivorPadPuzzleUI;
    private bool needQuit = false;

    public override void Init(AbstractInteractive result)
    {
        this.SetState(0);

		// The prefab is picked by puzzleId from the journal's list and parented under this puzzle,
		// so puzzleId must be a valid index into survivorPuzzlePadUIs.
		this.survivorPadPuzzleUI = Object.Instantiate<SurvivorPadPuzzleUI>(GameController.GetInstance().GetJournal().survivorPuzzlePadUIs[puzzleId], this.transform);
        this.survivorPadPuzzleUI.Init(this, this.sloganRunes);
    }

    public override void Resume()
    {
        this.survivorPadPuzzleUI.Resume(this.GetState());
        this.needQuit = false;
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
        this.needQuit = false;
    }

    protected override void ResumePuzzleElementRunes()
    {
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
        this.survivorPadPuzzleUI.Stop();
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
        // The UI owns the live state. A value that differs from GetState means the player just
        // activated or solved the pad, and the new value is persisted by forcing it and then
        // saving the current place.
        int state = this.survivorPadPuzzleUI.Loop();
        if (state != this.GetState())
        {
            PlaceController placeController = GameController.GetInstance().GetPlaceController();
            this.lookInteractive.ForceState(state, false);
            placeController.GetGameSave().SavePlace(placeController.GetCurrentPlace());

            // State 2 is solved. needQuit lets IsEnd close the zoom, but only after OnAction
            // reports that no tutorial or rune animation is running.
            if(state >= 2)
            {
                this.needQuit = true;
            }
        }
    }

    public override void PhysicLoop()
    {
    }

    public override bool OnAction()
    {
        return this.survivorPadPuzzleUI.IsOnAnimation();
    }

	public override void OnZoomCut(HumanoidMove humanoid)
	{
        GameController gameController = GameController.GetInstance();
        // The slogan's inscription is added to its language on every zoom-in, before the UI is
        // activated.
        gameController.GetLanguageController().GetLanguageData(this.sloganRunes.inscription.inscription.language).AddRunes(this.sloganRunes.inscription.inscription);

		// The tutorial plays only while none of the three pads, this one and both others, has
		// reached state 2.
		this.survivorPadPuzzleUI.TryLaunchActivaition(this.GetState() < 2 && this.otherSurvivorPad1.GetState() < 2 && this.otherSurvivorPad2.GetState() < 2);
		gameController.GetPlayerController().GetHumanoid().GetAnimator().StopAction();
    }

	public override void OnUnZoomCut(HumanoidMove humanoid)
	{
		this.survivorPadPuzzleUI.Quit();
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
        this.needQuit = false;
    }

    public override bool IsEnd()
    {
        return needQuit && !this.OnAction();
    }

    public override void ClicOnElement(int elementId)
    {
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // Circles are positioned only in state 1. elementId indexes the circles and newState is a
        // snap step, so 2 becomes SetAngle(120), which lands exactly on a snap point.
        if (this.GetState() == 1)
        {
            this.survivorPadPuzzleUI.survivorCircleUI.circles[elementId].SetAngle(newState * 60);
        }
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        return null;
    }

    public override int GetNbState()
    {
        return 3;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[0]);
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return new[] { this.sloganRunes };
    }

    public override AbstractPadUI GetUIBrowser()
    {
        // No pad browser is offered during a cutoff transition, while tutorial or rune animations
        // run, or once solving has queued the quit.
        if(GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition() || this.survivorPadPuzzleUI.IsOnAnimation() || needQuit)
        {
            return null;
        }
        return this.survivorPadPuzzleUI;
    }
}

/*
 * Drives an object the player looks at or zooms into, which may host a puzzle found through
 * puzzleLoader, a set of LookRune inscriptions and a save of its place. Init looks up the puzzle
 * and sets up the runes. StartInteraction, LoopInteraction and StopInteraction forward to the
 * puzzle when there is one and switch the runes on and off, and the zoom callbacks finish by
 * copying the puzzle's state into currentState and saving the place. Without a puzzle the state
 * only moves from NEW to ZOOM. The forceExit flag, raised during an alert or attack, makes
 * ForceQuit end the interaction.
 */
using UnityEngine;
using System.Collections.Generic;

public class LookInteractive : AbstractStatefullInteractive {

    /// <summary>
    /// Values of currentState when there is no puzzle: NEW until the first interaction, ZOOM after
    /// it. IsRadarNew compares against NEW.
    /// </summary>
    public enum InteractiveState { NEW, ZOOM }

	public	InteractionSpot			        interactionSpot;
	public	bool				            hasAction;
	public	HumanoidActionType	            actionType;
    public	bool				            hasPuzzle;
    public	int				                puzzlePlaceId;
    public	PuzzleLoader			        puzzleLoader;
    public  AbstractInteractive             puzzleResult;
    public  bool                            hasSavePortal;
    /// <summary>
    /// Starting element and line table for the zoom browser built in GetRefreshedBrowser when there
    /// is no puzzle. With freePadDirection only the first line is used.
    /// </summary>
    public  MonoBehaviour                   initialPadInteractive;
    public  AbstractPadInteractiveBrowser.PadInteractiveBrowserLine[] padInteractives;
    public  bool                            freePadDirection;
    /// <summary>
    /// Every entry must be valid for CanBeUsed to allow the interaction. A null array counts as no
    /// condition.
    /// </summary>
    public  AbstractInteractiveState.OperatedOperation[]     useConditions;
    public  AbstractInteractive.InteractionPadInfo            padInfos;
    public  LookRune[]                      runes;
    /// <summary>
    /// When null or empty, IsRadarNew falls back to the NEW state. Otherwise the object stays new
    /// on the radar while any entry is invalid.
    /// </summary>
    public  AbstractInteractiveState.OperatedOperation[]     usedForRadar;
    /// <summary>
    /// True between StartInteraction and StopInteraction. It blocks reuse in CanBeUsed and decides
    /// whether runes stay active after a camera change.
    /// </summary>
    private	bool				            inInteraction;
    /// <summary>
    /// Holds an InteractiveState value or, with a puzzle, a copy of the puzzle's state taken when
    /// an interaction or unzoom ends.
    /// </summary>
    private int                             currentState;
    private AbstractPuzzle                  puzzle;
    /// <summary>
    /// Set when the state changes under a CUTOFF camera, so the save is put off until OnUnZoomEnd.
    /// It is also set there when the puzzle's state differs.
    /// </summary>
    private bool                            needSave;
    /// <summary>
    /// Latched in LoopInteraction when an alert or attack is seen. ForceQuit reads it, and
    /// PrepareInteraction and Init clear it.
    /// </summary>
    private bool                            forceExit;

    public override void Init()
    {
        SearchPlace();
        InitPuzzle();
        InitColliders();
        foreach ( LookRune rune in runes)
            rune.Init();

        this.currentState = (int)InteractiveState.NEW;
        this.forceExit = false;
    }

    private void InitPuzzle()
    {
        if (this.hasPuzzle == true)
        {
            // SearchPuzzle may return null. The field then stays null and Resume retries the
            // lookup, so a puzzle can still appear later.
            this.puzzle = this.puzzleLoader.SearchPuzzle();
            if (this.puzzle != null)
            {
                // The puzzle's runes are set up before the puzzle's own Init, which receives
                // puzzleResult.
                this.puzzle.InitRunes();
                this.puzzle.Init(this.puzzleResult);

                return;
            }
        }
        else
            this.puzzle = null;
    }

    public override void Resume ()
	{
        // Retries a puzzle lookup that found nothing at Init, but only when hasPuzzle is set.
        if (this.puzzle == null)
            this.InitPuzzle();

        foreach (LookRune rune in this.runes)
            rune.Resume();

        if (this.puzzle != null)
            this.puzzle.Resume();
    }

	public override void Loop ()
	{

	}

	public override void PhysicLoop ()
	{
        if (this.puzzle != null)
            this.puzzle.PhysicLoop();
	}

	public override void PrepareInteraction (HumanoidMove humanoid)
	{
        // Clears an alert exit left from an earlier interaction, so the new one does not quit at
        // once.
        this.forceExit = false;
    }

	public override void StartInteraction (HumanoidMove humanoid, ItemDefinition item)
	{
        // Reset here so that only a state change during this interaction can lead to the save in
        // OnUnZoomEnd.
        this.needSave = false;
        this.inInteraction = true;

        if (this.hasAction == true)
			humanoid.StartAction (this.actionType, null, true);

        if ( this.puzzle != null)
        {
            this.puzzle.ResumeRunes();
            this.puzzle.StartInteraction(humanoid);
        }

        // Runes can be clicked only during an interaction. Activate turns on their box colliders
        // and Resume recomputes their tooltip anchors.
        foreach (LookRune rune in this.runes)
        {
            rune.Activate(true);
            rune.Resume();
        }

        // Without a puzzle, entering the interaction is the only progress: NEW becomes ZOOM and
        // never goes back.
        if ( this.puzzle == null )
            this.currentState = (int)InteractiveState.ZOOM;
    }

	public override void StopInteraction (HumanoidMove humanoid)
	{
        this.inInteraction = false;

        if (this.puzzle != null)
            this.puzzle.StopInteraction(humanoid);

        foreach (LookRune rune in this.runes)
            rune.Activate(false);

        // Only a change in the puzzle's state counts as progress. For example, with currentState 2
        // and the puzzle ending at 3, currentState becomes 3 and, with a save portal, the place is
        // saved at once, or under a CUTOFF camera flagged for OnUnZoomEnd.
        if ( this.puzzle != null && this.puzzle.GetState() != this.currentState)
        {
            this.currentState = this.puzzle.GetState();
            if (this.hasSavePortal == true)
            {
                if (this.interactionSpot.interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF)
                    this.needSave = true;
                else
                    GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(this.GetPlace());
            }
        }

        // Under a CUTOFF camera the action is left running here and stopped in OnUnZoomEnd.
        if ( this.hasAction == true && this.interactionSpot.interactiveCamera.cameraType != InteractiveCamera.InteractiveCameraType.CUTOFF)
    		humanoid.ForceStopAction();
	}

	public override void LoopInteraction (HumanoidMove humanoid)
	{
        if (this.puzzle != null)
            this.puzzle.LoopInteraction(humanoid);

        // Alerts are ignored while the cutoff UI is in transition. Once forceExit is true it stays
        // true until PrepareInteraction or Init.
        if ( this.forceExit == false && GameController.GetInstance().uiController.cutoffUI.IsOnTransition() == false)
            this.forceExit = GameController.GetInstance().uiController.detectionHaloUI.IsOnAlertOrAttack();
    }

	public override bool ForceTransition (HumanoidMove humanoid)
	{
		return false;   // Never exit started action
    }

	public override bool ForceQuit (HumanoidMove humanoid)
	{
        // Without a puzzle, only an alert can end the interaction. With a puzzle, its end also
        // does.
        return this.forceExit == true || (this.puzzle != null && this.puzzle.IsEnd() == true);
	}

	public override bool IsEndInteraction(HumanoidMove humanoid)
	{
		return false;
	}

	public override int GetState ()
	{
        return this.currentState;
	}

	public override bool ForcePlayerToRun ()
	{
		return false;
	}

	public override bool ForcePlayerToWalk ()
	{
		return false;
	}

	public override bool IsOnAction()
	{
		return false;
    }

	public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
	{
        return this.interactionSpot.GetCopy(this, 0.0f, humanoid);
	}

	public override InteractiveCursorType GetCursorType()
	{
        if (this.puzzle == null)
            return InteractiveCursorType.LOOK;

        return InteractiveCursorType.ACTION;
	}

	public override SpotType GetSpotType()
	{
        if (this.puzzle != null && this.puzzle.OnAction() == true)
            return SpotType.TRANSITION;
		return SpotType.LOOK;
	}

	public override bool CanBeUsed (HumanoidMove humanoid)
	{
        // Refused during an alert or attack, while an interaction is already running, or when any
        // use condition fails.
        return GameController.GetInstance().uiController.detectionHaloUI.IsOnAlertOrAttack() == false && this.inInteraction == false && this.CheckUseCondition() == true;
	}

	public override int GetNbState ()
	{
        if (this.hasPuzzle == true)
            return 99; // Consider unlimited state (meta interactive)
        else
            return 2;
	}

	public override bool OpenKeys()
	{
		return true;
	}

    public override void LookAtInteractive (HumanoidMove humanoid)
	{
        humanoid.Look (this.transform);
    }

    public override Vector3 GetLookDirection (HumanoidMove humanoid)
	{
		return this.transform.position - humanoid.transform.position;
	}

	public override bool IsPlayerOnAction ()
	{
		return false;
	}

	public override bool ReUse ()
	{
		return false;
	}

	public override bool IsReady ()
	{
		return true;
	}

	public override Vector3 GetTargetPosition()
	{
		return this.transform.position;
	}

	public override void ForceState (int newState, bool allowTransition = false)
	{
        this.currentState = newState;
        if (this.puzzle != null)
            this.puzzle.SetState(newState);
    }

	public override void OnZoomCut (HumanoidMove humanoid)
	{
        if (this.puzzle != null)
            this.puzzle.OnZoomCut(humanoid);

        GameController.GetInstance().GetPlayerController().StopCinematicSpot();
	}

	public override void OnUnZoomCut (HumanoidMove humanoid)
	{
        if (this.puzzle != null)
            this.puzzle.OnUnZoomCut(humanoid);
    }

	public override void OnUnZoomEnd (HumanoidMove humanoid)
	{
        if (this.puzzle != null)
            this.puzzle.OnUnZoomEnd(humanoid);
        // Catches a puzzle state change that StopInteraction did not already copy. Together with
        // the CUTOFF flag, this leads to at most one save here.
        if (this.puzzle != null && this.puzzle.GetState() != this.currentState)
        {
            this.currentState = this.puzzle.GetState();
            this.needSave = true;
        }
        if ( this.needSave == true)
        {
            if (this.hasSavePortal == true)
                GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(this.GetPlace());
            // Cleared even without a save portal, so the flag never carries over into the next
            // interaction.
            this.needSave = false;
        }
        if (this.hasAction == true)
            humanoid.ForceStopAction();
    }

	public override void OnChangeCamera (AbstractZoneCamera newCamera)
	{
        // The colliders follow whether the spot can be used from the new camera. The runes stay
        // active only while an interaction is running.
        this.EnableColliders( this.interactionSpot.CanBeUsedOnCamera(newCamera) );
        foreach (LookRune rune in this.runes)
            rune.Activate(this.inInteraction);
    }

	public override void IsOverMouse()
	{
	}

	public override void OnOver ()
	{
        GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
    }

	public override bool IsCinematic ()
	{
		return false;
	}

    public override bool NeedLookOnCinematic()
    {
        return true;
    }

    public override void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
    {
        // Adds the puzzle's place and, for a CUTOFF camera, the target zone's place to the set of
        // places loaded with this one. The HashSet drops duplicates.
        if ( this.hasPuzzle == true)
            linkedPlace.Add(new PlaceId(this.puzzleLoader.level, this.puzzleLoader.placeId));
        if (this.interactionSpot.interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF)
            linkedPlace.Add(new PlaceId(this.interactionSpot.interactiveCamera.targetZoneLoader.level, this.interactionSpot.interactiveCamera.targetZoneLoader.placeId));
    }

    public override bool CanBeEscaped()
    {
        // Escape is blocked only while a puzzle is performing an action.
        return this.puzzle == null || this.puzzle.OnAction() == false;
    }

    public override bool ToSave()
    {
        return true;
    }

    public override int GetDefaultState()
    {
        return 0;
    }

    public override bool NeedInteraction()
    {
        return true;
    }

    public override InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    public override void OnItem(ItemDefinition item)
    {
    }

    public override void OnDragOver()
    {
    }

    public override bool CanReceiveItem()
    {
        return false;
    }

    public override void Hide()
    {
    }

    public override bool CanBeUsedByPlayer()
    {
        // Needs the colliders enabled as well as CanBeUsed passing for the player's humanoid.
        return this.colliderEnabled == true && this.CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid()) == true;

    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // A previous browser whose id equals this object's instance id as a string is returned
        // unchanged instead of being rebuilt.
        if ( previousBrowser != null && previousBrowser.GetBrowserId().Equals(this.GetInstanceID().ToString()) == true)
            return previousBrowser;

        if ( this.puzzle == null)
        {
            // Free direction reads only padInteractives[0], so the array must hold at least one
            // line.
            if (this.freePadDirection == true)
                return new ZoomFreeInteractiveBrowser(this.initialPadInteractive, this.padInteractives[0], this.GetInstanceID());
            else
                return new ZoomInteractiveBrowser(this.initialPadInteractive, this.padInteractives, this.GetInstanceID());
        }
        else
            return this.puzzle.GetRefreshedBrowser(previousBrowser);
    }

    public override PNJ GetFollowable()
    {
        return null;
    }

    private bool CheckUseCondition()
    {
        if (this.useConditions != null)
        {
            foreach (AbstractInteractiveState.OperatedOperation condition in this.useConditions)
            {
                if (condition.IsValid() == false)
                    return false;
            }
        }
        return true;
    }

    protected override AbstractInteractive.InteractionPadInfo GetPadInfos()
    {
        return this.padInfos;
    }

    public override OverableUI TryEnterUI(bool onSelect)
    {
        return null;
    }

    public override bool DisplayCursor()
    {
        return true;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool InRadar()
    {
        // padInfos must not be null here. Any distance entry puts the object on the radar.
        return this.padInfos.dists.Length > 0;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
	{
        return new AbstractPadInteractive[0];
	}

    public void OpenJournal(AbstractRuneTip tips)
    {
        // Without a puzzle, the journal lists only the runes the player can use right now, with
        // the clicked rune preselected. With a puzzle, the puzzle decides.
        if (this.puzzle == null)
        {
            List<AbstractRuneTip> runes = new List<AbstractRuneTip>();

            if (this.runes != null)
            {
                foreach (LookRune rune in this.runes)
                {
                    if (rune.CanBeUsedByPlayer() == true)
                        runes.Add(rune);
                }
            }

            LookInteractive.OpenJournal(tips, runes.ToArray());
        }
        else
            this.puzzle.OpenJournal(tips);
    }

    /// <summary>
    /// Outside an active close zoom, or during a cutoff transition, the journal opens in its plain
    /// form. Otherwise each rune's speech line is listed and the page matching tips is preselected.
    /// For example, three runes with tips matching the second give a start index of 1 and a last
    /// index of 2.
    /// </summary>
    public static void OpenJournal(AbstractRuneTip tips, AbstractRuneTip[] runeTips)
	{
		GameController gameController = GameController.GetInstance();
		UIController uiController = GameController.GetInstance().GetUIController();
		
		if (uiController.cutoffUI.IsOnTransition() == true || uiController.closeZoomUI.IsOnZoom() == false)
		{
			gameController.GetJournal().OpenJournal(false);
			return;
		}

        bool foundState = false;
        if (runeTips != null && runeTips.Length > 0)
        {
            int baseIndex = 0;
            SpeechLine[] journalLines = new SpeechLine[runeTips.Length];
            for (int index = 0; index < runeTips.Length; ++index)
            {
                journalLines[index] = runeTips[index].GetSpeechLine();
                if (tips != null && tips.GetInstanceId() == runeTips[index].GetInstanceId())
                {
                    baseIndex = index;
                    foundState = true;
                }
            }

            // With no tips, the list opens at the first line. If tips matches none of the runes,
            // the code falls through and shows only its own line.
            if (foundState == true || tips == null)
            {
                gameController.GetJournal().OpenJournal(journalLines, baseIndex, journalLines.Length - 1, null, true, null, JournalPnjRappelType.PNJ);
                return;
            }
        }
        if (tips == null)
        {
            // Reached with no tips and no runes, so the plain journal opens.
            gameController.GetJournal().OpenJournal(false);
            return;
        }
        else
            gameController.GetJournal().OpenJournal(new SpeechLine[] { tips.GetSpeechLine() }, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
    }

    public override AbstractPadUI GetUIBrowser()
    {
        if (this.hasPuzzle == true && this.puzzle != null)
            return this.puzzle.GetUIBrowser();
        return null;
    }

    public override bool IsRadarNew()
    {
        if ( this.usedForRadar == null || this.usedForRadar.Length == 0 )
            return this.currentState == (int)InteractiveState.NEW;

        foreach (AbstractInteractiveState.OperatedOperation operation in this.usedForRadar)
        {
            if (operation.IsValid() == false)
                return true;
        }

        return false;
    }

    public override void FlagHasBeenUsed()
    {
    }

    public override bool HasBeenFlagUsed()
    {
        return false;
    }
}

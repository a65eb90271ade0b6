/*
 * A multi-state interactive that advances one step each time a humanoid uses it, plays the reached
 * state's humanoid action and fires that state's side effects. Progress runs from initialState
 * through states: loop wraps it, autoReset rewinds from the last state when the interaction stops,
 * and an optional AbstractStateComputer replaces the simple step. Use conditions gate progress,
 * colliders and spot setup, while minActionTime, a pending NOPE and an anchored Operated keep the
 * interaction busy. In close zoom it draws a bloom outline, teaches runes and can supply a pad
 * browser; it also tracks radar newness.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class ActionInteractive : AbstractStatefullInteractive, HumanoidAnchor, AbstractPostEffectMaskMesh
{
    public ActionCursorType actionCursorType;
    public InteractionSpot interactionSpot;
    public ActionInteractiveState[] states;
    /// <summary>
    /// Index into states used as the starting state and by GetDefaultState; ghosts always replay
    /// this state's action.
    /// </summary>
    public int initialState;
    /// <summary>
    /// loop lets the last state wrap to 0; autoReset without loop rewinds to 0 only when an
    /// interaction stops on the last state.
    /// </summary>
    public bool loop;
    public bool autoReset;
    public AbstractInteractiveState.OperatedOperation[] useConditions;
    /// <summary>
    /// When true, failing useConditions does not make the object unusable: it stays clickable and
    /// plays cannotUseHumanoidAction instead of advancing.
    /// </summary>
    public bool actionOnCannotUse;
    public HumanoidActionType cannotUseHumanoidAction;
    public Operated actionAnchor;
    public Transform actionAnchorTransform;
    public float anchorSpeed;
    public bool forceAnchorY;
    /// <summary>
    /// When set, the acting humanoid plays the state action unanchored, and the player is stopped,
    /// turned toward that humanoid and anchored to this object instead.
    /// </summary>
    public bool anchorPlayer;
    public ItemShineUI itemShine;
    public InteractionPadInfo padInfos;
    public MonoBehaviour initialPadInteractive;
    public AbstractPadInteractiveBrowser.PadInteractiveBrowserLine[] padInteractives;
    /// <summary>
    /// Keeps it off the radar even when padInfos has distances.
    /// </summary>
    public bool hideRadar;

    public Renderer outline;
    public int outlineMatId;

    public LookRune[] runes;
    /// <summary>
    /// When empty, radar newness ends at first use; otherwise it lasts until every one of these
    /// operations is valid.
    /// </summary>
    public AbstractInteractiveState.OperatedOperation[] usedForRadar;

    private int currentState;
    /// <summary>
    /// Seconds left of the current state's minActionTime; while positive the object counts as busy.
    /// </summary>
    private float actionTimeLeft;
    /// <summary>
    /// Result of the last OnChangeCamera; Loop refreshes colliders and lights the item shine only
    /// while it is true.
    /// </summary>
    private bool canBeUsedOnCamera;
    /// <summary>
    /// Set from the reached state's nope flag and consumed by LoopInteraction once the humanoid is
    /// free.
    /// </summary>
    private bool needNope;
    /// <summary>
    /// Optional component on the same object; when present it picks the next state and the state
    /// restored on Resume.
    /// </summary>
    private AbstractStateComputer stateComputer;
    private bool hasBeenUsed;

    override public void Init()
    {
        currentState = initialState;
        actionTimeLeft = 0;
        hasBeenUsed = false;
        SearchPlace();
        InitColliders();
        if (itemShine != null)
        {
            itemShine.Init();
        }
        needNope = false;
        stateComputer = GetComponent<AbstractStateComputer>();
        InitSound();
    }

    override public void Loop()
    {
        // The collider refresh is skipped while the player's humanoid is on action.
        if (canBeUsedOnCamera && !GameController.GetInstance().GetPlayerController().GetHumanoid().IsOnAction())
        {
            RefreshColliders();
        }
        if (itemShine != null)
        {
            itemShine.Loop(canBeUsedOnCamera && CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid()));
        }
    }

    override public void PhysicLoop()
    {
    }

    override public void Resume()
    {
        actionTimeLeft = 0;
        if (itemShine != null)
        {
            itemShine.Resume();
        }
        if (stateComputer != null)
        {
            currentState = stateComputer.ResumeState(this);
        }
    }

    override public void PrepareInteraction(HumanoidMove humanoid)
    {
    }

    override public void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
    {
        FlagHasBeenUsed();
        // A ghost never advances the state; it only replays the initial state's action, and not at
        // all with a cutoff camera.
        if (humanoid.IsGhost())
        {
            if (interactionSpot.interactiveCamera.cameraType != InteractiveCamera.InteractiveCameraType.CUTOFF)
            {
                humanoid.StartAction(states[initialState].humanoidAction, this, true);
            }
        }
        else if (loop || currentState < states.Length - 1)
        {
            // Reached only when another step is possible, looping or not yet at the last state; on
            // the last state of a non-looping object the interaction only flags use.
            if (CheckUseCondition())
            {
                if (stateComputer == null)
                {
                    // Simple step: with 3 states, 0 goes to 1 and 1 to 2, and from 2 only a
                    // looping object gets here, wrapping to 0.
                    currentState = (currentState + 1) % states.Length;
                }
                else
                {
                    currentState = stateComputer.ComputeState(this);
                }

                // Guards against a computed state past the array; then no action, event, sound or
                // save happens, and minActionTime and nope keep their previous values.
                if (currentState < states.Length){
                    ActionInteractiveState state = states[currentState];
                    if (state.playSound)
                    {
                        PlaySound(state.soundEventId);
                    }

                    if (interactionSpot.interactiveCamera.cameraType != InteractiveCamera.InteractiveCameraType.CUTOFF)
                    {
                        if (anchorPlayer)
                        {
                            HumanoidMove player =GameController.GetInstance().GetPlayerController().GetHumanoid();
                            humanoid.StartAction(state.humanoidAction, null, false);
                            player.Stop(false, false, true, true);
                            player.LookAt(humanoid.transform.position);
                            player.StartAnchor(this);
                        }
                        else
                        {
                            humanoid.StartAction(state.humanoidAction, this, true);
                        }
                    }
                    foreach (AbstractInteractiveState.OperatedEvent e in state.events)
                    {
                        // Invalid events are skipped; each valid one has its target switched on if
                        // needed before its named trigger is set.
                        if (e.IsValid())
                        {
                            if (!e.triggered.enabled)
                            {
                                e.triggered.enabled = true;
                            }
                            e.triggered.SetTrigger(e.triggerName);
                        }
                    }

                    if (state.interactiveToForces != null)
                    {
                        foreach (ActionToForce actionToForce in state.interactiveToForces)
                        {
                            actionToForce.ForceActionInteractiveState();
                        }
                    }

                    // For states flagged as save portals, the place that owns this object is saved
                    // through the game save.
                    if (state.hasSavePortal)
                    {
                        GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(GetPlace());
                    }

                    needNope = state.nope;
                    // Starts the busy timer; LoopInteraction counts it down, and IsOnAction stays
                    // true until it runs out.
                    actionTimeLeft = state.minActionTime;
                }
            }
            else
            {
                // Failed use conditions leave the state unchanged and only play the refusal
                // action.
                humanoid.StartAction(cannotUseHumanoidAction, null, true);
            }
        }
    }

    private void RefreshColliders()
    {
        // Colliders are on when the object can be used now, or plays a refusal when it cannot, and
        // a further state is reachable: not yet last, looping, or auto-resetting.
        EnableColliders((actionOnCannotUse || CheckUseCondition()) && (currentState < states.Length - 1 || loop || autoReset && !loop));
    }

    private bool CheckUseCondition()
    {
        // Null or empty condition lists count as satisfied; the first invalid operation fails the
        // whole check.
        if (useConditions != null)
        {
            foreach (AbstractInteractiveState.OperatedOperation operation in useConditions)
            {
                if (!operation.IsValid())
                {
                    return false;
                }
            }
        }

        return true;
    }

    override public void StopInteraction(HumanoidMove humanoid)
    {
        // Rewinding to 0 means the next use advances to state 1, not to initialState.
        if (autoReset && !loop && currentState == states.Length - 1)
        {
            currentState = 0;
        }
    }

    override public void LoopInteraction(HumanoidMove humanoid)
    {
        if (actionTimeLeft > 0)
        {
            // Counts down once per frame while the interaction loops; a slightly negative value
            // still reads as idle.
            actionTimeLeft -= Time.deltaTime;
        }

        // The NOPE reaction waits until the humanoid's current action ends and is played only
        // once.
        if (needNope && !humanoid.IsOnAction())
        {
            humanoid.StartAction(HumanoidActionType.NOPE, null, true);
            needNope = false;
        }
    }

    override public bool ForceTransition(HumanoidMove humanoid)
    {
        // Stays in transition while either this object or the humanoid is busy.
        return IsOnAction(humanoid);
    }

    override public bool ForceQuit(HumanoidMove humanoid)
    {
        UIController uIController = GameController.GetInstance().GetUIController();
        // Quitting also waits for any cutoff transition and for close zoom to end.
        return !IsOnAction(humanoid) && !uIController.cutoffUI.IsOnTransition() && !uIController.closeZoomUI.IsOnZoom();
    }

    override public bool ForcePlayerToRun()
    {
        return false;
    }

    override public bool ForcePlayerToWalk()
    {
        return false;
    }

    private bool IsOnAction(HumanoidMove humanoid)
    {
        return IsOnAction() || humanoid.IsOnAction();
    }

    override public bool IsOnAction()
    {
        return actionTimeLeft > 0 || (actionAnchor != null && actionAnchor.IsOnAnchorAction()) || needNope;
    }

    override public bool IsEndInteraction(HumanoidMove humanoid)
    {
        return true;
    }

    override public int GetState()
    {
        return currentState;
    }

    override public InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
    {
        // Copies the configured spot with an angle of 180.
        InteractionSpot spot = interactionSpot.GetCopy(this, 180f, humanoid);
        
        // When conditions fail, the spot gets a default camera; with actionOnCannotUse it also
        // becomes a non-cinematic static spot with a distanceToActionMax of -1, looking at this
        // object.
        if (!CheckUseCondition()){
            spot.interactiveCamera = new InteractiveCamera();
            if (actionOnCannotUse)
            {
                spot.cinematic = false;
                spot.staticPosition = true;
                spot.forceTargetPosition = false;
                spot.distanceToActionMax = -1f;
                spot.lookAt = transform;
            }
        }
        return spot;
    }

    override public InteractiveCursorType GetCursorType()
    {
        switch (actionCursorType)
        {
            case ActionCursorType.TALK:
                return InteractiveCursorType.TALK;

            case ActionCursorType.LOOK:
                return InteractiveCursorType.LOOK;

            case ActionCursorType.PORTAL:
                return InteractiveCursorType.PORTAL_OPEN;

            case ActionCursorType.PORTAL_CLOSED:
                return InteractiveCursorType.PORTAL_CLOSED;

            default:
                return InteractiveCursorType.ACTION;
        }
    }

    override public SpotType GetSpotType()
    {
        if (IsOnAction())
        {
            return SpotType.TRANSITION;
        }
        else if (GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            return SpotType.LOOK;
        }

        return SpotType.WALK;
    }

    override public bool CanBeUsed(HumanoidMove humanoid)
    {
        // Failing conditions block use only when no refusal action is configured.
        if (!actionOnCannotUse && !CheckUseCondition())
        {
            return false;
        }

        AbstractSpot humanoidSpot = humanoid.GetCurrentSpot();
        bool isInsideSpot = false;
        // Exact type comparison: only a spot whose runtime type is InteractionSpot itself, and
        // which belongs to this object, counts as being inside.
        if (humanoidSpot.GetType().Equals(typeof(InteractionSpot)))
        {
            InteractionSpot interactionSpot = (InteractionSpot)humanoidSpot;
            if (GetInstanceID() == interactionSpot.GetInteractive().GetInstanceID())
            {
                isInsideSpot = true;
            }
        }

        // A busy object can still be used by a humanoid standing in its own spot; use also needs a
        // reachable next state, as in RefreshColliders.
        return (!IsOnAction() || isInsideSpot) && (loop || currentState < states.Length - 1 || autoReset && !loop);
    }

    override public int GetNbState()
    {
        return states.Length;
    }

    override public void ForceState(int newState, bool allowTransition = false)
    {   
        // Colliders are recomputed right away for the forced state.
        currentState = newState;
        RefreshColliders();
    }

    override public bool OpenKeys()
    {
        return false;
    }

    override public void LookAtInteractive(HumanoidMove humanoid)
    {
        humanoid.LookToward(GetLookDirection(humanoid));
    }

    override public Vector3 GetLookDirection(HumanoidMove humanoid)
    {
        return -transform.forward;
    }

    override public bool IsPlayerOnAction()
    {
        return interactionSpot.IsPlayerOnAction();
    }

    override public bool ReUse()
    {
        return false;
    }

    override public bool IsReady()
    {
        return true;
    }

    override public Vector3 GetTargetPosition()
    {
        return transform.position;
    }

    override public void OnZoomCut(HumanoidMove humanoid)
    {
        // Ghosts show the initial state's action and others the current state's; states is indexed
        // directly, so currentState must lie inside the array.
        if (humanoid.IsGhost())
        {
            humanoid.StartAction(states[initialState].humanoidAction, this, false);
        }
        else
        {
            humanoid.StartAction(states[currentState].humanoidAction, this, false);
        }
        // Each rune the player can currently use is added to the language data of its
        // inscription's language.
        if (runes != null && runes.Length != 0) {
            LanguageController languageController = GameController.GetInstance().GetLanguageController();
            foreach (LookRune rune in runes) {
                if (rune.CanBeUsedByPlayer()) {
                    languageController.GetLanguageData(rune.inscription.inscription.language).AddRunes(rune.inscription.inscription);
                }
            }
        }
    }

    override public void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    override public void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    override public void OnChangeCamera(AbstractZoneCamera newCamera)
    {
        // Colliders follow camera usability only while a further state is reachable; otherwise
        // they are left as they are.
        canBeUsedOnCamera = interactionSpot.CanBeUsedOnCamera(newCamera);
        if (currentState < states.Length - 1 || loop || autoReset && !loop)
        {
            EnableColliders(canBeUsedOnCamera);
        }
    }

    override public void IsOverMouse()
    {
        // The outline bloom is shown only during close zoom, the same case in which DisplayCursor
        // hides the cursor.
        if (outline != null && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    override public void OnOver()
    {
        GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
    }

    override public bool IsCinematic()
    {
        return false;
    }

    override public bool NeedLookOnCinematic()
    {
        return true;
    }

    override public void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
    {
    }

    override public bool CanBeEscaped()
    {
        // Escape is allowed only during close zoom.
        return GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    override public bool ToSave()
    {
        return true;
    }

    override public int GetDefaultState()
    {
        return initialState;
    }

    public Transform GetAnchorTransform()
    {
        // Anchor precedence: an explicit actionAnchorTransform, then the Operated's own transform,
        // otherwise null.
        if (actionAnchorTransform != null)
        {
            return actionAnchorTransform;
        }
        else if (actionAnchor == null)
        {
            return null;
        }
        return actionAnchor.transform;
    }

    public float GetSpeed()
    {
        // Without an Operated anchor the speed is 1, even when actionAnchorTransform is set.
        if (actionAnchor == null)
        {
            return 1f;
        }
        return anchorSpeed;
    }

    override public bool NeedInteraction()
    {
        return true;
    }

    override public InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    override public void OnItem(ItemDefinition item)
    {
    }

    override public void OnDragOver()
    {
    }

    override public bool CanReceiveItem()
    {
        return false;
    }

    override public void Hide()
    {
    }

    override public bool CanBeUsedByPlayer()
    {
        // The player can use it only while its colliders are on and CanBeUsed passes for the
        // player's humanoid.
        return colliderEnabled  && CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
    }

    override public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if (previousBrowser != null)
        {
            // A browser already built for this object, identified by its instance ID as a string,
            // is kept rather than rebuilt.
            if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
            {
                return previousBrowser;
            }
        }
        
        // A new zoom browser is made only for cutoff-camera objects with an initial pad
        // interactive, while close zoom and a cinematic are both active; otherwise null.
        if (initialPadInteractive != null && interactionSpot.interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF)
        {
            UIController uIController = GameController.GetInstance().GetUIController();
            if (uIController.closeZoomUI.IsOnZoom() && uIController.cinematicUI.IsCinematic())
            {
                return new ZoomInteractiveBrowser(initialPadInteractive, padInteractives, GetInstanceID());
            }
        }
        return null;
    }

    override public PNJ GetFollowable()
    {
        return null;
    }

    public void ForceStop()
    {
        if (actionAnchor != null)
        {
            actionAnchor.ForceStop();
        }
    }

    override protected AbstractInteractive.InteractionPadInfo GetPadInfos()
    {
        return padInfos;
    }

    override public OverableUI TryEnterUI(bool onSelect)
    {
        // Selecting it applies the same zoom-only outline highlight as hovering.
        IsOverMouse();
        return null;
    }

    override public bool DisplayCursor()
    {
        return outline == null || !GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    override public ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public bool ForceY()
    {
        return forceAnchorY;
    }

    public bool OnlyOneFrame()
    {
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        if (outline != null)
        {
            // Draws the outline renderer's outlineMatId submesh with the shared outline bloom
            // material.
            commandBuffer.DrawRenderer(outline, GameController.GetInstance().GetUIController().outlineBloomMat, outlineMatId);
        }
    }

    override public bool InRadar()
    {
        // Listed on the radar only when padInfos has at least one distance and hideRadar is off.
        return padInfos.dists.Length != 0 && !hideRadar;
    }

    override public AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(padInteractives);
    }

    public void OpenJournal(AbstractRuneTip tips)
    {
        // Only runes the player can currently use are passed on to the journal.
        List<AbstractRuneTip> runesToOpen = new List<AbstractRuneTip>();
        if (runes != null) {
            foreach (LookRune rune in runes) {
                if (rune.CanBeUsedByPlayer()) {
                    runesToOpen.Add(rune);
                }
            }
        }
        LookInteractive.OpenJournal(tips, runesToOpen.ToArray());
    }

    override public AbstractPadUI GetUIBrowser()
    {
        return null;
    }

    override public bool IsRadarNew()
    {
        // Without usedForRadar the object is new until its first use; with it, it stays new while
        // any listed operation is invalid, whatever the use.
        if (usedForRadar == null || usedForRadar.Length == 0)
        {
            return !hasBeenUsed;
        }

        foreach (AbstractInteractiveState.OperatedOperation operation in usedForRadar)
        {
            if (!operation.IsValid())
            {
                return true;
            }
        }
        return false;
    }

    override public void FlagHasBeenUsed()
    {
        // Use is recorded only when there is no usedForRadar list; with a list the flag is set to
        // false.
        hasBeenUsed = usedForRadar == null || usedForRadar.Length == 0;
    }

    override public bool HasBeenFlagUsed()
    {
        return hasBeenUsed;
    }

    [System.Serializable]
    public class ActionToForce
    {
        public AbstractInteractive actionInteractiveLoader;
        public int forceState;

        public void ForceActionInteractiveState()
        {
            // Forces the target's state with transitions allowed.
            actionInteractiveLoader.ForceState(forceState, true);
        }
    }

    [System.Serializable]
    public class ActionInteractiveState
    {
        public HumanoidActionType humanoidAction;
        public AbstractInteractiveState.OperatedEvent[] events;
        /// <summary>
        /// Seconds the interaction stays busy after this state is reached.
        /// </summary>
        public float minActionTime;
        /// <summary>
        /// Queues a NOPE reaction once the state's action has finished.
        /// </summary>
        public bool nope;
        public ActionToForce[] interactiveToForces;
        public bool hasSavePortal;
        public bool playSound;
        /// <summary>
        /// Passed to PlaySound when playSound is set.
        /// </summary>
        public int soundEventId;
    }

    public enum ActionCursorType
    {
        ACTION,
        TALK,
        LOOK,
        PORTAL,
        PORTAL_CLOSED
    }
}

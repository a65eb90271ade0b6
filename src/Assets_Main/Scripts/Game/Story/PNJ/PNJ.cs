/*
 * Runs a non-player character through a list of scripted steps. Each step has a target spot, a
 * wait behaviour, optional speech and transitions whose conditions choose the next step index.
 * Init builds the skin and an initial spot for step 0, then enters that step through GoToNextStep.
 * Loop runs every frame: it waits for the mover's spot to finish, polls the current step's
 * transitions using the accumulated waitTime, and also drives look-at and speech bubbles. The
 * interaction callbacks move the talk cycle from BEFORE_TALK to TALK and back to IDDLE, and set
 * hasTalked, which is what unlocks WAIT_TALK steps. An optional detector can freeze step logic,
 * push the player back or catch them, and follower queries walk leader chains through FollowSpot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering;

/// <summary>
/// Besides the interactive contract, it implements the post-effect mask interface through
/// OnlyOneFrame and DrawOnFX. Its per-instance progress lives in step, prevStep, waitTime, state,
/// goToNextSpot, isCinematic, hasTalked, isHide and end, and almost every method reads the current
/// step through GetStep.
/// </summary>
public class PNJ : AbstractStatefullInteractive, AbstractPostEffectMaskMesh
{
    #region Enums

    /// <summary>
    /// Talk cycle driven by the interaction callbacks: PrepareInteraction sets BEFORE_TALK,
    /// StartInteraction sets TALK or IDDLE, StopInteraction sets IDDLE or AFTER_TALK, and Loop
    /// turns AFTER_TALK back into IDDLE after resuming the mover.
    /// </summary>
    public enum PNJState
    {
        IDDLE,
        BEFORE_TALK,
        TALK,
        AFTER_TALK,
        /// <summary>
        /// Because ANGRY restarts numbering at 0, ANGRY, ACTION, INFORMATIVE and END_INFORMATIVE
        /// share the values of IDDLE, BEFORE_TALK, TALK and AFTER_TALK, so a switch case on one of
        /// them also matches its twin.
        /// </summary>
        ANGRY = 0, ACTION, INFORMATIVE, END_INFORMATIVE // étapes du reclus de IntercomPuzzle
    }
    
    /// <summary>
    /// How a step's walk is treated. CINEMATIC and CINEMATIC_LOOK set isCinematic in GoToNextStep,
    /// and INTERRUPTIBLE lets CanBeUsed accept use while walking. TALK starts the step's speech as
    /// the walk begins and makes the NPC usable only while it walks.
    /// </summary>
    public enum PNJMoveType
    {
        NONE = 0,
        INTERRUPTIBLE = 1,
        CINEMATIC_LOOK = 2,
        CINEMATIC = 3,
        TALK = 4
    }
    
    /// <summary>
    /// What the NPC does once at its spot. The three WAIT_TALK kinds block transitions until the
    /// player has talked, HIDE hides the skin, and ACTION and ACTION_LOOK start an action.
    /// CALL_PLAYER and TALK_ALONE show a bubble when the anchor is on screen, and CINEMATIC stops
    /// StopCinematic from clearing isCinematic.
    /// </summary>
    public enum PNJWaitType
    {
        NONE = 0,
        LOOK_PLAYER = 1,
        CALL_PLAYER = 2,
        WAIT_TALK = 3,
        WAIT_TALK_LOOK = 4,
        CINEMATIC = 5,
        HIDE = 6,
        ACTION = 7,
        ACTION_LOOK = 8,
        TALK_ALONE = 9,
        WAIT_TALK_NO_CINEMATIC = 10
    }
    
    #endregion
    
    #region Attributes

    /// <summary>
    /// When set, SetEnd hides the skin and marks the NPC as ended; otherwise SetEnd only turns
    /// obstacle carving on.
    /// </summary>
    [Header("Virtual object")]
    public bool hideInEnd;
    /// <summary>
    /// Interaction spot used by GetInteractionSpot when the current step has no specific spot.
    /// </summary>
    public InteractionSpot defaultSpot;
    /// <summary>
    /// Instantiated once in Init; when null the NPC has no detection, and Loop treats its detection
    /// level as 0.
    /// </summary>
    public PNJDetector detectorTemplate;
    /// <summary>
    /// Each of these is sent ForceDetectPlayer(null) when LaunchAttack runs.
    /// </summary>
    public PNJ[] pnjsToAlert;
    /// <summary>
    /// Doors whose layers AddDoorLayer and RemoveDoorLayer leave untouched, and which
    /// ResetDoorLayer re-adds; Init replaces null with an empty array.
    /// </summary>
    public Door[] ignoredDoors;

    [Header("Follower")] 
    public PNJ follower;
    public float followerDistance;
    /// <summary>
    /// Spacing added per leader link by GetInitialFollowPosition, along the head's initial
    /// direction.
    /// </summary>
    public float followerDistanceInit;
    /// <summary>
    /// Passed to every FollowSpot this NPC creates when a step targets another PNJ.
    /// </summary>
    public float followerTeleportDist;
    public float leaderOffsetY;
    public bool followableByPlayer;
    /// <summary>
    /// Parented under this transform by Init and Resume so they move with it, and detached again by
    /// LaunchAttack.
    /// </summary>
    public PNJ[] staticFollowers;
    /// <summary>
    /// Every condition must be valid for FollowableByPlayer to return true.
    /// </summary>
    public AbstractInteractiveState.OperatedOperation[] followableConditions;
    /// <summary>
    /// Reparented under the mover's transform in Init so it travels with the walking humanoid. It
    /// is toggled with the skin, and its presence changes how OnPlayerCollision reacts.
    /// </summary>
    public Collider followCollider;

    [Header("UI")] 
    public InteractionPadInfo padInfos;
    /// <summary>
    /// Drawn with the outline bloom material by DrawOnFX; when null nothing is drawn.
    /// </summary>
    public Renderer overRenderer;
    /// <summary>
    /// Radar conditions: while any is invalid IsRadarNew returns true, and while the array is
    /// non-empty FlagHasBeenUsed never sets hasBeenUsed.
    /// </summary>
    public AbstractInteractiveState.OperatedOperation[] usedForRadar;

    #endregion
    
    /// <summary>
    /// Layer mask for the raycasts in SeePlayer and GetTargetPosition, filled in Init.
    /// </summary>
    private int lookLayer;

    private HumanoidMove pnjMove;
    /// <summary>
    /// Index into tasks of the step being entered or walked to; GetStep clamps it to the last task
    /// when it runs past the end.
    /// </summary>
    private int step;
    /// <summary>
    /// Last step actually reached. It equals step once the NPC stands at its spot, GetState reports
    /// it, and Resume restarts from it.
    /// </summary>
    private int prevStep;
    /// <summary>
    /// Seconds spent at the current spot, reset on every step change; each transition compares it
    /// with its own waitTime.
    /// </summary>
    private float waitTime;
    private PNJState state;
    /// <summary>
    /// True while the mover walks toward a non-static interaction spot, and false when the step
    /// needs no walk or follows another PNJ.
    /// </summary>
    private bool goToNextSpot;
    /// <summary>
    /// Whether the player is held in a cinematic by this NPC; read by IsCinematic and
    /// NeedLookOnCinematic and cleared by StopCinematic.
    /// </summary>
    private bool isCinematic;
    
    private SpeechUI speechUI;
    private DetectionUI detectionUI;

    /// <summary>
    /// Set only by SetEnd when hideInEnd is on. While true, Loop no longer polls transitions and
    /// the WAIT_TALK cinematic checks are ignored.
    /// </summary>
    private bool end;

    /// <summary>
    /// Set by StopInteraction and cleared on every step change. It lets WAIT_TALK steps start
    /// counting waitTime and keeps IsCinematic true after the talk.
    /// </summary>
    private bool hasTalked;
    private PNJDetector detector;
    /// <summary>
    /// Facing recorded on arrival, which StopInteraction restores after a talk on a NONE step.
    /// </summary>
    private Vector3 orientationBeforeTalk;
    /// <summary>
    /// Written by the detector through a ref in PhysicLoop and by ForceDetectPlayer, then passed to
    /// the mover every frame.
    /// </summary>
    private bool forceRun;

    /// <summary>
    /// Skin renderers and particles gathered in Init; HideSkin and ShowSkin toggle only these, not
    /// other children.
    /// </summary>
    private Renderer[] renderers;
    private ParticleSystem[] particles;
    private NavMeshObstacle[] obstacles;

    /// <summary>
    /// Local offsets of staticFollowers, index-aligned with that array, recorded in Init and
    /// reapplied by Resume.
    /// </summary>
    public Vector3[] staticFollowersInitialOffset;
    
    private bool isHide;
    /// <summary>
    /// When false, GoToNextStep never walks: each step uses a WalkSpot at the current position, and
    /// the step's player cinematic is launched instead.
    /// </summary>
    public bool needAgent;
    public ObstacleAvoidanceType obstacleAvoidanceType;
    public float moveSpeedsRate;
    /// <summary>
    /// Step list. Init overwrites the target of entry 0 with a spot at the NPC's starting pose.
    /// </summary>
    public PNJStep[] tasks;
    public PNJSkinType skinType;
    public int skinVariationId;

    private bool hasBeenUsed;
    
    /// <summary>
    /// The call order matters here. The skin must exist before renderers and particles are
    /// gathered, and pnjMove must be found before the first GoToNextStep. The detector and static
    /// followers are set up after the first step has been entered.
    /// </summary>
    public override void Init()
    {
        lookLayer = LayerMask.GetMask("Decors", "DecorsNonCliquable", "Player");
        isHide = false;

        if (ignoredDoors == null)
            ignoredDoors = new Door[0];

        hasBeenUsed = false;

        SearchPlace();

        obstacles = GetComponentsInChildren<NavMeshObstacle>();

        // Skin prefab chosen by skinType, parented here with its local pose reset so it sits
        // exactly on this object.
        PNJSkin pnjSkin = Instantiate(GameController.GetInstance().pnjSkinLoader.GetSkin(skinType), transform);
        
        pnjSkin.transform.localPosition = Vector3.zero;
        pnjSkin.transform.localRotation = Quaternion.identity;

        pnjSkin.Init(skinVariationId, false);

        renderers = pnjSkin.GetComponentsInChildren<Renderer>();
        particles = pnjSkin.GetComponentsInChildren<ParticleSystem>();
        
        InitColliders();

        pnjMove = GetComponentInChildren<HumanoidMove>();

        step = 0;
        prevStep = 0;

        // The loop only acts at i == 0: step 0 gets a new CinematicTarget placed at the current
        // pose, so step 0 means standing where the NPC was put in the scene.
        if (tasks.Length != 0)
        {
            for (int i = 0; i < tasks.Length; i++)
            {
                if (i == 0)
                {
                    // Created under the NPC's parent, not under the NPC, so the spot stays put
                    // when the NPC moves.
                    GameObject spot = new GameObject(this.name + "-InitSpot");
                    spot.transform.parent = transform.parent;
                    spot.transform.position = transform.position;
                    spot.transform.rotation = transform.rotation;

                    tasks[0].SetTargetSpot(spot.AddComponent<CinematicTarget>());
                    tasks[0].GetTargetSpot().Init();
                }
            }
            
            // Passing init as true makes GoToNextStep call pnjMove.Init instead of ChangeSpot; the
            // mover is stopped right after so nothing starts walking.
            GoToNextStep(step, true, false, false);
            pnjMove.Stop(false, false, false);
            end = false;
        }
        else
        {
            // Without tasks the NPC is placed on a WalkSpot at its own position and marked ended
            // at once.
            pnjMove.Init(new WalkSpot(this.transform.position, pnjMove, false, false), false, needAgent, moveSpeedsRate, HumanoidAnimatorType.DEFAULT, 0, obstacleAvoidanceType);

            goToNextSpot = false;
            isCinematic = false;
            SetEnd();
        }
        
        orientationBeforeTalk = pnjMove.transform.forward;
        hasTalked = false;
        
        state = PNJState.IDDLE;
        waitTime = 0;

        forceRun = false;

        if (detectorTemplate == null)
        {
            detector = null;
        }
        else
        {
            // Each NPC gets its own copy of the template so detection state is not shared.
            detector = Instantiate(detectorTemplate);
            detector.Init();
        }
        
        if (followCollider != null)
            followCollider.transform.parent = pnjMove.transform;

        // A null array still gives an empty offsets array, so Resume's null check and index
        // alignment hold.
        if (staticFollowers == null)
        {
            staticFollowersInitialOffset = new Vector3[0];
        }
        else
        {
            staticFollowersInitialOffset = new Vector3[staticFollowers.Length];
            for (int i = 0; i < staticFollowers.Length; i++)
            {
                // Rotation is reset and the local position recorded so Resume can snap each
                // follower back to the same offset.
                staticFollowers[i].transform.parent = transform;
                staticFollowers[i].transform.localRotation = Quaternion.identity;
                staticFollowersInitialOffset[i] = staticFollowers[i].transform.localPosition;
            }
        }
    }
    
    /// <summary>
    /// Per-frame driver. When detection reaches 1 the step logic and talk states freeze, but the
    /// mover's Loop still runs at the end.
    /// </summary>
    public override void Loop()
    {
        float detectionLevel;
        
        // A hidden NPC or one without a detector counts as undetecting, and the detection UI is
        // only refreshed while a detector is active.
        if (detector == null || isHide)
        {
            detectionLevel = 0f;
        }
        else
        {
            detectionLevel = detector.GetDetectionLevel();
            if (detectionUI != null)
                detectionUI.UpdateState(detectionLevel);
        }

        if (detectionLevel < 1) // if is not being caught
        {
            switch (state)
            {
                // Also matches ANGRY, which shares value 0.
                case PNJState.IDDLE:
                {
                    
                    if (!end)
                    {
                        // With step past the last task, transitions are no longer polled, but the
                        // look and speech part below still runs on the clamped step.
                        if (step < tasks.Length)
                        {
                            if (this.goToNextSpot) // is going to next spot
                            {
                                // Polls the spot the mover is heading to; nothing changes while it
                                // is still IN_PROGRESS.
                                SpotState spotState = pnjMove.GetCurrentSpot().GetSpotState();

                                if (spotState != SpotState.IN_PROGRESS)
                                {
                                    // Arrival: prevStep catches up with step, so GetState now
                                    // reports this step. Carving is only on for the WAIT_TALK
                                    // kinds, where the NPC waits for the player, and a step with
                                    // no transitions ends the NPC.
                                    if (spotState == SpotState.SUCCESS)
                                    {
                                        PNJStep nextTask = GetStep();
                                        goToNextSpot = false;
                                        prevStep = step;

                                        if (nextTask.HasNextStep())
                                        {
                                            PNJWaitType waitType = nextTask.waitType;
                                            waitTime = 0;
                                            
                                            pnjMove.SetObtacleCarving(waitType == PNJWaitType.WAIT_TALK || waitType == PNJWaitType.WAIT_TALK_LOOK || waitType == PNJWaitType.WAIT_TALK_NO_CINEMATIC);
                                        }
                                        else
                                        {
                                            SetEnd();
                                        }

                                        // Recorded at arrival so a later talk on a NONE step can
                                        // turn the NPC back to this facing.
                                        orientationBeforeTalk = pnjMove.transform.forward;

                                        // Saves only on arrival at a step flagged with a save
                                        // portal.
                                        if (!goToNextSpot && nextTask.hasSavePortal)
                                            GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(GetPlace());
                                    }
                                    else
                                    {
                                        // Any result other than success re-enters the same step,
                                        // which rebuilds the spot and tries again.
                                        GoToNextStep(step, false, false, true);
                                    }

                                    if (speechUI != null)
                                        speechUI.StopSpeech();

                                    hasTalked = false;
                                }
                            }
                            else if (!goToNextSpot && !IsOnAction() && !pnjMove.IsOnTalk())
                            {
                                // At the spot and idle. Since && binds tighter than ||, time is
                                // counted unless the step is a WAIT_TALK kind not yet talked to.
                                // Example: a WAIT_TALK step whose transition waits 2 s moves on
                                // only 2 s of frames after the player's talk ends.
                                PNJStep task = GetStep();
                                int nextStep;
                                if (task.waitType != PNJWaitType.WAIT_TALK && task.waitType != PNJWaitType.WAIT_TALK_LOOK && task.waitType != PNJWaitType.WAIT_TALK_NO_CINEMATIC || hasTalked)
                                {
                                    waitTime += Time.deltaTime;
                                    // No item is passed here, so transitions that need an item
                                    // never fire from Loop; only OnItem supplies one.
                                    nextStep = task.GetNextStep(waitTime, null);
                                }
                                else
                                {
                                    nextStep = -1;
                                }
                                
                                if (nextStep >= 0)
                                {
                                    GoToNextStep(nextStep, false, false, true);
                                    
                                    if (speechUI != null)
                                        speechUI.StopSpeech();

                                    hasTalked = false;
                                }
                                else if (isCinematic)
                                {
                                    StopCinematic();
                                }
                            }
                        }
                    }
                    else if (isCinematic && !IsOnAction())
                    {
                        StopCinematic();
                    }

                    PlayerController playerController = GameController.GetInstance().GetPlayerController();

                    if (!goToNextSpot)
                    {
                        // This local named step shadows the int field step for the rest of this
                        // block.
                        PNJStep step = GetStep();
                        
                        // ACTION_LOOK keeps facing the player even during actions, which the
                        // branch below would block.
                        if (step.waitType == PNJWaitType.ACTION_LOOK)
                        {
                            pnjMove.LookAt(playerController.transform.position);
                        }
                        else if (!playerController.IsOnAction() && !IsOnAction())
                        {
                            // Sitting NPCs never turn their body toward the player.
                            if (GetAnimatorType() != HumanoidAnimatorType.SIT && (step.waitType == PNJWaitType.CALL_PLAYER || step.waitType == PNJWaitType.LOOK_PLAYER || step.waitType == PNJWaitType.WAIT_TALK_LOOK))
                            {
                                pnjMove.LookAt(playerController.transform.position);
                            }

                            // The bubble is handled only once the mover has settled and no talk
                            // animation plays. It closes when Utils.IsSeen reports the anchor off
                            // screen and reopens when it is back in view.
                            if (speechUI != null && (step.waitType == PNJWaitType.CALL_PLAYER || step.waitType == PNJWaitType.TALK_ALONE) && (!pnjMove.NeedUpdatePositionRotation() && !pnjMove.GetAnimator().IsOnTalk()))
                            {
                                if (speechUI.IsDiplayed())
                                {
                                    if (!Utils.IsSeen(pnjMove.GetSpeechAnchor()))
                                        speechUI.StopSpeech();
                                }
                                else if (Utils.IsSeen(pnjMove.GetSpeechAnchor()))
                                {
                                    Speech speech = step.speech;
                                    if (speech != null)
                                    {
                                        speechUI.StartSpeech(speech, this, pnjMove.GetAnimator(), true);

                                        // With noTalkAction the speech event fires at once instead
                                        // of through a talk animation.
                                        if (speech.noTalkAction)
                                        {
                                            speechUI.OnSpeechEvent();
                                        }
                                        else
                                        {
                                            pnjMove.StartTalk(speech.talkAction, step.waitType == PNJWaitType.TALK_ALONE, speechUI);
                                        }
                                    }
                                }
                            }
                        }
                        
                    }

                    break;
                }
                
                // Also matches END_INFORMATIVE. The mover, paused in PrepareInteraction, resumes
                // here, and the IDDLE logic runs again from the next frame.
                case PNJState.AFTER_TALK:
                {
                    pnjMove.Resume();
                    
                    state = PNJState.IDDLE;
                    
                    break;
                }
            }
        }

        // Outside IDDLE the mover is told it is not idle, so BEFORE_TALK and TALK do not run idle
        // behaviour.
        pnjMove.Loop(state == PNJState.IDDLE, false, forceRun, GetAnimatorType());
    }
    
    public override void PhysicLoop()
    {
        // The detector may raise forceRun through the ref before the mover's physics step reads
        // it.
        if (detector != null && !isHide)
            detector.PhysicLoop(this, ref forceRun);

        pnjMove.PhysicLoop(forceRun, false);
    }

    /// <summary>
    /// End handling. Without hideInEnd, end stays false, so Loop keeps its normal branch and the
    /// NPC just becomes an obstacle that carves the navmesh.
    /// </summary>
    private void SetEnd()
    {
        if (hideInEnd)
        {
            HideSkin();
            end = true;
        }
        else
        {
            pnjMove.SetObtacleCarving(true);
            end = false;
        }
    }

    /// <summary>
    /// Undoes HideSkin, but only when hidden, and restores the footstep id of the current step that
    /// HideSkin had set to -1.
    /// </summary>
    private void ShowSkin()
    {
        if (isHide)
        {
            foreach (Collider col in colliders)
            {
                col.enabled = true;
            }
            
            if (followCollider != null)
                followCollider.gameObject.SetActive(true);
            
            foreach (Renderer rend in renderers)
            {
                rend.enabled = true;
            }

            foreach (ParticleSystem part in particles)
            {
                part.gameObject.SetActive(true);
            }

            foreach (NavMeshObstacle obstacle in obstacles)
            {
                obstacle.enabled = true;
            }

            pnjMove.EnableAgent(true);
            pnjMove.SetObtacleCarving(true);
            pnjMove.SetObtacle(true);
            pnjMove.SetCanBeObstacle(true);
            pnjMove.GetAnimator().SetFootStepId(GetStep().footStepId);

            isHide = false;
        }
    }
    
    /// <summary>
    /// Disables collision, visuals, navmesh obstacles and the agent together. Afterwards Loop and
    /// PhysicLoop ignore the detector, and CanBeUsed, FollowableByPlayer and OnPlayerCollision all
    /// treat the NPC as absent.
    /// </summary>
    public void HideSkin()
    {
        foreach (Collider col in colliders)
        {
            col.enabled = false;
        }
        
        if (followCollider != null)
            followCollider.gameObject.SetActive(false);

        foreach (NavMeshObstacle obstacle in obstacles)
        {
            obstacle.enabled = false;
        }

        foreach (Renderer rend in renderers)
        {
            rend.enabled = false;
        }
        
        foreach (ParticleSystem part in particles)
        {
            part.gameObject.SetActive(false);
        }

        pnjMove.SetObtacleCarving(false);
        pnjMove.SetObtacle(false);
        pnjMove.EnableAgent(false);
        pnjMove.SetCanBeObstacle(false);
        pnjMove.GetAnimator().SetFootStepId(-1);

        isHide = true;
    }
    
    /// <summary>
    /// Central step change, used by Init, Loop, Resume, the state setters and OnItem. It picks a
    /// spot for the new step, hands it to the mover, sets up idle, hide or action, optionally
    /// teleports, then resets waitTime and hasTalked. With save set, it saves only when the step is
    /// reached at once.
    /// </summary>
    public void GoToNextStep(int nextStep, bool init, bool forcePosition, bool save)
    {
        GameController gameController = GameController.GetInstance();

        // prevStep briefly holds the old step; it catches up below when no walk is needed, or in
        // Loop on arrival.
        prevStep = step;
        step = nextStep;
        PNJStep task = GetStep();
        
        // Any step change makes a hidden NPC visible again; a HIDE step hides it once more further
        // down.
        ShowSkin();

        AbstractSpot newSpot;
        if (!needAgent)
        {
            newSpot = new WalkSpot(this.transform.position, pnjMove, false, false);
            goToNextSpot = false;

            if (task.playerCinematic == null)
            {
                StopCinematic();
            }
            else
            {
                gameController.GetPlayerController().LaunchCinematic(task.playerCinematic, false);
                isCinematic = true;
            }
            
            // Other wait types face the forward of tasks[0]'s target, which Init sets to the spot
            // recorded at the NPC's starting pose.
            if (task.waitType != PNJWaitType.ACTION_LOOK && task.waitType != PNJWaitType.LOOK_PLAYER && task.waitType != PNJWaitType.WAIT_TALK_LOOK)
            {
                pnjMove.LookToward(tasks[0].targetSpot.transform.forward);
            }
        }
        else if (task.GetTargetSpot() == null)
        {
            newSpot = new WalkSpot(this.transform.position, pnjMove, false, false);
            goToNextSpot = false;
            StopCinematic();
        }
        else
        {
            // The exact-type check means only a plain PNJ target is followed; any other target,
            // subclasses included, is treated as an interaction spot.
            if (task.GetTargetSpot().GetType().Equals(typeof(PNJ)))
            {
                newSpot = new FollowSpot((PNJ)task.GetTargetSpot(), true, leaderOffsetY, followerTeleportDist);
                goToNextSpot = false;
            }
            else
            {
                InteractionSpot insteractionSpot = task.GetTargetSpot().GetNewInteractionSpot(pnjMove);
                newSpot = insteractionSpot;
                // A static interaction spot needs no walk, so the step counts as reached
                // immediately.
                goToNextSpot = !insteractionSpot.staticPosition;
            }

            isCinematic = task.moveType == PNJMoveType.CINEMATIC || task.moveType == PNJMoveType.CINEMATIC_LOOK;
        }
        
        if (init)
        {
            pnjMove.Init(newSpot, false, needAgent, moveSpeedsRate, tasks[0].animatorType, task.footStepId, obstacleAvoidanceType);
        }
        else if (!pnjMove.ChangeSpot(newSpot, false))
        {
            StopCinematic();
        }

        pnjMove.StopActionsAnimation();
        
        // A HIDE step hides at once when there is no walk, the NPC already stands at its
        // destination, or placement is forced; otherwise it plays its idle animation.
        if (task.waitType == PNJWaitType.HIDE)
        {
            if (!this.goToNextSpot || pnjMove.IsAtDestination() || forcePosition)
            {
                HideSkin();
            }
            else
            {
                pnjMove.StartIddle(task.iddleAnimation, true);
            }
        }
        else
        {
            pnjMove.StartIddle(task.iddleAnimation, true);
        }
        
        // Actions start only when the step needs no walk.
        if ((task.waitType == PNJWaitType.ACTION || task.waitType == PNJWaitType.ACTION_LOOK) && !goToNextSpot)
        {
            pnjMove.StartAction(task.actionType, null, true);
        }

        if (task.GetTargetSpot() != null && !init)
        {
            // Forced placement teleports the NPC onto the spot, facing the target's forward
            // flattened to x and z, then makes the spot finish so Loop sees an arrived, idle NPC.
            if (forcePosition)
            {
                StopCinematic();
                pnjMove.ChangePosition(newSpot.GetTargetPosition(), new Vector2(task.GetTargetSpot().transform.forward.x, task.GetTargetSpot().transform.forward.z), true);
                newSpot.ForceLook(pnjMove);
                
                goToNextSpot = false;
                state = PNJState.IDDLE;

                newSpot.ForceFinish(pnjMove);

                if (!end)
                {
                    // Same carving rule as on a normal arrival in Loop, skipped once ended.
                    pnjMove.SetObtacleCarving(task.waitType == PNJWaitType.WAIT_TALK || task.waitType == PNJWaitType.WAIT_TALK_NO_CINEMATIC || task.waitType == PNJWaitType.WAIT_TALK_LOOK);
                }
            }
        }
        
        waitTime = 0;

        if (!this.goToNextSpot)
        {
            // No walk needed, so the step counts as reached now.
            prevStep = step;
        }
        else if (task.moveType == PNJMoveType.TALK && task.speech != null)
        {
            // A TALK move speaks while walking: the bubble opens as the walk starts.
            speechUI.StartSpeech(task.speech, this, pnjMove.GetAnimator(), true);
            speechUI.OnSpeechEvent();
        }

        // Saves only when the caller asked for it and the step was reached at once; walked-to
        // steps save in Loop on arrival.
        if (save && !goToNextSpot && task.hasSavePortal)
            gameController.GetPlaceController().GetGameSave().SavePlace(GetPlace());

        if (!isHide)
        {
            // A hidden NPC keeps footstep id -1 set by HideSkin.
            pnjMove.GetAnimator().SetFootStepId(task.footStepId);
        }
        
        hasTalked = false;
    }
    
    /// <summary>
    /// Rebuilds runtime state from prevStep. It acquires a speech bubble only if some step has
    /// speech, snaps static followers back and re-enters the step with forced placement and no
    /// save. It then sets up detection UI, applies any transition that fires at once, and
    /// re-attaches following.
    /// </summary>
    public override void Resume()
    {
        pnjMove.ForceStopAction();
        
        speechUI = null;

        foreach (PNJStep task in tasks)
        {
            if (task.speech != null)
            {
                speechUI = GameController.GetInstance().GetUIController().GetAvailableSpeechUI(pnjMove);
                break;
            }
        }
        
        if (staticFollowers != null)
        {
            for (int i = 0; i < staticFollowers.Length; i++)
            {
                staticFollowers[i].transform.parent = transform;
                staticFollowers[i].transform.localRotation = Quaternion.identity;
                staticFollowers[i].transform.localPosition = staticFollowersInitialOffset[i];
                
                staticFollowers[i].GetHumanoid().SetStaticLeader(pnjMove);
            }
        }
        
        // Restarting from prevStep means an NPC that was still walking resumes at the last step it
        // reached, placed there directly.
        step = prevStep;
        state = PNJState.IDDLE;
        GoToNextStep(step, false, true, false);

        if (detector == null)
        {
            detectionUI = null;
        }
        else
        {
            if (detector.hideUI)
            {
                detectionUI = null;
            }
            else
            {
                detectionUI = GameController.GetInstance().GetUIController().GetAvailableDetectionUI(this);
            }

            detector.Resume();
        }

        forceRun = false;

        // On the last step the NPC goes straight to its end handling.
        if (step == tasks.Length - 1)
        {
            SetEnd();
        }
        else if (!goToNextSpot || pnjMove.IsAtDestination())
        {
            PNJStep nextTask = GetStep();
            if (nextTask.waitType != PNJWaitType.WAIT_TALK && nextTask.waitType != PNJWaitType.WAIT_TALK_LOOK && nextTask.waitType != PNJWaitType.WAIT_TALK_NO_CINEMATIC)
            {
                // waitTime was just reset to 0 by GoToNextStep, so only transitions with a wait of
                // 0 or less and currently valid conditions fire here.
                int nextStep = nextTask.GetNextStep(waitTime, null);
                if (nextStep != -1)
                {
                    GoToNextStep(nextStep, false, false, false);
                }
            }
        }
        
        pnjMove.RestartAnimator();

        // relier a ce pnj
        AbstractInteractive newFollowable = GetStep().GetTargetSpot();
        // When the step targets another PNJ, a fresh FollowSpot re-attaches this NPC to it after
        // the forced placement.
        if (newFollowable != null)
        {
            if (newFollowable.GetType().Equals(typeof(PNJ)))
            {
                pnjMove.ChangeSpot(new FollowSpot((PNJ)newFollowable, false, leaderOffsetY, followerTeleportDist), false);
                goToNextSpot = false;
                isCinematic = false;
            }
        }
    }

    /// <summary>
    /// In talk mode, not item mode, the mover pauses and the NPC turns to the player unless it sits
    /// or the step keeps its rotation. In item mode nothing happens here.
    /// </summary>
    public override void PrepareInteraction(HumanoidMove humanoid)
    {
        if (!CanReceiveItem())
        {
            PNJStep task = GetStep();
            pnjMove.Pause();
            state = PNJState.BEFORE_TALK;

            pnjMove.SetDown(false);

            if (GetAnimatorType() != HumanoidAnimatorType.SIT && !task.rotationStatic)
                pnjMove.Look(GameController.GetInstance().GetPlayerController().transform);
        }
    }
    
    /// <summary>
    /// In item mode the player just plays a refusal. Otherwise the step's speech starts, carving is
    /// turned off, and the state moves on. WAIT_TALK and WAIT_TALK_LOOK go back to IDDLE and launch
    /// a player cinematic, WAIT_TALK_NO_CINEMATIC goes to IDDLE only, and any other wait type
    /// enters TALK.
    /// </summary>
    public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
    {
        FlagHasBeenUsed(); 
        
        if (CanReceiveItem())
        {
            humanoid.StartAction(HumanoidActionType.NOPE, null, false);
        }
        else
        {
            PNJStep task = GetStep();
            Speech speech = task.speech;

            if (speech != null)
            {
                speechUI.StartSpeech(speech, this, pnjMove.GetAnimator(), true);
                
                if (speech.noTalkAction)
                {
                    speechUI.OnSpeechEvent();
                }
                else
                {
                    pnjMove.StartTalk(speech.talkAction, true, speechUI);
                }
            
                if (speech.hasPlayerAction)
                    GameController.GetInstance().GetPlayerController().GetHumanoid().StartAction(speech.playerAction, null, true);
            }

            pnjMove.SetObtacleCarving(false);
        
            if (task.waitType == PNJWaitType.WAIT_TALK || task.waitType == PNJWaitType.WAIT_TALK_LOOK)
            {
                state = PNJState.IDDLE;
                GameController.GetInstance().GetPlayerController().LaunchCinematic();
            }
            else if (task.waitType == PNJWaitType.WAIT_TALK_NO_CINEMATIC)
            {
                state = PNJState.IDDLE;
            }
            else
            {
                state = PNJState.TALK;
            }
        }
    }
    
    /// <summary>
    /// Ends a talk in talk mode. CALL_PLAYER, TALK_ALONE or walking NPCs go through AFTER_TALK so
    /// Loop resumes the mover, while others return straight to IDDLE. Their bubble stays open when
    /// standing, since Loop manages it.
    /// </summary>
    public override void StopInteraction(HumanoidMove humanoid)
    {
        if (!CanReceiveItem())
        {
            PNJStep task = GetStep();
            
            if (state == PNJState.TALK)
            {
                if (task.waitType != PNJWaitType.CALL_PLAYER && task.waitType != PNJWaitType.TALK_ALONE && !goToNextSpot)
                    state = PNJState.IDDLE;
                else
                    state = PNJState.AFTER_TALK;
            }
        
            if (speechUI != null && ((task.waitType != PNJWaitType.CALL_PLAYER && task.waitType != PNJWaitType.TALK_ALONE) || goToNextSpot))
            {
                speechUI.StopSpeech();
            }

            GameController.GetInstance().GetPlayerController().GetHumanoid().StopActionsAnimation();

            if (task.waitType == PNJWaitType.NONE && GetAnimatorType() != HumanoidAnimatorType.SIT)
                pnjMove.LookToward(orientationBeforeTalk);

            pnjMove.StopActionsAnimation();

            // Unlocks waitTime counting on WAIT_TALK steps and keeps IsCinematic true until the
            // next step change.
            hasTalked = true;
        }
    }
    
    public override void LoopInteraction(HumanoidMove humanoid)
    {
    }

    public override bool ForcePlayerToRun()
    {
        return pnjMove.IsMoving();
    }
    
    public override bool ForcePlayerToWalk()
    {
        return false;
    }

    public override bool ForceTransition(HumanoidMove humanoid)
    {
        return false;
    }

    /// <summary>
    /// Makes the player quit when walking, in item mode, or there is nothing to say. A TALK move
    /// never forces a quit, nor does an INTERRUPTIBLE move while talking.
    /// </summary>
    public override bool ForceQuit(HumanoidMove humanoid)
    {
        PNJStep task = GetStep();

        if ((this.goToNextSpot || task.speech == null || task.speech.speechLines.Length == 0 || CanReceiveItem()) && task.moveType != PNJMoveType.TALK &&
            (task.moveType != PNJMoveType.INTERRUPTIBLE || state != PNJState.TALK))
        {
            return true;
        }
        else
        {
            return false;
        }
    }
    
    public override bool IsEndInteraction(HumanoidMove humanoid)
    {
        return false;
    }
    
    /// <summary>
    /// Reports the last reached step rather than the target, so a step still being walked to is not
    /// reported until arrival.
    /// </summary>
    public override int GetState()
    {
        return prevStep;
    }

    public HumanoidMove GetHumanoid()
    {
        return pnjMove;
    }
    
    /// <summary>
    /// Following another NPC never counts as busy. Otherwise the NPC is busy if any transition
    /// condition's associated interactive is busy, if it is in AFTER_TALK, if the mover is on
    /// action, or if its spot is neither WALK nor AIM.
    /// </summary>
    public override bool IsOnAction()
    {
        if (pnjMove.GetCurrentSpot().GetSpotType(pnjMove) == SpotType.FOLLOW)
            return false;

        if (step >= 0)
        {
            foreach (PNJTransition transition in GetStep().transitions)
            {
                foreach (AbstractInteractiveState.OperatedOperation condition in transition.conditions)
                {
                    if (condition.associated.IsOnAction())
                    {
                        return true;
                    }
                }
            }
        }

        return state == PNJState.AFTER_TALK || pnjMove.IsOnAction() ||
               (pnjMove.GetCurrentSpot().GetSpotType(pnjMove) != SpotType.WALK &&
                pnjMove.GetCurrentSpot().GetSpotType(pnjMove) != SpotType.AIM);
    }

    /// <summary>
    /// A step can override the default interaction spot.
    /// </summary>
    private InteractionSpot GetInteractionSpot()
    {
        PNJStep task = GetStep();
        if (task.hasSpecificSpot)
            return task.specificSpot;
		else
			return defaultSpot;
    }
    
    /// <summary>
    /// In item mode the player gets a static spot built with 180 and looking at this transform;
    /// otherwise a copy of the step's interaction spot.
    /// </summary>
    public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
    {
        if (CanReceiveItem())
            return new InteractionSpot(this, 180f) {staticPosition = true, lookAt = transform};
        else
            return GetInteractionSpot().GetCopy(this, 0f, humanoid);
    }

    /// <summary>
    /// Clamps past the end, for example with 3 tasks and step 5 it returns tasks[2], so ended NPCs
    /// keep reading their last step.
    /// </summary>
    private PNJStep GetStep()
    {
        if (step < tasks.Length)
            return tasks[step];
        else
            return tasks[tasks.Length - 1];
    }
    
    private PNJStep GetPrevStep()
    {
        if (prevStep < tasks.Length)
            return tasks[prevStep];
        else
            return tasks[tasks.Length - 1];
    }

    /// <summary>
    /// Item-needing steps show the item cursor only when the NPC is free to receive; other steps
    /// show talk only while IDDLE with no bubble displayed.
    /// </summary>
    public override InteractiveCursorType GetCursorType()
    {
        if (GetStep().NeedItem(waitTime))
        {
            if (goToNextSpot || IsOnAction() || pnjMove.IsOnTalk())
            {
                return InteractiveCursorType.MOVE;
            }
            else
            {
                return InteractiveCursorType.ITEM;
            }
        }
        else
        {
            if (state != PNJState.IDDLE || IsOnSpeech(true))
            {
                return InteractiveCursorType.MOVE;
            }
            else
            {
                return InteractiveCursorType.TALK;
            }
        }
    }
    
    /// <summary>
    /// In item mode the player just walks up; otherwise a talk spot is offered only when idle or
    /// talking with no talk animation or speech in progress.
    /// </summary>
    public override SpotType GetSpotType()
    {
        if (CanReceiveItem())
        {
            return SpotType.WALK;
        }
        else
        {
            if (((state == PNJState.IDDLE || state == PNJState.TALK) && !pnjMove.IsOnTalk()) && ((speechUI == null) || !speechUI.IsTalking()))
                return SpotType.TALK;
            else
                return SpotType.TRANSITION;
        }
    }

    public override bool IsCinematic()
    {
        PNJStep task = GetStep();
        
        // The second part keeps the player in a cinematic after a talk on WAIT_TALK or
        // WAIT_TALK_LOOK, until the step changes or the NPC ends.
        return isCinematic || (hasTalked && (task.waitType == PNJWaitType.WAIT_TALK || task.waitType == PNJWaitType.WAIT_TALK_LOOK) && !end);
    }
    
    public override bool NeedLookOnCinematic()
    {
        PNJStep task = GetStep();
        return (isCinematic && task.moveType == PNJMoveType.CINEMATIC_LOOK) || (hasTalked && (task.waitType == PNJWaitType.WAIT_TALK || task.waitType == PNJWaitType.WAIT_TALK_LOOK) && !end);
    }

    /// <summary>
    /// Three rules. TALK_ALONE is usable only while standing and its bubble shows, TALK moves only
    /// while walking with the bubble shown. For both, a mouse player can only use them when an item
    /// is needed. Otherwise the step needs speech or a WAIT_TALK kind, must not be busy or hidden,
    /// and may walk only when INTERRUPTIBLE.
    /// </summary>
    public override bool CanBeUsed(HumanoidMove humanoid)
    {
        PNJStep task = GetStep();

        if (task.waitType == PNJWaitType.TALK_ALONE)
            return !goToNextSpot && !isHide && task.speech != null && speechUI.IsDiplayed() && (GameController.GetInstance().GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE || task.NeedItem(waitTime));
        
        if (task.moveType == PNJMoveType.TALK)
            return goToNextSpot && !isHide && task.speech != null && speechUI.IsDiplayed() && (GameController.GetInstance().GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE || task.NeedItem(waitTime));
        
        return (task.speech != null || task.waitType == PNJWaitType.WAIT_TALK|| task.waitType == PNJWaitType.WAIT_TALK_LOOK || task.waitType == PNJWaitType.WAIT_TALK_NO_CINEMATIC)
            && (task.waitType != PNJWaitType.CALL_PLAYER || GameController.GetInstance().GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE || task.NeedItem(waitTime))
            && (!IsOnAction() && (!goToNextSpot || task.moveType == PNJMoveType.INTERRUPTIBLE) && !isHide);
    }

    /// <summary>
    /// One state per task, matching the indexes GetState and ForceState use.
    /// </summary>
    public override int GetNbState()
    {
        return tasks.Length;
    }
    
    public override bool OpenKeys()
    {
        return true;
    }

    public override void LookAtInteractive(HumanoidMove humanoid)
    {
        humanoid.Look(transform);
    }

    public override Vector3 GetLookDirection(HumanoidMove humanoid)
    {
        return transform.position - humanoid.transform.position;
    }

    public override bool IsPlayerOnAction()
    {
        return false;
    }

    public override bool ReUse()
    {
        return false;
    }

    public override bool IsReady()
    {
        return !pnjMove.NeedUpdateRotation();
    }

    /// <summary>
    /// A CINEMATIC wait type keeps the cinematic. Otherwise it is cleared, and the player's look
    /// released unless the player stands on a cinematic spot.
    /// </summary>
    private void StopCinematic()
    {
        PNJStep task = GetStep();
        if (task.waitType != PNJWaitType.CINEMATIC)
        {
            PlayerController playerController = GameController.GetInstance().GetPlayerController();
            isCinematic = false;

            if (playerController != null && !playerController.IsOnCinematicSpot())
                playerController.GetHumanoid().StopLook();
        }
    }

    /// <summary>
    /// Point the player approaches: the NPC's position, or half a unit toward the player when
    /// nothing blocks that ray. Example: player 4 units east gives position plus (0.5, 0, 0).
    /// Sitting, static spots or a target delta longer than 0.1 keep the plain position.
    /// </summary>
    public override Vector3 GetTargetPosition()
    {
        if (GetAnimatorType() == HumanoidAnimatorType.SIT || GetInteractionSpot().staticPosition || GetInteractionSpot().targetDelta.sqrMagnitude > 0.01f)
            return transform.position;

        Vector3 dirToPlayer = GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position - transform.position;
        if (Physics.Raycast(transform.position, dirToPlayer, 0.5f, lookLayer))
            return transform.position;
        else
            return transform.position + new Vector3(dirToPlayer.x, 0, dirToPlayer.z).normalized * 0.5f;
    }

    /// <summary>
    /// A distMax of 0 means blind. With &amp;&amp; binding tighter than ||, a negative lookAngleMax
    /// skips the view-cone test, while the 2D distance test always applies. The player is seen when
    /// the ray from the NPC's look position first hits a collider under a PlayerController, unless
    /// checkIfHide finds the player hidden.
    /// </summary>
    public bool SeePlayer(float lookAngleMax, bool checkIfHide, float distMax)
    {
        if (distMax == 0.0f)
            return false;
        
        GameController gameController = GameController.GetInstance();
        HumanoidMove playerHumanoid = gameController.GetPlayerController().GetHumanoid();

        Vector3 pnjPos = pnjMove.GetLookPosition(detector == null ? Mathf.Infinity : detector.maxSize);
        Vector3 playerPos = playerHumanoid.GetLookPosition(detector == null ? Mathf.Infinity : detector.maxSize);

        Vector3 direction = playerPos - pnjPos;

        if (lookAngleMax >= 0.0f && Utils.Angle2D(pnjMove.GetLookDirection(), direction) > lookAngleMax ||
            Utils.Distance2D(pnjPos, playerPos) >= distMax) 
            return false;
            
        if (Physics.Raycast(pnjPos, direction, out RaycastHit rayout, distMax, lookLayer))
        {
            if (checkIfHide && gameController.GetInputsController().IsHide(playerHumanoid, transform.position, direction))
                return false;
                
            if (rayout.collider.GetComponentInParent<PlayerController>() != null)
            {
                return true;
            }
        }

        return false;
    }

    public void OnPlayerCollision()
    {
        if (!isHide)
        {
            GameController gameController = GameController.GetInstance();
            HumanoidMove playerHumanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
            Place place = gameController.GetPlaceController().GetCurrentPlace();

            if (detector == null)
            {
                // Without a detector, a walking NPC with no follow collider pushes the player back
                // 1.5. This happens when the player stands still, moves slower than 0.1, or faces
                // more than 150 degrees away from the NPC-to-player direction, which means heading
                // into the NPC.
                if (goToNextSpot)
                {
                    if (this.followCollider == null)
                    {
                        Vector3 dirFromPnjToPlayer = playerHumanoid.transform.position - pnjMove.transform.position;
                        
                        if (!playerHumanoid.IsMoving() || playerHumanoid.GetCurrentSpeed() < 0.1f || Utils.Angle2D(dirFromPnjToPlayer, playerHumanoid.transform.forward) > 150f)
                            playerHumanoid.ChangeSpot(new WalkBackSpot(dirFromPnjToPlayer, 1.5f), false);
                    }
                }
                else
                {
                    // A standing NPC carves the navmesh unless it has a follow collider, and the
                    // player stops acting as an obstacle.
                    if (this.followCollider == null)
                    {
                        pnjMove.SetObtacleCarving(true);
                    }

                    playerHumanoid.SetObtacle(false);
                }
            }
            else if ((!detector.skipCoverTest && !place.CanCover()) || !detector.IsOnAttack())
            {
                if (!playerHumanoid.GetCurrentSpot().GetType().Equals(typeof(FollowSpot))) {
                    detector.ForceSeePlayer();
                    detector.OnUncoverCollision(pnjMove);
                }
            }
            else
            {
                // An attacking detector catches the player once, if the place allows it and no
                // cutoff transition is running.
                if (!detector.HasCaught() && place.CanCatchPlayer() && !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition())
                {
                    playerHumanoid.ChangeSpot(new CaughtSpot(playerHumanoid.GetAgentPosition(), detector.blinkType), false);
                    detector.Catch(pnjMove);
                    place.SetOnCatch();
                }
            }
        }
    }
    
    /// <summary>
    /// Guarded step change: it runs only for a different step or forced placement, when the mover
    /// is idle and the detector is not attacking. It stops speech and movement before entering the
    /// step without saving.
    /// </summary>
    public void ChangeState(int newState, bool forcePosition, bool forceStopAction)
    {
        if (((step != newState || forcePosition) && !pnjMove.IsOnAction()) &&
            (detector == null || !detector.IsOnAttack()))
        {
            if (forceStopAction && pnjMove.IsOnAction())
                ForceStopAll();
            else if (speechUI != null)
                speechUI.StopSpeech();

            pnjMove.Stop(false, false, true);
            goToNextSpot = false;
            GoToNextStep(newState, false, forcePosition, false);
        }
    }
    
    /// <summary>
    /// Unguarded variant that stops any action first and always re-enters the step, even the
    /// current one.
    /// </summary>
    public void ForceChangeState(int newState, bool forcePosition)
    {
        pnjMove.ForceStopAction();
        pnjMove.Stop(false, false, true);
        goToNextSpot = false;
        GoToNextStep(newState, false, forcePosition, false);
    }

    /// <summary>
    /// A hit also alerts the detector with the given minimum action time.
    /// </summary>
    public void OnTargetHit(int newState, bool forcePosition, float actionTimeMin)
    {
        ChangeState(newState, forcePosition, false);
        if (detector != null)
            detector.ForceAlert(actionTimeMin);
    }

    public override void ForceState(int newState, bool allowTransition)
    {
        if (allowTransition)
        {
            ChangeState(newState, false, false);
        }
        else
        {
            // Without a transition only the indexes move, with no spot change; both are set so
            // GetState and a later Resume use the new step.
            step = newState;
            prevStep = newState;
            waitTime = 0;

            if (pnjMove != null)
                pnjMove.RestartAnimator();
        }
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

    public bool OnGoToNextSpot()
    {
        return goToNextSpot;
    }
    
    public override void OnChangeCamera(AbstractZoneCamera newCamera)
    {
        // Colliders are enabled only for a visible NPC whose interaction spot accepts the new
        // camera.
        EnableColliders(!isHide && GetInteractionSpot().CanBeUsedOnCamera(newCamera));
    }

    /// <summary>
    /// True when the NPC has passed targetState or stands on it. Example: at step 3 still walking,
    /// target 2 is true and target 3 false until arrival; an ended NPC always returns true.
    /// </summary>
    public bool IsSuperiorState(int targetState)
    {
        return end || targetState < step || (targetState == step && !goToNextSpot);
    }
    
    public override void IsOverMouse()
    {
    }

    public override void OnOver()
    {
        GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
    }

    public override void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
    {
    }

    public override bool CanBeEscaped()
    {
        // Escaping is refused while a talk animation or speech is running.
        return !pnjMove.IsOnTalk() && ((speechUI == null) || !speechUI.IsTalking());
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
    
    public void ResetDoorLayer()
    {
        // After a reset the ignored doors' layers are added back.
        pnjMove.ResetDoorLayer();
        
        foreach (Door ignoredDoor in ignoredDoors)
        {
            pnjMove.AddDoorLayer(ignoredDoor.doorLayerId);
        }
    }

    /// <summary>
    /// Ignored doors are matched by instance ID and never changed here, so the reset state above is
    /// kept.
    /// </summary>
    public void AddDoorLayer(Door door)
    {
        foreach (Door ignoredDoor in ignoredDoors)
        {
            if (ignoredDoor.GetInstanceID().Equals(door.GetInstanceID()))
                return;
        }

        pnjMove.AddDoorLayer(door.doorLayerId);
    }
    
    public void RemoveDoorLayer(Door door)
    {
        foreach (Door ignoredDoor in ignoredDoors)
        {
            if (ignoredDoor.GetInstanceID().Equals(door.GetInstanceID()))
                return;
        }

        pnjMove.RemoveDoorLayer(door.doorLayerId);
    }

    public bool IsVisible()
    {
        return !isHide;
    }

    /// <summary>
    /// While attacking, an agent-driven NPC uses the detector's attack animation instead of the
    /// step's.
    /// </summary>
    public HumanoidAnimatorType GetAnimatorType()
    {
        if (needAgent && detector != null && detector.IsOnAttack())
        {
            return detector.attackAnimation;
        }
        else
        {
            return GetStep().animatorType;
        }
    }

    /// <summary>
    /// Item handed over: the first transition the item satisfies picks the next step. If none
    /// match, the player looks at the NPC and refuses. Nothing happens while the player is busy.
    /// </summary>
    public override void OnItem(ItemDefinition item)
    {
        if (GetStep().NeedItem(waitTime))
        {
            int nextStep = GetStep().GetNextStep(waitTime, item);
            HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();

            if (!humanoid.IsOnAction())
            {
                humanoid.Stop(false, false, true);
                
                if (nextStep >= 0)
                {
                    if (speechUI != null)
                        speechUI.StopSpeech();
                    
                    GoToNextStep(nextStep, false, false, true);
                }
                else
                {
                    humanoid.LookAt(transform.position);
                    humanoid.StartAction(HumanoidActionType.NOPE, null, false);
                }
            }
        }
    }

    /// <summary>
    /// Item mode: the step has an item transition ready, and the NPC is standing, not busy and not
    /// talking.
    /// </summary>
    public override bool CanReceiveItem()
    {
        return GetStep().NeedItem(waitTime) && !goToNextSpot && !IsOnAction() && !pnjMove.IsOnTalk();
    }
    
    public override void OnDragOver()
    {
        PostEffectMaskRenderer.AddBloom(this);
    }
    
    public bool OnlyOneFrame()
    {
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        if (overRenderer != null)
        {
            commandBuffer.DrawRenderer(overRenderer, GameController.GetInstance().GetUIController().outlineBloomMat);
        }
    }

    /// <summary>
    /// Follows the follower links to the last NPC in the queue.
    /// </summary>
    public PNJ GetEndQueue()
    {
        if (follower == null)
            return this;
        else
            return follower.GetEndQueue();
    }

    /// <summary>
    /// Recursive start position. The head takes its prevStep target, offset sideways by
    /// followerOffsetY and pulled back by followerDistanceInit along the target's forward; each
    /// follower goes back one more spacing. Example: spacing 1 puts the head 1 behind the target
    /// and the next NPC 2 behind.
    /// </summary>
    public Vector3 GetInitialFollowPosition(float followerOffsetY)
    {
        PNJ leader = GetLeader();

        return leader == null ? 
            GetPrevStep().GetTargetSpot().transform.position + pnjMove.transform.right * followerOffsetY - GetInitialFollowDirection() * followerDistanceInit : 
            leader.GetInitialFollowPosition(followerOffsetY) - leader.GetInitialFollowDirection() * followerDistanceInit;
    }

    public Vector3 GetInitialFollowDirection()
    {
        PNJ leader = GetLeader();
        
        // Every NPC in a chain uses the head's prevStep target forward.
        return leader == null ? GetPrevStep().GetTargetSpot().transform.forward : leader.GetInitialFollowDirection();
    }

    public Vector3 GetFollowPosition(float followerOffsetY)
    {
        // The head reports its live position offset sideways; a follower reports where its mover
        // is heading.
        return this.GetLeader() == null ? pnjMove.transform.position + pnjMove.transform.right * followerOffsetY : pnjMove.GetDestination();
    }

    public bool FollowableByPlayer()
    {
        if (followableConditions != null)
        {
            foreach (AbstractInteractiveState.OperatedOperation condition in followableConditions)
            {
                if (!condition.IsValid())
                    return false;
            }
        }
        
        // Beyond the conditions, the NPC must be visible and allowed. An NPC with a detector is
        // only followable in places without cover.
        return !isHide && followableByPlayer && (detector == null || !GameController.GetInstance().GetPlaceController().GetCurrentPlace().CanCover());
    }

    public float GetFollowerDistance()
    {
        return followerDistance;
    }

    public HumanoidMove GetLeaderHumanoid()
    {
        PNJ leader = GetLeader();
        // Climbs the leader chain to the head's humanoid.
        return leader == null ? pnjMove : leader.GetLeaderHumanoid();
    }

    public bool HeadIsMoving()
    {
        PNJ leader = GetLeader();
        
        // The head counts as moving when walking or still needing to reposition, but not while
        // attacking; followers ask their leader.
        return leader == null ? (pnjMove.IsMoving() || pnjMove.NeedUpdatePosition()) && (detector == null || !detector.IsOnAttack()) : 
            leader.HeadIsMoving();
    }

    private PNJ GetLeader()
    {
        // Only an exact FollowSpot makes this NPC a follower; any other spot means it leads.
        return pnjMove.GetCurrentSpot().GetType().Equals(typeof(FollowSpot)) ? 
            ((FollowSpot)pnjMove.GetCurrentSpot()).GetLeader() : null;
    }
    
    public override void Hide()
    {
    }

    public override bool CanBeUsedByPlayer()
    {
        return colliderEnabled && CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
    }

    public void ForceDetectPlayer(TargetInteractive target)
    {
        if (detector != null)
        {
            detector.ForceDetectPlayer(this, pnjMove, target);
            // Detection also forces running until StopAttack or Resume clears it.
            forceRun = true;
        }
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // Browser id combines this NPC's and the speech's instance IDs, so the previous browser is
        // reused until the speech changes. Only WAIT_TALK kinds pass this NPC into the browser.
        if (IsOnSpeech(false))
        {
            Speech speech = GetStep().speech;
            
            string id = this.GetInstanceID().ToString();
            if (speech != null)
                id += "-" + speech.GetInstanceID();

            if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(id))
                return previousBrowser;
            
            if (GetStep().waitType == PNJWaitType.WAIT_TALK || GetStep().waitType == PNJWaitType.WAIT_TALK_LOOK || GetStep().waitType == PNJWaitType.WAIT_TALK_NO_CINEMATIC)
                return new PnjInteractiveBrowser(id, this, speechUI.GetAdditionnalPadInteractives());
            else
                return new PnjInteractiveBrowser(id, null, speechUI.GetAdditionnalPadInteractives());
        }
        else
        {
            return null;
        }
    }
    
    public override PNJ GetFollowable()
    {
        return this;
    }

    public void ForceStopAll()
    {
        pnjMove.ForceStopAction();

        if (speechUI != null)
            speechUI.StopSpeech();
    }

    /// <summary>
    /// Frees static followers by clearing their static leader and moving them to this NPC's parent,
    /// then alerts the listed NPCs.
    /// </summary>
    public void LaunchAttack()
    {
        if (staticFollowers != null)
        {
            foreach (PNJ staticFollower in staticFollowers)
            {
                staticFollower.GetHumanoid().SetStaticLeader(null);
                staticFollower.transform.parent = transform.parent;
            }
        }

        if (pnjsToAlert != null)
        {
            foreach (PNJ pnj in pnjsToAlert)
            {
                pnj.ForceDetectPlayer(null);
            }
        }

        pnjMove.GetAnimator().SetFootStepId(0);
    }

    public void StopAttack()
    {
        // Only acts during an attack: the detector resumes, the mover stops, running is cleared
        // and the detection UI leaves its attack display.
        if (detector != null && detector.IsOnAttack())
        {
            detector.Resume();
            pnjMove.Stop(false, false, true, true);
            forceRun = false;
                
            if (detectionUI != null)
                detectionUI.ForceQuitAttack();
        }
    }

    public void ForceSeePlayer()
    {
        if (detector != null)
        {
            detector.ForceSeePlayer();
        }
    }
    
    protected override InteractionPadInfo GetPadInfos()
    {
        PNJStep task = GetStep();
        // A step can override the default pad info.
        if (task != null && task.hasSpecificPadInfos)
            return task.padInfos;
        else
            return padInfos;
    }

    public override OverableUI TryEnterUI(bool onSelect)
    {
        PNJStep task = GetStep();
        
        // Standing CALL_PLAYER or TALK_ALONE steps, and TALK moves while walking, forward UI entry
        // to the first bubble's text.
        if ((task.waitType == PNJWaitType.TALK_ALONE || task.waitType == PNJWaitType.CALL_PLAYER) && !goToNextSpot)
            return speechUI.GetFirstBulle().trad.TryEnterUI(onSelect);

        if (task.moveType == PNJMoveType.TALK && goToNextSpot)
            return speechUI.GetFirstBulle().trad.TryEnterUI(onSelect);
        
        return null;
    }

    public override bool DisplayCursor()
    {
        PNJStep task = GetStep();

        // Item mode and ordinary steps hide the cursor when the NPC is followable. Self-talking
        // standing steps and TALK moves while walking never show it.
        if (CanReceiveItem())
            return !FollowableByPlayer();
        
        if ((task.waitType == PNJWaitType.TALK_ALONE || task.waitType == PNJWaitType.CALL_PLAYER) && !goToNextSpot)
            return false;

        if (task.moveType == PNJMoveType.TALK && goToNextSpot)
            return false;

        return !FollowableByPlayer();
    }

    public override ItemReceiver GetItemReceiver()
    {
        if (CanBeUsedByPlayer() && CanReceiveItem())
            return this;
        
        return null;
    }

    public override bool InRadar()
    {
        // A followable NPC shows on radar only at the end of a queue while the player follows no
        // one. Others need pad distances and either item mode or a step that does not talk on its
        // own.
        if (FollowableByPlayer())
        {
            return follower == null && !GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot().GetType().Equals(typeof(FollowSpot));
        }
        else
        {
            PNJStep task = GetStep();

            return padInfos.dists.Length != 0 && ((task.moveType != PNJMoveType.TALK && task.waitType != PNJWaitType.CALL_PLAYER && task.waitType != PNJWaitType.TALK_ALONE) ||
                                                  CanReceiveItem());
        }
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return InGameInteractiveBrowser.GetDefaultRadarInteractives(this);
    }
    
    public bool IsOnSpeech(bool includeSpeechAnimation)
    {
        return speechUI != null && speechUI.IsDiplayed() && (includeSpeechAnimation || !speechUI.IsTalking());
    }
    
    public SpeechUI GetSpeechUI()
    {
        return speechUI;
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }

    public override bool IsRadarNew()
    {
        // With no conditions the NPC is new until used; with conditions it stays new while any of
        // them is invalid.
        if (usedForRadar == null || usedForRadar.Length == 0)
            return !hasBeenUsed;

        foreach (AbstractInteractiveState.OperatedOperation condition in usedForRadar)
        {
            if (!condition.IsValid())
                return true;
        }

        return false;
    }

    public override void FlagHasBeenUsed()
    {
        // Marks use only when no radar conditions exist, so with conditions hasBeenUsed stays
        // false.
        hasBeenUsed = (usedForRadar == null || usedForRadar.Length == 0);
    }

    public override bool HasBeenFlagUsed()
    {
        return hasBeenUsed;
    }

    /// <summary>
    /// One outgoing edge of a step: it fires after waitTime seconds at the spot, when every
    /// condition holds and, if needItem, the right owned item is given.
    /// </summary>
    [Serializable]
    public class PNJTransition
    {
        public float waitTime;
        public bool waitPlayerIddle;
        public AbstractInteractiveState.OperatedOperation[] conditions;
        public bool needItem;
        public ItemType itemType;
        public int targetState;

        /// <summary>
        /// Checks in order: player busy when waitPlayerIddle, not enough time, wrong, missing or
        /// unowned item, and any invalid or busy condition.
        /// </summary>
        public bool IsConditionValid(float currentWaitTime, ItemDefinition itemDefinition)
        {
            if (waitPlayerIddle && GameController.GetInstance().GetPlayerController().IsOnAction())
                return false;
            
            if (currentWaitTime < waitTime)
                return false;

            if (needItem && (itemDefinition == null || !itemDefinition.IsOwned() || itemDefinition.itemType != itemType))
                return false;
            
            foreach (AbstractInteractiveState.OperatedOperation condition in conditions)
            {
                if (!condition.IsValid() || condition.associated.IsOnAction())
                    return false;
            }
            
            return true;
        }

        /// <summary>
        /// Same checks as IsConditionValid without the item match, so it tells whether this
        /// transition is waiting for an item right now.
        /// </summary>
        public bool NeedItem(float currentWaitTime)
        {
            if (!needItem)
                return false;

            if (waitPlayerIddle && GameController.GetInstance().GetPlayerController().IsOnAction())
                return false;
            
            if (currentWaitTime < waitTime)
                return false;

            foreach (AbstractInteractiveState.OperatedOperation condition in conditions)
            {
                if (!condition.IsValid() || condition.associated.IsOnAction())
                    return false;
            }
            
            return true;
        }
    }

    /// <summary>
    /// One scripted step: where to go, how to wait, what to say and its outgoing transitions.
    /// </summary>
    [Serializable]
    public class PNJStep
    {
        public AbstractInteractive targetSpot;
        public AbstractInteractive playerCinematic;
        public PNJWaitType waitType;
        public int iddleAnimation;
        public HumanoidActionType actionType;
        public PNJMoveType moveType;
        public Speech speech;
        public bool rotationStatic;
        public PNJTransition[] transitions;
        public bool hasSpecificSpot;
        public InteractionSpot specificSpot;
        public bool hasSavePortal;
        public HumanoidAnimatorType animatorType;
        public int footStepId;
        public bool hasSpecificPadInfos;
        public InteractionPadInfo padInfos;
        
        /// <summary>
        /// Transitions are tried in array order and the first valid one wins; -1 means stay.
        /// </summary>
        public int GetNextStep(float currentWaitTime, ItemDefinition itemDefinition)
        {
            foreach (PNJTransition transition in transitions)
            {
                if (transition.IsConditionValid(currentWaitTime, itemDefinition))
                {
                    return transition.targetState;
                }
            }
            
            return -1;
        }

        /// <summary>
        /// True when any transition is ready and waiting for an item, which puts the NPC in item
        /// mode.
        /// </summary>
        public bool NeedItem(float currentWaitTime)
        {
            foreach (PNJTransition transition in transitions)
            {
                if (transition.NeedItem(currentWaitTime))
                {
                    return true;
                }
            }
            
            return false;
        }
        
        /// <summary>
        /// A step with no transitions is terminal; Loop calls SetEnd when it is reached.
        /// </summary>
        public bool HasNextStep()
        {
            return transitions.Length != 0;
        }
        
        public AbstractInteractive GetTargetSpot()
        {
            return targetSpot;
        }
        
        public void SetTargetSpot(AbstractInteractive newTargetSpot)
        {
            targetSpot = newTargetSpot;
        }
    }
}

/*
 * Replays a PNJ's earlier route as a translucent ghost that the player can trigger. Init clones
 * the PNJ's skin, particles and a hide mesh, and Loop then drives a state machine. The ghost waits
 * in WAIT_PNJ until the PNJ passes displayStep, fades in through SHOW and idles in READY. An
 * interaction starts PlayWait, and WAIT and MOVE then alternate over steps until HIDE fades it out
 * and rewinds to SHOW. ghostDisplayTime is the shared fade value written to the material's
 * _AlphaRate. displayGhost decides what DrawOnFX pushes into the bloom buffer. Init must run
 * before Loop, Resume or any interaction call.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class PNJGhost : AbstractStatefullInteractive, AbstractPostEffectMaskMesh
{
    [System.Serializable]
    public class PNJGhostStep
    {
        /// <summary>
        /// Index into pnj.tasks; that task supplies the step's target spot, speech, idle animation
        /// and action.
        /// </summary>
        public int pnjStep;
        /// <summary>
        /// Seconds the ghost stays in WAIT once it is idle. On the last step with quitOnEndWalk
        /// set, it is instead the seconds of walking before the ghost hides.
        /// </summary>
        public float waitTime;
    }

    private enum PNJGhostState
    {
        WAIT_PNJ,
        READY,
        WAIT,
        MOVE,
        HIDE,
        SHOW
    }

    public PNJ pnj;
    public PNJGhostStep[] steps;
    /// <summary>
    /// Threshold given to pnj.IsSuperiorState; the ghost appears only once that returns true.
    /// </summary>
    public int displayStep;
    /// <summary>
    /// When set, the last step is ended by waitTimeLeft during MOVE instead of by reaching its
    /// spot.
    /// </summary>
    public bool quitOnEndWalk;
    public bool specificPlayZone;
    public bool forceAvoidRotation;
    public ZoneCameraLoader playZoneLoader;

    public ZoneCamera[] limitedZoneCameras;

    private PNJSkin skin;
    private HumanoidMove ghostMove;
    /// <summary>
    /// Index into steps. The WAIT branch can push it to steps.Length, so the animator lookup in
    /// Loop clamps it.
    /// </summary>
    private int currentStep;
    private GameObject ghostParticles;
    private GameObject ghostHide;
    private Material ghostMaterial;
    private ParticleSystem particles;
    private Renderer ghostHideRenderer;
    /// <summary>
    /// Fade progress from 0 (invisible) to 1 (fully shown), mirrored into the material's
    /// _AlphaRate.
    /// </summary>
    private float ghostDisplayTime;
    /// <summary>
    /// Fade change per second, taken as the reciprocal of the loader's ghostDisplayTime. For
    /// example, 0.5 s gives a rate of 2.
    /// </summary>
    private float ghostDisplayRate;
    private PNJGhostState state;
    private float waitTimeLeft;
    private SpeechUI speechUI;
    /// <summary>
    /// True while the current WAIT step's speech runs; it freezes the WAIT timer until
    /// StopInteraction clears it.
    /// </summary>
    private bool waitTalk;

    /// <summary>
    /// Hover flag, set by IsOverMouse or by the player standing on the ghost's spot. Loop clears it
    /// at the end of every frame.
    /// </summary>
    private bool isOverMouse;
    /// <summary>
    /// Chooses what DrawOnFX renders (the skin renderers or the hide mesh) and the rem_shape value
    /// (70 or 30).
    /// </summary>
    private bool displayGhost;

    /// <summary>
    /// Builds the ghost at the PNJ's position. It uses the skin's ghostAlternative when one is set,
    /// otherwise the normal skin, and initialises it in ghost mode so its renderers get the empty
    /// ghost material. The mover starts on a walk spot at its own position with task 0's animator
    /// type.
    /// </summary>
    public override void Init()
    {
        PNJSkinLoader pnjSkinLoader = GameController.GetInstance().pnjSkinLoader;
        PNJSkin originalSkin = pnjSkinLoader.GetSkin(pnj.skinType);
        transform.position = pnj.transform.position;
        if(originalSkin.ghostAlternative == null)
        {
            skin = Instantiate(originalSkin, transform);
        }
        else
        {
            skin = Instantiate(originalSkin.ghostAlternative, transform);
        }
        skin.transform.localPosition = Vector3.zero;
        skin.transform.localRotation = Quaternion.identity;
        skin.Init(pnj.skinVariationId, true);
        ghostMove = GetComponentInChildren<HumanoidMove>();
        ghostMove.Init(new WalkSpot(transform.position, ghostMove, false, false), true, true, pnj.moveSpeedsRate, pnj.tasks[0].animatorType);


        ghostParticles = Instantiate(pnjSkinLoader.ghostParticles, transform);
        ghostParticles.transform.localPosition = Vector3.zero;
        ghostParticles.transform.localRotation = Quaternion.identity;

        // Parented to this object's parent rather than to the ghost, so it does not follow the
        // ghost; ResetGhost places it explicitly.
        ghostHide = Instantiate(pnjSkinLoader.ghostHide, transform.parent);
        ghostHide.transform.localPosition = Vector3.zero;
        ghostHide.transform.localRotation = Quaternion.identity;

        particles = ghostParticles.GetComponentInChildren<ParticleSystem>();
        ghostHideRenderer = ghostHide.GetComponentInChildren<MeshRenderer>();

        ghostDisplayTime = 1f;
        ghostDisplayRate = 1f / pnjSkinLoader.ghostDisplayTime;
        // A private copy, so the per-ghost _AlphaRate and _PositionY values do not touch the
        // shared loader asset.
        ghostMaterial = new Material(GameController.GetInstance().pnjSkinLoader.ghostMaterial);

        InitColliders();
    }


    public override void Loop()
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();

        // Dormant until the PNJ has progressed past displayStep and no close zoom is open. The
        // ghost then starts fully transparent in SHOW and is rewound to its first step.
        if (state == PNJGhostState.WAIT_PNJ)
        {
            if ((pnj.IsSuperiorState(displayStep)) && !uiController.closeZoomUI.IsOnZoom())
            {

                ghostDisplayTime = 0f;
                ghostMaterial.SetFloat("_AlphaRate", 0f);
                gameObject.SetActive(true);
                SoundUtils.PostEvent("Play_remnants", ghostMove.GetAnimator().gameObject);
                SoundUtils.SetRTPCValue("rem_shape", 30, ghostMove.GetAnimator().gameObject);
                state = PNJGhostState.SHOW;
                ghostMove.Resume();
                ResetGhost();
                PostEffectMaskRenderer.AddBloom(this);
                speechUI = uiController.GetAvailableSpeechUI(ghostMove);
                waitTalk = false;
                displayGhost = false;
                particles.Clear();
            }
        }
        else if (uiController.closeZoomUI.IsOnZoom())
        {
            // Any zoom while the ghost is active deactivates it and sends it back to WAIT_PNJ, so
            // it fades in again through SHOW afterwards.
            gameObject.SetActive(false);
            state = PNJGhostState.WAIT_PNJ;
            SoundUtils.PostEvent("Stop_remnants", ghostMove.GetAnimator().gameObject);
            particles.Clear();
            particles.Stop();
        }
        else
        {
            ghostMaterial.SetFloat("_PositionY", transform.position.y);
            switch (state)
            {
                // Fades out. Once alpha reaches 0, the ghost is stopped, rewound to step 0 and
                // sent to SHOW to replay. If the player is still standing on the ghost's spot, the
                // player is stopped and stops looking. The player's agent, disabled in
                // StartInteraction, is re-enabled.
                case PNJGhostState.HIDE:
                    RemoveAlpha();
                    if (ghostDisplayTime <= 0)
                    {
                        HumanoidMove playerHumanoid = gameController.GetPlayerController().GetHumanoid();
                        ghostMove.Stop(ghostMove.IsOnAngle(), ghostMove.IsDown(), false);

                        ResetGhost();
                        state = PNJGhostState.SHOW;
                        if (playerHumanoid.GetCurrentSpot().IsSameSpot(GetNewInteractionSpot(playerHumanoid)))
                        {
                            playerHumanoid.StopLook();
                            playerHumanoid.Stop(playerHumanoid.IsOnAngle(), playerHumanoid.IsDown(), true);
                        }

                        playerHumanoid.EnableAgent(true);
                        displayGhost = false;
                    }
                    else
                    {
                        displayGhost = true;
                    }
                    if (speechUI.IsDiplayed())
                    {
                        speechUI.ForceHide();
                    }
                    break;

                // Fades in, and only moves to READY after alpha reaches 1; CanBeUsed refuses
                // interaction until then.
                case PNJGhostState.SHOW:
                    AddAlpha();

                    if (ghostDisplayTime >= 1)
                    {
                        state = PNJGhostState.READY;
                    }

                    if (speechUI.IsDiplayed())
                    {
                        speechUI.ForceHide();
                    }
                    displayGhost = false;
                    break;
                // Walking to the current step's spot. Any alert or attack hides the ghost at once.
                // On the last step with quitOnEndWalk, a timer ends the walk. Otherwise arrival
                // (SUCCESS) starts the step's wait, and any other finished spot state hides the
                // ghost.
                case PNJGhostState.MOVE:
                    AddAlpha();
                    if (uiController.detectionHaloUI.IsOnAlertOrAttack())
                    {
                        state = PNJGhostState.HIDE;
                        particles.Stop();
                    }
                    else if (quitOnEndWalk && currentStep == steps.Length - 1)
                    {
                        waitTimeLeft -= Time.deltaTime;
                        if (waitTimeLeft <= 0)
                        {
                            state = PNJGhostState.HIDE;
                            particles.Stop();
                        }
                    }
                    else
                    {
                        SpotState spotState = ghostMove.GetCurrentSpot().GetSpotState();
                        if (spotState != SpotState.IN_PROGRESS)
                        {
                            if (spotState == SpotState.SUCCESS)
                            {
                                if (currentStep < steps.Length)
                                {
                                    PlayWait();
                                }
                                else
                                {
                                    state = PNJGhostState.HIDE;
                                    particles.Stop();
                                }
                            }
                            else
                            {
                                state = PNJGhostState.HIDE;
                                particles.Stop();
                            }
                        }
                    }
                    displayGhost = true;
                    break;
                // The wait timer only counts down while the ghost is fully idle and not talking.
                // When it expires, the next step starts moving, or the ghost hides after the last
                // one; the speech is stopped either way.
                case PNJGhostState.WAIT:
                    AddAlpha();
                    if (uiController.detectionHaloUI.IsOnAlertOrAttack())
                    {
                        ForceQuit();
                    } else if (!ghostMove.IsMoving() && !ghostMove.NeedUpdatePositionRotation() && !ghostMove.IsOnAction() && !waitTalk)
                    {
                        waitTimeLeft -= Time.deltaTime;
                        if (waitTimeLeft <= 0)
                        {
                            currentStep++;
                            if (currentStep < steps.Length)
                            {
                                PlayMove();
                            }
                            else
                            {
                                state = PNJGhostState.HIDE;
                                particles.Stop();
                            }
                            speechUI.StopSpeech();
                        }
                    }
                    displayGhost = true;
                    break;
                // A hover change resets ghostDisplayTime to 0 so the fade restarts. For example,
                // the mouse enters, displayGhost becomes true, and AddAlpha ramps it from 0 back
                // to 1.
                case PNJGhostState.READY:
                    if(!isOverMouse)
                    {
                        HumanoidMove playerHumanoid = gameController.GetPlayerController().GetHumanoid();
                        // A player standing on the ghost's own interaction spot counts as hovering
                        // even without the mouse.
                        if (playerHumanoid.GetCurrentSpot().IsSameSpot(GetNewInteractionSpot(playerHumanoid)))
                        {
                            isOverMouse = true;
                        }
                    }

                    if (displayGhost != isOverMouse)
                    {
                        ghostDisplayTime = 0f;
                        displayGhost = isOverMouse;
                    }

                    if (speechUI.IsDiplayed())
                    {
                        speechUI.ForceHide();
                    }

                    // Passing true as the fourth argument, unlike the other Stop calls, when
                    // halting a ghost still moving in READY.
                    if (ghostMove.IsMoving())
                    {
                        ghostMove.Stop(ghostMove.IsOnAngle(), ghostMove.IsDown(), false, true);
                    }
                    AddAlpha();
                    break;
            }

            // The clamp keeps the index valid after the final WAIT has raised currentStep to
            // steps.Length.
            ghostMove.Loop(true, false, false, pnj.tasks[steps[Mathf.Clamp(currentStep, 0, steps.Length - 1)].pnjStep].animatorType);
            // Keeps the particle effect world-aligned whatever the ghost's facing.
            ghostParticles.transform.rotation = Quaternion.identity;

            if (displayGhost)
            {
                SoundUtils.SetRTPCValue("rem_shape", 70, ghostMove.GetAnimator().gameObject);
            }
            else
            {
                SoundUtils.SetRTPCValue("rem_shape", 30, ghostMove.GetAnimator().gameObject);
            }
        }
        

        // Cleared every frame, so hover must be reported again each frame to persist.
        isOverMouse = false;
    }

    public override void PhysicLoop()
    {
        ghostMove.PhysicLoop(false, false);
    }

    /// <summary>
    /// Raises the fade by deltaTime × rate and writes it only while it is below 1. For example,
    /// rate 2 at 0.1 s per frame gives 0.2 per frame, clamped at 1.
    /// </summary>
    private void AddAlpha()
    {
        if (ghostDisplayTime < 1)
        {
            ghostDisplayTime = Mathf.Clamp01(ghostDisplayTime + Time.deltaTime * ghostDisplayRate);
            ghostMaterial.SetFloat("_AlphaRate", ghostDisplayTime);
        }
    }

    /// <summary>
    /// Mirror of AddAlpha; lowers the fade toward 0 and stops writing once it reaches 0.
    /// </summary>
    private void RemoveAlpha()
    {
        if (ghostDisplayTime > 0)
        {
            ghostDisplayTime = Mathf.Clamp01(ghostDisplayTime - Time.deltaTime * ghostDisplayRate);
            ghostMaterial.SetFloat("_AlphaRate", ghostDisplayTime);
        }
    }


    /// <summary>
    /// Unlike the WAIT_PNJ path in Loop, a visible ghost is restored straight into READY at full
    /// alpha with no fade-in. Otherwise the ghost is deactivated and waits for the PNJ again.
    /// </summary>
    public override void Resume()
    {
        if ((pnj.IsSuperiorState(displayStep)) && !GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            ghostDisplayTime = 1f;
            ghostMaterial.SetFloat("_AlphaRate", 1);
            gameObject.SetActive(true);
            state = PNJGhostState.READY;
            SoundUtils.PostEvent("Play_remnants", ghostMove.GetAnimator().gameObject);
            ghostMove.Resume();
            ResetGhost();
            PostEffectMaskRenderer.AddBloom(this);
            speechUI = GameController.GetInstance().GetUIController().GetAvailableSpeechUI(ghostMove);
            waitTalk = false;
        }
        else
        {
            gameObject.SetActive(false);
            state = PNJGhostState.WAIT_PNJ;
            particles.Clear();
            particles.Stop();
        }
        isOverMouse = false;
        displayGhost = false;
        SoundUtils.SetRTPCValue("rem_shape", 30, ghostMove.GetAnimator().gameObject);
    }

    /// <summary>
    /// Rewinds to step 0 and resets its timer. It places the ghost on the first step's target spot,
    /// or on task 0's spot when that task has none, facing the spot's forward direction on the XZ
    /// plane. The hide mesh is moved to the ghost, particles restart and the ghost's agent is
    /// disabled until StartInteraction.
    /// </summary>
    private void ResetGhost()
    {
        PNJ.PNJStep task = pnj.tasks[steps[0].pnjStep];
        AbstractInteractive interactive = task.GetTargetSpot();
        currentStep = 0;
        waitTimeLeft = steps[0].waitTime;
        if(interactive == null)
        {
            interactive = pnj.tasks[0].GetTargetSpot();
        }

        ghostMove.GetAnimator().RestartAnimatorType(ghostMove);

        ghostMove.ChangePosition(interactive.transform.position, 
            new Vector2(interactive.transform.forward.x, interactive.transform.forward.z), true);
        ghostMove.ChangeSpot(interactive.GetNewInteractionSpot(ghostMove));
        ghostMove.Stop(ghostMove.IsOnAngle(), ghostMove.IsDown(), false);
        ghostMove.StartIddle(task.iddleAnimation, true);

        ghostHide.transform.position = ghostMove.transform.position;
        ghostHide.transform.rotation = Quaternion.identity;
        particles.Clear();
        particles.Play();
        ghostMove.EnableAgent(false);
    }

    /// <summary>
    /// Without a target spot, the ghost gets a walk spot at its current position. The quitOnEndWalk
    /// timer is armed only for the last step.
    /// </summary>
    private void PlayMove()
    {
        AbstractInteractive interactive = pnj.tasks[steps[currentStep].pnjStep].GetTargetSpot();
        if(interactive == null)
        {
            ghostMove.ChangeSpot(new WalkSpot(ghostMove.transform.position, ghostMove, false, false));
        }
        else
        {
            ghostMove.ChangeSpot(interactive.GetNewInteractionSpot(ghostMove));
        }
        
        if (quitOnEndWalk && currentStep == steps.Length - 1)
        {
            waitTimeLeft = steps[currentStep].waitTime;
        }
        state = PNJGhostState.MOVE;
    }

    /// <summary>
    /// With a speech, it starts talking and sets waitTalk, which holds the WAIT timer until
    /// StopInteraction. Without one, ACTION or ACTION_LOOK tasks start their action. Either way the
    /// timer takes the step's waitTime.
    /// </summary>
    private void PlayWait()
    {
        PNJ.PNJStep task = pnj.tasks[steps[currentStep].pnjStep];
        Speech speech = task.speech;

        ghostMove.StartIddle(task.iddleAnimation, true);
        if(speech != null)
        {
            speechUI.StartSpeech(speech, pnj, ghostMove.GetAnimator(), true);
            ghostMove.StartTalk(speech.talkAction, true, speechUI);
            waitTalk = true;
        }
        else
        {
            if(task.waitType == PNJ.PNJWaitType.ACTION || task.waitType == PNJ.PNJWaitType.ACTION_LOOK)
            {
                ghostMove.StartAction(task.actionType, null, true);
            }
            waitTalk = false;
        }
        
        waitTimeLeft = steps[currentStep].waitTime;
        state = PNJGhostState.WAIT;
    }

    public void OnDisable()
    {
        // Undoes the AddBloom registration made when the ghost became visible.
        PostEffectMaskRenderer.RemoveBloom(this);
    }

    /// <summary>
    /// A shown ghost draws its non-full-bloom renderers with passes 0 and 1, then the full-bloom
    /// ones with pass 2 in a second pass over the list. A hidden ghost draws only the hide mesh
    /// (submesh 0) with passes 0 and 1.
    /// </summary>
    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        if(displayGhost)
        {
            foreach (PNJSkin.GhostMatDef used in skin.GetGhostMats())
            {
                if(!used.fullBloomOnGhost && used.render != null)
                {
                    commandBuffer.DrawRenderer(used.render, ghostMaterial, used.materialId, 0);
                    commandBuffer.DrawRenderer(used.render, ghostMaterial, used.materialId, 1);
                }
            }
            foreach (PNJSkin.GhostMatDef used in skin.GetGhostMats())
            {
                if (used.fullBloomOnGhost && used.render != null)
                {
                    commandBuffer.DrawRenderer(used.render, ghostMaterial, used.materialId, 2);
                }
            }
        }
        else
        {
            commandBuffer.DrawRenderer(ghostHideRenderer, ghostMaterial, 0, 0);
            commandBuffer.DrawRenderer(ghostHideRenderer, ghostMaterial, 0, 1);
        }
    }


    public override void PrepareInteraction(HumanoidMove humanoid)
    {
        if (state == PNJGhostState.READY)
        {
            humanoid.Stop(humanoid.IsOnAngle(), humanoid.IsDown(), false);
            displayGhost = true;
        }
    }

    /// <summary>
    /// Only in READY: the ghost's agent is turned on and the first step's wait begins, while the
    /// player's agent is turned off until HIDE re-enables it.
    /// </summary>
    public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
    {
        if (state == PNJGhostState.READY)
        {
            ghostMove.EnableAgent(true);
            PlayWait();
            displayGhost = true;
            humanoid.EnableAgent(false);
        }
    }

    /// <summary>
    /// Ending a talk clears waitTalk, so the WAIT countdown can resume, and hands this ghost to the
    /// player's cinematic.
    /// </summary>
    public override void StopInteraction(HumanoidMove humanoid)
    {
        if(waitTalk)
        {
            waitTalk = false;
            GameController.GetInstance().GetPlayerController().LaunchCinematic(this);
        }
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {

    }

    public override bool ForceTransition(HumanoidMove humanoid)
    {
        return false;
    }

    /// <summary>
    /// Quitting is allowed except while the ghost is playing MOVE or WAIT.
    /// </summary>
    public override bool ForceQuit(HumanoidMove humanoid)
    {
        return state != PNJGhostState.MOVE && state != PNJGhostState.WAIT;
    }

    public override bool IsEndInteraction(HumanoidMove humanoid)
    {
        return false;
    }

    public override bool ForcePlayerToRun()
    {
        return false;
    }

    public override bool ForcePlayerToWalk()
    {
        return false;
    }

    /// <summary>
    /// Accepts the player at any distance and within a 180 angle. A null humanoid gives a standing,
    /// off-angle spot, which OnChangeCamera uses. The camera is STATIC on playZoneLoader when
    /// specificPlayZone is set, and OFF otherwise.
    /// </summary>
    public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
    {
        InteractionSpot interactionSpot = new InteractionSpot(this, 180f);
        interactionSpot.distanceTargetMin = 0f;
        interactionSpot.distanceTargetMax = float.PositiveInfinity;
        if(humanoid == null)
        {
            interactionSpot.down = false;
            interactionSpot.onAngle = false;
        }
        else
        {
            interactionSpot.down = humanoid.IsDown();
            interactionSpot.onAngle = humanoid.IsOnAngle();
        }
        
        interactionSpot.distanceToActionMax = -1f;
        interactionSpot.forceTargetPosition = false;
        interactionSpot.interactiveCamera = new InteractiveCamera();
        if (specificPlayZone)
        {
            interactionSpot.interactiveCamera.cameraType = InteractiveCamera.InteractiveCameraType.STATIC;
            interactionSpot.interactiveCamera.targetZoneLoader = playZoneLoader;
        }
        else
        {
            interactionSpot.interactiveCamera.cameraType = InteractiveCamera.InteractiveCameraType.OFF;
        }

        interactionSpot.limitedCamera = limitedZoneCameras;
        interactionSpot.targetDelta = Vector3.zero;
        interactionSpot.staticPosition = true;

        return interactionSpot;
    }

    public override InteractiveCursorType GetCursorType()
    {
        if (state == PNJGhostState.READY)
        {
            return InteractiveCursorType.GHOST;
        }
        else
        {
            return InteractiveCursorType.MOVE;
        }
    }

    /// <summary>
    /// IsOnAction also counts the ghost's talk, so TALK is returned only while waitTalk is set but
    /// no talk or action is running.
    /// </summary>
    public override SpotType GetSpotType()
    {
        if(waitTalk && !IsOnAction())
        {
            return SpotType.TALK;
        }
        else if(IsOnAction())
        {
            return SpotType.TRANSITION;
        }
        else
        {
            return SpotType.WALK;
        }
    }

    public override bool CanBeUsed(HumanoidMove humanoid)
    {

        // Unusable during any alert or attack and while fading out or in.
        return !GameController.GetInstance().GetUIController().detectionHaloUI.IsOnAlertOrAttack() && state != PNJGhostState.HIDE && state != PNJGhostState.SHOW;
    }

    public override bool OpenKeys()
    {
        return false;
    }

    public override void LookAtInteractive(HumanoidMove humanoid)
    {
        if (!humanoid.IsDown() && !humanoid.IsOnAngle())
        {
            humanoid.Look(transform);
        }
    }

    /// <summary>
    /// A standing, non-angled humanoid is turned toward the ghost; otherwise it keeps its own
    /// forward direction.
    /// </summary>
    public override Vector3 GetLookDirection(HumanoidMove humanoid)
    {
        if (!humanoid.IsDown() && !humanoid.IsOnAngle())
        {
            return transform.position - humanoid.transform.position;
        }
        return humanoid.transform.forward;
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
        return true;
    }

    public override Vector3 GetTargetPosition()
    {
        return GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position;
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

    public override void ForceState(int newState, bool allowTranssition)
    {
    }

    /// <summary>
    /// Exposes a single fixed state, and ToSave returns false.
    /// </summary>
    public override int GetState()
    {
        return 0;
    }

    public override bool IsOnAction()
    {
        return ghostMove.IsOnAction() || ghostMove.IsOnTalk();
    }

    public override int GetNbState()
    {
        return 1;
    }

    public override bool IsCinematic()
    {
        // The replay phases and the fade-out count as cinematic; SHOW, READY and WAIT_PNJ do not.
        return state == PNJGhostState.MOVE || state == PNJGhostState.WAIT || state == PNJGhostState.HIDE;
    }

    public override bool NeedLookOnCinematic()
    {
        return true;
    }

    public override void OnChangeCamera(AbstractZoneCamera newCamera)
    {
        // Colliders follow whether the default spot can be used from the new camera.
        EnableColliders(GetNewInteractionSpot(null).CanBeUsedOnCamera(newCamera));
    }

    public override void IsOverMouse()
    {
        // Ignored while the player is in a cinematic, and only counted in READY.
        if (state == PNJGhostState.READY && !GameController.GetInstance().GetPlayerController().IsOnCinematic())
        {
            isOverMouse = true;
        }
    }

    public override void OnOver()
    {
        if (state == PNJGhostState.READY)
        {
            GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
        }
    }

    public override void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
    {
    }

    public override bool CanBeEscaped()
    {
        return !IsOnAction();
    }

    /// <summary>
    /// Hides the ghost immediately and also stops its speech and any action; the WAIT branch calls
    /// this on an alert.
    /// </summary>
    public void ForceQuit()
    {
        state = PNJGhostState.HIDE;
        particles.Stop();
        speechUI.StopSpeech();
        ghostMove.ForceStopAction();
    }

    public override bool ToSave()
    {
        return false;
    }

    public override int GetDefaultState()
    {
        return 0;
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public override bool NeedInteraction()
    {
        return true;
    }

    // ITEM SECTION

    // Get the cursor on the target
    public override InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    // When an item is applied on this object
    public override void OnItem(ItemDefinition item)
    {
    }

    // When an item hover this object
    public override void OnDragOver()
    {
    }

    // Return if object can receive item from player inventory
    public override bool CanReceiveItem()
    {
        return false;
    }
    // ITEM SECTION End


    public override void Hide()
    {
        // Only stops the ghost sound; visibility and state are left unchanged.
        SoundUtils.PostEvent("Stop_remnants", ghostMove.GetAnimator().gameObject);
    }

    public override bool CanBeUsedByPlayer()
    {
        // colliderEnabled comes from the base class and follows OnChangeCamera.
        return colliderEnabled && CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
    }

    /// <summary>
    /// Returns null unless a speech is on screen. The id joins this object's instance ID with the
    /// current speech's, so an unchanged id reuses the previous browser and a new speech builds a
    /// fresh one.
    /// </summary>
    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if (speechUI != null && speechUI.IsDiplayed())
        {
            Speech speech = pnj.tasks[steps[currentStep].pnjStep].speech;
            string browserId = GetInstanceID().ToString();
            if (speech != null)
            {
                browserId += "-" + speech.GetInstanceID().ToString();
            }
            if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(browserId))
            {
                return previousBrowser;
            }
            else
            {
                return new PnjInteractiveBrowser(browserId, this, speechUI.GetAdditionnalPadInteractives());
            }
        }
        return null;
    }

    public override PNJ GetFollowable()
    {
        return null;
    }

    protected override InteractionPadInfo GetPadInfos()
    {
        // Pad infos come from the first step's task when it defines its own, else from the PNJ.
        if(pnj.tasks[steps[0].pnjStep].hasSpecificPadInfos)
        {
            return pnj.tasks[steps[0].pnjStep].padInfos;
        }
        return pnj.padInfos;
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
        return true;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return new AbstractPadInteractive[0];
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }

    public override bool IsRadarNew()
    {
        return false;
    }

    public override void FlagHasBeenUsed()
    {
    }

    public override bool HasBeenFlagUsed()
    {
        return false;
    }

    /// <summary>
    /// With forceAvoidRotation set, it resets the animator's local rotation after the frame's
    /// update.
    /// </summary>
    public void LateLoop()
    {
        if(forceAvoidRotation)
        {
            ghostMove.GetAnimator().transform.localRotation = Quaternion.identity;
        }
    }
}

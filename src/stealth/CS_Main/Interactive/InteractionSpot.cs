/*
 * Describes how a humanoid uses an interactive object and runs that use as a step machine. MOVE
 * walks to a target position, BEFORE waits until humanoid and object are ready, INTERACTION hands
 * each loop to the object, AFTER waits for the interactive camera transition to end, and END marks
 * the spot finished. Serialized public fields hold the configuration, and GetCopy builds a working
 * instance bound to a given interactive, with its target position computed. Init must run before
 * Loop, because it computes the target and picks the first step. Quit leaves an interaction early,
 * and most query methods answer according to the current step.
 */
using UnityEngine;

[System.Serializable]
public class InteractionSpot : AbstractSpot {

    /// <summary>
    /// Chooses which axis of the interactive GetNormalHide returns. NO falls to the default case
    /// and yields the up axis.
    /// </summary>
    public enum HideNormal {
        NO, LEFT, RIGHT, FORWARD, BACKWARD
    }

    /// <summary>
    /// NO walks to the target. STATIC places the humanoid at the target facing the look direction.
    /// MOVE places it there and then orders a move to the same point. Any value other than NO skips
    /// the MOVE step in Init.
    /// </summary>
    public enum TeleportType {
        NO, MOVE, STATIC
    }

    /// <summary>
    /// Offset from the interactive's target position, applied along the interactive's right, up and
    /// forward axes, or along quarter-turn-snapped axes when allowSeveralAngles is set.
    /// </summary>
    public Vector3 targetDelta;
    public bool allowSeveralAngles;
    /// <summary>
    /// Arrival tolerance passed to IsAtDestination during MOVE. GetDestinationDistanceMax never
    /// reports less than this.
    /// </summary>
    public float distanceTargetMax;
    /// <summary>
    /// Minimum 2D distance to the target. If the humanoid is closer than this when the interaction
    /// is due, it walks back first.
    /// </summary>
    public float distanceTargetMin;
    public bool forceTargetPosition;
    /// <summary>
    /// Maximum distance to the click position, checked before starting. A negative value disables
    /// the check.
    /// </summary>
    public float distanceToActionMax;
    public InteractiveCamera interactiveCamera;
    public bool down;
    public bool onAngle;
    public bool staticPosition;
    public TeleportType teleport;
    public Transform lookAt;
    public ZoneCamera[] limitedCamera;
    public HideNormal hideNormal;
    public bool cinematic;
    /// <summary>
    /// Distance within which a cinematic spot launches the cinematic while moving. A negative value
    /// means at any distance.
    /// </summary>
    public float cinematicDistMax;
    /// <summary>
    /// When set, Quit queues a new interaction spot from this interactive as the player's deferred
    /// cinematic spot.
    /// </summary>
    public AbstractInteractive cinematicPlayer;
    
    private AbstractInteractive interactive;

    private enum InteractionStep {
        MOVE, BEFORE, INTERACTION, AFTER, END
    }

    /// <summary>
    /// Runs in order MOVE, BEFORE, INTERACTION, AFTER, END. Failures jump from MOVE or BEFORE
    /// straight to AFTER.
    /// </summary>
    private InteractionStep step;

    /// <summary>
    /// Set to IN_PROGRESS by Init and to SUCCESS when the interaction starts or none is needed. Set
    /// to FAILLED when the object becomes unusable or the click position is out of range.
    /// </summary>
    private SpotState spotState;
    private Vector3 targetPosition;

    /// <summary>
    /// Item handed to StartInteraction. GetCopy clears it, and SetItemToUse sets it.
    /// </summary>
    private ItemDefinition itemToUse;

    /// <summary>
    /// Largest angle between the humanoid's facing and the interactive's look direction for which
    /// GetHumanoidDirection turns early toward the interactive.
    /// </summary>
    private float anticipateRotationAngleMin;

    /// <summary>
    /// Set by ForceFinishMove. It makes GetSpotType report TRANSITION instead of WALK during MOVE.
    /// </summary>
    private bool forceFinishMove;

    /// <summary>
    /// Counts through IsCover only when down or onAngle is also set.
    /// </summary>
    private bool cover;

    /// <summary>
    /// Leaves interactive null. GetCopy fills it in on new spots, and IsPlayerOnAction checks for
    /// the null case.
    /// </summary>
    public InteractionSpot() {
        InitNew();
        interactive = null;
    }

    public InteractionSpot(AbstractInteractive newInteractive, float newAnticipateRotationAngleMin) {
        InitNew();

        interactive = newInteractive;
        anticipateRotationAngleMin = newAnticipateRotationAngleMin;
        forceFinishMove = false;
    }

    private void InitNew() {
        staticPosition = false;
        teleport = TeleportType.NO;
        distanceTargetMax = 0;
        forceTargetPosition = false;
        distanceToActionMax = 0;
        interactiveCamera = new InteractiveCamera();
        interactiveCamera.cameraType = InteractiveCamera.InteractiveCameraType.OFF;
        down = false;
        onAngle = false;
        limitedCamera = new ZoneCamera[0];
        itemToUse = null;
        anticipateRotationAngleMin = 0f;
        forceFinishMove = false;
        cinematic = false;
        // A negative value lets Loop launch the cinematic at any distance.
        cinematicDistMax = -1;
        cinematicPlayer = null;
        cover = false;
    }

    public Vector3 GetTargetPosition() {
        return this.targetPosition;
    }

    private void ComputeTargetPosition(HumanoidMove humanoid) {
        Vector3 positionFromAngleRef = interactive.GetTargetPosition();
        if (allowSeveralAngles) {
            // Measured from the player controller's position, not from the humanoid passed in.
            Vector3 dirFromInteractive = positionFromAngleRef - GameController.GetInstance().GetPlayerController().transform.position;
            // Snaps the direction to the nearest quarter turn. A signed angle of 30 gives
            // (30+405)/90 = 4.83, truncated to 4, which is 360 degrees (forward). An angle of 50
            // gives 5.05, so 5 (450 degrees, a quarter turn), and -50 gives 3.94, so 3 (270
            // degrees). Adding 360 keeps these sums positive, so truncation acts as rounding down.
            int deltaAngle90Count = (int)((Utils.SignedAngle2D(Vector3.forward, dirFromInteractive) + 360f + 45f) / 90f);
            Vector3 orientedDir = Quaternion.Euler(0, deltaAngle90Count * 90f, 0) * Vector3.forward;
            targetPosition = positionFromAngleRef + new Vector3(orientedDir.z, 0, orientedDir.x) * targetDelta.x + Vector3.up * targetDelta.y + new Vector3(orientedDir.x, 0, -orientedDir.z) * targetDelta.z;
            // If the snapped placement is off the navigation mesh, falls back to the interactive's
            // own axes, as in the single-angle case.
            if (!humanoid.IsOnNavMesh(targetPosition)) {
                targetPosition = positionFromAngleRef + interactive.transform.right * targetDelta.x + interactive.transform.up * targetDelta.y + interactive.transform.forward * targetDelta.z;
            }
        } else {
            targetPosition = positionFromAngleRef + interactive.transform.right * targetDelta.x + interactive.transform.up * targetDelta.y + interactive.transform.forward * targetDelta.z;
        }
    }

    public void ForceLook(HumanoidMove humanoid) {
        if (lookAt == null) {
            interactive.LookAtInteractive(humanoid);
        } else {
            humanoid.LookAt(lookAt.position);
        }
    }

    public InteractionSpot GetCopy(AbstractInteractive newInteractive, float newAnticipateRotationAngleMin, HumanoidMove humanoid) {
        InteractionSpot newSpot = new InteractionSpot();
        newSpot.targetDelta = this.targetDelta;
        newSpot.allowSeveralAngles = this.allowSeveralAngles;
        newSpot.distanceTargetMax = this.distanceTargetMax;
        newSpot.distanceTargetMin = this.distanceTargetMin;
        newSpot.forceTargetPosition = this.forceTargetPosition;
        newSpot.distanceToActionMax = this.distanceToActionMax;
        newSpot.anticipateRotationAngleMin = newAnticipateRotationAngleMin;
        newSpot.interactiveCamera = this.interactiveCamera;
        newSpot.down = this.down;
        newSpot.onAngle = this.onAngle;
        newSpot.hideNormal = this.hideNormal;
        newSpot.interactive = newInteractive;
        newSpot.limitedCamera = this.limitedCamera;
        newSpot.staticPosition = this.staticPosition;
        newSpot.teleport = this.teleport;
        newSpot.lookAt = this.lookAt;
        // Computed on the copy so that it uses the new interactive. The copy's Init computes it
        // again.
        newSpot.ComputeTargetPosition(humanoid);
        newSpot.itemToUse = null;
        newSpot.forceFinishMove = false;
        newSpot.cinematic = this.cinematic;
        newSpot.cinematicDistMax = this.cinematicDistMax;
        newSpot.cinematicPlayer = this.cinematicPlayer;
        newSpot.cover = false;

        // Cover is inherited only for crouched or corner spots, and only when the humanoid already
        // has a spot. It holds if that spot is cover, or if the new interactive's exact type is
        // CinematicTarget; subclasses do not match this GetType test.
        if (down || onAngle) {
            if (humanoid != null) {
                AbstractSpot currentSpot = humanoid.GetCurrentSpot();
                if (currentSpot != null) {
                    newSpot.cover = currentSpot.IsCover() || newInteractive.GetType().Equals(typeof(CinematicTarget));
                }
            }
        }
        return newSpot;
    }

    public void Init(HumanoidMove humanoid) {
        ComputeTargetPosition(humanoid);

        interactiveCamera.Init();
        // For a CUTOFF camera, the zoom is aimed at the cursor point now and started only when the
        // interaction begins.
        if (interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF) {
            GameController.GetInstance().GetUIController().cutoffUI.zoomUI.InitZoom(this.interactive.GetCursorWorldPosition());
        }

        // Static or teleporting spots skip MOVE and enter BEFORE at once.
        if (staticPosition || teleport != TeleportType.NO) {
            if (humanoid.IsMoving()) {
                // Stops in the humanoid's current crouch and corner posture, not the spot's.
                humanoid.Stop(humanoid.IsOnAngle(), humanoid.IsDown(), false);
            }

            if (teleport == TeleportType.STATIC) {
                if (lookAt == null) {
                    humanoid.ChangePosition(GetTargetPosition(), interactive.GetLookDirection(humanoid), true);
                } else {
                    humanoid.ChangePosition(GetTargetPosition(), lookAt.position - humanoid.transform.position, true);
                }
            } else if (teleport == TeleportType.MOVE) {
                // Places the humanoid at the target with a fixed Vector2.right facing, then orders
                // a move to that same point.
                humanoid.ChangePosition(GetTargetPosition(), Vector2.right, true);
                humanoid.MoveTo(GetTargetPosition(), humanoid.IsOnAngle(), humanoid.IsDown());
            }

            if (interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF) {
                GameController.GetInstance().GetUIController().cutoffUI.zoomUI.StartZoom();
            }
            interactiveCamera.EnterTransition(this.interactive);

            ForceLook(humanoid);
            interactive.PrepareInteraction(humanoid);

            step = InteractionStep.BEFORE;
            // Checked at once so that the interaction can start on this call rather than on the
            // next Loop.
            CheckBeforeStep(humanoid);
        } else {
            humanoid.MoveTo(GetTargetPosition(), onAngle, down);
            step = InteractionStep.MOVE;
        }

        spotState = SpotState.IN_PROGRESS;
    }

    public void Loop(HumanoidMove humanoid, bool onCinematic) {
        switch (step) {
            case InteractionStep.MOVE:
                // If the object becomes unusable during the walk, the humanoid gets a plain walk
                // to the target and this spot fails. AFTER then waits for the camera before
                // reaching END.
                if (!interactive.CanBeUsed(humanoid)) {
                    humanoid.ChangeSpot(new WalkSpot(GetTargetPosition(), humanoid, false, false), false);

                    step = InteractionStep.AFTER;
                    spotState = SpotState.FAILLED;
                } else if (humanoid.IsAtDestination(distanceTargetMax) && (!humanoid.NeedUpdatePositionRotation())) {
                    if (interactive.NeedInteraction()) {
                        humanoid.Stop(onAngle, down, false);

                        // Example: with distanceToActionMax 2, the interaction starts only if
                        // CheckIsAtClickPosition(2) passes; with -1 it always starts.
                        if (distanceToActionMax < 0 || humanoid.CheckIsAtClickPosition(distanceToActionMax)) {
                            if (interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF) {
                                GameController.GetInstance().GetUIController().cutoffUI.zoomUI.StartZoom();
                            }
                            interactiveCamera.EnterTransition(this.interactive);

                            ForceLook(humanoid);
                            interactive.PrepareInteraction(humanoid);

                            step = InteractionStep.BEFORE;
                            // Too close to the target: walk away from it, and CheckBeforeStep
                            // waits until distanceTargetMin is reached or the walk-back ends.
                            if (Utils.Distance2D(humanoid.transform.position, GetTargetPosition()) < distanceTargetMin) {
                                humanoid.StartWalkBack(humanoid.transform.position - GetTargetPosition(), distanceTargetMin);
                            }
                            CheckBeforeStep(humanoid);
                        } else {
                            // Too far from the click position: continue walking to the target and
                            // fail this spot.
                            humanoid.ChangeSpot(new WalkSpot(GetTargetPosition(), humanoid, false, true), false);

                            step = InteractionStep.AFTER;
                            spotState = SpotState.FAILLED;
                        }
                    } else {
                        // Objects that need no interaction succeed on arrival and skip BEFORE and
                        // INTERACTION.
                        step = InteractionStep.AFTER;
                        spotState = SpotState.SUCCESS;
                        if (humanoid.IsGhost()) {
                            humanoid.Stop(humanoid.IsOnAngle(), humanoid.IsDown(), false);
                        }
                    }
                } else if (cinematic) {
                    // Reached only while still walking. LaunchCinematic is called on every Loop
                    // call that passes the distance test.
                    if (cinematicDistMax < 0 || humanoid.IsAtDestination(cinematicDistMax)) {
                        GameController.GetInstance().GetPlayerController().LaunchCinematic();
                    }
                }
                break;

            case InteractionStep.BEFORE:
                CheckBeforeStep(humanoid);
                break;

            case InteractionStep.INTERACTION:
                // The object may end its own interaction. Quit then handles the exit the same way
                // as an outside quit.
                if (interactive.ForceQuit(humanoid)) {
                    Quit(humanoid);
                } else {
                    interactive.LoopInteraction(humanoid);
                }
                break;

            case InteractionStep.AFTER:
                // AFTER lasts as long as the interactive camera is in transition.
                if (!interactiveCamera.IsCameraTransition()) {
                    step = InteractionStep.END;
                }
                break;
        }
    }

    public void PhysicLoop(HumanoidMove humanoid) {

    }

    /// <summary>
    /// Gate between BEFORE and INTERACTION. It is called from Init, from Loop on arrival, and on
    /// each BEFORE loop.
    /// </summary>
    private void CheckBeforeStep(HumanoidMove humanoid) {
        if (!interactive.CanBeUsed(humanoid)) {
            // An unusable object fails the spot only once it is no longer on an action. Until then
            // the step stays BEFORE.
            if (!interactive.IsOnAction()) {
                humanoid.Stop(onAngle, down, false);

                step = InteractionStep.AFTER;
                spotState = SpotState.FAILLED;
            }
        } else if (staticPosition || Utils.Distance2D(humanoid.transform.position, GetTargetPosition()) >= distanceTargetMin || !humanoid.UpdateWalkBack(humanoid.transform.position - GetTargetPosition())) {
            // Then waits for pose updates, animation transitions and the object's readiness before
            // starting with the chosen item.
            if (!humanoid.NeedUpdatePositionRotation() && !humanoid.IsInAnimationTransition() && interactive.IsReady()) {
                humanoid.StopWalkBack();

                interactive.StartInteraction(humanoid, this.itemToUse);
                step = InteractionStep.INTERACTION;
                spotState = SpotState.SUCCESS;
            }
        }
    }

    /// <summary>
    /// Acts only in INTERACTION or MOVE. In BEFORE, AFTER or END it does nothing.
    /// </summary>
    public void Quit(HumanoidMove humanoid) {
        if (step == InteractionStep.INTERACTION) {
            GameController controller = GameController.GetInstance();

            // If the camera hides the cursor on exit, AFTER waits for the exit transition.
            // Otherwise the spot ends at once.
            if (interactiveCamera.HideCursorOnExit()) {
                step = InteractionStep.AFTER;
            } else {
                step = InteractionStep.END;
            }

            interactive.StopInteraction(humanoid);
            interactiveCamera.ExitTransition(this.interactive);

            if (interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF) {
                controller.GetUIController().cutoffUI.zoomUI.StartUnZoom();
            }
            if (cinematicPlayer != null) {
                // Built for the player controller's humanoid, whichever humanoid was passed in.
                controller.GetPlayerController().SetDeferedCinematicSpot(cinematicPlayer.GetNewInteractionSpot(controller.GetPlayerController().GetHumanoid()));
            }
        } else if (step == InteractionStep.MOVE) {
            humanoid.Stop(false, false, true);
        }
    }

    public SpotType GetSpotType(HumanoidMove humanoid) {
        // Returns WALK while walking (unless ForceFinishMove was called) or after the end. During
        // an interaction the object does not force into transition, it returns the object's own
        // type. BEFORE, AFTER and the remaining cases return TRANSITION.
        if ((step == InteractionStep.MOVE && !forceFinishMove) || (step == InteractionStep.END)) {
            return SpotType.WALK;
        } else if (step == InteractionStep.INTERACTION && !this.interactive.ForceTransition(humanoid)) {
            return interactive.GetSpotType();
        } else {
            return SpotType.TRANSITION;
        }
    }

    public float GetDestinationDistanceMax(float defaultDistanceMax) {
        return Mathf.Max(defaultDistanceMax, distanceTargetMax);
    }

    public bool ForceRun() {
        // Running is always forced during BEFORE.
        return interactive.ForcePlayerToRun() || (step == InteractionStep.BEFORE);
    }

    public bool ForceWalk() {
        return interactive.ForcePlayerToWalk();
    }

    public bool ForceTargetPosition() {
        return forceTargetPosition;
    }

    public SpotState GetSpotState() {
        // A spot that reached END with neither success nor failure, such as one ended by
        // ForceFinish during MOVE, reports SUCCESS.
        if (step == InteractionStep.END && spotState == SpotState.IN_PROGRESS) {
            return SpotState.SUCCESS;
        } else {
            return spotState;
        }
    }

    public bool OpenKeys() {
        return interactive.OpenKeys();
    }

    public bool AutoRotateHumanoid(HumanoidMove humanoid) {
        return true;
    }

    public float GetDistanceToInteractMax() {
        return this.distanceToActionMax;
    }

    public bool IsFinish() {
        return step == InteractionStep.END;
    }

    public bool CanSwitchToStickMove(HumanoidMove humanoid) {
        return IsFinish();
    }

    /// <summary>
    /// Jumps straight to END without stopping the interaction or the camera transition.
    /// </summary>
    public void ForceFinish(HumanoidMove humanoid) {
        step = InteractionStep.END;
        humanoid.Stop(onAngle, down, false);
    }

    public bool IsPlayerOnAction() {
        if (interactive == null) {
            return false;
        }
        return interactive.IsPlayerOnAction();
    }

    public bool TryResetSpot(AbstractSpot newSpot) {
        // ReUse is called only when the new spot targets the same interactive.
        return IsSameSpot(newSpot) && interactive.ReUse();
    }

    public bool IsSameSpot(AbstractSpot newSpot) {
        // Uses an exact type check. Two spots match when their interactives have the same Unity
        // instance ID.
        if (newSpot.GetType().Equals(typeof(InteractionSpot))) {
            InteractionSpot interSpot = (InteractionSpot)newSpot;
            if (interactive.GetInstanceID() == interSpot.interactive.GetInstanceID()) {
                return true;
            }
        }
        return false;
    }

    public AbstractInteractive GetInteractive() {
        return this.interactive;
    }

    public void SetStaticPosition(bool newStaticPosition) {
        staticPosition = newStaticPosition;
    }

    public void OnZoomCut(HumanoidMove humanoid) {
        this.interactive.OnZoomCut(humanoid);
    }

    public void OnUnZoomCut(HumanoidMove humanoid) {
        this.interactive.OnUnZoomCut(humanoid);
    }

    public void OnUnZoomEnd(HumanoidMove humanoid) {
        this.interactive.OnUnZoomEnd(humanoid);
        // Also ends the forced position on the player controller's humanoid, whichever humanoid
        // was passed in.
        GameController.GetInstance().GetPlayerController().GetHumanoid().StopForcePosition();
    }

    /// <summary>
    /// A CUTOFF spot whose camera zone matches newCamera is refused. Otherwise an empty
    /// limitedCamera allows any camera, and a non-empty list allows only cameras that match one of
    /// its entries.
    /// </summary>
    public bool CanBeUsedOnCamera(AbstractZoneCamera newCamera) {
        AbstractZoneCamera interactiveCameraZone = interactiveCamera.GetTargetZone();
        if (interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF && (interactiveCameraZone != null && interactiveCameraZone.IsSameCamZone(newCamera))) {
            return false;
        }

        if (limitedCamera.Length == 0) {
            return true;
        }

        foreach (ZoneCamera cam in limitedCamera) {
            if (cam.IsSameCamZone(newCamera)) {
                return true;
            }
        }
        return false;
    }

    public Vector3 GetNormalHide() {
        switch (hideNormal) {
            case HideNormal.RIGHT:
                return interactive.transform.right;
            case HideNormal.LEFT:
                return -interactive.transform.right;
            case HideNormal.FORWARD:
                return interactive.transform.forward;
            case HideNormal.BACKWARD:
                return -interactive.transform.forward;
            default:
                return interactive.transform.up;
        }
    }

    public bool GoToDown() {
        return down;
    }

    public bool IsCover() {
        return cover && (down || onAngle);
    }

    public void SetCover(bool newCover) {
        this.cover = newCover;
    }

    public bool CanBeEscaped() {
        // Escapable while walking, or during an escapable interaction while the cutoff UI is not
        // transitioning. Never escapable in BEFORE or AFTER.
        return step == InteractionStep.MOVE || ((step == InteractionStep.INTERACTION && interactive.CanBeEscaped()) && !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition());
    }

    public InteractiveCursorType GetAimCursor() {
        return interactive.GetAimCursor();
    }

    public HumanoidAnimatorType GetAnimatorType() {
        return HumanoidAnimatorType.DEFAULT;
    }

    public void SetItemToUse(ItemDefinition newItemToUse) {
        this.itemToUse = newItemToUse;
    }

    public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser) {
        // No browser while the cutoff UI is transitioning.
        return !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition() ? interactive.GetRefreshedBrowser(previousBrowser) : null;
    }

    public Vector3 GetHumanoidDirection(HumanoidMove humanoid) {
        Vector3 interactiveDirection;
        if (lookAt == null) {
            interactiveDirection = interactive.GetLookDirection(humanoid);
        } else {
            interactiveDirection = lookAt.position - humanoid.transform.position;
        }

        // Anticipates the final turn when the humanoid is within 0.5 of its destination and within
        // 0.5 beyond the click distance. If its facing and the target direction differ by at most
        // anticipateRotationAngleMin, it turns toward the interactive instead of following its
        // velocity. Example: with a limit of 45, a difference of 30 returns the interactive
        // direction, and 60 returns the velocity.
        if (humanoid.canAnticipateRotation && humanoid.GetAnimatorType() == HumanoidAnimatorType.DEFAULT && humanoid.IsAtDestination(0.5f)) {
            if (distanceToActionMax < 0 || humanoid.CheckIsAtClickPosition(distanceToActionMax + 0.5f)) {
                if (Utils.Angle2D(interactiveDirection, humanoid.transform.forward) <= anticipateRotationAngleMin) {
                    return interactiveDirection;
                }
            }
        }

        return humanoid.GetVelocity();
    }

    public void ForceFinishMove() {
        forceFinishMove = true;
    }

    public bool IsFinishForTest() {
        // Also treats an escapable interaction outside a cutoff transition as finished.
        return IsFinish() ||
            (step == InteractionStep.INTERACTION && interactive.CanBeEscaped() && !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition());
    }

    public AbstractPadInteractive[] GetRadarInteractives() {
        // Default radar during MOVE and END. The object's radar during BEFORE, INTERACTION and
        // AFTER.
        if (step == InteractionStep.MOVE || step == InteractionStep.END) {
            return InGameInteractiveBrowser.GetDefaultRadarInteractives();
        } else {
            return interactive.GetRadarInteractives();
        }
    }

    public bool CanChangeZoneCamera() {
        // Zone changes are blocked only while an interactive camera that is not OFF is in BEFORE,
        // INTERACTION or AFTER.
        return step == InteractionStep.MOVE || step == InteractionStep.END || interactiveCamera == null || interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.OFF;
    }

    public AbstractPadInteractive GetTargetInteractive() {
        // The object is exposed as the target only while the humanoid walks to it.
        if (step == InteractionStep.MOVE) {
            return interactive;
        } else {
            return null;
        }
    }

    public AbstractPadUI GetUIBrowser() {
        // The object's UI browser is offered only during INTERACTION.
        if (step == InteractionStep.INTERACTION) {
            return interactive.GetUIBrowser();
        } else {
            return null;
        }
    }

    public bool CanBeEchapOnPC() {
        // True in BEFORE and INTERACTION.
        return (step == InteractionStep.INTERACTION || step == InteractionStep.BEFORE) && !IsFinish();
    }
}

/*
 * Moves the humanoid through a portal using the EXIT, ENTER and END states. In EXIT it walks
 * toward the exit of the current portal. SwitchCamera, called as part of the cutoff, then moves to
 * ENTER and normally jumps to the linked portal. In ENTER it walks from that portal's exit toward
 * its enter point until END. Built with fullTransition false, the spot starts directly in ENTER on
 * the given portal, and Init places the humanoid at its exit. Loop advances the state when the
 * humanoid arrives or stops moving, and during ENTER the stick can nudge the destination sideways.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class PortalSpot : AbstractSpot, CutoffDefinition
{
    private enum PortalState
    {
        EXIT,
        ENTER,
        END
    }

    /// <summary>
    /// Replaced by the linked loader's portal in SwitchCamera, except on the demo path.
    /// </summary>
    private Portal targetPortal;

    private PortalState state;

    /// <summary>
    /// Set by ForceFinishMove. It lets Loop finish an arrival outside the portal area and turns off
    /// stick steering.
    /// </summary>
    private bool forceFinishMove;

    public PortalSpot(Portal newTargetPortal, bool fullTransition)
    {
        this.targetPortal = newTargetPortal;
        if (fullTransition)
        {
            this.state = PortalSpot.PortalState.EXIT;
        }
        else
        {
            this.state = PortalSpot.PortalState.ENTER;
        }
        this.forceFinishMove = false;
    }

    public Vector3 GetTargetPosition()
    {
        // In EXIT the target is the exit of the portal being left. In ENTER and END it is the
        // enter point.
        if (this.state == PortalSpot.PortalState.EXIT)
        {
            return this.targetPortal.GetExit(false);
        }
        return this.targetPortal.GetEnter();
    }

    public void ForceLook(HumanoidMove humanoid)
    {
    }

    public void Init(HumanoidMove humanoid)
    {
        if (this.state == PortalSpot.PortalState.ENTER)
        {
            // Places the humanoid at GetExit(true), facing the respawn direction. A respawn portal
            // leaves it standing there, and any other portal walks it to the enter point.
            humanoid.ChangePosition(this.targetPortal.GetExit(true), this.targetPortal.GetRespawnDirection(), true);
            if (!this.targetPortal.respanwPortal)
            {
                humanoid.MoveTo(this.GetTargetPosition(), false, false);
            }
        }
        else
        {
            humanoid.MoveTo(this.GetTargetPosition(), false, false);
        }
    }

    public void Loop(HumanoidMove humanoid, bool onCinematic)
    {
        // Nothing advances while in END, during a cutoff transition, or on a frame where the
        // portal launches its auto action.
        if (this.state != PortalSpot.PortalState.END && !GameController.GetInstance().GetUIController().cutoffUI.IsOnTransition() && !this.targetPortal.TryLaunchActionAuto(humanoid, this.forceFinishMove))
        {
            if (humanoid.IsMoving() && (humanoid.IsOnPortalArea() || this.forceFinishMove))
            {
                // Arriving while moving inside the portal area, or while forced, stops the
                // humanoid. Only ENTER turns into END here, while EXIT waits for SwitchCamera.
                if (humanoid.IsAtDestination())
                {
                    humanoid.Stop(false,false,false);
                    if (this.state == PortalSpot.PortalState.ENTER)
                    {
                        this.state = PortalSpot.PortalState.END;
                    }
                }
            }
            else if (this.state == PortalSpot.PortalState.ENTER)
            {
                // In ENTER, a humanoid that stopped or left the area finishes the spot at once.
                this.state = PortalSpot.PortalState.END;
            }
        }
        // Stick steering works only in ENTER, only when not forced, and only when the portal has
        // no auto action.
        if (this.state == PortalSpot.PortalState.ENTER && !this.forceFinishMove && !this.targetPortal.CanLaunchActionAuto())
        {
            InputsController inputsController = GameController.GetInstance().GetInputsController();
            Vector2 stickDirection = inputsController.GetStickDirection();
            if (inputsController.GetStickForce() > 0.2f)
            {
                Vector3 enter = this.targetPortal.GetEnter();
                Vector3 direction = this.targetPortal.GetEnter() - this.targetPortal.GetExit(false);
                // Takes the stick's angle from the walk-in direction at 30° per unit, clamps it to
                // ±1 and scales it by 0.25. An angle of 15° gives 0.125, and 60° or more gives
                // 0.25.
                float distLerp = Mathf.Clamp(Vector2.SignedAngle(new Vector2(direction.x, direction.z), stickDirection) / 30f, -1f, 1f) * 0.25f;
                Vector3 sideDirection = new Vector3(direction.z, 0f, -direction.x);
                // The offset runs along the perpendicular (z,0,-x) of the exit-to-enter vector,
                // which is not normalized, so the shift grows with the portal's depth.
                humanoid.MoveTo(enter - distLerp * sideDirection, false, false);
            }
        }
    }

    public void PhysicLoop(HumanoidMove humanoid)
    {
    }

    public void Quit(HumanoidMove humanoid)
    {
    }

    public SpotType GetSpotType(HumanoidMove humanoid)
    {
        if (this.state == PortalSpot.PortalState.END)
        {
            return SpotType.WALK;
        }
        return SpotType.TRANSITION;
    }

    public Portal GetTargetPortal()
    {
        return this.targetPortal;
    }

    public float GetTransitionDelay()
    {
        return this.GetTargetPortal().uiTransitionDelay;
    }

    public bool SwitchCamera()
    {
        // Only EXIT acts here. The state is set to ENTER before either path runs, so a second call
        // does nothing and returns true.
        if (this.state == PortalSpot.PortalState.EXIT)
        {
            GameController gameController = GameController.GetInstance();
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            PortalLoader linkedPortalLoader = this.targetPortal.GetLinkedPortalLoader();
            // On a demo platform with a portal that is not endDemo, the portal's place is saved
            // and the load UI is launched unless it is already active. The call then returns false
            // without moving anything.
            bool needLoadScene = !this.targetPortal.endDemo && gameController.GetPlateformController().IsDemo();
            this.state = PortalSpot.PortalState.ENTER;
            if (needLoadScene)
            {
                LoadUI loadUI = gameController.GetUIController().loadUI;
                gameController.GetPlaceController().GetGameSave().SavePlace(this.targetPortal.GetPlace());
                if (!loadUI.gameObject.activeSelf)
                {
                    gameController.GetInputsController().DisplayCursor(false);
                    loadUI.Launch(false, true);
                }
                return false;
            }
            // Otherwise the linked portal takes over. Its place is resumed with its zone camera,
            // and the humanoid is placed as in Init.
            this.targetPortal = linkedPortalLoader.SearchPortal();
            this.targetPortal.ForcePortalActionInteractiveState();
            gameController.GetPlaceController().ResumePlace(this.targetPortal.GetPlace(), this.targetPortal, true, true, true, this.targetPortal.GetZoneCamera());

            humanoid.ChangePosition(this.targetPortal.GetExit(true), this.targetPortal.GetRespawnDirection(), true);
            if (!this.targetPortal.respanwPortal)
            {
                humanoid.MoveTo(this.GetTargetPosition(), false, false);
            }

            gameController.GetCameraController().LookToCameraDefinition(this.targetPortal.GetZoneCamera(), true);
        }
        return true;
    }

    public float GetDestinationDistanceMax(float defaultDistanceMax)
    {
        return defaultDistanceMax;
    }

    public bool ForceWalk()
    {
        return false;
    }

    public bool ForceRun()
    {
        return targetPortal.runOnPortal;
    }

    public bool ForceTargetPosition()
    {
        return false;
    }

    public SpotState GetSpotState()
    {
        if (this.state == PortalSpot.PortalState.END)
        {
            return SpotState.SUCCESS;
        }
        return SpotState.IN_PROGRESS;
    }

    public bool OpenKeys()
    {
        return false;
    }

    public bool AutoRotateHumanoid(HumanoidMove humanoid)
    {
        return true;
    }

    public bool IsFinish()
    {
        return this.state == PortalSpot.PortalState.END;
    }

    public bool CanSwitchToStickMove(HumanoidMove humanoid)
    {
        return this.IsFinish();
    }

    public void ForceFinish(HumanoidMove humanoid)
    {
        this.state = PortalSpot.PortalState.END;
    }

    public bool IsPlayerOnAction()
    {
        return this.state != PortalSpot.PortalState.END;
    }

    public bool TryResetSpot(AbstractSpot newSpot)
    {
        return false;
    }

    public bool IsSameSpot(AbstractSpot newSpot)
    {
        return false;
    }

    public void OnZoomCut(HumanoidMove humanoid)
    {
    }

    public void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    public void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    public Vector3 GetNormalHide()
    {
        return Vector3.up;
    }

    public bool GoToDown()
    {
        return false;
    }

    public bool IsCover()
    {
        return false;
    }

    public PlaceId GetTargetPlaceId()
    {
        // Mirrors SwitchCamera. The demo path reports the current portal's place, and every other
        // case reports the linked loader's level and placeId.
        if (!targetPortal.endDemo && GameController.GetInstance().GetPlateformController().IsDemo())
        {
            return GameController.GetInstance().GetPlaceController().GetPlaceId(targetPortal.GetPlace());
        }
        PortalLoader loader = targetPortal.GetLinkedPortalLoader();
        return new PlaceId(loader.level, loader.placeId);
    }

    public bool CanBeEscaped()
    {
        return false;
    }

    public InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    public HumanoidAnimatorType GetAnimatorType()
    {
        return HumanoidAnimatorType.DEFAULT;
    }

    public void OnCutoffEnd()
    {
    }

    public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        return null;
    }

    public Vector3 GetHumanoidDirection(HumanoidMove humanoid)
    {
        return humanoid.GetVelocity();
    }

    public void ForceFinishMove()
    {
        this.forceFinishMove = true;
    }

    public bool IsFinishForTest()
    {
        return this.IsFinish();
    }

    public AbstractPadInteractive[] GetRadarInteractives()
    {
        return InGameInteractiveBrowser.GetDefaultRadarInteractives(null);
    }

    public bool CanChangeZoneCamera()
    {
        return false;
    }
    public AbstractPadInteractive GetTargetInteractive()
    {
        return null;
    }
    public AbstractPadUI GetUIBrowser()
    {
        return null;
    }
    public bool CanBeEchapOnPC()
    {
        return false;
    }
}

/*
 * Teleports the player to a portal in another place behind a blink cutoff. The constructor starts
 * loading the target place at once, and Init sets WAIT_START and plays the "TP" stringer. Loop
 * launches the blink once the journal is closed and no cutoff transition is running, then moves to
 * RESTART. The cutoff calls SwitchCamera, which resumes the target place, places the humanoid at
 * the portal found by the loader and moves to WAIT_END. The next Loop then sets END. OnCutoffEnd
 * stops the humanoid's action, and OnUnZoomCut passes the call on to the terminal when one was
 * given.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class TeleportationSpot : AbstractSpot, CutoffDefinition
{
    private enum TeleportationState
    {
        WAIT_START,
        RESTART,
        WAIT_END,
        END
    }

    /// <summary>
    /// Returned unchanged by GetTargetPosition.
    /// </summary>
    private Vector3 targetPosition;

    /// <summary>
    /// Holds the level and placeId for loading, and finds the arrival portal in SwitchCamera.
    /// </summary>
    private PortalLoader targetPortalLoader;

    private TeleportationState state;

    /// <summary>
    /// May be null, and OnUnZoomCut checks it before use.
    /// </summary>
    private TerminalInteractive terminalInteractive;

    public TeleportationSpot(Vector3 newTargetPosition, PortalLoader terminalPortalLoader, TerminalInteractive newTerminalInteractive)
    {
        this.targetPosition = newTargetPosition;
        this.targetPortalLoader = terminalPortalLoader;
        this.terminalInteractive = newTerminalInteractive;
        // Loading starts at construction, before Init or any Loop has run.
        GameController.GetInstance().GetPlaceController().LoadPlace(targetPortalLoader.level, targetPortalLoader.placeId, true, false);
    }

    public Vector3 GetTargetPosition()
    {
        return this.targetPosition;
    }

    public void ForceLook(HumanoidMove humanoid)
    {
    }

    public void Init(HumanoidMove humanoid)
    {
        this.state = TeleportationSpot.TeleportationState.WAIT_START;
        GameController.GetInstance().GetPlaceController().PlayStringer("TP");
    }

    public void Loop(HumanoidMove humanoid, bool onCinematic)
    {
        GameController gameController = GameController.GetInstance();
        // The blink starts only after the journal closes and any running cutoff transition ends.
        if (this.state == TeleportationSpot.TeleportationState.WAIT_START && gameController.GetJournal().IsClosed() && !gameController.GetUIController().cutoffUI.IsOnTransition())
        {
            GameController.GetInstance().GetUIController().cutoffUI.LaunchBink(this, BlinkType.TELEPORT);
            this.state = TeleportationSpot.TeleportationState.RESTART;
        }
        else if (this.state == TeleportationSpot.TeleportationState.WAIT_END)
        {
            this.state = TeleportationSpot.TeleportationState.END;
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
        if (this.state == TeleportationSpot.TeleportationState.END)
        {
            return SpotType.WALK;
        }
        return SpotType.TRANSITION;
    }

    public float GetTransitionDelay()
    {
        // Asks for no delay before the transition.
        return 0f;
    }

    public bool SwitchCamera()
    {
        // Only RESTART acts here, and the state moves to WAIT_END before the place is resumed. Any
        // later call does nothing and still returns true.
        if (this.state == TeleportationSpot.TeleportationState.RESTART)
        {
            GameController gameController = GameController.GetInstance();
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            Portal targetPortal = this.targetPortalLoader.SearchPortal();
            this.state = TeleportationState.WAIT_END;
            targetPortal.ForcePortalActionInteractiveState();
            gameController.GetPlaceController().ResumePlace(targetPortal.GetPlace(), targetPortal, true, true, true, targetPortal.GetZoneCamera());
            // At a respawn portal the humanoid is placed at the exit facing the portal's forward
            // direction. Any other portal also walks it to the enter point.
            if (targetPortal.respanwPortal)
            {
                humanoid.ChangePosition(targetPortal.GetExit(true), new Vector2(targetPortal.transform.forward.x, targetPortal.transform.forward.z), false);
            }
            else
            {
                humanoid.ChangePosition(targetPortal.GetExit(true), new Vector3(targetPortal.GetEnter().x, targetPortal.GetEnter().z), false);
                humanoid.MoveTo(targetPortal.GetEnter(), false, false);
            }
            // The camera switches to the arrival portal's zone camera.
            gameController.GetCameraController().LookToCameraDefinition(targetPortal.GetZoneCamera(), true);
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
        return true;
    }

    public bool ForceTargetPosition()
    {
        return false;
    }

    public SpotState GetSpotState()
    {
        if (this.state == TeleportationSpot.TeleportationState.END)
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
        return this.state == TeleportationSpot.TeleportationState.END;
    }

    public bool CanSwitchToStickMove(HumanoidMove humanoid)
    {
        return this.IsFinish();
    }

    public void ForceFinish(HumanoidMove humanoid)
    {
        // Jumps straight to END, skipping any remaining states.
        this.state = TeleportationSpot.TeleportationState.END;
    }

    public bool IsPlayerOnAction()
    {
        return this.state != TeleportationSpot.TeleportationState.END;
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
        if (this.terminalInteractive != null)
        {
            this.terminalInteractive.OnUnZoomCut(humanoid);
        }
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
        // Built from the loader, the same source used for loading in the constructor.
        return new PlaceId(targetPortalLoader.level, targetPortalLoader.placeId);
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
        // Runs when the cutoff ends and stops whatever action the player humanoid is in.
        GameController.GetInstance().GetPlayerController().GetHumanoid().ForceStopAction();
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

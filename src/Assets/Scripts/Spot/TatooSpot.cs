/*
 * Stops the player humanoid and turns it toward the camera. It then plays the new-tattoo action,
 * animation and sound, and waits for them to finish before reporting SUCCESS. Loop is a two-step
 * machine driven by waitAction. It starts once the humanoid needs no position or rotation update
 * and no cutoff transition is running, then polls for completion. While IN_PROGRESS the spot
 * counts as a TRANSITION, and afterwards as WALK.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class TatooSpot : AbstractSpot
{
    /// <summary>
    /// Set to IN_PROGRESS by Init and to SUCCESS by Loop. IsFinish, GetSpotType and GetSpotState
    /// all read it.
    /// </summary>
    private SpotState spotState;

    /// <summary>
    /// False until the tattoo has been started, then true until the action and the animation have
    /// both ended.
    /// </summary>
    private bool waitAction;

    public InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.MOVE;
    }

    public Vector3 GetTargetPosition()
    {
        // The target is the humanoid's own position, so the spot needs no travel.
        return GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position;
    }

    public void ForceLook(HumanoidMove humanoid)
    {
    }

    public void Init(HumanoidMove humanoid)
    {
        // Init resets both fields, so Loop does nothing useful until Init has run.
        humanoid.Stop(false, false, false,true);
        humanoid.LookAt(GameController.GetInstance().GetCameraController().GetCamera().transform.position);
        this.spotState = SpotState.IN_PROGRESS;
        this.waitAction = false;
    }

    public void Loop(HumanoidMove humanoid, bool onCinematic)
    {
        if (this.spotState == SpotState.IN_PROGRESS)
        {
            GameController gameController = GameController.GetInstance();
            if (this.waitAction)
            {
                // Success needs both the humanoid's action and the tattoo animation to be over.
                if (!humanoid.IsOnAction() && !gameController.GetPlayerController().tatoo.IsOnAnimation())
                {
                    this.waitAction = false;
                    this.spotState = SpotState.SUCCESS;
                }
            }
            else if (!humanoid.NeedUpdatePositionRotation() && !gameController.GetUIController().cutoffUI.IsOnTransition())
            {
                // The humanoid action plays only with the DEFAULT animator, while the tattoo
                // animation and sound play in every case.
                if (humanoid.GetAnimatorType() == HumanoidAnimatorType.DEFAULT)
                {
                    humanoid.StartAction(HumanoidActionType.NEW_TATOO, null, false);
                }
                gameController.GetPlayerController().tatoo.StartTatooAnimation();
                humanoid.GetAnimator().PlaySound("Play_player_language_validated");
                this.waitAction = true;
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
        if (this.spotState == SpotState.IN_PROGRESS)
        {
            return SpotType.TRANSITION;
        }
        return SpotType.WALK;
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
        return false;
    }

    public bool ForceTargetPosition()
    {
        return false;
    }

    public SpotState GetSpotState()
    {
        return this.spotState;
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
        return this.spotState != SpotState.IN_PROGRESS;
    }

    public bool CanSwitchToStickMove(HumanoidMove humanoid)
    {
        return this.IsFinish();
    }

    public void ForceFinish(HumanoidMove humanoid)
    {
    }

    public bool IsPlayerOnAction()
    {
        return false;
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
        return Vector3.zero;
    }

    public bool GoToDown()
    {
        return false;
    }

    public bool IsCover()
    {
        return false;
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
        // Returns an empty radar list, where the other spots return the default interactives.
        return new AbstractPadInteractive[0];
    }

    public bool CanChangeZoneCamera()
    {
        return true;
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

/*
 * Contract for a spot that drives a HumanoidMove. Init starts it, Loop and PhysicLoop run it, and
 * Quit leaves it. It also answers queries on its target position, the humanoid's direction, the
 * animator type, cursors and browsers, plus boolean flags the caller reads.
 */
using UnityEngine;

public interface AbstractSpot
{
    void Init(HumanoidMove humanoid);
    void Loop(HumanoidMove humanoid, bool onCinematic);
    void PhysicLoop(HumanoidMove humanoid);
    void Quit(HumanoidMove humanoid);
    SpotType GetSpotType(HumanoidMove humanoid);
    SpotState GetSpotState();
    Vector3 GetTargetPosition();
    Vector3 GetHumanoidDirection(HumanoidMove humanoid);
    Vector3 GetNormalHide();
    /// <summary>
    /// Receives the caller's default maximum distance and returns the one this spot uses.
    /// </summary>
    float GetDestinationDistanceMax(float defaultDistanceMax);
    HumanoidAnimatorType GetAnimatorType();
    InteractiveCursorType GetAimCursor();
    AbstractPadInteractive GetTargetInteractive();
    AbstractPadInteractive[] GetRadarInteractives();
    AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser);
    AbstractPadUI GetUIBrowser();
    void ForceLook(HumanoidMove humanoid);
    void ForceFinish(HumanoidMove humanoid);
    void ForceFinishMove();
    bool ForceWalk();
    bool ForceRun();
    bool ForceTargetPosition();
    bool AutoRotateHumanoid(HumanoidMove humanoid);
    bool CanSwitchToStickMove(HumanoidMove humanoid);
    bool TryResetSpot(AbstractSpot newSpot);
    bool IsSameSpot(AbstractSpot newSpot);
    bool IsFinish();
    bool IsFinishForTest();
    bool IsPlayerOnAction();
    bool IsCover();
    bool GoToDown();
    bool OpenKeys();
    bool CanBeEscaped();
    bool CanBeEchapOnPC();
    bool CanChangeZoneCamera();
    /// <summary>
    /// Three hooks receive the humanoid at the zoom cut, unzoom cut and unzoom end.
    /// </summary>
    void OnZoomCut(HumanoidMove humanoid);
    void OnUnZoomCut(HumanoidMove humanoid);
    void OnUnZoomEnd(HumanoidMove humanoid);
}

/*
 * Contract for a camera zone: position, rotation as a quaternion and as Euler angles, field of
 * view, shadow distance, owning place and id, zone comparison, and player and effect flags.
 */
using UnityEngine;

public interface AbstractZoneCamera
{
    Vector3 GetCameraPosition();
    Quaternion GetCameraRotation();
    Vector3 GetEulerCameraRotation();
    float GetCameraFov();
    float GetShadowDistance();
    string GetAnimationTrigger();
    Transform GetSpecificSoundPosition();
    Place GetPlace();
    int GetCamZoneId();
    bool IsSameCamZone(AbstractZoneCamera otherCamZone);
    bool IsPlayerCamera();
    bool IsHidePlayer();
    bool IsPausePlayer();
    bool IsDisableCursor();
    bool DisableHatchingEffect();
    bool ForcePlayerWalk();
    bool ForcePlayerRun();
    void AfterCutout();
}

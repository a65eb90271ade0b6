/*
 * Contract exposing an anchor transform, a speed, a Y flag, an action query and a stop call.
 */
using UnityEngine;

public interface HumanoidAnchor
{
    Transform GetAnchorTransform();
    bool ForceY();
    float GetSpeed();
    bool IsOnAction();
    void ForceStop();
}

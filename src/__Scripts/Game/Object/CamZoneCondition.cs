/*
 * Reports 1 while the camera controller's target zone matches any of the listed camera zones, and
 * 0 otherwise, so other objects can react to which camera zone is active.
 */
using UnityEngine;

public class CamZoneCondition : AbstractOperated
{
    ////PUBLIC

    public ZoneCamera[] camZones;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
    }

    override public void Resume()
    {
    }

    override public void Loop()
    {
    }

    override public void LateLoop()
    {
    }

    override public void PhysicLoop()
    {
    }

    override public bool IsOnAction()
    {
        return false;
    }

    override public bool IsCinematic()
    {
        return false;
    }

    public void ForceState(int newState)
    {
    }

    override public int GetState()
    {
        AbstractZoneCamera currentCamZone = GameController.GetInstance().GetCameraController().GetTargetZone();

        // No target zone, or an empty camZones array, gives 0; matching goes through IsSameCamZone
        // rather than reference equality.
        if (currentCamZone != null)
        {
            foreach (ZoneCamera zoneCamera in camZones)
            {
                if (zoneCamera.IsSameCamZone(currentCamZone))
                {
                    return 1;
                }
            }
        }

        return 0;
    }

    override public int GetNbState()
    {
        return 2;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}

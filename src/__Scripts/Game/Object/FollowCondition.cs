/*
 * Reports 1 only while the player's humanoid is in a FollowSpot that reports it is in position,
 * and 0 otherwise.
 */
using UnityEngine;

public class FollowCondition : AbstractOperated
{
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
        AbstractSpot spot = GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot();

        //Doit etres dans "Follow spot"
        if (spot == null)
        {
            return 0;
        }
        // GetType().Equals compares exact types, so a spot whose class derives from FollowSpot
        // gives 0.
        if (spot.GetType().Equals(typeof(FollowSpot)) == false)
        {
            return 0;
        }
        // Being in a FollowSpot is not enough; the spot must also report IsInPosition.
        if (((FollowSpot)spot).IsInPosition() == false)
        {
            return 0;
        }

        return 1;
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

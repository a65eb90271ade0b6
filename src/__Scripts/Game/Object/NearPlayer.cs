/*
 * Reports 1 while the player is within distanceMax of this object, and 0 otherwise or when there
 * is no player controller.
 */
using UnityEngine;

public class NearPlayer : AbstractOperated
{
    ////PUBLIC

    public float distanceMax;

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
        PlayerController player = GameController.GetInstance().GetPlayerController();
        if (player == null)
        {
            return 0;
        }

        // Distance is measured from the PlayerController's transform, not from its humanoid; a
        // distance exactly equal to distanceMax still counts as near.
        if (Vector3.Distance(player.transform.position, transform.position) > distanceMax)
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

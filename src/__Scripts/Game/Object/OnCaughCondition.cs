/*
 * Reports 1 while the player's humanoid is in a CaughtSpot, such as the one DroneOperated assigns
 * when it catches the player.
 */
using UnityEngine;

public class OnCaughCondition : AbstractOperated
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
        PlayerController player = GameController.GetInstance().GetPlayerController();
        // The exact-type test does not match subclasses of CaughtSpot, and a missing player
        // controller gives 0.
        if (player != null && player.GetHumanoid().GetCurrentSpot().GetType().Equals(typeof(CaughtSpot)))
        {
            return 1;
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

/*
 * Reports a three-way movement state for the player and chosen PNJs: 2 when a checked humanoid's
 * animator is on an action, 1 when it is moving and 0 when it is still. For each humanoid, the
 * action test comes before the moving test.
 */
using UnityEngine;

public class OnMoveCondition : AbstractOperated
{
    ////PUBLIC

    public PNJ[] onMovePnjs;
    public bool playerOnMove;
    public bool orCondition;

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
        if (orCondition)
        {
            // In OR mode the first humanoid that is acting or moving decides, starting with the
            // player, so a moving player gives 1 even if a later PNJ is on an action.
            if (playerOnMove)
            {
                HumanoidMove playerMoving = GameController.GetInstance().GetPlayerController().GetHumanoid();
                if (playerMoving.GetAnimator().IsOnAction() == true)
                {
                    return 2;
                }
                if (playerMoving.IsMoving() == true)
                {
                    return 1;
                }
            }

            if (onMovePnjs != null)
            {
                foreach (PNJ pnj in onMovePnjs)
                {
                    if (pnj.GetHumanoid().GetAnimator().IsOnAction() == true)
                    {
                        return 2;
                    }
                    if (pnj.GetHumanoid().IsMoving() == true)
                    {
                        return 1;
                    }
                }
            }
            return 0;
        }


        // In AND mode a still humanoid gives 0, but an acting one reached first gives 2: PNJs
        // [acting, still] give 2, while [still, acting] give 0.
        if (playerOnMove)
        {
            HumanoidMove playerMoving = GameController.GetInstance().GetPlayerController().GetHumanoid();
            if (playerMoving.GetAnimator().IsOnAction() == true)
            {
                return 2;
            }
            if (playerMoving.IsMoving() == false)
            {
                return 0;
            }

        }

        if (onMovePnjs != null)
        {
            foreach (PNJ pnj in onMovePnjs)
            {
                if (pnj.GetHumanoid().GetAnimator().IsOnAction() == true)
                {
                    return 2;
                }
                if (pnj.GetHumanoid().IsMoving() == false)
                {
                    return 0;
                }
            }
        }

        // Reached only when every checked humanoid is moving; with nothing to check, AND mode
        // reports 1 while OR mode reports 0.
        return 1;
    }

    override public int GetNbState()
    {
        return 3;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}

/*
 * Tests whether the player and a set of objects are busy. With orCondition it reports 1 when any
 * enabled check is busy; otherwise it reports 1 only when all of them are. The player is checked
 * with the humanoid's IsOnAction and listed objects with IsOnAnimation, which for Operated also
 * counts background actions.
 */
using UnityEngine;

public class OnActionCondition : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState[] onActionObjs;
    public bool playerOnAction;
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
        // In OR mode, an unset playerOnAction together with an empty or null list gives 0.
        if (orCondition)
        {
            if (playerOnAction && GameController.GetInstance().GetPlayerController().GetHumanoid().IsOnAction())
            {
                return 1;
            }

            if (onActionObjs != null)
            {
                foreach (AbstractInteractiveState obj in onActionObjs)
                {
                    if (obj.IsOnAnimation() == true)
                    {
                        return 1;
                    }
                }
            }

            return 0;
        }

        // In AND mode, an unset playerOnAction together with an empty or null list gives 1, since
        // nothing fails.
        if (playerOnAction && !GameController.GetInstance().GetPlayerController().GetHumanoid().IsOnAction())
        {
            return 0;
        }

        if (onActionObjs != null)
        {
            foreach (AbstractInteractiveState obj in onActionObjs)
            {
                if (obj.IsOnAnimation() == false)
                {
                    return 0;
                }
            }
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

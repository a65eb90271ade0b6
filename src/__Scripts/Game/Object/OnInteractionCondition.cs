/*
 * Reports whether the player is interacting with chosen objects. It needs a player whose current
 * spot is an unfinished InteractionSpot holding an interactive. With orCondition, any listed
 * object must be that interactive; otherwise every listed object must be.
 */
using UnityEngine;

public class OnInteractionCondition : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState[] onInteractionObjs;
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
        PlayerController player = GameController.GetInstance().GetPlayerController();
        if (player != null)
        {
            AbstractSpot spot = player.GetHumanoid().GetCurrentSpot();

            // The spot must be exactly an InteractionSpot, and a finished spot counts as no
            // interaction.
            if (spot != null && !spot.IsFinish() && spot.GetType().Equals(typeof(InteractionSpot)))
            {
                AbstractInteractive interactive = ((InteractionSpot)spot).GetInteractive();
                if (interactive != null)
                {
                    if (orCondition)
                    {
                        if (onInteractionObjs != null)
                        {
                            foreach (AbstractInteractiveState onInteractionObj in onInteractionObjs)
                            {
                                // Objects are compared by GetInstanceID, so only the very same
                                // Unity object matches.
                                if (onInteractionObj.GetInstanceID() == interactive.GetInstanceID())
                                {
                                    return 1;
                                }
                            }
                        }

                        return 0;
                    }

                    // In AND mode a null or empty list passes, so any ongoing interaction gives 1.
                    // A list naming two different objects never passes, since one of them always
                    // differs.
                    if (onInteractionObjs != null)
                    {
                        foreach (AbstractInteractiveState onInteractionObj in onInteractionObjs)
                        {
                            if (onInteractionObj.GetInstanceID() != interactive.GetInstanceID())
                            {
                                return 0;
                            }
                        }
                    }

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

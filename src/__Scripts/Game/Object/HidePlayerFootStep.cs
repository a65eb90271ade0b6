/*
 * Hides the player's footsteps while all configured conditions are valid and shows them otherwise.
 * Loop recomputes the two-value state on each call and sets the player's animator footstep id only
 * when that state changes: -1 to hide, 0 to show.
 */
using UnityEngine;

public class HidePlayerFootStep : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState.OperatedOperation[] hideFootStepConditions;

    ////PRIVATE

    private int previousState;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
    }

    override public void Resume()
    {
        // With 0 remembered, a Loop whose conditions fail makes no animator call; only state 1
        // triggers one.
        previousState = 0;
    }

    override public void Loop()
    {
        int newState = GetState();

        if (previousState != newState)
        {
            if (newState == 1)
            {
                //HIDE
                GameController.GetInstance().GetPlayerController().GetHumanoid().GetAnimator().SetFootStepId(-1);
            }
            else
            {
                //SHOW
                GameController.GetInstance().GetPlayerController().GetHumanoid().GetAnimator().SetFootStepId(0);
            }

            previousState = newState;
        }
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
        // An empty array yields 1, and the first invalid condition returns 0 without checking the
        // rest.
        foreach (AbstractInteractiveState.OperatedOperation operation in hideFootStepConditions)
        {
            if (operation.IsValid() == false)
            {
                return 0;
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

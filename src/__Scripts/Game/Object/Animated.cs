/*
 * Enables its Animator only while every one of its conditions holds, so the animation runs or
 * pauses as those conditions change; GetState exposes the same test as 0 or 1 for other objects to
 * read.
 */
using UnityEngine;

#pragma warning disable 0108

public class Animated : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState.OperatedOperation[] animatedConditions;

    public Animator animator;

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
        // This runs every late frame, so a condition turning false stops the Animator updating
        // until all conditions hold again.
        animator.enabled = GetState() > 0;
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
        // An empty array passes, which gives state 1 and an Animator that is always enabled.
        foreach (AbstractInteractiveState.OperatedOperation operation in animatedConditions)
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

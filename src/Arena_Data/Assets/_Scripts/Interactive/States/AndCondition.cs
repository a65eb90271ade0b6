/*
 * Exposes the conjunction of its conditions as a two-state value: 1 when every condition holds and
 * 0 as soon as one fails, so an empty list gives 1. The lifecycle hooks and ForceState do nothing,
 * and the state is recomputed on every GetState call.
 */
using UnityEngine;

public class AndCondition : AbstractOperated
{
	public	AbstractInteractiveState.OperatedOperation[]	andConditions;

    public override void Init()
    {
    }

    public override void Resume()
    {
    }

    public override void Loop()
    {
        
    }

    public override void LateLoop()
    {
    }

    public override void PhysicLoop()
    {
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override bool IsCinematic()
    {
        return false;
    }

    public void ForceState(int newState)
    {
    }

    public override int GetState()
    {
        foreach (AbstractInteractiveState.OperatedOperation andCondition in this.andConditions)
        {
            if (andCondition.IsValid() == false)
                return 0;
        }

        return 1;
    }
    
    public override int GetNbState()
    {
        return 2;
    }

    public override bool IsOnAnimation()
    {
        return this.IsOnAction();
    }
}

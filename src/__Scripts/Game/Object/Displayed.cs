/*
 * Shows or hides its own GameObject each late frame from displayConditions, keeping it active only
 * while all of them hold.
 */
using UnityEngine;

public class Displayed : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState.OperatedOperation[] displayConditions;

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
        // Deactivating this object also hides every child below it in the hierarchy.
        gameObject.SetActive(GetState() > 0);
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
        // An empty array counts as all conditions holding, so the object stays shown.
        foreach (AbstractInteractiveState.OperatedOperation operation in displayConditions)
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

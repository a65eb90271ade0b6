/*
 * Reads one bit of another object's state: GetState is 1 when bit byteToTest of
 * operated.GetState() is set, and 0 otherwise.
 */
using UnityEngine;

public class BinaryCondition : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState operated;
    public int byteToTest;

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
        // Example: an operated state of 5 (binary 101) gives 1 for byteToTest 0 or 2, and 0 for
        // byteToTest 1.
        if ((operated.GetState() & (1 << byteToTest)) == 0)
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

/*
 * Passes state through to an AbstractInteractiveLoader: GetState and ForceState are forwarded to
 * interactiveLoader, which has to be assigned.
 */
using UnityEngine;

public class ExternalState : AbstractOperated
{
    public AbstractInteractiveLoader interactiveLoader;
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
        // Unlike most of the conditions here, this ForceState does something: it hands the value
        // on to the loader.
        interactiveLoader.ForceState(newState);
    }

    override public int GetState()
    {
        return interactiveLoader.GetState();
    }

    override public int GetNbState()
    {
        // A fixed 99 is reported rather than a count taken from the loader.
        return 99;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}

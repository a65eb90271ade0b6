/*
 * Reports state 1 when every child PNJSynchronizerTrigger reported triggered during the last
 * physics step. Each PhysicLoop tests and resets all triggers, so they must all fire within the
 * same interval. Init and Resume clear both the triggers and the result.
 */
using UnityEngine;

public class PNJSynchronizer : AbstractOperated
{
    private PNJSynchronizerTrigger[] triggers;
    private bool triggered;

    public override int GetNbState()
    {
        return 2;
    }

    public override int GetState()
    {
        if(triggered)
        {
            return 1;
        }
        return 0;
    }

    public override void Init()
    {
        triggers = GetComponentsInChildren<PNJSynchronizerTrigger>();
        foreach(PNJSynchronizerTrigger trigger in triggers)
        {
            trigger.Reset();
        }
        triggered = false;
    }

    public override bool IsCinematic()
    {
        return false;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override void Loop()
    {
    }

    public override void LateLoop()
    {
    }

    /// <summary>
    /// Recomputed every physics step from the triggers, then each trigger is reset. With no
    /// triggers the result stays true.
    /// </summary>
    public override void PhysicLoop()
    {
        triggered = true;
        foreach(PNJSynchronizerTrigger trigger in triggers)
        {
            if(!trigger.IsTriggered())
            {
                triggered = false;
            }
            trigger.Reset();
        }
    }

    public override void Resume()
    {
        foreach (PNJSynchronizerTrigger trigger in triggers)
        {
            trigger.Reset();
        }
        triggered = false;
    }

    public override bool IsOnAnimation()
    {
        return IsOnAction();
    }
}

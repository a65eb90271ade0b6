/*
 * Alternates two actions on a timer while a switch is on. Loop acts only when both launchers read
 * OFF. A switch state of 0 holds the countdown at waitTime, and any other state counts it down by
 * frame time. When the countdown runs out, one action is forced on, the other is forced off, and
 * the switch is forced back to 0.
 */
using UnityEngine;

public class WagonAutoLaunchPuzzle : AbstractOperated
{
    public float waitTime;

    public ActionInteractive switchAction;

    public ActionInteractive action1;

    public ActionInteractive action2;

    public InvisibleSwitch actionLauncher1;

    public InvisibleSwitch actionLauncher2;

    float waitTimeLeft;

    public override void Init() { }

    public override void Resume()
    {
        this.waitTimeLeft = this.waitTime;
    }

    public override void Loop()
    {
        if ((this.actionLauncher1.GetState() == (int)SwitchStateBase.OFF) && (this.actionLauncher2.GetState() == (int)SwitchStateBase.OFF))
        {
            if (this.switchAction.GetState() == 0)
            {
                this.waitTimeLeft = this.waitTime;
                return;
            }
            // Example: with waitTime 1.5 at 60 frames per second, the swap fires after about 90
            // frames with the switch on.
            this.waitTimeLeft -= Time.deltaTime;
            if (this.waitTimeLeft <= 0f)
            {
                // Whichever action is at 0 becomes 1, so repeated firings swap the pair back and
                // forth.
                if (this.action1.GetState() == 0)
                {
                    this.action1.ForceState(1, false);
                    this.action2.ForceState(0, false);
                }
                else
                {
                    this.action1.ForceState(0, false);
                    this.action2.ForceState(1, false);
                }
                this.switchAction.ForceState(0, false);
            }
        }
    }

    public override void PhysicLoop() { }

    public override void LateLoop() { }

    public override int GetNbState()
    {
        return 1;
    }

    public override int GetState()
    {
        return 0;
    }

    public override bool IsCinematic()
    {
        return false;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override bool IsOnAnimation()
    {
        return false;
    }
}

/*
 * Shows a specialist screen once every display condition holds, running a timed sequence. The
 * screen activates with the prism status, then after linkAnimationWaitTime the terminal link
 * appears and animates. Once that animation ends and displayPNJWaitTime passes, a transition swaps
 * the prism for the PNJ. Init spawns the status and screen UIs; Resume jumps straight to the shown
 * or hidden end pose. Loop advances the sequence using two flags and the shared timeLeft timer,
 * and GetState reports 1 once displayed.
 */
using UnityEngine;
using static AbstractInteractiveState;

public class SpecialistScreen : AbstractOperated
{
    public OperatedOperation[] displayConditions;
    public InvisibleSwitch freeSpecialist;
    public Transform prismeRoot;
    public Transform prismePivot;
    public Transform pnjRoot;
    public PNJ pnj;
    public float linkAnimationWaitTime;
    public float displayPNJWaitTime;

    public int terminalLinkId;

    private SpecialistScreenUI screenUI;

    private bool displayed;

    private TerminalStatusUI status;
    private bool needLaunchPrismeAnimation;
    private bool waitEndPrismeAnimation;
    private float timeLeft;

    public override void Init()
    {
        UIController uiController = GameController.GetInstance().GetUIController();
        // The status UI is parented to the prism pivot and reset to identity so it sits exactly on
        // the pivot.
        status = Instantiate(uiController.GetTerminalUI().terminalStatusUI, prismePivot);
        status.transform.localPosition = Vector3.zero;
        status.transform.localRotation = Quaternion.identity;
        status.transform.localScale = Vector3.one;
        status.gameObject.SetActive(true);
        displayed = false;


        screenUI = Instantiate(uiController.specialistScreen, transform);
        screenUI.Init();
    }

    public override void Resume()
    {
        displayed = IsDisplayed();

        // The screen is drawn when displayed or when freeSpecialist's state is above zero, but
        // counts as launched only when displayed.
        screenUI.Resume(displayed || freeSpecialist.GetState() > 0, displayed);

        prismeRoot.gameObject.SetActive(false);
        status.Display(false);

        pnjRoot.gameObject.SetActive(displayed);

        // Clearing the flags means a sequence cut off by Resume does not continue; Resume shows
        // the final pose directly.
        waitEndPrismeAnimation = false;
        needLaunchPrismeAnimation = false;
        timeLeft = 0.0f;
    }

    public override void Loop()
    {
        // Fires only on the first frame the conditions hold; Loop never sets displayed back to
        // false.
        if (!displayed && IsDisplayed())
        {
            displayed = true;
            screenUI.Launch();

            prismeRoot.gameObject.SetActive(true);
            pnjRoot.gameObject.SetActive(false);
            status.Display(true);

            // terminalLinkId must index status.links; the link stays hidden until the first wait
            // ends.
            status.links[terminalLinkId].Hide();
            needLaunchPrismeAnimation = true;
            waitEndPrismeAnimation = false;
            timeLeft = linkAnimationWaitTime;
        }
        else if (needLaunchPrismeAnimation)
        {
            // First phase: with linkAnimationWaitTime 1.5 the link appears and animates about 1.5
            // seconds after activation.
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0.0f)
            {
                status.links[terminalLinkId].Display();
                status.prisme.LaunchLinkAnimation(status.links[terminalLinkId].terminalDef.linkTriggerName, false);
                needLaunchPrismeAnimation = false;
                waitEndPrismeAnimation = true;
                timeLeft = displayPNJWaitTime;
            }
        }
        else if (waitEndPrismeAnimation && !status.IsOnAnimation())
        {
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0.0f)
            {
                screenUI.LaunchTransition();

                prismeRoot.gameObject.SetActive(false);
                pnjRoot.gameObject.SetActive(true);
                pnj.Resume();

                needLaunchPrismeAnimation = false;
                waitEndPrismeAnimation = false;
                timeLeft = 0.0f;
            }
        }
    }

    private bool IsDisplayed()
    {
        // Every condition must be valid; an empty array counts as displayed.
        foreach (OperatedOperation condition in displayConditions)
        {
            if (!condition.IsValid())
            {
                return false;
            }
        }
        return true;
    }

    public override void LateLoop()
    {
        
    }

    public override void PhysicLoop()
    {

    }

    public override bool IsCinematic()
    {
        return false;
    }

    public override int GetState()
    {
        return (displayed ? 1 : 0);
    }

    public override bool IsOnAction()
    {
        return IsOnAnimation();
    }

    public override bool IsOnAnimation()
    {
        return false;
    }

    public override int GetNbState()
    {
        return 2;
    }
}

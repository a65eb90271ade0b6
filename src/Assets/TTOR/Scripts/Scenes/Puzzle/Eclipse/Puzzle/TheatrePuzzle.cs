/*
 * Owns the theatre close-up: it initializes the monkey, drives the theatre animator and tracks in
 * onAction whether the show is running. The puzzle has two states. SolvePuzzle moves it from 0 to
 * 1 once, and OnGiveFruit both solves it and starts the Play animation. The zoom callbacks reset
 * the animator and the monkey on entry and send Stop on exit, and IsPlaying lets the monkey ignore
 * input while the show runs.
 */
using UnityEngine;

public class TheatrePuzzle : AbstractPuzzle
{
    public LookRune[] lookRunes;
    public TheatreMonkeyPuzzle monkey;
    public LookInteractive look;

    private Animator animator;
    /// <summary>
    /// Set only by OnGiveFruit; cleared by Init, Resume, StopAction and both zoom cuts.
    /// </summary>
    bool onAction;
    public override void Init(AbstractInteractive result)
    {
        monkey.Init();
        animator = GetComponent<Animator>();
        // The animator stays disabled until the first OnGiveFruit, so the theatre does not animate
        // before a fruit is given.
        animator.enabled = false;
        onAction = false;
    }

    public override void Resume()
    {
        animator.enabled = false;
        onAction = false;
        monkey.Hide();
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
    }

    protected override void ResumePuzzleElementRunes()
    {
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
        monkey.EnableCollider(false);
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
    }

    public override void PhysicLoop()
    {
    }

    /// <summary>
    /// Reports the monkey's Eat or Attack wait, not the show itself; IsPlaying reports the show.
    /// </summary>
    public override bool OnAction()
    {
        return monkey.IsOnAction();
    }

    public bool IsPlaying()
    {
        return onAction;
    }
    public override void OnZoomCut(HumanoidMove humanoid)
    {
        monkey.EnableCollider(true);
        monkey.Resume();
        // Triggers are reset after disabling, so a Play or Stop left from an earlier visit cannot
        // fire once the animator is enabled again.
        animator.enabled = false;
        animator.ResetTrigger("Play");
        animator.ResetTrigger("Stop");
        onAction = false;
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        // onAction is cleared right away, without waiting for the Stop animation.
        animator.SetTrigger("Stop");
        monkey.Hide();
        onAction = false;
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    public void SolvePuzzle()
    {
        // The guard forces the look interactive to state 1 only on the first transition.
        if (GetState() == 0)
        {
            SetState(1);
            look.ForceState(1,false);
        }
    }

    public void OnGiveFruit()
    {
        SolvePuzzle();
        if (!onAction)
        {
            if (!animator.enabled)
            {
                animator.enabled = true;
            }
            animator.SetTrigger("Play");
            onAction = true;
        }
    }

    public override bool IsEnd()
    {
        return false;
    }

    public override void ClicOnElement(int elementId)
    {
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // Ignores both arguments. When the show is idle it hands the monkey one owned fruit,
        // preferring FRUITS_3, then FRUITS_2, then FRUITS_1, and does nothing when none is owned.
        // monkey.OnItem still requires the monkey to be displayed and in state 0.
        if (!onAction)
        {
            InventoryUI inv = GameController.GetInstance().GetUIController().inventoryUI;
            if (inv.GetItem(ItemType.FRUITS_3).IsOwned())
            {
                monkey.OnItem(inv.GetItem(ItemType.FRUITS_3));
            }
            else if (inv.GetItem(ItemType.FRUITS_2).IsOwned())
            {
                monkey.OnItem(inv.GetItem(ItemType.FRUITS_2));
            }
            else if (inv.GetItem(ItemType.FRUITS_1).IsOwned())
            {
                monkey.OnItem(inv.GetItem(ItemType.FRUITS_1));
            }
        }
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if(previousBrowser != null)
        {
            // The previous browser is returned when its id equals this instance id as text.
            // Otherwise a one-row browser over the monkey and the first three look runes is built,
            // so lookRunes needs at least three entries, as it does in GetRadarInteractives.
            if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
            {
                return previousBrowser;
            }
        }
        return new ZoomInteractiveBrowser(monkey, new AbstractPadInteractive[][] { new AbstractPadInteractive[] { monkey, lookRunes[0], lookRunes[1], lookRunes[2] } }, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    public void StopAction()
    {
        onAction = false;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { monkey, lookRunes[0], lookRunes[1], lookRunes[2] });
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return lookRunes;
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

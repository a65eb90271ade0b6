/*
 * Hosts the torch drop spot as a two-state puzzle. Init resets it to state 0 and hands it to the
 * TorchDropPuzzle, whose accepted torch sets state 1. IsEnd reports completion once the state is
 * above 0 and no cinematic is playing, so the end waits for any running cinematic. Most other
 * callbacks are empty, and the pad browser and the radar list contain only the torch spot.
 */
using UnityEngine;

public class TorchPuzzle : AbstractPuzzle
{
    public TorchDropPuzzle torch;

    public override void Init(AbstractInteractive result)
    {
        // State is forced to 0 on every Init, overwriting any state set before.
        SetState(0);
        torch.Init(this);

    }

    public override void Resume()
    {
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
    }

    protected override void ResumePuzzleElementRunes()
    {
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
    }

    public override void PhysicLoop()
    {
    }

    public override bool OnAction()
    {
        return false;
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    public override bool IsEnd()
    {
        return GetState() > 0 && !GameController.GetInstance().GetUIController().cinematicUI.IsCinematic();
    }

    public override void ClicOnElement(int elementId)
    {
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // Both arguments are ignored; any forced element marks the puzzle done.
        SetState(1);
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public bool IsDisplayed()
    {
        GameController controller = GameController.GetInstance();
        // True while the journal is closed and no item is being dragged.
        return controller.GetJournal().IsClosed() && !controller.GetInputsController().IsDragging();
    }

    public bool ForceCusorOn()
    {
        return false;
    }

    public LookInteractive GetLookInteractive()
    {
        return null;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // The previous browser is returned when its id equals this instance id as text; otherwise
        // a new single-cell browser over the torch is built.
        if (previousBrowser != null)
        {
            if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
            {
                return previousBrowser;
            }
        }
        return new ZoomInteractiveBrowser(torch, new AbstractPadInteractive[][] { new AbstractPadInteractive[] { torch } }, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    public void OnOver()
    {
        GameController.GetInstance().PlayGlobalSound("Play_world_rune_hover", true);
    }

    public AbstractSpot GetNewSpot(HumanoidMove humanoid)
    {
        return null;
    }

    public bool CanBeUsedByPlayer()
    {
        // Usable only after the torch is placed and while the close-up zoom is active, the reverse
        // of TorchDropPuzzle, which is usable only before placement.
        return GetState() > 0 && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public bool IsActivate()
    {
        return gameObject.activeSelf;
    }

    public Transform GetLookTransform()
    {
        return transform;
    }

    public bool DisplayCursor()
    {
        return false;
    }

    public ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public bool InRadar()
    {
        return false;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return new AbstractPadInteractive[] { torch };
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        // No rune tips: an empty array rather than null.
        return new AbstractRuneTip[] { };
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

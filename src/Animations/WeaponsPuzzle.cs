/*
 * Runs a weapon-selection puzzle whose state is a bit mask, with one bit per weapon element. Each
 * WeaponPuzzle element reports clicks to its WeaponsPuzzle owner through ClicOnElement, which
 * toggles that element's bit and clears the bit of a paired element. Element colliders are
 * disabled by Init, enabled when the zoom cut happens and disabled again when interaction stops,
 * so clicks land only while zoomed. An entered element registers as the active UI and joins the
 * bloom mask, and DrawOnFX outlines its highlight meshes.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class WeaponPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
    public MeshRenderer[] hilights;

    Collider[] colliders;

    public void Init(AbstractPuzzle newPuzzle)
    {
        base.InitPuzzleElement(newPuzzle);
        // Colliders are collected here and re-collected on each Init, including the one
        // WeaponsPuzzle.Resume makes; EnableColliders only iterates this cached array.
        this.colliders = GetComponentsInChildren<Collider>();
        EnableColliders(false);
    }

    public void EnableColliders(bool enableCollider)
    {
        foreach (Collider c in this.colliders)
        {
            c.enabled = enableCollider;
        }
    }

    public override void OnEnter()
    {
        // OnEnter and AutoExit pair up: entering registers this element with the inputs controller
        // and the bloom mask, and exiting removes both and reports success.
        if (IsDisplayed())
        {
            GameController.GetInstance().GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController.GetInstance().GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController controller = GameController.GetInstance();
        UIController u = controller.GetUIController();
        // Highlights draw only in game, with a non-null hilights array, and while the close zoom
        // view is active.
        if (controller.IsInGame() && this.hilights != null && u.closeZoomUI.IsOnZoom())
        {
            foreach (MeshRenderer mesh in hilights)
            {
                commandBuffer.DrawRenderer(mesh, u.outlineBloomMat);
            }
        }
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic())
        {
            // The owner updates the bit mask first, then the click sound plays.
            this.puzzle.ClicOnElement(this.puzzleElementId);
            PlaySound(0);
        }
    }

    public override bool IsDisplayed()
    {
        if (this.puzzle == null)
            return false;
        return this.puzzle.ElementIsDisplayed(this.puzzleElementId);
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public override int GetState()
    {
        return 0;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override int GetNbState()
    {
        return 1;
    }

    public override bool TryOpenJournal()
    {
        return false;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return this.transform.position;
    }
}

public class WeaponsPuzzle : AbstractPuzzle
{
    [Header("Weapons")]
    public WeaponPuzzle[] weapons;

    public override void Init(AbstractInteractive result)
    {
        // Starts with no weapon selected (mask 0) before the elements bind to this puzzle.
        this.SetState(0);
        foreach (WeaponPuzzle weapon in this.weapons)
        {
            weapon.Init(this);
        }
    }

    public override void Resume()
    {
        foreach (WeaponPuzzle weapon in this.weapons)
        {
            weapon.Init(this);
        }
    }

    public override void StartInteraction(HumanoidMove humanoid) { }

    protected override void ResumePuzzleElementRunes() { }

    public override void StopInteraction(HumanoidMove humanoid)
    {
        foreach (WeaponPuzzle weapon in this.weapons)
        {
            weapon.EnableColliders(false);
        }
    }

    public override void LoopInteraction(HumanoidMove humanoid) { }

    public override void PhysicLoop() { }

    public override void ClicOnElement(int elementId)
    {
        // A negative id resets the whole mask to 0.
        if (elementId < 0)
        {
            this.SetState(0);
            return;
        }

        int oldState = this.GetState();
        int setValue = 1 << elementId;
        int clearId;
        // Bits pair up as 0 with 1, 2 with 3 and 4 with 5; any other id, including 0, clears bit
        // 1. Example: from mask 1 (element 0 on), clicking 1 clears bit 0, sets bit 1 and gives 2;
        // clicking 1 again clears it back to 0.
        switch (elementId)
        { //this piece of switch is useful for not having to change buttons order in the editor for each puzzle
            case 1:
                clearId = 0;
                break;
            case 2:
                clearId = 3;
                break;
            case 3:
                clearId = 2;
                break;
            case 4:
                clearId = elementId + 1;
                break;
            case 5:
                clearId = elementId - 1;
                break;
            default:
                clearId = 1;
                break;
        }
        int clearValue = 1 << clearId;
        oldState = oldState & ~clearValue;
        // The clicked bit is toggled after its partner is cleared, so at most one of each pair
        // 0/1, 2/3 and 4/5 is on.
        if ((oldState & setValue) == 0)
        {
            oldState = oldState | setValue;
        }
        else
        {
            oldState = oldState & ~setValue;
        }
        this.SetState(oldState);
    }

    public override void ForceElementState(int elementId, int newState)
    {
        // newState is ignored; forcing an element replays a click, so it toggles the bit rather
        // than setting it.
        this.ClicOnElement(elementId);
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        UIController u = GameController.GetInstance().GetUIController();
        // The id is not consulted: every element counts as displayed while the close zoom view is
        // on and no cut transition runs.
        return !u.cutoffUI.IsOnTransition() && u.closeZoomUI.IsOnZoom();
    }

    public override bool OnAction()
    {
        return false;
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
        foreach (WeaponPuzzle weapon in this.weapons)
        {
            weapon.EnableColliders(true);
        }
    }

    public override void OnUnZoomCut(HumanoidMove humanoid) { }

    public override void OnUnZoomEnd(HumanoidMove humanoid) { }

    public override bool IsEnd()
    {
        return false;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if (previousBrowser != null)
        {
            // Reuses the previous browser when its id string matches this puzzle's instance id,
            // instead of building a new one.
            if (previousBrowser.GetBrowserId().Equals(base.GetInstanceID().ToString()))
            {
                return previousBrowser;
            }
        }
        // Builds a pad browser that starts on weapon 0 with two fixed rows of neighbours; the
        // indices here and in GetRadarInteractives need at least nine weapons.
        return new ZoomInteractiveBrowser(this.weapons[0], new AbstractPadInteractive[][]
        {
            new AbstractPadInteractive[] {this.weapons[6], this.weapons[1], this.weapons[4], this.weapons[8] },
            new AbstractPadInteractive[] {this.weapons[5], this.weapons[1], this.weapons[0], this.weapons[7] },
        }, base.GetInstanceID());
    }

    public override int GetNbState()
    {
        return 99;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { this.weapons[0], this.weapons[1], this.weapons[2], this.weapons[3], this.weapons[4], this.weapons[5], this.weapons[6], this.weapons[7], this.weapons[8] });
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return new AbstractRuneTip[0];
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

/*
 * One locker door in LockersPuzzle, with two kinds chosen by stateSave. Without stateSave the
 * locker never opens: a click plays sound 0 and the Locked animation, and onAction stays true
 * until an animation event calls StopLockAction. With stateSave, a click plays sound 1, forces the
 * switch ON and disables the collider, which also makes IsDisplayed false from then on. Both paths
 * set waitFrame to 2, and Loop counts it down, so IsOnAction reports busy for at least two loop
 * calls.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LockerPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
    public Animator         animator;
    public MeshRenderer     overMesh;
    public InvisibleSwitch  stateSave;
    public BoxCollider      boxCollider;

    private bool onAction;
    private int waitFrame;


    // ---------------------------------
    // AbstractPuzzleElement
    // ---------------------------------
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
        // onAction is cleared only here and in StopLockAction; Resume leaves it alone.
        onAction = false;
    }

    public void Resume()
    {
        // A saved ON switch keeps the collider off after Resume, matching the state a click
        // leaves. Only OFF counts as closed; any other value also disables the collider.
        boxCollider.enabled = stateSave == null || stateSave.GetState() == (int)SwitchStateBase.OFF;
        waitFrame           = 0;
    }


    public void Loop()
    {
        if (waitFrame > 0)
        {
            waitFrame--;
        }
    }


    public override void OnEnter()
    {
        if (IsDisplayed())
        {
            GameController.GetInstance().GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }


    public override bool AutoExit(bool forceExit)
    {
        GameController.GetInstance().GetInputsController().ExitUI(this);
        return true;
    }


    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gameController = GameController.GetInstance();

        if (gameController.IsInGame())
            commandBuffer.DrawRenderer(overMesh, gameController.GetUIController().outlineBloomMat, 0);
    }


    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }


    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            if (stateSave == null)
            {
                // Lock Action
                PlaySound(0);
                animator.SetTrigger("Locked");
                onAction = true;
            }
            else
            {
                // Open Action
                PlaySound(1);
                stateSave.ForceState((int)SwitchStateBase.ON, false);
                boxCollider.enabled = false;
            }

            waitFrame = 2;      // Hack to prevent player jump
        }
    }


    public override bool IsDisplayed()
    {
        GameController gameController = GameController.GetInstance();

        // Unlike LockerCardPuzzle, this does not check the puzzle state, so lockers stay usable
        // after LockersPuzzle is completed.
        return
            // The locker is unlock
            (stateSave == null || stateSave.GetState() == (int)SwitchStateBase.OFF) &&

            // Cursor is active
            !gameController.GetInputsController().IsCursorOff() &&

            // Not transition
            gameController.GetUIController().closeZoomUI.IsOnZoom();

    }


    public bool OnlyOneFrame()
    {
        return true;
    }


    public override int GetState()
    {
        return (int)AbstractPuzzleElement.PuzzleElementState.BASE;
    }


    public override bool IsOnAction()
    {
        // Busy while the Locked animation runs or during the two-frame wait, whichever ends later.
        return onAction || waitFrame > 0;
    }


    public override int GetNbState()
    {
        return 1;       // Only state ZOOM
    }


    protected override bool IsActiveRune()
    {
        return false;
    }


    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }


    public override bool DisplayCursor()
    {
        return false;
    }


    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }


    public override bool TryOpenJournal()
    {
        return false;
    }


    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }


    /* -------------
     * Animation event.
     * -------------
     */
    public void StopLockAction()
    {
        // Clears the flag set by a locked click; until it runs, IsOnAction, and through it
        // LockersPuzzle.OnAction, stay true.
        onAction = false;
    }
}

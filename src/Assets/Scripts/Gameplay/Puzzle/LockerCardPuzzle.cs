/*
 * Clickable card in LockersPuzzle. It shows only when lockerOpenState is positive, the puzzle is
 * FREE, the cursor is on and the close zoom is shown. A click hides both card meshes and reports
 * element 0 to the puzzle, which completes it. waitFrame then keeps IsOnAction true for two Loop
 * calls, which the puzzle runs from LoopInteraction. Resume shows the meshes again only if the
 * puzzle is still FREE, so a completed puzzle keeps the card hidden after Resume.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class LockerCardPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh
{
    public MeshRenderer     meshRenderer;
    public MeshRenderer     meshRenderer2;
    public InvisibleSwitch  lockerOpenState;

    private int waitFrame;


    // ---------------------------------
    // AbstractPuzzleElement
    // ---------------------------------
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
    }

    public void Resume()
    {
        meshRenderer.enabled  = puzzle.GetState() == (int)AbstractPuzzle.PuzzleState.FREE;
        meshRenderer2.enabled = meshRenderer.enabled;
        waitFrame             = 0;
    }


    public void Loop()
    {
        if (waitFrame > 0)
        {
            // Counts down once per Loop call and stops at zero. With waitFrame 2, IsOnAction is
            // true right after the click; it is still true at 1 after the first call and false at
            // 0 after the second.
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

        // Unlike the item slots, this outline does not depend on the controller type. It draws
        // both meshes with material passes 0, 1 and 2.
        if (gameController.IsInGame())
        {
            commandBuffer.DrawRenderer(meshRenderer, gameController.GetUIController().outlineBloomMat, 0);
            commandBuffer.DrawRenderer(meshRenderer, gameController.GetUIController().outlineBloomMat, 1);
            commandBuffer.DrawRenderer(meshRenderer, gameController.GetUIController().outlineBloomMat, 2);

            commandBuffer.DrawRenderer(meshRenderer2, gameController.GetUIController().outlineBloomMat, 0);
            commandBuffer.DrawRenderer(meshRenderer2, gameController.GetUIController().outlineBloomMat, 1);
            commandBuffer.DrawRenderer(meshRenderer2, gameController.GetUIController().outlineBloomMat, 2);
        }
    }


    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }


    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            // The meshes are hidden before ClicOnElement, so the card vanishes in the same call
            // that completes the puzzle.
            meshRenderer.enabled  = false;
            meshRenderer2.enabled = false;
            puzzle.ClicOnElement(0);
            waitFrame             = 2;      // Hack to prevent player jump
        }
    }


    public override bool IsDisplayed()
    {
        GameController gameController = GameController.GetInstance();

        // Any positive lockerOpenState counts as open. The puzzle-state check also hides the card
        // once it has been taken.
        return
            // Locker is open
            lockerOpenState.GetState() > 0 &&

            // Element is on front
            puzzle.GetState() == (int)AbstractPuzzle.PuzzleState.FREE &&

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
        return waitFrame > 0;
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
}

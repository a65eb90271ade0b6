/*
 * Drives the single press button of the calculator puzzle. Hovering registers it with the input
 * controller and the bloom pass so its mesh is outlined, and a press nudges the mesh inward until
 * the cursor leaves. A confirmed UI click reports element 0 to the puzzle and plays the button
 * sound. The button is hidden and inactive while the puzzle is running an action.
 */
using UnityEngine;


/**
 * Script that controls the calculator button of the calculator puzzle.
 */
public class CalculatorButtonPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh {

    /// <summary>
    /// MeshRenderer to display outline on bloom pass.
    /// </summary>
    public MeshRenderer overMesh;

    /**
     * Initialisation.
     */
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);

        InitSound();
    }

    #region OverableUI

    public override void OnEnter()
    {
        // Hover effects are skipped while the puzzle is acting.
        if (IsDisplayed()) {
            InputsController inputsController = GameController.GetInstance().GetInputsController();
            inputsController.EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
            if (inputsController.IsOnClic()) {
                // Pushes the outline mesh 0.01 units along local z while the click is held;
                // AutoExit puts it back at zero.
                overMesh.transform.localPosition = new Vector3(0, 0, -0.01f);
            }
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController.GetInstance().GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        // Resets the pressed offset so the mesh never stays pushed in after the cursor leaves.
        overMesh.transform.localPosition = Vector3.zero;
        return true;
    }

    public void DrawOnFX(UnityEngine.Rendering.CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gameController = GameController.GetInstance();
        // Draws the outline only when a mesh is assigned and the game is in play.
        if (overMesh != null && gameController.IsInGame()){
            commandBuffer.DrawRenderer(overMesh, gameController.GetUIController().outlineBloomMat, 0);
        }
    }

    #endregion OverableUI

    #region LookElement

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnUiClic())
        {
            // Element id 0 is how the puzzle's ClicOnElement recognises this button.
            puzzle.ClicOnElement(0);
            PlaySound(0);
        }
    }

    public override bool TryOpenJournal()
    {
        return false;
    }

    #endregion LookElement

    #region AbstractPuzzleElement

    public override bool IsDisplayed()
    {
        // Visibility depends only on the puzzle not acting; other UI state such as the journal is
        // not checked here.
        return !puzzle.IsOnAction();
    }


    #endregion AbstractPuzzleElement

    public bool OnlyOneFrame()
    {
        return false;
    }

    public override int GetState()
    {
        return (int)PuzzleElementState.BASE;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override int GetNbState()
    {
        return 1;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed() && !puzzle.IsOnAction();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    /// <summary>
    /// State cannot be changed; the button always reports BASE.
    /// </summary>
    public void ForceState(int state) { }
}

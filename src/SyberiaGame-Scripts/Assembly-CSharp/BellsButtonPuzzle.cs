/*
 * Drives one vertically dragged button of the bells puzzle. The button only accepts a drag while
 * its puzzle is FREE and no other drag is running, and its collider is disabled until the puzzle
 * enables it on zoom. While the cursor is over it, the button registers itself with the bloom pass
 * so its roll mesh is outlined, and it moves that roll along with itself to each drag position.
 */
using UnityEngine;

/**
 * Class for the button in the BellsPuzzle
 */
public class BellsButtonPuzzle : AbstractDragElementPuzzle, AbstractPostEffectMaskMesh
{

    /// <summary>
    /// MeshRenderer of the rotating roll of the button puzzle. Used for bloom on FX.
    /// </summary>
    public MeshRenderer rollMesh;

    /// <summary>
    /// Enabling or disabling this collider is how the puzzle turns the button's cursor detection on
    /// and off.
    /// </summary>
    private BoxCollider buttonCollider;

    /// <summary>
    /// Positions the button before fetching its collider, then starts with the button not
    /// clickable; the puzzle enables it on zoom.
    /// </summary>
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitDragElement(newPuzzle);

        buttonCollider = GetComponent<BoxCollider>();

        SetClicable(false);
    }

    public void SetClicable(bool clicable) {
        buttonCollider.enabled = clicable;
    }

    public void DrawOnFX(UnityEngine.Rendering.CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();

        // Outlines the roll only while in game, with the puzzle unsolved and the close-up zoom
        // open.
        if (gameController.IsInGame() && puzzle.GetState() == (int)AbstractPuzzle.PuzzleState.FREE && uiController.closeZoomUI.IsOnZoom())
        {
            commandBuffer.DrawRenderer(rollMesh, uiController.outlineBloomMat, 0);
        }
    }

    public override void OnEnter()
    {
        GameController.GetInstance().GetInputsController().EnterUI(this);
        // Bloom registration is paired with RemoveBloom in AutoExit.
        PostEffectMaskRenderer.AddBloom(this);
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController.GetInstance().GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public override InteractiveCursorType GetCursorType()
    {
        // Once the puzzle state is above FREE, the button shows the rune cursor instead of the
        // drag cursor.
        return puzzle != null && puzzle.GetState() > 0 ? InteractiveCursorType.RUNES : InteractiveCursorType.DRAG;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }

    public override bool IsDisplayed()
    {
        GameController gameController = GameController.GetInstance();
        return gameController.GetJournal().IsClosed() && !gameController.GetInputsController().IsDragging();
    }

    public override void CheckClick()
    {
        if (IsDisplayed())
        {
            InputsController inputsController = GameController.GetInstance().GetInputsController();
            // A drag starts only on the frame the input controller reports a drag start and only
            // while the puzzle is FREE.
            if (puzzle.GetState() == (int)AbstractPuzzle.PuzzleState.FREE && inputsController.OnStartDrag())
            {
                inputsController.EnterDragUI(this);
            }
        }
    }

    /// <summary>
    /// The roll mesh is given the same world position as the button so both appear to slide
    /// together.
    /// </summary>
    public override void MoveElement(Vector3 targetPosition) {
        transform.position = targetPosition;
        rollMesh.transform.position = targetPosition;
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    public bool IsKeyRune()
    {
        return false;
    }

    public override bool TryOpenJournal()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return puzzle.GetState() == (int)AbstractPuzzle.PuzzleState.FREE;
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }
}

/*
 * Implements a draggable dial of the adding machine. Dragging rotates the dial and a linked number
 * roll, and the dial highlights itself while usable. It is usable only while the parent puzzle is
 * not busy animating. With any controller other than the mouse, tooltips, the extra highlight and
 * the journal go through the number given by SetNumber, which must be set before hovering or
 * drawing.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CalculatorVariatorPuzzle : AbstractRotateElementPuzzle, AbstractPostEffectMaskMesh
{
    public MeshRenderer rollMesh;
    public Transform numeroRoll;
    private CalculatorNumberPuzzle number;

    /// <summary>
    /// Sets up drag handling with the owning puzzle and puts the roll back to its zero angle.
    /// </summary>
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitDragElement(newPuzzle);
        numeroRoll.localEulerAngles = Vector3.zero;
    }

    public void SetNumber(CalculatorNumberPuzzle newNumber)
    {
        number = newNumber;
    }

    public void Resume()
    {
        numeroRoll.localEulerAngles = Vector3.zero;
    }

    /// <summary>
    /// Adds the roll's outline to the bloom pass while the dial is active in game. With a non-mouse
    /// controller and no drag in progress, the linked number also draws its own highlight.
    /// </summary>
    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gc = GameController.GetInstance();

        if (IsActiveRune() && gc.IsInGame())
        {
            InputsController ic = gc.GetInputsController();
            commandBuffer.DrawRenderer(rollMesh, gc.GetUIController().outlineBloomMat, 0);

            if (ic.GetControllerType() != InputsController.ControllerType.MOUSE && !ic.IsDragging())
                number.DrawOnFX(commandBuffer, isBloom);
        }
    }

    /// <summary>
    /// The dial counts as active only while the parent puzzle reports no running animation.
    /// </summary>
    protected override bool IsActiveRune()
    {
        return !puzzle.OnAction();
    }

    /// <summary>
    /// Registers the hover with the input system and the bloom renderer only when the dial is
    /// active. Non-mouse controllers also show the number's tooltip.
    /// </summary>
    public override void OnEnter()
    {
        if (IsActiveRune())
        {

            GameController gc = GameController.GetInstance();
            InputsController ic = gc.GetInputsController();

            if (ic.GetControllerType() != InputsController.ControllerType.MOUSE)
                gc.GetUIController().toolTipUI.EnterRune(number);
            ic.EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    /// <summary>
    /// Undoes the hover registration and always reports the exit as done.
    /// </summary>
    public override bool AutoExit(bool forceExit)
    {
        GameController gc = GameController.GetInstance();
        InputsController ic = gc.GetInputsController();

        if (ic.GetControllerType() != InputsController.ControllerType.MOUSE)
            gc.GetUIController().toolTipUI.ExitRune(number);
        ic.ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.DRAG;
    }

    public override bool IsDisplayed()
    {
        GameController gc = GameController.GetInstance();
        // Hidden while the journal is open, while any drag is running or while the parent puzzle
        // is in action.
        return gc.GetJournal().IsClosed() && !gc.GetInputsController().IsDragging() && !puzzle.IsOnAction();
    }

    public override void CheckClick()
    {
        InputsController ic = GameController.GetInstance().GetInputsController();
        if (IsDisplayed() && ic.OnStartDrag())
        {
            ic.EnterDragUI(this);
        }
    }

    public bool OnlyOneFrame()
    {
        return false;
    }

    /// <summary>
    /// The same angle turns the dial about its local z axis and the roll about its y axis, so the
    /// two stay in step. GetCurrentRotation reads the z angle back.
    /// </summary>
    public override void RotateElement(float angle)
    {
        transform.localEulerAngles = new Vector3(0, 0, angle);

        numeroRoll.localEulerAngles = new Vector3(0, angle, 0);
    }

    public bool IsKeyRune()
    {
        return false;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return IsActiveRune() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }

    /// <summary>
    /// On non-mouse controllers, opens the journal on the number's speech line and reports it
    /// handled. With a mouse it does nothing and returns false.
    /// </summary>
    public override bool TryOpenJournal()
    {
        GameController gc = GameController.GetInstance();
        if (gc.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
        {
            gc.GetJournal().OpenJournal(new SpeechLine[] { number.GetSpeechLine()}, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
            return true;
        }
        return false;
    }

    public override float GetCurrentRotation()
    {
        return transform.localEulerAngles.z;
    }
}

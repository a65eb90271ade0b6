/*
 * Acts as the item slot of the intercom puzzle: while the parent puzzle is FREE, the cursor is on
 * and the close zoom is shown, it outlines its mesh, opens the inventory on a mouse click and
 * accepts items handed to it. An owned LABO_KEY_EXIL item shows the key object and reports element
 * 0 to the parent through ClicOnElement. Init must run first so that puzzle is set. Resume hides
 * the key again, and IntercomPuzzle calls it when the zoom is left, so the key stays visible only
 * until then.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class IntercomLockPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver
{
    public MeshRenderer   overMesh;
    public Transform      combineCursor;
    public GameObject     key;


    // ---------------------------------
    // AbstractPuzzleElement
    // ---------------------------------
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
    }


    public void Resume()
    {
        key.SetActive(false);      // To reset inventory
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

        // The outline is drawn only while in game and only with the mouse controller; with any
        // other controller type nothing is added to the buffer.
        if (gameController.IsInGame() && gameController.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
            commandBuffer.DrawRenderer(overMesh, gameController.GetUIController().outlineBloomMat, 0);
    }


    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.ITEM;
    }


    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            // Open inventory
            InputsController input = GameController.GetInstance().GetInputsController();

            // With any other controller type, a click leads to nothing in this method.
            if (input.GetControllerType() == InputsController.ControllerType.MOUSE)
                input.TryOpenInventory(this);
        }
    }


    public override bool IsDisplayed()
    {
        GameController gameController = GameController.GetInstance();

        // All three checks must hold. IntercomPuzzle does not leave FREE when the key is given, so
        // the slot stays displayed until the zoom is left.
        return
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
        return false;
    }


    public override int GetNbState()
    {
        return 1;       // Only state ZOOM
    }


    // ---------------------------------
    // ItemReceiver
    // ---------------------------------

    // Give item event
    public void OnItem(ItemDefinition item)
    {
        if (!IsDisplayed())
            return;

        // A null, unowned or other item is ignored here without any sound, and the whole call does
        // nothing while the slot is hidden.
        if (item != null && item.IsOwned() && item.itemType == ItemType.LABO_KEY_EXIL)
        {
            key.SetActive(true);
            puzzle.ClicOnElement(0);
        }
    }


    public bool CanReceiveItem()
    {
        return true;
    }


    // ---------------------------------
    // AbstractPuzzleElement
    // ---------------------------------
    public override bool TryOpenJournal()
    {
        return false;
    }

    protected override bool IsActiveRune()
    {
        return false;
    }


    /// <summary>
    /// Returns itself only while displayed, so no receiver exists while the puzzle is completed or
    /// the zoom is closed.
    /// </summary>
    public override ItemReceiver GetItemReceiver()
    {
        if (IsDisplayed())
            return this;

        return null;
    }


    public override bool CanBeUsedByPlayer()
    {
        return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }


    public override bool DisplayCursor()
    {
        return true;
    }


    public override Vector3 GetCursorWorldPosition()
    {
        return combineCursor.position;
    }


    public bool PlayItemErrorSound()
    {
        return true;
    }
}

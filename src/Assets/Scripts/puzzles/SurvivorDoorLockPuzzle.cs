/*
 * Runs a zoomed-in lock slot that takes one inventory item. The slot counts as displayed only
 * while the owning puzzle is in state 0, the cursor is on and the close zoom is active. A mouse
 * click then opens the inventory with this element as the receiver, and OnItem checks the chosen
 * item against keyType. A matching owned item shows the key object and reports element 0 to the
 * puzzle; any other item plays the missing-object sound. Resume hides the key again, so it stays
 * visible only from an accepted item until the owning puzzle next resumes.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class SurvivorDoorLockPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver
{
    /// <summary>
    /// Drawn with the outline bloom material by DrawOnFX while hovered.
    /// </summary>
    public MeshRenderer overMesh;
    /// <summary>
    /// Its world position is what GetCursorWorldPosition returns.
    /// </summary>
    public Transform combineCursor;
    public GameObject key;
    /// <summary>
    /// The only item type OnItem accepts; SurvivorDoorPuzzle reads it too, to check ownership in
    /// the inventory.
    /// </summary>
    public ItemType keyType;

    /// <summary>
    /// SurvivorDoorPuzzle.Init calls this with itself, so ClicOnElement(0) in OnItem goes back to
    /// that puzzle.
    /// </summary>
    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
    }

    /// <summary>
    /// SurvivorDoorPuzzle calls this on resume and on every unzoom cut, so the inserted key
    /// vanishes each time the zoom is left.
    /// </summary>
    public void Resume()
    {
        this.key.SetActive(false);
    }

    public override void OnEnter()
    {
        // Hovering does nothing unless displayed, so once the puzzle leaves state 0 the slot no
        // longer enters UI or glows.
        if (this.IsDisplayed())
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
        // The outline is drawn only in game and only for mouse input; other controller types get
        // no outline from here.
        if (gameController.IsInGame() && gameController.GetInputsController().GetControllerType()==InputsController.ControllerType.MOUSE)
        {
            commandBuffer.DrawRenderer(this.overMesh, gameController.GetUIController().outlineBloomMat, 0);
        }
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.ITEM;
    }

    public override void CheckClick()
    {
        // Only a mouse click opens the inventory here; with other controller types this check does
        // nothing.
        if (this.IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            InputsController inputsController = GameController.GetInstance().GetInputsController();
            if (inputsController.GetControllerType() == InputsController.ControllerType.MOUSE)
            {
                inputsController.TryOpenInventory(this);
            }
        }
    }

    public override bool IsDisplayed()
    {
        GameController gameController=GameController.GetInstance();
        // All three must hold: puzzle state 0, cursor not off, and close zoom active.
        return puzzle.GetState() == 0 && !gameController.GetInputsController().IsCursorOff() && gameController.GetUIController().closeZoomUI.IsOnZoom();
    }

    public bool OnlyOneFrame()
    {
        return true;
    }

    public override int GetState()
    {
        // The element has a single fixed state; progress is kept in the puzzle's own state.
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

    public void OnItem(ItemDefinition item)
    {
        if (this.IsDisplayed())
        {
            // A null, unowned or wrong-type item all take the error branch.
            if (item != null && item.IsOwned() && item.itemType == this.keyType)
            {
                this.key.SetActive(true);
                // SurvivorDoorPuzzle.ClicOnElement checks ownership again through the inventory
                // before it unlocks anything.
                puzzle.ClicOnElement(0);
            }
            else
            {
                GameController.GetInstance().PlayGlobalSound("Play_player_missingObject", false);
            }
        }
    }

    public bool CanReceiveItem()
    {
        return true;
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
        // Outside display this returns null, so no item can be handed to the slot.
        return this.IsDisplayed() ? this : null;
    }

    public override bool CanBeUsedByPlayer()
    {
        return this.IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public override bool DisplayCursor()
    {
        return true;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        // The cursor is placed at combineCursor rather than at this object.
        return combineCursor.position;
    }

    public bool PlayItemErrorSound()
    {
        return true;
    }
}

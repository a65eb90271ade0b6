/*
 * Implements the slot of the card lock. While the lock is unsolved and zoomed in, the slot takes
 * items from the inventory and hands a valid card to the parent puzzle. With a mouse, clicking it
 * opens the inventory aimed at this slot, and hovering outlines it. Once the lock reaches state 1,
 * the slot stops being displayed and stops accepting items.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class CardLockSlotPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver
{
    public MeshRenderer overMesh;
    public Transform combineCursor;

    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
    }

    public override void OnEnter()
    {
        if (IsDisplayed())
        {
            GameController gc = GameController.GetInstance();
            gc.GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController gc = GameController.GetInstance();
        gc.GetInputsController().ExitUI(this);
        return true;
    }

    /// <summary>
    /// The outline is drawn only for mouse players in game.
    /// </summary>
    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gc = GameController.GetInstance();

        if (gc.IsInGame() && gc.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
            commandBuffer.DrawRenderer(overMesh, gc.GetUIController().outlineBloomMat, 0);
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.ITEM;
    }

    /// <summary>
    /// A game click opens the inventory only with a mouse. Other controllers get no action from
    /// this click.
    /// </summary>
    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            InputsController ic = GameController.GetInstance().GetInputsController();
            if (ic.GetControllerType() == InputsController.ControllerType.MOUSE)
            {
                ic.TryOpenInventory(this);
            }
        }
    }

    /// <summary>
    /// Shown only while the parent lock is in state 0, the cursor is visible and the zoom view is
    /// open.
    /// </summary>
    public override bool IsDisplayed()
    {
        GameController gc = GameController.GetInstance();
        return puzzle.GetState() == 0 && !gc.GetInputsController().IsCursorOff() && gc.GetUIController().closeZoomUI.IsOnZoom();
    }

    public bool OnlyOneFrame()
    {
        return true;
    }

    /// <summary>
    /// The slot keeps no state of its own; the lock's progress lives in the parent puzzle.
    /// </summary>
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

    /// <summary>
    /// Accepts only an owned item of type CARTE or CARTE_X2, which solves the lock through element
    /// 0 and plays sound 0. A null, unowned or other item plays the missing-object sound instead.
    /// Nothing happens while the slot is hidden.
    /// </summary>
    public void OnItem(ItemDefinition item)
    {
        if (IsDisplayed())
        {
            if (item != null && item.IsOwned() && (item.itemType == ItemType.CARTE || item.itemType == ItemType.CARTE_X2))
            {
                puzzle.ClicOnElement(0);
                PlaySound(0);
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

    /// <summary>
    /// Offers itself as a receiver only while displayed, so no item can be dropped on a solved
    /// lock.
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

    /// <summary>
    /// The inventory cursor sits on combineCursor, not on the slot's own origin.
    /// </summary>
    public override Vector3 GetCursorWorldPosition()
    {
        return combineCursor.position;
    }

    public bool PlayItemErrorSound()
    {
        return true;
    }
}

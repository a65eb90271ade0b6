/*
 * Accepts a torch dropped from the inventory onto a spot in the torch close-up. While the parent
 * puzzle is in state 0, it acts as an item receiver with an item cursor. An owned TORCHE moves the
 * puzzle to state 1, forces the look interactive to state 1 and refreshes the inventory, and any
 * other item plays the missing-object sound. Once in state 1 it is no longer displayed and accepts
 * nothing.
 */
using UnityEngine;

public class TorchDropPuzzle : AbstractPuzzleElement, ItemReceiver
{
    public LookInteractive lookTorchInteractive;

    public void Init(AbstractPuzzle newPuzzle)
    {
        InitPuzzleElement(newPuzzle);
    }

    public override void OnEnter()
    {
        if (IsDisplayed())
        {
            GameController.GetInstance().GetInputsController().EnterUI(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController controller = GameController.GetInstance();
        controller.GetInputsController().ExitUI(this);
        return true;
    }

    public override InteractiveCursorType GetCursorType()
    {
        if (puzzle.GetState() == 1)
        {
            return InteractiveCursorType.MOVE;
        }
        else
        {
            return InteractiveCursorType.ITEM;
        }
    }

    public override void CheckClick()
    {
        if (IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
        {
            InputsController inputs = GameController.GetInstance().GetInputsController();
            // Only a mouse opens the inventory from a click; a pad click does nothing here.
            if (inputs.GetControllerType() == InputsController.ControllerType.MOUSE)
            {
                inputs.TryOpenInventory(this);
            }
        }
    }

    public override bool IsDisplayed()
    {
        // Displayed only before the torch is placed and while the cursor is on; this also gates
        // item receiving through GetItemReceiver and OnItem.
        return puzzle.GetState() == 0 && !GameController.GetInstance().GetInputsController().IsCursorOff();
    }

    public override int GetState()
    {
        return puzzle.GetState();
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override int GetNbState()
    {
        return 2;
    }

    public void OnItem(ItemDefinition item)
    {
        if (IsDisplayed())
        {
            // The torch must be owned; a null, unowned or different item gets the error sound
            // instead.
            if (item != null && item.itemType == ItemType.TORCHE && item.IsOwned())
            {
                GameController controller = GameController.GetInstance();
                puzzle.SetState(1);
                lookTorchInteractive.ForceState(1,false);
                controller.GetUIController().inventoryUI.RefreshItems(true, true, controller.GetPlaceController().GetCurrentPlace());
            }
            else
            {
                GameController.GetInstance().PlayGlobalSound("Play_player_missingObject", false);
            }
        }
    }

    public void OnDragOver()
    {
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
        if (IsDisplayed())
        {
            return this;
        }
        else
        {
            return null;
        }
    }

    public override bool CanBeUsedByPlayer()
    {
        // Adds the zoom check to IsDisplayed, so the player can use the spot only inside the
        // close-up.
        return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public override bool DisplayCursor()
    {
        return puzzle.GetState() == 0;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }

    public bool PlayItemErrorSound()
    {
        return true;
    }
}

/*
 * Shows one item slot in the inventory bar as a hoverable roll button. It holds an item
 * definition, decides from the current place whether it is visible, and reacts to clicks by
 * opening the inventory or selecting the item. Refresh either sets visibility at once or starts an
 * appear or disappear action, and onAction blocks hovering until StopAction is called. Select and
 * Unselect drive the focus animator that marks the selected item. Loop applies the shared
 * inventory pulse to the pulse image.
 */
using UnityEngine;
using UnityEngine.UI;

public class InventoryItemUI : RollButtonUI
{
	public Image itemImg;
	public Animator itemAnimator;
    public Animator focusAnimator;
    public Image pulseImg;

    private ItemDefinition itemDef;
    private bool onAction;
    private bool isDisplayed;
    private bool selected;

    /// <summary>
    /// A null definition gives an empty slot that Refresh keeps hidden.
    /// </summary>
    public void Init(ItemDefinition newItemDef, bool transition, Place currentPlace)
    {
		itemDef = newItemDef;
		if (itemDef == null)
        {
            itemImg.sprite = null;
            pulseImg.gameObject.SetActive(false);
        }
        else
        {
            itemImg.sprite = itemDef.sprite;
            pulseImg.gameObject.SetActive(itemDef.pulse);
            // The pulse image starts fully transparent; Loop sets its alpha from the shared pulse
            // each frame.
            pulseImg.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
        // Moves this slot to the end of its parent's children, so a freshly filled slot comes
        // after the existing ones.
        transform.SetAsLastSibling();
		onAction = false;
        isDisplayed = false;
        // The object is hidden first, so Refresh below decides visibility from the place alone.
        gameObject.SetActive(false);
        InitRoll();

        Refresh(transition, currentPlace);

        if (focusAnimator != null)
        {
            focusAnimator.gameObject.SetActive(false);
        }
        selected = false;
    }

    public void Loop()
    {
        LoopRoll();

        if (isDisplayed)
        {
            GameController gameController = GameController.GetInstance();

            if (itemDef != null && itemDef.pulse)
            {
                pulseImg.color = new Color(1.0f, 1.0f, 1.0f, gameController.GetUIController().inventoryPulse.GetPulseValue());
            }

            // Hover state is dropped when the cursor is off, unless isOn, inherited from
            // RollButtonUI, is set.
            if (!isOn && gameController.GetInputsController().IsCursorOff())
            {
                isOver = false;
                over.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns true only for a transition that makes the slot newly visible; the manager reports
    /// that item as added.
    /// </summary>
    public bool Refresh(bool transition, Place currentPlace)
    {
        bool validState = itemDef != null && itemDef.DisplayOnInventory(currentPlace);

        if (!transition)
        {
            isDisplayed = validState;

            if (validState != isDisplayed)
            {
                InitRoll();
            }
            gameObject.SetActive(isDisplayed);

            if (isDisplayed)
            {
                itemAnimator.SetTrigger("ForceStartItem");
            }

            return false;
        }
        else
        {
            // On a transition the object is activated even when the item is disappearing, so the
            // StopItem animation can play; StopAction hides it afterwards.
            if (validState != isDisplayed)
            {
                gameObject.SetActive(true);
                InitRoll();

                isDisplayed = validState;
                if (isDisplayed)
                {
                    GameController.GetInstance().PlayGlobalSound("Play_inventory_newObject");
                }
                else
                {
                    itemAnimator.SetTrigger("StopItem");
                }

                // Blocks hovering and clicks (see CanOver and IsDisplayed) until StopAction clears
                // it.
                onAction = true;
                return isDisplayed;
            }
            return false;
        }
    }

    /// <summary>
    /// An inactive slot can be refilled with another item by the manager.
    /// </summary>
    public bool IsAvailable()
    {
        return gameObject.activeSelf == false;
    }

    /// <summary>
    /// Needs a non-null itemDef, otherwise it throws a NullReferenceException.
    /// </summary>
    public ItemType GetItemType()
    {
        return itemDef.itemType;
    }

    public ItemDefinition GetItem()
    {
        return itemDef;
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    /// <summary>
    /// With the inventory closed, a UI click opens it on this item's type. With the inventory
    /// opened, a click selects the item, plays the grab sound and forces the roll to exit.
    /// </summary>
    public override void CheckClick()
    {
        GameController gameController = GameController.GetInstance();
        Inventory inventory = gameController.GetInventory();
        InputsController inputsController = gameController.GetInputsController();

        if (inventory.IsClosed())
        {
            if (inputsController.OnUiClic())
            {
                gameController.GetInventory().Open(GetItemType());
            }
        }
        else if(inventory.IsOpened())
        {
            if (inputsController.OnUiClic())
            {
                inventory.SelectItem(itemDef.itemType);
                gameController.PlayGlobalSound("Play_inventory_grab");
                ForceExit();
            }
        }
    }

    /// <summary>
    /// Hoverable when active and idle, and either the inventory is closed with nothing being
    /// dragged, or it is open and this item isn't already the selected one.
    /// </summary>
    public override bool IsDisplayed()
    {
        Inventory inventory = GameController.GetInstance().GetInventory();
        return gameObject.activeSelf && !onAction && ((inventory.IsClosed() && !GameController.GetInstance().GetInputsController().IsDragging()) || (inventory.IsOpened() && !inventory.IsSelected(itemDef.itemType)));
    }

    public override bool ForceCusorOn()
    {
        return false;
    }

    public override AbstractRuneTip GetRuneTip()
    {
        return null;
    }
    
    public override bool CanOver()
    {
        return gameObject.activeSelf && !onAction;
    }

    public override string GetOverSoundEvent()
    {
        return "Play_inGame_hover";
    }
    
    /// <summary>
    /// Ends the appear or disappear action; a slot whose item is no longer shown is deactivated
    /// here, which also makes it available for reuse.
    /// </summary>
    public void StopAction()
    {
        onAction = false;

        if(!isDisplayed)
        {
            gameObject.SetActive(false);
        }
    }

    public bool OnAnimation()
    {
        return onAction;
    }
    /// <summary>
    /// On the target item, focus is shown once: FocusOn is triggered if the focus object is already
    /// active, otherwise the object is enabled. Other items lose focus at once with forceUnselect,
    /// or through a FocusOff trigger otherwise.
    /// </summary>
    public void Select(ItemType targetType, bool forceUnselect)
    {
        if (itemDef != null && itemDef.itemType == targetType)
        {
            if (!selected)
            {
                if (focusAnimator.gameObject.activeSelf)
                {
                    focusAnimator.SetTrigger("FocusOn");
                }
                else
                {
                    focusAnimator.gameObject.SetActive(true);
				}
				selected = true;
            }
        }
        else
        {
            if (forceUnselect)
            {
				selected = false;
				focusAnimator.gameObject.SetActive(false);
			}
            else
            {
                if (selected)
                {
                    if (focusAnimator.gameObject.activeSelf)
                    {
                        focusAnimator.SetTrigger("FocusOff");
                    }
                    selected = false;
                }
            }
        }
    }

    /// <summary>
    /// Follows the same FocusOff path as Select uses for a non-target item without forceUnselect.
    /// </summary>
    public void Unselect()
    {
        if (selected)
        {
            if (focusAnimator.gameObject.activeSelf)
            {
                focusAnimator.SetTrigger("FocusOff");
            }
            selected = false;
		}
    }

    public override bool DisplayToolTip()
    {
        return false;
    }
}

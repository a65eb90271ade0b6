/*
 * Keeps one UI slot per item type for the inventory bar. A slot is reused if it is hidden, or the
 * template is cloned, whenever a newly owned item must appear. Init seeds the map with the
 * template itself as the first slot, and RefreshItems updates every slot and fills the missing
 * ones. Loop runs each slot per frame and drives the open-inventory indicator. The indicator shows
 * when any slot can be hovered and is hidden with an animator trigger otherwise. CopyItems mirrors
 * the current slots into another list for the zoom view.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class InventoryItemManager
{
    /// <summary>
    /// Serves both as the first slot in the map and as the prefab cloned for extra slots, so its
    /// parent is the container of all slots.
    /// </summary>
    public InventoryItemUI itemTemplate;
    public Animator indic;
	public Image indicImg;
	/// <summary>
	/// Indexed by the integer value of the current controller type.
	/// </summary>
	public Sprite[] indics;

    /// <summary>
    /// Keyed by the item type a slot currently shows; a reused slot is removed and re-added under
    /// its new type.
    /// </summary>
    private Dictionary<ItemType, InventoryItemUI> items;
    /// <summary>
    /// Set once the Hide trigger has been sent, or by Init, so Hide fires once per visible period.
    /// </summary>
    private bool onStop;

    public void Init(ItemDefinition firstItem)
    {
        items = new Dictionary<ItemType, InventoryItemUI>();

        // The template is set up and then hidden, so RefreshItems can later find it as an
        // available slot and refill it.
        itemTemplate.Init(firstItem, false, null);
        itemTemplate.gameObject.SetActive(false);
        itemTemplate.InitRoll();
        items.Add(firstItem.itemType, itemTemplate);

        if (indic != null)
        {
            indic.gameObject.SetActive(false);
            indicImg.gameObject.SetActive(false);
        }
        onStop = true;
    }

    public void Loop()
    {
        foreach (InventoryItemUI item in items.Values)
        {
            item.Loop();
        }

        if (indic != null)
        {
            GameController gameController = GameController.GetInstance();
            // With a mouse the indicator is hidden and the rest of the indicator logic is skipped
            // for this frame.
            if (gameController.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
            {
                indic.gameObject.SetActive(false);
                return;
            }
            else
            {
				indicImg.sprite = indics[(int)gameController.GetInputsController().GetControllerType()];
			}

            if (CanOpenInventory())
            {
                if (!indic.gameObject.activeSelf)
                {
                    if (indic.gameObject.activeSelf)
                    {
                        indic.SetTrigger("Show");
                    }
                    else
                    {
                        indic.gameObject.SetActive(true);
                    }
                    // Clearing onStop lets the next frame in which no slot can be hovered send
                    // Hide.
                    onStop = false;
                }
            }
            else
            {
                if (!onStop && indicImg.gameObject.activeSelf)
                {
                    indic.SetTrigger("Hide");
                    onStop = true;
                }
            }
        }
    }

    /// <summary>
    /// Returns the last item that became visible during this call, either from an existing slot's
    /// transition or from a newly filled slot, or null when none did.
    /// </summary>
    public ItemDefinition RefreshItems(bool transition, ItemDefinition[] itemDefs, Place currentPlace)
    {
        ItemDefinition addedItem = null;

        foreach(InventoryItemUI item in items.Values)
        {
            if (item.Refresh(transition, currentPlace))
            {
                addedItem = item.GetItem();
            }
        }

        foreach (ItemDefinition itemDef in itemDefs)
        {
            // Only items visible in this place that have no slot yet get one.
            if (itemDef.DisplayOnInventory(currentPlace) && !items.ContainsKey(itemDef.itemType))
            {
                InventoryItemUI item = null;
                // The first inactive slot is reused; the loop breaks before the Remove below, so
                // the map is never changed while it is being enumerated.
                foreach (InventoryItemUI itemInList in items.Values)
                {
                    if (itemInList.IsAvailable())
                    {
                        item = itemInList;
                        break;
                    }
                }

                if (item == null)
                {
				    // No free slot: a clone of the template is placed under the same parent.
				    item = Object.Instantiate(itemTemplate, itemTemplate.transform.parent);
                }
                else
                {
                    // The reused slot's old type key is dropped, so the map keeps one entry per
                    // slot.
                    items.Remove(item.GetItemType());
                }
				item.Init(itemDef, transition, currentPlace);
				items.Add(itemDef.itemType, item);

				addedItem = itemDef;
            }
        }
        if (indic != null)
        {
            // Each item Init moves its slot to the end of the sibling order, so the indicator is
            // moved after them to stay last.
            indic.transform.SetAsLastSibling();
        }
        return addedItem;
    }

    /// <summary>
    /// True while any slot is still running its appear or disappear action.
    /// </summary>
    public bool OnAnimation()
    {
        foreach (InventoryItemUI item in items.Values)
        {
            if (item.OnAnimation())
            {
                return true;
            }
        }
        return false;
    }

    public void ExitRoll()
    {
        foreach (InventoryItemUI item in items.Values)
        {
            item.InitRoll();
        }
    }

    /// <summary>
    /// With forceUnselect, each slot's roll state is also reset.
    /// </summary>
    public void Select(ItemType targetType, bool forceUnselect)
    {
        foreach (InventoryItemUI item in items.Values)
        {
            item.Select(targetType, forceUnselect);
            if (forceUnselect)
            {
                item.InitRoll();
            }
        }
    }

    public void Unselect()
    {
        foreach (InventoryItemUI item in items.Values)
        {
            item.Unselect();
        }
    }

    /// <summary>
    /// True when at least one slot is active and not mid-action; Loop uses this to show or hide the
    /// indicator.
    /// </summary>
    public bool CanOpenInventory()
    {
        foreach (InventoryItemUI item in items.Values)
        {
            if (item.CanOver())
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Grows otherItems with clones of otherTemplate up to this manager's slot count. It then gives
    /// those entries, in hierarchy order, the items of the active slots under the template's
    /// parent, and clears the leftover entries with a null item. Every entry is refreshed without
    /// transition, so only items visible in currentPlace stay active.
    /// </summary>
    public void CopyItems(List<InventoryItemUI> otherItems, Place currentPlace, InventoryItemUI otherTemplate)
    {
        int nbRequired = items.Values.Count;
        int size = 0;

        while(otherItems.Count < nbRequired)
        {
            otherItems.Add(Object.Instantiate(otherTemplate, otherTemplate.transform.parent));
        }

        InventoryItemUI[] otherItemsTab = otherItems.ToArray();

        // GetComponentsInChildren without arguments skips inactive objects, so only slots
        // currently shown are copied.
        foreach (InventoryItemUI item in itemTemplate.transform.parent.GetComponentsInChildren<InventoryItemUI>())
        {
            otherItemsTab[size].Init(item.GetItem(), false, currentPlace);
            size++;
        }

        for (int i = size; i < otherItemsTab.Length; i++)
        {
            otherItemsTab[i].Init(null, false, currentPlace);
        }

        for (int i = 0; i < otherItemsTab.Length; i++)
        {
            otherItemsTab[i].Refresh(false, currentPlace);
        }
    }
}

/*
 * Entry point of the inventory bar: holds every item definition and builds a type-to-definition
 * map. It passes Init, Loop, refresh and animation queries to its InventoryItemManager. When a
 * refresh adds an item and the caller allows it, the inventory is opened on that item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class InventoryUI : MonoBehaviour
{
    public ItemDefinition[] itemDefs;
    public InventoryItemManager itemManager;

    private Dictionary<ItemType, ItemDefinition> itemsMap;

    public void Init()
    {
        itemsMap = new Dictionary<ItemType, ItemDefinition>();
        gameObject.SetActive(true);

        foreach (ItemDefinition itemDef in itemDefs)
        {
            // Dictionary.Add throws on a repeated item type, so each type may appear only once in
            // itemDefs.
            itemsMap.Add(itemDef.itemType, itemDef);
        }
        // The first definition seeds the slot template, so itemDefs must not be empty.
        itemManager.Init(itemDefs[0]);
    }

    public void Loop()
    {
        itemManager.Loop();
    }

    public void RefreshItems(bool transition, bool allowOpenInventory, Place currentPlace)
    {
        ItemDefinition addedItems = itemManager.RefreshItems(transition, itemDefs, currentPlace);
        if (addedItems != null && allowOpenInventory)
        {
            GameController.GetInstance().GetInventory().Open(addedItems.itemType);
        }
    }

    /// <summary>
    /// Returns null for a type without a definition.
    /// </summary>
    public ItemDefinition GetItem(ItemType type)
    {
        ItemDefinition itemDef;
        if (itemsMap.TryGetValue(type, out itemDef))
        {
            return itemDef;
        }
        return null;
    }

    public bool OnAnimation()
    {
        return itemManager.OnAnimation();
    }

    public void ExitRoll()
    {
        itemManager.ExitRoll();
    }
}

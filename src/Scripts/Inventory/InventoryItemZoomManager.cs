/*
 * Mirrors the inventory slots in the zoom view: a list seeded with its template and refilled from
 * an InventoryItemManager on Resume. Loop, Select and Unselect forward to each slot, as the
 * manager does for the bar.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InventoryItemZoomManager
{
	public InventoryItemUI itemTemplate;

	private List<InventoryItemUI> items;

	public void Init(ItemDefinition firstItem)
	{
		items = new List<InventoryItemUI>();

		itemTemplate.Init(firstItem, false, null);
		itemTemplate.gameObject.SetActive(false);
		itemTemplate.InitRoll();
		items.Add(itemTemplate);
	}

	public void Resume(InventoryItemManager itemManager, Place currentPlace)
	{
		// CopyItems grows and refills the list in place, using itemTemplate as the clone source.
		itemManager.CopyItems(items, currentPlace, itemTemplate);
	}

	public void Loop()
	{
		foreach (InventoryItemUI item in items)
		{
			item.Loop();
		}
	}

	public void Select(ItemType targetType, bool forceUnselect)
	{
		foreach (InventoryItemUI item in items)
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
		foreach (InventoryItemUI item in items)
		{
			item.Unselect();
		}
	}
}

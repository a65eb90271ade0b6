/*
 * Input browser for the zoomed item view. Each refresh finds the look rune that can currently show
 * its runes and plays a hover sound when that rune changes. While the cursor is on, it also
 * rotates the item pivot with the pad stick's horizontal axis.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InventoryZoomBrowser : AbstractUIBrowser
{
	private InventoryLookRune lookRune;
	private ItemZoom itemZoom;

	private const float ROTATION_SPEED = 3.0f;
	private const float AXIS_THRESHOLD = 0.1f;

	public InventoryZoomBrowser(ItemZoom newItemZoom) : base(newItemZoom.GetInstanceID())
	{
		itemZoom = newItemZoom;
		lookRune = null;
	}

	public override void ResetPosition(int newI, int newJ)
	{

	}

	public override void RefreshSelectedUI(OverableUI previsouSelectedUI, PadStick padStick, IEnumerable<BulleTradUI> bulles, bool isCursorOff)
	{
		if (itemZoom != null)
		{
			InventoryLookRune previousLookRune = lookRune;

			lookRune = null;
			// The loop doesn't stop at a match, so the last passing rune is kept.
			foreach (InventoryLookRune itLookRune in itemZoom.lookRunes)
			{
				if (itLookRune.CanDisplayRunes())
				{
					lookRune = itLookRune;

					if (previousLookRune == null || !lookRune.GetInstanceID().Equals(previousLookRune.GetInstanceID()))
					{
						GameController.GetInstance().PlayGlobalSound("Play_world_rune_hover", true);
					}
				}
			}

			if (!isCursorOff)
			{
				float axis = padStick.GetAxis().x;
				// Dead zone: stick values within 0.1 of zero are ignored.
				if (Mathf.Abs(axis) > AXIS_THRESHOLD)
				{
					// Example: axis 0.5 with rotationDirection (0,1,0) lowers the Y angle by 1.5
					// degrees per call.
					itemZoom.itemRotationPivot.localEulerAngles -= itemZoom.rotationDirection * axis * ROTATION_SPEED;
				}
			}
		}
		else
		{
			// Without an item zoom there is no rune to report.
			lookRune = null;
		}
	}

	public override void QuitBrowser()
	{
		
	}

	public InventoryLookRune GetLookRune()
	{
		return lookRune;
	}
}

/*
 * Pad controller for dragging a rune onto the survivor card slots. It keeps an index into the slot
 * array, moves it left or right with the stick, and hovers the slot it selects. On confirm it
 * drops onto that slot. On cancel or a shortcut it clears the selection first, so the drop has no
 * target. The drag itself is forwarded to the DragableUI it was created for.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class SurvivorCardSlotBrowser : AbstractDragBrowser {

	private DragableUI dragableUI;
	private SurvivorCardSlotUI[] slots;

	/// <summary>
	/// Index of the selected slot. RefreshUI clamps it to the array range, so pushing past either
	/// end has no effect.
	/// </summary>
	private int i;
	private SurvivorCardSlotUI selectedUI;

	public SurvivorCardSlotBrowser (DragableUI newDragableUI, SurvivorCardSlotUI[] newSlots) {
		dragableUI = newDragableUI;
		slots = newSlots;
		i = 0;
		selectedUI = null;
		RefreshUI ();
	}

	public void QuitBrowser () {
		if (selectedUI != null) {
			selectedUI.AutoExit (true);
			selectedUI = null;
		}
	}

	public void ForceQuit () {
		dragableUI.QuitDrag (null, null);
		QuitBrowser ();
	}

	public Vector3 GetCursorPosition () {
		return selectedUI == null ? dragableUI.GetTransform ().position : selectedUI.transform.position;
	}

	public Vector3 MoveDirection (Vector3 center) {
		return Vector3.zero;
	}

	public void StartDrag () {
		dragableUI.StartDrag ();
	}

	public void LoopDrag () {
		
		dragableUI.LoopDrag (null, null);

	}

	public bool TryQuitDrag (bool onAction, bool keepAction, bool onCancel, bool onShortCut) {
		// Cancel and shortcut clear the selection first, so QuitDrag below gets a null target and
		// the rune is not placed.
		if (onCancel || onShortCut) {
			selectedUI.AutoExit (true);
			selectedUI = null;
		}
		// The drag ends on action, cancel or shortcut. Any other input keeps it going and returns
		// false.
		if (onAction || onCancel || onShortCut) {
			dragableUI.QuitDrag (selectedUI, null);
			return true;
		}
		return false;
	}

	public void UpdateSelectedInteractive (ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {

		// Without a selection, this call only selects the slot at the current index and reads no
		// stick input.
		if (selectedUI == null) {
			RefreshUI ();
			return;
		}

		if (!isCursorOff) {
			if (padStick.IsOnAction ()) {
				bool needRefresh = false;
				switch (padStick.GetPadDirection ()) {
				case PadStick.PadDirection.LEFT:
					i--;
					needRefresh = true;
					break;
				case PadStick.PadDirection.RIGHT:
					i++;
					needRefresh = true;
					break;
				}
				if (needRefresh) {
					RefreshUI ();
				}
			}
		}

	}

	private void RefreshUI () {

		// At least one slot is required. With three slots and i = 2, a RIGHT press makes i = 3,
		// which clamps back to 2, so the slot stays selected and gets no extra hover calls.
		i = Mathf.Clamp (i, 0, slots.Length - 1);
		SurvivorCardSlotUI newSelectedUI = slots [i];

		if (selectedUI == null) {
			newSelectedUI.OnOver ();
			selectedUI = newSelectedUI;
		} else if (selectedUI.GetInstanceId () != newSelectedUI.GetInstanceId ()) {
			selectedUI.AutoExit (true);
			newSelectedUI.OnOver ();
			selectedUI = newSelectedUI;
		}

	}

	public bool AllowShortcut () {
		return true;
	}

}

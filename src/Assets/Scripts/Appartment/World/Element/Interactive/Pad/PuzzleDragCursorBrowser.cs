/*
 * Moves a free cursor over a puzzle in world space with the pad, stepping 0.1 units along the root
 * transform's right and up axes for each reported direction. The world position and its screen
 * projection are stored side by side; GetCursorPosition returns the stored screen point, which is
 * only recomputed after a move.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleDragCursorBrowser : AbstractPuzzleDragBrowser {
	private Transform rootTransform;
	private Vector3 worldCursorPosition;
	private Vector3 cursorPosition;

	public PuzzleDragCursorBrowser(DragableUI newDragable, int puzzleElementId, Transform newRootTransform, Vector3 initialWorldCursorPosition) : base(puzzleElementId, newDragable) {
		this.rootTransform = newRootTransform;
		this.worldCursorPosition = initialWorldCursorPosition;
		// The screen point is projected at once so GetCursorPosition has a value before the first
		// move.
		this.cursorPosition = GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(initialWorldCursorPosition);
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		bool mustComputeNewWorldCursorPosition = false;
		// Compute the new world cursor position
		switch (padStick.GetPadDirection()) {
		case PadStick.PadDirection.LEFT:
			// LEFT adds the root's right vector and RIGHT subtracts it, while UP adds and DOWN
			// subtracts its up vector.
			this.worldCursorPosition += this.rootTransform.right * 0.1F;
			mustComputeNewWorldCursorPosition = true;
			break;
		case PadStick.PadDirection.RIGHT:
			this.worldCursorPosition -= this.rootTransform.right * 0.1F;
			mustComputeNewWorldCursorPosition = true;
			break;
		case PadStick.PadDirection.UP:
			this.worldCursorPosition += this.rootTransform.up * 0.1F;
			mustComputeNewWorldCursorPosition = true;
			break;
		case PadStick.PadDirection.DOWN:
			this.worldCursorPosition -= this.rootTransform.up * 0.1F;
			mustComputeNewWorldCursorPosition = true;
			break;
		}
		// Compute the new screen position if necessary
		if (mustComputeNewWorldCursorPosition) {
			this.cursorPosition = mainCamera.WorldToScreenPoint(this.worldCursorPosition);
		}
	}

	/// <summary>
	/// Only the world position is replaced; the stored screen point changes on the next stick move.
	/// </summary>
	public void ResetPosition(Vector3 newWorldCursorPosition) {
		this.worldCursorPosition = newWorldCursorPosition;
	}

	public override IEnumerator<AbstractPadInteractive> GetEnumerator() {
		// Yields a single null entry, as this browser offers no interactives to select.
		yield return null;
	}

	public override Vector3 GetCursorPosition() {
		return this.cursorPosition;
	}

	public override Vector3 MoveDirection(Vector3 center) {
		return Vector3.zero;
	}

	public override bool IsOnAnimation() {
		return false;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		return new AbstractPadInteractive[0];
	}
}

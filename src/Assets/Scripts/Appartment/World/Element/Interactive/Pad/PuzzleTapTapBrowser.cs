/*
 * Selects among a fixed set of interactives placed around a center by the direction the stick
 * points. Each update compares the stick axis with the screen direction from the projected center
 * to each usable interactive and keeps the closest match in i; releasing the stick resets i to -1
 * and clears the selection.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleTapTapBrowser : AbstractPadInteractiveBrowser {
	private AbstractPadInteractive[] interactives;
	private Transform center;
	private int i;

	public PuzzleTapTapBrowser(AbstractPadInteractive[] newInteractiveLine, Transform newCenter, int interactiveId) : base(interactiveId.ToString()) {
		this.interactives = newInteractiveLine;
		this.center = newCenter;
		this.i = -1;
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		if ((this.interactives == null || this.interactives.Length == 0) || isCursorOff) {
			selected = null;
			return;
		}
		Vector2 axis = padStick.GetAxis();

		// Below 0.3 stick magnitude nothing is selected; above it, the usable interactive with the
		// smallest 2D angle to the stick wins.
		if (axis.magnitude > 0.3F) {
			Vector3 centerPosition = mainCamera.WorldToScreenPoint(this.center.position);
			float minAngle = float.MaxValue;
			for (int j = 0; j < this.interactives.Length; j++) {
				if (AbstractPadInteractiveBrowser.InteractiveCanBeUsed(this.interactives[j], mainCamera)) {
					float angle = Utils.Angle2D(axis, (this.interactives[j].GetCursorScreenPosition(mainCamera) - centerPosition));
					if (angle < minAngle) {
						this.i = j;
						minAngle = angle;
					}
				}
			}	
		} else {
			this.i = -1;
		}

		if (this.i >= 0) {
			selected = this.interactives[this.i];
		} else {
			selected = null;
		}
	}

	public override IEnumerator<AbstractPadInteractive> GetEnumerator() {
		foreach (AbstractPadInteractive padInteract in this.interactives) {
			yield return padInteract;
		}
	}

	public override Vector3 GetCursorPosition() {
		return GameController.GetInstance().padPointer.GetCursorPosition();
	}

	public override Vector3 MoveDirection(Vector3 center) {
		return Vector3.zero;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		List<AbstractPadInteractive> interactives = new List<AbstractPadInteractive>();
		foreach (AbstractPadInteractive padInteract in this.interactives) {
			// The radar list filters by CanBeUsedByPlayer only, so entries that are off screen or
			// not active can still appear.
			if (padInteract.CanBeUsedByPlayer()) {
				interactives.Add(padInteract);
			}
		}
		return interactives.ToArray();
	}

}

/*
 * Snaps a dragged puzzle element between a list of positions along one axis. The pad moves
 * targetId within the array bounds, and GetCursorPosition eases targetSmooth toward the chosen
 * value, so IsOnAnimation, and through it TryQuitDrag, only settles while GetCursorPosition keeps
 * being called each frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleDragElementBrowser : AbstractPuzzleDragBrowser {
	private bool vertical;
	private float[] targets;
	private int targetId;
	private float targetSmooth;

	public PuzzleDragElementBrowser(bool newVertical, DragableUI newDragable, int newTargetId, float[] newTargets, int puzzleElementId) : base(puzzleElementId, newDragable) {
		this.vertical = newVertical;
		this.targets = newTargets;
		// The start index is clamped into the array; targets needs at least one entry for the
		// lookup below.
		this.targetId = Mathf.Clamp(newTargetId, 0, this.targets.Length - 1);
		this.targetSmooth = this.targets[this.targetId];
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		if (this.vertical) {
			switch (padStick.GetPadDirection()) {
			case PadStick.PadDirection.UP:
				if (this.targetId < this.targets.Length - 1) {
					this.targetId++;
				}
				break;
			case PadStick.PadDirection.DOWN:
				if (this.targetId > 0) {
					this.targetId--;
				}
				break;
			}
		} else {
			switch (padStick.GetPadDirection()) {
			case PadStick.PadDirection.LEFT:
				if (this.targetId > 0) {
					this.targetId--;
				}
				break;
			case PadStick.PadDirection.RIGHT:
				if (this.targetId < this.targets.Length - 1) {
					this.targetId++;
				}
				break;
			}
		}
	}

	public override IEnumerator<AbstractPadInteractive> GetEnumerator() {
		yield return null;
	}

	public override Vector3 GetCursorPosition() {
		float target = this.targets[this.targetId % this.targets.Length];
		// Each call covers deltaTime*10 of the remaining gap: at 60 fps that is about 0.17, so
		// easing from 0 toward 100 reaches about 16.7 on the first call.
		this.targetSmooth = Mathf.Lerp(this.targetSmooth, target, Time.deltaTime * 10F);
		if (this.vertical) {
			return new Vector3(0, this.targetSmooth, 0);
		}
		return new Vector3(this.targetSmooth, 0, 0);
	}

	public override Vector3 MoveDirection(Vector3 center) {
		return Vector3.zero;
	}

	public override bool IsOnAnimation() {
		// The element counts as animating until it is within 10 units of its target.
		return Mathf.Abs(this.targets[this.targetId % this.targets.Length] - this.targetSmooth) >= 10F;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		return new AbstractPadInteractive[0];
	}

}

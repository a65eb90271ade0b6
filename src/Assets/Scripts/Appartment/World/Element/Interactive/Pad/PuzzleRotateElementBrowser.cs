/*
 * Steps a puzzle element through evenly spaced values, targetThreshold times targetId, on one axis
 * or on both at once when diagonal is set. The pad changes targetId, GetCursorPosition eases
 * targetSmooth toward that value by deltaTime*10 of the gap per call, and IsOnAnimation reports
 * whether it is still 10 or more units away.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzleRotateElementBrowser : AbstractPuzzleDragBrowser {
	private bool vertical;
	private bool diagonal;
	private float targetThreshold;
	private int targetId;
	private int maxTarget;
	private float targetSmooth;

	public PuzzleRotateElementBrowser(bool newVertical, bool newDiagonal, DragableUI newDragable, int newTargetId, float newTargetThreshold, int newMaxTarget, int puzzleElementId) : base(puzzleElementId, newDragable) {
		this.vertical = newVertical;
		this.diagonal = newDiagonal;
		this.targetThreshold = newTargetThreshold;
		this.targetId = newTargetId;
		this.targetSmooth = this.targetThreshold * this.targetId;
		this.maxTarget = newMaxTarget;
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		// Vertical or diagonal reacts to UP and DOWN, horizontal or diagonal to LEFT and RIGHT. A
		// negative threshold flips the step so the shown value still rises on UP or RIGHT: with
		// threshold -90, UP moves targetId from 1 to 0 and the value from -90 to 0.
		if (this.vertical || this.diagonal) {
			switch (padStick.GetPadDirection()) {
			case PadStick.PadDirection.UP:
				if (this.targetThreshold > 0F) {
					this.targetId++;
				} else {
					this.targetId--;
				}
				break;
			case PadStick.PadDirection.DOWN:
				if (this.targetThreshold > 0F) {
					this.targetId--;
				} else {
					this.targetId++;
				}
				break;
			}
		}
		if (!this.vertical || this.diagonal) {
			switch (padStick.GetPadDirection()) {
			case PadStick.PadDirection.LEFT:
				if (this.targetThreshold > 0F) {
					this.targetId--;
				} else {
					this.targetId++;
				}
				break;
			case PadStick.PadDirection.RIGHT:
				if (this.targetThreshold > 0F) {
					this.targetId++;
				} else {
					this.targetId--;
				}
				break;
			}
		}
		// Only a positive maxTarget bounds the index, to 0..maxTarget inclusive; otherwise it can
		// rise or fall without limit.
		if (this.maxTarget > 0) {
			this.targetId = Mathf.Clamp(this.targetId, 0, this.maxTarget);
		}
	}

	public override IEnumerator<AbstractPadInteractive> GetEnumerator() {
		yield return null;
	}

	public override Vector3 GetCursorPosition() {
		float target = this.targetThreshold * this.targetId;
		this.targetSmooth = Mathf.Lerp(this.targetSmooth, target, Time.deltaTime * 10F);
		if (this.diagonal) {
			return new Vector3(this.targetSmooth, this.targetSmooth, 0);
		} else if (this.vertical) {
			return new Vector3(0, this.targetSmooth, 0);
		}
		return new Vector3(this.targetSmooth, 0, 0);
	}

	public override Vector3 MoveDirection(Vector3 center) {
		return Vector3.zero;
	}

	public override bool IsOnAnimation() {
		return Mathf.Abs(this.targetThreshold * this.targetId - this.targetSmooth) >= 10F;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		return new AbstractPadInteractive[0];
	}
}

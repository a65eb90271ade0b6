using UnityEngine;
using System.Collections.Generic;

public class DragInteractiveBrowser : AbstractPadInteractiveBrowser {
	private DragInteractive dragInteractive;
	private int initialState;
	private int currentState;

	public DragInteractiveBrowser(DragInteractive newDragInteractive, int interactiveId) : base(interactiveId.ToString()) {
		this.dragInteractive = newDragInteractive;
		// -1 means the first state has not been captured yet. The first usable update records it
		// as the reference for MoveDirection.
		this.initialState = -1;
		this.currentState = -1;
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		if (!isCursorOff && this.dragInteractive.CanBeUsedByPlayer()) {
			selected = this.dragInteractive;
			if (this.initialState < 0) {
				this.initialState = this.dragInteractive.GetNextState();
				this.currentState = this.initialState;
			} else {
				this.currentState = this.dragInteractive.GetNextState();
			}
			PadStick.PadDirection direction = padStick.GetPadDirection();
			// verticalForPad picks which stick axis changes the state. MoveDirection uses the
			// separate vertical flag to choose the world axis.
			if (this.dragInteractive.verticalForPad) {
				if (direction == PadStick.PadDirection.UP) {
					this.currentState++;
					this.PlaySound();
				} else if (direction == PadStick.PadDirection.DOWN) {
					this.currentState--;
					this.PlaySound();
				}
			} else {
				if (direction == PadStick.PadDirection.LEFT) {
					this.currentState--;
					this.PlaySound();
				} else if (direction == PadStick.PadDirection.RIGHT) {
					this.currentState++;
					this.PlaySound();
				}
			}
		} else {
			selected = null;
		}
	}

	private void PlaySound() {
		// When we enter Update, the new state is stored in currentState. If we didn't change the state since the last Update,
		//   currentState (updated) and nextState (previous Update) got the same value, so we don't have to play de sound.
		// When this situation (`=`) happens, it means that something went wrong on the interaction (for example if it's
		//   target interaction (like on the radio interaction) is just before a disabled interaction.
		this.dragInteractive.CanBeUsedByPlayer();
		if (this.currentState == this.dragInteractive.GetNextState()) {
			GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
		}
	}

	public override IEnumerator<AbstractPadInteractive> GetEnumerator() {
		yield return this.dragInteractive;
	}

	public override Vector3 GetCursorPosition() {
		return GameController.GetInstance().padPointer.GetCursorPosition();
	}

	public override Vector3 MoveDirection(Vector3 center) {
		Vector3 direction;
		// Displacement is steps from the initial state times scale. For example, offset 2 with
		// scale 0.5 on a horizontal drag gives 1 unit along Vector3.left.
		int offset = this.currentState - initialState;
		if (offset == 0) {
			direction = Vector3.zero;
		} else if(this.dragInteractive.vertical) {
			if(offset > 0) {
				direction = Vector3.back;
			} else {
				direction = Vector3.forward;
			}
		} else {
			if(offset > 0) {
				direction = Vector3.left;
			} else {
				direction = Vector3.right;
			}
		}
		return Mathf.Abs(offset) * this.dragInteractive.scale * direction;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		return new AbstractPadInteractive[0];
	}

}

/*
 * Lets the pad step up and down through a fixed list of interactives, kept from the constructor's
 * array only if the player could use them at construction time. The cursor index is the only
 * changing state and is clamped after each move, so the selection stops at both ends instead of
 * wrapping.
 */
using UnityEngine;
using System.Collections.Generic;

public class PnjInteractiveBrowser : AbstractPadInteractiveBrowser {
	private AbstractInteractive pnj;
	private int cursorPosition;
	protected AbstractPadInteractive[] interactives;


	public PnjInteractiveBrowser(string id, AbstractInteractive newPnj, AbstractPadInteractive[] additionnalPadInteractives) : base(id) {
		List<AbstractPadInteractive> padInteractives = new List<AbstractPadInteractive>();
		this.pnj = null;
		if (this.pnj == null) {
			this.cursorPosition = 0;
		} else {
			this.cursorPosition = additionnalPadInteractives.Length;
		}

		foreach (AbstractPadInteractive padInteract in additionnalPadInteractives) {
			if (padInteract.CanBeUsedByPlayer()) {
				padInteractives.Add(padInteract);
			}
		}

		this.interactives = padInteractives.ToArray();
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		PadStick.PadDirection direction = padStick.GetPadDirection();
		// DOWN moves to the next entry and UP to the previous one.
		if (direction == PadStick.PadDirection.DOWN) {
			this.cursorPosition++;
		} else if (direction == PadStick.PadDirection.UP) {
			this.cursorPosition--;
		}
		if (this.pnj == null) {
			// Without a pnj the index stays inside the list; with one, index Length is an extra
			// slot that selects the pnj. On an empty list the clamp to 0..-1 yields -1, but the
			// check below then gives a null selection.
			this.cursorPosition = Mathf.Clamp(this.cursorPosition, 0, this.interactives.Length - 1);
		} else {
			this.cursorPosition = Mathf.Clamp(this.cursorPosition, 0, this.interactives.Length);
		}
		if (this.pnj != null || this.interactives.Length != 0) {
			if (this.cursorPosition == this.interactives.Length) {
				selected = this.pnj;
			} else {
				selected = this.interactives[this.cursorPosition];
			}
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
		return new AbstractPadInteractive[0];
	}

}

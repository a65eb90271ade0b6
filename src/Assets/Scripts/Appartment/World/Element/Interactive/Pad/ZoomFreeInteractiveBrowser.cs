/*
 * Moves the pad selection between a fixed set of interactives by screen direction, starting from
 * an optional initial one. SearchInitialPadInteractive sets index i to the initial interactive, or
 * to 0 while dropping the initial one when it is missing. On each update a missing or unusable
 * selection is restored from i, then from the initial interactive, then from the usable one
 * nearest the player; a valid selection only changes while the stick is on action, toward the
 * nearest candidate inside a widening cone.
 */
using UnityEngine;
using System.Collections.Generic;

public class ZoomFreeInteractiveBrowser : AbstractPadInteractiveBrowser {
	private AbstractPadInteractive[] interactives;
	private AbstractPadInteractive initialPadInteractive;
	private int i;

	public ZoomFreeInteractiveBrowser(MonoBehaviour newInitialPadInteractive, PadInteractiveBrowserLine additionnalPadInteractive, int interactiveId) : base(interactiveId.ToString()) {
		List<AbstractPadInteractive> padInteractives = new List<AbstractPadInteractive>();

		// Entries that are null or lack a pad interactive component are dropped, so indices refer
		// to the filtered array.
		foreach (MonoBehaviour monoInteractive in additionnalPadInteractive.interactive) {
			AbstractPadInteractive padInteract = AbstractPadInteractiveBrowser.GetPadInteractiveFromMono(monoInteractive);
			if (padInteract != null) {
				padInteractives.Add(padInteract);
			}
		}

		this.interactives = padInteractives.ToArray();
		this.initialPadInteractive = AbstractPadInteractiveBrowser.GetPadInteractiveFromMono(newInitialPadInteractive);
		this.SearchInitialPadInteractive();
	}

	public ZoomFreeInteractiveBrowser(AbstractPadInteractive newInitialPadInteractive, AbstractPadInteractive[] newInteractiveLine, int interactiveId) : base(interactiveId.ToString()) {
		this.interactives = newInteractiveLine;
		this.initialPadInteractive = newInitialPadInteractive;
		this.SearchInitialPadInteractive();
	}

	private void SearchInitialPadInteractive() {
		bool foundInInteractives = false;
		if (this.initialPadInteractive != null) {
			// Matching goes by instance id; the loop leaves i at the match, and a miss is reset to
			// 0 below.
			for (this.i = 0; this.i < this.interactives.Length; this.i++) {
				if (this.interactives[this.i].GetInstanceId() == this.initialPadInteractive.GetInstanceId()) {
					foundInInteractives = true;
					break;
				}
			}
		}
		if (!foundInInteractives) {
			this.i = 0;
			this.initialPadInteractive = null;
		}
	}

	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		if ((this.interactives == null || this.interactives.Length == 0) || isCursorOff) {
			selected = null;
			return;
		}
		bool changement = false;
		if (selected == null || !AbstractPadInteractiveBrowser.InteractiveCanBeUsed(selected, mainCamera)) {
			if (this.i < this.interactives.Length && AbstractPadInteractiveBrowser.InteractiveCanBeUsed(this.interactives[this.i], mainCamera)) {
				changement = true;
			} else if (this.initialPadInteractive != null && AbstractPadInteractiveBrowser.InteractiveCanBeUsed(this.initialPadInteractive, mainCamera)) {
				this.SearchInitialPadInteractive();
				changement = true;
			} else {
				// Fallback: the usable interactive with the smallest 2D distance to the player's
				// character; if none is usable, changement stays false and selected remains as
				// passed in.
				Vector3 hendrixPosition = GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position;
				float minDistance = float.MaxValue;
				for (int j = 0; j < this.interactives.Length; j++) {
					float distance = Utils.Distance2D(hendrixPosition, this.interactives[j].GetCursorWorldPosition());
					if (AbstractPadInteractiveBrowser.InteractiveCanBeUsed(this.interactives[j], mainCamera) && distance < minDistance) {
						this.i = j;
						minDistance = distance;
						changement = true;
					}
				}
			}
		} else if (padStick.IsOnAction()) {
			Vector3 selectedScreenPosition = selected.GetCursorScreenPosition(mainCamera);
			float[] angles = new float[this.interactives.Length];
			float[] distances = new float[this.interactives.Length];
			float minDistance = float.MaxValue;
			// The current index is skipped, and skipped or unusable entries get -1 so the later
			// passes ignore them.
			int skipIndex = this.i;
			for (int j = 0; j < this.interactives.Length; j++) {
				if (skipIndex != j && AbstractPadInteractiveBrowser.InteractiveCanBeUsed(this.interactives[j], mainCamera)) {
					Vector3 candidateScreenPosition = this.interactives[j].GetCursorScreenPosition(mainCamera);
					angles[j] = Vector2.Angle(padStick.GetAxis(), candidateScreenPosition - selectedScreenPosition);
					distances[j] = Vector2.Distance(candidateScreenPosition, selectedScreenPosition);
					// The first pass keeps candidates within 45 degrees of the stick, nearest on
					// screen first; the Vector2 conversion drops the depth component of the screen
					// points.
					if (angles[j] < 45 && distances[j] < minDistance) {
						this.i = j;
						changement = true;
						minDistance = distances[j];
					}
				} else {
					angles[j] = -1;
					distances[j] = -1;
				}
			}
			// The 60 and then 90 degree passes only run when the narrower cone found nothing, so a
			// candidate at 50 degrees wins over a nearer one at 80. minDistance is still
			// float.MaxValue here because no earlier pass matched.
			if (!changement) {
				for (int j = 0; j < this.interactives.Length; j++) {
					if (angles[j] >= 0 && angles[j] < 60) {
						if (distances[j] < minDistance) {
							this.i = j;
							changement = true;
							minDistance = distances[j];
						}
					}
				}
			}
			if (!changement) {
				for (int j = 0; j < this.interactives.Length; j++) {
					if (angles[j] >= 0 && distances[j] < minDistance && angles[j] < 90) {
						this.i = j;
						changement = true;
						minDistance = distances[j];
					}
				}
			}
		}
		// Without a change the ref parameter is left as it was, keeping the current selection.
		if (changement) {
			selected = this.interactives[this.i];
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
			if (padInteract.CanBeUsedByPlayer()) {
				interactives.Add(padInteract);
			}
		}
		return interactives.ToArray();
	}

}

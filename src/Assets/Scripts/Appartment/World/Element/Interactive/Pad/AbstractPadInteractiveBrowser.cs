/*
 * Defines the shared contract for pad browsers: each subclass turns pad stick input into a
 * selected interactive through UpdateSelectedInteractive, enumerates its candidates, and reports a
 * cursor position, a move offset and radar entries. The static helpers gather the current place's
 * usable interactives and apply the usability test that subclasses reuse when filtering candidates
 * or revalidating a selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractPadInteractiveBrowser : IEnumerable<AbstractPadInteractive> {
	private string browserId;

	public abstract void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff);

	public abstract IEnumerator<AbstractPadInteractive> GetEnumerator();

 	public abstract Vector3 GetCursorPosition();

	public abstract Vector3 MoveDirection(Vector3 center);

	public abstract AbstractPadInteractive[] GetRadarInteractives();

	protected AbstractPadInteractiveBrowser(string newBrowserId) {
		this.browserId = newBrowserId;
	}

	/// <summary>
	/// Checks that a previously chosen interactive still passes the usability test and is still
	/// among this browser's candidates; matching goes by GetInstanceId rather than by reference.
	/// </summary>
	public bool IsInteractiveAlwaysAvailable(AbstractPadInteractive selected, Camera mainCamera) {
		if (AbstractPadInteractiveBrowser.InteractiveCanBeUsed(selected, mainCamera)) {
			foreach (AbstractPadInteractive padInteract in this) {
				if (padInteract.GetInstanceId() == selected.GetInstanceId()) {
					return true;
				}
			}
		}
		return false;
	}

	// Return null if the interactive is not a PadInteractive ou doesn't exist
	public static AbstractPadInteractive GetPadInteractiveFromMono(MonoBehaviour mono) {
		if (mono == null) {
			return null;
		}
		// Tries AbstractInteractive first and falls back to LookRune; a null mono or one with
		// neither component gives null.
		AbstractPadInteractive padTarget = mono.GetComponent<AbstractInteractive>();
		if (padTarget == null) {
			padTarget = mono.GetComponent<LookRune>();
		}
		return padTarget;
	}

	public static List<AbstractPadInteractive> GetAvailableInteractives() {
		GameController controller = GameController.GetInstance();
		Camera mainCamera = controller.GetCameraController().GetCamera();
		Place place = controller.GetPlaceController().GetCurrentPlace();
		List<AbstractPadInteractive> interactives = new List<AbstractPadInteractive>();
		// Each source has its own filter: regular interactives and pad look runes pass the full
		// usability test, stateless actions only need CanBeUsedByPlayer with no visibility check,
		// and a closed portal is replaced by its interactionIfClosed when one is set.
		foreach (AbstractInteractive interactive in place.allInteractives) {
			if (InteractiveCanBeUsed(interactive, mainCamera)) {
				interactives.Add(interactive);
			}
		}
		foreach (StatelessActionInteractive interactive in place.GetStatelessActionInteractives()) {
			if (interactive.CanBeUsedByPlayer()) {
				interactives.Add(interactive);
			}
		}
		foreach (Portal portal in place.portals) {
			if (portal.IsOpen()) {
				interactives.Add(portal);
			} else if (portal.interactionIfClosed != null) {
				interactives.Add(portal.interactionIfClosed);
			}
		}
		foreach (PadLookRune runeTarget in place.padLookRunes) {
			if (InteractiveCanBeUsed(runeTarget, mainCamera)) {
				interactives.Add(runeTarget);
			}
		}
		return interactives;
	}

	public static bool InteractiveCanBeUsed(AbstractPadInteractive interactive, Camera mainCamera) {
		PNJ pnj = interactive.GetFollowable();
		// An interactive qualifies if the player can use it or it carries a followable PNJ, it is
		// active, and it either opts out of the visibility test or its cursor point is seen by the
		// camera.
		if (interactive.CanBeUsedByPlayer() || (pnj != null && pnj.FollowableByPlayer())) {
			if (interactive.IsActivate()) {
				if (interactive.SkipSeenTest() || Utils.IsSeen(interactive.GetCursorWorldPosition(),
							     interactive.GetCursorScreenPosition(mainCamera), mainCamera)) {
					return true;
				}
			}
		}
		return false;
	}

	public string GetBrowserId() {
		return this.browserId;
	}

	IEnumerator IEnumerable.GetEnumerator() {
		return this.GetEnumerator();
	}

	[Serializable]
	public class PadInteractiveBrowserLine {
		public MonoBehaviour[] interactive;

		public PadInteractiveBrowserLine() {
			this.interactive = new MonoBehaviour[1];
		}
	}

}

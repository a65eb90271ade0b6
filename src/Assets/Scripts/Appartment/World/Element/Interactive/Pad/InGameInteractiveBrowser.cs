/*
 * Picks the interactive the player's character points at during normal play. RefreshBrowser
 * snapshots the place's usable interactives and forgets the remembered previous selection once it
 * is no longer available; UpdateSelectedInteractive then scores each snapshot entry against the
 * stick or facing direction and remembers the winner for the next call. The interactives array is
 * only filled by RefreshBrowser, so it has to run before updating, enumerating or reading radar
 * entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class InGameInteractiveBrowser : AbstractPadInteractiveBrowser {
	private AbstractPadInteractive previous;
	protected AbstractPadInteractive[] interactives;

	public InGameInteractiveBrowser() : base("PAD") {
		this.previous = null;
	}

	public void RefreshBrowser() {
		Camera mainCamera = GameController.GetInstance().GetCameraController().GetCamera();
		this.interactives = AbstractPadInteractiveBrowser.GetAvailableInteractives().ToArray();
		if (this.previous != null) {
			if (!this.IsInteractiveAlwaysAvailable(this.previous, mainCamera)) {
				this.previous = null;
			}
		}
	}


	public override void UpdateSelectedInteractive(ref AbstractPadInteractive selected, PadStick padStick, Camera mainCamera, bool isCursorOff) {
		if (isCursorOff) {
			selected = null;
			this.previous = selected;
			return;
		}
		InputsController inputController = GameController.GetInstance().GetInputsController();
		HumanoidMove hendrix = GameController.GetInstance().GetPlayerController().GetHumanoid();
		Vector3 hendrixPos = hendrix.transform.position;
		Vector3 force;
		float minAngle = Mathf.Infinity;
		int maxLifePriority = int.MaxValue;

		// A stick push above 0.3 steers the search; below it, a character standing still on a
		// cover spot returns early and keeps both selected and previous untouched, otherwise the
		// character's facing direction is used.
		if (inputController.GetStickForce() > 0.3F) {
			force = Utils.To3D(inputController.GetStickDirection());
		} else if (!hendrix.IsMoving() && hendrix.GetCurrentSpot().IsCover()) {
			return;
		} else {
			force = hendrix.transform.forward;
		}
		selected = null;
		foreach (AbstractPadInteractive interactive in this.interactives) {
			int interactivePriority;
			float angle = interactive.GetInteractionOffset(hendrixPos, force, out interactivePriority, this.previous != null && interactive.GetInstanceId() == this.previous.GetInstanceId(), hendrix.GetCurrentSpot().IsCover());
			// A negative priority or angle excludes a candidate. Lower priority wins outright and
			// only ties are settled by the smaller angle, so priority 1 at angle 10 loses to
			// priority 0 at angle 40.
			if (interactivePriority >= 0 && angle >= 0.0F) {
				if ((angle < minAngle && interactivePriority == maxLifePriority) || interactivePriority < maxLifePriority) {
					maxLifePriority = interactivePriority;
					minAngle = angle;
					selected = interactive;
				}
			}
		}
		this.previous = selected;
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
		List<AbstractPadInteractive> padInteractives = new List<AbstractPadInteractive>();
		foreach (AbstractPadInteractive padInteractive in this.interactives) {
			if (padInteractive.InRadar()) {
				padInteractives.Add(padInteractive);
			}
		}
		return padInteractives.ToArray();
	}

	/// <summary>
	/// Unlike GetRadarInteractives, this queries the place afresh instead of using a snapshot, and
	/// leaves out current by instance id.
	/// </summary>
	public static AbstractPadInteractive[] GetDefaultRadarInteractives(AbstractPadInteractive current = null) {
		List<AbstractPadInteractive> padInteractives = new List<AbstractPadInteractive>();
		foreach (AbstractPadInteractive padInteractive in AbstractPadInteractiveBrowser.GetAvailableInteractives()) {
			if (current == null || current.GetInstanceId() != padInteractive.GetInstanceId()) {
				if (padInteractive.InRadar()) {
					padInteractives.Add(padInteractive);	
				}
			}
		}
		return padInteractives.ToArray();
	}
}

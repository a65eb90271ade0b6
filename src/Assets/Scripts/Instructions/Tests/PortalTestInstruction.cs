using System.Collections.Generic;
using UnityEngine;

/* This script is a AbstractTestInstruction class that will take a portal */
public class PortalTestInstruction : AbstractTestInstruction {
	/// <summary>
	/// PortalLoader only locates the portal; the Portal itself is searched again on each use, in
	/// the current place.
	/// </summary>
	PortalLoader portal;

	bool finish;
	
	/* Constructor
	 * @param newPortal, the portal used for the instruction
	*/
	public PortalTestInstruction(PortalLoader newPortal) : base () {
		portal = newPortal;

		finish = false;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		return finish;
	}

	/// <summary>
	/// The humanoid must not be null: its current spot is read directly.
	/// </summary>
	public override bool CanChangeAction(HumanoidMove humanoid) {
		return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
	}

	public override AbstractSpot GetSpot(HumanoidMove humanoid) {
		// Search the portal in the current place
		Portal sourcePortal = portal.SearchPortal();
		// Get the interaction for portal is closed if needed
		if (!sourcePortal.IsOpen() && sourcePortal.interactionIfClosed != null) {
			return sourcePortal.interactionIfClosed.GetNewInteractionSpot(humanoid);
		}
		// Get the exit portal
		return new WalkSpot(sourcePortal.GetExit(false), humanoid, false, true);
	}

	public override AbstractInteractive GetInteractive() {
		return null;
	}

	public override OverableUI GetUI() {
		return null;
	}

	public override Vector3 GetClicPosition(HumanoidMove humanoid) {
		if (humanoid == null) {
			return Vector3.zero;
		}
		return humanoid.transform.position;
	}

	public override void CheckPrerequisite(List<AbstractTestInstruction.TestError> errorStack) {
		PlaceId currentPlace = GameController.GetInstance().GetPlaceController().GetGameSave().GetCurrentPlaceId();
		// Check current place
		if (currentPlace.level != portal.level || currentPlace.id != portal.placeId) {
			errorStack.Add(new AbstractTestInstruction.TestError("Unvalid Place", currentPlace.level + "_" + currentPlace.id, portal.level + "_" + portal.placeId));
			return;
		}
		// Check if portal use interaction when closed
		Portal sourcePortal = portal.SearchPortal();
		// A closed portal with no interaction cannot be crossed, so it is reported as closed
		// (current false, expected true).
		if (!sourcePortal.IsOpen() && sourcePortal.interactionIfClosed == null) {
			errorStack.Add(new AbstractTestInstruction.TestError("Portal " + sourcePortal.name + " is closed", false.ToString(), true.ToString()));
		}
	}

	public override bool CheckErrorStack(List<AbstractTestInstruction.TestError> errorStack) { 
		return false;
	}

	/// <summary>
	/// A single click ends this instruction.
	/// </summary>
	public override void Next() {
		finish = true;
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		return parentTimeScaleMax;
	}

	public override void Loop(AbstractTestInstruction testParent) {}
}

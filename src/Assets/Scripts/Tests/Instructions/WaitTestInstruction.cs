/*
 * Holds the test for a span of scaled game time. Loop counts timeLeft down by Time.deltaTime while
 * this is the current step. The step ends only once Next has been called and the countdown has run
 * out.
 */
using System.Collections.Generic;
using UnityEngine;

/* This script is a AbstractTestInstruction class that will wait a time */
public class WaitTestInstruction : AbstractTestInstruction {
	float timeLeft;

	bool finish;

	/* Constructor
	 * @param newTime, the time to wait in seconds
	*/
	public WaitTestInstruction(float newTime) : base () {
		timeLeft = newTime;

		finish = false;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		// Both conditions are needed. A click that arrives early leaves the step in place, and the
		// parent's later Next calls end it once the time is up.
		return finish && timeLeft <= 0f;
	}

	public override bool CanChangeAction(HumanoidMove humanoid) {
		return GameController.GetInstance().GetJournal().IsClosed() && humanoid.GetCurrentSpot().IsFinishForTest();
	}

	public override AbstractSpot GetSpot(HumanoidMove humanoid) {
		return null;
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

	public override void CheckPrerequisite(List<AbstractTestInstruction.TestError> errorStack) {}

	public override bool CheckErrorStack(List<AbstractTestInstruction.TestError> errorStack) { 
		return false;
	}

	public override void Next() {
		finish = true;
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		return parentTimeScaleMax;
	}

	public override void Loop(AbstractTestInstruction testParent) {
		timeLeft -= Time.deltaTime;
	}
}

using System.Collections.Generic;
using UnityEngine;

/* This script is a AbstractTestInstruction class that will force the state all the random conditions */
public class RandomTestInstructions : AbstractTestInstruction {
	// The state that will be forced
	int state;

	bool isEnd;

	/* Constructor
	 * @param newState, the state that will be forced
	*/
	public RandomTestInstructions(int newState) : base () {
		state = newState;
		isEnd = false;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		return isEnd;
	}

	/// <summary>
	/// No precondition: it can act as soon as a click is possible.
	/// </summary>
	public override bool CanChangeAction(HumanoidMove humanoid) {
		return true;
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
		// The Vector2 converts to a zero Vector3.
		return new Vector2();
	}

	public override void CheckPrerequisite(List<AbstractTestInstruction.TestError> errorStack) {}

	public override bool CheckErrorStack(List<AbstractTestInstruction.TestError> errorStack) { 
		return false;
	}

	/// <summary>
	/// Applies only to RandomCondition objects active in the scene at click time, since
	/// FindObjectsOfType skips inactive ones. Ends after a single call.
	/// </summary>
	public override void Next() {
		RandomCondition[] conditions = GameObject.FindObjectsOfType<RandomCondition>();
		foreach (RandomCondition condition in conditions) {
			condition.ForceStateForTest(state);
		}
		isEnd = true;
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		return parentTimeScaleMax;
	}

	public override void Loop(AbstractTestInstruction testParent) {}
}

/*
 * Runs a test definition as an ordered list of child instructions, forwarding each query to the
 * child at the current step. A step advances only when Next leaves its child ended, and errors
 * jump straight past the last step. Ending either way logs the outcome; only the success path
 * compares or saves the step records, depending on the record mode.
 */
using System.Collections.Generic;
using UnityEngine;

public class TestInstructions : AbstractTestInstruction {
	// Store all instructions
	TestDefinition testDefinition;
	AbstractTestInstruction[] instructions;
	/// <summary>
	/// Index of the current child. Reaching instructions.Length means the test is over, and the
	/// forwarding methods must not be called after that.
	/// </summary>
	int step;
	string testName;

	// Store test record
	TestDefinition.TestRecord[] records;

	// Is tests record mode
	public TestLauncher.RecordMode recordMode;

	// Test step time
	float timeScaleMax;
	float time;
	float realTime;

	/* Constructor
	 * @param newTestDefinition, the test definition
	 * @param newRecordMode, is tests record mode
	*/
	public TestInstructions(TestDefinition newTestDefinition, TestLauncher.RecordMode newRecordMode) : base () {
		// Instructions
		testDefinition = newTestDefinition;
		records = new TestDefinition.TestRecord[testDefinition.items.Length];
		recordMode = newRecordMode;
		instructions = new AbstractTestInstruction[testDefinition.items.Length];
		for (int i = 0; i < testDefinition.items.Length; i++) {
			instructions[i] = AbstractTestInstruction.GetTestInstruction(testDefinition.items[i], recordMode);
		}
		step = 0;
		testName = testDefinition.name;
		// Time infos
		timeScaleMax = testDefinition.timeScaleMax;
		time = 0f;
		realTime = 0f;
	}

	/* Implementation of AbstractTestInstruction */
	public override bool IsEnd() {
		return step >= instructions.Length;
	}

	public override bool CanChangeAction(HumanoidMove humanoid) {
		return instructions[step].CanChangeAction(humanoid);
	}

	public override AbstractSpot GetSpot(HumanoidMove humanoid) {
		return instructions[step].GetSpot(humanoid);
	}

	public override AbstractInteractive GetInteractive() {
		return instructions[step].GetInteractive();
	}

	public override OverableUI GetUI() {
		return instructions[step].GetUI();
	}

	public override Vector3 GetClicPosition(HumanoidMove humanoid) {
		return instructions[step].GetClicPosition(humanoid);
	}

	public override void CheckPrerequisite(List<AbstractTestInstruction.TestError> errorStack) {
		instructions[step].CheckPrerequisite(errorStack);
	}

	public override bool CheckErrorStack(List<AbstractTestInstruction.TestError> errorStack) {
		if (errorStack.Count > 0) {
			// Test is a fail
			if (IsEnd() == false) {
				instructions[step].CheckErrorStack(errorStack); // Ask all others errors
			}
			foreach (AbstractTestInstruction.TestError testError in errorStack) {
				Debug.LogError(testError.message + " | Current:" + testError.currentValue + " | Expected:" + testError.expectedValue);
			}
			errorStack.Clear();
			Debug.LogError("Test " + testName + " Failed in " + FormatTime(time) + " at step " + (step + 1).ToString());
			// End
			step = instructions.Length;
			return true;
		}
		return false;
	}

	public override void Next() {
		if (!IsEnd()) {
			// Save records informations
			records[step] = TestDefinition.Record();
			instructions[step].Next();
			// Next
			if (instructions[step].IsEnd()) {
				step++;
			}
			// End test
			if (IsEnd()) {
				Debug.Log("Test " + testName + " Success in " + FormatTime(time) + " (Real time : " + FormatTime(realTime) + ")");
				// Save records only if record mode is used
				switch (recordMode) {
					case TestLauncher.RecordMode.CHECK:
						testDefinition.CompareRecord(records, testName);
						break;
					case TestLauncher.RecordMode.RECORD:
						testDefinition.SaveRecord(records);
						break;
				}
			}
		}
	}

	string FormatTime(float rawTime) {
		int time = (int) rawTime;
		if (time < 60) {
			return time.ToString() + "s";
		} else {
			// Truncates to whole seconds. For example, 125.7 gives 2m5s and 59.9 gives 59s.
			return (time / 60).ToString() + "m" + (time % 60).ToString() + "s";
		}
	}

	public override float GetTimeScaleMax(float parentTimeScaleMax) {
		if (IsEnd()) {
			return timeScaleMax;
		} else {
			// The caller's value is ignored; the definition's own limit is offered to the current
			// child, which may lower it.
			return instructions[step].GetTimeScaleMax(timeScaleMax);
		}
	}

	public override void Loop(AbstractTestInstruction testParent) {
		// Time.deltaTime is already scaled, so dividing by the scale accumulates unscaled seconds
		// in time and game seconds in realTime. At scale 4, a 0.02 s frame adds 0.02 to time and
		// 0.08 to realTime.
		time += Time.deltaTime / Time.timeScale;
		realTime += Time.deltaTime;
		// Lock to an instruction
		if (!IsEnd()) {
			instructions[step].Loop(this);
		}
	}
}

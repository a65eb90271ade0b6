/*
 * Drives a balance scale on which the player puts weights before pouring powder into a separate
 * melting puzzle. Weight clicks rebuild currentWeight from the weights that sit on the pan. A
 * start click hands that total to the one selected powder button, and if the pour succeeds it adds
 * one to the melting puzzle's state. Each interaction frame RefreshBalancePositions eases the pan,
 * arm and pointer toward the current weight, or drains the weight back to zero after a pour. The
 * light row mirrors the melting state, and IsEnd waits on forceQuit, which only UpdateLights(true)
 * sets.
 */
using UnityEngine;
public class TransmutationBalancePuzzle : AbstractPuzzle {

	//  ELEMENTS  

	public TransmutationBalanceButtonPuzzle[] buttons;
	/// <summary>
	/// UpdateWeight adds up the puzzleElementId of each weight on the pan, so a weight's id is also
	/// its mass. The browser and radar lists read weights[0] to weights[13] and buttons[0] to
	/// buttons[3], so these arrays need at least 14 and 4 entries.
	/// </summary>
	public TransmutationBalanceWeightPuzzle[] weights;
	public TransmutationBalanceStartPuzzle startButton;
	/// <summary>
	/// Sum of the element ids of the weights on the pan. While onShed is set it is drained toward 0
	/// instead.
	/// </summary>
	private int currentWeight;
	public TransmutationMeltingPuzzle melting;
	public LookInteractive lookMelting;
	public Transform pan;
	public Transform arm;
	public Transform pointer;
	public TransmutationBalanceLight[] lights;

	//  INIT  

	public override void Init (AbstractInteractive result) {
		SetState(0);
		foreach (TransmutationBalanceButtonPuzzle button in buttons)
			button.Init(this);
		foreach (TransmutationBalanceWeightPuzzle weight in weights)
			weight.Init(this);
		startButton.Init(this);
		InitSound();
		// Resume comes last because it calls into the buttons and weights, and a weight must have
		// stored its home parent and position in Init before it can be put back there.
		Resume();
	}

	public override void Resume () {
		foreach (TransmutationBalanceButtonPuzzle button in buttons) 
			button.Resume();
		foreach (TransmutationBalanceWeightPuzzle weight in weights)
			weight.Resume();
		// The weights were just taken off the pan, so zero matches them, and the forced refresh
		// snaps the scale to rest without easing.
		currentWeight = 0;
		forceQuit = false;
		RefreshBalancePositions(true);
		UpdateLights(false);
	}

	/// <summary>
	/// Set after a successful pour and cleared once the drain falls below zero.
	/// </summary>
	bool onShed;
	/// <summary>
	/// Only UpdateLights(true) sets this, once the melting puzzle shows 3 or more; IsEnd reads it.
	/// </summary>
	bool forceQuit;
	/// <summary>
	/// Turns currentWeight into pan, arm and pointer poses. With forcePosition the pose jumps
	/// straight to the target. Otherwise it moves at most Time.deltaTime per frame.
	/// </summary>
	private void RefreshBalancePositions(bool forcePosition) {
		if (onShed) {
			// The drain is cast to int on each frame, so at 60 fps it removes 8 units (0.0167 ×
			// 500 = 8.3).
			currentWeight -= (int)(Time.deltaTime * 500f);
			if (currentWeight<0) {
				currentWeight = 0;
				// A pour that is still running on any button stops when the drain ends.
				onShed = false;
				foreach (TransmutationBalanceButtonPuzzle button in buttons) 
					if (button.powder.IsOnAction())
						button.powder.StopPowder();
			}
		}
		// The full range is 1500 units: a weight of 750 gives 0.5, so the pan drops by 0.05, the
		// arm rises by 0.05 and the pointer turns to -13.5 degrees.
		float weightValue = currentWeight / 1500f;
		if (!onShed && !forcePosition) {
			// The pan's y is set to -0.1 × weightValue, so -y × 10 gives back the value shown last
			// frame.
			float currentRot = -pan.localPosition.y*10f;
			float maxRot = Time.deltaTime;
			float delta = weightValue - currentRot;
			// This clamp moves at most 1 unit per second, so going from empty to 1500 takes at
			// least one second. During a drain the clamp is skipped and the pan follows the
			// falling weight directly.
			if (delta > maxRot)
				weightValue = currentRot+maxRot;
			else if (delta < -maxRot)
				weightValue = currentRot-maxRot;
		}
		pan.localPosition = new Vector3(pan.localPosition.x, -0.1f*weightValue, pan.localPosition.z);
		arm.localPosition = new Vector3(arm.localPosition.x, 0.1f*weightValue, arm.localPosition.z);
		pointer.localEulerAngles = new Vector3(pointer.localEulerAngles.x, pointer.localEulerAngles.y, -27f*weightValue);
	}

	//  INTERACTION METHODS  

	public override void StartInteraction (HumanoidMove humanoid) {
		forceQuit = false;
	}

	//  EVENT METHODS  

	protected override void ResumePuzzleElementRunes() {
		LanguageController languageController = GameController.GetInstance().GetLanguageController();
		// Adds each rune's inscription to the language data of that inscription's language.
		foreach (LookRune rune in runes)
			languageController.GetLanguageData(rune.inscription.inscription.language).AddRunes(rune.inscription.inscription);
	}

	public override void StopInteraction (HumanoidMove humanoid) {}

	public override void LoopInteraction (HumanoidMove humanoid) {
		RefreshBalancePositions(false);
	}

	public override void PhysicLoop () {}

	public override bool OnAction () {
		// The puzzle counts as busy while any powder button or the start button's light puzzle is
		// busy.
		foreach (TransmutationBalanceButtonPuzzle button in buttons)
			if (button.IsOnAction())
				return true;
		return startButton.IsOnAction();
	}

	public override void OnZoomCut(HumanoidMove humanoid) {
		// Zoom cuts snap the scale so it never eases in across the camera change.
		RefreshBalancePositions(true);
	}

	public override void OnUnZoomCut(HumanoidMove humanoid) {
		RefreshBalancePositions(true);
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid) {}

	public override bool IsEnd () {
		return forceQuit && !IsOnAnimation();
	}

	public override void ClicOnElement (int elementId) {
		switch(elementId) {
		// Ids 0 to 3 are the powder buttons. Only one button may stay selected, so all the others
		// drop to state 0.
		case 0:
		case 1:
		case 2:
		case 3:
			foreach (TransmutationBalanceButtonPuzzle button in buttons)
				if (button.puzzleElementId!=elementId)
					button.ForceState(0);
			break;
		// A weight click sends -2. Id -3 takes the same path and just re-sums the weights.
		case -3:
		case -2:
			UpdateWeight();
			break;
		case -1:
			// The melting state counts the pours so far. Pouring is only allowed below 3 and with
			// a weight above zero.
			int lightOn = melting.GetState();
			bool launchPowder = false;
			UpdateWeight();
			if (lightOn<3 && currentWeight>0) {
				foreach (TransmutationBalanceButtonPuzzle button in buttons) 
					if (button.GetState()==1) {
						// Only the first button in state 1 is tried, because of the break. A
						// failed pour shows the error here, and launchPowder is still set so the
						// error does not fire a second time below.
						if (button.TryLaunchPowder(currentWeight)) {
							melting.SetState(lightOn+1);
							lookMelting.ForceState(melting.GetState(), false);
							melting.RefreshLights();
							onShed = true;
						} else {
							startButton.LaunchError();
							PlaySound(0);
						}
						launchPowder = true;
						break;
					}
			} 
			// This also covers the case where no button is selected, where the melting state is
			// already 3 or more, and where the pan is empty.
			if (!launchPowder) {
				startButton.LaunchError();
				PlaySound(0);
			}
			break;
		}
	}

	/// <summary>
	/// Light i is lit when i is below the melting state. A state of 2 lights entries 0 and 1 and
	/// turns the rest off.
	/// </summary>
	public void UpdateLights(bool tryForceQuit) {
		int lightOn = melting.GetState();
		for (int i=0; i<lights.Length; i++)
			lights[i].Display(lightOn>i);
		if (tryForceQuit && lightOn >= 3)
			forceQuit = true;
	}

	void UpdateWeight() {
		currentWeight = 0;
		foreach (TransmutationBalanceWeightPuzzle weight in weights)
			if (weight.GetState()>0)
				currentWeight += weight.puzzleElementId;
	}

	/// <summary>
	/// Replays an element change. -1 acts as a start click. Other negative ids map to a weight as
	/// -id - 2, so -2 is weights[0] and -15 is weights[13]; that toggle does not re-sum
	/// currentWeight. Ids 0 and up select the matching button with newState and reset the other
	/// buttons to 0.
	/// </summary>
	public override void ForceElementState (int elementId, int newState) {
		if (elementId==-1)
			ClicOnElement(-1);
		else if (elementId<0) {
			int weightId = -elementId-2;
			weights[weightId].SwitchState();
		} else foreach (TransmutationBalanceButtonPuzzle button in buttons)
			if (button.puzzleElementId==elementId)
				button.ForceState(newState);
			else button.ForceState(0);
	}

	//  ZOOM UI METHODS  

	public override bool ElementIsDisplayed(int elementId) {
		return true;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser (AbstractPadInteractiveBrowser previousBrowser) {
		// No browser is returned unless the zoom view is open. An earlier browser built for this
		// instance, whose id is this instance id as a string, is reused.
		if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
			return null;
		if (previousBrowser!=null)
			if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
				return previousBrowser;
		// The start button is the first element selected, followed by the 14 weights, the start
		// button and the four powder buttons.
		return new ZoomFreeInteractiveBrowser(startButton,
			new AbstractPadInteractive[] {	weights[0], weights[1], weights[2], weights[3], 
			weights[4], weights[5], weights[6], weights[7], weights[8], weights[9], weights[10], weights[11], weights[12], weights[13],
			startButton, buttons[0], buttons[1], buttons[2], buttons[3],}, GetInstanceID());
	}

	public override int GetNbState() {
		return 2;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		return ZoomInteractiveBrowser.GetDefaultRadarInteractives(
			new AbstractPadInteractive[] {	weights[0], weights[1], weights[2], weights[3], 
			weights[4], weights[5], weights[6], weights[7], weights[8], weights[9], weights[10], weights[11], weights[12], weights[13],
			startButton, buttons[0], buttons[1], buttons[2], buttons[3],});
	}

	protected override AbstractRuneTip[] GetRuneTips() {
		return null;
	}

	public override AbstractPadUI GetUIBrowser () {
		return null;
	}

	/// <summary>
	/// A lamp shown as a pair of objects, exactly one of which is active at a time.
	/// </summary>
	[System.Serializable]
	public class TransmutationBalanceLight {
		
		public GameObject lightOn;
		public GameObject lightOff;
		public void Display(bool isDisplayed) {
			lightOn.SetActive(isDisplayed);
			lightOff.SetActive(!isDisplayed);
		}
	}

}

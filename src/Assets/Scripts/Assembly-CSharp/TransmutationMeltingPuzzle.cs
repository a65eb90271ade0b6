/*
 * Runs the melting furnace that receives the balance puzzle's pours. Its state counts the pours,
 * and the balance puzzle raises it by one per successful pour, up to 3. Launching at 3 resets the
 * count and plays the alloy animation. It then works out from the weight indicators whether the
 * alloy is good, sets the alloy flags and arms needQuit. When the zoom closes, needQuit makes the
 * humanoid drop or pick up the alloy. Clearing resets the count and the indicators. Both paths
 * refresh the balance puzzle's light row.
 */
using UnityEngine;
public class TransmutationMeltingPuzzle : AbstractPuzzle {

	//  ELEMENTS  

	public TransmutationMeltingButtonPuzzle startButton;
	public TransmutationMeltingClearButtonPuzzle clearButton;
	public Animator lightAnimator;
	public Animator alliageAnimator;
	public InvisibleSwitch[] weightsIndicators;
	public InvisibleSwitch alliageFlag;
	public ExternalState alliageDoorFlag;
	public InvisibleSwitch goodAlliageFlag;
	public TransmutationBalancePuzzle balancePuzzle;

	//  INIT  

	public override void Init (AbstractInteractive result) {
		SetState(0);
		startButton.Init(this);
		clearButton.Init(this);
		InitSound();
		Resume();
	}

	public override void Resume () {
		waitAnimation = false;
		needQuit = false;
		RefreshLights();
	}

	/// <summary>
	/// waitAnimation is set on each click and cleared only by StopAnimation. needQuit lives from a
	/// successful launch until OnUnZoomEnd.
	/// </summary>
	bool waitAnimation;
	bool needQuit;

	//  INTERACTION METHODS  

	public override void StartInteraction (HumanoidMove humanoid) {
		needQuit=false;
	}

	//  EVENT METHODS  

	protected override void ResumePuzzleElementRunes() {
		GameController.GetInstance().GetLanguageController().GetLanguageData(startButton.lookRune.inscription.inscription.language).AddRunes(startButton.lookRune.inscription.inscription);
	}

	public override void StopInteraction (HumanoidMove humanoid) {}

	public override void LoopInteraction (HumanoidMove humanoid) {}

	public override void PhysicLoop () {}

	public override bool OnAction () {
		// Busy while a click's animation has not been acknowledged, or while the alloy animator's
		// current state has not finished its first play-through (normalizedTime below 1).
		return waitAnimation || alliageAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime<1f;
	}

	public override void OnZoomCut(HumanoidMove humanoid) {}

	/// <summary>
	/// Set on a successful launch when the alloy flag differed from the door flag. OnUnZoomEnd then
	/// picks a drop over a pick-up.
	/// </summary>
	bool needDropAlliage;
	public override void OnUnZoomCut(HumanoidMove humanoid) {
		if (needQuit)
			alliageAnimator.SetTrigger("Off");
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid) {
		if (needQuit) {
			if (needDropAlliage)
				humanoid.StartAction(HumanoidActionType.DROP_ALLIAGE, null, false);
			else humanoid.StartAction(HumanoidActionType.PICK_ALLIAGE, null, false);
			// Clearing needQuit here makes IsEnd false again and stops the action from starting
			// twice.
			needQuit = false;
		}
	}

	public override bool IsEnd () {
		// The puzzle only ends once a successful launch has set needQuit and every animation has
		// settled.
		return needQuit && !IsOnAction();
	}

	public override void ClicOnElement (int elementId) {
		switch(elementId) {
		case 0:
			waitAnimation = true;
			// Fewer than 3 pours gives the error animation and leaves the count as it is.
			if (GetState()<3) {
				lightAnimator.SetTrigger("Error");
				PlaySound(0);
			} else {
				bool goodAlliage = true;
				SetState(0);
				RefreshLights();
				lightAnimator.SetTrigger("Success");
				alliageAnimator.SetTrigger("Launch");
				PlaySound(1);
				needQuit = true;
				// Each indicator is read before it is forced off, so one indicator that is off
				// marks the alloy as bad. For example ON, ON, OFF gives a bad alloy, and
				// afterwards all three are off.
				foreach (InvisibleSwitch weight in weightsIndicators) {
					if (weight.GetState()==(int)SwitchStateBase.OFF)
						goodAlliage = false;
					weight.ForceState((int)SwitchStateBase.OFF, false);
				}
				// If the alloy flag does not match the door flag, it is first synced to the door
				// flag and the inventory is refreshed. The lines after that then set it once more
				// from the door flag.
				needDropAlliage = alliageFlag.GetState()!=alliageDoorFlag.GetState();
				if (needDropAlliage) {
					GameController c = GameController.GetInstance();
					alliageFlag.ForceState(alliageDoorFlag.GetState(), false);
					c.GetUIController().inventoryUI.RefreshItems(true, true, c.GetPlaceController().GetCurrentPlace());
				}
				// A door flag of 0 sets the alloy flag on; any other value sets it off.
				if (alliageDoorFlag.GetState()==0) alliageFlag.ForceState((int)SwitchStateBase.ON, false);
				else alliageFlag.ForceState((int)SwitchStateBase.OFF, false);
				if (goodAlliage) goodAlliageFlag.ForceState((int)SwitchStateBase.ON, false);
				else goodAlliageFlag.ForceState((int)SwitchStateBase.OFF, false);
			}
			// The count may have gone back to 0, so the balance lights are redrawn. Passing false
			// means this cannot set the balance puzzle's forceQuit.
			balancePuzzle.UpdateLights(false);
			break;
		case 1:
			// Clear empties the furnace: the count, the lights and every weight indicator are
			// reset, whatever the count was.
			SetState(0);
			RefreshLights();
			waitAnimation = true;
			lightAnimator.SetTrigger("Empty");
			PlaySound(2);
			foreach (InvisibleSwitch weight in weightsIndicators)
				weight.ForceState((int)SwitchStateBase.OFF, false);
			balancePuzzle.UpdateLights(false);
			break;
		}
	}

	public void RefreshLights() {
		// The animator's State integer holds the pour count, 0 to 3.
		lightAnimator.SetInteger("State", GetState());
	}

	public override void ForceElementState (int elementId, int newState) {
		// A forced change replays the click for that element and ignores newState.
		ClicOnElement(elementId);
	}

	//  ZOOM UI METHODS  

	public override bool ElementIsDisplayed(int elementId) {
		return true;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser (AbstractPadInteractiveBrowser previousBrowser) {
		// No browser is returned unless the zoom view is open. An earlier browser built for this
		// instance is reused.
		if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
			return null;
		if (previousBrowser!=null)
			if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
				return previousBrowser;
		// One row holding the start and clear buttons, with start selected first.
		return new ZoomInteractiveBrowser(startButton, new AbstractPadInteractive[][]{ new AbstractPadInteractive[]{startButton, clearButton} }, GetInstanceID());
	}

	public override int GetNbState() {
		return 2;
	}

	public override AbstractPadInteractive[] GetRadarInteractives() {
		return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[]{startButton, clearButton});
	}

	/// <summary>
	/// The only place in these files that clears waitAnimation, which OnAction waits on.
	/// </summary>
	public void StopAnimation() {
		waitAnimation = false;
	}

	protected override AbstractRuneTip[] GetRuneTips() {
		return null;
	}

	public override AbstractPadUI GetUIBrowser () {
		return null;
	}

}

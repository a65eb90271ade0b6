/*
 * Drives the foundry through states 0 to 3. The first zoom moves state 0 to 1, and a COUVERTS item
 * in the silver slot (MAIN) sets 2. Pressing the button at state 2 with the pump pumped launches
 * the metal, sets 3 and flags needQuit. IsEnd then waits for all action to finish, and the unzoom
 * starts PICK_LINGOT. Wrong actions play sound 0 and the error animation. Valve and pump are
 * ticked every interaction loop, and OnAction combines metal, valve and error animation activity.
 */
using System;
using System.Runtime;
using UnityEngine;

public class FoundryPuzzle : AbstractPuzzle
{
	public FoundryButtonPuzzle button;
	public FoundryMetalPuzzle metal;
	public FoundrySilverSlotPuzzle silver;
	public FoundryValvePuzzle valve;
	public FoundryPumpPuzzle pump;
	public Animator errorAnimator;
	public LookRune[] lookRunes;
	public LookInteractive look;

	private bool needQuit;

	//========================================================================
	public override void Init(AbstractInteractive result)
	{
		SetState(0);
		silver.Init(this);
		button.Init(this);
		valve.Init(this);
		pump.Init(this);
		InitSound();
		// Init ends with Resume so the lamps, valve and pump match the initial state.
		Resume();
	}

	public override void Resume()
	{
		needQuit = false;
		silver.Resume();
		valve.Resume();
		pump.Resume();
	}

	public override void StartInteraction(HumanoidMove humanoid)
	{
		needQuit = false;
	}

	protected override void ResumePuzzleElementRunes()
	{
		LanguageController languageController = GameController.GetInstance().GetLanguageController();
		foreach (LookRune lookRune in lookRunes)
		{
			languageController.GetLanguageData(lookRune.inscription.inscription.language).AddRunes(lookRune.inscription.inscription);
		}
	}

	public override void StopInteraction(HumanoidMove humanoid)
	{
	}

	public override void LoopInteraction(HumanoidMove humanoid)
	{
		valve.Loop();
		pump.Loop();
	}

	public override void PhysicLoop()
	{
	}

	public override bool OnAction()
	{
		// The error animation counts as busy until its current state has played one full pass
		// (normalizedTime below 1).
		return metal.OnAction() || valve.OnAction() || errorAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
	}

	public override void OnZoomCut(HumanoidMove humanoid)
	{
		// Only the first zoom changes state, from 0 to 1. Later zooms keep state 2 or 3.
		if (GetState() == 0)
			SetState(1);
		silver.Resume();
		pump.Resume();
	}

	public override void OnUnZoomCut(HumanoidMove humanoid)
	{
		if (needQuit)
		{
			// The metal is stopped only after a successful launch.
			metal.Stop();
		}
		pump.Resume();
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid)
	{
		if (needQuit)
		{
			humanoid.StartAction(HumanoidActionType.PICK_LINGOT, null, false);
			// needQuit is cleared here so PICK_LINGOT starts only once per launch.
			needQuit = false;
		}
	}

	public override bool IsEnd()
	{
		return needQuit && !IsOnAction();
	}

	public override void ClicOnElement(int elementId)
	{
		switch (elementId)
		{
			// -1 is the error code the silver slot sends for a wrong item.
			case -1 :
				PlaySound(0);
				errorAnimator.SetTrigger("Error");
				break;

			case (int)FoundryPuzzleElements.MAIN :
				// MAIN acts only below state 2, so a second accepted item changes nothing.
				if (GetState() < 2)
				{
					GameController instance = GameController.GetInstance();

					PlaySound(2);
					SetState(2);
					look.ForceState(2, false);
					instance.GetUIController().inventoryUI.RefreshItems(true, false, instance.GetPlaceController().GetCurrentPlace());
					// Resume here switches the silver slot lamp on now that the state is 2.
					silver.Resume();
				}
				break;

			case (int)FoundryPuzzleElements.BUTTON :
				// For example, state 2 with the smoothed pump level at 130 launches. State 1, or a
				// level of 120, gives the error.
				if (GetState() == 2 && pump.IsPumped())
				{
					PlaySound(1);
					metal.Launch();
					needQuit = true;
					SetState(3);
					silver.Resume();
				}
				else
				{
					PlaySound(0);
					errorAnimator.SetTrigger("Error");
				}
				break;
		}
	}

	public override void ForceElementState(int elementId, int newState)
	{
		switch(elementId)
		{
			case (int)FoundryPuzzleElements.VALVE :
				valve.ForceTarget(newState);
				break;

			case (int)FoundryPuzzleElements.PUMP :
				pump.ForceLevelUp();
				break;

			// Any other id, including -1, MAIN and BUTTON, is replayed as a click so it can be
			// forced.
			default :
				ClicOnElement(elementId);
				break;
		}
	}

	public override bool ElementIsDisplayed(int elementId)
	{
		return true;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
			return null;

		// The previous browser is kept while it belongs to this same puzzle instance.
		if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
			return previousBrowser;

		return new ZoomFreeInteractiveBrowser(button, new AbstractPadInteractive[] { silver, valve, pump, button }, GetInstanceID());
	}

	public override int GetNbState()
	{
		return 4;
	}

	public override AbstractPadInteractive[] GetRadarInteractives()
	{
		return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] { silver, valve, pump, button });
	}

	protected override AbstractRuneTip[] GetRuneTips()
	{
		return null;
	}

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

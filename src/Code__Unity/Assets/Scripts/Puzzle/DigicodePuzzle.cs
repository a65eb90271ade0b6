/*
 * A four-step keypad. Each button click passes its element id to ClicOnElement, which advances a
 * progress counter while the ids match the static code in order and resets it on any mismatch.
 * Completing the code records state 1, swaps the lamps, plays sound 0 and sets forceQuit, which
 * IsEnd reports. On leaving the zoom, the character then looks at the door. Resume restores the
 * lamps from the saved state and clears the progress.
 */
using UnityEngine;

public class DigicodePuzzle : AbstractPuzzle 
{
	[System.Serializable]
	public class			CommandLight
	{
		public GameObject	on;
		public GameObject	off;

		/// <summary>
		/// on and off are set to opposite values, so exactly one of the pair is active afterwards.
		/// </summary>
		public void	SwitchOn(bool onSwitch)
		{
			on.SetActive(onSwitch);
			off.SetActive(!onSwitch);
		}
	}

	public DigicodeButtonPuzzle[]	buttons;
	public CommandLight				lightOn;
	public CommandLight				lightOff;
	public Transform				lookDoor;
	public InvisibleSwitch			pageSwitch;

	private static int[]			code = new int[4]{ 5, 0, 3, 9 };
	/// <summary>
	/// Progress through the code, from 0 to 4; this is separate from the saved puzzle state
	/// returned by GetState.
	/// </summary>
	private int						state;
	private bool					forceQuit;



	public override void			Init(AbstractInteractive result)
	{
		SetState(0);
		foreach (DigicodeButtonPuzzle but in buttons)
		{
			but.Init(this);
		}
		InitSound();
		Resume();
	}

	public override void			Resume()
	{
		lightOn.SwitchOn(GetState() > 0);
		lightOff.SwitchOn(GetState() == 0);
		state = 0;
		forceQuit = false;
	}

	public override void			StartInteraction(HumanoidMove humanoid)
	{
	}

	protected override void			ResumePuzzleElementRunes()
	{
		LanguageController		lan = GameController.GetInstance().GetLanguageController();
		foreach (DigicodeButtonPuzzle rune in buttons)
		{
			lan.GetLanguageData(rune.inscription.inscription.language).AddRunes(rune.inscription.inscription);
		}
	}

	public override void			StopInteraction(HumanoidMove humanoid)
	{
	}

	public override void			LoopInteraction(HumanoidMove humanoid)
	{
	}
	
	public override void			PhysicLoop()
	{
	}

	public override bool			OnAction()
	{
		return (false);
	}

	public override void			OnZoomCut(HumanoidMove humanoid)
	{
		forceQuit = false;
	}

	public override void			OnUnZoomCut(HumanoidMove humanoid)
	{
		if (forceQuit)
		{
			GameController.GetInstance().GetPlayerController().GetHumanoid().Look(lookDoor);
			forceQuit = false;
		}
		// Forced to 1 on every exit from the zoom, solved or not.
		pageSwitch.ForceState(1, false);
	}

	public override void			OnUnZoomEnd(HumanoidMove humanoid)
	{
	}

	public override bool			IsEnd()
	{
		return (forceQuit);
	}

	public override void			ClicOnElement(int elementId)
	{
		if (GetState() == 0 && state < 4)
		{
			if (code[state] == elementId)
			{
				state++;
				if (state == 4)
				{
					SetState(1);
					lightOn.SwitchOn(true);
					lightOff.SwitchOn(false);
					forceQuit = true;
					PlaySound(0);
				}
			}
			else
			{
				// A wrong id returns to the start without checking whether it matches the first
				// entry, so that click counts for nothing.
				state = 0;
			}
		}
	}

	public override void			ForceElementState(int elementId, int newState)
	{
		// newState is ignored; forcing an element acts exactly like a click.
		ClicOnElement(elementId);	
	}

	public override bool			ElementIsDisplayed(int elementId)
	{
		return (true);
	}

	public override AbstractPadInteractiveBrowser	GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
		{
			return (null);
		}
		if (previousBrowser != null)
		{
			if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
			{
				return (previousBrowser);
			}
		}
		return (new ZoomFreeInteractiveBrowser(buttons[0], buttons, GetInstanceID()));
	}

	public override int				GetNbState()
	{
		return (2);
	}

	public override AbstractPadInteractive[]	GetRadarInteractives()
	{
		return (ZoomInteractiveBrowser.GetDefaultRadarInteractives(buttons));
	}

	protected override AbstractRuneTip[]		GetRuneTips()
	{
		return (buttons);
	}

	public override AbstractPadUI				GetUIBrowser()
	{
		return (null);
	}
}

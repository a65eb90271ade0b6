/*
 * A control-panel puzzle with two dials, a lever and four buttons that must be set in a fixed
 * order while zoomed in. Each LoopInteraction call turns the elements into five on/off flags and
 * lights that many lamps through the animator's State integer. An out-of-order element or a
 * pressed forbidden button calls LaunchError, which blocks the checks through onAction until
 * ReinitButtons runs. The animator value doubles as the solution check: State 5 means solved.
 * Leaving the zoom records a solve as state 1; ReinitButtons then restores the solved layout, and
 * breaking that layout drops the state back to 0.
 */
using UnityEngine;

public class CommandPuzzle : AbstractPuzzle 
{
	public CommandVariatorPuzzle		variator1;
	public CommandVariatorPuzzle		variator2;
	public CommandSwitchPuzzle			switch1;
	public CommandButtonPuzzle[]		buttons;
	public LookRune[]					lookRunes;
	public Animator						lightAnimator;
	/// <summary>
	/// True from LaunchError until the next ReinitButtons. While it is set, the loop skips all
	/// checks, and the dials and lever neither highlight nor register hover.
	/// </summary>
	private bool						onAction;



	public override void				Init(AbstractInteractive result)
	{
		SetState(0);
		variator1.Init(this);
		variator2.Init(this);
		switch1.Init(this);
		foreach (CommandButtonPuzzle but in buttons)
		{
			but.Init(this);
		}
		InitSound();
	}

	public override void				Resume()
	{
		ReinitButtons();
	}

	public override void				StartInteraction(HumanoidMove humanoid)
	{
	}

	protected override void				ResumePuzzleElementRunes()
	{
		LanguageController		lan = GameController.GetInstance().GetLanguageController();
		foreach (LookRune rune in lookRunes)
		{
			lan.GetLanguageData(rune.inscription.inscription.language).AddRunes(rune.inscription.inscription);
		}
	}

	public override void				StopInteraction(HumanoidMove humanoid)
	{
	}

	public override void				LoopInteraction(HumanoidMove humanoid)
	{
		if (!onAction)
		{
			// buttons[1] and buttons[3] must stay unpressed; a state above 0 on either fails at
			// once.
			if (buttons[1].GetState() > 0 || buttons[3].GetState() > 0)
			{
				LaunchError();
			}
			else
			{
				// The flags follow the required order: buttons[0], lever, first dial, buttons[2],
				// second dial. ForceElementState uses the same ids, 0 to 4.
				bool[]			tab = new bool[5];
				int				nbCur = 0;
			
				tab[0] = buttons[0].GetState() == 1;
				tab[1] = switch1.GetInProgressDragTarget() == 1;
				tab[2] = variator1.GetInProgressDragTarget() == 1;
				tab[3] = buttons[2].GetState() == 1;
				tab[4] = variator2.GetInProgressDragTarget() == 1;

				if (tab[0])
				{
					nbCur = 1;
				}
				// The set flags must form an unbroken run from index 0, and nbCur becomes its
				// length. Example: flags T,T,T,F,F start nbCur at 1, set it to 3 at i=2 and find
				// no gap, so three lamps light. Flags T,F,T,F,F reach i=2, find flag 1 unset and
				// raise the error.
				for (int i = tab.Length - 1; i > 0; --i)
				{
					if (tab[i])
					{
						if (nbCur <= 1)
						{
							nbCur = i + 1;
						}
						if (!tab[i - 1])
						{
							LaunchError();
							nbCur = 0;
							break ;
						}
					}
				}

				lightAnimator.SetInteger("State", nbCur);
			}
		}
		// If the puzzle was solved earlier but is no longer in the solved layout, it reverts to
		// state 0 with sound 0.
		if (GetState() == 1 && !IsSolved())
		{
			SetState(0);
			PlaySound(0);
		}
	}

	private void						LaunchError()
	{
		GameController			instance = GameController.GetInstance();

		onAction = true;
		lightAnimator.SetTrigger("Error");
		lightAnimator.SetInteger("State", 0);
		instance.GetInputsController().ExitAllUI();
		PlaySound(1);
	}

	public void							StopAction()
	{
		SetState(0);
		ReinitButtons();
	}

	private void						ReinitButtons()
	{
		// At state 0 every element is cleared. At state 1 every element is put in the solved
		// layout and all five lamps are lit, which also keeps IsSolved true.
		if (GetState() == 0)
		{
			ResetPuzzle();	
		}
		else
		{
			variator1.ForceTarget(1);
			variator2.ForceTarget(1);
			switch1.ForceTarget(1);
			buttons[0].ForceState(1);
			buttons[1].ForceState(0);
			buttons[2].ForceState(1);
			buttons[3].ForceState(0);
			lightAnimator.SetInteger("State", 5);
		}
		onAction = false;
	}
	
	public override void				PhysicLoop()
	{
	}

	public override bool				OnAction()
	{
		return (onAction);
	}

	public override void				OnZoomCut(HumanoidMove humanoid)
	{
		ReinitButtons();
	}

	private void						ResetPuzzle()
	{
		variator1.ForceTarget(0);
		variator2.ForceTarget(0);
		switch1.ForceTarget(0);
		foreach (CommandButtonPuzzle bt in buttons)
		{
			bt.ForceState(0);
		}
		lightAnimator.SetInteger("State", 0);
	}

	public override void				OnUnZoomCut(HumanoidMove humanoid)
	{
		if (IsSolved())
		{
			SetState(1);
		}
		else
		{
			ResetPuzzle();
		}
	}

	public override void				OnUnZoomEnd(HumanoidMove humanoid)
	{
	}

	public override bool				IsEnd()
	{
		// True only while the lamps show the solved layout and the solve is not yet recorded,
		// which is between reaching five lamps and OnUnZoomCut.
		return (IsSolved() && GetState() == 0);
	}

	public override void				ClicOnElement(int elementId)
	{
	}

	public override void				ForceElementState(int elementId, int newState)
	{
		switch (elementId)
		{
			case 0:
				buttons[0].ForceState(newState);
				break ;
			case 1:
				switch1.ForceTarget(newState);
				break ;
			case 2: 
				variator1.ForceTarget(newState);
				break ;
			case 3:
				buttons[2].ForceState(newState);
				break ;
			case 4:
				variator2.ForceTarget(newState);
				break ;
		}
	}

	public override bool				ElementIsDisplayed(int elementId)
	{
		return true;
	}

	public bool							IsSolved()
	{
		return lightAnimator.GetInteger("State") == 5;
	}

	public void							SetSolved(bool isSolved)
	{
		if (isSolved)
		{
			SetState(1);
		}
		else
		{
			SetState(0);
		}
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
		// Needs at least four buttons and five look runes; the first dial gets focus first.
		return (new ZoomFreeInteractiveBrowser(variator1,
											   new AbstractPadInteractive[]{switch1,
															variator1,
															variator2,
															buttons[0],
															buttons[1],
															buttons[2],
															buttons[3],
															lookRunes[0],
															lookRunes[1],
															lookRunes[2],
															lookRunes[3],
															lookRunes[4]},
											   GetInstanceID()));
	}

	public override int					GetNbState()
	{
		return (2);
	}

	public override AbstractPadInteractive[]	GetRadarInteractives()
	{
		return (ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[]{switch1,
															variator1,
															variator2,
															buttons[0],
															buttons[1],
															buttons[2],
															buttons[3],
															lookRunes[0],
															lookRunes[1],
															lookRunes[2],
															lookRunes[3],
															lookRunes[4]}));
	}

	protected override AbstractRuneTip[]		GetRuneTips()
	{
		return (lookRunes);
	}

	public override AbstractPadUI				GetUIBrowser()
	{
		return (null);
	}
}

using UnityEngine; 

/// <summary>
/// Terminal puzzle solved by entering the solution inscription, or one of altSolutions, in the
/// shared VisiocodeUI.
/// </summary>
public class VisiocodePuzzle : AbstractPuzzle
{ 
	public LookInteractive lookVisiocode;
	public Inscription solution;
	public Inscription[] altSolutions;
	public Transform pivot;
	public GameObject fond;
	public bool unlockRunes;
	public bool needAnger;

	public GameObject back;
	public GameObject signal;
	public ActionInteractive endAction;

	float exitTimeLeft;

	bool needExit;
	bool needCutSound;

    // A init l'interactif
    public override void Init(AbstractInteractive result)
    {  
		SetState(0);
		InitSound();
    }

    // En cas de reprise
    public override void Resume()
    {
		GameController gameController = GameController.GetInstance();
		VisiocodeUI visioUI = gameController.GetUIController().GetVisiocodeUI();
			
		// The shared UI is moved to this puzzle's pivot on every resume.
		visioUI.transform.position = pivot.position;
		visioUI.transform.rotation = pivot.rotation;

		visioUI.Resume(true);
		needExit = false;

		fond.SetActive(true);
		back.SetActive(false);
		if(unlockRunes)
		{ 
			// When unlockRunes is set, the solution runes are taught on resume.
			gameController.GetLanguageController().GetLanguageData(solution.inscription.language).AddRunes(solution.inscription.runes);
		}

		signal.SetActive(GetState() == 0);

		exitTimeLeft = 0;
        needCutSound = false;
    }

    // SI besoin de débuter l'interaction
    public override void StartInteraction(HumanoidMove humanoid)
    {
		needExit = false;
		exitTimeLeft = 0;
    }

    // Résume les runes
    protected override void ResumePuzzleElementRunes()
    {
    }

    // SI besoin de fin l'interaction
    public override void StopInteraction(HumanoidMove humanoid)
    {
    }

    // En cas de Loop (A chaque frame pendant l'interaction)
    public override void LoopInteraction(HumanoidMove humanoid)
    {
		// Once exit is pending, this only counts down, and OnAction stays true until the countdown
		// ends.
		if(needExit)
		{ 
			if(exitTimeLeft >0)
			{ 
				exitTimeLeft -= Time.deltaTime;
			} 
			return;
		}
		else if(GetState() == 0)
		{ 
			GameController gameController = GameController.GetInstance();
		
      		// Polls the bubble's validity each frame while unsolved.
      		needExit  = gameController.GetUIController().GetVisiocodeUI().visiocodeLockUI.bulle.IsValid();

			if(needExit)
			{ 
				// With anger, the puzzle is solved at once and the view waits 2 seconds. Otherwise
				// it is solved in OnUnZoomEnd.
				if(needAnger)
				{
					SetState(1);
					lookVisiocode.ForceState(1);
					PlaySound(2);
					exitTimeLeft = 2f;
				}
				else
				{ 
					exitTimeLeft = 0;
				}
			}
		} 
    }

    // En cas de Loop de physique (A chaque frame de physique pendant l'interaction)
    public override void PhysicLoop()
    {
    }

    // Informe si l'interactif est en cours d'action (Doit empêcher le joueur de bouger et d'interagir avec d'autres interactifs)
    public override bool OnAction()
    {
		return GameController.GetInstance().GetUIController().GetVisiocodeUI().IsOnAnimation() || exitTimeLeft > 0;
    }

    // En cas de Zoom complet sur l'interactif
    public override void OnZoomCut(HumanoidMove humanoid)
    {
		fond.SetActive(false);
		back.SetActive(true);

		if(GetState() == 0)
		{ 
			GameController.GetInstance().GetUIController().GetVisiocodeUI().Open(solution, altSolutions, needAnger);
		}
		else
		{ 
			// A solved puzzle opens with no inscription, which shows the unlock panel.
			GameController.GetInstance().GetUIController().GetVisiocodeUI().Open(null,null, needAnger);
		}

		signal.SetActive(false);
		PlaySound(0);
        needCutSound = true;
    }

    // En cas de UnZoom Pré sur l'élément
    public override void OnUnZoomCut(HumanoidMove humanoid)
    { 
		fond.SetActive(true);
		back.SetActive(false);
		signal.SetActive(!needExit && GetState() == 0);

		if(endAction != null)
		{ 
			// The player is moved to endAction before the unzoom ends, either on exit or on a
			// solved anger puzzle.
			if(needExit || (needAnger && GetState() >0))
			{ 
				HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid(); 
			
				player.ChangePosition(endAction.transform.position, Utils.To2D(endAction.transform.forward), false);
				player.LookToward(-endAction.transform.forward); 
			}
		}

		if(needAnger && needExit)
		{
			// The state is already 1 here, so OnUnZoomEnd takes the anger branch and still
			// launches the cinematic.
			needExit = false;
		}

		// The closing sound plays only if OnZoomCut played the opening one.
		if(needCutSound)
		{
			PlaySound(1);
            needCutSound = false;
		}
    }

    // En cas de UnZoom Post sur l'élément
    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
		if(needExit)
		{ 
			SetState(1);
			lookVisiocode.ForceState(1);
			needExit = false;

			if(endAction != null)
			{ 
				GameController.GetInstance().GetPlayerController().LaunchCinematic(endAction);
			}
		} 
		else if(endAction != null && needAnger && GetState() >0)
		{
			GameController.GetInstance().GetPlayerController().LaunchCinematic(endAction);
		}
	}

    // SI l'interactif est fini
    public override bool IsEnd()
    {
		return needExit && !IsOnAnimation();
    }

    // Clic sur un élément
    public override void ClicOnElement(int elementId)
    {
    }

    // Force l'elements a un état
    public override void ForceElementState(int elementId, int newState)
    {
    }

    // Indique si l'élement est visible à l'écran
    public override bool ElementIsDisplayed(int elementId)
    {
		return true;
    }

    // Refresh du menu Browser si nécessaire
    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
		return null;
    }

    // Retourne le nombre d'états de l'elements
    public override int GetNbState()
    {
		return 2;
    }

    // Radar
    public override AbstractPadInteractive[] GetRadarInteractives()
    {
		return new AbstractPadInteractive[0];
    }

    // Indices
    protected override AbstractRuneTip[] GetRuneTips()
    {
		return new AbstractRuneTip[0];
    }

    // UI pour le Browser
    public override AbstractPadUI GetUIBrowser()
    {
		return null;
	}
}

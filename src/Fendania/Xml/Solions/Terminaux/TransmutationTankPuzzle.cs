using UnityEngine; 

/// <summary>
/// Ingot puzzle. orState and argentState hold 0 when the ingot is not shown, 1 when it lies on the
/// tray after going into the wrong slot, and 2 when it is placed. The puzzle reaches state 1 once
/// both are at 2.
/// </summary>
public class TransmutationTankPuzzle : AbstractPuzzle 
{
	public TransmutationTankSlotPuzzle[] slots;
	public TransmutationTankLingotPuzzle lingot;
	public Animator lingotAnimator;

	public ActionInteractive orState; 
	public ActionInteractive argentState;

	// A init l'interactif
	public override void Init(AbstractInteractive result)
	{ 
		// Slots read this state through IsDisplayed, so it is set before they initialise.
		SetState(0);

		foreach(TransmutationTankSlotPuzzle slot in slots)
		{ 
			slot.Init(this);
		}

		lingot.Init(this);

		// Runs after the slots are initialised so their lights match the saved ingot states.
		Resume();
	} 

	// En cas de reprise
	public override void Resume()
	{ 
		foreach(TransmutationTankSlotPuzzle slot in slots)
		{ 
			slot.Resume(this);
		}
	}

	// SI besoin de débuter l'interaction
	public override void StartInteraction(HumanoidMove humanoid)
	{ 
	}

	// Résume les runes
	protected override void ResumePuzzleElementRunes()
	{ 
		LanguageController languageController = GameController.GetInstance().GetLanguageController();

		foreach(LookRune rune in runes)
		{ 
			languageController.GetLanguageData(rune.inscription.inscription.language).AddRunes(rune.inscription.inscription);
		}
	}

	// SI besoin de fin l'interaction
	public override void StopInteraction(HumanoidMove humanoid)
	{ 
		GameController gameController =  GameController.GetInstance();

		// Leaving the zoom takes back an ingot still on the tray. The inventory is refreshed so it
		// reflects the reset state.
		if(orState.GetState() == 1)
		{ 
			orState.ForceState(0);
			lingotAnimator.SetTrigger("Take");
			gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
		}

		if(argentState.GetState() == 1)
		{ 
			argentState.ForceState(0);
			lingotAnimator.SetTrigger("Take");
			gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
		}
	}

	// En cas de Loop (A chaque frame pendant l'interaction)
	public override void LoopInteraction(HumanoidMove humanoid)
	{ 
	}

	// En cas de Loop de physique (A chaque frame de physique pendant l'interaction)
	public override void PhysicLoop()
	{ 
	}

	// Informe si l'interactif est en cours d'action (Doit empêcher le joueur de bouger et d'interagir avec d'autres interactifs)
	public override bool OnAction()
	{ 
		foreach(TransmutationTankSlotPuzzle slot in slots)
		{ 
			if(slot.IsOnAction())
			{ 
				return true;
			}
		}

		// Busy until every slot light animation and the ingot animation on layer 0 have finished,
		// that is until normalizedTime reaches 1.
		return lingotAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
	}

	// En cas de Zoom complet sur l'interactif
	public override void OnZoomCut(HumanoidMove humanoid)
	{ 
	}

	// En cas de UnZoom Pré sur l'élément
	public override void OnUnZoomCut(HumanoidMove humanoid)
	{
	}

	// En cas de UnZoom Post sur l'élément
	public override void OnUnZoomEnd(HumanoidMove humanoid)
	{ 
	}

	// SI l'interactif est fini
	public override bool IsEnd()
	{ 
		return false;
	}

	// Clic sur un élément 
	public override void ClicOnElement(int elementId)
	{ 
		GameController gameController =  GameController.GetInstance();

		switch(elementId)
		{ 
			// -1 takes back any ingot on the tray. "Take" only fires if something was actually
			// reset.
			case -1:
				bool reseted = false;
				if(orState.GetState() == 1)
				{ 
					orState.ForceState(0);
					reseted = true;
				}

				if(argentState.GetState() == 1)
				{ 
					argentState.ForceState(0);
					reseted = true;
				}

				if(reseted)
				{ 
					lingotAnimator.SetTrigger("Take");
				}
		
			break;
			// Only one ingot can be on the tray at a time, so showing gold clears a pending
			// silver, and the reverse in case 1.
			case 0:
				orState.ForceState(1);
				if(argentState.GetState() == 1)
				{ 
					argentState.ForceState(0);
				}
				lingotAnimator.SetTrigger("Or");
			break;
			case 1:
				argentState.ForceState(1);
				if(orState.GetState() == 1)
				{ 
					orState.ForceState(0);
				}
				lingotAnimator.SetTrigger("Argent");
			break;
			// Cases 2 and 3 mark an ingot as placed. The puzzle is solved by whichever one
			// completes the pair, in either order.
			case 2:
				orState.ForceState(2);
				if(argentState.GetState() == 2)
				{ 
					SetState(1);
				}
			break;
			case 3:
				argentState.ForceState(2);
				if(orState.GetState() == 2)
				{ 
					SetState(1);
				}
			break;
		}

		// Runs after every id, including ids the switch ignores.
		gameController.GetUIController().inventoryUI.RefreshItems(true, false, gameController.GetPlaceController().GetCurrentPlace());
	}

	// Force l'elements a un état
	public override void ForceElementState(int elementId, int newState)
	{ 
		// Negative ids reset the tray. Otherwise newState 0 gives the gold ingot and any other
		// value gives silver to slot elementId through OnItem, so its display and ownership checks
		// still apply.
		if(elementId <0)
		{ 
			ClicOnElement(-1);
		}
		else if(newState == 0)
		{ 
			slots[elementId].OnItem(GameController.GetInstance().GetUIController().inventoryUI.GetItem(ItemType.LINGOT_OR));
		}
		else
		{ 
			slots[elementId].OnItem(GameController.GetInstance().GetUIController().inventoryUI.GetItem(ItemType.LINGOT_ARGENT));
		}
	}

	// Indique si l'élement est visible à l'écran
	public override bool ElementIsDisplayed(int elementId)
	{ 
		return true;
	}

	// Refresh du menu Browser si nécessaire
	public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{ 
		//Si on a besoin d'un browser (Si l'interface est affichée)
		if(!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
		{ 
			return null;
		}

		//Si l'ancien browser est le bon
		if(previousBrowser != null)
		{ 
			// The browser is reused only if it was built for this puzzle instance.
			if(previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
			{ 
				return previousBrowser;
			}
		} 

		//Sinon on refresh.
		TransmutationTankSlotPuzzle originInteractive = slots[0]; 
		// The ingot is repeated four times so each of the four slot rows has an entry in the
		// second column.
		AbstractPadInteractive[][] colonnes = new AbstractPadInteractive[2][]
		{ 
			slots,
			new AbstractPadInteractive[]{lingot, lingot, lingot, lingot}
		}; 

		return new ZoomInteractiveBrowser(originInteractive, colonnes, GetInstanceID());
	}

	// Retourne le nombre d'états de l'elements
	public override int GetNbState()
	{ 
		return 2;
	}

	// Radar
	public override AbstractPadInteractive[] GetRadarInteractives()
	{ 
		// Assumes at least four slots.
		return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[]{slots[0], slots[1], slots[2], slots[3], lingot});
	}

	// Indices 
	protected override AbstractRuneTip[] GetRuneTips()
	{ 
		return null;
	}

	// UI pour le Browser
	public override AbstractPadUI GetUIBrowser()
	{ 
		return null;
	}
}

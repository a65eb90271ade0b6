/*
 * Makes one receptacle of the transmutation tank accept a dropped ingot and report the result to
 * its owning TransmutationTankPuzzle. OnItem checks the ingot against the slot's puzzleElementId.
 * It then calls the puzzle's ClicOnElement, which updates the shared orState and argentState, and
 * drives the lights animator and sounds. Resume rebuilds the lights from those two shared states,
 * so the animator shows progress after a resume. Hover and click differ by controller: the mouse
 * gets an outline of overMesh and opens the inventory on click, while other controllers get the
 * rune tooltip and the journal. The rune-tip members pass straight through to lookRune.
 */
using UnityEngine;  
using UnityEngine.Rendering;  

public class TransmutationTankSlotPuzzle : AbstractPuzzleElement, AbstractPostEffectMaskMesh, ItemReceiver, AbstractRuneTip 
{
	public MeshRenderer overMesh;
	public Animator lightsAnimator;
	public TransmutationBalanceButtonPuzzle balanceButton;
	public LookRune lookRune;

	// Init
	public void Init(AbstractPuzzle newPuzzle)
	{ 
		// Hands the owning puzzle to the base element; TransmutationTankPuzzle.Init does this for
		// every slot before it calls Resume.
		InitPuzzleElement(newPuzzle);
	}

	// Resume
	public void Resume(TransmutationTankPuzzle puzzle)
	{ 
		// Slot 0 takes silver and slot 1 takes gold, as in OnItem. A state of 2 means that metal
		// was placed correctly, so the lights stay at State 2; otherwise they go back to 0. Any
		// other id is set to 2 whatever the state.
		switch(puzzleElementId)
		{ 
			case 0:
				if(puzzle.argentState.GetState() == 2)
				{ 
					lightsAnimator.SetInteger("State", 2);
				}
				else
				{ 
					lightsAnimator.SetInteger("State", 0);
				}
			break;
			case 1:
				if(puzzle.orState.GetState() == 2)
				{ 
					lightsAnimator.SetInteger("State", 2);
				}
				else
				{ 
					lightsAnimator.SetInteger("State", 0);
				}
			break;
			default:
				lightsAnimator.SetInteger("State", 2);
			break;
		}
	}

	///////////////////////////////////////
	/// IHighlightable !IsClickable
	///////////////////////////////////////

	public override void OnEnter()
	{ 
		// Hover is ignored once the puzzle is solved, while the cursor is off, or when the close
		// zoom is not open.
		if(IsDisplayed())
		{ 
			GameController gameController = GameController.GetInstance();
			InputsController inputsController = gameController.GetInputsController();

			// Controllers other than the mouse identify the slot by its rune tooltip; the mouse
			// relies on the outline drawn in DrawOnFX.
			if(inputsController.GetControllerType() != InputsController.ControllerType.MOUSE)
			{ 
				gameController.GetUIController().toolTipUI.EnterRune(lookRune);
			}

			inputsController.EnterUI(this);
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	/// <summary>
	/// Undoes everything OnEnter may have done (tooltip, UI registration, bloom) without checking
	/// IsDisplayed, and always reports the exit as done.
	/// </summary>
	public override bool AutoExit(bool forceExit)
	{
		GameController gameController = GameController.GetInstance();
		InputsController inputsController = gameController.GetInputsController();

		if(inputsController.GetControllerType() != InputsController.ControllerType.MOUSE)
		{ 
			gameController.GetUIController().toolTipUI.ExitRune(lookRune);
		} 

		inputsController.ExitUI(this); 
		PostEffectMaskRenderer.RemoveBloom(this);
		return true;
	}

	///////////////////////////////////////
	/// AbstractPostEffectMaskMesh 
	///////////////////////////////////////

	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{ 
		GameController gameController = GameController.GetInstance();

		if(gameController.IsInGame())
		{ 
			// With the mouse, overMesh is outlined using the shared outline-bloom material; other
			// controllers let lookRune draw its own effect.
			if(gameController.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE)
			{ 
				commandBuffer.DrawRenderer(overMesh, gameController.GetUIController().outlineBloomMat, 0);
			}
			else
			{ 
				lookRune.DrawOnFX(commandBuffer, isBloom);
			}
		}
	}

	///////////////////////////////////////
	/// IClickable, IHighlightable
	///////////////////////////////////////

	public override InteractiveCursorType GetCursorType()
	{ 
		return InteractiveCursorType.ITEM;
	} 

	public override void CheckClick()
	{ 
		if(IsDisplayed() && GameController.GetInstance().GetInputsController().OnGameClic())
		{ 
			InputsController inputsController = GameController.GetInstance().GetInputsController();
			// Only the mouse opens the inventory from a click here, passing this slot as the
			// receiver of the chosen item.
			if(inputsController.GetControllerType() == InputsController.ControllerType.MOUSE)
			{ 
				inputsController.TryOpenInventory(this);
			} 
		}
	} 

	public override bool IsDisplayed()
	{ 
		GameController gameController = GameController.GetInstance();
		// A slot is interactive only while the puzzle is unsolved (state 0), the cursor is shown
		// and the close zoom is open.
		return puzzle.GetState() == 0 && !gameController.GetInputsController().IsCursorOff() && gameController.GetUIController().closeZoomUI.IsOnZoom();
	} 

    ///////////////////////////////////////
    /// IClickable
    ///////////////////////////////////////

	public bool OnlyOneFrame()
	{ 
		return true;
	}

    ///////////////////////////////////////
    /// IElement
    ///////////////////////////////////////

    public override int GetState()
	{ 
		return 0;
	}

    public override bool IsOnAction()
	{ 
		// The slot is busy while the lights animation on layer 0 has not finished one pass
		// (normalized time below 1). TransmutationTankPuzzle.OnAction uses this to block the
		// player.
		return lightsAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
	}

    public override int GetNbState()
	{ 
		return 1;
	}

	/// <summary>
	/// A right ingot (gold in slot 1, silver in slot 0) locks the lights at State 2 and reports
	/// element 2 or 3. The puzzle then marks that metal as placed and solves once both are; the
	/// balance button is refreshed after that change, and sound 0 plays. A wrong ingot reports
	/// element 0 or 1 instead, which sets that metal to state 1 and plays its ingot animation, then
	/// flashes Error with sound 1. Example: silver dropped in slot 1 calls ClicOnElement(1).
	/// </summary>
	public void OnItem(ItemDefinition item)
	{ 
		if(IsDisplayed())
		{ 
			// A null item, an item not owned, or an item that is not an ingot only plays the
			// missing-object sound.
			if(item != null && item.IsOwned())
			{ 
				if(item.itemType == ItemType.LINGOT_OR)
				{ 
					if(puzzleElementId ==1)
					{ 
						lightsAnimator.SetInteger("State", 2);
						puzzle.ClicOnElement(2);
						lightsAnimator.SetTrigger("Full"); 
						balanceButton.Refresh();
						PlaySound(0);
					}
					else
					{ 
						puzzle.ClicOnElement(0);
						lightsAnimator.SetTrigger("Error");
						PlaySound(1); 	
					}
				}
				else if(item.itemType == ItemType.LINGOT_ARGENT)
				{ 
					if(puzzleElementId ==0)
					{ 
						lightsAnimator.SetInteger("State", 2);
						puzzle.ClicOnElement(3);
						lightsAnimator.SetTrigger("Full"); 
						balanceButton.Refresh();
						PlaySound(0);
					}
					else
					{ 
						puzzle.ClicOnElement(1);
						lightsAnimator.SetTrigger("Error");
						PlaySound(1); 	
					}
				}  
				else
				{ 
					GameController.GetInstance().PlayGlobalSound("Play_player_missingObject", false);
				}
			} 
			else
			{ 
				GameController.GetInstance().PlayGlobalSound("Play_player_missingObject", false);
			}
		}
	}

    ///////////////////////////////////////
    /// ItemReceiver
    ///////////////////////////////////////
	
	public bool CanReceiveItem()
	{ 
		return true;
	}

    ///////////////////////////////////////
    /// AbstractRuneTip
    ///////////////////////////////////////  

	public override bool TryOpenJournal()
	{ 
		GameController gameController = GameController.GetInstance();
		// Returns true only when it has opened the journal on the rune's line; the mouse path
		// returns false.
		if(gameController.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
		{ 
			gameController.GetJournal().OpenJournal(new SpeechLine[]{lookRune.GetSpeechLine()}, 0, 0, null, true, null, JournalPnjRappelType.PNJ);
			return true;
		} 
		else
		{ 
			return false;
		}
	}

	protected override bool IsActiveRune()
	{ 
		return false;
	}
   
	public override ItemReceiver GetItemReceiver()
	{ 
		// Returns null while the slot is hidden, so no item can be dropped on an inactive slot.
		if(IsDisplayed())
		{ 
			return this;
		}
		return null;
	}

	public override bool CanBeUsedByPlayer()
	{ 
		return IsDisplayed() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom(); 
	}

	public override bool DisplayCursor()
	{ 
		return true;
	}

	public override Vector3 GetCursorWorldPosition()
	{ 
		return transform.position;
	}

	public int[] GetRunes()
	{ 
		return lookRune.GetRunes();
	}

	public LanguageData GetLanguage()
	{ 
		return lookRune.GetLanguage();
	}

	public LanguageType GetLanguageType()
	{ 
		return lookRune.GetLanguageType();
	}

	public Vector3 GetPosition()
	{
		return lookRune.GetPosition();
	}

	public string GetTranslation(I18nType type)
	{ 
		return lookRune.GetTranslation(type);
	}

	public bool IsKeyRune()
	{
		return false;
	}

	public SpeechLine GetSpeechLine()
	{ 
		return lookRune.GetSpeechLine();
	}

	public bool PlayItemErrorSound()
	{ 
		return true;
	} 
}

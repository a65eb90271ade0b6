/*
 * Ties a visiocode lock screen to the bubble, the picture and the shared terminal keyboard.
 * Display opens or clears all three, and the end of validation is passed to the bubble, with the
 * anger picture started first when needed. IsOnAnimation reports busy while any of them animates.
 */
using UnityEngine; 
using UnityEngine.UI;

public class VisiocodeLockUI: MonoBehaviour
{
	public VisiocodeBulleUI bulle;
	public VisioCodeImageUI image;
	bool needAnger;
	bool selected;
	LanguageType language;

	public void Init()
	{ 
		// The object is activated briefly so the bubble can be initialised, then hidden until
		// Display selects it.
		selected = false;
		gameObject.SetActive(true);

		bulle.Init();

		gameObject.SetActive(false);
		language = LanguageType.DEVOTS;
	}

	public void OnOpen()
	{ 
		GameController.GetInstance().GetUIController().terminalKeyboardsUI.OnOpen();
	}

	public void Display(bool newSelected, Inscription inscription, Inscription[] altSolutions, bool newNeedAnger)
	{ 
		this.selected = newSelected;
		this.needAnger = newNeedAnger;
		gameObject.SetActive(selected);

		// On met a jour la languages
		if(selected && inscription!= null)
		{ 
			language = inscription.inscription.language;

			bulle.Resume(inscription, altSolutions);
			image.Resume(inscription.inscription.i18n.key);
			GameController.GetInstance().GetUIController().terminalKeyboardsUI.Show(language, false);
		}
		else
		{ 
			bulle.Hide();

			GameController.GetInstance().GetUIController().terminalKeyboardsUI.Hide(false);
		}
	}

	public bool IsOpen()
	{ 
		return selected;
	}

	public void EnterRune(RuneData runeData)
	{ 
		if(bulle != null)
		{ 
			bulle.EnterRune(runeData);
		}
	}

	public bool CanEnterRune()
	{ 
		return true;
	}

	public void Loop()
	{ 
		if(selected)
		{ 
			GameController.GetInstance().GetUIController().terminalKeyboardsUI.Loop();
		}
	}

	public void OnValidEnd()
	{ 
		if(bulle != null)
		{ 
			// needAnger comes from the last Display call; the anger animation starts before the
			// bubble's lock is lifted.
			if(needAnger)
			{ 
				image.StartAnger();
			}
			bulle.OnValidEnd();
		}
	}

	public void OnUnvalidEnd()
	{ 
		if(bulle != null)
		{ 
			bulle.OnUnvalidEnd();
		}
	}

	public bool IsOnAnimation()
	{ 
		return (bulle != null && bulle.IsOnAnimation()) || image.IsOnAnimation() || GameController.GetInstance().GetUIController().terminalKeyboardsUI.IsOnAnimation();
	}

	public TerminalLanguageUI GetCurentTerminalLanguageUI()
	{ 
		return GameController.GetInstance().GetUIController().terminalKeyboardsUI.GetCurrentTerminalLanguage(); 
	}
}

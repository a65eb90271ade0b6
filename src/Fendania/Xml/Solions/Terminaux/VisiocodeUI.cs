/*
 * Runs the visiocode screen. displayVisiocode, set by Resume, gates every operation: while it is
 * false, Open, Close and Loop do nothing, and IsOnAnimation and IsDisplayed return false. Open
 * shows the lock when given an inscription and the unlock panel when given null. The pad browser
 * comes from the terminal keyboard's current language panel whenever that panel is active.
 */
using System.Collections.Generic; 
using UnityEngine; 
using UnityEngine.UI;

public class VisiocodeUI : MonoBehaviour, AbstractPadUI
{
	public VisiocodeLockUI visiocodeLockUI;
	public GameObject unlock;
	public GameObject fond;
	public GameObject fx;
	public Animator fade;
	public Canvas canvas;

	bool displayVisiocode;

	public void Init()
	{ 
		CameraController cameraController = GameController.GetInstance().GetCameraController();

		visiocodeLockUI.Init();
		unlock.gameObject.SetActive(false);
		fond.gameObject.SetActive(false);
		fx.gameObject.SetActive(false);
		fade.gameObject.SetActive(true);
		fade.enabled = true;
		// The canvas renders with the game camera.
		canvas.worldCamera = cameraController.GetCamera();

		displayVisiocode = false;
	} 

	public void Resume(bool newDisplayVisiocode)
	{ 
		displayVisiocode = newDisplayVisiocode;
		unlock.gameObject.SetActive(false);
		visiocodeLockUI.Display(false, null, null, false);
		gameObject.SetActive(displayVisiocode);

		fond.gameObject.SetActive(false);
		fx.gameObject.SetActive(false);
	}

	// Ouvre le visiocode
	public void Open(Inscription inscription, Inscription[] altSolutions, bool needAnger)
	{ 
		if(displayVisiocode)
		{ 
			GameController.GetInstance().GetUIController().visiocodeBandes.gameObject.SetActive(true);
			visiocodeLockUI.Display(inscription != null, inscription, altSolutions, needAnger);
			// VisiocodePuzzle passes null once solved, so the unlock panel shows instead of the
			// lock.
			unlock.gameObject.SetActive(inscription == null);
			fond.gameObject.SetActive(true);
			fx.gameObject.SetActive(true);
		}
	}

	public void Loop()
	{ 
		if(displayVisiocode)
		{ 
			visiocodeLockUI.Loop();
		}
	}

	// Ferme le visiocode
	public void Close()
	{ 
		if(displayVisiocode)
		{ 
			GameController.GetInstance().GetUIController().visiocodeBandes.gameObject.SetActive(false);
			visiocodeLockUI.Display(false, null, null, false);
			unlock.gameObject.SetActive(false);
			fond.gameObject.SetActive(false);
			fx.gameObject.SetActive(false);
		}
	}

	public bool IsOnAnimation()
	{ 
		return displayVisiocode && visiocodeLockUI.IsOnAnimation();
	}

	public bool IsDisplayed()
	{ 
		return displayVisiocode && visiocodeLockUI.IsOpen();
	}

	public bool NeedBlackColors()
	{ 
		return displayVisiocode;
	} 

	public void LateLoop()
	{ 
		if(displayVisiocode && visiocodeLockUI.IsOpen())
		{ 
			visiocodeLockUI.bulle.LateLoop();
		}
	}

	public AbstractUIBrowser GetBrowser()
	{
		TerminalLanguageUI languageUI = visiocodeLockUI.GetCurentTerminalLanguageUI();

		// Without an active keyboard language panel there is nothing to browse.
		if(languageUI == null || !languageUI.gameObject.activeSelf)
		{ 
			return null;
		} 

		return languageUI.GetBrowser(); 
	}

	// L'ID de l'element sur lequel on clic
	public int GetBrowserId()
	{ 
		TerminalLanguageUI languageUI = visiocodeLockUI.GetCurentTerminalLanguageUI();

		if(languageUI == null || !languageUI.gameObject.activeSelf)
		{ 
			// The id follows whichever object supplies the browser, so it changes when the
			// keyboard panel appears or switches.
			return GetInstanceID();
		} 

		return languageUI.GetInstanceID();
	}

	public IEnumerable<BulleTradUI> GetBulles()
	{ 
		return null;
	}
} 

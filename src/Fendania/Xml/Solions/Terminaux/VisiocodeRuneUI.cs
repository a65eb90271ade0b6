/*
 * Drives one slot of the visiocode bubble. The slot keeps its target rune and the rune the player
 * chose, and shows one of three visuals: the chosen rune image, the cursor animator, or the empty
 * marker.
 */
using UnityEngine; 
using UnityEngine.UI;

public class VisiocodeRuneUI: MonoBehaviour
{
	public Image runeImg;
	public Animator cursor;
	public Image emptyImg;
	public Image validImg;

	RuneData targetRuneData;
	RuneData selectedRuneData;
	bool valid;

	public void Init()
	{ 
		gameObject.SetActive(false); 
		targetRuneData = null;
		valid = false;
	}

	/// <summary>
	/// isValidated fills the slot with its own target, so it counts as valid; isOver gives it the
	/// cursor; otherwise it shows as empty.
	/// </summary>
	public void Show(RuneData runeData, bool isValidated, bool isOver)
	{ 
		valid = false;
		targetRuneData = runeData;
		selectedRuneData = null;

		if(isValidated)
		{ 
			SetRune(targetRuneData);
		}
		else if(isOver)
		{ 
			Select();
		}
		else
		{ 
			Clean();
		}

		gameObject.SetActive(true);
	}

	public void SetRune(RuneData runeData)
	{ 
		// A slot is valid only when the chosen rune's id equals the target's; a slot with no
		// target never matches here.
		valid = targetRuneData != null && runeData.GetId() == targetRuneData.GetId();
		selectedRuneData = runeData;
		runeImg.sprite = runeData.GetDefinition().largeRune;
		runeImg.gameObject.SetActive(true);
		cursor.gameObject.SetActive(false);
		emptyImg.gameObject.SetActive(false);
	}

	public void Select()
	{ 
		runeImg.gameObject.SetActive(false);
		cursor.gameObject.SetActive(true);
		emptyImg.gameObject.SetActive(false);
	}

	public void Clean()
	{ 
		runeImg.gameObject.SetActive(false);
		cursor.gameObject.SetActive(false);
		emptyImg.gameObject.SetActive(true);
	}

	public void Hide()
	{ 
		targetRuneData = null;
		valid = false;
		gameObject.SetActive(false);
	}

	public void ChangeValidateurColor(Color newValidColor)
	{ 
		if(gameObject.activeSelf)
		{ 
			validImg.color = newValidColor;
		}
	}

	public bool IsDisplayed()
	{ 
		return gameObject.activeSelf;
	}

	public bool IsValid()
	{
		// Hidden slots are reported as valid, so the bubble's main-solution check skips them.
		return !IsDisplayed() || valid;
	}

	public RuneData GetTargetRuneData()
	{ 
		return targetRuneData;
	}

	public bool IsSelectedRuneData(int runeId)
	{ 
		// Used for alternative solutions, which compare against raw rune ids rather than the
		// target.
		return selectedRuneData != null && selectedRuneData.GetId() == runeId;
	}
}

/*
 * Root of the survivor card puzzle, which drives its rune tiles, slots and reset button through
 * matching Init, Resume, Loop and Quit calls. Init wires every rune to the slots and to the shared
 * drag image and then hides the card. Resume resets all parts and shows it. Loop updates each part
 * and makes the drag image follow the mouse cursor. The card counts as solved when every slot is
 * solved.
 */
using UnityEngine;

public class SurvivorCardUI : MonoBehaviour {

	public SurvivorCardRuneUI[] runes;
	public SurvivorCardSlotUI[] slots;
	public SurvivorCardResetUI reset;
	public GameObject dragObject;
	public UnityEngine.UI.Image dragImg;

	public void Init () {

		foreach (var rune in runes) {
			// All runes share the same slots and the same cursor image.
			rune.Init (slots, dragImg);
		}

		foreach (var slot in slots) {
			slot.Init ();
		}

		reset.Init (this);

		gameObject.SetActive (false);

	}

	public void Resume () {
		
		foreach (var rune in runes) {
			rune.Resume ();
		}

		foreach (var slot in slots) {
			slot.Resume ();
		}

		reset.Resume ();

		dragObject.SetActive (false);
		gameObject.SetActive (true);

	}

	/// <summary>
	/// Unlike Resume, this leaves the reset button, the drag image and the card's visibility as
	/// they are.
	/// </summary>
	public void ResetPuzzle () {
		foreach (var rune in runes) {
			rune.Resume ();
		}

		foreach (var slot in slots) {
			slot.Resume ();
		}
	}

	public void Loop () {
		
		InputsController inputsController = GameController.GetInstance ().GetInputsController ();
		foreach (var rune in runes) {
			rune.Loop ();
		}

		foreach (var slot in slots) {
			slot.Loop ();
		}

		reset.Loop ();

		// The drag image follows only a mouse drag. Pad drags are shown through the slot browser's
		// cursor instead.
		if (inputsController.GetControllerType () == InputsController.ControllerType.MOUSE && inputsController.IsDragging ()) {
			dragObject.transform.position = inputsController.GetCursorPosition ();
			dragObject.SetActive (true);
		} else {
			dragObject.SetActive (false);
		}

	}

	public void AddRunes () {
		LanguageController languageController = GameController.GetInstance ().GetLanguageController ();
		foreach (var rune in runes) {
			// Each rune id is added to the RECLUS language only if it is not known already.
			languageController.GetLanguageData (LanguageType.RECLUS).AddRuneIfUnknown (rune.runeId);
		}
	}

	public void Quit () {

		foreach (var rune in runes) {
			rune.Quit ();
		}

		foreach (var slot in slots) {
			slot.Quit ();
		}

		reset.Quit ();

		dragObject.SetActive (false);

	}

	public void Hide () {
		Quit ();
		gameObject.SetActive (false);
	}

	public bool IsSolved () {
		// With no slots at all, the card counts as solved.
		foreach (var slot in slots) {
			if (!slot.IsSolved ()) {
				return false;
			}
		}
		return true;
	}

	public void LaunchSolvedAnimation () {
		foreach (var slot in slots) {
			slot.LaunchSolvedAnimation ();
		}
	}

	public OverableUI[] GetOverableUIs () {
		// Runes first, with the reset button always last. For example, four runes give an array of
		// five with the reset button at index 4.
		OverableUI[] ret = new OverableUI[runes.Length + 1];
		for (int i = 0; i < runes.Length; ++i) {
			ret [i] = runes [i];
		}
		ret [ret.Length - 1] = reset;
		return ret;
	}

	public bool IsOnAnimation () {
		return false;
	}
}

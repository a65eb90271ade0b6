/*
 * Drop target on the survivor card that records which rune ids it has accepted. With useGabarit
 * set, it accepts only the ids listed in runeIds and plays "Error" on its gabarit animator for any
 * other id. Without it, it accepts any id not yet dropped. IsSolved compares the accepted set to
 * runeIds, and SurvivorCardUI combines all slots to decide whether the card is solved.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SurvivorCardSlotUI : RollButtonUI {

	public int[] runeIds;

	public bool useGabarit;
	public Animator gabarit;

	/// <summary>
	/// Accepted rune ids. It is created in Init, so Init must run before Resume, Quit or
	/// TryAddRune.
	/// </summary>
	private HashSet<int> drops;

	public void Init () {
		
		gameObject.SetActive (true);
		drops = new HashSet<int> ();

	}

	public void Resume () {
		
		InitRoll ();
		drops.Clear ();
		// The gabarit is visible only for slots that use it. LaunchSolvedAnimation can show it
		// later even when useGabarit is false.
		gabarit.gameObject.SetActive (useGabarit);

	}

	public void Loop () {
		
		LoopRoll ();

	}

	public void Quit () {
		
		ForceExit ();
		drops.Clear ();
		gabarit.gameObject.SetActive (useGabarit);

	}

	public bool TryAddRune (int newRuneId) {

		// A rune already in this slot is always rejected, with or without the gabarit.
		if (drops.Contains (newRuneId)) {
			if (useGabarit) {
				gabarit.SetTrigger ("Error");
			}
			return false;
		}

		// Without a gabarit every new rune is correct, so the runeIds check is skipped.
		bool correctRune = !useGabarit;
		if (!correctRune) {
			foreach (var id in runeIds) {
				if (id == newRuneId) {
					correctRune = true;
					break;
				}
			}
		}

		if (correctRune) {
			drops.Add (newRuneId);
		} else if (useGabarit) {
			gabarit.SetTrigger ("Error");
		}
			
		return correctRune;

	}

	public override InteractiveCursorType GetCursorType () {
		return InteractiveCursorType.MOVE;
	}

	public override bool CanOver () {
		// The slot reacts to hover only during a drag, as a drop target.
		return GameController.GetInstance ().GetInputsController ().IsDragging ();
	}

	public override bool IsDisplayed () {
		return GameController.GetInstance ().GetInputsController ().IsDragging ();
	}

	public override void CheckClick () {
		
	}

	public override bool ForceCusorOn () {
		return true;
	}

	public override string GetOverSoundEvent () {
		return "Play_runes_snap";
	}

	public override AbstractRuneTip GetRuneTip () {
		return null;
	}

	public override bool DisplayToolTip () {
		return false;
	}

	public bool IsSolved () {
		
		// The set holds no duplicates, so equal counts plus containment means an exact match. With
		// runeIds {3, 5}, drops {5, 3} is solved, while drops {3, 7} has the same count but fails
		// on 5.
		if (runeIds.Length == drops.Count) {
			foreach (var runeId in runeIds) {
				if (!drops.Contains (runeId)) {
					return false;
				}
			}
			return true;
		}

		return false;

	}

	public void LaunchSolvedAnimation () {
		if (!gabarit.gameObject.activeSelf) {
			gabarit.gameObject.SetActive (true);
		}
		gabarit.SetTrigger ("Valid");
	}

}

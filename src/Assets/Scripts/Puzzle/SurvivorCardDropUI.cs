/*
 * Marker placed over a card slot once a rune has been dropped there. Its active flag is the only
 * "used" state the owning SurvivorCardRuneUI reads, so Show, Resume and Quit are what mark the
 * rune as placed or free again.
 */
using UnityEngine;
using UnityEngine.UI;

public class SurvivorCardDropUI : MonoBehaviour {

	private int runeId;

	public void Init (int newRuneId) {
		gameObject.SetActive (false);
		runeId = newRuneId;
	}

	public void Resume () {
		gameObject.SetActive (false);
	}

	/// <summary>
	/// Moves onto the slot before activating, so the marker never appears at its old position.
	/// </summary>
	public void Show (SurvivorCardSlotUI slot) {
		
		transform.position = slot.transform.position;
		gameObject.SetActive (true);

	}

	public bool IsUsed () {
		return gameObject.activeSelf;
	}

	public void Loop () {
		
	}

	public void Quit () {
		gameObject.SetActive (false);
	}

	public int GetRuneId () {
		return runeId;
	}

}

using UnityEngine;

/**
 * Classe permettant de controler le journal du personnage
 */
public class PlayerJournal : MonoBehaviour {

	// ---------------------------------------------------------
	// Main Fonctions


	/**
	 * Initialisation du journal du joueur
	 */
	public void Init () {
		this.Hide ();
	}


	/**
	 * Affiche le journal
	 */
	public void Show () {
		// On desactive puis on re-active pour relancer les animations
		if (gameObject.activeSelf) {
			// Toggling off before on restarts the animations when the journal is already shown.
			this.gameObject.SetActive (false);
		}
		this.gameObject.SetActive (true);
	}

	public void OpenJournal () {
		GameController.GetInstance ().GetJournal ().AutoOpenJournal();
	}

	/**
	 * Cache le journal
	 */
	public void Hide () {
		this.gameObject.SetActive (false);
	}
}

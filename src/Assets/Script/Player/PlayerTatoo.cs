/*
 * Grants one tattoo per language once that language is translated, and flashes the matching
 * particle effect. InitTatoo records which of the five languages are already translated, so those
 * never flash. TrySetNeedUpgradeTatoos flags the journal tab of each newly translated language and
 * marks an upgrade as pending. While an upgrade is pending, Loop waits for the player's spot to
 * finish, or quits it if it can be escaped. Then it moves the player to a TatooSpot and picks
 * which particle StartFlashTatoo will show.
 */
using UnityEngine;

/**
 * Classe permettant de controler le tatouage du personnage
 */
public class PlayerTatoo : MonoBehaviour {
	
	// ---------------------------------------------------------
	// Gestion des variables

	/**
	 * Gestion du tatouage flashant
	 */
	public ParticleSystem[] tatooParticles; 

	private bool needUpgradeTatoos;
	/// <summary>
	/// One slot per language index 0 to 4, read by casting the index to LanguageType; true once
	/// that tattoo has been granted.
	/// </summary>
	private bool[] hasTatoos;
	private int tatooToFlash;

	/**
	 * L'animator du tatouage
	 */
	private Animator tatooAnimator;
	private bool onAnimation;


	// ---------------------------------------------------------
	// Main Fonctions


	/**
	 * Initialisation du tatouage
	 */
	public void Init () {
		// Récuperation de l'animator
		tatooAnimator = GetComponent<Animator> ();
		// The animator stays off until the first StartTatooAnimation, which enables it instead of
		// firing the trigger.
		tatooAnimator.enabled = false;

		this.InitTatoo();
	}

	public void InitTatoo() {
		LanguageController languageController = GameController.GetInstance ().GetLanguageController ();
		needUpgradeTatoos = false;
		hasTatoos = new bool[] { 	languageController.GetLanguageData (LanguageType.DEVOTS).IsTranslated (),
			languageController.GetLanguageData (LanguageType.GUERRIERS).IsTranslated (),
			languageController.GetLanguageData (LanguageType.BARDES).IsTranslated (),
			languageController.GetLanguageData (LanguageType.ALCHIMISTES).IsTranslated (),
			languageController.GetLanguageData (LanguageType.RECLUS).IsTranslated ()
		};

		tatooToFlash = 0;

		this.Refresh ();
	}


	/**
	 * Loop pour gerer les tatouages
	 */
	public void Loop() {
		PlayerController playerController = GameController.GetInstance ().GetPlayerController ();
		if (needUpgradeTatoos == true) {

			LanguageController languageController = GameController.GetInstance ().GetLanguageController ();

			HumanoidMove playerMove = playerController.GetHumanoid ();
			AbstractSpot playerCurrentSpot = playerMove.GetCurrentSpot ();
			// If the current spot is neither finished nor a PadSpot but can be escaped, it is quit
			// instead, so a later frame can start the tattoo.
			if (playerCurrentSpot.IsFinish () || playerCurrentSpot.GetType ().Equals (typeof(PadSpot))) {
				playerMove.ChangeSpot (new TatooSpot (), false);

				// For example, if indexes 1 and 3 are newly translated, this pass grants 1 and
				// flashes it, and the recount below keeps the flag set so that 3 is granted on a
				// later pass.
				for (int i = 0; i < 5; ++i) {
					if (hasTatoos [i] == false && languageController.GetLanguageData ((LanguageType)i).IsTranslated ()) {
						hasTatoos [i] = true;
						tatooToFlash = i;
						break;
					}
				}

				needUpgradeTatoos = false;
				for (int i = 0; i < 5; ++i) {
					if (hasTatoos [i] == false && languageController.GetLanguageData ((LanguageType)i).IsTranslated ()) {
						needUpgradeTatoos = true;
						break;
					}
				}
			} else if (playerCurrentSpot.CanBeEscaped ()) {
				playerCurrentSpot.Quit (playerMove);
				if (playerCurrentSpot.GetType ().Equals (typeof(InteractionSpot))) {
					InteractionSpot interactionSpot = (InteractionSpot)playerCurrentSpot;
					if (interactionSpot.GetInteractive ().GetType ().Equals (typeof(PNJGhost))) {
						((PNJGhost)interactionSpot.GetInteractive ()).ForceQuit ();
					}
				}
			}
		}
	}


	/**
	 * Affiche le tatouage
	 */
	public void StartTatooAnimation () {
		if (tatooAnimator.enabled) {
			tatooAnimator.SetTrigger("Tatoo");
		} else {
			tatooAnimator.enabled = true;
		}
		onAnimation = true;
	}


	/**
	 * Active le tatouage flashant
	 */
	public void TrySetNeedUpgradeTatoos() {
		// Nothing runs while an upgrade is pending, not even the journal validation call.
		if (needUpgradeTatoos == false) {

			GameController gameController = GameController.GetInstance ();
			LanguageController languageController = gameController.GetLanguageController ();
			Journal journal = gameController.GetJournal ();
			bool sendNotification = false;

			for (int i = 0; i < 5; ++i) {
				if (hasTatoos [i] == false && languageController.GetLanguageData ((LanguageType)i).IsTranslated ()) {
					sendNotification = true;
					journal.GetJournalLanguageUI ((LanguageType)i).FlagOngletToValid ();
				}
			}

			if (sendNotification) {
				needUpgradeTatoos = true;
			}
			journal.TryLaunchOngletValidation ();
		}
	}

	private void Refresh () {
		foreach (ParticleSystem particle in tatooParticles) {
			particle.gameObject.SetActive (false);
		}

		onAnimation = false;
	}

	public void StartFlashTatoo () {
		// tatooToFlash comes from Loop, so the array needs an entry for every index from 0 to 4.
		this.tatooParticles [tatooToFlash].gameObject.SetActive (true);
	}

	public void StopFlashTatoo () {
		this.Refresh ();
	}

	public bool IsOnAnimation() {
		return this.onAnimation;
	}
}

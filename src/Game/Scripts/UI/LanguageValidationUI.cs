/*
 * Runs a popup that shows either one language's validation message with its pictogram, or a link
 * message. Init briefly activates the object so the close button and every I18nText can
 * initialise, then hides it again. ShowLangugage and ShowLink re-translate the texts, choose which
 * single text is visible and activate the popup; Hide deactivates it and may also close the
 * journal. Loop counts down a cooldown that limits how often the "Lien" stringer plays.
 */
using UnityEngine;
using UnityEngine.UI;

public class LanguageValidationUI : MonoBehaviour {

	public CloseLanguageValidationUI closeButton;
	public I18nText[] i18nTexts;

	public Image imgLanguage;
	public Image imgLink;
	public Sprite[] pictos;

	public float linkStringerTime;
	/// <summary>
	/// Seconds left before ShowLangugage may play the stringer again. It is set to linkStringerTime
	/// each time the stringer plays, and Loop decrements it even while the popup is hidden.
	/// </summary>
	private float linkStringerTimeLeft;

	public void Init() {
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		I18nType i18n = plateformController.GetOptions().i18n;
		gameObject.SetActive(true);
		closeButton.Init(this);
		foreach (I18nText text in i18nTexts) {
			text.Init(i18n, plateformController.GetI18nPlateformType());
		}
		gameObject.SetActive(false);
		linkStringerTimeLeft = 0f;
	}

	public void Loop() {
		if (gameObject.activeSelf) {
			closeButton.Loop();
		}

		if (linkStringerTimeLeft > 0f) {
			linkStringerTimeLeft -= Time.deltaTime;
		}
	}

	public void ShowLangugage(LanguageType language) {
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		I18nType i18n = plateformController.GetOptions().i18n; ;


		for (int i = 0; i < i18nTexts.Length; i++) {
			I18nText text = i18nTexts[i];
			text.Translate(i18n, plateformController.GetI18nPlateformType());
			// The language enum value is also the index of the text to show, so i18nTexts must be
			// ordered like LanguageType. For example, a language with value 2 leaves only
			// i18nTexts[2] active.
			text.gameObject.SetActive((int) language == i);
		}

		// pictos uses the same index as the texts, so it needs one sprite per language value.
		imgLanguage.sprite = pictos[(int) language];
		imgLanguage.gameObject.SetActive(true);
		imgLink.gameObject.SetActive(false);

		gameObject.SetActive(true);
		closeButton.Resume();
		if (linkStringerTimeLeft <= 0f) {
			GameController.GetInstance().GetPlaceController().PlayStringer("Lien");
			linkStringerTimeLeft = linkStringerTime;
		}
	}

	public void ShowLink() {
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		I18nType i18n = plateformController.GetOptions().i18n; ;


		for (int i = 0; i < i18nTexts.Length; i++) {
			I18nText text = i18nTexts[i];
			text.Translate(i18n, plateformController.GetI18nPlateformType());
			// The link view always uses the text at index 5 and hides every other entry.
			text.gameObject.SetActive(i == 5);
		}

		imgLanguage.gameObject.SetActive(false);
		imgLink.gameObject.SetActive(true);

		gameObject.SetActive(true);
		closeButton.Resume();
	}

	public void Hide() {
		Journal journal = GameController.GetInstance().GetJournal();
		gameObject.SetActive(false);
		closeButton.ForceExit();
		// Once the popup is hidden, the journal stays open only if it can launch its onglet
		// validation; otherwise it is closed.
		if (journal.IsOpened() && !journal.TryLaunchOngletValidation()) {
			journal.Close();
		}
	}

	public bool IsOpen() {
		return gameObject.activeSelf;
	}
}

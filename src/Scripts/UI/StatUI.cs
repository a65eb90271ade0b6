/*
 * Shows a popup with the number of validated runes and a close button. Init lets the close button
 * and texts initialise while the object is briefly active. Show pauses the game only when the
 * journal is closed, re-translates the texts and fills in the count. Hide always leaves the pause.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatUI : MonoBehaviour {

	public CloseStatUI closeStatUI;
	public Text runesTxt;
	public I18nText[] i18nTexts;

	public void Init() {
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		I18nType i18n = plateformController.GetOptions().i18n;
		gameObject.SetActive(true);
		closeStatUI.Init();
		foreach (I18nText text in i18nTexts) {
			text.Init(i18n, plateformController.GetI18nPlateformType());
		}
		gameObject.SetActive(false);
	}

	public void Loop() {
		if (gameObject.activeSelf) {
			closeStatUI.Loop();
		}
	}

	public void Show() {
        GameController controller = GameController.GetInstance();
        AbstractPlateform plateformController = controller.GetPlateformController();
		I18nType i18n = plateformController.GetOptions().i18n;


        // The pause is entered only when the journal is closed.
        if (controller.GetJournal().IsClosed()) {
            controller.GetPauseController().EnterPause(false, false, true);
        }

		foreach (I18nText text in i18nTexts) {
			text.Translate(i18n, plateformController.GetI18nPlateformType());
		}

        gameObject.SetActive(true);
		closeStatUI.Resume();
        // The total is fixed at 13. For example, 7 validated runes displays "7/13".
        runesTxt.text = controller.GetLanguageController().GetNbValidedRunes() +"/13";
	}

	public void Hide() {
		gameObject.SetActive(false);
		closeStatUI.ForceExit();
		// ExitPause is called even when Show skipped EnterPause because the journal was open.
		GameController.GetInstance().GetPauseController().ExitPause();
	}

	public bool IsOpen() {
		return gameObject.activeSelf;
	}
}

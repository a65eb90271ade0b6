/*
 * A tutorial panel that, on each Loop while active, chooses among its mouse, pad and console
 * popups based on the current controller type and platform. For non-mouse controls it also sets
 * its button images to sprites taken from the shared tutorial UI, indexed by controller type. It
 * re-translates its texts every frame. Init translates once and activates the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialElementUI : MonoBehaviour {

    #region public members

    public GameObject mousePopup;
    public GameObject padPopup;
	public GameObject consolePopup;
	public Image[] buttonsAction;
	public Image[] buttonsCancel;
	public Image[] buttonsJournal;
	public Image[] buttonsInventory;
	public Image[] buttonsClues;
    public I18nText[] i18nTexts;

    #endregion

    #region public methodes

    /// <summary>
    /// Unlike the other UI Init methods here, this one leaves the panel active.
    /// </summary>
    public void Init(I18nType i18n, I18nPlateformType i18nPlateformType) {
        foreach (I18nText text in i18nTexts) {
            text.Init(i18n, i18nPlateformType);
        }
		gameObject.SetActive(true);
	}

	public void Loop() {
		if (gameObject.activeSelf) {
			GameController gameController = GameController.GetInstance();
			AbstractPlateform plateformController = gameController.GetPlateformController();
			InputsController.ControllerType control = gameController.GetInputsController().GetControllerType();
			// Each popup is optional, and null ones are skipped. With mouse control, only the
			// mouse popup is shown and button sprites are left unchanged.
			if (control == InputsController.ControllerType.MOUSE) {
                if (mousePopup != null) {
                    mousePopup.gameObject.SetActive(true);
                }
                if (padPopup != null) {
                    padPopup.gameObject.SetActive(false);
                }
                if (consolePopup != null) {
					consolePopup.gameObject.SetActive(false);
				}
                
			} else {
				TutorialUI ui = gameController.GetUIController().tutorialUI;
				// The pad popup is used when no console popup is set or when the platform can
				// switch controller types; otherwise only the console popup is shown.
				if (consolePopup == null || plateformController.CanSwitchControllerType()) {
                    if (mousePopup != null) {
                        mousePopup.gameObject.SetActive(false);
                    }
					if (padPopup != null) {
						padPopup.gameObject.SetActive(true);
					}
                    
				} else {
					consolePopup.gameObject.SetActive(true);
                    if (mousePopup != null) {
                        mousePopup.gameObject.SetActive(false);
                    }
					if (padPopup != null) {
						padPopup.gameObject.SetActive(false);
					}
                }
				// The ControllerType value indexes the tutorial UI's sprite arrays, so each array
				// needs an entry for every controller type. The sprites are swapped for every
				// non-mouse type, even when the console popup is the one shown.
				foreach (Image buttonAction in buttonsAction) {
					buttonAction.sprite = ui.buttonsAction[(int)control];
				}
				foreach(Image buttonCancel in buttonsCancel) {
					buttonCancel.sprite = ui.buttonsCancel[(int)control];
				}
				foreach (Image buttonJournal in buttonsJournal) {
					buttonJournal.sprite = ui.buttonsJournal[(int)control];
				}
				foreach (Image buttonInventory in buttonsInventory) {
					buttonInventory.sprite = ui.buttonsInventory[(int)control];
				}
				foreach (Image buttonClues in buttonsClues) {
					buttonClues.sprite = ui.buttonsClues[(int)control];
				}
			}
			

            // Translation runs on every active frame, whatever the controller type, so a language
            // change takes effect without reopening the panel.
            Translate(plateformController.GetOptions().i18n, plateformController.GetI18nPlateformType());
        }
	}

	/// <summary>
	/// Delegates to the shared tutorial UI, so every element plays the same sound.
	/// </summary>
	public void PlaySound() {
		GameController.GetInstance().uiController.tutorialUI.PlaySound();
	}

	public void Translate(I18nType i18n, I18nPlateformType i18nPlateformType) {
		foreach (I18nText text in i18nTexts) {
			text.Translate(i18n, i18nPlateformType);
		}
    }

    #endregion

}

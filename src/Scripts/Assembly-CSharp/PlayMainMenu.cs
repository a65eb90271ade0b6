/*
 * Menu for the chosen save slot: continue, or start a new game when the save is empty, delete the
 * save, or go back to slot selection. Show first reads the save through LoadSaveInfos, which
 * decides whether the delete button exists. Loop, Show, GetBrowser and OnClic then all rely on
 * that button's active state. The continue action starts the game through a blink transition to
 * the title screen. The gamepad browser is built lazily and cached, so ResetBrowser must be called
 * when the delete button's visibility can change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu de la sauvegarde choisie : continuer (ou commencer) la partie, ou l'effacer
/// </summary>
public class PlayMainMenu : AbstractMainMenu
{
	public override void Init()
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		this.Hide();
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Init(plateformController.GetOptions().i18n, plateformController.GetI18nPlateformType());
		}
		this.browser = null;
	}

	public override void Loop()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.continueButton.Loop();
		// The delete button is skipped when the save is empty, because LoadSaveInfos deactivated
		// it.
		if (this.deleteButton.gameObject.activeSelf)
		{
			this.deleteButton.Loop();
		}
		this.backButton.Loop();
	}

	public override void Show(AbstractMainMenu previousMenu)
	{
		if (this.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(true);
		// Must run before the InitRoll calls below, since the delete button's active state is set
		// here.
		this.LoadSaveInfos();
		this.continueButton.InitRoll();
		if (this.deleteButton.gameObject.activeSelf)
		{
			this.deleteButton.InitRoll();
		}
		this.backButton.InitRoll();
		this.backButton.Loop();
	}

	/// <summary>
	/// Affiche le nom de la sauvegarde, et "nouvelle partie" sans effacement possible si elle est vide
	/// </summary>
	private void LoadSaveInfos()
	{
		GameSave gameSave = GameController.GetInstance().GetPlaceController().GetGameSave();
		bool isEmptySave = gameSave.IsEmptySave();
		// Only the save name is filled in here; the other two outputs are passed as null.
		gameSave.GetSaveInfos(this.saveName, null, null);
		// The two labels are exclusive: exactly one of "continue" and "new game" is visible. For
		// an empty save, this gives "new game" and no delete button.
		this.continueText.gameObject.SetActive(!isEmptySave);
		this.newGameText.gameObject.SetActive(isEmptySave);
		this.deleteButton.gameObject.SetActive(!isEmptySave);
	}

	public override void ForceExit()
	{
		this.continueButton.ForceExit();
		this.deleteButton.ForceExit();
		this.backButton.ForceExit();
	}

	public override void OnClic(int buttonId)
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		switch (buttonId)
		{
		case 0:
			// Ignored while a cutoff transition is already running, so repeated clicks cannot
			// start the game twice.
			if (!uicontroller.cutoffUI.IsOnTransition())
			{
				// Order: the portal loader is refreshed and the language data loaded into the
				// journal before the blink transition to the title screen starts.
				TitleScreen titleScreen = instance.GetPlaceController().titleScreen;
				instance.PlayGlobalSound("Play_menu_startGame", false);
				titleScreen.RefreshPortalLoader();
				instance.GetLanguageController().Load(instance.GetJournal());
				uicontroller.cutoffUI.LaunchTransition(titleScreen, CutoffType.BLINK);
			}
			break;
		case 1:
			instance.PlayGlobalSound("Play_menu_clic", false);
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.deleteSaveMenu, true);
			break;
		case 2:
			this.GoToPreviousMenu();
			break;
		}
	}

	public override bool IsOpen()
	{
		return this.gameObject.activeSelf;
	}

	public override AbstractUIBrowser GetBrowser()
	{
		// Cached once built: two rows with the delete button, or continue alone when the save is
		// empty. A later change in save state needs ResetBrowser to take effect.
		if (this.browser == null)
		{
			if (this.deleteButton.gameObject.activeSelf)
			{
				this.browser = new UIBrowser(base.GetBrowserId(), new OverableUI[][]
				{
					new OverableUI[] { this.continueButton },
					new OverableUI[] { this.deleteButton }
				}, 0, 0);
			}
			else
			{
				this.browser = new UIBrowser(base.GetBrowserId(), new OverableUI[][]
				{
					new OverableUI[] { this.continueButton }
				}, 0, 0);
			}
		}
		return this.browser;
	}

	public override void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
	{
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Translate(i18n, i18nPlateformType);
		}
	}

	public override void GoToPreviousMenu()
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		instance.PlayGlobalSound("Play_menu_return", false);
		// Goes back, with next = false, to the save slot selection menu.
		uicontroller.mainMenu.Swap(uicontroller.mainMenu.selectSaveMenu, false);
	}

	public void ResetBrowser()
	{
		this.browser = null;
	}

	public MainMenuButton continueButton;

	public MainMenuButton deleteButton;

	public MainMenuButton backButton;

	public I18nText continueText;

	public I18nText newGameText;

	public Text saveName;

	public I18nText[] i18nTexts;

	private AbstractUIBrowser browser;
}

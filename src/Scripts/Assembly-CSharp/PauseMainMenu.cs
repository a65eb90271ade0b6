/*
 * Pause menu shown by MainMenu.ShowPause, with three stacked buttons: resume, options and return
 * to title. Like its sibling menus, it is shown and hidden by MainMenu.SetNewCurrentMenu midway
 * through the swapper animation, and each button routes its click back here through OnClic with
 * its button id. Resuming goes through Swap(null, false), which closes the main menu at the end of
 * the animation; MainMenu.Hide then leaves the pause it opened itself.
 */
using UnityEngine;

/// <summary>
/// Menu de pause : reprendre, options, retour au titre (après confirmation)
/// </summary>
public class PauseMainMenu : AbstractMainMenu
{
	public override void Init()
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		// Starts hidden; the browser is cleared so it is rebuilt on the next GetBrowser call.
		this.Hide();
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Init(plateformController.GetOptions().i18n, plateformController.GetI18nPlateformType());
		}
		this.browser = null;
	}

	public override void Loop()
	{
		// While hidden the buttons are not updated, so a menu that is not current never reacts.
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.resumeButton.Loop();
		this.optionButton.Loop();
		this.quitterButton.Loop();
	}

	public override void Show(AbstractMainMenu previousMenu)
	{
		// Guard against a second Show: InitRoll would otherwise reset the buttons' roll state
		// while the menu is already on screen.
		if (this.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(true);
		this.resumeButton.InitRoll();
		this.optionButton.InitRoll();
		this.quitterButton.InitRoll();
	}

	public override void ForceExit()
	{
		this.resumeButton.ForceExit();
		this.optionButton.ForceExit();
		this.quitterButton.ForceExit();
	}

	public override void OnClic(int buttonId)
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		switch (buttonId)
		{
		// Resume: a null target with next = false makes MainMenu close at the end of the animation
		// instead of showing another menu.
		case 0:
			instance.PlayGlobalSound("Play_menu_clic", false);
			uicontroller.mainMenu.Swap(null, false);
			break;
		case 1:
			instance.PlayGlobalSound("Play_menu_clic", false);
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.optionMenu, true);
			break;
		case 2:
			instance.PlayGlobalSound("Play_menu_clic", false);
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.confirmQuitMenu, true);
			break;
		}
	}

	public override bool IsOpen()
	{
		return this.gameObject.activeSelf;
	}

	public override AbstractUIBrowser GetBrowser()
	{
		// Built once and cached: one column of three rows, with the cursor starting at row 0,
		// column 0 (resume).
		if (this.browser == null)
		{
			this.browser = new UIBrowser(base.GetBrowserId(), new OverableUI[][]
			{
				new OverableUI[] { this.resumeButton },
				new OverableUI[] { this.optionButton },
				new OverableUI[] { this.quitterButton }
			}, 0, 0);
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

	/// <summary>
	/// Revenir en arrière depuis la pause reprend le jeu
	/// </summary>
	public override void GoToPreviousMenu()
	{
		// Same effect as the resume button, with the return sound instead of the click sound.
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		instance.PlayGlobalSound("Play_menu_return", false);
		uicontroller.mainMenu.Swap(null, false);
	}

	public MainMenuButton resumeButton;

	public MainMenuButton optionButton;

	public MainMenuButton quitterButton;

	public I18nText[] i18nTexts;

	private AbstractUIBrowser browser;
}

/*
 * Root menu of the title screen: play, options, a full-version button shown only in the demo, and
 * quit, shown only where the platform allows quitting. Init reads both platform flags once and
 * hides the buttons they exclude. Loop, Show, ForceExit, OnClic and GetBrowser then touch only the
 * buttons allowed by those flags. Play and options are handed to MainMenu.Swap, while full version
 * and quit act directly on the platform or the application.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu racine de l'écran titre : jouer, options, version complète (démo) et quitter
/// </summary>
public class RootMainMenu : AbstractMainMenu
{
	public override void Init()
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		this.Hide();
		// Read once here; the flags are not refreshed later, so they hold for as long as the menu
		// lives.
		this.isDemo = plateformController.IsDemo();
		this.canQuit = plateformController.CanQuitApplication();
		this.fullVersionButton.gameObject.SetActive(this.isDemo);
		this.quitButton.gameObject.SetActive(this.canQuit);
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
		this.playButton.Loop();
		this.optionButton.Loop();
		if (this.isDemo)
		{
			this.fullVersionButton.Loop();
			// The full-version shortcut acts as a click on button 2, without the cursor needing to
			// be on it.
			if (GameController.GetInstance().GetInputsController().IsShortcutFullVersion())
			{
				this.OnClic(2);
			}
		}
		if (this.canQuit)
		{
			this.quitButton.Loop();
		}
	}

	public override void Show(AbstractMainMenu previousMenu)
	{
		if (this.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(true);
		this.playButton.InitRoll();
		this.optionButton.InitRoll();
		if (this.isDemo)
		{
			this.fullVersionButton.InitRoll();
		}
		if (this.canQuit)
		{
			this.quitButton.InitRoll();
		}
		// Account name and picture are filled in by the platform each time the menu is shown.
		GameController.GetInstance().GetPlateformController().DisplayAccountInfo(this.accountName, this.accountImage);
	}

	public override void ForceExit()
	{
		this.playButton.ForceExit();
		this.optionButton.ForceExit();
		if (this.isDemo)
		{
			this.fullVersionButton.ForceExit();
		}
		if (this.canQuit)
		{
			this.quitButton.ForceExit();
		}
	}

	public override void OnClic(int buttonId)
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		switch (buttonId)
		{
		case 0:
			instance.PlayGlobalSound("Play_menu_clic", false);
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.selectSaveMenu, true);
			break;
		case 1:
			instance.PlayGlobalSound("Play_menu_clic", false);
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.optionMenu, true);
			break;
		case 2:
			// Checked again here because this case is also reached from the shortcut in Loop, and
			// a disabled button must do nothing.
			if (this.isDemo)
			{
				instance.PlayGlobalSound("Play_generic_valid", false);
				instance.GetPlateformController().GetFullVersion();
			}
			break;
		case 3:
			// Quitting is only possible when the platform allows it; otherwise the click is
			// ignored.
			if (this.canQuit)
			{
				instance.PlayGlobalSound("Play_generic_valid", false);
				Application.Quit();
			}
			break;
		}
	}

	public override bool IsOpen()
	{
		return this.gameObject.activeSelf;
	}

	public override AbstractUIBrowser GetBrowser()
	{
		if (this.browser == null)
		{
			// Rows are added in display order and only for visible buttons. The browser therefore
			// has 2 to 4 rows: 2 for a full game that cannot quit, 4 for a demo that can.
			List<OverableUI[]> lines = new List<OverableUI[]>();
			lines.Add(new OverableUI[] { this.playButton });
			lines.Add(new OverableUI[] { this.optionButton });
			if (this.isDemo)
			{
				lines.Add(new OverableUI[] { this.fullVersionButton });
			}
			if (this.canQuit)
			{
				lines.Add(new OverableUI[] { this.quitButton });
			}
			this.browser = new UIBrowser(base.GetBrowserId(), lines.ToArray(), 0, 0);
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
	/// Le menu racine est le premier menu : il n'y a pas de menu précédent
	/// </summary>
	public override void GoToPreviousMenu()
	{
	}

	public MainMenuButton playButton;

	public MainMenuButton optionButton;

	public MainMenuButton fullVersionButton;

	public MainMenuButton quitButton;

	public Text accountName;

	public RawImage accountImage;

	public I18nText[] i18nTexts;

	private AbstractUIBrowser browser;

	/// <summary>
	/// Both flags come from the platform in Init and gate each use of the two optional buttons.
	/// </summary>
	private bool isDemo;

	private bool canQuit;
}

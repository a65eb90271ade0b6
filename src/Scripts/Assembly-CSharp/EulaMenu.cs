/*
 * License agreement screen with three buttons. One opens the agreement page through the platform
 * controller, accept records acceptance and moves to the root menu, and refuse launches the load
 * screen. Init and Translate both set the link text's line spacing from the spacing saved at Init,
 * and set its font size to 36 for Russian. Back navigation has no effect here.
 */
using UnityEngine;

public class EulaMenu : AbstractMainMenu
{
	public override void Init()
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		I18nType i18n = plateformController.GetOptions().i18n;
		this.Hide();
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Init(i18n, plateformController.GetI18nPlateformType());
		}
		// The original spacing is saved before it is changed, so each later Translate derives the
		// spacing from this base rather than from an already adjusted value.
		this.initialSpacing = this.i18nLinkText.GetText().lineSpacing;
		this.i18nLinkText.GetText().lineSpacing = I18nText.GetLowSpacing(i18n, this.initialSpacing);
		if (i18n == I18nType.RUSSIAN)
		{
			this.i18nLinkText.GetText().fontSize = 36;
		}
		this.browser = null;
	}

	public override void Loop()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		this.linkButton.Loop();
		this.acceptButton.Loop();
		this.refuseButton.Loop();
	}

	public override void Show(AbstractMainMenu previousMenu)
	{
		if (this.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(true);
		this.linkButton.InitRoll();
		this.acceptButton.InitRoll();
		this.refuseButton.InitRoll();
	}

	public override void ForceExit()
	{
		this.linkButton.ForceExit();
		this.acceptButton.ForceExit();
		this.refuseButton.ForceExit();
	}

	public override void OnClic(int buttonId)
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		if (buttonId == 0)
		{
			instance.PlayGlobalSound("Play_generic_valid", false);
			instance.GetPlateformController().OpenWebUrl("https://www.publisher.example/eula/consoles");
			return;
		}
		// Accept flags acceptance on the platform controller, then replaces this screen with the
		// root menu.
		if (buttonId == 1)
		{
			instance.PlayGlobalSound("Play_generic_valid", false);
			instance.GetPlateformController().FlagEulaAccepted();
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.rootMenu, false);
			return;
		}
		if (buttonId != 2)
		{
			return;
		}
		// Refuse (button 2) launches the load screen only if it is not already active, hiding the
		// cursor first. Other ids do nothing.
		LoadUI loadUI = uicontroller.loadUI;
		if (!loadUI.gameObject.activeSelf)
		{
			instance.PlayGlobalSound("Play_generic_annul", false);
			instance.GetInputsController().DisplayCursor(false);
			loadUI.Launch(false);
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
			// Three rows of one button each, in the order link, accept, refuse. The browser stays
			// cached until Init or ResetBrowser clears it.
			this.browser = new UIBrowser(base.GetBrowserId(), new OverableUI[][]
			{
				new OverableUI[]
				{
					this.linkButton
				},
				new OverableUI[]
				{
					this.acceptButton
				},
				new OverableUI[]
				{
					this.refuseButton
				}
			}, 1, 0);
		}
		return this.browser;
	}

	public override void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
	{
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Translate(i18n, i18nPlateformType);
		}
		this.i18nLinkText.GetText().lineSpacing = I18nText.GetLowSpacing(i18n, this.initialSpacing);
		if (i18n == I18nType.RUSSIAN)
		{
			this.i18nLinkText.GetText().fontSize = 36;
		}
	}

	/// <summary>
	/// Empty, so back input leaves the user on this screen until they accept or refuse.
	/// </summary>
	public override void GoToPreviousMenu()
	{
	}

	public void ResetBrowser()
	{
		this.browser = null;
	}

	public MainMenuButton linkButton;

	public MainMenuButton acceptButton;

	public MainMenuButton refuseButton;

	public I18nText[] i18nTexts;

	public I18nText i18nLinkText;

	private AbstractUIBrowser browser;

	private float initialSpacing;
}

/*
 * Confirmation screen for erasing the save. Yes clears all save data and returns to the play menu,
 * while no or back return there without clearing. Init hides and resets the screen, Show activates
 * it once and primes the buttons, Loop updates them while active, and GetBrowser caches a two-row
 * pad layout.
 */
using UnityEngine;

public class DeleteSaveMainMenu : AbstractMainMenu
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
		this.yesButton.Loop();
		this.noButton.Loop();
		this.backButton.Loop();
	}

	public override void Show(AbstractMainMenu previousMenu)
	{
		if (this.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(true);
		this.yesButton.InitRoll();
		this.noButton.InitRoll();
		this.backButton.InitRoll();
		this.backButton.Loop();
	}

	public override void ForceExit()
	{
		this.yesButton.ForceExit();
		this.noButton.ForceExit();
		this.backButton.ForceExit();
	}

	public override void OnClic(int buttonId)
	{
		GameController instance = GameController.GetInstance();
		PlaceController placeController = instance.GetPlaceController();
		// Button 0 wipes the save first, then plays the click sound and leaves through
		// GoToPreviousMenu. That adds the return sound and the swap to the play menu.
		if (buttonId == 0)
		{
			placeController.GetGameSave().ClearAllData();
			instance.PlayGlobalSound("Play_menu_clic", false);
			this.GoToPreviousMenu();
			return;
		}
		// Button 1 swaps to the play menu with the cancel sound. Button 2 does the same through
		// GoToPreviousMenu with the return sound, and other ids do nothing.
		if (buttonId == 1)
		{
			UIController uicontroller = instance.GetUIController();
			instance.PlayGlobalSound("Play_generic_annul", false);
			uicontroller.mainMenu.Swap(uicontroller.mainMenu.playMenu, false);
			return;
		}
		if (buttonId != 2)
		{
			return;
		}
		this.GoToPreviousMenu();
	}

	public override bool IsOpen()
	{
		return this.gameObject.activeSelf;
	}

	public override AbstractUIBrowser GetBrowser()
	{
		if (this.browser == null)
		{
			// Cached until Init or ResetBrowser clears it. Yes and no form one row each, and the
			// back button is left out.
			this.browser = new UIBrowser(base.GetBrowserId(), new OverableUI[][]
			{
				new OverableUI[]
				{
					this.yesButton
				},
				new OverableUI[]
				{
					this.noButton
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
	}

	public override void GoToPreviousMenu()
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		instance.PlayGlobalSound("Play_menu_return", false);
		uicontroller.mainMenu.Swap(uicontroller.mainMenu.playMenu, false);
	}

	public void ResetBrowser()
	{
		this.browser = null;
	}

	public MainMenuButton yesButton;

	public MainMenuButton noButton;

	public MainMenuButton backButton;

	public I18nText[] i18nTexts;

	private AbstractUIBrowser browser;
}

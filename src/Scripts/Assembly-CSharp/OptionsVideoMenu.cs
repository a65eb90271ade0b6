/*
 * The video options page of the main menu. Init loads the available resolutions and current
 * options into four selectors. Each selector change reaches OnClic with its buttonId, which writes
 * the option, marks it for saving and applies it where needed. The resolution selector is hidden
 * and skipped everywhere when the platform offers no resolutions. GetBrowser builds the pad rows
 * once and caches them until ResetBrowser.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Options vidéo : résolution, mode fenêtré, qualité et limitation à 30 images par seconde
/// </summary>
public class OptionsVideoMenu : AbstractMainMenu
{
	public override void Init()
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		AbstractOptions options = plateformController.GetOptions();
		this.resolutions = options.GetAvailableResolutions();
		this.hasResolutions = this.resolutions.Length > 0;
		this.Hide();
		// Values must be set before the selectors' Init, because Init's SetCurrentValue clamps
		// against and indexes that array. Passing true also records each text's original line
		// spacing.
		this.SetOptionsValues(options, true);
		// With an empty list, the resolution selector is deactivated and never initialised, so
		// every later use is guarded by hasResolutions.
		this.resolutionSelector.gameObject.SetActive(this.hasResolutions);
		if (this.hasResolutions)
		{
			this.resolutionSelector.Init(this.GetResolutionId(options));
		}
		this.windowModeSelector.Init(options.GetWindowMode());
		this.qualitySelector.Init(options.GetQuality());
		// Index 1 means on and 0 means off, matching the off/on order of the labels.
		this.lock30FPSSelector.Init(options.IsLock30FPS() ? 1 : 0);
		foreach (I18nText i18nText in this.i18nTexts)
		{
			i18nText.Init(options.i18n, plateformController.GetI18nPlateformType());
		}
		this.browser = null;
	}

	private void SetOptionsValues(AbstractOptions options, bool init)
	{
		I18nType i18n = options.i18n;
		if (this.hasResolutions)
		{
			string[] resolutionValues = new string[this.resolutions.Length];
			for (int i = 0; i < this.resolutions.Length; i++)
			{
				// Each label reads width x height, for example 1920 x 1080.
				resolutionValues[i] = this.resolutions[i].width + " x " + this.resolutions[i].height;
			}
			this.resolutionSelector.SetValues(resolutionValues, i18n, init);
		}
		// Window mode index 0 is full screen and 1 is windowed; quality runs from 0 (low) to 2
		// (high). These indexes go straight to SetWindowMode and SetQuality.
		this.windowModeSelector.SetValues(new string[] { this.fullScreenI18n.GetTranslation(i18n), this.windowedI18n.GetTranslation(i18n) }, i18n, init);
		this.qualitySelector.SetValues(new string[] { this.qualityLowI18n.GetTranslation(i18n), this.qualityMediumI18n.GetTranslation(i18n), this.qualityHighI18n.GetTranslation(i18n) }, i18n, init);
		this.lock30FPSSelector.SetValues(new string[] { this.offI18n.GetTranslation(i18n), this.onI18n.GetTranslation(i18n) }, i18n, init);
	}

	/// <summary>
	/// Cherche la résolution courante parmi les résolutions disponibles (la première sinon)
	/// </summary>
	private int GetResolutionId(AbstractOptions options)
	{
		for (int i = 0; i < this.resolutions.Length; i++)
		{
			if (this.resolutions[i].width == options.GetWidth() && this.resolutions[i].height == options.GetHeight())
			{
				return i;
			}
		}
		// With no match, index 0 is shown, but the stored width and height stay unchanged until
		// the player changes the selector.
		return 0;
	}

	public override void Loop()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		if (this.hasResolutions)
		{
			this.resolutionSelector.Loop();
		}
		this.windowModeSelector.Loop();
		this.qualitySelector.Loop();
		this.lock30FPSSelector.Loop();
		this.backButton.Loop();
	}

	public override void Show(AbstractMainMenu previousMenu)
	{
		// If the page is already open, returning here keeps the current hover state instead of
		// resetting the rolls.
		if (this.gameObject.activeSelf)
		{
			return;
		}
		base.gameObject.SetActive(true);
		if (this.hasResolutions)
		{
			this.resolutionSelector.InitRoll();
		}
		this.windowModeSelector.InitRoll();
		this.qualitySelector.InitRoll();
		this.lock30FPSSelector.InitRoll();
		this.backButton.InitRoll();
		this.backButton.Loop();
	}

	public override void ForceExit()
	{
		if (this.hasResolutions)
		{
			this.resolutionSelector.ForceExit();
		}
		this.windowModeSelector.ForceExit();
		this.qualitySelector.ForceExit();
		this.lock30FPSSelector.ForceExit();
		this.backButton.ForceExit();
	}

	public override void OnClic(int buttonId)
	{
		AbstractPlateform plateformController = GameController.GetInstance().GetPlateformController();
		AbstractOptions options = plateformController.GetOptions();
		switch (buttonId)
		{
		case 0:
			if (this.hasResolutions)
			{
				// The selector index points into resolutions, the same array the labels were built
				// from, so positions line up.
				AbstractOptions.CosResolution resolution = this.resolutions[this.resolutionSelector.GetCurrentValue()];
				options.SetWidth(resolution.width);
				options.SetHeight(resolution.height);
				options.SetNeedSave();
				options.UpdateScreen();
			}
			break;
		case 1:
			options.SetWindowMode(this.windowModeSelector.GetCurrentValue());
			options.SetNeedSave();
			options.UpdateScreen();
			break;
		// Quality is only stored; resolution and window mode call UpdateScreen, and the frame lock
		// calls RefreshFPS instead.
		case 2:
			options.SetQuality(this.qualitySelector.GetCurrentValue());
			options.SetNeedSave();
			break;
		case 3:
			options.SetLock30FPS(this.lock30FPSSelector.GetCurrentValue() == 1);
			options.SetNeedSave();
			options.RefreshFPS(plateformController);
			break;
		case 4:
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
		if (this.browser == null)
		{
			List<OverableUI[]> lines = new List<OverableUI[]>();
			if (this.hasResolutions)
			{
				lines.Add(new OverableUI[] { this.resolutionSelector.over });
			}
			lines.Add(new OverableUI[] { this.windowModeSelector.over });
			lines.Add(new OverableUI[] { this.qualitySelector.over });
			lines.Add(new OverableUI[] { this.lock30FPSSelector.over });
			// The back button is not among the pad rows.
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
		// Relabels the selectors in the new language with init false, keeping the line spacing
		// recorded at Init.
		this.SetOptionsValues(GameController.GetInstance().GetPlateformController().GetOptions(), false);
	}

	public override void GoToPreviousMenu()
	{
		GameController instance = GameController.GetInstance();
		UIController uicontroller = instance.GetUIController();
		instance.PlayGlobalSound("Play_menu_return", false);
		// Going back always returns to the options menu, using the backward animation.
		uicontroller.mainMenu.Swap(uicontroller.mainMenu.optionMenu, false);
	}

	/// <summary>
	/// Clearing the cache makes the next GetBrowser rebuild the rows, for example with or without
	/// the resolution row.
	/// </summary>
	public void ResetBrowser()
	{
		this.browser = null;
	}

	public MainMenuSelector resolutionSelector;

	public MainMenuSelector windowModeSelector;

	public MainMenuSelector qualitySelector;

	public MainMenuSelector lock30FPSSelector;

	public MainMenuButton backButton;

	public I18nText[] i18nTexts;

	public I18nEntry fullScreenI18n;

	public I18nEntry windowedI18n;

	public I18nEntry qualityLowI18n;

	public I18nEntry qualityMediumI18n;

	public I18nEntry qualityHighI18n;

	public I18nEntry offI18n;

	public I18nEntry onI18n;

	private AbstractOptions.CosResolution[] resolutions;

	private bool hasResolutions;

	private AbstractUIBrowser browser;
}

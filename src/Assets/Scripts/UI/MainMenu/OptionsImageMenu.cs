/*
 * Options page for brightness and saturation sliders and a hatching selector, with reset and back
 * buttons and three images driven by the platform. Hatching offers two or three levels depending
 * on the platform's ReduceHatching flag, and the label list decides what each index means. On
 * every active frame the controls are ticked, then each is re-synced from the stored options
 * without raising events, so values changed elsewhere show up here. Clicks report a button id that
 * picks which option is written and marked for saving.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionsImageMenu : AbstractMainMenu
{
    public MainMenuSlider brightnessSelector;
    public MainMenuSlider saturationSelector;
    public MainMenuSelector hatchingSelector;
    public MainMenuButton resetButton;
    public MainMenuButton backButton;
    public Image handheldImg;
    public Image tabletopImg;
    public Image dockedImg;
    public I18nText[] i18nTexts;
    public I18nEntry hatchingOffI18n;
    public I18nEntry hatchingLowI18n;
    public I18nEntry hatchingOnI18n;

    private AbstractUIBrowser browser;

    public override void Init()
    {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        AbstractOptions options = plateform.GetOptions();

        Hide();

        // The hatching labels are in place before the hatching selector receives its stored value.
        SetOptionsValues(options, true);

        this.saturationSelector.Init(options.GetSaturation());
        this.brightnessSelector .Init(options.GetBrightness());
        this.hatchingSelector.Init(options.GetHatching());

        foreach (I18nText t in this.i18nTexts)
        {
            t.Init(options.i18n, plateform.GetI18nPlateformType());
        }

        this.browser = null;
    }

    private void SetOptionsValues(AbstractOptions options, bool init)
    {
        I18nType i18n = options.i18n;

        if (GameController.GetInstance().GetPlateformController().ReduceHatching())
        {
            // Reduced list: 0 off, 1 on. Full list below: 0 off, 1 low, 2 on.
            this.hatchingSelector.SetValues(new string[] { this.hatchingOffI18n.GetTranslation(i18n), this.hatchingOnI18n.GetTranslation(i18n) }, i18n, init);
        }
        else
        {
            this.hatchingSelector.SetValues(new string[] { this.hatchingOffI18n.GetTranslation(i18n), this.hatchingLowI18n.GetTranslation(i18n), this.hatchingOnI18n.GetTranslation(i18n) }, i18n, init);
        }        
    }

    public override void Loop()
    {
        if (this.gameObject.activeSelf)
        {
            AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
            AbstractOptions options = plateform.GetOptions();

            // The platform updates the handheld, tabletop and docked images each frame.
            plateform.UpdateImageOptionsSwitchPitcos(this.handheldImg, this.tabletopImg, this.dockedImg);

            this.saturationSelector.Loop();
            this.brightnessSelector.Loop();
            this.hatchingSelector.Loop();

            this.resetButton.Loop();
            this.backButton.Loop();

            // Runs after the controls are ticked; TryUpdateValue does nothing when the value
            // already matches and never calls OnClic, so this cannot loop back into saving.
            this.saturationSelector.TryUpdateValue(options.GetSaturation());
            this.brightnessSelector.TryUpdateValue(options.GetBrightness());
            this.hatchingSelector.TryUpdateValue(options.GetHatching());
        }
    }

    public override void Show(AbstractMainMenu previousMenu)
    {
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
            this.saturationSelector.InitRoll();
            this.brightnessSelector.InitRoll();
            this.hatchingSelector.InitRoll();
            this.resetButton.InitRoll();
            this.backButton.InitRoll();
            this.backButton.Loop();
        }
    }

    public override void ForceExit()
    {
        this.saturationSelector.ForceExit();
        this.brightnessSelector.ForceExit();
        this.hatchingSelector.ForceExit();
        this.resetButton.ForceExit();
        this.backButton.ForceExit();
    }

    public override void OnClic(int buttonId)
    {
        AbstractOptions options = GameController.GetInstance().GetPlateformController().GetOptions();

        // Ids: 0 brightness, 1 saturation, 2 hatching, 3 reset, 4 back.
        switch (buttonId)
        {
            case 0:
                options.SetBrightness(this.brightnessSelector.GetCurrentValue());
                options.SetNeedSave();
                break;
            case 1:
                options.SetSaturation(this.saturationSelector.GetCurrentValue());
                options.SetNeedSave();
                break;
            case 2:
                options.SetHatching(this.hatchingSelector.GetCurrentValue());
                options.SetNeedSave();
                break;
            case 3:
                // Brightness resets to 10, the middle of 0..20, and saturation to the maximum of
                // 20, both without notification.
                this.brightnessSelector.SetCurrentValue(10, false);
                this.saturationSelector.SetCurrentValue(MainMenuSlider.MAX_VALUE, false);

                if (GameController.GetInstance().GetPlateformController().ReduceHatching())
                {
                    // In the two-label list, index 1 is on, the highest level offered.
                    this.hatchingSelector.SetCurrentValue(1);
                }
                else
                {
                    this.hatchingSelector.SetCurrentValue((int)AbstractOptions.HatchingOption.FULL);
                }

                // The reset values are read back from the selectors and stored with a single save
                // request.
                options.SetBrightness(this.brightnessSelector.GetCurrentValue());
                options.SetSaturation(this.saturationSelector.GetCurrentValue());
                options.SetHatching(this.hatchingSelector.GetCurrentValue());
                options.SetNeedSave();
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
            // Rows from top to bottom: brightness, saturation, hatching, reset; the back button is
            // not a row.
            this.browser = new UIBrowser(GetBrowserId(), new OverableUI[][]
            {
                new OverableUI[] { this.brightnessSelector.over },
                new OverableUI[] { this.saturationSelector.over },
                new OverableUI[] { this.hatchingSelector.over },
                new OverableUI[] { this.resetButton },
            }, 0, 0);
        }

        return this.browser;
    }

    public override void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
    {
        foreach (I18nText t in this.i18nTexts)
        {
            t.Translate(i18n, i18nPlateformType);
        }

        // Rebuilds the hatching labels in the new language without reinitialising the selector.
        SetOptionsValues(GameController.GetInstance().GetPlateformController().GetOptions(), false);
    }

    public override void GoToPreviousMenu()
    {
        GameController c = GameController.GetInstance();
        UIController ui = c.GetUIController();

        c.PlayGlobalSound("Play_menu_return", false);

        ui.mainMenu.Swap(ui.mainMenu.optionMenu, false);
    }

    public void ResetBrowser()
    {
        this.browser = null;
    }
}

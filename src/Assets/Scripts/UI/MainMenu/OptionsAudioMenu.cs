/*
 * Options page for the master, effects and music volumes, each edited with a slider, plus reset
 * and back buttons. Init loads the stored values into the sliders, and Loop ticks every control
 * while the page is active. OnClic receives the button id each control reports, writes the
 * matching value into the options, marks them for saving and reapplies the volumes. The keyboard
 * or pad browser is built lazily and cached until ResetBrowser clears it.
 */
using UnityEngine;

public class OptionsAudioMenu : AbstractMainMenu
{
    public MainMenuSlider volumeSelector;
    public MainMenuSlider vfxSelector;
    public MainMenuSlider musicSelector;
    public MainMenuButton resetButton;
    public MainMenuButton backButton;
    public I18nText[] i18nTexts;

    private AbstractUIBrowser browser;

    public override void Init()
    {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        AbstractOptions options = plateform.GetOptions();

        // The page is hidden first so it starts closed; the sliders are then seeded from the
        // stored options without notifying this menu.
        Hide();

        volumeSelector.Init(options.GetVolume());
        vfxSelector.Init(options.GetVfx());
        musicSelector.Init(options.GetMusic());

        foreach (I18nText t in this.i18nTexts)
        {
            t.Init(options.i18n, plateform.GetI18nPlateformType());
        }

        this.browser = null;
    }

    public override void Loop()
    {
        if (this.gameObject.activeSelf)
        {
            vfxSelector.Loop();
            musicSelector.Loop();
            volumeSelector.Loop();

            resetButton.Loop();
            backButton.Loop();
        }
    }

    public override void Show(AbstractMainMenu previousMenu)
    {
        // Only the change from inactive triggers the reset, so calling Show on an open page keeps
        // the current hover state.
        if (!this.gameObject.activeSelf)
        {
            this.gameObject.SetActive(true);
            vfxSelector.InitRoll();
            musicSelector.InitRoll();
            volumeSelector.InitRoll();

            resetButton.InitRoll();
            backButton.InitRoll();
            backButton.Loop();
        }
    }

    public override void ForceExit()
    {
        vfxSelector.ForceExit();
        musicSelector.ForceExit();
        volumeSelector.ForceExit();

        resetButton.ForceExit();
        backButton.ForceExit();
    }

    public override void OnClic(int buttonId)
    {
        AbstractOptions options = GameController.GetInstance().GetPlateformController().GetOptions();
        // Ids 0 to 2 come from the volume, effects and music sliders, 3 is reset and 4 is back.
        switch (buttonId)
        {
            case 0:
                options.SetVolume(volumeSelector.GetCurrentValue());
                options.SetNeedSave();
                options.UpdateVolumes();
                break;
            case 1:
                options.SetVfx(vfxSelector.GetCurrentValue());
                options.SetNeedSave();
                options.UpdateVolumes();
                break;
            case 2:
                options.SetMusic(musicSelector.GetCurrentValue());
                options.SetNeedSave();
                options.UpdateVolumes();
                break;
            case 3:
                // The sliders are set with notification off so this case does not re-enter OnClic
                // three times; all three options are then written and saved together.
                volumeSelector.SetCurrentValue(MainMenuSlider.MAX_VALUE, false);
                vfxSelector.SetCurrentValue(MainMenuSlider.MAX_VALUE, false);
                musicSelector.SetCurrentValue(MainMenuSlider.MAX_VALUE, false);
                options.SetVolume(volumeSelector.GetCurrentValue());
                options.SetVfx(vfxSelector.GetCurrentValue());
                options.SetMusic(musicSelector.GetCurrentValue());
                options.SetNeedSave();
                options.UpdateVolumes();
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
            // One row per entry, with focus starting at row 0, column 0; the back button is not
            // part of the browser.
            this.browser = new UIBrowser(GetBrowserId(), new OverableUI[][]
            {
                new OverableUI[] { this.volumeSelector.over },
                new OverableUI[] { this.vfxSelector.over },
                new OverableUI[] { this.musicSelector.over },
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
        // Forces GetBrowser to rebuild the grid on its next call.
        this.browser = null;
    }
}

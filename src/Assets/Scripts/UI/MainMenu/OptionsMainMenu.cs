/*
 * Top options page: a language selector, buttons leading to the controls, audio, image and
 * optional video sub-pages, and a back button. Language is stored as an I18nType but edited as an
 * index 0..13 through two matching switch tables, one in Init and its inverse in OnClic. Changing
 * the language saves the choice and retranslates the main menu, the tutorial UI and every in-game
 * tutorial. The video button exists only when the platform reports that option, and that flag
 * gates its looping, reset, exit, click and browser row. Back returns to the pause menu while
 * paused and to the root menu otherwise.
 */
using UnityEngine;

public class OptionsMainMenu : AbstractMainMenu
{
    public MainMenuSelector languageSelector;
    public MainMenuButton optionControlButton;
    public MainMenuButton optionAudioButton;
    public MainMenuButton optionImageButton;
    public MainMenuButton optionVideoButton;
    public MainMenuButton backButton;
    public I18nText[] i18nTexts;
    public I18nEntry languageI18n;

    private AbstractUIBrowser browser;
    private bool hasOptionVideo;

    public override void Init()
    {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        AbstractOptions options = plateform.GetOptions();

        // Fixed at Init; every later check uses this cached flag.
        this.hasOptionVideo = plateform.HasOptionVideo();

        int langId;
        // Maps the stored language to a selector index and must stay the exact inverse of the
        // switch in OnClic. Any language not listed, including English, becomes 0.
        switch(options.i18n)
        {
            case I18nType.FRENCH: langId = 1; break;
            case I18nType.SPANISH_EUROPEAN: langId = 2; break;
            case I18nType.SPANISH_LATIN_AMERICAN: langId = 3; break;
            case I18nType.PORTUGUESE: langId = 4; break;
            case I18nType.GERMAN: langId = 5; break;
            case I18nType.ITALIAN: langId = 6; break;
            case I18nType.CHINESE_SIMPLIFIED: langId = 7; break;
            case I18nType.CHINESE_TRADITIONAL: langId = 8; break;
            case I18nType.JAPANESE: langId = 9; break;
            case I18nType.KOREAN: langId = 10; break;
            case I18nType.RUSSIAN: langId = 11; break;
            case I18nType.CZESH: langId = 12; break;
            case I18nType.POLISH: langId = 13; break;
            default: langId = 0; break;
        }

        Hide();

        // The label list is filled before languageSelector.Init receives langId.
        SetOptionsValues(options, true);
        
        languageSelector.Init(langId);
        this.optionVideoButton.gameObject.SetActive(this.hasOptionVideo);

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
            // Show may disable the back button's animator; the first active frame re-enables it
            // and fires its Show trigger.
            if (!this.backButton.over.enabled)
            {
                this.backButton.over.enabled = true;
                this.backButton.over.SetTrigger("Show");
            }

            languageSelector.Loop();
            optionControlButton.Loop();
            optionAudioButton.Loop();
            optionImageButton.Loop();
            if (this.hasOptionVideo)
            {
                optionVideoButton.Loop();
            }

            backButton.Loop();
        }
    }

    public override void Show(AbstractMainMenu previousMenu)
    {
        if (!this.gameObject.activeSelf)
        {
            MainMenu m = GameController.GetInstance().GetUIController().mainMenu;

            this.gameObject.SetActive(true);
            languageSelector.InitRoll();
            optionControlButton.InitRoll();
            optionAudioButton.InitRoll();
            optionImageButton.InitRoll();
            if (this.hasOptionVideo)
            {
                optionVideoButton.InitRoll();
            }

            backButton.InitRoll();
            backButton.Loop();

            if (this.backButton.gameObject.activeSelf)
            {
                // When coming from the root menu or from no menu, the back button's animator is
                // turned off, so the next Loop re-enables it and fires Show.
                if (previousMenu == null || previousMenu.GetType().Equals(typeof(RootMainMenu)))
                {
                    this.backButton.over.enabled = false;
                }
            }

            // Clearing the sub-pages' cached browsers makes each one rebuild its navigation grid
            // the next time it is requested.
            m.optionAudioMenu.ResetBrowser();
            m.optionImageMenu.ResetBrowser();
            m.optionVideoMenu.ResetBrowser();
        }
    }

    public override void ForceExit()
    {
        languageSelector.ForceExit();
        optionControlButton.ForceExit();
        optionAudioButton.ForceExit();
        optionImageButton.ForceExit();
        if (this.hasOptionVideo)
        {
            optionVideoButton.ForceExit();
        }
        backButton.ForceExit();
    }

    public override void OnClic(int buttonId)
    {
        GameController c = GameController.GetInstance();
        UIController ui = c.GetUIController();
        AbstractPlateform plateform = c.GetPlateformController();
        switch (buttonId)
        {
            case 0:
                AbstractOptions options = plateform.GetOptions();
                int value = languageSelector.GetCurrentValue();
                I18nType newI18n;
                // Converts the index back to a language; for example 9 gives JAPANESE. Anything
                // outside 1..13, including 0, gives ENGLISH.
                switch (value)
                {
                    case 1: newI18n = I18nType.FRENCH; break;
                    case 2: newI18n = I18nType.SPANISH_EUROPEAN; break;
                    case 3: newI18n = I18nType.SPANISH_LATIN_AMERICAN; break;
                    case 4: newI18n = I18nType.PORTUGUESE; break;
                    case 5: newI18n = I18nType.GERMAN; break;
                    case 6: newI18n = I18nType.ITALIAN; break;
                    case 7: newI18n = I18nType.CHINESE_SIMPLIFIED; break;
                    case 8: newI18n = I18nType.CHINESE_TRADITIONAL; break;
                    case 9: newI18n = I18nType.JAPANESE; break;
                    case 10: newI18n = I18nType.KOREAN; break;
                    case 11: newI18n = I18nType.RUSSIAN; break;
                    case 12: newI18n = I18nType.CZESH; break;
                    case 13: newI18n = I18nType.POLISH; break;
                    default: newI18n = I18nType.ENGLISH; break;
                }
                // Stored and marked for saving before retranslating, so the menus' Translate
                // calls, which read options.i18n, see the new language.
                options.i18n = newI18n;
                options.SetNeedSave();
                ui.mainMenu.Translate(newI18n, plateform.GetI18nPlateformType());
                ui.tutorialUI.Translate(newI18n, plateform.GetI18nPlateformType());
                foreach(TutorialElementUI j in ui.ingameTutorials)
                {
                    j.Translate(newI18n, plateform.GetI18nPlateformType());
                }
                break;
            case 1:
                c.PlayGlobalSound("Play_menu_clic", false);
                ui.mainMenu.Swap(ui.mainMenu.optionControlsMenu, true);
                break;
            case 2:
                c.PlayGlobalSound("Play_menu_clic", false);
                ui.mainMenu.Swap(ui.mainMenu.optionAudioMenu, true);
                break;
            case 3:
                c.PlayGlobalSound("Play_menu_clic", false);
                ui.mainMenu.Swap(ui.mainMenu.optionImageMenu, true);
                break;
            case 4:
                // Without the video page the click is ignored, so no sound plays and no swap
                // happens.
                if (this.hasOptionVideo)
                {
                    c.PlayGlobalSound("Play_menu_clic", false);
                    ui.mainMenu.Swap(ui.mainMenu.optionVideoMenu, true);
                }
                break;
            case 5:
                this.GoToPreviousMenu();
                break;
        }
    }

    private void SetOptionsValues(AbstractOptions options, bool init)
    {
        I18nType i18n = options.i18n;
        string translation = this.languageI18n.GetTranslation(i18n);
        // Fourteen entries, one for each index 0..13 in the language tables, all holding the same
        // translated string; the count must match those tables.
        this.languageSelector.SetValues(new string[] { translation, translation, translation, translation, translation, translation, translation, translation, translation, translation, translation, translation, translation, translation }
            , i18n, init);
    }

    public override bool IsOpen()
    {
        return this.gameObject.activeSelf;
    }

    public override AbstractUIBrowser GetBrowser()
    {
        if (this.browser == null)
        {
            // The video row is added only when the platform has that option; the back button is
            // never a row.
            if (this.hasOptionVideo)
            {
                this.browser = new UIBrowser(GetBrowserId(), new OverableUI[][]
                {
                    new OverableUI[] { this.languageSelector.over },
                    new OverableUI[] { this.optionControlButton },
                    new OverableUI[] { this.optionAudioButton },
                    new OverableUI[] { this.optionImageButton },
                    new OverableUI[] { this.optionVideoButton },
                }, 0, 0);
            }
            else
            {
                this.browser = new UIBrowser(GetBrowserId(), new OverableUI[][]
                {
                    new OverableUI[] { this.languageSelector.over },
                    new OverableUI[] { this.optionControlButton },
                    new OverableUI[] { this.optionAudioButton },
                    new OverableUI[] { this.optionImageButton },
                }, 0, 0);
            }
        }

        return this.browser;
    }

    public override void Translate(I18nType i18n, I18nPlateformType i18nPlateformType)
    {
        foreach (I18nText t in this.i18nTexts)
        {
            t.Translate(i18n, i18nPlateformType);
        }

        SetOptionsValues(GameController.GetInstance().GetPlateformController().GetOptions(), false);
    }

    public override void GoToPreviousMenu()
    {
        GameController c = GameController.GetInstance();
        UIController ui = c.GetUIController();

        c.PlayGlobalSound("Play_menu_return", false);

        // While paused, back returns to the pause menu. Otherwise it returns to the root menu and
        // fires the back button's Hide trigger, the counterpart of the Show fired in Loop.
        if (c.GetPauseController().InPause())
        {
            ui.mainMenu.Swap(ui.mainMenu.pauseMenu, false);
        }
        else
        {
            ui.mainMenu.Swap(ui.mainMenu.rootMenu, false);
            this.backButton.over.SetTrigger("Hide");
        }
    }

    public void ResetBrowser()
    {
        this.browser = null;
    }
}

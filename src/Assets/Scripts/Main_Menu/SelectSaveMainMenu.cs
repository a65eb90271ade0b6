/*
 * Runs the save-slot selection screen of the main menu: three slot rows, each with name, time and
 * rune texts, plus a back button. Init records slot 1's font sizes and line spacings as baselines,
 * applies the locale's fonts and reads the saves. Show reads the saves again each time the menu is
 * opened. LoadSaveInfos also records, per slot, whether that save cannot be loaded in demo mode.
 * Loop checks those flags against the platform's current demo state every frame and swaps each row
 * between its details and a lock text and image. OnClic selects a slot and swaps to the play menu,
 * or goes back to the root menu.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectSaveMainMenu : AbstractMainMenu
{

    /// <summary>
    /// Widgets for slot 1: GetSaveInfos fills the three texts, the arrow is shown when the slot can
    /// be loaded, and the lock text and image are shown when the slot is locked in demo mode.
    /// </summary>
    public MainMenuButton save1Button;
    public Text save1Name;
    public Text save1Time;
    public Text save1Runes;
    public Image save1ArrowImg;
    public Text save1LockText;
    public Image save1LockImg;

    /// <summary>
    /// Same widget set for slot 2, toggled by needToLockOnDemo[1].
    /// </summary>
    public MainMenuButton save2Button;
    public Text save2Name;
    public Text save2Time;
    public Text save2Runes;
    public Image save2ArrowImg;
    public Text save2LockText;
    public Image save2LockImg;

    /// <summary>
    /// Same widget set for slot 3, toggled by needToLockOnDemo[2].
    /// </summary>
    public MainMenuButton save3Button;
    public Text save3Name;
    public Text save3Time;
    public Text save3Runes;
    public Image save3ArrowImg;
    public Text save3LockText;
    public Image save3LockImg;

    /// <summary>
    /// Show disables its over animator when the menu is reached from the root menu; the next Loop
    /// enables it again with a "Show" trigger.
    /// </summary>
    public MainMenuButton backButton;
    
    /// <summary>
    /// Static texts, initialised in Init and translated again in Translate.
    /// </summary>
    public I18nText[]   i18nTexts;
    public I18nEntry    saveNameI18n;
    public I18nEntry    saveTimeI18n;
    public I18nEntry    saveRuneI18n;
    public I18nEntry    saveEmptyI18n;
    public I18nEntry[]  levelsI18n;
    /// <summary>
    /// Font sizes applied to the texts of all three slots for Japanese, Korean and both Chinese
    /// locales; other locales get the baselines captured from slot 1.
    /// </summary>
    public int          asiaticNameSize;
    public int          asiaticTimeSize;
    public int          asiaticRuneSize;
    /// <summary>
    /// Each definition returns the font for a locale via GetFont, and that font is shared by the
    /// same text in all three slots.
    /// </summary>
    public FontDefinition nameFont;
    public FontDefinition timeFont;
    public FontDefinition runesFont;

    private AbstractUIBrowser   browser;
    /// <summary>
    /// Read once from slot 1's texts in Init. All three slots are reset to these values, so slot
    /// 1's editor settings act as the reference.
    /// </summary>
    private int                 initialNameSize;
    private int                 initialTimeSize;
    private int                 initialRunesSize;
    private float               initialNameLineSpacing;
    private float               initialTimeLineSpacing;
    private float               initialRunesLineSpacing;
    /// <summary>
    /// One entry per slot, true when the matching save reports it cannot be loaded in demo mode.
    /// LoadSaveInfos fills it and Loop reads it.
    /// </summary>
    private bool[]              needToLockOnDemo;

    /// <summary>
    /// The call order matters: baselines are captured, then fonts are applied, then the saves are
    /// read into the lock array.
    /// </summary>
    public override void Init()
    {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        I18nType i18n = plateform.GetOptions().i18n;

        Hide();
        foreach ( I18nText text in i18nTexts )
            text.Init( i18n, plateform.GetI18nPlateformType() );

        // These must be read before ChangeFont, which overwrites fontSize for Asian locales;
        // reading them afterwards would make the Asian sizes the baseline.
        initialNameSize = save1Name.fontSize;
        initialTimeSize = save1Time.fontSize;
        initialRunesSize = save1Runes.fontSize;
        initialNameLineSpacing = save1Name.lineSpacing;
        initialTimeLineSpacing = save1Time.lineSpacing;
        initialRunesLineSpacing = save1Runes.lineSpacing;
        // The array must exist before LoadSaveInfos writes slots 0 to 2 into it.
        needToLockOnDemo = new bool[ 3 ];
        ChangeFont( i18n );

        LoadSaveInfos();
        // Cleared so the next GetBrowser call builds a new browser.
        browser = null;
    }

    /// <summary>
    /// Each slot is locked only when its flag is set and the platform is currently in demo mode.
    /// The active state of the slot's time text marks which layout is showing, so widgets are
    /// toggled only when the state changes. Example: slot 1 is flagged, and demo mode ends while
    /// the menu is open; the else branch sees the time text hidden and restores the details.
    /// </summary>
    public override void Loop()
    {
        if ( gameObject.activeSelf )
        {
            bool isDemo = GameController.GetInstance().GetPlateformController().IsDemo();
            if ( needToLockOnDemo[ 0 ] && isDemo )
            {
                if ( save1Time.gameObject.activeSelf )
                {
                    save1Time.gameObject.SetActive( false );
                    save1Runes.gameObject.SetActive( false );
                    save1ArrowImg.gameObject.SetActive( false );
                    save1LockText.gameObject.SetActive( true );
                    save1LockImg.gameObject.SetActive( true );
                }
            }
            else if ( !save1Time.gameObject.activeSelf )
            {
                save1Time.gameObject.SetActive( true );
                save1Runes.gameObject.SetActive( true );
                save1ArrowImg.gameObject.SetActive( true );
                save1LockText.gameObject.SetActive( false );
                save1LockImg.gameObject.SetActive( false );
            }

            if ( needToLockOnDemo[ 1 ] && isDemo )
            {
                if ( save2Time.gameObject.activeSelf )
                {
                    save2Time.gameObject.SetActive( false );
                    save2Runes.gameObject.SetActive( false );
                    save2ArrowImg.gameObject.SetActive( false );
                    save2LockText.gameObject.SetActive( true );
                    save2LockImg.gameObject.SetActive( true );
                }
            }
            else if ( !save2Time.gameObject.activeSelf )
            {
                save2Time.gameObject.SetActive( true );
                save2Runes.gameObject.SetActive( true );
                save2ArrowImg.gameObject.SetActive( true );
                save2LockText.gameObject.SetActive( false );
                save2LockImg.gameObject.SetActive( false );
            }

            if ( needToLockOnDemo[ 2 ] && isDemo )
            {
                if ( save3Time.gameObject.activeSelf )
                {
                    save3Time.gameObject.SetActive( false );
                    save3Runes.gameObject.SetActive( false );
                    save3ArrowImg.gameObject.SetActive( false );
                    save3LockText.gameObject.SetActive( true );
                    save3LockImg.gameObject.SetActive( true );
                }
            }
            else if ( !save3Time.gameObject.activeSelf )
            {
                save3Time.gameObject.SetActive( true );
                save3Runes.gameObject.SetActive( true );
                save3ArrowImg.gameObject.SetActive( true );
                save3LockText.gameObject.SetActive( false );
                save3LockImg.gameObject.SetActive( false );
            }

            // Paired with Show, which disables this animator when arriving from the root menu.
            if ( !backButton.over.enabled )
            {
                backButton.over.enabled = true;
                backButton.over.SetTrigger( "Show" );
            }

            // The buttons are updated after the slot visibility changes for this frame.
            save1Button.Loop();
            save2Button.Loop();
            save3Button.Loop();
            backButton.Loop();
        }
    }


    /// <summary>
    /// Does nothing if the menu is already active, so repeated calls don't reset the rollovers or
    /// read the saves again.
    /// </summary>
    public override void Show(AbstractMainMenu previousMenu)
    {
        if ( !gameObject.activeSelf )
        {
            gameObject.SetActive( true );
            // InitRoll resets each button's hover flags and hides its separate over object.
            save1Button.InitRoll();
            save2Button.InitRoll();
            save3Button.InitRoll();
            backButton.InitRoll();
            backButton.Loop();

            // Compares the exact type, so a subclass of RootMainMenu does not count as the
            // previous menu.
            if ( backButton.gameObject.activeSelf && previousMenu != null && previousMenu.GetType().Equals(typeof(RootMainMenu))  )
                backButton.over.enabled = false;

            // Reads the three saves again on every opening instead of keeping the data from Init.
            LoadSaveInfos();
            // Makes the play menu reset its browser before this menu can swap to it.
            GameController.GetInstance().GetUIController().mainMenu.playMenu.ResetBrowser();
        }
    }

    /// <summary>
    /// Indexes saves 0 to 2 directly, so GetGameSaves must return at least three entries. Unlike
    /// Loop, it sets every widget without checking its current state. Slot layout: details unless
    /// demo mode is on and the save can't be loaded in demo.
    /// </summary>
    private void LoadSaveInfos()
    {
        GameController gameController = GameController.GetInstance();
        GameSave[] saves = gameController.GetPlaceController().GetGameSaves();

        bool isDemo = gameController.GetPlateformController().IsDemo();
        saves[ 0 ].GetSaveInfos( save1Name, save1Time, save1Runes );
        // The flag is stored even outside demo mode, so Loop can lock the slot if the demo state
        // changes later.
        needToLockOnDemo[ 0 ] = !saves[ 0 ].CanBeLoadOnDemo();
        if ( !isDemo || !needToLockOnDemo[ 0 ] )
        {
            save1Time.gameObject.SetActive( true );
            save1Runes.gameObject.SetActive( true );
            save1ArrowImg.gameObject.SetActive( true );
            save1LockText.gameObject.SetActive( false );
            save1LockImg.gameObject.SetActive( false );
        }
        else
        {
            save1Time.gameObject.SetActive( false );
            save1Runes.gameObject.SetActive( false );
            save1ArrowImg.gameObject.SetActive( false );
            save1LockText.gameObject.SetActive( true );
            save1LockImg.gameObject.SetActive( true );
        }

        saves[ 1 ].GetSaveInfos( save2Name, save2Time, save2Runes );
        needToLockOnDemo[ 1 ] = !saves[ 1 ].CanBeLoadOnDemo();
        if ( !isDemo || !needToLockOnDemo[ 1 ] )
        {
            save2Time.gameObject.SetActive( true );
            save2Runes.gameObject.SetActive( true );
            save2ArrowImg.gameObject.SetActive( true );
            save2LockText.gameObject.SetActive( false );
            save2LockImg.gameObject.SetActive( false );
        }
        else
        {
            save2Time.gameObject.SetActive( false );
            save2Runes.gameObject.SetActive( false );
            save2ArrowImg.gameObject.SetActive( false );
            save2LockText.gameObject.SetActive( true );
            save2LockImg.gameObject.SetActive( true );
        }

        saves[ 2 ].GetSaveInfos( save3Name, save3Time, save3Runes );
        needToLockOnDemo[ 2 ] = !saves[ 2 ].CanBeLoadOnDemo();
        if ( !isDemo || !needToLockOnDemo[ 2 ] )
        {
            save3Time.gameObject.SetActive( true );
            save3Runes.gameObject.SetActive( true );
            save3ArrowImg.gameObject.SetActive( true );
            save3LockText.gameObject.SetActive( false );
            save3LockImg.gameObject.SetActive( false );
        }
        else
        {
            save3Time.gameObject.SetActive( false );
            save3Runes.gameObject.SetActive( false );
            save3ArrowImg.gameObject.SetActive( false );
            save3LockText.gameObject.SetActive( true );
            save3LockImg.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// Deactivates the menu immediately, with no sound, trigger or menu swap, unlike
    /// GoToPreviousMenu.
    /// </summary>
    public override void ForceExit()
    {
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Ids 0 to 2 select the save with the same index and open the play menu; id 3 goes back; any
    /// other id does nothing.
    /// </summary>
    public override void OnClic(int buttonId)
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();

        switch ( buttonId )
        {
            case 0:
                gameController.PlayGlobalSound( "Play_menu_clic", false );
                gameController.GetPlaceController().SelectGameSave( 0 );
                uiController.mainMenu.Swap( uiController.mainMenu.playMenu, true );
                break;

            case 1:
                gameController.PlayGlobalSound( "Play_menu_clic", false );
                gameController.GetPlaceController().SelectGameSave( 1 );
                uiController.mainMenu.Swap( uiController.mainMenu.playMenu, true );
                break;

            case 2:
                gameController.PlayGlobalSound( "Play_menu_clic", false );
                gameController.GetPlaceController().SelectGameSave( 2 );
                uiController.mainMenu.Swap( uiController.mainMenu.playMenu, true );
                break;

            case 3:
                GoToPreviousMenu();
                break;
        }
    }

    public override bool IsOpen()
    {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Built on first request as three rows of one button each, holding only the slot buttons, so
    /// the back button is not reachable through it. It is cached until Init or ResetBrowser clears
    /// it.
    /// </summary>
    public override AbstractUIBrowser GetBrowser()
    {
        if ( browser == null )
        {
            browser = new UIBrowser( GetBrowserId()
                                   , new OverableUI[][] { new OverableUI[] { save1Button }
                                                        , new OverableUI[] { save2Button }
                                                        , new OverableUI[] { save3Button } }
                                   , 0
                                   , 0
                                  );
        }
        return browser;
    }

    /// <summary>
    /// Only the static texts are retranslated; slot contents come from the saves and are not reread
    /// here.
    /// </summary>
    public override void Translate( I18nType i18n, I18nPlateformType i18nPlateformType )
    {
        foreach ( I18nText text in i18nTexts )
        {
            text.Translate( i18n, i18nPlateformType );
        }
        ChangeFont( i18n );
    }

    /// <summary>
    /// Font, spacing and size are each set for the same three texts in every slot.
    /// </summary>
    private void ChangeFont( I18nType i18n )
    {
        //Font partagée
        save1Name.font      = nameFont.GetFont( i18n );
        save1Time.font      = timeFont.GetFont( i18n );
        save1Runes.font     = runesFont.GetFont( i18n );

        save2Name.font      = nameFont.GetFont( i18n );
        save2Time.font      = timeFont.GetFont( i18n );
        save2Runes.font     = runesFont.GetFont( i18n );

        save3Name.font      = nameFont.GetFont( i18n );
        save3Time.font      = timeFont.GetFont( i18n );
        save3Runes.font     = runesFont.GetFont( i18n );

        //Spacing
        save1Name.lineSpacing = I18nText.GetSpacing( i18n, initialNameLineSpacing );
        // Spacing is always derived from the stored baseline rather than the current value, so
        // repeated locale changes don't compound.
        save1Time.lineSpacing = I18nText.GetSpacing( i18n, initialTimeLineSpacing );
        save1Runes.lineSpacing = I18nText.GetSpacing( i18n, initialRunesLineSpacing );

        save2Name.lineSpacing = I18nText.GetSpacing( i18n, initialNameLineSpacing );
        save2Time.lineSpacing = I18nText.GetSpacing( i18n, initialTimeLineSpacing );
        save2Runes.lineSpacing = I18nText.GetSpacing( i18n, initialRunesLineSpacing );

        save3Name.lineSpacing = I18nText.GetSpacing( i18n, initialNameLineSpacing );
        save3Time.lineSpacing = I18nText.GetSpacing( i18n, initialTimeLineSpacing );
        save3Runes.lineSpacing = I18nText.GetSpacing( i18n, initialRunesLineSpacing );


        //Font et resize si nécessaire
        switch ( i18n )
        {
            // These four locales share the asiatic sizes.
            case I18nType.JAPANESE:
            case I18nType.CHINESE_SIMPLIFIED:
            case I18nType.CHINESE_TRADITIONAL:
            case I18nType.KOREAN:
                save1Name.fontSize = asiaticNameSize;
                save1Time.fontSize = asiaticTimeSize;
                save1Runes.fontSize = asiaticRuneSize;
                save2Name.fontSize = asiaticNameSize;
                save2Time.fontSize = asiaticTimeSize;
                save2Runes.fontSize = asiaticRuneSize;
                save3Name.fontSize = asiaticNameSize;
                save3Time.fontSize = asiaticTimeSize;
                save3Runes.fontSize = asiaticRuneSize;
                break;

            // Restores the Init baselines, so switching from an Asian locale back to another one
            // undoes the enlarged or reduced sizes.
            default:
                save1Name.fontSize = initialNameSize;
                save1Time.fontSize = initialTimeSize;
                save1Runes.fontSize = initialRunesSize;
                save2Name.fontSize = initialNameSize;
                save2Time.fontSize = initialTimeSize;
                save2Runes.fontSize = initialRunesSize;
                save3Name.fontSize = initialNameSize;
                save3Time.fontSize = initialTimeSize;
                save3Runes.fontSize = initialRunesSize;
                break;
        }
    }

    /// <summary>
    /// Plays the return sound, swaps to the root menu and fires "Hide" on the back button's over
    /// animator, the counterpart of the "Show" trigger set in Loop.
    /// </summary>
    public override void GoToPreviousMenu()
    {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();
        gameController.PlayGlobalSound("Play_menu_return", false);
        uiController.mainMenu.Swap(uiController.mainMenu.rootMenu, false);
        backButton.over.SetTrigger("Hide");
    }

    /// <summary>
    /// Forces GetBrowser to rebuild the slot grid on its next call.
    /// </summary>
    public void ResetBrowser()
    {
        browser = null;
    }
}

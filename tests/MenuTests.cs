using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A2, A4–A9, A11–A16: the title, its main menu, the options and the pause.</summary>
public class MenuTests
{
    private static string[] Events()
    {
        return AkSoundEngine.postedEvents.Select(e => e.name).ToArray();
    }

    [Fact]
    public void BootShowsTheTitleMenuAndStartsTheWind()
    {
        GameController gameController = World.BootTitle();
        MainMenu menu = gameController.uiController.mainMenu;
        Assert.True(menu.IsOpen());
        Assert.True(menu.WaitPressButton());
        Assert.True(menu.pressButton.activeSelf);
        Assert.Same(World.titleScreen, gameController.GetPlaceController().GetCurrentPlace());
        Assert.True(World.titleScreen.gameObject.activeSelf);
        Assert.Contains("Play_wind_global", Events());
        Assert.Contains("Play_amb_lvl1", Events());
        Assert.Equal(3, gameController.GetPlaceController().GetGameSaves().Length);
    }

    [Fact]
    public void FirstButtonPressShowsTheEulaAndAcceptingItOpensTheRootMenu()
    {
        GameController gameController = World.BootTitle();
        MainMenu menu = gameController.uiController.mainMenu;
        World.PressButton();
        Assert.False(menu.WaitPressButton());
        World.EndSwap();
        Assert.Same(menu.eulaMenu, menu.GetCurrentMenu());
        World.Click(menu.eulaMenu.acceptButton);
        World.EndSwap();
        Assert.Equal(1, PlayerPrefs.GetInt("COS_EULA_LOCAL", 0));
        Assert.Same(menu.rootMenu, menu.GetCurrentMenu());
        Assert.True(menu.rootMenu.gameObject.activeSelf);
        Assert.False(menu.eulaMenu.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void ChoosingASaveSlotSelectsItAndOpensThePlayMenu()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = gameController.uiController.mainMenu;
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        Assert.Same(menu.selectSaveMenu, menu.GetCurrentMenu());
        Assert.Equal("EMPTY", menu.selectSaveMenu.save2Name.text);
        World.Click(menu.selectSaveMenu.save2Button);
        World.EndSwap();
        Assert.Same(gameController.GetPlaceController().GetGameSaves()[1], gameController.GetPlaceController().GetGameSave());
        Assert.Same(menu.playMenu, menu.GetCurrentMenu());
        Assert.True(menu.playMenu.newGameText.gameObject.activeSelf);
        Assert.False(menu.playMenu.deleteButton.gameObject.activeSelf);
    }

    [Fact]
    public void NewGameBlinksToTheEntryPortalWithThePlayer()
    {
        GameController gameController = World.StartNewGame();
        World.AssertNoException();
        Assert.NotNull(gameController.GetPlayerController());
        Assert.Equal(new Vector3(3, 0, 4), gameController.GetPlayerController().transform.position);
        Assert.Same(World.entry, gameController.GetPlaceController().GetCurrentPlace());
        Assert.False(gameController.uiController.mainMenu.IsOpen());
        Assert.False(gameController.GetPlaceController().IsOnTitleScreen());
    }

    [Fact]
    public void EscapePausesEveryAnimatorAndTheSoundThenResumeRestoresThem()
    {
        GameController gameController = World.StartNewGame();
        MainMenu menu = gameController.uiController.mainMenu;
        Animator animator = gameController.GetPlayerController().GetComponentInChildren<Animator>();
        animator.speed = 2;
        World.PressKey(KeyCode.Escape);
        Assert.True(gameController.GetPauseController().InPause());
        Assert.Equal(0, animator.speed);
        Assert.Contains("Global_pause", Events());
        World.EndSwap();
        Assert.Same(menu.pauseMenu, menu.GetCurrentMenu());
        World.Click(menu.pauseMenu.resumeButton);
        World.EndSwap();
        Assert.False(menu.IsOpen());
        Assert.False(gameController.GetPauseController().InPause());
        Assert.Equal(2, animator.speed);
        World.AssertNoException();
    }

    [Fact]
    public void DeletingASaveRemovesItsFilesAndEmptiesTheSlot()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = gameController.uiController.mainMenu;
        GameSave gameSave = gameController.GetPlaceController().GetGameSaves()[0];
        gameSave.GetGameSession().SavePlaces("0_1|0|60", false);
        gameSave.GetGameSession().SaveJournal("1", false);
        string folder = Path.Combine(Application.persistentDataPath, "Local");
        Assert.Equal(4, Directory.GetFiles(folder, "*_0*").Length);
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        World.Click(menu.selectSaveMenu.save1Button);
        World.EndSwap();
        Assert.True(menu.playMenu.deleteButton.gameObject.activeSelf);
        World.Click(menu.playMenu.deleteButton);
        World.EndSwap();
        World.Click(menu.deleteSaveMenu.yesButton);
        World.EndSwap();
        Assert.Empty(Directory.GetFiles(folder, "*_0*"));
        Assert.True(gameSave.IsEmptySave());
        Assert.Equal(new PlaceId(LevelType.ABBAYE, 0), gameSave.GetCurrentPlaceId());
        Assert.Same(menu.playMenu, menu.GetCurrentMenu());
        World.AssertNoException();
    }

    private static MainMenu OpenOptions(GameController gameController, MainMenuButton subMenuButton)
    {
        MainMenu menu = gameController.uiController.mainMenu;
        World.Click(menu.rootMenu.optionButton);
        World.EndSwap();
        if (subMenuButton != null)
        {
            World.Click(subMenuButton);
            World.EndSwap();
        }
        return menu;
    }

    [Fact]
    public void AudioSlidersSetTheVolumeRtpcsAndLeavingSavesThem()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionAudioButton);
        Assert.Same(menu.optionAudioMenu, menu.GetCurrentMenu());
        World.Click(menu.optionAudioMenu.volumeSelector.left);
        World.Click(menu.optionAudioMenu.musicSelector.left);
        World.Click(menu.optionAudioMenu.musicSelector.left);
        World.Click(menu.optionAudioMenu.vfxSelector.left);
        Assert.Equal(95, AkSoundEngine.rtpcValues[("MASTER_Volume", null)]);
        Assert.Equal(90, AkSoundEngine.rtpcValues[("MUSIC_Volume", null)]);
        Assert.Equal(95, AkSoundEngine.rtpcValues[("SFX_Volume", null)]);
        Assert.Equal(95, AkSoundEngine.rtpcValues[("VOICES_Volume", null)]);
        World.Click(menu.optionAudioMenu.backButton);
        World.EndSwap();
        Assert.Equal(18, PlayerPrefs.GetInt(AbstractOptions.MUSIC_KEY, 0));
        Assert.Equal(19, PlayerPrefs.GetInt(AbstractOptions.VOLUME_KEY, 0));
        World.Click(menu.optionMenu.optionAudioButton);
        World.EndSwap();
        World.Click(menu.optionAudioMenu.resetButton);
        Assert.Equal(100, AkSoundEngine.rtpcValues[("MUSIC_Volume", null)]);
        Assert.Equal(20, menu.optionAudioMenu.musicSelector.GetCurrentValue());
        World.AssertNoException();
    }

    [Fact]
    public void LanguageSelectorTranslatesTheMenusAndFlagsTheOptions()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, null);
        World.Click(menu.optionMenu.languageSelector.right);
        Assert.Equal(I18nType.FRENCH, gameController.GetPlateformController().GetOptions().i18n);
        Assert.Equal("Appuyez sur un bouton", menu.pressButton.GetComponent<Text>().text);
        Assert.Equal("Nouvelle partie", menu.playMenu.newGameText.GetText().text);
        World.Click(menu.optionMenu.backButton);
        World.EndSwap();
        Assert.Equal((int)I18nType.FRENCH, PlayerPrefs.GetInt(AbstractOptions.LANGUAGE_KEY, -1));
        World.AssertNoException();
    }

    [Fact]
    public void QuitToTitleRebuildsTheGameControllerOnTheTitle()
    {
        GameController gameController = World.StartNewGame();
        MainMenu menu = gameController.uiController.mainMenu;
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        World.Click(menu.pauseMenu.quitterButton);
        World.EndSwap();
        Assert.Same(menu.confirmQuitMenu, menu.GetCurrentMenu());
        World.Click(menu.confirmQuitMenu.yesButton);
        Assert.True(gameController.uiController.loadUI.gameObject.activeSelf);
        gameController.uiController.loadUI.EndAnimation();
        StandInEngine.Frame();
        GameController title = GameController.GetInstance();
        Assert.NotNull(title);
        Assert.NotSame(gameController, title);
        Assert.True(gameController == null);
        Assert.True(title.GetPlaceController().IsOnTitleScreen());
        Assert.True(title.uiController.mainMenu.WaitPressButton());
        Assert.Null(title.GetPlayerController());
        Assert.Contains("Stop_wind_global", Events());
        World.AssertNoException();
    }

    [Fact]
    public void ImageOptionsChangeBrightnessAndTheHatchingShaderRates()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionImageButton);
        AbstractOptions options = gameController.GetPlateformController().GetOptions();
        World.Click(menu.optionImageMenu.brightnessSelector.right);
        World.Click(menu.optionImageMenu.saturationSelector.left);
        World.Click(menu.optionImageMenu.hatchingSelector.left);
        StandInEngine.Frame();
        Assert.Equal(11, options.GetBrightness());
        Assert.Equal(19, options.GetSaturation());
        Assert.Equal(1, options.GetHatching());
        Assert.Equal(0.6f, Shader.GetGlobalFloat("_UiHatchingRate"));
        Assert.Equal(0.3f, Shader.GetGlobalFloat("_MainUiHatchingRate"));
        World.Click(menu.optionImageMenu.resetButton);
        StandInEngine.Frame();
        Assert.Equal(10, options.GetBrightness());
        Assert.Equal(2, options.GetHatching());
        Assert.Equal(1f, Shader.GetGlobalFloat("_MainUiHatchingRate"));
        World.AssertNoException();
    }

    [Fact]
    public void ControlOptionsSetTheRadarModeAndSwitchToThePad()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionControlButton);
        World.Click(menu.optionControlsMenu.radarSelector.left);
        Assert.Equal((int)PlaceController.RadarMode.TOGGLE, gameController.GetPlateformController().GetOptions().GetRadar());
        World.Click(menu.optionControlsMenu.controllerSelector.right);
        Assert.IsType<PadController>(gameController.GetInputsController());
        World.AssertNoException();
    }

    [Fact]
    public void APadButtonSwitchesToThePadAndAnUnpluggedPadPausesUntilOneIsPlugged()
    {
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = World.BootToRootMenu();
            player.SetButton("Action", true);
            StandInEngine.Frame();
            player.SetButton("Action", false);
            StandInEngine.Frame();
            Assert.IsType<PadController>(gameController.GetInputsController());
            Assert.True(gameController.uiController.unpluggedUI.IsOpen());
            Assert.True(gameController.GetPauseController().InPause());
            player.controllers.Joysticks.Add(new Rewired.Joystick("Xbox Controller"));
            StandInEngine.Frame();
            Assert.False(gameController.uiController.unpluggedUI.IsOpen());
            Assert.False(gameController.GetPauseController().InPause());
            Assert.Equal(InputsController.ControllerType.XBOX, gameController.GetInputsController().GetControllerType());
            World.AssertNoException();
        }
        finally
        {
            player.SetButton("Action", false);
            player.controllers.Joysticks.Clear();
        }
    }

    [Fact]
    public void VideoOptionsSetTheWindowModeQualityAndFpsLock()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionVideoButton);
        Assert.Same(menu.optionVideoMenu, menu.GetCurrentMenu());
        Assert.Equal(QualityController.QualityMode.HIGH, gameController.GetPlateformController().GetQualityMode());
        World.Click(menu.optionVideoMenu.windowModeSelector.right);
        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        World.Click(menu.optionVideoMenu.qualitySelector.left);
        Assert.Equal(QualityController.QualityMode.MEDIUM, gameController.GetPlateformController().GetQualityMode());
        World.Click(menu.optionVideoMenu.lock30FPSSelector.right);
        Assert.True(gameController.GetPlateformController().GetOptions().IsLock30FPS());
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        World.Click(menu.optionVideoMenu.backButton);
        World.EndSwap();
        Assert.Equal(1, PlayerPrefs.GetInt(AbstractOptions.WINDOW_MODE_KEY, 0));
        World.AssertNoException();
    }

    [Fact]
    public void RefusingTheEulaReloadsTheTitleWithoutAcceptingIt()
    {
        GameController gameController = World.BootTitle();
        MainMenu menu = gameController.uiController.mainMenu;
        World.PressButton();
        World.EndSwap();
        World.Click(menu.eulaMenu.refuseButton);
        Assert.True(gameController.uiController.loadUI.gameObject.activeSelf);
        gameController.uiController.loadUI.EndAnimation();
        StandInEngine.Frame();
        Assert.Equal(0, PlayerPrefs.GetInt("COS_EULA_LOCAL", 0));
        Assert.NotSame(gameController, GameController.GetInstance());
        Assert.True(GameController.GetInstance().uiController.mainMenu.WaitPressButton());
        World.AssertNoException();
    }

    [Fact]
    public void AFullSliderIgnoresAClickPastItsEnd()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionAudioButton);
        AkSoundEngine.postedEvents.Clear();
        World.Click(menu.optionAudioMenu.musicSelector.right);
        Assert.Equal(20, gameController.GetPlateformController().GetOptions().GetMusic());
        Assert.Equal(100, AkSoundEngine.rtpcValues[("MUSIC_Volume", null)]);
        Assert.DoesNotContain("Play_menu_clic", Events());
    }

    [Fact]
    public void AnsweringNoKeepsTheSaveAndTheGameGoesOn()
    {
        GameController gameController = World.StartNewGame();
        MainMenu menu = gameController.uiController.mainMenu;
        GameSave gameSave = gameController.GetPlaceController().GetGameSave();
        gameSave.GetGameSession().SavePlaces("0_0|0|60", false);
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        World.Click(menu.pauseMenu.quitterButton);
        World.EndSwap();
        World.Click(menu.confirmQuitMenu.noButton);
        World.EndSwap();
        Assert.Same(menu.pauseMenu, menu.GetCurrentMenu());
        Assert.Same(gameController, GameController.GetInstance());
        Assert.False(gameSave.IsEmptySave());
        Assert.False(gameController.uiController.loadUI.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void BackFromTheSaveSlotsSelectsNoSave()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = gameController.uiController.mainMenu;
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        World.Click(menu.selectSaveMenu.backButton);
        World.EndSwap();
        Assert.Same(menu.rootMenu, menu.GetCurrentMenu());
        Assert.Null(gameController.GetPlaceController().GetGameSave());
        World.AssertNoException();
    }
}

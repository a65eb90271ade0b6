/*
 * Runs the main menu's option screens end to end from a booted game and checks their side effects
 * on the sound engine, PlayerPrefs, shader globals, the quality and screen settings, the active
 * input controller and the Rewired pads. Each test starts with World.BootToRootMenu, drives the UI
 * through World.Click or World.PressKey, and calls World.EndSwap after any click that moves to
 * another menu so the transition finishes before the next step. OpenOptions is the shared route
 * into the options tree. Most tests finish with World.AssertNoException. The pad tests clean up in
 * a finally block because they change the static Rewired player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Main menu navigation, the options, the pad and the localisation.</summary>
public class MenuTests
{
    /// <summary>
    /// Reduces the events recorded by AkSoundEngine to their names so a test can look for one sound
    /// event by its string.
    /// </summary>
    private static string[] Events()
    {
        return AkSoundEngine.postedEvents.Select(e => e.name).ToArray();
    }

    /// <summary>
    /// Clicks the root menu's option button, then optionally one sub-menu button, finishing each
    /// swap, and returns the main menu. With a null button it stops on the options menu, which the
    /// language tests use.
    /// </summary>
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

    /// <summary>
    /// Each selector step is worth five RTPC points: music moves from 20 to 18 steps after two left
    /// clicks, and its RTPC reads 90. The single vfx click is checked against both SFX_Volume and
    /// VOICES_Volume.
    /// </summary>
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
        // The step values are read from PlayerPrefs only after back is clicked and the swap ends,
        // so the test shows they are written on leaving the audio menu.
        World.Click(menu.optionAudioMenu.backButton);
        World.EndSwap();
        Assert.Equal(18, PlayerPrefs.GetInt(AbstractOptions.MUSIC_KEY, 0));
        Assert.Equal(19, PlayerPrefs.GetInt(AbstractOptions.VOLUME_KEY, 0));
        World.Click(menu.optionMenu.optionAudioButton);
        World.EndSwap();
        // Reset is checked on both sides: the music selector returns to 20 and the RTPC returns to
        // 100.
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
        // One right click from the default language lands on French. The assertions check that
        // already open text, such as the press-button prompt and the new-game label, is
        // retranslated at once.
        World.Click(menu.optionMenu.languageSelector.right);
        Assert.Equal(I18nType.FRENCH, gameController.GetPlateformController().GetOptions().i18n);
        Assert.Equal("Appuyez sur un bouton", menu.pressButton.GetComponent<Text>().text);
        Assert.Equal("Nouvelle partie", menu.playMenu.newGameText.GetText().text);
        World.Click(menu.optionMenu.backButton);
        World.EndSwap();
        // The language key is read with a default of -1, so a missing save would fail the check
        // instead of matching a real enum value.
        Assert.Equal((int)I18nType.FRENCH, PlayerPrefs.GetInt(AbstractOptions.LANGUAGE_KEY, -1));
        World.AssertNoException();
    }

    [Fact]
    public void ImageOptionsChangeTheColourEffectsBrightnessAndSaturationAndTheHatchingShaderRates()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionImageButton);
        AbstractOptions options = gameController.GetPlateformController().GetOptions();
        World.Click(menu.optionImageMenu.brightnessSelector.right);
        World.Click(menu.optionImageMenu.saturationSelector.left);
        World.Click(menu.optionImageMenu.hatchingSelector.left);
        // A frame runs before anything is read, so the values are checked as they stand after that
        // frame.
        StandInEngine.Frame();
        // The settings map to material floats as follows: brightness 11 steps becomes 1.1, which
        // is a tenth per step, and saturation 19 becomes 0.95, which is a twentieth per step.
        // Hatching LOW sets the two shader rates to 0.6 and 0.3.
        Assert.Equal(11, options.GetBrightness());
        Assert.Equal(19, options.GetSaturation());
        Assert.Equal((int)AbstractOptions.HatchingOption.LOW, options.GetHatching());
        Assert.Equal(0.6f, Shader.GetGlobalFloat("_UiHatchingRate"));
        Assert.Equal(0.3f, Shader.GetGlobalFloat("_MainUiHatchingRate"));
        // Clearing the recorded blits makes blits[0] the blit produced by this OnRenderImage call
        // with null source and destination.
        Graphics.blits.Clear();
        gameController.GetCameraController().GetColorEffect().OnRenderImage(null, null);
        Assert.Equal(1.1f, Graphics.blits[0].material.GetFloat("_Brightness"));
        Assert.Equal(0.95f, Graphics.blits[0].material.GetFloat("_Saturation"));
        // After reset, brightness is back to 10 and hatching is FULL, which puts
        // _MainUiHatchingRate at 1.
        World.Click(menu.optionImageMenu.resetButton);
        StandInEngine.Frame();
        Assert.Equal(10, options.GetBrightness());
        Assert.Equal((int)AbstractOptions.HatchingOption.FULL, options.GetHatching());
        Assert.Equal(1f, Shader.GetGlobalFloat("_MainUiHatchingRate"));
        World.AssertNoException();
    }

    [Fact]
    public void ControlOptionsSetTheRadarModeAndSwitchToThePad()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionControlButton);
        // One left click moves the radar to TOGGLE, and one right click on the controller selector
        // replaces the inputs controller with a PadController.
        World.Click(menu.optionControlsMenu.radarSelector.left);
        Assert.Equal((int)PlaceController.RadarMode.TOGGLE, gameController.GetPlateformController().GetOptions().GetRadar());
        World.Click(menu.optionControlsMenu.controllerSelector.right);
        Assert.IsType<PadController>(gameController.GetInputsController());
        World.AssertNoException();
    }

    [Fact]
    public void APadButtonSwitchesToThePadAndAnUnpluggedPadPausesUntilOneIsPlugged()
    {
        // Player 0 comes from Rewired's static ReInput registry, so the button and joystick set
        // here are undone in the finally block even when an assertion throws.
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = World.BootToRootMenu();
            // Pressing Action and releasing it on separate frames is enough to switch to the pad.
            // Because no joystick is attached yet, the unplugged screen opens and the game pauses.
            player.SetButton("Action", true);
            StandInEngine.Frame();
            player.SetButton("Action", false);
            StandInEngine.Frame();
            Assert.IsType<PadController>(gameController.GetInputsController());
            Assert.True(gameController.uiController.unpluggedUI.IsOpen());
            Assert.True(gameController.GetPauseController().InPause());
            // Attaching a joystick and running one frame closes the unplugged screen, lifts the
            // pause and sets the controller type from the joystick's name.
            player.controllers.Joysticks.Add(new Rewired.Joystick("Xbox Controller"));
            StandInEngine.Frame();
            Assert.False(gameController.uiController.unpluggedUI.IsOpen());
            Assert.False(gameController.GetPauseController().InPause());
            Assert.Equal(InputsController.ControllerType.XBOX, gameController.GetInputsController().GetControllerType());
            World.AssertNoException();
        }
        finally
        {
            World.Unplug(player, "Action");
        }
    }

    [Fact]
    public void VideoOptionsSetTheWindowModeQualityAndFpsLock()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionVideoButton);
        Assert.Same(menu.optionVideoMenu, menu.GetCurrentMenu());
        // The default quality is HIGH. One left click brings it to MEDIUM, and QualitySettings
        // then reports level 1.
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
        // One right click on the window mode gives Windowed, which is saved as 1 once the menu is
        // left.
        Assert.Equal(1, PlayerPrefs.GetInt(AbstractOptions.WINDOW_MODE_KEY, 0));
        World.AssertNoException();
    }

    [Fact]
    public void ASliderPartJumpsTheSliderToItsValueOnlyWhileTheButtonIsDown()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionAudioButton);
        MainMenuSlider music = menu.optionAudioMenu.musicSelector;
        AkSoundEngine.postedEvents.Clear();
        // A slide part clicked while no mouse button is held leaves the slider at its value of 20.
        music.slideParts[5].CheckClick();
        Assert.Equal(20, music.GetCurrentValue());
        // With the button held through a frame, part 5 sets the music to 5 steps, which is an RTPC
        // of 25 at five per step. The menu click sound is posted, which is why the event log was
        // cleared before.
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        music.slideParts[5].CheckClick();
        Input.SetMouseButton(0, false);
        Assert.Equal(5, gameController.GetPlateformController().GetOptions().GetMusic());
        Assert.Equal(25, AkSoundEngine.rtpcValues[("MUSIC_Volume", null)]);
        Assert.Contains("Play_menu_clic", Events());
        World.AssertNoException();
    }

    [Fact]
    public void ASonyPadLightsItsBarInThePlacesColour()
    {
        Rewired.Player player = Rewired.ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = World.BootToRootMenu();
            // The abbaye palette is given distinct Sony colours so the assertions can tell which
            // one each pad model received.
            LevelColors colors = World.placeController.levelDefinition.abbayeColors;
            colors.psColor = new Color(1, 0, 0, 1);
            colors.ps5Color = new Color(0, 0, 1, 1);
            Rewired.ControllerExtensions.DualSenseExtension dualSense = new Rewired.ControllerExtensions.DualSenseExtension();
            player.controllers.Joysticks.Add(new Rewired.Joystick("Sony DualSense", dualSense));
            // A D-pad press on a DualSense makes the pad active as type PS and lights its bar in
            // ps5Color.
            player.SetButton("DPadUp", true);
            StandInEngine.Frame();
            player.SetButton("DPadUp", false);
            StandInEngine.Frame();
            Assert.Equal(InputsController.ControllerType.PS, gameController.GetInputsController().GetControllerType());
            Assert.Equal(colors.ps5Color, dualSense.lightColor);
            Rewired.ControllerExtensions.DualShock4Extension dualShock = new Rewired.ControllerExtensions.DualShock4Extension();
            // Replacing joystick 0 with a DualShock 4 and running one frame is enough for its bar
            // to take psColor instead.
            player.controllers.Joysticks[0] = new Rewired.Joystick("Sony DualShock 4", dualShock);
            StandInEngine.Frame();
            Assert.Equal(colors.psColor, dualShock.lightColor);
            World.AssertNoException();
        }
        finally
        {
            World.Unplug(player, "DPadUp");
        }
    }

    [Fact]
    public void AFullSliderIgnoresAClickPastItsEnd()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionAudioButton);
        // The music starts at the full 20 steps, so a right click changes nothing: it stays at 20
        // and 100. The empty event log shows that no click sound was posted.
        AkSoundEngine.postedEvents.Clear();
        World.Click(menu.optionAudioMenu.musicSelector.right);
        Assert.Equal(20, gameController.GetPlateformController().GetOptions().GetMusic());
        Assert.Equal(100, AkSoundEngine.rtpcValues[("MUSIC_Volume", null)]);
        Assert.DoesNotContain("Play_menu_clic", Events());
    }

    [Fact]
    public void JapaneseTakesItsTranslationFontAndAsiaticSize()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, null);
        Text press = menu.pressButton.GetComponent<Text>();
        // The prompt starts in the Latin font, so the later check shows that the font really
        // changes.
        Assert.Same(World.fonts.latinFont, press.font);
        // Nine right clicks from the default language land on Japanese.
        for (int i = 0; i < 9; i++)
        {
            World.Click(menu.optionMenu.languageSelector.right);
        }
        Assert.Equal(I18nType.JAPANESE, gameController.GetPlateformController().GetOptions().i18n);
        Assert.Equal("ボタンを押してください", press.text);
        Assert.Same(World.fonts.japaneseFont, press.font);
        // Japanese swaps in its own font and a size of 40 on the same Text component.
        Assert.Equal(40, press.fontSize);
        World.AssertNoException();
    }

    [Fact]
    public void EscapeGoesBackToThePreviousMenu()
    {
        GameController gameController = World.BootToRootMenu();
        MainMenu menu = OpenOptions(gameController, gameController.uiController.mainMenu.optionMenu.optionAudioButton);
        // Each Escape goes back exactly one level, from audio to options and then to the root,
        // with a swap finished in between. The audio menu's object ends up inactive.
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        Assert.Same(menu.optionMenu, menu.GetCurrentMenu());
        World.PressKey(KeyCode.Escape);
        World.EndSwap();
        Assert.Same(menu.rootMenu, menu.GetCurrentMenu());
        Assert.False(menu.optionAudioMenu.gameObject.activeSelf);
        World.AssertNoException();
    }
}

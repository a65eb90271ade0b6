/*
 * Checks how the game finds its current platform object and how each platform keeps its options,
 * saves and achievements. Each test starts with NewWorld, which resets the shared world and the
 * Steam sign-in state and points Application.persistentDataPath at a folder of its own. Passing an
 * earlier folder back in models a next launch that reads what the first one stored. ScenePlateform
 * adds a platform component and then asks AbstractPlateform.GetCurrentPlateform for it, as the
 * game does. The assertions read PlayerPrefs, files under the folder, and the recorded sound
 * events, scene requests and opened URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>The platforms, their options and achievements.</summary>
public class PlateformTests
{
    /// <summary>A fresh world whose persistent data lives in a folder of its own.</summary>
    public static string NewWorld(string folder = null)
    {
        // The world is reset first and Steam is signed out, so no platform from an earlier test
        // can be returned. The Steam achievement list is static and is emptied separately.
        World.Reset();
        SteamManager.SignOutForTest();
        SteamUserStats.achievements.Clear();
        // With no folder given, a new one is made under the temp path as cos-tests plus a 32-digit
        // GUID (format "N" has no hyphens). A folder that is passed in is reused as it is.
        folder ??= Path.Combine(Path.GetTempPath(), "cos-tests", Guid.NewGuid().ToString("N"));
        // Every file a platform writes lands under this path, for example Local/cos_settings.cos
        // or Steam_42/places_0.cos, which is where the tests look for them.
        Application.persistentDataPath = folder;
        return folder;
    }

    /// <summary>The platform a scene holds, as the game gets it.</summary>
    public static T ScenePlateform<T>() where T : AbstractPlateform
    {
        // Only the component is created here. The returned value comes from the game's own lookup,
        // and the cast throws if that lookup picks a platform of another type.
        new GameObject(typeof(T).Name).AddComponent<T>();
        return (T)AbstractPlateform.GetCurrentPlateform();
    }

    private static string Settings(string folder)
    {
        // Reads the settings file that the console platforms write in the Local folder. It throws
        // if the file was never written.
        return File.ReadAllText(Path.Combine(folder, "Local", "cos_settings.cos"));
    }

    /// <summary>
    /// The component is put in the scene before Program.Main, so startup has to pick it up rather
    /// than create one.
    /// </summary>
    [Fact]
    public void SceneHeldPcPlateformStartsWithItsOptionsAndTheSplashVideosPlayThenEnd()
    {
        string folder = NewWorld();
        PCPlateform pc = new GameObject("Plateform").AddComponent<PCPlateform>();
        List<string> scenes = new List<string>();
        // The handler is attached before Main runs so that scene requests made during startup are
        // recorded. Finding "tour" among them shows the splash sequence reached its end.
        StandInEngine.SceneRequested += scene => scenes.Add(scene);
        Program.Main(new[] { "900" });
        Assert.Same(pc, AbstractPlateform.GetCurrentPlateform());
        Assert.IsType<PlayerPrefOptions>(pc.GetOptions());
        Assert.IsType<PCSaveManager>(pc.GetSaveManager());
        Assert.True(Directory.Exists(Path.Combine(folder, "Local")));
        // The two splash events must be the only events posted, and in this order.
        Assert.Equal(new[] { "Play_Focus_logo", "Play_Fenlato_splashscreen" }, AkSoundEngine.postedEvents.Select(e => e.name).ToArray());
        Assert.Contains("tour", scenes);
    }

    /// <summary>
    /// With no platform in the scene, the lookup creates a SteamPlateform on an object named
    /// PlateformManager in the DontDestroyOnLoad scene. A second call returns that same instance
    /// instead of making another.
    /// </summary>
    [Fact]
    public void WithoutPlateformInTheSceneSteamIsCreatedOnceAndKept()
    {
        NewWorld();
        AbstractPlateform plateform = AbstractPlateform.GetCurrentPlateform();
        Assert.IsType<SteamPlateform>(plateform);
        Assert.Equal("PlateformManager", plateform.gameObject.name);
        Assert.Equal("DontDestroyOnLoad", plateform.gameObject.scene.name);
        Assert.NotNull(plateform.GetOptions());
        Assert.Same(plateform, AbstractPlateform.GetCurrentPlateform());
    }

    /// <summary>
    /// Options are changed, flagged with SetNeedSave and then saved. A second launch in the same
    /// folder reads them back during OnGameLaunched and applies them to the screen, not just to
    /// stored values: window mode 1 gives Windowed at 1280x720 with the cursor unlocked.
    /// </summary>
    [Fact]
    public void ChangedOptionsAreStoredAndReadBackByTheNextLaunch()
    {
        string folder = NewWorld();
        PCPlateform pc = ScenePlateform<PCPlateform>();
        AbstractOptions options = pc.GetOptions();
        options.i18n = I18nType.FRENCH;
        options.SetVfx(7);
        options.SetRadar((int)PlaceController.RadarMode.TOGGLE);
        options.SetBrightness(3);
        options.SetHatching((int)AbstractOptions.HatchingOption.LOW);
        options.SetLock30FPS(true);
        options.SetWindowMode(1);
        options.SetWidth(1280);
        options.SetHeight(720);
        options.SetNeedSave();
        options.TrySaveOptions(pc.GetSaveManager());

        NewWorld(folder);
        PCPlateform next = ScenePlateform<PCPlateform>();
        next.OnGameLaunched();
        AbstractOptions loaded = next.GetOptions();
        Assert.Equal(I18nType.FRENCH, loaded.i18n);
        Assert.Equal(7, loaded.GetVfx());
        Assert.Equal((int)PlaceController.RadarMode.TOGGLE, loaded.GetRadar());
        Assert.Equal(3, loaded.GetBrightness());
        Assert.Equal((int)AbstractOptions.HatchingOption.LOW, loaded.GetHatching());
        Assert.True(loaded.IsLock30FPS());
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
    }

    /// <summary>
    /// SetNeedSave is never called here, so TrySaveOptions stores nothing and the next launch reads
    /// the default VFX of 20 instead of 7.
    /// </summary>
    [Fact]
    public void OptionsAreOnlyStoredWhenFlagged()
    {
        string folder = NewWorld();
        PCPlateform pc = ScenePlateform<PCPlateform>();
        pc.GetOptions().SetVfx(7);
        pc.GetOptions().TrySaveOptions(pc.GetSaveManager());
        NewWorld(folder);
        Assert.Equal(20, ScenePlateform<PCPlateform>().GetOptions().GetVfx());
    }

    /// <summary>
    /// Out-of-range stored values are brought back into range when read: VFX 99 becomes 20 and
    /// hatching -3 becomes OFF.
    /// </summary>
    [Fact]
    public void StoredValuesOutOfRangeAreClampedAndTheResolutionKeptToNativeAndRatio()
    {
        NewWorld();
        // The monitor offers 1280x720 and 3440x1080. Only the 3440-wide mode is listed as
        // available, and the stored 3440x1080 is applied as 2581x1080 in FullScreenWindow with the
        // cursor confined.
        Screen.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 3440, height = 1080 } };
        PlayerPrefs.SetInt(AbstractOptions.VFX_KEY, 99);
        PlayerPrefs.SetInt(PlayerPrefOptions.HATCHING_KEY, -3);
        PlayerPrefs.SetInt(AbstractOptions.RESOLUTION_WIDTH_KEY, 3440);
        PlayerPrefs.SetInt(AbstractOptions.RESOLUTION_HEIGHT_KEY, 1080);
        AbstractOptions options = ScenePlateform<PCPlateform>().GetOptions();
        Assert.Equal(20, options.GetVfx());
        Assert.Equal((int)AbstractOptions.HatchingOption.OFF, options.GetHatching());
        Assert.Equal((2581, 1080, FullScreenMode.FullScreenWindow), (Screen.width, Screen.height, Screen.fullScreenMode));
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
        Assert.Equal(new[] { 3440 }, options.GetAvailableResolutions().Select(r => r.width).ToArray());

        // A fresh folder with a stored 1000x500, which is not in the expected list, falls back to
        // 1920x1080.
        NewWorld();
        PlayerPrefs.SetInt(AbstractOptions.RESOLUTION_WIDTH_KEY, 1000);
        PlayerPrefs.SetInt(AbstractOptions.RESOLUTION_HEIGHT_KEY, 500);
        options = ScenePlateform<PCPlateform>().GetOptions();
        Assert.Equal((1920, 1080), (options.GetWidth(), options.GetHeight()));
    }

    /// <summary>
    /// The achievements string has one character per AchievementType at the enum's index, 'l' for
    /// locked and 'u' for unlocked. The expected value puts 'u' at END_GOOD's index followed by 15
    /// more 'l'.
    /// </summary>
    [Fact]
    public void PcAchievementIsKeptInPlayerPrefsAndReloadedAtLaunch()
    {
        string folder = NewWorld();
        ScenePlateform<PCPlateform>().UnlockAchievement(AchievementType.END_GOOD);
        NewWorld(folder);
        // The string is read after NewWorld(folder), so it is still there on the next launch. The
        // unlock itself is only loaded once OnGameLaunched runs.
        Assert.Equal(new string('l', (int)AchievementType.END_GOOD) + "u" + new string('l', 15), PlayerPrefs.GetString("COS_ACHIEVEMENTS_LOCAL"));
        PCPlateform pc = ScenePlateform<PCPlateform>();
        pc.OnGameLaunched();
        Assert.True(pc.IsUnlockAchievement(AchievementType.END_GOOD));
        Assert.False(pc.IsUnlockAchievement(AchievementType.END_BAD));
    }

    /// <summary>
    /// Signing in with account 42 names the save folder and the achievements key "Steam_42". The
    /// finally block signs out again even if an assertion fails.
    /// </summary>
    [Fact]
    public void SignedInSteamSavesUnderItsAccountAndSyncsAchievementsBothWays()
    {
        string folder = NewWorld();
        SteamManager.SignInForTest(42);
        try
        {
            SteamUserStats.achievements.Add("END_BAD");
            AbstractPlateform steam = AbstractPlateform.GetCurrentPlateform();
            Assert.True(steam.CanLaunchGame());
            // END_BAD is already unlocked on Steam before launch, and OnGameLaunched copies it
            // into the local state.
            steam.OnGameLaunched();
            Assert.True(steam.IsUnlockAchievement(AchievementType.END_BAD));
            // Only the first nine characters are compared, so this matches only while END_BAD sits
            // at index 8.
            Assert.Equal(new string('l', (int)AchievementType.END_BAD) + "u", PlayerPrefs.GetString("COS_ACHIEVEMENTS_Steam_42").Substring(0, 9));
            // Syncing also works the other way: a local unlock is pushed to the Steam achievement
            // list.
            steam.UnlockAchievement(AchievementType.PROGRESS_FIRST_PAGE);
            Assert.Contains("PROGRESS_FIRST_PAGE", SteamUserStats.achievements);
            steam.GetSaveManager().SaveFile("places_0.cos", "save");
            Assert.True(File.Exists(Path.Combine(folder, "Steam_42", "places_0.cos")));
            // The signed-in account is remembered so that a later signed-out launch can use its
            // folder.
            Assert.Equal("Steam_42", PlayerPrefs.GetString("PREVIOUS_STEAM_ACCOUNT"));
            steam.GetFullVersion();
            // After GetFullVersion, NeedForcePause reports true once and false on the next call.
            Assert.True(steam.NeedForcePause());
            Assert.False(steam.NeedForcePause());
        }
        finally
        {
            SteamManager.SignOutForTest();
        }
    }

    /// <summary>
    /// Signed out, Steam refuses to launch the game and keeps unlocks only in the LOCAL prefs
    /// string. Saves go to the folder of the account remembered from an earlier sign-in.
    /// </summary>
    [Fact]
    public void SignedOutSteamWaitsKeepsAchievementsLocalAndUsesThePreviousAccountFolder()
    {
        string folder = NewWorld();
        PlayerPrefs.SetString("PREVIOUS_STEAM_ACCOUNT", "Steam_42");
        AbstractPlateform steam = AbstractPlateform.GetCurrentPlateform();
        Assert.False(steam.CanLaunchGame());
        steam.UnlockAchievement(AchievementType.END_GOOD);
        Assert.Empty(SteamUserStats.achievements);
        Assert.Equal('u', PlayerPrefs.GetString("COS_ACHIEVEMENTS_LOCAL")[(int)AchievementType.END_GOOD]);
        steam.GetSaveManager().SaveFile("places_0.cos", "save");
        Assert.True(File.Exists(Path.Combine(folder, "Steam_42", "places_0.cos")));
        steam.GetFullVersion();
        // Single also checks that exactly one URL was opened: the store page, reached through the
        // browser.
        Assert.Contains("store.steampowered.com", Application.openedUrls.Single());
    }

    /// <summary>
    /// The Epic platform stores achievements in the LOCAL prefs string and saves in the Local
    /// folder, and it sends the full-version request to the Epic store page.
    /// </summary>
    [Fact]
    public void DrmFreeLayersSaveLocallyWithoutSdk()
    {
        string folder = NewWorld();
        EosPlateform eos = ScenePlateform<EosPlateform>();
        eos.UnlockAchievement(AchievementType.OPTIONNAL_BELL);
        Assert.Equal('u', PlayerPrefs.GetString("COS_ACHIEVEMENTS_LOCAL")[(int)AchievementType.OPTIONNAL_BELL]);
        eos.GetSaveManager().SaveFile("journal_0.cos", "save");
        Assert.True(File.Exists(Path.Combine(folder, "Local", "journal_0.cos")));
        eos.GetFullVersion();
        Assert.Contains("store.epicgames.com", Application.openedUrls.Single());

        // Same folder, next launch. The GOG platform is not logged in, yet it saves under the
        // remembered Galaxy_7 account folder.
        NewWorld(folder);
        PlayerPrefs.SetString("PREVIOUS_GOG_ACCOUNT", "Galaxy_7");
        GogPlateform gog = ScenePlateform<GogPlateform>();
        Assert.False(gog.IsLoggedOnSplashScreen());
        gog.GetSaveManager().SaveFile("journal_0.cos", "save");
        Assert.True(File.Exists(Path.Combine(folder, "Galaxy_7", "journal_0.cos")));
    }

    /// <summary>
    /// The mobile configuration clamps a stored FULL hatching down to LOW, runs at quality level 1,
    /// and turns off quitting, controller switching and async place loading.
    /// </summary>
    [Fact]
    public void AndroidRunsTheMobileConfigurationWithClampedHatching()
    {
        NewWorld();
        PlayerPrefs.SetInt(AndroidOptions.HATCHING_KEY, (int)AbstractOptions.HatchingOption.FULL);
        AndroidPlateform android = ScenePlateform<AndroidPlateform>();
        android.OnGameLaunched();
        Assert.IsType<AndroidOptions>(android.GetOptions());
        Assert.Equal((int)AbstractOptions.HatchingOption.LOW, android.GetOptions().GetHatching());
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Equal(QualityController.QualityMode.LOW, android.GetQualityMode());
        Assert.Equal(QualityController.GenerationLevel.GEN8_LOW, android.GetGenerationLevel());
        Assert.False(android.CanQuitApplication() || android.CanSwitchControllerType() || android.CanLoadPlaceAsync());
        Assert.True(android.ReduceHatching() && android.HasTouch());
        android.GetOptions().SetMusic(4);
        android.GetOptions().SetNeedSave();
        // Android writes its options to PlayerPrefs. The music value of 4 is found under MUSIC_KEY
        // after the flagged save.
        android.GetOptions().TrySaveOptions(android.GetSaveManager());
        Assert.Equal(4, PlayerPrefs.GetInt(AbstractOptions.MUSIC_KEY));
    }

    /// <summary>
    /// The settings file is written before the platform exists: one valid line, one out-of-range
    /// value and one that is not a number.
    /// </summary>
    [Fact]
    public void Ps4SplashWaitsForThePreloadThenRebuildsItsOptionsFromTheSettingsFile()
    {
        string folder = NewWorld();
        // The Local folder is created first, since File.WriteAllText does not create missing
        // directories.
        Directory.CreateDirectory(Path.Combine(folder, "Local"));
        File.WriteAllText(Path.Combine(folder, "Local", "cos_settings.cos"), "COS_VFX=5\nCOS_RADAR=9\nCOS_MUSIC=loud\n");
        PS4Plateform ps4 = new GameObject("Plateform").AddComponent<PS4Plateform>();
        List<string> scenes = new List<string>();
        StandInEngine.SceneRequested += scene => scenes.Add(scene);
        Program.Main(new[] { "900" });
        Assert.Contains("tour", scenes);
        Assert.IsType<PS4SaveManager>(ps4.GetSaveManager());
        // Once Main returns, the preload has finished and no save operation is still pending.
        Assert.False(ps4.GetSaveManager().HasOperationInProgress());
        // From the file, VFX 5 is kept, radar 9 falls back to OFF, and music "loud" falls back to
        // the default of 20.
        Assert.Equal(5, ps4.GetOptions().GetVfx());
        Assert.Equal((int)PlaceController.RadarMode.OFF, ps4.GetOptions().GetRadar());
        Assert.Equal(20, ps4.GetOptions().GetMusic());
        Assert.Equal(QualityController.QualityMode.HIGH, ps4.GetQualityMode());
        Assert.Equal(QualityController.GenerationLevel.GEN8, ps4.GetGenerationLevel());
        // The EULA flag is written to the settings file, but an unlocked achievement adds no
        // COS_ACHIEVEMENTS line there on this platform.
        ps4.FlagEulaAccepted();
        ps4.UnlockAchievement(AchievementType.END_GOOD);
        Assert.Contains("COS_EULA_LOCAL=1", Settings(folder));
        Assert.DoesNotContain("COS_ACHIEVEMENTS", Settings(folder));
    }

    /// <summary>
    /// The Switch starts at MEDIUM quality. Once the screen is 1280x720 it reports LOW, and
    /// saturation reads from a separate setting that is still at its default of 20.
    /// </summary>
    [Fact]
    public void SwitchKeepsDockedAndPortableImageSettingsApart()
    {
        string folder = NewWorld();
        SwitchPlateform nintendo = ScenePlateform<SwitchPlateform>();
        Assert.Equal(QualityController.QualityMode.MEDIUM, nintendo.GetQualityMode());
        nintendo.GetOptions().SetSaturation(5);
        Screen.SetResolution(1280, 720, true);
        Assert.Equal(QualityController.QualityMode.LOW, nintendo.GetQualityMode());
        Assert.Equal(20, nintendo.GetOptions().GetSaturation());
        nintendo.GetOptions().SetNeedSave();
        nintendo.GetOptions().TrySaveOptions(nintendo.GetSaveManager());
        nintendo.FlagEulaAccepted();
        // The value of 5 set before the resolution change is saved under the DOCKED key. The next
        // launch reads it back along with the EULA flag.
        Assert.Contains("COS_SATURATION_DOCKED=5\n", Settings(folder));

        NewWorld(folder);
        SwitchPlateform next = ScenePlateform<SwitchPlateform>();
        Assert.Equal(5, next.GetOptions().GetSaturation());
        Assert.True(next.IsEulaAccepted());
        Assert.True(next.NeedReloadAllOnBackTitle());
    }

    /// <summary>The Switch writes its achievements line with its other options, so that a second launch reads them back.</summary>
    [Fact]
    public void SwitchKeepsAnUnlockedAchievementAtTheNextLaunch()
    {
        string folder = NewWorld();
        SwitchPlateform nintendo = ScenePlateform<SwitchPlateform>();
        nintendo.UnlockAchievement(AchievementType.PROGRESS_N3);

        NewWorld(folder);
        SwitchPlateform next = ScenePlateform<SwitchPlateform>();
        // Achievements are read in OnGameLaunched, not when the component is created, so the check
        // comes after that call.
        next.OnGameLaunched();
        Assert.True(next.IsUnlockAchievement(AchievementType.PROGRESS_N3));
    }

    /// <summary>
    /// On Xbox the achievements string is stored as a COS_ACHIEVEMENTS_LOCAL line in the settings
    /// file. The check covers its prefix up to the 'u' of META_ALL_TERMINAL.
    /// </summary>
    [Fact]
    public void XboxStoresItsAchievementsInTheSettingsFile()
    {
        string folder = NewWorld();
        XboxOnePlateform xbox = ScenePlateform<XboxOnePlateform>();
        Assert.True(xbox.CanLaunchGame());
        xbox.UnlockAchievement(AchievementType.META_ALL_TERMINAL);
        Assert.Contains("COS_ACHIEVEMENTS_LOCAL=" + new string('l', (int)AchievementType.META_ALL_TERMINAL) + "u", Settings(folder));

        NewWorld(folder);
        XboxOnePlateform next = ScenePlateform<XboxOnePlateform>();
        next.OnGameLaunched();
        Assert.True(next.IsUnlockAchievement(AchievementType.META_ALL_TERMINAL));
    }

    /// <summary>
    /// Passing end-game infos with 12 runes keeps nothing, because the PC platform is not a demo.
    /// GetDemoNbRunes then reports -1.
    /// </summary>
    [Fact]
    public void NoPlateformIsADemoSoEndGameRunesAreNotKept()
    {
        NewWorld();
        PCPlateform pc = ScenePlateform<PCPlateform>();
        pc.SetEndGameInfos(12, InputsController.ControllerType.XBOX);
        Assert.False(pc.IsDemo());
        Assert.Equal(-1, pc.GetDemoNbRunes());
        Assert.True(pc.CanRetryUnlockAchievements());
    }

    /// <summary>
    /// The DEVOTS language gets runes 0 and 1 and its page 0 is revealed.
    /// </summary>
    [Fact]
    public void AValidatedJournalPageUnlocksTheFirstPageAchievementThroughThePlateform()
    {
        GameController gameController = World.StartNewGame();
        LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        Journal journal = gameController.GetJournal();
        devots.AddRunes(new[] { 0, 1 });
        devots.RevelePage(0, false, false, true);
        // Each pass runs a frame and then ends the journal animation, for at most 10 passes, until
        // the journal reports it is open.
        for (int i = 0; i < 10 && !journal.IsOpened(); i++)
        {
            StandInEngine.Frame();
            journal.EndAnimation();
        }
        JournalSlotUI[] slots = journal.devotLanguage.pages[0].GetPageSlots();
        slots[0].Select(devots.GetRuneData(0), true);
        slots[1].Select(devots.GetRuneData(1), true);
        // Filling both slots is not enough on its own. The unlock waits for the end of both keys'
        // validation animations.
        Assert.False(gameController.GetPlateformController().IsUnlockAchievement(AchievementType.PROGRESS_FIRST_PAGE));
        journal.devotLanguage.keys[0].OnEndValidAnimation();
        journal.devotLanguage.keys[1].OnEndValidAnimation();
        World.AssertNoException();
        Assert.True(gameController.GetPlateformController().IsUnlockAchievement(AchievementType.PROGRESS_FIRST_PAGE));
        Assert.False(gameController.GetPlateformController().IsUnlockAchievement(AchievementType.PROGRESS_HALF_RUNES));
        // The LOCAL string starts with 'u', so PROGRESS_FIRST_PAGE is achievement index 0.
        Assert.StartsWith("u", PlayerPrefs.GetString("COS_ACHIEVEMENTS_LOCAL"));
    }

    [Fact]
    public void ARevelatorInThePlaceUnlocksItsAchievementUnlessItsConditionFailsAndAnUnsetConditionIsSkipped()
    {
        // Bell's condition has no associated interactive and is skipped, so bell unlocks
        // OPTIONNAL_BELL and ends in state 1. Games requires bell to be in state 0, so its
        // condition fails and OPTIONNAL_GAMES stays locked.
        AchievementRevelator bell = null, games = null;
        // The hook runs while the entry place is built, so both revelators are in its interactive
        // list from the start. The finally block clears it so that later tests build a plain entry
        // place.
        World.onEntry = root =>
        {
            bell = World.Add<AchievementRevelator>(root);
            bell.achievement = AchievementType.OPTIONNAL_BELL;
            bell.conditions = new[] { new AbstractInteractiveState.OperatedOperation() };
            games = World.Add<AchievementRevelator>(root);
            games.achievement = AchievementType.OPTIONNAL_GAMES;
            games.conditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = bell, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 0 } };
            bell.soundEvents = games.soundEvents = new string[0];
            root.GetComponent<Place>().allInteractives.values = new AbstractStatefullInteractive[] { bell, games };
        };
        try
        {
            GameController gameController = World.StartNewGame();
            StandInEngine.Frame();
            World.AssertNoException();
            Assert.True(gameController.GetPlateformController().IsUnlockAchievement(AchievementType.OPTIONNAL_BELL));
            Assert.Equal(1, bell.GetState());
            Assert.False(gameController.GetPlateformController().IsUnlockAchievement(AchievementType.OPTIONNAL_GAMES));
            Assert.Equal("u", PlayerPrefs.GetString("COS_ACHIEVEMENTS_LOCAL").Substring((int)AchievementType.OPTIONNAL_BELL, 1));
        }
        finally
        {
            World.onEntry = null;
        }
    }
}

/*
 * Checks saving and loading of game slots through GameSession, GameSave, PlaceController and the
 * PC and PS4 save managers, most tests starting from a fresh world whose Local folder holds the
 * files. Places text is written through GameSession.SavePlaces, then read back by a GameSave on
 * the same slot. A places file is a header, '@', then the data; when the header's hash does not
 * match, loading turns to the backup file.
 */
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Game saves, their files and backups.</summary>
public class SaveTests
{
    /// <summary>A fresh world and its Local save folder.</summary>
    private static string CleanLocal()
    {
        return Path.Combine(PlateformTests.NewWorld(), "Local");
    }

    private static LevelDefinition Levels()
    {
        LevelDefinition levels = ScriptableObject.CreateInstance<LevelDefinition>();
        // One shared empty array serves every level but ABBAYE, which gets a single place with two
        // interactives defaulting to -1, enough for the ABBAYE saves below to load.
        levels.fortPlaces = levels.jardinPlaces = levels.fabriquePlaces = levels.exilPlaces = levels.simulationPlaces = new PlaceDefinition[0];
        levels.abbayePlaces = new[] { new PlaceDefinition { sceneName = "", interactivesDefaultStates = new[] { -1, -1 } } };
        return levels;
    }

    [Fact]
    public void SavedSlotIsLoadedAtBootAndSavedBackWithItsBackup()
    {
        string local = CleanLocal();
        new GameSession(1, new PCSaveManager("")).SavePlaces("1_3#2#120", false);
        GameObject root = new GameObject("Tour");
        // Kept inactive while PCPlateform and PlaceController are added and the level definition
        // set, so they start with it in place; the Frame then lets the controller load the slot
        // saved above.
        root.SetActive(false);
        root.AddComponent<PCPlateform>();
        PlaceController placeController = root.AddComponent<PlaceController>();
        placeController.levelDefinition = Levels();
        root.SetActive(true);
        StandInEngine.Frame();
        GameSave gameSave = placeController.GetGameSaves()[1];
        // "1_3#2#120" reads back as FORT place 3, portal 2, game time 120.
        Assert.Equal(new PlaceId(LevelType.FORT, 3), gameSave.GetCurrentPlaceId());
        Assert.Equal(2, gameSave.GetCurrentPortalId());
        Assert.Equal(120, (int)gameSave.GetGameTime());

        placeController.SelectGameSave(1);
        gameSave.SetCurrentPortal(new PlaceId(LevelType.JARDIN, 4), 1);
        gameSave.SavePlaces();
        // The header's first '#' field must be the MD5 of the data, and JARDIN place 4 portal 1 is
        // written as "2_4#1#".
        string[] saved = File.ReadAllText(Path.Combine(local, "places_1.cos")).Split('@');
        Assert.Equal(Utils.GetMD5Hash(saved[1]), saved[0].Split('#')[0]);
        Assert.StartsWith("2_4#1#", saved[1]);
        Assert.Equal(File.ReadAllText(Path.Combine(local, "places_1.cos")), File.ReadAllText(Path.Combine(local, "places_1_backup.cos")));
        Assert.Equal(0, gameSave.GetLastSaveTimeInMinutes());
    }

    [Fact]
    public void CorruptedSaveFallsBackToItsBackup()
    {
        string local = CleanLocal();
        GameSession session = new GameSession(0, new PCSaveManager(""));
        session.SavePlaces("0_7#0#30", false);
        session.SaveJournal("devots", false);
        // The header hash "0" does not match the data, so loading takes the backup and its place 7
        // rather than 9.
        File.WriteAllText(Path.Combine(local, "places_0.cos"), "0#0#0@0_9#0#30");
        GameSave gameSave = new GameSave(0, new PCSaveManager(""), false);
        gameSave.LoadPlacesData(Levels());
        Assert.False(gameSave.IsCorrupted());
        Assert.Equal(new PlaceId(LevelType.ABBAYE, 7), gameSave.GetCurrentPlaceId());

        // With the backup also unreadable the slot reports corrupted, yet not empty.
        File.WriteAllText(Path.Combine(local, "places_0_backup.cos"), "garbage");
        gameSave = new GameSave(0, new PCSaveManager(""), false);
        Assert.True(gameSave.IsCorrupted());
        Assert.False(gameSave.IsEmptySave());
    }

    [Fact]
    public void ClearedSlotIsEmptyAndItsFilesDeleted()
    {
        string local = CleanLocal();
        GameSession session = new GameSession(2, new PCSaveManager(""));
        session.SavePlaces("0_7#0#30", false);
        GameSave gameSave = new GameSave(2, new PCSaveManager(""), false);
        Assert.False(gameSave.IsEmptySave());
        gameSave.ClearAllData();
        Assert.True(gameSave.IsEmptySave());
        // ClearAllData deletes the slot's files as well, leaving the Local folder empty.
        Assert.Empty(Directory.GetFiles(local));
    }

    [Fact]
    public void OnlyDemoSavesOfTheFirstPlacesCanBeLoadedOnDemo()
    {
        CleanLocal();
        // Places 11 and 29 of a demo save pass, place 12 fails, and a non-demo save fails even at
        // place 11.
        Assert.True(DemoSlot("0_11#0#0", true).CanBeLoadOnDemo());
        Assert.True(DemoSlot("0_29#0#0", true).CanBeLoadOnDemo());
        Assert.False(DemoSlot("0_12#0#0", true).CanBeLoadOnDemo());
        Assert.False(DemoSlot("0_11#0#0", false).CanBeLoadOnDemo());
    }

    private static GameSave DemoSlot(string places, bool isDemo)
    {
        GameSession session = new GameSession(0, new PCSaveManager(""));
        session.SavePlaces(places, isDemo);
        session.SaveJournal("devots", isDemo);
        GameSave gameSave = new GameSave(0, new PCSaveManager(""), isDemo);
        gameSave.LoadPlacesData(Levels());
        return gameSave;
    }

    [Fact]
    public void PcSaveManagerKeepsFilesPerAccount()
    {
        PlateformTests.NewWorld();
        PCSaveManager account = new PCSaveManager("Steam_42");
        Assert.True(account.SaveFile("journal_0.cos", "data"));
        // The empty account reads nothing from Steam_42's file: a missing file gives "" without
        // being flagged corrupted.
        Assert.Equal("", new PCSaveManager("").LoadFile("journal_0.cos", out bool missingCorrupted));
        Assert.False(missingCorrupted);
        Assert.Equal("data", account.LoadFile("journal_0.cos", out bool corrupted));
        Assert.False(corrupted);
        account.DeleteFile("journal_0.cos");
        Assert.Equal("", account.LoadFile("journal_0.cos", out corrupted));
    }

    [Fact]
    public void Ps4SaveManagerQueuesOneOperationAFrame()
    {
        string folder = PlateformTests.NewWorld();
        new PCSaveManager("").SaveFile("places_0.cos", "before");
        PS4SaveManager saveManager = new PS4SaveManager();
        saveManager.PreLoadData();
        // PreLoadData queues work, and until Loop has processed it LoadFile returns ""; twelve
        // Loop calls finish it here.
        Assert.True(saveManager.HasOperationInProgress());
        Assert.Equal("", saveManager.LoadFile("places_0.cos", out bool corrupted));
        for (int i = 0; i < 12; i++)
        {
            saveManager.Loop();
        }
        Assert.False(saveManager.HasOperationInProgress());
        Assert.Equal("before", saveManager.LoadFile("places_0.cos", out corrupted));
        // Once preloaded, SaveFile and DeleteFile act straight away on the same Local file that
        // PCSaveManager with an empty account uses.
        saveManager.SaveFile("places_0.cos", "after");
        Assert.Equal("after", File.ReadAllText(Path.Combine(folder, "Local", "places_0.cos")));
        saveManager.DeleteFile("places_0.cos");
        Assert.False(File.Exists(Path.Combine(folder, "Local", "places_0.cos")));
    }

    [Fact]
    public void ReloadTestInstructionLoadsItsTestSave()
    {
        World.BootTitle();
        string local = Path.Combine(Application.persistentDataPath, "Local");
        World.placeController.levelDefinition.abbayePlaces = Levels().abbayePlaces;
        World.placeController.SelectGameSave(0);
        TestSave testSave = ScriptableObject.CreateInstance<TestSave>();
        testSave.placesSaved = "0_5#0#60\n0_0#1=2$$";
        testSave.journalSaved = "devots\nguerriers";
        // Loads the test save into slot 0 through the portal loader's ABBAYE place 0, portal 1;
        // the current place follows that portal, not the place at the head of the test places
        // text.
        new ReloadTestInstruction(new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 1 }, true, testSave, 4).Next();
        GameSave gameSave = World.placeController.GetGameSave();
        Assert.Equal(2, gameSave.GetPlaceData(LevelType.ABBAYE, 0).GetState(1));
        // The two journal lines come back padded with empty entries to five.
        Assert.Equal(new[] { "devots", "guerriers", "", "", "" }, gameSave.LoadJournalData());
        Assert.Equal(new PlaceId(LevelType.ABBAYE, 0), gameSave.GetCurrentPlaceId());
        // The places file ends with the test places text written unchanged after the header.
        Assert.EndsWith("@" + testSave.placesSaved, File.ReadAllText(Path.Combine(local, "places_0.cos")));
    }
}

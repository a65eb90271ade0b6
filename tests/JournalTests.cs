using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>C1–C7 and D1–D3: glyphs, journal pages, annotation and inventory in a new game.</summary>
public class JournalTests
{
    /// <summary>A new game of the test world (its devot language holds 19 glyphs, as the tutorial reads glyphs 9, 10 and 18; its tab 3 keys and one page of two slots, glyphs 0 and 1).</summary>
    private static GameController NewGame()
    {
        GameController gameController = World.StartNewGame();
        World.AssertNoException();
        return gameController;
    }

    /// <summary>Frames with the journal's animation events until it is open or closed again.</summary>
    private static void EndAnimations(Journal journal, bool opened)
    {
        for (int i = 0; i < 10 && (opened ? !journal.IsOpened() : !journal.IsClosed()); i++)
        {
            StandInEngine.Frame();
            journal.EndAnimation();
        }
        StandInEngine.Frame();
        World.AssertNoException();
    }

    /// <summary>The pad's stick held for one frame, then released for one.</summary>
    private static void Stick(Player player, float x, float y)
    {
        player.SetAxis("AxisX", x);
        player.SetAxis("AxisY", y);
        StandInEngine.Frame();
        player.SetAxis("AxisX", 0);
        player.SetAxis("AxisY", 0);
        StandInEngine.Frame();
    }

    /// <summary>Issue 10 and C4 on a pad: once the devot page of three slots (an L: 0 top left, 1 top right, 2 bottom left) is validated, the last slot is selected, the stick moves the selection to the slot it points to, and right of the rightmost slot it goes back to the keys.</summary>
    [Fact]
    public void APadMovesBetweenTheJournalsPageSlots()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            World.onJournal = template =>
            {
                JournalHalfPageUI half = template.devotLanguage.pages[0].leftPage;
                half.pageSlots = new[] { half.pageSlots[0], half.pageSlots[1], World.Slot(half.gameObject, 2) };
                half.pageSlots[0].transform.position = new Vector3(-2, 1, 0);
                half.pageSlots[1].transform.position = new Vector3(2, 1, 0);
                half.pageSlots[2].transform.position = new Vector3(-2, -1, 0);
            };
            GameController gameController = NewGame();
            Journal journal = gameController.GetJournal();
            JournalSlotUI[] slots = journal.devotLanguage.pages[0].GetPageSlots();
            LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
            HumanoidAnimator animator = gameController.GetPlayerController().GetHumanoid().GetAnimator();
            animator.walkRunCurve = animator.coverDownMoveCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
            player.controllers.Joysticks.Add(new Joystick("Xbox Controller"));
            StandInEngine.Frame();
            player.SetButton("Action", true);
            StandInEngine.Frame();
            player.SetButton("Action", false);
            Assert.IsType<PadController>(gameController.GetInputsController());
            devots.AddRunes(new[] { 0, 1, 2 });
            devots.RevelePage(0, false, false, true);
            EndAnimations(journal, true);
            Assert.True(journal.IsOpened());
            for (int i = 0; i < 3; i++)
            {
                journal.devotLanguage.keys[i].EndAddRuneAnimation();
            }
            for (int i = 0; i < 3; i++)
            {
                slots[i].Select(devots.GetRuneData(i), true);
            }
            for (int i = 0; i < 3; i++)
            {
                journal.devotLanguage.keys[i].OnEndValidAnimation();
            }
            StandInEngine.Frame();
            World.AssertNoException();
            Assert.True(devots.IsValidPage(0));
            InputsController inputs = gameController.GetInputsController();
            StandInEngine.Frame();
            StandInEngine.Frame();
            Assert.Equal(2, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            Stick(player, 0, 1);
            Assert.Equal(0, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            Stick(player, 1, 0);
            Assert.Equal(1, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            Stick(player, -1, -1);
            Assert.Equal(2, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            Stick(player, 1, 0);
            Stick(player, 1, 0);
            Assert.IsType<UIHexaBrowser>(journal.GetBrowser());
            World.AssertNoException();
        }
        finally
        {
            World.onJournal = null;
            player.SetAxis("AxisX", 0);
            player.SetAxis("AxisY", 0);
            player.controllers.Joysticks.Clear();
        }
    }

    /// <summary>C2 and issue 8: Space opens the journal paused on its tab with the journal's edge material and no terminal mode, the new key pops; once popped, hovering and clicking its close button closes it and puts them back.</summary>
    [Fact]
    public void TheJournalKeyOpensItPausedOverItsOwnEffectsAndItsCloseButtonPutsThemBack()
    {
        GameController gameController = NewGame();
        Journal journal = gameController.GetJournal();
        CameraController camera = gameController.GetCameraController();
        camera.GetColorEffect().SetTerminal(true);
        gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS).AddRunes(new[] { 0 });
        StandInEngine.Frame();
        World.PressKey(KeyCode.Space);
        EndAnimations(journal, true);
        Assert.True(journal.IsOpened());
        Assert.True(gameController.GetPauseController().InPause());
        Assert.Equal(LanguageType.DEVOTS, journal.GetLanguage());
        Assert.Same(journal.edgeJournal, camera.GetEdgeDetectEffect().edgeDetectMaterial);
        Assert.False(camera.GetColorEffect().IsTerminal());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_journal_open");
        journal.devotLanguage.keys[0].EndAddRuneAnimation();
        Assert.Equal(RuneStateData.ACTIVE, gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS).GetRuneData(0).GetState());
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        StandInEngine.Frame();
        StandInEngine.Frame();
        StandInEngine.Frame();
        Assert.True(journal.closeButton.IsOver());
        World.Click(journal.closeButton);
        EndAnimations(journal, false);
        Assert.True(journal.IsClosed());
        Assert.False(gameController.GetPauseController().InPause());
        Assert.Same(World.entry.edgeDetectMaterial, camera.GetEdgeDetectEffect().edgeDetectMaterial);
        Assert.True(camera.GetColorEffect().IsTerminal());
    }

    [Fact]
    public void SeenGlyphsBecomeNewKeysAndUnlockTheTab()
    {
        GameController gameController = NewGame();
        LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        Assert.Equal(LanguageData.LanguageDataState.UNKNOW, devots.GetState());
        devots.AddRunes(new[] { 2, 0, 7 });
        Assert.Equal(RuneStateData.NEW, devots.GetRuneData(2).GetState());
        Assert.Equal(RuneStateData.UNKNOWN, devots.GetRuneData(1).GetState());
        Assert.Equal(LanguageData.LanguageDataState.NEW, devots.GetState());
        Assert.True(gameController.GetLanguageController().HasNewRunes());
        Assert.Equal(new[] { 2, 0, 7 }, devots.GetRunesOrder(3));
        Assert.True(devots.NeedSave());
    }

    [Fact]
    public void ARevealedPageOpensTheJournalAndItsRightGlyphsValidateIt()
    {
        GameController gameController = NewGame();
        LanguageController languages = gameController.GetLanguageController();
        LanguageData devots = languages.GetLanguageData(LanguageType.DEVOTS);
        Journal journal = gameController.GetJournal();
        devots.AddRunes(new[] { 0, 1, 2 });
        Assert.True(devots.RevelePage(0, false, false, true));
        Assert.False(devots.RevelePage(0, false, false, true));
        for (int i = 0; i < 10 && !journal.IsOpened(); i++)
        {
            StandInEngine.Frame();
            journal.EndAnimation();
        }
        World.AssertNoException();
        Assert.True(journal.IsOpened());
        JournalSlotUI[] slots = journal.devotLanguage.pages[0].GetPageSlots();
        slots[0].Select(devots.GetRuneData(1), true);
        slots[1].Select(devots.GetRuneData(2), true);
        Assert.Equal(RuneStateData.ASSIGNATED, devots.GetRuneData(1).GetState());
        Assert.False(slots[0].IsValid());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_runes_incorrect");
        slots[0].Select(devots.GetRuneData(0), true);
        slots[1].Select(devots.GetRuneData(1), true);
        journal.devotLanguage.keys[0].OnEndValidAnimation();
        journal.devotLanguage.keys[1].OnEndValidAnimation();
        World.AssertNoException();
        Assert.Equal(RuneStateData.VALIDATED, devots.GetRuneData(1).GetState());
        Assert.Equal(RuneStateData.ACTIVE, devots.GetRuneData(2).GetState());
        Assert.True(devots.IsValidPage(0));
        Assert.Equal(2, languages.GetNbValidedRunes());
        string save = gameController.GetPlaceController().GetGameSave().LoadJournalData()[0];
        Assert.StartsWith("4$;4$;2$;0$;", save);
        Assert.Contains("0$#0;1;-1;", save);
        Assert.EndsWith(";-1#0#0;1;2", save);
    }

    [Fact]
    public void AnOwnedItemShowsInTheInventoryAndAWrongOneGivenToAReceiverGetsANope()
    {
        GameController gameController = NewGame();
        Inventory inventory = gameController.GetInventory();
        UseItemInteractive door = new GameObject("Door").AddComponent<UseItemInteractive>();
        door.needItem = ItemType.LENS;
        inventory.Open(ItemType.CELLAR_KEY, door);
        for (int i = 0; i < 10 && !inventory.IsOpened(); i++)
        {
            StandInEngine.Frame();
            inventory.EndAnimation();
        }
        World.AssertNoException();
        Assert.True(inventory.IsOpened());
        Assert.Equal(ItemType.CELLAR_KEY, inventory.GetSelectedItem().itemType);
        Assert.True(inventory.items[0].gameObject.activeSelf);
        inventory.combineButton.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(10000, 10000);
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        World.Click(inventory.combineButton);
        World.AssertNoException();
        Assert.True(inventory.GetComponent<Animator>().GetBool("CloseInventory"));
        Assert.False(inventory.IsOpened());
        Assert.False(inventory.HasItemReceiver());
        Assert.True(gameController.GetPlayerController().GetHumanoid().GetAnimator().GetComponent<Animator>().GetBool("ActionNope"));
    }

    [Fact]
    public void ATypedAnnotationIsStoredFormattedAndSavedWithTheJournal()
    {
        GameController gameController = NewGame();
        LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        JournalAnnotationUI annotationUI = gameController.GetUIController().annotationUI;
        annotationUI.runeImg = World.Add<Image>(annotationUI.gameObject);
        annotationUI.annotationText = World.Add<Text>(annotationUI.gameObject);
        annotationUI.maxLength = 12;
        devots.AddRunes(new[] { 1 });
        annotationUI.Show(devots.GetRuneData(1));
        Input.inputString = "x\b  eau;  de vie";
        StandInEngine.Frame();
        Assert.True(annotationUI.IsOpen());
        Assert.Equal("  eau;  de v|", annotationUI.annotationText.text);
        World.PressKey(KeyCode.Return);
        World.AssertNoException();
        Assert.False(annotationUI.IsOpen());
        Assert.Equal("EAU; DE V", devots.GetRuneData(1).GetAnnotation(true));
        Assert.StartsWith("0$;1$eau¼ de v;0$;", gameController.GetPlaceController().GetGameSave().LoadJournalData()[0]);
    }

    [Fact]
    public void TheStatsPopupPausesWithTheValidatedCountAndEscapeClosesIt()
    {
        GameController gameController = NewGame();
        StatUI stats = gameController.GetUIController().statUI;
        stats.runesTxt = World.Add<Text>(stats.gameObject);
        stats.closeStatUI.closeImg = stats.closeStatUI.gameObject.AddComponent<Image>();
        stats.Show();
        Assert.True(gameController.GetPauseController().InPause());
        Assert.Equal("0/13", stats.runesTxt.text);
        World.PressKey(KeyCode.Escape);
        World.AssertNoException();
        Assert.False(stats.IsOpen());
        Assert.False(gameController.GetPauseController().InPause());
    }
}

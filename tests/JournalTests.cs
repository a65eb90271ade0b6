using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>C1–C7 and D1–D3: glyphs, journal pages, annotation and inventory in a new game.</summary>
public class JournalTests
{
    /// <summary>A new game whose devot tab holds 3 glyphs as keys and one page of two slots (glyphs 0 and 1).</summary>
    private static GameController NewGame()
    {
        GameController gameController = World.BootToRootMenu();
        LanguageController languages = gameController.GetLanguageController();
        languages.devotLanguage = ScriptableObject.CreateInstance<LanguageDefinition>();
        languages.devotLanguage.nbRunes = 3;
        languages.devotLanguage.CheckLanguage();
        JournalLanguageUI devot = gameController.GetJournal().devotLanguage;
        devot.keys = new JournalKeyUI[3];
        for (int i = 0; i < devot.keys.Length; i++)
        {
            devot.keys[i] = World.Add<JournalKeyUI>(devot.gameObject);
            devot.keys[i].runeId = i;
            devot.keys[i].over = World.Add<Animator>(devot.keys[i].gameObject, "Over");
            devot.keys[i].runeImg = World.Add<Image>(devot.keys[i].gameObject);
            devot.keys[i].gameObject.AddComponent<Animator>();
        }
        JournalHalfPageUI half = World.Add<JournalHalfPageUI>(devot.gameObject);
        half.pageSlots = new[] { Slot(half.gameObject, 0), Slot(half.gameObject, 1) };
        half.additionnalPageRunes = new JournalLookRune[0];
        devot.pages = new[] { new JournalLanguageUI.JournalPage { leftPage = half } };
        Journal journal = gameController.GetJournal();
        journal.journalRoot = World.Add<Transform>(journal.gameObject, "Root");
        journal.journalLight = World.Add<Light>(journal.gameObject);
        journal.keyDrag = World.Add<JournalKeyDragUI>(journal.gameObject);
        journal.pnjRoot = World.Add<Transform>(journal.gameObject, "Pnj");
        journal.pnjExilImg = journal.pnjMedaillon = journal.pnjMedaillonMask = journal.inscriptionMedaillonMask = journal.leftIllustration = journal.rightIllustration = World.Add<Image>(journal.gameObject);
        journal.inscriptionMedaillon = World.Add<RectTransform>(journal.gameObject).gameObject.AddComponent<RawImage>();
        journal.prevRappel.pictoImg = journal.nextRappel.pictoImg = World.Add<Image>(journal.gameObject);
        journal.journalZoneCamera = World.Add<ZoneCamera>(journal.gameObject);
        journal.journalPadTips = World.Add<JournalPadTips>(journal.gameObject);
        journal.journalPadTips.assignPicto = journal.journalPadTips.assignButton = journal.journalPadTips.annotationPicto = journal.journalPadTips.annotationButton = journal.journalPadTips.deletePicto = journal.journalPadTips.deleteButton = World.Add<Image>(journal.gameObject);
        journal.journalPadTips.assignIndics = journal.journalPadTips.annotationIndics = journal.journalPadTips.deleteIndics = new Sprite[6];
        journal.edgeJournal = new Material();
        journal.quitButton.quitImg = journal.quitButton.gameObject.AddComponent<Image>();
        foreach (JournalLanguageUI tab in new[] { devot, journal.guerrierLanguage, journal.bardeLanguage, journal.alchimisteLanguage, journal.reclusLanguage })
        {
            tab.ongletLeft = Onglet(tab.gameObject);
            tab.ongletRight = Onglet(tab.gameObject);
            tab.ongletActive = Onglet(tab.gameObject);
        }
        Inventory inventory = gameController.GetInventory();
        ItemZoom key = World.Add<ItemZoom>(inventory.gameObject);
        key.itemRotationPivot = key.transform;
        key.lookRunes = new InventoryLookRune[0];
        inventory.items = new[] { key };
        inventory.gameObject.AddComponent<Animator>();
        inventory.zoneCamera = World.Add<ZoneCamera>(inventory.gameObject);
        inventory.edgeInventory = new Material();
        inventory.combine = new GameObject("Combine");
        inventory.combineIndic = World.Add<Image>(inventory.gameObject);
        inventory.indics = new Sprite[6];
        foreach (InventoryItemUI item in new[] { inventory.itemManager.itemTemplate, gameController.uiController.inventoryUI.itemManager.itemTemplate })
        {
            item.focusAnimator = World.Add<Animator>(item.gameObject, "Focus");
        }
        inventory.quitButton.quitImg = inventory.combineButton.colliderImg = World.Add<Image>(inventory.gameObject);
        languages.Init();
        journal.gameObject.SetActive(true);
        journal.Init();
        inventory.gameObject.SetActive(true);
        inventory.Init();
        MainMenu menu = gameController.uiController.mainMenu;
        World.Click(menu.rootMenu.playButton);
        World.EndSwap();
        World.Click(menu.selectSaveMenu.save1Button);
        World.EndSwap();
        World.Click(menu.playMenu.continueButton);
        StandInEngine.Frame();
        gameController.uiController.cutoffUI.blinkUI.OnScreenBlack();
        for (int i = 0; i < 10 && gameController.GetPlayerController() == null; i++)
        {
            StandInEngine.Frame();
        }
        gameController.uiController.cutoffUI.blinkUI.OnAnimationEnd();
        StandInEngine.Frame();
        World.AssertNoException();
        return gameController;
    }

    private static JournalLanguageUI.JournalOnglet Onglet(GameObject parent)
    {
        return new JournalLanguageUI.JournalOnglet { onglet3D = World.Add<Transform>(parent), ongletUI = World.Add<Transform>(parent), ongletAnimator = World.Add<Animator>(parent), ongletImg = World.Add<Image>(parent), ongletMaskImg = World.Add<Image>(parent) };
    }

    private static JournalSlotUI Slot(GameObject parent, int runeId)
    {
        JournalSlotUI slot = World.Add<JournalSlotUI>(parent);
        slot.runeId = runeId;
        slot.language = LanguageType.DEVOTS;
        slot.gameObject.AddComponent<Animator>();
        slot.overAnimator = World.Add<Animator>(slot.gameObject, "Over");
        slot.slotImg = slot.gameObject.AddComponent<Image>();
        slot.runeAssignImg = World.Add<Image>(slot.gameObject);
        slot.runeValidImg = World.Add<Image>(slot.gameObject);
        return slot;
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
        Assert.Equal(new[] { 2, 0, 1 }, devots.GetRunesOrder(3));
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
        Assert.Equal("4$;4$;2$#0;1;-1#0#0;1;2", gameController.GetPlaceController().GetGameSave().LoadJournalData()[0]);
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
        Assert.StartsWith("0$;1$eau¼ de v;0$#", gameController.GetPlaceController().GetGameSave().LoadJournalData()[0]);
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

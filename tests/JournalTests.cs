/*
 * Tests of the language journal, the inventory, annotations, stats and achievements, each played
 * on a new game of the test World. Hooks such as onGameController, onJournal and onInventory
 * change the prefab templates before the game is built and are cleared in finally blocks, because
 * they are static. Animator events are raised by hand between frames (EndAnimation,
 * EndAddRuneAnimation, OnEndValidAnimation). A test usually has to raise them in order, first the
 * key's add animation, then the slot selections, then the validation animation, before a glyph or
 * page changes state. The results are read from the game's state, the sound events posted to
 * AkSoundEngine and the saved journal strings.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Glyphs, journal pages, annotation and inventory in a new game.</summary>
public class JournalTests
{
    /// <summary>A new game of the test world (its devot language holds 19 glyphs, as the tutorial reads glyphs 9, 10 and 18; its tab 3 keys and one page of two slots, glyphs 0 and 1).</summary>
    private static GameController NewGame()
    {
        GameController gameController = World.StartNewGame();
        // Checking here makes an exception thrown during the boot fail at the start of the test,
        // not at a later assertion.
        World.AssertNoException();
        return gameController;
    }

    /// <summary>Frames with the journal's animation events until it is open or closed again.</summary>
    private static void EndAnimations(Journal journal, bool opened)
    {
        // Ten rounds at most, so a journal that never reaches the state exits the loop and the
        // caller's assertion fails.
        for (int i = 0; i < 10 && (opened ? !journal.IsOpened() : !journal.IsClosed()); i++)
        {
            StandInEngine.Frame();
            // This call takes the place of the animator event that ends the journal's open or
            // close animation.
            journal.EndAnimation();
        }
        // One more frame lets the controllers react to the final state before the exception check.
        StandInEngine.Frame();
        World.AssertNoException();
    }

    /// <summary>The pad's stick held for one frame, then released for one.</summary>
    private static void Stick(Player player, float x, float y)
    {
        player.SetAxis("AxisX", x);
        player.SetAxis("AxisY", y);
        StandInEngine.Frame();
        // Both axes go back to 0 for a frame, so two calls in a row make two separate pushes.
        player.SetAxis("AxisX", 0);
        player.SetAxis("AxisY", 0);
        StandInEngine.Frame();
    }

    /// <summary>On a pad: once the devot page of three slots (an L: 0 top left, 1 top right, 2 bottom left) is validated, the last slot is selected, the stick moves the selection to the slot it points to, and right of the rightmost slot it goes back to the keys.</summary>
    [Fact]
    public void APadMovesBetweenTheJournalsPageSlots()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            // The hook adds a third slot for glyph 2 and places the three slots as an L, so the
            // stick directions have clear targets.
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
            World.PlayerMoves(gameController);
            // Plugging in a joystick and pressing Action on it switches the inputs to the pad
            // controller, which the IsType check confirms.
            player.controllers.Joysticks.Add(new Joystick("Xbox Controller"));
            StandInEngine.Frame();
            player.SetButton("Action", true);
            StandInEngine.Frame();
            player.SetButton("Action", false);
            Assert.IsType<PadController>(gameController.GetInputsController());
            // Glyphs 0, 1 and 2 match the three slots, so the page can be validated. The journal
            // opening afterwards is driven by EndAnimations.
            devots.AddRunes(new[] { 0, 1, 2 });
            devots.RevelePage(0, false, false, true);
            EndAnimations(journal, true);
            Assert.True(journal.IsOpened());
            // The loops keep the required order: every key's add animation ends, then each slot i
            // receives glyph i, then every key's validation animation ends.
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
            // Two frames pass before the selection is read, so the pad controller has picked a
            // slot after the page was validated.
            StandInEngine.Frame();
            StandInEngine.Frame();
            Assert.Equal(2, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            // Up from slot 2 at (-2,-1) reaches slot 0 at (-2,1). Then right reaches slot 1 at
            // (2,1), and down-left goes back to slot 2.
            Stick(player, 0, 1);
            Assert.Equal(0, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            Stick(player, 1, 0);
            Assert.Equal(1, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            Stick(player, -1, -1);
            Assert.Equal(2, Assert.IsType<JournalSlotBoxUI>(inputs.GetOverUI()).GetSlotUI().runeId);
            // Two pushes right from the bottom-left slot end past the rightmost slot, and that is
            // where the selection returns to the key browser.
            Stick(player, 1, 0);
            Stick(player, 1, 0);
            Assert.IsType<UIHexaBrowser>(journal.GetBrowser());
            World.AssertNoException();
        }
        finally
        {
            // Clears the hook and unplugs the joystick, so later tests start on keyboard and mouse
            // again.
            World.onJournal = null;
            World.Unplug(player);
        }
    }

    /// <summary>Space opens the journal paused on its tab with the journal's edge material and no terminal mode, the new key pops; once popped, hovering and clicking its close button closes it and puts them back.</summary>
    [Fact]
    public void TheJournalKeyOpensItPausedOverItsOwnEffectsAndItsCloseButtonPutsThemBack()
    {
        GameController gameController = NewGame();
        Journal journal = gameController.GetJournal();
        CameraController camera = gameController.GetCameraController();
        // Terminal mode is turned on first so that the test can see the journal clear it and
        // restore it on closing.
        camera.GetColorEffect().SetTerminal(true);
        // A new glyph gives the tab a key whose add animation runs when the journal opens.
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
        // Ending the key's add animation moves glyph 0 from NEW to ACTIVE.
        journal.devotLanguage.keys[0].EndAddRuneAnimation();
        Assert.Equal(RuneStateData.ACTIVE, gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS).GetRuneData(0).GetState());
        // The mouse is put at the screen centre, and three frames let the close button register it
        // as hovering.
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        StandInEngine.Frame();
        StandInEngine.Frame();
        StandInEngine.Frame();
        Assert.True(journal.closeButton.IsOver());
        World.Click(journal.closeButton);
        EndAnimations(journal, false);
        Assert.True(journal.IsClosed());
        Assert.False(gameController.GetPauseController().InPause());
        // After closing, the edge material comes back from the entry place and terminal mode is on
        // again.
        Assert.Same(World.entry.edgeDetectMaterial, camera.GetEdgeDetectEffect().edgeDetectMaterial);
        Assert.True(camera.GetColorEffect().IsTerminal());
    }

    /// <summary>A language of n glyphs.</summary>
    private static LanguageDefinition Language(int nbRunes)
    {
        // CheckLanguage is called once nbRunes is set. The achievement test then reads the runes
        // array of a language made this way.
        LanguageDefinition language = ScriptableObject.CreateInstance<LanguageDefinition>();
        language.nbRunes = nbRunes;
        language.CheckLanguage();
        return language;
    }

    /// <summary>A new game whose guerrier language holds 2 glyphs, its journal tab 2 keys and one page of two slots (glyphs 0 and 1), the devot tab a second page (glyph 2).</summary>
    private static GameController NewGameWithGuerriers()
    {
        // The guerrier language is swapped on the template before the game controller is built
        // from it.
        World.onGameController = template => template.languageController.guerrierLanguage = Language(2);
        World.onJournal = template =>
        {
            JournalLanguageUI guerrier = template.guerrierLanguage;
            // Two keys, arranged with nbLine 2 and nbRaw 1, one per guerrier glyph.
            guerrier.keys = new JournalKeyUI[2];
            guerrier.nbLine = 2;
            guerrier.nbRaw = 1;
            for (int i = 0; i < guerrier.keys.Length; i++)
            {
                guerrier.keys[i] = World.Key(guerrier, i);
            }
            JournalHalfPageUI half = World.Add<JournalHalfPageUI>(guerrier.gameObject);
            // Both slots are marked GUERRIERS, so the glyphs put in them are looked up in that
            // language.
            half.pageSlots = new[] { World.Slot(half.gameObject, 0), World.Slot(half.gameObject, 1) };
            half.pageSlots[0].language = half.pageSlots[1].language = LanguageType.GUERRIERS;
            half.additionnalPageRunes = new JournalLookRune[0];
            guerrier.pages = new[] { new JournalLanguageUI.JournalPage { leftPage = half } };
            // A second devot page holding glyph 2 is added after the existing page, so there is
            // something to browse to.
            JournalHalfPageUI devot = World.Add<JournalHalfPageUI>(template.devotLanguage.gameObject);
            devot.pageSlots = new[] { World.Slot(devot.gameObject, 2) };
            devot.additionnalPageRunes = new JournalLookRune[0];
            template.devotLanguage.pages = new[] { template.devotLanguage.pages[0], new JournalLanguageUI.JournalPage { leftPage = devot } };
            // The prev flag is set on these two buttons, and the later tests expect their clicks
            // to step back.
            template.prevPage.prev = template.prevRappel.prev = true;
            // The guerrier and barde tabs get clickable boxes tagged with their language.
            guerrier.ongletRight.ongletBox = World.Add<JournalOngletUI>(guerrier.gameObject);
            guerrier.ongletRight.ongletBox.language = LanguageType.GUERRIERS;
            template.bardeLanguage.ongletRight.ongletBox = World.Add<JournalOngletUI>(template.bardeLanguage.gameObject);
            template.bardeLanguage.ongletRight.ongletBox.language = LanguageType.BARDES;
            // One exile sprite is set for the PNJ side of the journal.
            template.pnjExilSprites = new Sprite[1];
        };
        // The hooks are only read while the game is built, so they are cleared as soon as NewGame
        // returns or throws.
        try
        {
            return NewGame();
        }
        finally
        {
            World.onGameController = null;
            World.onJournal = null;
        }
    }

    /// <summary>Browsing: in the open journal the page buttons turn the revealed devot pages (none before the first), the guerrier tab shows the known guerriers and the tab of the unknown bardes keeps them.</summary>
    [Fact]
    public void ThePageButtonsTurnRevealedPagesAndTheTabsShowKnownLanguagesOnly()
    {
        GameController gameController = NewGameWithGuerriers();
        LanguageController languages = gameController.GetLanguageController();
        LanguageData devots = languages.GetLanguageData(LanguageType.DEVOTS);
        Journal journal = gameController.GetJournal();
        devots.AddRunes(new[] { 0, 1, 2 });
        languages.GetLanguageData(LanguageType.GUERRIERS).AddRunes(new[] { 0 });
        // The last argument is false, so these reveals do not open the journal; Space opens it
        // below.
        devots.RevelePage(0, false, false, false);
        devots.RevelePage(1, false, false, false);
        World.PressKey(KeyCode.Space);
        EndAnimations(journal, true);
        foreach (JournalKeyUI key in journal.devotLanguage.keys)
        {
            key.EndAddRuneAnimation();
        }
        StandInEngine.Frame();
        StandInEngine.Frame();
        Assert.True(journal.IsOpened());
        // The journal opens on page 1, the last page revealed.
        Assert.Equal(1, journal.devotLanguage.GetCurrentPageId());
        World.Click(journal.prevPage);
        Assert.Equal(0, journal.devotLanguage.GetCurrentPageId());
        // On the first page the previous button is hidden, and a click on it leaves the page at 0.
        Assert.False(journal.prevPage.gameObject.activeSelf);
        World.Click(journal.prevPage);
        Assert.Equal(0, journal.devotLanguage.GetCurrentPageId());
        World.Click(journal.nextPage);
        Assert.Equal(1, journal.devotLanguage.GetCurrentPageId());
        // The guerriers are known through glyph 0, so their tab can be selected.
        World.Click(journal.guerrierLanguage.ongletRight.ongletBox);
        Assert.Equal(LanguageType.GUERRIERS, journal.GetLanguage());
        // UpdateRunes is called so that the tab change shows in which language objects are active.
        journal.UpdateRunes();
        Assert.True(journal.guerrierLanguage.gameObject.activeSelf);
        Assert.False(journal.devotLanguage.gameObject.activeSelf);
        // No barde glyph was added, so a click on the barde tab leaves the guerrier tab selected.
        World.Click(journal.bardeLanguage.ongletRight.ongletBox);
        Assert.Equal(LanguageType.GUERRIERS, journal.GetLanguage());
        World.AssertNoException();
    }

    /// <summary>Recall: the journal opened on a speech said up to its second line shows the first, its next button turns to the second but not past it, its previous button back.</summary>
    [Fact]
    public void TheRecallButtonsTurnTheSpeechLinesSaidSoFar()
    {
        GameController gameController = NewGameWithGuerriers();
        Journal journal = gameController.GetJournal();
        // Glyph 0 is added because every speech line uses it, and the journal then has a key for
        // it.
        gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS).AddRunes(new[] { 0 });
        SpeechLine[] lines = new SpeechLine[3];
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i] = new SpeechLine { runes = new[] { 0 }, i18n = World.Entry("line " + i), language = LanguageType.DEVOTS };
        }
        journal.OpenJournal(lines, 0, 1, null, false, null, JournalPnjRappelType.PNJ);
        EndAnimations(journal, true);
        journal.devotLanguage.keys[0].EndAddRuneAnimation();
        StandInEngine.Frame();
        Assert.True(journal.IsOpened());
        Assert.Same(lines[0], journal.GetBulleTrad().GetSpeechLine());
        Assert.True(journal.nextRappel.gameObject.activeSelf);
        World.Click(journal.nextRappel);
        Assert.Same(lines[1], journal.GetBulleTrad().GetSpeechLine());
        World.Click(journal.nextRappel);
        Assert.Same(lines[1], journal.GetBulleTrad().GetSpeechLine());
        World.Click(journal.prevRappel);
        Assert.Same(lines[0], journal.GetBulleTrad().GetSpeechLine());
        World.AssertNoException();
    }

    /// <summary>Validating the last guerrier page translates the language: its popup shows (not before), Escape hides it and closes the journal, then the player takes the tatoo spot and the flash event lights the guerrier tatoo only.</summary>
    [Fact]
    public void AFullyTranslatedLanguageShowsItsPopupThenTheTatooGlows()
    {
        GameController gameController = NewGameWithGuerriers();
        LanguageData guerriers = gameController.GetLanguageController().GetLanguageData(LanguageType.GUERRIERS);
        Journal journal = gameController.GetJournal();
        LanguageValidationUI popup = gameController.GetUIController().languageValidationUI;
        // The popup and the tatoo each get five entries, one slot per language index.
        popup.pictos = new Sprite[5];
        PlayerTatoo tatoo = gameController.GetPlayerController().tatoo;
        // The tatoo particles are indexed by the LanguageType value, and all of them start
        // inactive.
        tatoo.tatooParticles = new ParticleSystem[5];
        for (int i = 0; i < 5; i++)
        {
            tatoo.tatooParticles[i] = World.Add<ParticleSystem>(tatoo.gameObject);
            tatoo.tatooParticles[i].gameObject.SetActive(false);
        }
        guerriers.AddRunes(new[] { 0, 1 });
        // Revealing the guerrier page opens the journal on the guerrier tab.
        guerriers.RevelePage(0, false, false, true);
        EndAnimations(journal, true);
        Assert.Equal(LanguageType.GUERRIERS, journal.GetLanguage());
        JournalSlotUI[] slots = journal.guerrierLanguage.pages[0].GetPageSlots();
        for (int i = 0; i < 2; i++)
        {
            journal.guerrierLanguage.keys[i].EndAddRuneAnimation();
            slots[i].Select(guerriers.GetRuneData(i), true);
        }
        // With one of the two glyphs validated the language is not yet translated, so the popup
        // stays closed.
        journal.guerrierLanguage.keys[0].OnEndValidAnimation();
        Assert.False(popup.IsOpen());
        journal.guerrierLanguage.keys[1].OnEndValidAnimation();
        World.AssertNoException();
        Assert.True(guerriers.IsTranslated());
        Assert.True(popup.IsOpen());
        Assert.True(popup.imgLanguage.gameObject.activeSelf);
        // A single Escape closes the popup and also starts closing the journal.
        World.PressKey(KeyCode.Escape);
        Assert.False(popup.IsOpen());
        EndAnimations(journal, false);
        Assert.True(journal.IsClosed());
        StandInEngine.Frame();
        // The frame after closing puts the player's humanoid on a TatooSpot.
        Assert.IsType<TatooSpot>(gameController.GetPlayerController().GetHumanoid().GetCurrentSpot());
        tatoo.StartFlashTatoo();
        // Only the particle at the GUERRIERS index lights; the DEVOTS one stays off.
        Assert.True(tatoo.tatooParticles[(int)LanguageType.GUERRIERS].gameObject.activeSelf);
        Assert.False(tatoo.tatooParticles[(int)LanguageType.DEVOTS].gameObject.activeSelf);
        World.AssertNoException();
    }

    /// <summary>A click on the translation button of a PNJ's shown speech opens the journal on its lines, the PNJ's skin copied beside them with its animator stopped.</summary>
    [Fact]
    public void ClickingAPnjsBubbleOpensTheJournalOnItsSpeechBesideItsSkin()
    {
        GameController gameController = NewGameWithGuerriers();
        World.PlayerMoves(gameController);
        Camera camera = World.InView(gameController);
        Speech speech = ScriptableObject.CreateInstance<Speech>();
        speech.speechLines = new[] { new SpeechLine { runes = new[] { 0, 1 }, i18n = World.Entry("Hello"), language = LanguageType.DEVOTS }, new SpeechLine { runes = new[] { 1 }, i18n = World.Entry("Bye"), language = LanguageType.DEVOTS } };
        speech.soundEvents = new string[0];
        // The PNJ stands 6 units in front of the camera, so it is in view, and it talks alone with
        // the two-line speech.
        PNJ pnj = World.Pnj(World.entry, camera.transform.position + camera.transform.forward * 6, World.PnjStep(null, PNJ.PNJWaitType.TALK_ALONE, speech));
        // Up to 60 frames are allowed for the PNJ's animator to reach its talk state.
        for (int i = 0; i < 60 && !pnj.GetHumanoid().GetAnimator().IsOnTalk(); i++)
        {
            StandInEngine.Frame();
        }
        pnj.GetHumanoid().GetAnimator().StartSpeech();
        StandInEngine.Frame();
        // Raising the bubble's end event is what leaves the speech displayed.
        pnj.GetSpeechUI().GetComponentInChildren<BullesUI>().EndAction();
        StandInEngine.Frame();
        Assert.True(pnj.GetSpeechUI().IsDiplayed());
        // The true argument finds the translation buttons even when inactive. The first belongs to
        // the first line shown.
        World.Click(pnj.GetSpeechUI().GetComponentsInChildren<BulleTradUI>(true)[0]);
        Journal journal = gameController.GetJournal();
        EndAnimations(journal, true);
        foreach (JournalKeyUI key in journal.devotLanguage.keys)
        {
            key.EndAddRuneAnimation();
        }
        StandInEngine.Frame();
        Assert.True(journal.IsOpened());
        Assert.Same(speech.speechLines[0], journal.GetBulleTrad().GetSpeechLine());
        Assert.True(journal.nextRappel.gameObject.activeSelf);
        // The skin copy is found under the journal's PNJ root. Its animator is disabled, so it
        // stays still.
        PNJSkin skin = journal.pnjRoot.GetComponentInChildren<PNJSkin>();
        Assert.True(skin.gameObject.activeInHierarchy);
        Assert.False(skin.GetComponent<Animator>().enabled);
        World.AssertNoException();
    }

    [Fact]
    public void SeenGlyphsBecomeNewKeysAndUnlockTheTab()
    {
        GameController gameController = NewGame();
        LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        Assert.Equal(LanguageData.LanguageDataState.UNKNOW, devots.GetState());
        // Glyphs are given in the order 2, 0, 7. Each becomes NEW, glyphs not given such as 1 stay
        // UNKNOWN, and the language leaves UNKNOW for NEW.
        devots.AddRunes(new[] { 2, 0, 7 });
        Assert.Equal(RuneStateData.NEW, devots.GetRuneData(2).GetState());
        Assert.Equal(RuneStateData.UNKNOWN, devots.GetRuneData(1).GetState());
        Assert.Equal(LanguageData.LanguageDataState.NEW, devots.GetState());
        Assert.True(gameController.GetLanguageController().HasNewRunes());
        // GetRunesOrder(3) returns the three glyphs in the order they were seen, not sorted.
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
        // A page can be revealed once: the second call on page 0 returns false.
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
        // Wrong glyphs placed in both slots: glyph 1 becomes ASSIGNATED, slot 0 is not valid and
        // the incorrect sound plays.
        slots[0].Select(devots.GetRuneData(1), true);
        slots[1].Select(devots.GetRuneData(2), true);
        Assert.Equal(RuneStateData.ASSIGNATED, devots.GetRuneData(1).GetState());
        Assert.False(slots[0].IsValid());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_runes_incorrect");
        // Putting glyphs 0 and 1 in their own slots replaces the wrong ones. The page is valid
        // only after both keys end their validation animation.
        slots[0].Select(devots.GetRuneData(0), true);
        slots[1].Select(devots.GetRuneData(1), true);
        journal.devotLanguage.keys[0].OnEndValidAnimation();
        journal.devotLanguage.keys[1].OnEndValidAnimation();
        World.AssertNoException();
        Assert.Equal(RuneStateData.VALIDATED, devots.GetRuneData(1).GetState());
        // Glyph 2 is on no slot of page 0, so it stays ACTIVE and is not counted among the 2
        // validated glyphs.
        Assert.Equal(RuneStateData.ACTIVE, devots.GetRuneData(2).GetState());
        Assert.True(devots.IsValidPage(0));
        Assert.Equal(2, languages.GetNbValidedRunes());
        // The first saved journal entry is checked as literal text at its start, middle and end.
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
        // The door needs the lens, while the inventory is opened with the cellar key and the door
        // as receiver.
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
        // The combine button is made 10000 wide and high, so the centred mouse is surely over it.
        inventory.combineButton.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(10000, 10000);
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        World.Click(inventory.combineButton);
        World.AssertNoException();
        // Giving the wrong item closes the inventory, drops the receiver and makes the player's
        // animator play ActionNope.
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
        // At most 12 characters can be typed.
        annotationUI.maxLength = 12;
        devots.AddRunes(new[] { 1 });
        annotationUI.Show(devots.GetRuneData(1));
        // The typed x is removed by the backspace, and the 14 characters after it are cut to 12, "
        // eau;  de v".
        Input.inputString = "x\b  eau;  de vie";
        StandInEngine.Frame();
        Assert.True(annotationUI.IsOpen());
        // The displayed text keeps the spaces and ends with a "|" caret.
        Assert.Equal("  eau;  de v|", annotationUI.annotationText.text);
        World.PressKey(KeyCode.Return);
        World.AssertNoException();
        Assert.False(annotationUI.IsOpen());
        // GetAnnotation(true) returns the text upper-cased, with leading spaces dropped and double
        // spaces made single.
        Assert.Equal("EAU; DE V", devots.GetRuneData(1).GetAnnotation(true));
        // The saved journal entry is checked against its literal start.
        Assert.StartsWith("0$;1$eau¼ de v;0$;", gameController.GetPlaceController().GetGameSave().LoadJournalData()[0]);
    }

    [Fact]
    public void TheStatsPopupPausesWithTheValidatedCountAndEscapeClosesIt()
    {
        GameController gameController = NewGame();
        StatUI stats = gameController.GetUIController().statUI;
        stats.runesTxt = World.Add<Text>(stats.gameObject);
        // closeImg is given an Image because the close control uses it when the popup closes.
        stats.closeStatUI.closeImg = stats.closeStatUI.gameObject.AddComponent<Image>();
        stats.Show();
        Assert.True(gameController.GetPauseController().InPause());
        // The text is expected to read "0/13" on a new game with no glyph validated.
        Assert.Equal("0/13", stats.runesTxt.text);
        World.PressKey(KeyCode.Escape);
        World.AssertNoException();
        Assert.False(stats.IsOpen());
        Assert.False(gameController.GetPauseController().InPause());
    }

    /// <summary>The owned items of the place show in the HUD (not a simulation one); once the key is taken with the abbaye door closed, the key pulse flickers and lights the pulsing item.</summary>
    [Fact]
    public void OwnedItemsShowInTheHudAndTheKeyPulsesWhileTheDoorIsClosed()
    {
        try
        {
            World.onGameController = template =>
            {
                // The HUD keeps its first item definition and gains a pulsing lens and a carte
                // marked simu.
                InventoryUI hud = template.uiController.inventoryUI;
                ItemDefinition lens = ScriptableObject.CreateInstance<ItemDefinition>();
                ItemDefinition carte = ScriptableObject.CreateInstance<ItemDefinition>();
                lens.itemType = ItemType.LENS;
                lens.pulse = true;
                carte.itemType = ItemType.CARTE;
                carte.simu = true;
                lens.conditions = lens.conditionsMinus = carte.conditions = carte.conditionsMinus = new AbstractInteractiveState.InteractiveOperation[0];
                hud.itemDefs = new[] { hud.itemDefs[0], lens, carte };
            };
            GameController gameController = NewGame();
            UIController ui = gameController.GetUIController();
            InventoryItemUI[] items = ui.inventoryUI.GetComponentsInChildren<InventoryItemUI>(true);
            // Only active HUD items are taken: the cellar key and the lens, while the simu carte
            // stays hidden.
            Assert.Equal(new[] { ItemType.CELLAR_KEY, ItemType.LENS }, System.Array.ConvertAll(System.Array.FindAll(items, item => item.gameObject.activeSelf), item => item.GetItemType()));
            InventoryItemUI lensItem = System.Array.Find(items, item => item.GetItemType() == ItemType.LENS);
            // The curve rises from 0 to 1, so any pulse above zero shows as alpha above 0.
            ui.inventoryPulse.pulseCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
            World.entry.pulseLevel = 1;
            for (int i = 0; i < 150; i++)
            {
                StandInEngine.Frame();
            }
            // 150 frames without the key give no flicker sound and leave the lens's pulse alpha at
            // 0.
            Assert.DoesNotContain(AkSoundEngine.postedEvents, e => e.name == "Play_endKey_flicker");
            Assert.Equal(0f, lensItem.pulseImg.color.a);
            // Forcing the key loader to state 1 is what starts the flicker on the next frame.
            ui.inventoryPulse.hasKey = new AbstractInteractiveLoader { placeId = 1, interactiveId = 1 };
            ui.inventoryPulse.hasKey.ForceState(1);
            StandInEngine.Frame();
            Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_endKey_flicker");
            // The pulse is still 0 on the first frame of the flicker and is above zero after 70
            // more frames.
            Assert.Equal(0f, ui.inventoryPulse.GetPulseValue());
            for (int i = 0; i < 70; i++)
            {
                StandInEngine.Frame();
            }
            Assert.True(ui.inventoryPulse.GetPulseValue() > 0);
            Assert.True(lensItem.pulseImg.color.a > 0);
            World.AssertNoException();
        }
        finally
        {
            // Cleared in finally, because a hook left set would change every later game.
            World.onGameController = null;
        }
    }

    /// <summary>Opens the inventory by a click on the HUD item of that type, with its animation events.</summary>
    private static Inventory OpenFromHud(GameController gameController, ItemType type)
    {
        // Without the true flag only active HUD items are found, so the item must be shown in the
        // HUD.
        InventoryItemUI[] items = gameController.GetUIController().inventoryUI.GetComponentsInChildren<InventoryItemUI>();
        World.Click(System.Array.Find(items, item => item.GetItemType() == type));
        Inventory inventory = gameController.GetInventory();
        // The inventory's animation event is raised by hand, up to ten rounds, as EndAnimations
        // does for the journal.
        for (int i = 0; i < 10 && !inventory.IsOpened(); i++)
        {
            StandInEngine.Frame();
            inventory.EndAnimation();
        }
        World.AssertNoException();
        return inventory;
    }

    /// <summary>A click on the HUD lens opens the paused inventory on the zoomed lens and its glyphs become new keys; dragging rotates it until its glyph faces the player; the right arrow turns to the key (wrapping round).</summary>
    [Fact]
    public void TheInventoryOpensOnTheClickedItemRotatesItAndTurnsToTheNext()
    {
        try
        {
            World.onGameController = template =>
            {
                ItemDefinition lens = ScriptableObject.CreateInstance<ItemDefinition>();
                lens.itemType = ItemType.LENS;
                lens.conditions = lens.conditionsMinus = new AbstractInteractiveState.InteractiveOperation[0];
                template.uiController.inventoryUI.itemDefs = new[] { template.uiController.inventoryUI.itemDefs[0], lens };
            };
            World.onInventory = template =>
            {
                // The rotation speed of 3 is used in the drag check below.
                template.itemRotationSpeed = 3;
                ItemZoom lens = World.Add<ItemZoom>(template.gameObject);
                lens.type = ItemType.LENS;
                lens.itemRotationPivot = lens.lookRunePivot = lens.transform;
                lens.rotationDirection = new Vector3(0, 1, 0);
                InventoryLookRune lookRune = World.Add<InventoryLookRune>(lens.gameObject);
                lookRune.inscription = ScriptableObject.CreateInstance<Inscription>();
                lookRune.inscription.inscription = new SpeechLine { runes = new[] { 3, 4 }, i18n = World.Entry("lens"), language = LanguageType.DEVOTS };
                // Runes display only while the pivot's y angle lies between 90 and 270 degrees.
                lookRune.displayMin = 90;
                lookRune.displayMax = 270;
                lens.lookRunes = new[] { lookRune };
                template.items = new[] { template.items[0], lens };
            };
            GameController gameController = NewGame();
            // Opening on the lens shows its zoom object and hides the key's, and the lens glyphs 3
            // and 4 become NEW keys.
            Inventory inventory = OpenFromHud(gameController, ItemType.LENS);
            Assert.True(inventory.IsOpened());
            Assert.True(gameController.GetPauseController().InPause());
            Assert.Equal(ItemType.LENS, inventory.GetSelectedItem().itemType);
            Assert.True(inventory.items[1].gameObject.activeSelf);
            Assert.False(inventory.items[0].gameObject.activeSelf);
            Assert.Equal(RuneStateData.NEW, gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS).GetRuneData(4).GetState());
            InventoryLookRune lookRune = inventory.items[1].lookRunes[0];
            Assert.False(lookRune.CanDisplayRunes());
            // The drag presses at x 100, CheckClick grabs the item, and the mouse moves to x 40
            // before release.
            Input.mousePosition = new Vector3(100, 100, 0);
            Input.SetMouseButton(0, true);
            StandInEngine.Frame();
            inventory.items[1].CheckClick();
            Input.mousePosition = new Vector3(40, 100, 0);
            StandInEngine.Frame();
            Input.SetMouseButton(0, false);
            StandInEngine.Frame();
            // A 60-pixel drag times a speed of 3 gives the 180-degree angle. 180 lies in the
            // 90–270 range, so the runes now display.
            Assert.Equal(180f, inventory.items[1].itemRotationPivot.localEulerAngles.y, 3);
            Assert.True(lookRune.CanDisplayRunes());
            // Events are cleared so that the valid sound checked below can only come from the
            // turn.
            AkSoundEngine.postedEvents.Clear();
            // From the lens at index 1, right wraps to the key at index 0. EndAnimation ends the
            // turn's animation by hand.
            World.PressKey(KeyCode.RightArrow);
            inventory.EndAnimation();
            StandInEngine.Frame();
            Assert.Equal(ItemType.CELLAR_KEY, inventory.GetSelectedItem().itemType);
            Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_generic_valid");
            World.AssertNoException();
        }
        finally
        {
            World.onGameController = null;
            World.onInventory = null;
        }
    }

    /// <summary>With a single item in the inventory: the arrow keys keep it (no turn, no sound) and Escape closes the inventory out of the pause.</summary>
    [Fact]
    public void WithOneItemTheArrowsKeepItAndEscapeClosesTheInventory()
    {
        GameController gameController = NewGame();
        Inventory inventory = OpenFromHud(gameController, ItemType.CELLAR_KEY);
        Assert.True(inventory.IsOpened());
        AkSoundEngine.postedEvents.Clear();
        World.PressKey(KeyCode.RightArrow);
        // With one item, right starts no animation, keeps the key and posts no sound.
        Assert.False(inventory.OnAnimation());
        Assert.Equal(ItemType.CELLAR_KEY, inventory.GetSelectedItem().itemType);
        Assert.DoesNotContain(AkSoundEngine.postedEvents, e => e.name == "Play_generic_valid");
        // Escape starts the close animation, which ends by hand before the check that the pause is
        // over.
        World.PressKey(KeyCode.Escape);
        inventory.EndAnimation();
        StandInEngine.Frame();
        Assert.True(inventory.IsClosed());
        Assert.False(gameController.GetPauseController().InPause());
        World.AssertNoException();
    }

    /// <summary>Achievements: with a devot language of 186 glyphs (all the keys, two pages of 93 slots), the auto-validated first page unlocks the first page and half the glyphs but not all; the second unlocks all the glyphs.</summary>
    [Fact]
    public void ValidatedGlyphCountsUnlockTheHalfThenTheAllGlyphsAchievements()
    {
        try
        {
            World.onGameController = template =>
            {
                // The devot language gets NB_RUNES glyphs, each with its own translation entry.
                template.languageController.devotLanguage = Language(LanguageController.NB_RUNES);
                foreach (RuneDefinition rune in template.languageController.devotLanguage.runes)
                {
                    rune.runeI18n = World.Entry("glyph", "glyphe");
                }
            };
            World.onJournal = template =>
            {
                JournalLanguageUI devot = template.devotLanguage;
                devot.keys = new JournalKeyUI[LanguageController.NB_RUNES];
                // One line holds every key, and each of the two halves gets half as many slots.
                devot.nbLine = devot.keys.Length;
                JournalHalfPageUI[] halves = { World.Add<JournalHalfPageUI>(devot.gameObject), World.Add<JournalHalfPageUI>(devot.gameObject) };
                foreach (JournalHalfPageUI half in halves)
                {
                    half.pageSlots = new JournalSlotUI[devot.keys.Length / 2];
                    half.additionnalPageRunes = new JournalLookRune[0];
                }
                for (int i = 0; i < devot.keys.Length; i++)
                {
                    devot.keys[i] = World.Key(devot, i);
                    // Glyph i goes to half i / 93 at slot i % 93; glyph 100, for example, is slot
                    // 7 of the second page. The literal 93 equals keys.Length / 2 only while
                    // NB_RUNES is 186.
                    halves[i / 93].pageSlots[i % 93] = World.Slot(halves[i / 93].gameObject, i);
                }
                devot.pages = new[] { new JournalLanguageUI.JournalPage { leftPage = halves[0] }, new JournalLanguageUI.JournalPage { leftPage = halves[1] } };
            };
            GameController gameController = NewGame();
            AbstractPlateform plateform = gameController.GetPlateformController();
            gameController.GetUIController().languageValidationUI.pictos = new Sprite[5];
            LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
            Journal journal = gameController.GetJournal();
            for (int page = 0; page < 2; page++)
            {
                // With its third argument true, the reveal fills the page itself, as the
                // achievements need.
                devots.RevelePage(page, false, true, true);
                EndAnimations(journal, true);
                Assert.True(journal.IsOpened());
                for (int i = 93 * page; i < 93 * page + 93; i++)
                {
                    journal.devotLanguage.SearchKey(i).EndAddRuneAnimation();
                }
                for (int i = 93 * page; i < 93 * page + 93; i++)
                {
                    journal.devotLanguage.SearchKey(i).OnEndValidAnimation();
                }
                World.AssertNoException();
                Assert.True(devots.IsValidPage(page));
                // The count is 93 after the first page and 186 after the second. The half-glyphs
                // achievement is already on after the first page.
                Assert.Equal(93 * page + 93, gameController.GetLanguageController().GetNbValidedRunes());
                Assert.True(plateform.IsUnlockAchievement(AchievementType.PROGRESS_FIRST_PAGE));
                Assert.True(plateform.IsUnlockAchievement(AchievementType.PROGRESS_HALF_RUNES));
                Assert.Equal(page == 1, plateform.IsUnlockAchievement(AchievementType.PROGRESS_ALL_RUNES));
                // The journal is closed with its close button after the first page, so the second
                // reveal opens it again.
                if (page == 0)
                {
                    Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
                    StandInEngine.Frame();
                    StandInEngine.Frame();
                    World.Click(journal.closeButton);
                    EndAnimations(journal, false);
                    Assert.True(journal.IsClosed());
                }
            }
        }
        finally
        {
            World.onGameController = null;
            World.onJournal = null;
        }
    }
}

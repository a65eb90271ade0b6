/*
 * Each test builds a TestDefinition and has a TestLauncher placed in the main scene through
 * World.onMainScene. It then boots the title and presses play, the first save slot and continue,
 * and steps frames. During those frames the player's NavMeshAgent is snapped onto its destination,
 * so walking ends at once. Hooks set on World (onMainScene, onEntry) are cleared in finally
 * blocks, so a throwing run does not carry them into the next test. Assertions check final
 * positions and interactive states, and search World.log for the launcher's success, failure or
 * record-mismatch lines.
 */
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The in-game test system, a TestLauncher in the main scene driving the game through TestController.</summary>
public class TestSystemTests
{
    /// <summary>A definition "Walk": one step forward, then a short wait.</summary>
    private static TestDefinition Walk()
    {
        // TestDefinition is a ScriptableObject, so it is made with CreateInstance; the name set
        // here is the one the launcher prints, which is why the log lines read "Test Walk ...".
        TestDefinition definition = ScriptableObject.CreateInstance<TestDefinition>();
        definition.name = "Walk";
        definition.timeScaleMax = 1;
        // The single MOVE offset of (0,0,1) is why the walk test expects the player to end exactly
        // 1 unit from where it started.
        definition.items = new[]
        {
            new TestDefinition.TestDefinitionItem { type = TestDefinition.TestDefinitionItemType.MOVE, offset = new Vector3(0, 0, 1) },
            new TestDefinition.TestDefinitionItem { type = TestDefinition.TestDefinitionItemType.WAIT, value = 0.1f }
        };
        return definition;
    }

    /// <summary>Boots with a TestLauncher in the main scene, starts a new game by the menus' own button calls and runs frames, the agent reaching each destination.</summary>
    private static HumanoidMove Run(TestDefinition definition, TestLauncher.RecordMode mode, out Vector3 start, int frames = 60)
    {
        // The hook runs while BootTitle builds the main scene, so the launcher already exists when
        // the game controller is created; the IsType check on its inputs controller below depends
        // on that.
        World.onMainScene = root =>
        {
            TestLauncher launcher = World.Add<TestLauncher>(root);
            launcher.testDefinition = definition;
            launcher.speedRate = 1;
            launcher.recordMode = mode;
        };
        GameController gameController;
        try
        {
            gameController = World.BootTitle();
        }
        finally
        {
            // Cleared even if booting throws, so later boots in other tests get no launcher.
            World.onMainScene = null;
        }
        Assert.IsType<TestController>(gameController.GetInputsController());
        MainMenu menu = gameController.uiController.mainMenu;
        // Each menu is driven through OnClic with the button's id, and EndSwap finishes the menu
        // transition so the next menu is current before its button is pressed.
        menu.rootMenu.OnClic(menu.rootMenu.playButton.buttonId);
        World.EndSwap();
        menu.selectSaveMenu.OnClic(menu.selectSaveMenu.save1Button.buttonId);
        World.EndSwap();
        menu.playMenu.OnClic(menu.playMenu.continueButton.buttonId);
        // The blink into the game has to end before the player exists for PlayerMoves to find it.
        World.EndBlink(gameController);
        HumanoidMove humanoid = World.PlayerMoves(gameController);
        // The agent sits on the humanoid's parent, which is why every position in these tests is
        // read from transform.parent.
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        start = agent.transform.position;
        for (int i = 0; i < frames; i++)
        {
            StandInEngine.Frame();
            // Snapping to the destination each frame makes any MOVE or walk complete within one
            // frame, so the frame budget only has to cover waits and step transitions.
            agent.transform.position = agent.destination;
            // Actions are ended as soon as they start instead of waiting for their animation,
            // which lets interactions finish inside this loop.
            if (humanoid.GetAnimator().IsOnAction())
            {
                humanoid.GetAnimator().StopAction();
            }
        }
        return humanoid;
    }

    [Fact]
    public void ALaunchersDefinitionWalksThePlayerAndLogsItsSuccess()
    {
        HumanoidMove humanoid = Run(Walk(), TestLauncher.RecordMode.NONE, out Vector3 start);
        // The last argument is a precision of three decimal places; one MOVE of 1 along z gives a
        // distance of 1.000.
        Assert.Equal(1, Vector3.Distance(start, humanoid.transform.parent.position), 3);
        Assert.Contains("Test Walk Success in", World.log.ToString());
        World.AssertNoException();
    }

    [Fact]
    public void CheckModeLogsARecordThatNoLongerMatches()
    {
        TestDefinition definition = Walk();
        // Both records name a place that is not the entry scene, so CHECK mode must report an
        // invalid place; the expected message names step 1 and the recorded value A00_Old.
        definition.testRecord = new[] { Record("A00_Old"), Record("A00_Old") };
        Run(definition, TestLauncher.RecordMode.CHECK, out _);
        Assert.Contains("Error on step 1 of test Walk in place " + World.entry.gameObject.scene.name + ": Invalid Place - Value: A00_Old", World.log.ToString());
        World.AssertNoException();
    }


    /// <summary>A lever with two states, interactive 0 of the entry place.</summary>
    private static ActionInteractive Lever(GameObject entry)
    {
        // Shares its position with the door and puzzle setups below, and becomes interactive 0 of
        // the place, the one every Item targets.
        return World.Lever(entry.GetComponent<Place>(), new Vector3(3, 0, 6));
    }

    private static TestDefinition Definition(params TestDefinition.TestDefinitionItem[] items)
    {
        TestDefinition definition = ScriptableObject.CreateInstance<TestDefinition>();
        definition.name = "Lever";
        definition.timeScaleMax = 1;
        // Prepending a WAIT of 2 puts every listed item one index later: Definition(condition,
        // item) becomes WAIT, CONDITION, ITEM, and the failing ITEM is logged as step 3 in the
        // test below.
        TestDefinition.TestDefinitionItem wait = Item(TestDefinition.TestDefinitionItemType.WAIT);
        wait.value = 2;
        definition.items = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Prepend(items, wait));
        return definition;
    }

    private static TestDefinition.TestDefinitionItem Item(TestDefinition.TestDefinitionItemType type, int valueInt = 0, Vector3 offset = default)
    {
        // valueInt carries the number a step needs (condition state, forced random draw, puzzle
        // element), and every item points at ABBAYE place 0, interactive 0 unless a caller changes
        // placeId.
        return new TestDefinition.TestDefinitionItem { type = type, valueInt = valueInt, offset = offset, interactive = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 0, interactiveId = 0 } };
    }

    [Fact]
    public void APulledLeverPassesTheConditionThenRandomForcesItsDrawsAndHideCrouchesThePlayer()
    {
        // Assigned inside the onEntry hook, which runs when the entry place is built during the
        // boot in Run.
        ActionInteractive lever = null;
        RandomCondition random = null;
        World.onEntry = entry =>
        {
            lever = Lever(entry);
            random = World.Add<RandomCondition>(entry, "Random");
            // Three states make the forced draw of 2 a valid state, 0 to 2.
            random.nbStates = 3;
        };
        HumanoidMove humanoid;
        try
        {
            // After the WAIT the steps pull the lever, wait for it to reach state 1, force the
            // random condition to 2 and hide at offset (0,0,2); 400 frames leave room for all of
            // them.
            humanoid = Run(Definition(Item(TestDefinition.TestDefinitionItemType.INTERACTIVE), Item(TestDefinition.TestDefinitionItemType.CONDITION, 1), Item(TestDefinition.TestDefinitionItemType.RANDOM, 2), Item(TestDefinition.TestDefinitionItemType.HIDE, 0, new Vector3(0, 0, 2))), TestLauncher.RecordMode.NONE, out _, 400);
        }
        finally
        {
            World.onEntry = null;
        }
        Assert.Equal(1, lever.GetState());
        Assert.Equal(2, random.GetState());
        // Hiding puts the player's parent at the entry position plus the HIDE offset, and IsDown
        // shows the crouch.
        Assert.Equal(World.entry.transform.position + new Vector3(0, 0, 2), humanoid.transform.parent.position);
        Assert.True(humanoid.IsDown());
        Assert.Contains("Test Lever Success in", World.log.ToString());
        World.AssertNoException();
    }

    [Fact]
    public void AnUnmetConditionHoldsTheTestAndAStepInAnotherPlaceFailsIt()
    {
        // Only the lever exists, and the ITEM step is aimed at place 1, which is not the place the
        // player is in.
        World.onEntry = entry => Lever(entry);
        TestDefinition.TestDefinitionItem item = Item(TestDefinition.TestDefinitionItemType.ITEM);
        item.interactive.placeId = 1;
        try
        {
            // The CONDITION waits for lever state 1, which nothing sets during these 300 frames,
            // so the test must neither succeed nor fail yet.
            Run(Definition(Item(TestDefinition.TestDefinitionItemType.CONDITION, 1), item), TestLauncher.RecordMode.NONE, out _, 300);
            Assert.DoesNotContain("Test Lever", World.log.ToString());
            // Forcing the lever to 1 releases the condition; the ITEM step then expects ABBAYE_1
            // while the player is in ABBAYE_0, which logs the invalid place and fails the test at
            // step 3.
            World.entry.allInteractives.Get(0).ForceState(1, false);
            for (int i = 0; i < 10; i++)
            {
                StandInEngine.Frame();
            }
        }
        finally
        {
            World.onEntry = null;
        }
        Assert.Contains("Unvalid Place | Current:ABBAYE_0 | Expected:ABBAYE_1", World.log.ToString());
        Assert.Contains("Test Lever Failed in ", World.log.ToString());
        Assert.Contains("s at step 3", World.log.ToString());
        World.AssertNoException();
    }

    [Fact]
    public void AFollowStepSetsThePlayerBehindAFollowablePnj()
    {
        PNJ pnj = null;
        World.onEntry = entry =>
        {
            // One pnj step with wait type NONE; followableByPlayer is what lets the FOLLOW step
            // attach the player to it.
            pnj = World.Pnj(entry.GetComponent<Place>(), new Vector3(6, 0, 6), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
            pnj.followableByPlayer = true;
        };
        TestDefinition.TestDefinitionItem follow = Item(TestDefinition.TestDefinitionItemType.FOLLOW);
        follow.value = 1;
        HumanoidMove humanoid;
        try
        {
            humanoid = Run(Definition(follow), TestLauncher.RecordMode.NONE, out _, 300);
        }
        finally
        {
            World.onEntry = null;
        }
        // Following leaves the player on a FollowSpot as its current spot.
        Assert.IsType<FollowSpot>(humanoid.GetCurrentSpot());
        Assert.Contains("Test Lever Success in", World.log.ToString());
        World.AssertNoException();
    }

    [Fact]
    public void APortalStepWalksThePlayerBackToThePortalsExit()
    {
        TestDefinition.TestDefinitionItem portal = Item(TestDefinition.TestDefinitionItemType.PORTAL);
        portal.portal = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 };
        // The MOVE first takes the player 2 away from the start; the PORTAL step then brings it to
        // portal 0's exit, which the second assertion shows is also the new game's start.
        HumanoidMove humanoid = Run(Definition(Item(TestDefinition.TestDefinitionItemType.MOVE, 0, new Vector3(0, 0, 2)), portal), TestLauncher.RecordMode.NONE, out Vector3 start, 300);
        Assert.Equal(World.entry.portals.values[0].GetExit(false), humanoid.transform.parent.position);
        Assert.Equal(start, humanoid.transform.parent.position);
        Assert.Contains("Test Lever Success in", World.log.ToString());
        World.AssertNoException();
    }

    [Fact]
    public void AnItemStepUsesTheKeyOnTheDoorThenAUiStepClosesTheLanguagePopup()
    {
        UseItemInteractive door = null;
        World.onEntry = entry =>
        {
            // The door is built by hand and made the place's only interactive, so it is
            // interactive 0, the one Item targets; it needs CELLAR_KEY, and its conditions and
            // sound events are empty arrays rather than null.
            door = World.Add<UseItemInteractive>(entry, "Door");
            door.transform.position = new Vector3(3, 0, 6);
            door.gameObject.AddComponent<BoxCollider>();
            door.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
            door.needItem = ItemType.CELLAR_KEY;
            door.useConditions = new AbstractInteractiveState.OperatedOperation[0];
            door.soundEvents = new string[0];
            entry.GetComponent<Place>().allInteractives.values = new AbstractStatefullInteractive[] { door };
        };
        TestDefinition.TestDefinitionItem popup = Item(TestDefinition.TestDefinitionItemType.UI);
        popup.uiItemType = TestDefinition.TestUiITemType.CLOSE_LANGUAGE_POPUP;
        try
        {
            // The ITEM step opens the door, but the following UI step waits on a language popup
            // that is not shown, so the test cannot finish inside Run.
            Run(Definition(Item(TestDefinition.TestDefinitionItemType.ITEM), popup), TestLauncher.RecordMode.NONE, out _, 300);
        }
        finally
        {
            World.onEntry = null;
        }
        Assert.Equal(1, door.GetState());
        Assert.DoesNotContain("Test Lever", World.log.ToString());
        LanguageValidationUI languageValidationUI = GameController.GetInstance().GetUIController().languageValidationUI;
        // Showing the popup gives the pending CLOSE_LANGUAGE_POPUP step something to close, and
        // the test succeeds within ten frames.
        languageValidationUI.ShowLink();
        for (int i = 0; i < 10; i++)
        {
            StandInEngine.Frame();
        }
        Assert.False(languageValidationUI.IsOpen());
        Assert.Contains("Test Lever Success in", World.log.ToString());
        World.AssertNoException();
    }

    [Fact]
    public void APuzzleStepForcesAnElementOfTheLookedPuzzleAndTheLookKeepsItsState()
    {
        LookInteractive look = null;
        WeaponsPuzzle weapons = null;
        World.onEntry = entry =>
        {
            weapons = World.Add<WeaponsPuzzle>(entry, "Weapons");
            weapons.transform.position = new Vector3(3, 0, 6);
            weapons.puzzleZoomRoot = weapons.transform;
            weapons.soundEvents = new string[0];
            // Nine WeaponPuzzle elements with ids 0 to 8 are added on the puzzle's object; the
            // PUZZLE step with valueInt 0 acts on element 0.
            weapons.weapons = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Select(System.Linq.Enumerable.Range(0, 9), i =>
            {
                WeaponPuzzle weapon = World.Add<WeaponPuzzle>(weapons.gameObject);
                weapon.puzzleElementId = i;
                weapon.soundEvents = new string[0];
                return weapon;
            }));
            weapons.gameObject.AddComponent<BoxCollider>();
            // The look shares the puzzle's object and collider and loads puzzle 0 of place 0,
            // which the list set below makes the weapons puzzle.
            look = weapons.gameObject.AddComponent<LookInteractive>();
            look.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
            look.hasPuzzle = true;
            look.puzzleLoader = new PuzzleLoader { level = LevelType.ABBAYE, placeId = 0, puzzleId = 0 };
            look.runes = new LookRune[0];
            look.soundEvents = new string[0];
            Place place = entry.GetComponent<Place>();
            // Both lists are replaced so that index 0 of each is the object built here, as the
            // loaders expect.
            place.puzzles.values = new AbstractPuzzle[] { weapons };
            place.allInteractives.values = new AbstractStatefullInteractive[] { look };
        };
        try
        {
            Run(Definition(Item(TestDefinition.TestDefinitionItemType.INTERACTIVE), Item(TestDefinition.TestDefinitionItemType.PUZZLE, 0)), TestLauncher.RecordMode.NONE, out _, 400);
        }
        finally
        {
            World.onEntry = null;
        }
        // The puzzle reaches state 1, and the look opened by the INTERACTIVE step still reports
        // state 1 after the puzzle step.
        Assert.Equal(1, weapons.GetState());
        Assert.Equal(1, look.GetState());
        Assert.Contains("Test Lever Success in", World.log.ToString());
        World.AssertNoException();
    }

    /// <summary>After the WAIT, a UI step OPEN_JOURNAL clicks the open button on a closed journal, which opens on the revealed devot page it selected; CLOSE_JOURNAL clicks the cross of the open journal; the journal's animation events played as the animation would.</summary>
    [Fact]
    public void UiStepsOpenTheJournalOnARevealedPageThenCloseIt()
    {
        TestDefinition.TestDefinitionItem open = Item(TestDefinition.TestDefinitionItemType.UI);
        open.uiItemType = TestDefinition.TestUiITemType.OPEN_JOURNAL;
        open.languageType = LanguageType.DEVOTS;
        TestDefinition.TestDefinitionItem close = Item(TestDefinition.TestDefinitionItemType.UI);
        close.uiItemType = TestDefinition.TestUiITemType.CLOSE_JOURNAL;
        // Only one frame is run so the runes and page can be revealed before the OPEN_JOURNAL step
        // runs; the loop below drives the rest.
        Run(Definition(open, close), TestLauncher.RecordMode.NONE, out _, 1);
        LanguageData devots = GameController.GetInstance().GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        // Runes 0 and 1 and page 0 give the devot language a revealed page, the one the assertion
        // expects the journal to open on.
        devots.AddRunes(new[] { 0, 1 });
        devots.RevelePage(0, false, false, false);
        Journal journal = GameController.GetInstance().GetJournal();
        bool opened = false;
        // Ends once the journal is closed and success is logged, or after 600 frames.
        for (int i = 0; i < 600 && !(journal.IsClosed() && World.log.ToString().Contains("Test Lever Success in")); i++)
        {
            StandInEngine.Frame();
            // The page check runs once, on the first opened frame, and the keys' add-rune
            // animations are ended there as their animation would end them.
            if (journal.IsOpened() && !opened)
            {
                opened = true;
                Assert.Equal(LanguageType.DEVOTS, journal.GetLanguage());
                Assert.Equal(0, journal.devotLanguage.GetCurrentPageId());
                foreach (JournalKeyUI key in journal.devotLanguage.keys)
                {
                    key.EndAddRuneAnimation();
                }
            }
            // Neither opened nor closed means the journal is animating, and EndAnimation completes
            // that transition.
            if (!journal.IsOpened() && !journal.IsClosed())
            {
                journal.EndAnimation();
            }
        }
        Assert.True(opened);
        Assert.True(journal.IsClosed());
        Assert.Contains("Test Lever Success in", World.log.ToString());
        World.AssertNoException();
    }

    /// <summary>A RELOAD step opens and closes the journal, quits to the title by the pause menu, continues the save and lands at its portal with its test save loaded; the journal's, menus' and blink's animation events played as the animations would.</summary>
    [Fact]
    public void AReloadStepQuitsFromTheJournalToTheTitleAndContinuesIntoItsTestSave()
    {
        World.onEntry = entry => Lever(entry);
        // The test save's place and journal strings are what the reload loads; the assertions
        // below expect interactive 0 of the entry in state 1 and a journal entry "devots".
        TestSave testSave = ScriptableObject.CreateInstance<TestSave>();
        testSave.placesSaved = "0_0#0#60\n0_0#0=1$$";
        testSave.journalSaved = "devots";
        TestDefinition.TestDefinitionItem reload = Item(TestDefinition.TestDefinitionItemType.RELOAD);
        reload.portal = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 };
        reload.flag = true;
        reload.testSave = testSave;
        bool black = false;
        GameController inGame;
        try
        {
            Run(Definition(reload), TestLauncher.RecordMode.NONE, out _, 1);
            inGame = GameController.GetInstance();
            // Each frame completes whichever animation the reload is waiting on: journal
            // transitions, menu swaps, the loading screen or the blink.
            for (int i = 0; i < 600 && !World.log.ToString().Contains("Test Lever Success in"); i++)
            {
                StandInEngine.Frame();
                // Fetched anew each frame because quitting to the title replaces the
                // GameController instance.
                GameController gameController = GameController.GetInstance();
                UIController ui = gameController.GetUIController();
                if (!gameController.GetJournal().IsOpened() && !gameController.GetJournal().IsClosed())
                {
                    gameController.GetJournal().EndAnimation();
                }
                if (ui.mainMenu.IsOnAnimation())
                {
                    ui.mainMenu.swapper.Swap();
                    ui.mainMenu.swapper.StopAnimation();
                }
                if (ui.loadUI.gameObject.activeSelf)
                {
                    ui.loadUI.EndAnimation();
                }
                else if (ui.cutoffUI.blinkUI.IsActive() && !black)
                {
                    ui.cutoffUI.blinkUI.OnScreenBlack();
                    black = true;
                }
                else if (black && ui.cutoffUI.blinkUI.blinkAnimator.GetBool("End"))
                {
                    ui.cutoffUI.blinkUI.OnAnimationEnd();
                    black = false;
                }
            }
        }
        finally
        {
            World.onEntry = null;
        }
        Assert.Contains("Test Lever Success in", World.log.ToString());
        // A different controller instance shows the game was rebuilt through the title rather than
        // moved in place.
        Assert.NotSame(inGame, GameController.GetInstance());
        PlayerController player = GameController.GetInstance().GetPlayerController();
        Assert.Equal(World.entry.portals.values[0].GetExit(false), player.transform.position);
        Assert.Equal(1, World.entry.allInteractives.Get(0).GetState());
        Assert.Equal("devots", GameController.GetInstance().GetPlaceController().GetGameSave().LoadJournalData()[0]);
        World.AssertNoException();
    }

    private static TestDefinition.TestRecord Record(string placeName)
    {
        // Empty state arrays leave the place name as the only recorded value that can differ from
        // the run.
        TestDefinition.TestRecord.StateRecord[] none = new TestDefinition.TestRecord.StateRecord[0];
        return new TestDefinition.TestRecord { placeName = placeName, operatedsRecords = none, interactivesRecords = none, portalsRecords = none, puzzlesRecords = none };
    }
}

/*
 * Drives terminals, visiocodes and a specialist screen in the entry place of a new game through
 * the same calls the UI and animations make, then checks interactive states, save data,
 * achievements and posted sounds. The helpers chain in order. NewGame configures languages before
 * the game starts; Terminal, Visiocode and Specialist add and resume the objects; Activate opens a
 * terminal; Type, TypeLink and OpenTravel work its keyboard and tabs. Animation ends are called
 * directly, through EndAnimation, OnValidEnd, OnScreenBlack and the like, to move each sequence to
 * its next step. Frame loops capped at 10 wait for an animation to start without risking a hang.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>An Exil terminal and a visiocode in the entry place of a new game.</summary>
public class TerminalTests
{
    /// <summary>A new game whose devot and guerrier languages hold 4 glyphs, the guerrier journal tab 4 keys, and guerrier glyphs 1–3 known.</summary>
    private static GameController NewGame()
    {
        // The game is booted only to the root menu, so languages and journal keys can be replaced
        // before Init and PlayNewGame read them.
        GameController gameController = World.BootToRootMenu();
        LanguageController languages = gameController.GetLanguageController();
        languages.devotLanguage = Language();
        languages.guerrierLanguage = Language();
        JournalLanguageUI guerrier = gameController.GetJournal().guerrierLanguage;
        // Four keys to match the four glyphs of each language built by Language.
        guerrier.keys = new JournalKeyUI[4];
        for (int i = 0; i < guerrier.keys.Length; i++)
        {
            guerrier.keys[i] = World.Key(guerrier, i);
        }
        // Languages are initialised first, and the keyboards are built from the journal only after
        // its keys are set.
        languages.Init();
        gameController.uiController.terminalKeyboardsUI.Init(gameController.GetJournal());
        World.PlayNewGame(gameController);
        LanguageData guerriers = languages.GetLanguageData(LanguageType.GUERRIERS);
        // Glyph 0 is left unknown. Glyphs 2 and 3, the link answer, are known and active, so their
        // keys can be typed.
        guerriers.AddRunes(new[] { 1, 2, 3 });
        foreach (int rune in new[] { 1, 2, 3 })
        {
            guerriers.GetRuneData(rune).SetState(RuneStateData.ACTIVE);
        }
        // Events from booting and starting the game are dropped, so each test sees only its own.
        AkSoundEngine.postedEvents.Clear();
        World.AssertNoException();
        return gameController;
    }

    private static LanguageDefinition Language()
    {
        LanguageDefinition language = ScriptableObject.CreateInstance<LanguageDefinition>();
        language.nbRunes = 4;
        // Called after nbRunes is set, so the check sees the final glyph count.
        language.CheckLanguage();
        return language;
    }

    /// <summary>Terminal 0 as interactive 0 of the entry place (terminal 1 stays in abbaye 1), initialised and resumed as the place does; its dialogue is one devot line to translate into guerrier glyphs 2, 3.</summary>
    private static TerminalInteractive Terminal(GameController gameController)
    {
        TerminalDefinition definition = gameController.uiController.GetTerminalUI().GetTerminalDefinition(0);
        definition.languageA = LanguageType.DEVOTS;
        definition.languageB = LanguageType.GUERRIERS;
        definition.speechs = new[] { new TerminalDefinition.TerminalSpeech { runesA = new[] { 0, 1 }, runesB = new[] { 2, 3 } } };
        definition.linkTriggerName = "Link0";
        // A short solve time lets a few frames reach the link animation.
        definition.solveLinkTime = 0.05f;
        // Both loaders are the same object on place 0, so the terminal's state and its end state
        // read the same saved entry. Test 437 checks that entry in ABBAYE place 0, interactive 0.
        definition.terminalLoader = definition.endStateLoader = new AbstractInteractiveLoader { placeId = 0 };
        TerminalInteractive terminal = TerminalObject(World.entry.gameObject);
        // As interactive 0 of the place, the terminal's state is saved at index 0.
        World.entry.allInteractives.values = new AbstractStatefullInteractive[] { terminal };
        terminal.Init();
        terminal.Resume();
        return terminal;
    }

    /// <summary>A terminal as a scene holds it, under the place's object.</summary>
    private static TerminalInteractive TerminalObject(GameObject parent)
    {
        GameObject gameObject = World.Child(parent, "Terminal");
        // The object stays inactive while components are added and wired. Unity defers Awake and
        // OnEnable on an inactive object, so they run only at 352, once every field is set.
        gameObject.SetActive(false);
        TerminalInteractive terminal = gameObject.AddComponent<TerminalInteractive>();
        // Zero-cost camera and unit distances put the spot in reach without moving the player.
        terminal.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        terminal.screenMesh = World.Add<MeshRenderer>(gameObject);
        terminal.screenOut = World.Add<MeshRenderer>(gameObject);
        terminal.filterScreen = World.Child(gameObject, "Filter");
        terminal.launchParticles = World.Add<ParticleSystem>(gameObject);
        terminal.glow = World.Add<PostEffectMaskMesh>(gameObject);
        terminal.glow.postEffectMaskMaterial = new Material();
        terminal.animator = gameObject.AddComponent<Animator>();
        terminal.soundEvents = new[] { "Play_terminal_on" };
        gameObject.SetActive(true);
        return terminal;
    }

    /// <summary>The scene of abbaye 1: terminal 1 as interactive 0 and the portal 0 it is reached by.</summary>
    private static void TerminalPlace()
    {
        GameObject gameObject = new GameObject("TerminalPlace");
        // Built inactive for the same reason as TerminalObject, and activated only after it is
        // registered and its interactives are set.
        gameObject.SetActive(false);
        Place place = gameObject.AddComponent<Place>();
        Portal portal = World.Add<Portal>(gameObject);
        // The portal's position fixes the exit that test 594 compares with the player's position.
        portal.transform.position = new Vector3(-6, 0, 2);
        portal.cameraZone = World.Add<ZoneCamera>(gameObject);
        portal.linkedPortalLoader = new PortalLoader();
        // Empty arrays mean nothing is forced through the portal or the place when arriving.
        portal.interactiveToForce = place.interactiveToForce = new Portal.PortalActionInteractiveState[0];
        TerminalInteractive terminal = TerminalObject(gameObject);
        terminal.terminalNumero = 1;
        World.Place(place);
        place.allInteractives.values = new AbstractStatefullInteractive[] { terminal };
        gameObject.SetActive(true);
    }

    /// <summary>The player clicks the terminal: the spot starts the interaction, then the zoom's screen-black event cuts to it.</summary>
    private static void Activate(GameController gameController, TerminalInteractive terminal)
    {
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        // Starts the interaction and then runs the zoom's cut by hand. Marking the zoom as on and
        // stepping a frame lets the terminal UI open.
        terminal.StartInteraction(humanoid, null);
        terminal.OnZoomCut(humanoid);
        gameController.uiController.closeZoomUI.SetOnZoom(true);
        StandInEngine.Frame();
    }

    /// <summary>A click on the keyboard key that holds the glyph.</summary>
    private static void Type(GameController gameController, int rune)
    {
        // Searches the current terminal language's keyboard. First throws if no key holds the
        // glyph, which fails the test.
        World.Click(gameController.uiController.terminalKeyboardsUI.GetCurrentTerminalLanguage().keys.First(k => k.GetRunes()[0] == rune));
    }

    /// <summary>Opens the link tab by its key 3 (keyboard animation played to its end) and types the glyphs.</summary>
    private static TerminalBulleUI TypeLink(GameController gameController, params int[] runes)
    {
        TerminalUI terminalUI = gameController.uiController.GetTerminalUI();
        // Key 3 selects the link tab. The keyboard's show animation must end before its keys take
        // clicks.
        World.PressKey(KeyCode.Alpha3);
        gameController.uiController.terminalKeyboardsUI.EndAnimation();
        foreach (int rune in runes)
        {
            Type(gameController, rune);
        }
        // The first left bubble holds the definition's only speech.
        return terminalUI.terminalLinkUI.bullesLeft[0];
    }

    /// <summary>A visiocode puzzle locked by guerrier glyphs 2, 3, hosted as puzzle 0 of the entry place by its look interactive, resumed as the place does.</summary>
    private static LookInteractive Visiocode(bool needAnger)
    {
        GameObject gameObject = World.Child(World.entry.gameObject, "Visiocode");
        VisiocodePuzzle visiocode = gameObject.AddComponent<VisiocodePuzzle>();
        visiocode.puzzleZoomRoot = visiocode.pivot = gameObject.transform;
        // Index 0 is on, 1 is off and 2 is anger.
        visiocode.soundEvents = new[] { "Play_visio_on", "Play_visio_off", "Play_visio_anger" };
        visiocode.solution = ScriptableObject.CreateInstance<Inscription>();
        visiocode.solution.inscription = new SpeechLine { runes = new[] { 2, 3 }, i18n = World.Entry("Open"), language = LanguageType.GUERRIERS };
        // The key is set after World.Entry builds the entry.
        visiocode.solution.inscription.i18n.key = "Door";
        visiocode.fond = World.Child(gameObject, "Fond");
        visiocode.back = World.Child(gameObject, "Back");
        visiocode.signal = World.Child(gameObject, "Signal");
        visiocode.needAnger = needAnger;
        LookInteractive look = visiocode.lookVisiocode = World.Host(visiocode);
        // Resumed as the place does, so the look starts from its saved state.
        look.Resume();
        return look;
    }

    private static bool Unlocked(GameController gameController, AchievementType achievement)
    {
        // Reads unlock state from the platform controller that the game reports achievements to.
        return gameController.GetPlateformController().IsUnlockAchievement(achievement);
    }

    [Fact]
    public void ActivatingTheLastTerminalMarksItFoundOpensItsStatusTabAndUnlocksAllTerminals()
    {
        GameController gameController = NewGame();
        // Marks place 1's terminal, terminal 1, as found, so activating terminal 0 completes the
        // set. Test 558 shows the achievement stays locked without this line.
        new AbstractInteractiveLoader { placeId = 1 }.ForceState(1);
        TerminalInteractive terminal = Terminal(gameController);
        Activate(gameController, terminal);
        World.AssertNoException();
        TerminalUI terminalUI = gameController.uiController.GetTerminalUI();
        Assert.True(terminalUI.GetTerminalDefinition(0).IsFound());
        // Activation moves the terminal to state 1 and saves it in ABBAYE place 0, interactive 0.
        Assert.Equal(1, gameController.GetPlaceController().GetGameSave().GetPlaceData(LevelType.ABBAYE, 0).GetState(0));
        Assert.True(terminalUI.IsOpened());
        Assert.Equal(TerminalUI.TerminalOngletType.STATUS, terminalUI.GetSelectedOnglet());
        Assert.True(terminalUI.terminalStatusUI.gameObject.activeSelf);
        Assert.True(gameController.GetCameraController().GetColorEffect().IsTerminal());
        Assert.True(Unlocked(gameController, AchievementType.META_ALL_TERMINAL));
        Assert.Contains(("Play_terminal_on", terminal.gameObject), AkSoundEngine.postedEvents);
    }

    [Fact]
    public void TranslatingTheLinkLineSavesTheSolvedCountAndUnlocksTheLinkAchievements()
    {
        GameController gameController = NewGame();
        TerminalInteractive terminal = Terminal(gameController);
        Activate(gameController, terminal);
        // Glyphs 2 and 3 match runesB of the only speech, so the bubble turns Valid. OnValidEnd
        // completes the link and moves the terminal to state 2.
        TerminalBulleUI bulle = TypeLink(gameController, 2, 3);
        Assert.True(bulle.validateurAnimator.GetBool("Valid"));
        bulle.validateurAnimator.GetComponent<TerminalValidator>().OnValidEnd();
        World.AssertNoException();
        Assert.Equal(2, terminal.GetState());
        Assert.Equal(2, gameController.GetPlaceController().GetGameSave().GetPlaceData(LevelType.ABBAYE, 0).GetState(0));
        // One solved link out of two terminals unlocks the first and half achievements but not the
        // all one.
        Assert.True(Unlocked(gameController, AchievementType.META_FIRST_LINK));
        Assert.True(Unlocked(gameController, AchievementType.META_HALF_LINK));
        Assert.False(Unlocked(gameController, AchievementType.META_ALL_LINK));
    }

    [Fact]
    public void ASolvedLinkSwitchesToTheStatusTabAndPlaysThePrismLinkThenItsPopup()
    {
        GameController gameController = NewGame();
        TerminalInteractive terminal = Terminal(gameController);
        Activate(gameController, terminal);
        TypeLink(gameController, 2, 3).validateurAnimator.GetComponent<TerminalValidator>().OnValidEnd();
        // Ends the keyboard's hide animation, after which the UI switches to the status tab and
        // starts the prism animation.
        gameController.uiController.terminalKeyboardsUI.HideEnd();
        TerminalUI terminalUI = gameController.uiController.GetTerminalUI();
        for (int i = 0; i < 10 && !terminalUI.terminalStatusUI.IsOnAnimation(); i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.Equal(TerminalUI.TerminalOngletType.STATUS, terminalUI.GetSelectedOnglet());
        Assert.True(terminalUI.terminalStatusUI.prisme.prismeAnimator.GetBool("Link0"));
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_screen_link");
        // Ending the prism animation frees the terminal UI and shows the link popup.
        terminalUI.terminalStatusUI.prisme.EndAnimation();
        Assert.False(terminalUI.IsOnAnimation());
        Assert.True(gameController.uiController.languageValidationUI.imgLink.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void TypingTheVisiocodeGlyphsOpensTheLockAndTheLookKeepsItsState()
    {
        GameController gameController = NewGame();
        LookInteractive look = Visiocode(false);
        VisiocodePuzzle visiocode = (VisiocodePuzzle)World.entry.puzzles.values[0];
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        look.OnZoomCut(humanoid);
        gameController.uiController.terminalKeyboardsUI.EndAnimation();
        Type(gameController, 2);
        Type(gameController, 3);
        VisiocodeBulleUI bulle = gameController.uiController.GetVisiocodeUI().visiocodeLockUI.bulle;
        Assert.True(bulle.validateurAnimator.GetBool("Valid"));
        bulle.validateurAnimator.GetComponent<VisiocodeValidator>().OnValidEnd();
        // For a visiocode that does not need anger, a valid code leaves the state at 0 during the
        // interaction. It becomes 1 only after the unzoom cut and end, and the look follows it.
        look.LoopInteraction(humanoid);
        Assert.Equal(0, visiocode.GetState());
        look.OnUnZoomCut(humanoid);
        look.OnUnZoomEnd(humanoid);
        World.AssertNoException();
        Assert.Equal(1, visiocode.GetState());
        Assert.Equal(1, look.GetState());
        Assert.Contains(("Play_visio_on", visiocode.gameObject), AkSoundEngine.postedEvents);
    }

    [Fact]
    public void AnAngryVisiocodeOpensAsSoonAsItIsValidAndPlaysItsAnger()
    {
        GameController gameController = NewGame();
        LookInteractive look = Visiocode(true);
        VisiocodePuzzle visiocode = (VisiocodePuzzle)World.entry.puzzles.values[0];
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        look.OnZoomCut(humanoid);
        gameController.uiController.terminalKeyboardsUI.EndAnimation();
        Type(gameController, 2);
        Type(gameController, 3);
        VisiocodeLockUI lockUI = gameController.uiController.GetVisiocodeUI().visiocodeLockUI;
        // With needAnger, the valid end starts the SimuAnger animation. The next LoopInteraction
        // already opens the lock, before any unzoom, and plays the anger sound on the visiocode's
        // object.
        lockUI.bulle.validateurAnimator.GetComponent<VisiocodeValidator>().OnValidEnd();
        Assert.True(lockUI.image.animator.GetBool("SimuAnger"));
        look.LoopInteraction(humanoid);
        World.AssertNoException();
        Assert.Equal(1, visiocode.GetState());
        Assert.Equal(1, look.GetState());
        Assert.Contains(("Play_visio_anger", visiocode.gameObject), AkSoundEngine.postedEvents);
    }

    [Fact]
    public void AWrongGlyphIsRefusedAndTheLineCanBeTypedAgain()
    {
        GameController gameController = NewGame();
        TerminalInteractive terminal = Terminal(gameController);
        Activate(gameController, terminal);
        // Glyph 1 is known but wrong for the second place, so the bubble turns Unvalid, the
        // incorrect sound plays and the terminal UI stays busy.
        TerminalBulleUI bulle = TypeLink(gameController, 2, 1);
        Assert.True(bulle.validateurAnimator.GetBool("Unvalid"));
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_runes_incorrect");
        Assert.True(gameController.uiController.GetTerminalUI().IsOnAnimation());
        // Ending the refusal clears the line and leaves the terminal at 1, found but unsolved. The
        // same bubble then accepts 2, 3.
        bulle.validateurAnimator.GetComponent<TerminalValidator>().OnUnvalidEnd();
        Assert.Equal(1, terminal.GetState());
        Type(gameController, 2);
        Type(gameController, 3);
        Assert.True(bulle.validateurAnimator.GetBool("Valid"));
        World.AssertNoException();
    }

    [Fact]
    public void ActivatingOneOfTwoTerminalsLeavesAllTerminalsLockedAndAFoundTerminalIsNotActivatedAgain()
    {
        GameController gameController = NewGame();
        TerminalInteractive terminal = Terminal(gameController);
        // Only terminal 0 is found here, so the all-terminals achievement stays locked.
        Activate(gameController, terminal);
        Assert.True(gameController.uiController.GetTerminalUI().GetTerminalDefinition(0).IsFound());
        Assert.False(Unlocked(gameController, AchievementType.META_ALL_TERMINAL));
        AkSoundEngine.postedEvents.Clear();
        // Activating a terminal that is already found keeps its state at 1 and posts no activation
        // sound.
        Activate(gameController, terminal);
        Assert.Equal(1, terminal.GetState());
        Assert.DoesNotContain(("Play_terminal_on", terminal.gameObject), AkSoundEngine.postedEvents);
        World.AssertNoException();
    }
    /// <summary>At the terminal, the end event of the player's terminal animation gives the cursor back; then the travel tab (key 1).</summary>
    private static TerminalTravelUI OpenTravel(GameController gameController)
    {
        // StopAction stands for the end event of the player's terminal animation. Travel clicks
        // are refused until it has run (see test 617).
        gameController.GetPlayerController().GetHumanoid().GetAnimator().StopAction();
        World.PressKey(KeyCode.Alpha1);
        StandInEngine.Frame();
        return gameController.uiController.GetTerminalUI().terminalTravelUI;
    }

    [Fact]
    public void ATravelButtonTeleportsThePlayerToTheOtherTerminalsPortalAndSavesIt()
    {
        GameController gameController = NewGame();
        new AbstractInteractiveLoader { placeId = 1 }.ForceState(1);
        // Registers a builder for the scene of abbaye 1, so loading that place builds it through
        // TerminalPlace.
        StandInEngine.AddSceneBuilder("A02_Terminal", TerminalPlace);
        TerminalInteractive terminal = Terminal(gameController);
        Activate(gameController, terminal);
        // Button 1 targets terminal 1, which was marked found at 578. The two frames let the
        // teleport start and post its TP trigger.
        World.Click(OpenTravel(gameController).travelButtons[1]);
        StandInEngine.Frame();
        StandInEngine.Frame();
        BlinkUI blink = gameController.uiController.cutoffUI.blinkUI;
        Assert.Contains(AkSoundEngine.postedTriggers, t => t.name == "TP");
        Assert.True(blink.blinkAnimator.GetBool("Teleport"));
        // The move happens at the screen-black event. The next frames load the target place.
        blink.OnScreenBlack();
        StandInEngine.Frame();
        StandInEngine.Frame();
        World.AssertNoException();
        Place target = gameController.GetPlaceController().GetPlace(LevelType.ABBAYE, 1);
        Assert.Same(target, gameController.GetPlaceController().GetCurrentPlace());
        // The player stands at the exit of the target place's portal 0, and the terminal UI now
        // belongs to that place's terminal.
        Assert.Equal(target.portals.values[0].GetExit(true), gameController.GetPlayerController().GetHumanoid().transform.position);
        Assert.Same(target.allInteractives.values[0], gameController.uiController.GetTerminalUI().GetTerminalInteractive());
        GameSave save = gameController.GetPlaceController().GetGameSave();
        Assert.Equal(new PlaceId(LevelType.ABBAYE, 1), save.GetCurrentPlaceId());
        // The save file written to Local is checked to hold the new place id, followed by "#0#",
        // at the start of its second '@' segment.
        string saved = System.IO.File.ReadAllText(System.IO.Path.Combine(Application.persistentDataPath, "Local", "places_0.cos"));
        Assert.StartsWith(new PlaceId(LevelType.ABBAYE, 1) + "#0#", saved.Split('@')[1]);
        // The end of the blink animation frees the player from the action.
        blink.OnAnimationEnd();
        StandInEngine.Frame();
        Assert.False(gameController.GetPlayerController().GetHumanoid().IsOnAction());
        World.AssertNoException();
    }

    [Fact]
    public void TravelIsRefusedToATerminalNotFoundAndWhileTheTerminalAnimationRuns()
    {
        GameController gameController = NewGame();
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        TerminalInteractive terminal = Terminal(gameController);
        Activate(gameController, terminal);
        // Terminal 1 is not yet found, so the click starts no teleportation spot.
        World.Click(OpenTravel(gameController).travelButtons[1]);
        Assert.IsNotType<TeleportationSpot>(humanoid.GetCurrentSpot());
        // Terminal 1 is marked found and terminal 0 resumed. It is then activated again without
        // OpenTravel, so StopAction never runs and the click is still refused, with no TP trigger.
        new AbstractInteractiveLoader { placeId = 1 }.ForceState(1);
        terminal.Resume();
        Activate(gameController, terminal);
        World.PressKey(KeyCode.Alpha1);
        World.Click(gameController.uiController.GetTerminalUI().terminalTravelUI.travelButtons[1]);
        Assert.IsNotType<TeleportationSpot>(humanoid.GetCurrentSpot());
        Assert.DoesNotContain(AkSoundEngine.postedTriggers, t => t.name == "TP");
        World.AssertNoException();
    }
    /// <summary>A specialist screen of the entry place, shown once terminal 0's line is translated (state above 1): the screen from the UI, a copy of the status prism linking terminal 0, the specialist PNJ behind.</summary>
    private static SpecialistScreen Specialist(GameController gameController)
    {
        UIController ui = gameController.uiController;
        TerminalStatusUI status = ui.GetTerminalUI().terminalStatusUI;
        // One status link aimed at terminal 0's definition, so the prism copy has a link to
        // animate.
        status.links = new[] { World.Add<TerminalStatusLinkUI>(status.gameObject) };
        status.links[0].terminalDef = ui.GetTerminalUI().GetTerminalDefinition(0);
        // The asset builds the screen UI that the specialist screen creates. Test 672 finds it
        // among the screen's children.
        ui.specialistScreen = StandInEngine.CreateAsset(() =>
        {
            SpecialistScreenUI screenUI = new GameObject("SpecialistScreenUI").AddComponent<SpecialistScreenUI>();
            screenUI.transition = World.Add<TerminalTransitionUI>(screenUI.gameObject);
            screenUI.transition.gameObject.AddComponent<Animator>();
            screenUI.fade = World.Add<Animator>(screenUI.gameObject, "Fade");
            screenUI.back = World.Child(screenUI.gameObject, "Back");
            screenUI.trans = World.Child(screenUI.gameObject, "Trans");
            return screenUI;
        });
        GameObject gameObject = World.Child(World.entry.gameObject, "SpecialistScreen");
        SpecialistScreen screen = gameObject.AddComponent<SpecialistScreen>();
        ExternalState terminalState = World.Add<ExternalState>(gameObject);
        terminalState.interactiveLoader = new AbstractInteractiveLoader();
        // The screen displays once the external state, terminal 0's, is above 1, meaning its line
        // is translated.
        screen.displayConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = terminalState, op = AbstractInteractiveState.OperadedOperator.SUPERIOR, state = 1 } };
        screen.freeSpecialist = World.Add<InvisibleSwitch>(gameObject);
        screen.prismeRoot = World.Child(gameObject, "Prisme").transform;
        screen.prismePivot = World.Child(screen.prismeRoot.gameObject, "Pivot").transform;
        screen.pnjRoot = World.Child(gameObject, "Pnj").transform;
        screen.pnj = World.Pnj(World.entry, new Vector3(6, 0, 6), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
        // Short waits let a few frames reach the link animation and the reveal.
        screen.linkAnimationWaitTime = screen.displayPNJWaitTime = 0.05f;
        World.entry.allOperateds.values = new AbstractOperated[] { terminalState, screen };
        // The external state is initialised before the screen, whose conditions read it, and the
        // screen is resumed last, as the place does.
        terminalState.Init();
        screen.Init();
        screen.Resume();
        return screen;
    }

    [Fact]
    public void ASolvedLinkLightsTheSpecialistScreenPlaysItsPrismLinkThenRevealsTheSpecialist()
    {
        GameController gameController = NewGame();
        TerminalInteractive terminal = Terminal(gameController);
        SpecialistScreen screen = Specialist(gameController);
        // Terminal 0 is still at state 1, so the screen stays at 0 and the PNJ is hidden.
        StandInEngine.Frame();
        Assert.Equal(0, screen.GetState());
        Assert.False(screen.pnjRoot.gameObject.activeSelf);
        // Forcing state 2 meets the condition. After a frame the screen is at 1, the prism is
        // shown and the fade plays Activation.
        terminal.ForceState(2, false);
        StandInEngine.Frame();
        Assert.Equal(1, screen.GetState());
        Assert.True(screen.prismeRoot.gameObject.activeSelf);
        Assert.True(screen.GetComponentInChildren<SpecialistScreenUI>(true).fade.GetBool("Activation"));
        TerminalStatusPrismeUI prisme = screen.prismePivot.GetComponentInChildren<TerminalStatusPrismeUI>(true);
        for (int i = 0; i < 10 && !prisme.IsOnAnimation(); i++)
        {
            StandInEngine.Frame();
        }
        Assert.True(prisme.prismeAnimator.GetBool("Link0"));
        Assert.True(screen.prismePivot.GetComponentInChildren<TerminalStatusLinkUI>(true).gameObject.activeSelf);
        // Ending the prism animation starts the wait for the PNJ. Once it is shown, the prism is
        // hidden again.
        prisme.EndAnimation();
        for (int i = 0; i < 10 && !screen.pnjRoot.gameObject.activeSelf; i++)
        {
            StandInEngine.Frame();
        }
        Assert.True(screen.pnjRoot.gameObject.activeSelf);
        Assert.False(screen.prismeRoot.gameObject.activeSelf);
        World.AssertNoException();
    }
}

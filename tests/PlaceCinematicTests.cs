/*
 * Plays the cinematics a place holds through the calls an animator and the blink would make. Each
 * fact builds a new game whose entry place gets the cinematic component through the World.onEntry
 * hook. It then fires numbered animation events through a fresh CinematicLauncher, one engine
 * frame per event, and calls the blink's black-screen and end events by hand. The assertions read
 * the side effects: posted sound events and triggers, animator booleans on the blink, camera and
 * characters, switch and PNJ states, the current place and the player's position. Cinematics that
 * target another level first have that level's place ids mapped onto the entry place, so a
 * transition ends where the fact can check it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The cinematics a place holds, driven by the animation events that call them and the blink's own events.</summary>
public class PlaceCinematicTests
{
    /// <summary>A new game whose entry place holds the cinematic T, set up by the scene before the place starts.</summary>
    private static T NewGame<T>(Action<T> setup) where T : AbstractCinematic
    {
        // The hook adds the component to the place and runs the setup on it, so its fields are
        // filled before the place starts.
        World.onEntry = place => setup(place.AddComponent<T>());
        try
        {
            World.NewGame();
        }
        finally
        {
            // The hook is cleared in finally, so later games don't add the cinematic again even if
            // NewGame throws.
            World.onEntry = null;
        }
        // The component is looked up again on World.entry, since the hook keeps no reference to
        // it.
        return World.entry.GetComponent<T>();
    }

    /// <summary>The animation events, as the cinematic's animator calls them.</summary>
    private static void Events(params int[] ids)
    {
        // Each call makes a new launcher outside the place, so the id alone has to route the event
        // to the place's cinematic.
        CinematicLauncher launcher = new GameObject("Animation").AddComponent<CinematicLauncher>();
        foreach (int id in ids)
        {
            // One frame runs after each event, so the effects of an event happen before the next
            // id is sent.
            launcher.LaunchCinematic(id);
            StandInEngine.Frame();
        }
    }

    /// <summary>The blink's two animation events: the screen is black (the target place is switched to), then the end.</summary>
    private static void Blink()
    {
        BlinkUI blink = GameController.GetInstance().uiController.cutoffUI.blinkUI;
        // Screen black comes first, then two frames, and only then the animation's end, followed
        // by one more frame.
        blink.OnScreenBlack();
        StandInEngine.Frame();
        StandInEngine.Frame();
        blink.OnAnimationEnd();
        StandInEngine.Frame();
    }

    private static InvisibleSwitch Switch(GameObject parent, string name)
    {
        InvisibleSwitch flag = World.Add<InvisibleSwitch>(parent, name);
        // Reset and activate conditions share one empty array.
        flag.resetConditions = flag.activateConditions = new AbstractInteractiveState.OperatedOperation[0];
        flag.soundEvents = new string[0];
        return flag;
    }

    private static bool Posted(string name)
    {
        // Matches on the event name only, whatever object posted it.
        return AkSoundEngine.postedEvents.Any(e => e.name == name);
    }

    [Fact]
    public void LauncherRoutesToThePlaceCinematicAndPlaysItsSounds()
    {
        // The intro has a single sound, at index 0.
        CrypteIntroCinematic intro = NewGame<CrypteIntroCinematic>(c => c.soundEvents = new[] { "Play_intro_text" });
        // Event 1 shows the intro text with Simu at 0 and posts the sound.
        Events(1);
        Animator text = GameController.GetInstance().uiController.introTextAnimator;
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal(0, text.GetInteger("Simu"));
        Assert.True(Posted("Play_intro_text"));
        AkSoundEngine.postedEvents.Clear();
        // With only one sound, index 1 is past the end; nothing is posted, and the next check
        // shows that no exception was recorded either.
        intro.PlaySound(1);
        Assert.Empty(AkSoundEngine.postedEvents);
        World.AssertNoException();
    }

    [Fact]
    public void IntroOpensTheSarcophagusAndGivesControlInTheAbbey()
    {
        CrypteIntroCinematic intro = NewGame<CrypteIntroCinematic>(c =>
        {
            c.soundEvents = new[] { "Play_a", "Play_b", "Play_c" };
            c.sarcophage = World.Child(c.gameObject, "Sarcophage");
            c.sarcophageBloom = World.Add<Animator>(c.gameObject, "Bloom");
            // The true argument includes inactive children when looking for the start camera.
            c.startCamera = c.GetComponentInChildren<ZoneCamera>(true);
        });
        GameController gameController = GameController.GetInstance();
        // Events 0 to 5 post the abbey intro trigger, show the sarcophagus and its bloom, set the
        // blink's Intro flag and hide the intro text.
        Events(0, 1, 2, 3, 4, 5);
        Assert.Contains(AkSoundEngine.postedTriggers, t => t.name == "Intro_abbaye");
        Assert.True(intro.sarcophage.activeSelf && intro.sarcophageBloom.enabled);
        Assert.True(gameController.uiController.cutoffUI.blinkUI.blinkAnimator.GetBool("Intro"));
        Assert.False(gameController.uiController.introTextAnimator.gameObject.activeSelf);
        // After the blink the camera gets EndIntro, the sarcophagus is hidden, the current place
        // is still the entry and the cutoff is no longer in transition.
        Blink();
        Assert.True(gameController.GetCameraController().GetComponent<Animator>().GetBool("EndIntro"));
        Assert.False(intro.sarcophage.activeSelf);
        Assert.Same(World.entry, gameController.GetPlaceController().GetCurrentPlace());
        Assert.False(gameController.uiController.cutoffUI.IsOnTransition());
        World.AssertNoException();
    }

    [Fact]
    public void SimulationIntroGlitchesAndTargetsTheSimulation()
    {
        CrypteIntroCinematic intro = NewGame<CrypteIntroCinematic>(c =>
        {
            // simu switches the intro to its simulation form; no sounds are set for this one.
            c.simu = true;
            c.sarcophage = World.Child(c.gameObject, "Sarcophage");
            c.sarcophageBloom = World.Add<Animator>(c.gameObject, "Bloom");
        });
        Events(0);
        Assert.Contains(AkSoundEngine.postedTriggers, t => t.name == "Exil_introGlitch");
        // The simulation intro targets place 0 of the SIMULATION level.
        Assert.Equal(new PlaceId(LevelType.SIMULATION, 0), intro.GetTargetPlaceId());
        World.AssertNoException();
    }

    [Fact]
    public void EndOfSimulationBringsThePlayerBackToTheTargetPortal()
    {
        NewGame<EndSimulationCinematic>(c => c.targetPortalLoader = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 });
        GameController gameController = GameController.GetInstance();
        HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
        // The player is moved away from the portal first, so the final position check shows that
        // the cinematic moved him.
        player.ChangePosition(new Vector3(-5, 0, -5), Vector2.up, true);
        // Events 0 and 1 post the end glitch and set the blink's SimuEnd flag; the blink then puts
        // the player on the portal's exit.
        Events(0, 1);
        Assert.True(Posted("Play_simu_endGlitch"));
        Assert.True(gameController.uiController.cutoffUI.blinkUI.blinkAnimator.GetBool("SimuEnd"));
        Blink();
        Portal portal = World.entry.portals.values[0];
        Assert.Equal(portal.GetExit(true), player.transform.position);
        Assert.Same(World.entry, gameController.GetPlaceController().GetCurrentPlace());
        World.AssertNoException();
    }

    /// <summary>Place ids of another level that the scene maps onto the entry place (the cinematic's target).</summary>
    private static void TargetIsEntry(int exilId)
    {
        LevelDefinition levels = World.placeController.levelDefinition;
        // Fills the level's place array with exilId + 1 copies of the abbey's first place. For
        // example, exilId 2 gives three entries, so every index from 0 to 2 resolves to the entry
        // place.
        levels.exilPlaces = Enumerable.Repeat(levels.abbayePlaces[0], exilId + 1).ToArray();
    }

    /// <summary>The credits with no lines, as the credits scene holds them.</summary>
    private static void EmptyCredits()
    {
        CreditsUI credits = GameController.GetInstance().uiController.creditsUI;
        GameObject templates = new GameObject("Templates");
        credits.root = templates.AddComponent<RectTransform>();
        // One line component serves as all six templates.
        credits.h1Template = credits.h2Template = credits.col1Template = credits.col1MajTemplate = credits.col2Template = credits.spaceTemplate = World.Add<CreditsLineUI>(templates);
        credits.legalMentions = World.Add<RectTransform>(templates);
        credits.creditsDefs = new CreditsUI.CreditsDef[0];
    }

    /// <summary>The bad ending's flags: onSimu reads the entry's interactive 0 (the switch "OnSimu").</summary>
    private static BadEndingCinematic BadEnding(bool onSimu)
    {
        BadEndingCinematic ending = NewGame<BadEndingCinematic>(c =>
        {
            GameObject place = c.gameObject;
            c.journalFlag = Switch(place, "Journal");
            c.cutPrismeFlag = Switch(place, "CutPrisme");
            c.travellingFlag = Switch(place, "Travelling");
            c.simuLauncherFlag = Switch(place, "SimuLauncher");
            // The OnSimu switch is the entry's only interactive, so it is interactive 0, the one
            // the external state's loader names below.
            World.entry.allInteractives = new UniqueSortList<AbstractStatefullInteractive> { values = new AbstractStatefullInteractive[] { Switch(place, "OnSimu") } };
            c.onSimuFlag = World.Add<ExternalState>(place);
            c.onSimuFlag.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 0, interactiveId = 0 };
            // The travelling camera and the false-end camera are the same child camera.
            c.travellingCamera = c.falseEndCamera = c.GetComponentInChildren<ZoneCamera>(true);
            c.targetPortalLoader = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 };
            c.lightCircles = new GameObject[0];
            c.lightParticles = new ParticleSystem[0];
        });
        // The OnSimu flag is forced after the game is built, to 1 for the false ending and 0
        // otherwise.
        World.entry.allInteractives.values[0].ForceState(onSimu ? 1 : 0, false);
        TargetIsEntry(2);
        EmptyCredits();
        return ending;
    }

    [Fact]
    public void BadEndingAbandonsTheJournalRollsTheCreditsAndLoadsTheTitle()
    {
        BadEndingCinematic ending = BadEnding(false);
        UIController ui = GameController.GetInstance().uiController;
        // With OnSimu at 0, events 0 to 4 set the journal and cut-prism flags and the blink's
        // WakeUpEnd flag.
        Events(0, 1, 2, 3, 4);
        Assert.Equal(1, ending.journalFlag.GetState());
        Assert.Equal(1, ending.cutPrismeFlag.GetState());
        Assert.True(ui.cutoffUI.blinkUI.blinkAnimator.GetBool("WakeUpEnd"));
        // The blink starts the camera's bad-ending travelling, shows the credits and sets the
        // travelling flag; event 5 then shows the load screen.
        Blink();
        Assert.True(GameController.GetInstance().GetCameraController().GetComponent<Animator>().GetBool("BadEndingTravelling"));
        Assert.True(ui.credits.gameObject.activeSelf);
        Assert.Equal(1, ending.travellingFlag.GetState());
        Events(5);
        Assert.True(ui.loadUI.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void FalseEndingLoopsBackIntoTheSimulationAtTheTargetPortal()
    {
        BadEndingCinematic ending = BadEnding(true);
        UIController ui = GameController.GetInstance().uiController;
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        player.ChangePosition(new Vector3(-5, 0, -5), Vector2.up, true);
        // With OnSimu at 1, events 0 to 2 choose the false end, shown by the blink's
        // WakeUpFalseEnd flag.
        Events(0, 1, 2);
        Assert.True(ui.cutoffUI.blinkUI.blinkAnimator.GetBool("WakeUpFalseEnd"));
        Blink();
        // After the blink the simulation launcher flag is set and no credits are shown.
        Assert.Equal(1, ending.simuLauncherFlag.GetState());
        Assert.False(ui.credits.gameObject.activeSelf);
        // Event 3 shows the end text, and event 4 sets the blink's IntroSimu flag. The second
        // blink hides the text and puts the player on the portal's exit.
        Events(3);
        Assert.True(ui.endText.gameObject.activeSelf);
        Events(4);
        Assert.True(ui.cutoffUI.blinkUI.blinkAnimator.GetBool("IntroSimu"));
        Blink();
        Assert.False(ui.endText.gameObject.activeSelf);
        Assert.Equal(World.entry.portals.values[0].GetExit(true), player.transform.position);
        World.AssertNoException();
    }
    /// <summary>The Exil door's flags, the walk-back launcher (interactive 0), the drones' cinematic and the player lying on the floor; its target, Exil 5, is the entry place.</summary>
    private static ExilDoorCinematic ExilDoor()
    {
        ExilDoorCinematic door = NewGame<ExilDoorCinematic>(c =>
        {
            GameObject place = c.gameObject;
            c.lightningSwitch = Switch(place, "Lightning");
            c.startCinematicSwitch = Switch(place, "StartCinematic");
            c.onSimuSwitch = Switch(place, "OnSimu");
            c.displayPlayerOnFloor = Switch(place, "PlayerOnFloor");
            // The walk-back launcher has two states, so it can go from 0 to 1. It is the entry's
            // only interactive, interactive 0.
            c.walkBackLauncher = World.Add<ActionInteractive>(place, "WalkBack");
            c.walkBackLauncher.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera() };
            c.walkBackLauncher.states = new[] { new ActionInteractive.ActionInteractiveState(), new ActionInteractive.ActionInteractiveState() };
            c.walkBackLauncher.soundEvents = new string[0];
            World.entry.allInteractives = new UniqueSortList<AbstractStatefullInteractive> { values = new AbstractStatefullInteractive[] { c.walkBackLauncher } };
            c.cinematic = World.Add<Operated>(place, "Drones");
            c.robotLeft = World.Child(place, "RobotLeft").transform;
            c.robotLeft.position = new Vector3(6, 0, 4);
            c.playerAuSol = World.Add<Animator>(place, "PlayerAuSol");
        });
        // The start switch is forced to 1 after the game starts; the wake-up blink later checks
        // that it is back at 0.
        door.startCinematicSwitch.ForceState(1, false);
        // Exil places 0 to 5 all map to the entry place.
        TargetIsEntry(5);
        return door;
    }

    [Fact]
    public void ExilDronesElectrocuteThePlayerIntoTheSimulationWhereHeWakesUp()
    {
        ExilDoorCinematic door = ExilDoor();
        PlayerController player = GameController.GetInstance().GetPlayerController();
        Animator blink = GameController.GetInstance().uiController.cutoffUI.blinkUI.blinkAnimator;
        // Events 0 to 4 post the Drone trigger and the drones' sound, and set the walk-back
        // launcher and the lightning to 1.
        Events(0, 1, 2, 3, 4);
        Assert.Contains(AkSoundEngine.postedTriggers, t => t.name == "Drone");
        Assert.True(Posted("Play_drones_sequence"));
        Assert.Equal(1, door.walkBackLauncher.GetState());
        Assert.Equal(1, door.lightningSwitch.GetState());
        // Event 5 sets the blink's Electrocute flag. Its blink turns the simulation switch on and
        // the lightning off, shows the body on the floor and hides the player.
        Events(5);
        Assert.True(blink.GetBool("Electrocute"));
        Blink();
        Assert.Equal(1, door.onSimuSwitch.GetState());
        Assert.Equal(0, door.lightningSwitch.GetState());
        Assert.Equal(1, door.displayPlayerOnFloor.GetState());
        Assert.False(player.IsDisplayed());
        // Events 6 and 7 set the floor body's Reveil flag and the blink's wake-up flag. That blink
        // clears the start and floor switches and shows the player again in an action, while the
        // simulation switch stays at 1.
        Events(6, 7);
        Assert.True(door.playerAuSol.GetBool("Reveil"));
        Assert.True(blink.GetBool("WakeUpGlich"));
        Blink();
        Assert.Equal(0, door.startCinematicSwitch.GetState());
        Assert.Equal(0, door.displayPlayerOnFloor.GetState());
        Assert.True(player.IsDisplayed());
        Assert.True(player.GetHumanoid().IsOnAction());
        Assert.Equal(1, door.onSimuSwitch.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void AnUnknownExilDoorEventChangesNothing()
    {
        ExilDoorCinematic door = ExilDoor();
        // Earlier sounds are cleared so the emptiness check sees only what event 8 posts.
        AkSoundEngine.postedEvents.Clear();
        // Event 8 comes after the eight events 0 to 7 used above; it posts nothing, starts no
        // transition and leaves the lightning at 0.
        Events(8);
        Assert.Empty(AkSoundEngine.postedEvents);
        Assert.False(GameController.GetInstance().uiController.cutoffUI.IsOnTransition());
        Assert.Equal(0, door.lightningSwitch.GetState());
        World.AssertNoException();
    }

    /// <summary>A PNJ of the entry place standing still through the given number of steps.</summary>
    private static PNJ Still(Vector3 position, int steps)
    {
        // Each step waits for nothing and has no speech; the number of steps sets how far the
        // cinematic can advance the PNJ.
        return World.Pnj(World.entry, position, Enumerable.Range(0, steps).Select(i => World.PnjStep(null, PNJ.PNJWaitType.NONE, null)).ToArray());
    }

    private static bool Triggered(PNJ pnj, string trigger)
    {
        // Reads the flag on the Animator that sits on the humanoid animator's object.
        return pnj.GetHumanoid().GetAnimator().GetComponent<Animator>().GetBool(trigger);
    }

    [Fact]
    public void MonsterFallMakesTheChildJumpTheMonsterTurnAndBringsThePlayerBackAtTheTargetPortal()
    {
        MonsterFallCinematic fall = NewGame<MonsterFallCinematic>(c =>
        {
            c.monster = Still(new Vector3(8, 0, 8), 1);
            c.enfant = Still(new Vector3(6, 0, 6), 1);
            c.targetPortalLoader = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 };
        });
        GameController gameController = GameController.GetInstance();
        HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
        // The player is moved away from the portal first, so the final position check shows that
        // the cinematic moved him.
        player.ChangePosition(new Vector3(-5, 0, -5), Vector2.up, true);
        // Events 0 to 2 make the child jump, turn the monster and leave it in an action; event 3
        // posts the transition glitch and sets the blink's SimuEndMonster flag.
        Events(0, 1, 2);
        Assert.True(Triggered(fall.enfant, "ActionJump"));
        Assert.True(Triggered(fall.monster, "ActionTurn"));
        Assert.True(fall.monster.GetHumanoid().IsOnAction());
        Events(3);
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_simu_transition_glitch");
        Assert.True(gameController.uiController.cutoffUI.blinkUI.blinkAnimator.GetBool("SimuEndMonster"));
        Blink();
        Assert.Equal(World.entry.portals.values[0].GetExit(true), player.transform.position);
        Assert.Same(World.entry, gameController.GetPlaceController().GetCurrentPlace());
        World.AssertNoException();
    }

    /// <summary>The good ending's nine PNJs (each with the steps the ending walks it through), its flags, travelling cameras and end spot; its target, Exil 3, is the entry place.</summary>
    private static GoodEndingCinematic GoodEnding()
    {
        GoodEndingCinematic ending = NewGame<GoodEndingCinematic>(c =>
        {
            GameObject place = c.gameObject;
            // The step counts are 4, 7, 4, 4, 4, 4, 4, 4 and 5. The ending fact expects each PNJ
            // to end on its last step, count minus one.
            c.devot = Still(new Vector3(6, 0, 6), 4);
            c.enfant = Still(new Vector3(7, 0, 6), 7);
            c.guerrier1 = Still(new Vector3(8, 0, 6), 4);
            c.guerrier2 = Still(new Vector3(9, 0, 6), 4);
            c.bardeFemme = Still(new Vector3(6, 0, 8), 4);
            c.bardeHomme = Still(new Vector3(7, 0, 8), 4);
            c.alchimiste1 = Still(new Vector3(8, 0, 8), 4);
            c.alchimiste2 = Still(new Vector3(9, 0, 8), 4);
            c.reclus = Still(new Vector3(6, 0, 10), 5);
            c.playerEndSpot = World.Add<CinematicTarget>(place, "PlayerEnd");
            c.playerEndSpot.transform.position = new Vector3(2, 0, 2);
            c.travellingFlag = Switch(place, "Travelling");
            c.sunFlag = Switch(place, "Sun");
            c.travellingCameras = Enumerable.Range(0, 3).Select(i => World.Add<ZoneCamera>(place, "Travelling" + i)).ToArray();
            foreach (ZoneCamera camera in c.travellingCameras)
            {
                // The travelling cameras get an empty animation trigger.
                camera.animationTrigger = "";
            }
            // skyboxOffset is later compared with the camera colour effect's skybox offset.
            c.skyboxOffset = new Vector2(0.5f, 0);
            c.skyboxScale = new Vector2(1, 1);
        });
        // The end spot is initialised after the game is built, and the player's walk is then set
        // up.
        ending.playerEndSpot.Init();
        World.PlayerMoves(GameController.GetInstance());
        // Exil places 0 to 3 all map to the entry place.
        TargetIsEntry(3);
        EmptyCredits();
        return ending;
    }

    [Fact]
    public void GoodEndingStepsEveryNationThenTravelsRollsTheCreditsUnderTheSunAndLoadsTheTitle()
    {
        GoodEndingCinematic ending = GoodEnding();
        GameController gameController = GameController.GetInstance();
        UIController ui = gameController.uiController;
        HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
        // Events 0 to 28 (29 of them) walk each PNJ to its last step: for example, the child with
        // 7 steps ends in state 6 and the recluse with 5 ends in state 4.
        Events(Enumerable.Range(0, 29).ToArray());
        Assert.Equal(new[] { 3, 6, 3, 3, 3, 3, 3, 3, 4 }, new[] { ending.devot, ending.enfant, ending.guerrier1, ending.guerrier2, ending.bardeFemme, ending.bardeHomme, ending.alchimiste1, ending.alchimiste2, ending.reclus }.Select(pnj => pnj.GetState()));
        Assert.IsType<InteractionSpot>(player.GetCurrentSpot());
        // The player is on an InteractionSpot, and his agent's destination x equals the end spot's
        // x when both are rounded to one decimal place.
        Assert.Equal(ending.playerEndSpot.transform.position.x, player.transform.parent.GetComponent<UnityEngine.AI.NavMeshAgent>().destination.x, 1);
        // Event 29 and its blink start the good-ending travelling, set the travelling flag and
        // copy the skybox offset to the colour effect; the credits are not shown yet.
        Events(29);
        Blink();
        Assert.Equal(1, ending.travellingFlag.GetState());
        Assert.True(gameController.GetCameraController().GetComponent<Animator>().GetBool("GoodEndingTravelling"));
        Assert.Equal(ending.skyboxOffset, gameController.GetCameraController().GetColorEffect().skyboxOffset);
        Assert.False(ui.credits.gameObject.activeSelf);
        // Event 30 and its blink leave the sun flag at 0. Event 31 sets WakeUpEnd, and its blink
        // shows the credits and turns the sun flag to 1; event 32 shows the load screen.
        Events(30);
        Blink();
        Assert.Equal(0, ending.sunFlag.GetState());
        Events(31);
        Assert.True(ui.cutoffUI.blinkUI.blinkAnimator.GetBool("WakeUpEnd"));
        Blink();
        Assert.True(ui.credits.gameObject.activeSelf);
        Assert.Equal(1, ending.sunFlag.GetState());
        Events(32);
        Assert.True(ui.loadUI.gameObject.activeSelf);
        World.AssertNoException();
    }

    [Fact]
    public void TheMonsterTurnsEvenWhenBusyInAnotherActionAndAnUnknownEndingEventChangesNothing()
    {
        MonsterFallCinematic fall = NewGame<MonsterFallCinematic>(c =>
        {
            c.monster = Still(new Vector3(8, 0, 8), 1);
            c.enfant = Still(new Vector3(6, 0, 6), 1);
            c.targetPortalLoader = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 };
        });
        // The monster is put in a NOPE action first; event 1 must still trigger its turn.
        fall.monster.GetHumanoid().StartAction(HumanoidActionType.NOPE, null);
        Events(1);
        Assert.True(Triggered(fall.monster, "ActionTurn"));
        AkSoundEngine.postedEvents.Clear();
        // Event 4 comes after events 0 to 3 of the fall; it posts nothing and starts no
        // transition.
        Events(4);
        Assert.Empty(AkSoundEngine.postedEvents);
        Assert.False(GameController.GetInstance().uiController.cutoffUI.IsOnTransition());
        World.AssertNoException();
    }

    [Fact]
    public void AGoodEndingPnjBusyInAnActionIsStillSteppedOn()
    {
        GoodEndingCinematic ending = GoodEnding();
        // The recluse is put in a NOPE action before event 1. After that one event it is in state
        // 2 and no longer in an action.
        ending.reclus.GetHumanoid().StartAction(HumanoidActionType.NOPE, null);
        Events(1);
        Assert.Equal(2, ending.reclus.GetState());
        Assert.False(ending.reclus.GetHumanoid().IsOnAction());
        World.AssertNoException();
    }
}

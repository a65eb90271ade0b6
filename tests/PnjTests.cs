/*
 * Drives a new game frame by frame and checks how PNJs and the interactives around them behave:
 * talking and teaching glyphs, timed steps that walk to spots and are saved, item hand-overs,
 * following, guard detection and catching, reminiscences, pets, the intercom and cards puzzles,
 * portal guards, traps, drones and ambient talk. Scenes are built through World helpers, either
 * right after NewGame or, when the object must exist while the entry place loads, in a
 * World.onEntry callback that is always cleared in a finally block. Time moves only through
 * StandInEngine.Frame. Simulated input, direct calls to animation-event methods, or moving agents
 * onto their destinations take the place of animations and walking. After each burst of frames,
 * World.AssertNoException checks that no frame raised an exception.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>PNJs of the entry place in a new game.</summary>
public class PnjTests
{
    /// <summary>A new game whose devot language holds 3 glyphs, the screen framing the entry place and the player's move settings as its prefab holds them.</summary>
    private static Camera NewGame()
    {
        // The devot language is given a fresh definition holding 3 runes. CheckLanguage runs
        // before Init, and the controller is initialised again with it.
        GameController gameController = World.NewGame();
        World.AssertNoException();
        LanguageController languages = gameController.GetLanguageController();
        languages.devotLanguage = ScriptableObject.CreateInstance<LanguageDefinition>();
        languages.devotLanguage.nbRunes = 3;
        languages.devotLanguage.CheckLanguage();
        languages.Init();
        World.PlayerMoves(gameController);
        return World.InView(gameController);
    }

    /// <summary>
    /// The speech has a single DEVOTS line showing the given runes, and an empty sound list.
    /// </summary>
    private static Speech Speech(params int[] runes)
    {
        Speech speech = ScriptableObject.CreateInstance<Speech>();
        speech.speechLines = new[] { new SpeechLine { runes = runes, i18n = World.Entry("Hello"), language = LanguageType.DEVOTS } };
        speech.soundEvents = new string[0];
        return speech;
    }

    /// <summary>A left click for one frame at the screen point of a world position.</summary>
    private static void ClickAt(Camera camera, Vector3 position)
    {
        // The button is down for exactly one frame and then released, so later frames do not see
        // the click again.
        Input.mousePosition = camera.WorldToScreenPoint(position);
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        Input.SetMouseButton(0, false);
    }

    /// <summary>The navigation brings the agent to its destination, then frames run until the condition holds.</summary>
    private static void Arrive(HumanoidMove humanoid, System.Func<bool> until)
    {
        // The agent sits on the humanoid's parent. It is moved straight onto its destination
        // instead of walking there.
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        // Frames run for at most 300 passes. This loop does not fail when the condition never
        // holds, so callers assert it themselves.
        for (int i = 0; i < 300 && !until(); i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
    }

    [Fact]
    public void ClickingAPnjWalksThePlayerToItShowsItsGlyphsMakesThemKnownAndAdvancesItsStepAfterTheTalk()
    {
        Camera camera = NewGame();
        PNJ.PNJTransition afterTalk = new PNJ.PNJTransition { conditions = new AbstractInteractiveState.OperatedOperation[0], targetState = 1 };
        // The PNJ stands 6 units in front of the camera, in view. Step 0 waits for a talk with no
        // cinematic and moves to state 1 with no conditions; step 1 does nothing.
        PNJ pnj = World.Pnj(World.entry, camera.transform.position + camera.transform.forward * 6, World.PnjStep(null, PNJ.PNJWaitType.WAIT_TALK_NO_CINEMATIC, Speech(1, 2), afterTalk), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(InteractiveCursorType.TALK, pnj.GetCursorType());
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        // Clicking one unit above the PNJ's feet puts the player on an interaction spot; he still
        // has to walk there.
        ClickAt(camera, pnj.transform.position + Vector3.up);
        World.AssertNoException();
        Assert.IsType<InteractionSpot>(player.GetCurrentSpot());
        HumanoidAnimator animator = pnj.GetHumanoid().GetAnimator();
        Arrive(player, () => animator.IsOnTalk());
        Assert.True(animator.IsOnTalk());
        LanguageData devots = GameController.GetInstance().GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        Assert.Equal(RuneStateData.UNKNOWN, devots.GetRuneData(1).GetState());
        // StartSpeech is the animation event that shows the bubble. Only runes 1 and 2 appear:
        // they become NEW while rune 0 stays UNKNOWN.
        animator.StartSpeech();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(pnj.GetSpeechUI().IsDiplayed());
        Assert.Equal(2, pnj.GetSpeechUI().GetComponentsInChildren<RuneUI>().Count(rune => rune.gameObject.activeInHierarchy));
        Assert.Equal(RuneStateData.NEW, devots.GetRuneData(1).GetState());
        Assert.Equal(RuneStateData.NEW, devots.GetRuneData(2).GetState());
        Assert.Equal(RuneStateData.UNKNOWN, devots.GetRuneData(0).GetState());
        // Ending the bubble and the talk animation is not enough: the state is still 0 after two
        // frames and only moves to 1 once Escape is pressed and a frame runs.
        pnj.GetSpeechUI().GetComponentInChildren<BullesUI>().EndAction();
        animator.StopAction();
        StandInEngine.Frame();
        StandInEngine.Frame();
        Assert.Equal(0, pnj.GetState());
        World.PressKey(KeyCode.Escape);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(1, pnj.GetState());
    }

    /// <summary>Frames run until the PNJ has settled on the spot of its step, as after a place's resume.</summary>
    private static void Settle(PNJ pnj)
    {
        // The check i == 0 forces at least one frame even when the PNJ is not on an action. After
        // that, frames run while it acts, for at most 60.
        for (int i = 0; i < 60 && (i == 0 || pnj.IsOnAction()); i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
    }

    /// <summary>A cinematic target of the entry place, a spot a PNJ step walks to.</summary>
    private static CinematicTarget Target(Vector3 position)
    {
        CinematicTarget target = World.Add<CinematicTarget>(World.entry.gameObject);
        target.transform.position = position;
        // Init runs after the position is set.
        target.Init();
        return target;
    }

    private static PNJ.PNJTransition After(float waitTime, int targetState)
    {
        // The transition has no conditions: after waitTime seconds in its step, the PNJ moves to
        // targetState.
        return new PNJ.PNJTransition { waitTime = waitTime, conditions = new AbstractInteractiveState.OperatedOperation[0], targetState = targetState };
    }

    [Fact]
    public void APnjWaitsThenWalksToItsNextSpotAndItsReachedStepIsSaved()
    {
        NewGame();
        CinematicTarget target = Target(new Vector3(10, 0, 10));
        PNJ.PNJStep walk = World.PnjStep(target, PNJ.PNJWaitType.NONE, null);
        // hasSavePortal on the walking step is what makes reaching it be written to the game save.
        walk.hasSavePortal = true;
        PNJ pnj = World.Pnj(World.entry, new Vector3(6, 0, 6), World.PnjStep(null, PNJ.PNJWaitType.NONE, null, After(1, 1)), walk);
        Settle(pnj);
        // 0.5 s is less than the 1 s wait, so the PNJ is still in state 0 and not yet heading to
        // the target.
        StandInEngine.Frame(0.5f);
        NavMeshAgent agent = pnj.GetComponent<NavMeshAgent>();
        Assert.Equal(0, pnj.GetState());
        Assert.NotEqual(target.transform.position, agent.destination);
        // Another 0.6 s brings the total to 1.1 s, past the wait, so the PNJ is now walking to the
        // target.
        StandInEngine.Frame(0.6f);
        World.AssertNoException();
        Assert.True(pnj.OnGoToNextSpot());
        Assert.Equal(target.transform.position, agent.destination);
        Arrive(pnj.GetHumanoid(), () => pnj.GetState() == 1);
        Assert.Equal(1, pnj.GetState());
        Assert.False(pnj.OnGoToNextSpot());
        // The saved state is looked up by the PNJ's index in the place's interactive list, and it
        // holds the reached state 1.
        int index = System.Array.IndexOf(World.entry.allInteractives.values, pnj);
        Assert.Equal(1, GameController.GetInstance().GetPlaceController().GetGameSave().GetPlaceData(World.entry).GetState(index));
    }

    [Fact]
    public void APnjWaitingForAnItemRefusesAnotherWithANopeAndMovesOnWithTheRightOne()
    {
        NewGame();
        // The only transition of step 0 needs CELLAR_KEY. Step 1 has no item transition, so once
        // it is reached the PNJ no longer accepts items.
        PNJ.PNJTransition give = new PNJ.PNJTransition { needItem = true, itemType = ItemType.CELLAR_KEY, conditions = new AbstractInteractiveState.OperatedOperation[0], targetState = 1 };
        PNJ pnj = World.Pnj(World.entry, new Vector3(6, 0, 6), World.PnjStep(null, PNJ.PNJWaitType.NONE, null, give), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
        Settle(pnj);
        Assert.True(pnj.CanReceiveItem());
        Assert.Equal(InteractiveCursorType.ITEM, pnj.GetCursorType());
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        // A wrong item leaves the state at 0 and plays a refusal action on the player. That action
        // is stopped before the next item is given.
        pnj.OnItem(Item(ItemType.BRIQUET));
        World.AssertNoException();
        Assert.Equal(0, pnj.GetState());
        Assert.True(player.GetAnimator().IsOnAction());
        player.GetAnimator().StopAction();
        pnj.OnItem(Item(ItemType.CELLAR_KEY));
        World.AssertNoException();
        Assert.Equal(1, pnj.GetState());
        Assert.False(pnj.CanReceiveItem());
    }

    private static ItemDefinition Item(ItemType type)
    {
        ItemDefinition item = ScriptableObject.CreateInstance<ItemDefinition>();
        // The item has no conditions of its own.
        item.conditions = new AbstractInteractiveState.InteractiveOperation[0];
        item.itemType = type;
        return item;
    }

    [Fact]
    public void ClickingAFollowablePnjMakesThePlayerFollowItWhereItWalks()
    {
        Camera camera = NewGame();
        Vector3 position = camera.transform.position + camera.transform.forward * 6;
        CinematicTarget target = Target(position + new Vector3(0, 0, 10));
        PNJ pnj = World.Pnj(World.entry, position, World.PnjStep(null, PNJ.PNJWaitType.NONE, null, After(1, 1)), World.PnjStep(target, PNJ.PNJWaitType.NONE, null));
        // A followable PNJ makes a click create a FollowSpot led by it, with the player keeping 1
        // unit behind.
        pnj.followableByPlayer = true;
        pnj.followerDistance = 1;
        Settle(pnj);
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        ClickAt(camera, pnj.transform.position + Vector3.up);
        World.AssertNoException();
        FollowSpot follow = Assert.IsType<FollowSpot>(player.GetCurrentSpot());
        Assert.Same(pnj, follow.GetLeader());
        // One second ends the PNJ's wait, so it heads to the target 10 units further along z. It
        // is then moved straight there.
        StandInEngine.Frame(1);
        pnj.transform.position = pnj.GetComponent<NavMeshAgent>().destination;
        StandInEngine.Frame();
        StandInEngine.Frame();
        World.AssertNoException();
        // The player's agent is aimed within 1.1 units of the target: the follower distance of 1
        // plus a margin of 0.1.
        Assert.True(Vector3.Distance(target.transform.position, player.transform.parent.GetComponent<NavMeshAgent>().destination) <= 1.1f);
    }

    /// <summary>A guard of a stealth place (the entry made coverable) facing the player 4 m away, and the player's body on the Player layer.</summary>
    private static PNJ Guard(out HumanoidMove player)
    {
        NewGame();
        // Detection needs a coverable place and a collider on the Player layer. The body's center
        // is raised by 1 so that it stands above the floor.
        World.entry.canCover = true;
        player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        CapsuleCollider body = World.Add<CapsuleCollider>(player.gameObject, "Body");
        body.gameObject.layer = LayerMask.NameToLayer("Player");
        body.center = Vector3.up;
        body.transform.localPosition = Vector3.zero;
        PNJDetector detector = ScriptableObject.CreateInstance<PNJDetector>();
        // The guard sees 60 degrees either side and up to 10 m. The alert and calm timings are 1 s
        // each.
        detector.lookAngleMax = 60;
        detector.lookDistMax = 10;
        detector.maxSize = 2;
        detector.alertTime = 1;
        detector.startCalmTime = 1;
        detector.calmFactor = 1;
        detector.detectionType = PNJDetector.DetectionType.ATTACK;
        // The guard is placed 4 m from the player along -z.
        PNJ guard = World.Pnj(World.entry, player.transform.position - new Vector3(0, 0, 4), detector, World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
        Settle(guard);
        return guard;
    }

    [Fact]
    public void AGuardSeeingThePlayerAlertsThenAttacksAndCatchesHimWhoRespawnsAtTheCheckpoint()
    {
        PNJ guard = Guard(out HumanoidMove player);
        UIController ui = GameController.GetInstance().GetUIController();
        // After 0.3 s the detection UI is shown but the halo is not yet in attack.
        StandInEngine.Frame(0.3f);
        World.AssertNoException();
        Assert.True(ui.detectionUITemplate.gameObject.activeSelf);
        Assert.False(ui.detectionHaloUI.IsOnAttack());
        // Frames of 0.2 s run, at most 10 (2 s), until the halo switches to attack.
        for (int i = 0; i < 10 && !ui.detectionHaloUI.IsOnAttack(); i++)
        {
            StandInEngine.Frame(0.2f);
        }
        World.AssertNoException();
        Assert.True(ui.detectionHaloUI.IsOnAttack());
        // The guard's agent is sent to the player's z, compared to one decimal place.
        Assert.Equal(player.transform.position.z, guard.GetComponent<NavMeshAgent>().destination.z, 1);
        // The player's collision trigger is added by hand, and OnTriggerStay is called directly
        // with the guard's collider in place of a physics contact.
        PlayerCollisionTrigger trigger = GameController.GetInstance().GetPlayerController().collisionTrigger.gameObject.AddComponent<PlayerCollisionTrigger>();
        player.transform.position += new Vector3(1, 0, 0);
        trigger.OnTriggerStay(guard.GetComponent<CapsuleCollider>());
        World.AssertNoException();
        Assert.IsType<CaughtSpot>(player.GetCurrentSpot());
        Assert.Contains(AkSoundEngine.postedTriggers, posted => posted.name == "Courette_gameOver");
        // OnScreenBlack marks the end of the blink. The next frame respawns the player on a portal
        // spot at the x of the first portal's exit.
        ui.cutoffUI.blinkUI.OnScreenBlack();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.IsType<PortalSpot>(player.GetCurrentSpot());
        Assert.Equal(World.entry.portals.values[0].GetExit(true).x, player.transform.position.x, 1);
    }

    [Fact]
    public void AGuardThatLosesSightOfThePlayerBeforeTheAlertIsFullCalmsDown()
    {
        PNJ guard = Guard(out HumanoidMove player);
        DetectionUI detection = GameController.GetInstance().GetUIController().detectionUITemplate;
        StandInEngine.Frame(0.3f);
        Assert.True(detection.gameObject.activeSelf);
        detection.EndDisplayAnimation();
        // The player's root is moved to the other side of the guard, 4 m along -z, after the alert
        // display has ended.
        player.transform.parent.position = guard.transform.position - new Vector3(0, 0, 4);
        // Twenty frames of 0.2 s (4 s) let the detection level fall back to 0 and set the
        // animator's Stop bool, without ever reaching attack.
        for (int i = 0; i < 20; i++)
        {
            StandInEngine.Frame(0.2f);
        }
        World.AssertNoException();
        Assert.False(GameController.GetInstance().GetUIController().detectionHaloUI.IsOnAttack());
        Assert.Equal(0, detection.GetDetectionLevel());
        Assert.True(detection.GetComponent<Animator>().GetBool("Stop"));
    }

    /// <summary>A reminiscence in the entry scene replaying steps 1 then 2 (0.5 s each) of a PNJ standing far away at its step 0; the spots of steps 1 and 2 are in view.</summary>
    private static PNJGhost Ghost(out CinematicTarget end)
    {
        PNJGhost ghost = null;
        CinematicTarget target = null;
        World.onEntry = root =>
        {
            // The target of step 2 is kept so the test can tell when the replay reaches the last
            // step. The PNJ stands far off at (40, 0, 40).
            target = Target(new Vector3(2, 0, 6));
            PNJ pnj = World.Pnj(World.entry, new Vector3(40, 0, 40), World.PnjStep(null, PNJ.PNJWaitType.NONE, null), World.PnjStep(Target(new Vector3(0, 0, 6)), PNJ.PNJWaitType.NONE, null), World.PnjStep(target, PNJ.PNJWaitType.NONE, null));
            GameObject gameObject = World.Child(root, "Ghost");
            // The ghost's collider, on the OnlyCliquable layer, is what the click hits.
            gameObject.layer = LayerMask.NameToLayer("OnlyCliquable");
            gameObject.AddComponent<CapsuleCollider>();
            ghost = gameObject.AddComponent<PNJGhost>();
            ghost.pnj = pnj;
            ghost.soundEvents = new string[0];
            ghost.limitedZoneCameras = new ZoneCamera[0];
            ghost.steps = new[] { new PNJGhost.PNJGhostStep { pnjStep = 1, waitTime = 0.5f }, new PNJGhost.PNJGhostStep { pnjStep = 2, waitTime = 0.5f } };
            // Append keeps the place's existing interactives and adds the ghost at the end.
            World.entry.allInteractives.values = World.entry.allInteractives.values.Append(ghost).ToArray();
        };
        try
        {
            NewGame();
        }
        finally
        {
            World.onEntry = null;
        }
        end = target;
        return ghost;
    }

    [Fact]
    public void ClickingAReminiscenceReplaysThePnjStepsUnderItsMusicUntilItsLastStep()
    {
        PNJGhost ghost = Ghost(out CinematicTarget target);
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        Assert.Equal(InteractiveCursorType.GHOST, ghost.GetCursorType());
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        ClickAt(camera, ghost.transform.position + Vector3.up);
        World.AssertNoException();
        // The player walks to the ghost, and the cinematic starts once he arrives.
        Arrive(player, () => ghost.IsCinematic());
        Assert.True(ghost.IsCinematic());
        Assert.Equal(MusicLoopType.REMINESCENCE, World.entry.GetMusicLoop());
        HumanoidMove ghostMove = ghost.GetComponentInChildren<HumanoidMove>();
        // The rem_shape RTPC is set to 70 on the object of the ghost's animator.
        Assert.Equal(70, AkSoundEngine.rtpcValues[("rem_shape", ghostMove.GetAnimator().gameObject)]);
        NavMeshAgent agent = ghostMove.GetComponentInParent<NavMeshAgent>();
        // Frames run, at most 60, until the ghost's agent is sent to step 2's target. Arriving
        // there ends the replay, since it is the last step.
        for (int i = 0; i < 60 && agent.destination != target.transform.position; i++)
        {
            StandInEngine.Frame();
        }
        Assert.Equal(target.transform.position, agent.destination);
        Arrive(ghostMove, () => !ghost.IsCinematic());
        Assert.False(ghost.IsCinematic());
    }

    [Fact]
    public void APetOfThePlaceGetsItsSkinWithItsIdleAndMoveAnimationsAndMovesOnItsOwnAnimationEventOnly()
    {
        Pet pet = null;
        PetsAnimation animation = null;
        World.onEntry = root =>
        {
            pet = World.Add<Pet>(root);
            pet.soundEvents = new string[0];
            // The idle id 2 and move id 1 reach the skin's animator as the IddleType and MoveType
            // floats.
            pet.iddleAnimationId = 2;
            pet.moveAnimationId = 1;
            pet.disableShadows = true;
            World.entry.allOperateds.values = new AbstractOperated[] { pet };
            animation = World.Add<PetsAnimation>(root);
            animation.pets = new[] { pet };
        };
        try
        {
            NewGame();
        }
        finally
        {
            World.onEntry = null;
        }
        PetSkin skin = pet.GetComponentInChildren<PetSkin>();
        Assert.Equal(2, skin.animator.GetFloat("IddleType"));
        Assert.Equal(1, skin.animator.GetFloat("MoveType"));
        Assert.Equal(UnityEngine.Rendering.ShadowCastingMode.Off, skin.meshes[0].shadowCastingMode);
        // MovePet takes an index into the pets array. Index 1 does not exist here, so nothing
        // moves; index 0 sets Move on the only pet.
        animation.MovePet(1);
        Assert.False(skin.animator.GetBool("Move"));
        animation.MovePet(0);
        Assert.True(skin.animator.GetBool("Move"));
    }

    /// <summary>A state kept in the save of the unloaded abbaye 1 (its interactive id), as a condition of another place.</summary>
    private static ExternalState External(int interactiveId, int state)
    {
        ExternalState external = World.Add<ExternalState>(World.entry.gameObject);
        // The state belongs to interactive interactiveId of place 1, not to the entry place.
        // ForceState sets the value that the conditions read.
        external.interactiveLoader = new AbstractInteractiveLoader { placeId = 1, interactiveId = interactiveId };
        external.ForceState(state);
        return external;
    }

    [Fact]
    public void TheIntercomShowsTheRecluseAndOnlyTheLabKeyUnlocksItAndEndsHisTalk()
    {
        NewGame();
        GameController.GetInstance().GetUIController().intercomScreen = new GameObject("IntercomScreen");
        // Four steps speak runes 0, 1, 2 and 0 (i % 3).
        PNJ.PNJStep[] steps = Enumerable.Range(0, 4).Select(i => World.PnjStep(null, PNJ.PNJWaitType.NONE, Speech(i % 3))).ToArray();
        PNJ reclus = World.Pnj(World.entry, new Vector3(40, 0, 40), steps);
        GameObject gameObject = World.Child(World.entry.gameObject, "Intercom");
        IntercomPuzzle intercom = gameObject.AddComponent<IntercomPuzzle>();
        intercom.puzzleZoomRoot = gameObject.transform;
        intercom.soundEvents = new[] { "Play_intercom_key" };
        intercom.reclus = reclus;
        intercom.screenOff = World.Child(gameObject, "ScreenOff");
        intercom.leftDoor = World.Child(gameObject, "LeftDoor");
        intercom.signal = World.Child(gameObject, "Signal");
        intercom.playerPosition = World.Child(gameObject, "PlayerPosition").transform;
        intercom.playerPosition.position = new Vector3(8, 0, 2);
        // The survivor condition is held at 1, while both end conditions point to one external
        // state held at 0.
        intercom.survivorCondition = External(0, 1);
        intercom.endMetaCondition = intercom.endSimuCondition = External(1, 0);
        intercom.slot = World.Add<IntercomLockPuzzle>(gameObject);
        intercom.slot.soundEvents = new string[0];
        intercom.slot.key = World.Child(gameObject, "Key");
        LookInteractive look = intercom.look = World.Host(intercom);
        // The order below is resume, start, zoom cut, then mark the zoom UI as on zoom; one frame
        // later the screen is lit and the recluse is in ACTION.
        look.Resume();
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        look.OnZoomCut(humanoid);
        GameController.GetInstance().GetUIController().closeZoomUI.SetOnZoom(true);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.False(intercom.screenOff.activeSelf);
        Assert.Equal((int)PNJ.PNJState.ACTION, reclus.GetState());
        // The BRIQUET leaves the key hidden. Only LABO_KEY_EXIL shows it, moves the recluse to
        // END_INFORMATIVE and posts the key sound, while the view stays zoomed.
        intercom.slot.OnItem(Item(ItemType.BRIQUET));
        Assert.False(intercom.slot.key.activeSelf);
        intercom.slot.OnItem(Item(ItemType.LABO_KEY_EXIL));
        World.AssertNoException();
        Assert.True(intercom.slot.key.activeSelf);
        Assert.Equal((int)PNJ.PNJState.END_INFORMATIVE, reclus.GetState());
        Assert.Equal((int)LookInteractive.InteractiveState.ZOOM, look.GetState());
        Assert.Contains(("Play_intercom_key", gameObject), AkSoundEngine.postedEvents);
        // The puzzle is marked COMPLETED only at the un-zoom, which also places the player at x 8.
        look.OnUnZoomCut(humanoid);
        World.AssertNoException();
        Assert.Equal((int)AbstractPuzzle.PuzzleState.COMPLETED, intercom.GetState());
        Assert.Equal(8, humanoid.transform.position.x, 1);
    }

    private static HandPuzzle Hand(GameObject parent, string name)
    {
        HandPuzzle hand = World.Add<HandPuzzle>(parent, name);
        hand.gameObject.AddComponent<Animator>();
        World.Add<MeshRenderer>(hand.gameObject);
        hand.soundObject = hand.gameObject;
        // Each of the three movements uses the hand's own transform as its pick bone and Turn as
        // its object trigger. Sound events are empty, and the translation curve is linear from 0
        // to 1.
        hand.translationSpeed = 100;
        hand.translationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        hand.handMovements = Enumerable.Range(0, 3).Select(i => new HandPuzzle.HandMovement { pickBone = hand.transform, pickTrigger = "Pick" + i, pickSoundEvent = "", dropTrigger = "Drop" + i, dropSoundEvent = "", objTrigger = "Turn" }).ToArray();
        return hand;
    }

    private static CardPuzzle Card(GameObject parent, int id)
    {
        CardPuzzle card = World.Add<CardPuzzle>(parent, "Card" + id);
        card.gameObject.AddComponent<Animator>();
        card.puzzleElementId = id;
        card.soundEvents = new string[0];
        // Each card has four face children.
        card.faces = Enumerable.Range(0, 4).Select(i => World.Child(card.gameObject, "Face" + i)).ToArray();
        return card;
    }

    /// <summary>The hand's animation as the animator plays it: after the pick trigger its Drag event (with Pick first when it carries the object, the marbles' movement), after the drop trigger its End event (with Drop first when it carries).</summary>
    private static void Animate(HandPuzzle hand, int carryingMovement)
    {
        Animator animator = hand.GetComponent<Animator>();
        for (int i = 0; i < hand.handMovements.Length; i++)
        {
            // Each trigger is reset before its events are sent, so the next call does not handle
            // it twice. A carryingMovement of -1 matches no movement, so that hand never picks or
            // drops.
            if (animator.GetBool(hand.handMovements[i].pickTrigger))
            {
                animator.ResetTrigger(hand.handMovements[i].pickTrigger);
                if (i == carryingMovement)
                {
                    hand.Pick();
                }
                hand.Drag();
            }
            if (animator.GetBool(hand.handMovements[i].dropTrigger))
            {
                animator.ResetTrigger(hand.handMovements[i].dropTrigger);
                if (i == carryingMovement)
                {
                    hand.Drop();
                }
                hand.End();
            }
        }
    }

    [Fact]
    public void ACardsGameAgainstAPnjEndsSolvedWhenOneReachesThreeMarblesAndThePnjSaysHey()
    {
        NewGame();
        PNJ pnj = World.Pnj(World.entry, new Vector3(6, 0, 6), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
        GameObject gameObject = World.Child(World.entry.gameObject, "Cards");
        CardsPuzzle cards = gameObject.AddComponent<CardsPuzzle>();
        cards.puzzleZoomRoot = gameObject.transform;
        cards.soundEvents = new string[0];
        // The PNJ also receives the interaction through World.Host.
        cards.pnjHand = Hand(gameObject, "PnjHand");
        cards.playerHand = Hand(gameObject, "PlayerHand");
        cards.cards = Enumerable.Range(0, 4).Select(i => Card(gameObject, i)).ToArray();
        cards.sortCards = World.Add<SortCardPuzzle>(gameObject);
        cards.sortCards.cards = cards.cards;
        cards.sortCards.handCardPick = Card(gameObject, 4);
        cards.sortCards.handCardDrop = Card(gameObject, 5);
        // Five marbles start on five spots. Each side has three spots of its own.
        cards.billes = Enumerable.Range(0, 5).Select(i => World.Child(gameObject, "Bille" + i).transform).ToArray();
        cards.billesSpots = Enumerable.Range(0, 5).Select(i => World.Child(gameObject, "Spot" + i).transform).ToArray();
        cards.billePNJSpots = Enumerable.Range(0, 3).Select(i => World.Child(gameObject, "PnjSpot" + i).transform).ToArray();
        cards.billePlayerSpots = Enumerable.Range(0, 3).Select(i => World.Child(gameObject, "PlayerSpot" + i).transform).ToArray();
        LookInteractive look = World.Host(cards, pnj);
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        look.OnZoomCut(humanoid);
        GameController.GetInstance().GetUIController().closeZoomUI.SetOnZoom(true);
        int clicks = 0;
        // Up to 500 passes. When the puzzle is not busy, a one-frame click is sent and card 0 is
        // checked. Then the interaction loop runs a frame and both hands get their animation
        // events; the PNJ's hand carries on movement 0.
        for (int i = 0; i < 500 && !cards.IsEnd(); i++)
        {
            if (!cards.OnAction())
            {
                Input.SetMouseButton(0, true);
                StandInEngine.Frame();
                Input.SetMouseButton(0, false);
                StandInEngine.Frame();
                cards.cards[0].CheckClick();
                clicks++;
            }
            look.LoopInteraction(humanoid);
            StandInEngine.Frame();
            Animate(cards.pnjHand, 0);
            Animate(cards.playerHand, -1);
        }
        World.AssertNoException();
        Assert.True(cards.IsEnd());
        Assert.Equal(1, cards.GetState());
        // The game ends when one side fills its three spots. That takes at least 3 clicks, and at
        // most 5 when the other side holds 2. Each click moves exactly one marble onto a side
        // spot.
        Assert.InRange(clicks, 3, 5);
        Assert.Equal(clicks, cards.billes.Count(bille => cards.billePNJSpots.Contains(bille.parent) || cards.billePlayerSpots.Contains(bille.parent)));
        // Ending the un-zoom makes the PNJ talk.
        look.OnUnZoomEnd(humanoid);
        Assert.True(pnj.GetHumanoid().GetAnimator().IsOnTalk());
    }

    /// <summary>A guard (guerrier blink) hidden behind the entry portal and its door, built with the entry place, and the player's collision trigger.</summary>
    private static Guard PortalGuard(out PlayerCollisionTrigger trigger)
    {
        Guard guard = null;
        World.onEntry = root =>
        {
            // A skin asset is registered in the devotskin bundle before the guard is built, so it
            // can get one.
            StandInEngine.AddBundleAsset("devotskin", "DevotSkin", StandInEngine.CreateAsset(World.BuildPnjSkin));
            // The portal may be inactive, so the search includes inactive children. Its door has
            // no open conditions and is the place's only operated.
            Portal portal = root.GetComponentInChildren<Portal>(true);
            portal.door = World.Add<Door>(root);
            portal.door.openConditions = new AbstractInteractiveState.OperatedOperation[0];
            portal.door.soundEvents = new string[0];
            World.entry.allOperateds.values = new AbstractOperated[] { portal.door };
            guard = portal.guard = World.Add<Guard>(root, "Guard");
            guard.transform.position = new Vector3(10, 0, 4);
            guard.gameObject.AddComponent<CapsuleCollider>();
            guard.blinkType = BlinkType.GUERRIER;
        };
        try
        {
            NewGame();
        }
        finally
        {
            World.onEntry = null;
        }
        trigger = GameController.GetInstance().GetPlayerController().collisionTrigger.gameObject.AddComponent<PlayerCollisionTrigger>();
        return guard;
    }

    [Fact]
    public void AnAttackClosesThePortalDoorAndSendsItsGuardOutWhoCatchesThePlayerWithItsBlink()
    {
        Guard guard = PortalGuard(out PlayerCollisionTrigger trigger);
        Portal portal = World.entry.portals.values[0];
        Renderer skin = guard.GetComponentInChildren<Renderer>();
        // While waiting behind the portal, the guard's skin is not rendered.
        Assert.False(skin.enabled);
        // The attack closes the door (state 0), shows the guard and sends it to the portal's x.
        GameController.GetInstance().LaunchPNJAttack();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(0, portal.door.GetState());
        Assert.True(skin.enabled);
        Assert.Equal(portal.transform.position.x, guard.GetComponent<NavMeshAgent>().destination.x, 1);
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        trigger.OnTriggerStay(guard.GetComponent<CapsuleCollider>());
        for (int i = 0; i < 10; i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.IsType<CaughtSpot>(player.GetCurrentSpot());
        Assert.True(GameController.GetInstance().GetUIController().cutoffUI.blinkUI.blinkAnimator.GetBool("Guerrier"));
    }

    [Fact]
    public void APortalGuardStillWaitingCatchesNobody()
    {
        Guard guard = PortalGuard(out PlayerCollisionTrigger trigger);
        // No attack was launched, so touching the waiting guard's collider does not catch the
        // player.
        trigger.OnTriggerStay(guard.GetComponent<CapsuleCollider>());
        World.AssertNoException();
        Assert.IsNotType<CaughtSpot>(GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot());
    }

    /// <summary>A trap of the entry place (an invisible switch that kills, monster blink) and the player's collision trigger.</summary>
    private static InvisibleSwitch Trap(bool onlyIfPlayerFollow, out PlayerCollisionTrigger trigger)
    {
        InvisibleSwitch trap = null;
        World.onEntry = root =>
        {
            trap = World.Add<InvisibleSwitch>(root, "Trap");
            trap.gameObject.AddComponent<BoxCollider>();
            trap.soundEvents = new string[0];
            // Both condition lists share one empty array.
            trap.resetConditions = trap.activateConditions = new AbstractInteractiveState.OperatedOperation[0];
            trap.killIfHit = true;
            trap.killBlinkType = BlinkType.MONSTRE;
            trap.onlyIfPlayerFollow = onlyIfPlayerFollow;
            World.entry.allInteractives.values = new AbstractStatefullInteractive[] { trap };
        };
        try
        {
            NewGame();
        }
        finally
        {
            World.onEntry = null;
        }
        trigger = GameController.GetInstance().GetPlayerController().collisionTrigger.gameObject.AddComponent<PlayerCollisionTrigger>();
        return trap;
    }

    [Fact]
    public void AKillingTrapCatchesThePlayerWhoWalksIntoItWithItsMonsterBlink()
    {
        InvisibleSwitch trap = Trap(false, out PlayerCollisionTrigger trigger);
        // The contact is made by calling OnTriggerStay with the trap's box collider. The ten
        // frames that follow let the catch and its blink play.
        trigger.OnTriggerStay(trap.GetComponent<BoxCollider>());
        for (int i = 0; i < 10; i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.Equal(1, trap.GetState());
        Assert.IsType<CaughtSpot>(GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot());
        Assert.True(GameController.GetInstance().GetUIController().cutoffUI.blinkUI.blinkAnimator.GetBool("Monstre"));
        Assert.Contains(AkSoundEngine.postedEvents, posted => posted.name == "Play_monster_attaque");
    }

    [Fact]
    public void ATrapForAFollowingPlayerSparesOneWhoFollowsNobody()
    {
        // With onlyIfPlayerFollow set and the player following nobody, the trap neither switches
        // nor catches.
        InvisibleSwitch trap = Trap(true, out PlayerCollisionTrigger trigger);
        trigger.OnTriggerStay(trap.GetComponent<BoxCollider>());
        World.AssertNoException();
        Assert.Equal(0, trap.GetState());
        Assert.IsNotType<CaughtSpot>(GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot());
    }

    /// <summary>A drone of the entry place (built with it, its lightning also telling it to show) set 4 m in front of or behind the player, whose body is on the Player layer.</summary>
    private static DroneOperated Drone(float side)
    {
        DroneOperated drone = null;
        World.onEntry = root =>
        {
            drone = World.Add<DroneOperated>(root, "Drone");
            drone.soundEvents = new string[0];
            drone.droneAnimator = drone.gameObject.AddComponent<Animator>();
            drone.lightning = World.Add<LightningOperated>(drone.gameObject, "Lightning");
            drone.lightning.soundEvents = new string[0];
            drone.lightning.bones = new Transform[0];
            drone.lightning.initialBone = drone.transform;
            // The lightning runs from the drone to an end bone 1 unit to its right. The lightning
            // is also the drone's display condition.
            drone.lightning.endBone = World.Child(drone.gameObject, "End").transform;
            drone.lightning.endBone.localPosition = Vector3.right;
            drone.displayCondition = drone.lightning;
            // The drone looks 60 degrees either side, its collider size is 0.5, and it fires after
            // 0.5 s.
            drone.lookSize = 1;
            drone.lookAngleMax = 60;
            drone.droneColliderSize = 0.5f;
            drone.timeToFire = 0.5f;
            World.entry.allOperateds.values = new AbstractOperated[] { drone.lightning, drone };
        };
        try
        {
            NewGame();
        }
        finally
        {
            World.onEntry = null;
        }
        HumanoidMove player = GameController.GetInstance().GetPlayerController().GetHumanoid();
        CapsuleCollider body = World.Add<CapsuleCollider>(player.gameObject, "Body");
        body.gameObject.layer = LayerMask.NameToLayer("Player");
        body.center = Vector3.up;
        body.transform.localPosition = Vector3.zero;
        // A side of 1 puts the drone 4 m from the player along -z, and -1 puts it along +z. The
        // tests expect the first to see him and the second to face away.
        drone.transform.position = player.transform.position - new Vector3(0, 0, 4 * side);
        // Twenty frames of 0.1 s make 2 s, well past the 0.5 s needed to fire.
        for (int i = 0; i < 20; i++)
        {
            StandInEngine.Frame(0.1f);
        }
        World.AssertNoException();
        return drone;
    }

    [Fact]
    public void ADroneSeeingThePlayerLongEnoughZapsHimWithItsElectrocutionBlink()
    {
        DroneOperated drone = Drone(1);
        // Having fired, the drone is in state 1 with its lightning shown. The player is caught
        // with the ElectrocuteServeur blink and the zap sound.
        Assert.Equal(1, drone.GetState());
        Assert.True(drone.lightning.gameObject.activeSelf);
        Assert.IsType<CaughtSpot>(GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot());
        Assert.Contains(AkSoundEngine.postedEvents, posted => posted.name == "Play_drones_electricZap");
        Assert.True(GameController.GetInstance().GetUIController().cutoffUI.blinkUI.blinkAnimator.GetBool("ElectrocuteServeur"));
    }

    [Fact]
    public void ADroneFacingAwaySparesThePlayerBehindIt()
    {
        DroneOperated drone = Drone(-1);
        Assert.Equal(0, drone.GetState());
        Assert.IsNotType<CaughtSpot>(GameController.GetInstance().GetPlayerController().GetHumanoid().GetCurrentSpot());
    }

    /// <summary>A PNJ talking alone with its ambient line, standing in view of the camera or behind it.</summary>
    private static PNJ TalkingAlone(float distance)
    {
        Camera camera = NewGame();
        // A positive distance puts the PNJ in front of the camera, a negative one behind it. Ten
        // frames run after it settles.
        PNJ pnj = World.Pnj(World.entry, camera.transform.position + camera.transform.forward * distance, World.PnjStep(null, PNJ.PNJWaitType.TALK_ALONE, Speech(1, 2)));
        Settle(pnj);
        for (int i = 0; i < 10; i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        return pnj;
    }

    [Fact]
    public void APnjTalkingAloneInViewSaysItsAmbientLineThatThePlayerCannotClickWithTheMouse()
    {
        PNJ pnj = TalkingAlone(6);
        Assert.True(pnj.GetHumanoid().GetAnimator().IsOnTalk());
        pnj.GetHumanoid().GetAnimator().StartSpeech();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(pnj.GetSpeechUI().IsDiplayed());
        // The ambient line is shown, but CanBeUsed is false, so the player cannot use this PNJ.
        Assert.False(pnj.CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid()));
    }

    [Fact]
    public void APnjTalkingAloneOutOfViewKeepsItsLineForLater()
    {
        PNJ pnj = TalkingAlone(-6);
        // Behind the camera the PNJ neither talks nor shows its bubble.
        Assert.False(pnj.GetSpeechUI().IsDiplayed());
        Assert.False(pnj.GetHumanoid().GetAnimator().IsOnTalk());
    }

    [Fact]
    public void ClickingTheBubbleOfALineNotShownLeavesTheJournalClosed()
    {
        PNJ pnj = TalkingAlone(-6);
        // The bubble's translation element is looked up including inactive objects, since the
        // bubble was never shown.
        World.Click(pnj.GetSpeechUI().GetComponentsInChildren<BulleTradUI>(true)[0]);
        World.AssertNoException();
        Assert.True(GameController.GetInstance().GetJournal().IsClosed());
    }
}

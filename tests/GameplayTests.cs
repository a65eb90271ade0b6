/*
 * Drives the game's core systems end to end in xUnit facts: each fact starts at least one new
 * game, builds what it needs in the entry place through the private helpers, moves the pointer,
 * keys or player by hand and steps StandInEngine frames until the expected state shows. The
 * helpers share the static World, so a lever made before anything else is the entry's first
 * interactive, which later conditions and casts read. Objects that must exist while the entry is
 * built are installed through World.onEntry before the game starts and cleared in a finally block.
 * Animation events are raised by calling the matching UI methods, and waits are bounded loops, so
 * a state that never comes ends in a failed assert rather than a hang.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The gameplay core in a new game's entry place.</summary>
public class GameplayTests
{
    /// <summary>A box on the clickable Decors layer, in front of the camera.</summary>
    private static BoxCollider Floor(Camera camera, float distance)
    {
        // The default unit box means a ray from the camera hits its near face half a metre before
        // its center; at distance 8 that face is 7.5 m out, the value the walk fact checks.
        BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
        // A click on a Decors collider is expected to give a plain walk; the cover wall uses the
        // same layer.
        floor.gameObject.layer = LayerMask.NameToLayer("Decors");
        floor.transform.position = camera.transform.position + camera.transform.forward * distance;
        floor.transform.SetParent(World.entry.transform);
        return floor;
    }

    /// <summary>An inactive object of the place with its collider on the clickable layer.</summary>
    private static GameObject Clickable(string name, Vector3 position, Place place)
    {
        GameObject gameObject = new GameObject(name);
        // Created inactive so the caller can add and fill its interactive component first; every
        // caller activates it only after setting that component's fields.
        gameObject.SetActive(false);
        gameObject.transform.SetParent(place.transform);
        gameObject.transform.position = position;
        // This layer differs from the floor's Decors, and a click on such an object is expected to
        // give an InteractionSpot rather than a walk.
        gameObject.layer = LayerMask.NameToLayer("OnlyCliquable");
        // A default unit box; the crate rail later widens its own to 8 m.
        gameObject.AddComponent<BoxCollider>();
        return gameObject;
    }

    /// <summary>A two-state lever added to the entry place's interactives (the first is the key the HUD pulse reads), with its collider on the clickable layer.</summary>
    private static ActionInteractive Lever(Vector3 position)
    {
        // The overload taking a place leaves Init to that place, so this one, used on the already
        // built entry, calls Init itself.
        ActionInteractive lever = Lever(position, World.entry);
        lever.Init();
        return lever;
    }

    /// <summary>The lever as a place's scene holds it, inited by the place; state 1 opens its animator.</summary>
    private static ActionInteractive Lever(Vector3 position, Place place)
    {
        ActionInteractive lever = World.Lever(place, position);
        // State 1 gets one event that sets the Open trigger on an Animator added to the lever,
        // with no operations of its own; the lever fact reads GetBool("Open") to see that reaching
        // state 1 fired it.
        lever.states[1].events = new[] { new AbstractInteractiveState.OperatedEvent { triggered = lever.gameObject.AddComponent<Animator>(), triggerName = "Open", operations = new AbstractInteractiveState.OperatedOperation[0] } };
        return lever;
    }

    /// <summary>The player's move settings as its prefab holds them, walking onto portals.</summary>
    private static HumanoidMove Player(GameController gameController)
    {
        HumanoidMove humanoid = World.PlayerMoves(gameController);
        // With this set, the closed-door fact expects the player to get a PortalSpot and a
        // transition once the portal's door opens.
        humanoid.walkOnPortal = true;
        return humanoid;
    }

    private static System.Collections.Generic.IEnumerable<string> SavedPlaces()
    {
        // Finds the saved place files under the persistent data path, in any subfolder; facts
        // assert none before an action and some after, so an action counts as saving only if it
        // writes such a file.
        return System.IO.Directory.EnumerateFiles(Application.persistentDataPath, "places_*.cos", System.IO.SearchOption.AllDirectories);
    }

    /// <summary>A left click for one frame at the screen point of a world position.</summary>
    private static void ClickAt(Camera camera, Vector3 position)
    {
        // The pointer goes to the screen projection of the world point, so the click's ray from
        // this camera passes through that point and hits the first collider along it.
        Input.mousePosition = camera.WorldToScreenPoint(position);
        // The button is held for exactly one frame and released after it; the release is seen on
        // the next frame the caller runs.
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        Input.SetMouseButton(0, false);
    }

    /// <summary>
    /// Walk fact: the floor box 8 m ahead takes the click, and the player's NavMeshAgent is
    /// teleported onto its destination to end the walk without stepping it over many frames.
    /// </summary>
    [Fact]
    public void AClickOnTheFloorWalksThePlayerThereUntilTheSpotSucceeds()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        BoxCollider floor = Floor(camera, 8);
        // Most facts make this off-site lever before their own objects so the entry's first
        // interactive is set; this fact never touches it afterwards.
        Lever(new Vector3(50, 0, 50));
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, floor.transform.position);
        World.AssertNoException();
        WalkSpot spot = Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        // The agent lives on the player's parent object, not on the HumanoidMove itself.
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        // 8 m to the floor's center minus half its unit depth gives 7.5 m ahead of the camera
        // along z, compared to two decimals.
        Assert.Equal(camera.transform.position.z + 7.5f, agent.destination.z, 2);
        Assert.Equal(SpotState.IN_PROGRESS, spot.GetSpotState());
        // Teleporting the agent replaces the walk; one frame later the spot must see the player
        // arrived and report SUCCESS.
        agent.transform.position = agent.destination;
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(SpotState.SUCCESS, spot.GetSpotState());
    }

    /// <summary>
    /// Lever fact: a click on a lever 6 m ahead gives an InteractionSpot; once the player is at the
    /// agent's destination, frames run until the lever leaves state 0, then its Open trigger and a
    /// save file are checked.
    /// </summary>
    [Fact]
    public void AClickOnALeverWalksThePlayerToItAdvancesItsStateFiresItsTriggerAndSaves()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        ActionInteractive lever = Lever(camera.transform.position + camera.transform.forward * 6);
        // With hasSavePortal on state 1, reaching that state is expected to write a place save,
        // which the last loop waits for.
        lever.states[1].hasSavePortal = true;
        HumanoidMove humanoid = Player(gameController);
        // No save file may exist yet, or the NotEmpty check at the end would prove nothing.
        Assert.Empty(SavedPlaces());
        ClickAt(camera, lever.transform.position);
        World.AssertNoException();
        Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        // Up to 300 frames for the interaction to play out; if the state never changes the loop
        // ends and the Equal below fails instead of hanging.
        for (int i = 0; i < 300 && lever.GetState() == 0; i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.Equal(1, lever.GetState());
        Assert.True(lever.GetComponent<Animator>().GetBool("Open"));
        // The save may land some frames after the state change, so up to 10 more frames run until
        // a file appears.
        for (int i = 0; i < 10 && !SavedPlaces().Any(); i++)
        {
            StandInEngine.Frame();
        }
        Assert.NotEmpty(SavedPlaces());
    }

    /// <summary>
    /// Time fact: a 0.5 s frame must add 0.5 to both game time and clock time and copy the game
    /// time into the y of the global shader vector _CustomTime; after Escape opens the pause,
    /// another 0.5 s frame must leave game time unchanged.
    /// </summary>
    [Fact]
    public void AFrameInGameAdvancesTheGameTimeAndShaderClockButNotInPause()
    {
        GameController gameController = World.NewGame();
        Lever(new Vector3(50, 0, 50));
        Player(gameController);
        float gameTime = gameController.GetGameTime();
        float clockTime = gameController.GetClockTime();
        StandInEngine.Frame(0.5f);
        Assert.Equal(gameTime + 0.5f, gameController.GetGameTime(), 3);
        Assert.Equal(gameController.GetGameTime(), Shader.GetGlobalVector("_CustomTime").y, 3);
        Assert.Equal(clockTime + 0.5f, gameController.GetClockTime(), 3);
        World.PressKey(KeyCode.Escape);
        // The baseline is taken after the key press, so only the paused frame is measured.
        gameTime = gameController.GetGameTime();
        StandInEngine.Frame(0.5f);
        World.AssertNoException();
        Assert.True(gameController.GetPauseController().InPause());
        Assert.Equal(gameTime, gameController.GetGameTime());
    }

    /// <summary>
    /// Radar fact in PRESS mode: holding LeftShift for a frame must display the radar and activate
    /// the item template's found image for the lever 6 m ahead; releasing Shift sets the template's
    /// Out bool, and the radar is no longer displayed only after EndOut.
    /// </summary>
    [Fact]
    public void HoldingShiftShowsTheRadarOverALeverInViewAndLettingGoHidesIt()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        ActionInteractive lever = Lever(camera.transform.position + camera.transform.forward * 6);
        // Portal 0 gets an empty distance list, while the lever gets one entry of dist 10 with
        // 180-degree angles; the lever sits 6 m from the camera.
        World.entry.portals.values[0].padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        lever.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new[] { new AbstractInteractive.InteractionPadInfo.InteractionPadDistance { dist = 10, angle = 180, angleWithInteractive = 180 } } };
        Player(gameController);
        RadarUI radar = gameController.GetUIController().radarUI;
        gameController.GetPlateformController().GetOptions().SetRadar((int)PlaceController.RadarMode.PRESS);
        // The template's img and found images are filled here; found is the one whose activation
        // the fact checks.
        radar.radarItemTemplate.img = radar.radarItemTemplate.gameObject.AddComponent<UnityEngine.UI.Image>();
        radar.radarItemTemplate.found = World.Add<UnityEngine.UI.Image>(radar.radarItemTemplate.gameObject);
        Input.SetKey(KeyCode.LeftShift, true);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(radar.IsDisplayed());
        Assert.True(radar.radarItemTemplate.found.gameObject.activeSelf);
        // EndIn and EndOut are the template's animation events, raised by hand: EndIn after the
        // show, EndOut after the Out animation that releasing Shift starts.
        radar.radarItemTemplate.EndIn();
        Input.SetKey(KeyCode.LeftShift, false);
        StandInEngine.Frame();
        Assert.True(radar.radarItemTemplate.GetComponent<Animator>().GetBool("Out"));
        radar.radarItemTemplate.EndOut();
        Assert.False(radar.IsDisplayed());
    }

    /// <summary>
    /// Gated door fact: the door is a second lever whose useConditions need the first lever at
    /// state 1; while that fails a click on the door gives only a WalkSpot and its state stays 0,
    /// and after forcing the lever to 1 and a frame the same click gives an InteractionSpot.
    /// </summary>
    [Fact]
    public void ADoorGatedOnALeverCannotBeUsedUntilTheLeverIsPulled()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        ActionInteractive lever = Lever(new Vector3(50, 0, 50));
        ActionInteractive door = Lever(camera.transform.position + camera.transform.forward * 6);
        door.useConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = lever, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, door.transform.position);
        Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        Assert.Equal(0, door.GetState());
        // ForceState sets the gating lever directly; the frame after it lets the change be seen
        // before the second click.
        lever.ForceState(1);
        StandInEngine.Frame();
        ClickAt(camera, door.transform.position);
        World.AssertNoException();
        Assert.Equal(1, lever.GetState());
        Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
    }

    /// <summary>
    /// Trigger fact: an InvisibleSwitch on the entry object gates a door lever through its state 1;
    /// calling OnTriggerEnter by hand, with the switch's collider, on a PlayerCollisionTrigger
    /// added to the player's collision trigger object must set the switch to 1 and make the door
    /// usable.
    /// </summary>
    [Fact]
    public void ThePlayerEnteringAnInvisibleSwitchActivatesItAndUnlocksTheLeverItGates()
    {
        GameController gameController = World.NewGame();
        Lever(new Vector3(50, 0, 50));
        InvisibleSwitch zone = World.Add<InvisibleSwitch>(World.entry.gameObject);
        zone.soundEvents = new string[0];
        zone.resetConditions = zone.activateConditions = new AbstractInteractiveState.OperatedOperation[0];
        BoxCollider collider = zone.gameObject.AddComponent<BoxCollider>();
        zone.Init();
        // Appended by hand to the entry's interactives, after the levers made before it.
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(zone).ToArray();
        ActionInteractive door = Lever(new Vector3(40, 0, 40));
        door.useConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = zone, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        HumanoidMove humanoid = Player(gameController);
        // Before any entry the switch fails the door's state-1 condition.
        Assert.False(door.CanBeUsed(humanoid));
        PlayerCollisionTrigger trigger = gameController.GetPlayerController().collisionTrigger.gameObject.AddComponent<PlayerCollisionTrigger>();
        // The physics callback is called directly with the switch's collider instead of moving the
        // player into it.
        trigger.OnTriggerEnter(collider);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(1, zone.GetState());
        Assert.True(door.CanBeUsed(humanoid));
    }

    /// <summary>The second place (abbaye 1) as its scene builds it: a camera zone, portal 0 linked to the entry's portal 0 and a lever; the entry's portal 0 leads to it.</summary>
    private static void Hall()
    {
        // Registers how the hall is built for the A02_Terminal scene instead of building it now;
        // facts then reach the hall only through LoadHall or portal travel.
        StandInEngine.AddSceneBuilder("A02_Terminal", () =>
        {
            GameObject gameObject = new GameObject("Hall");
            // Kept inactive while its components are added and filled, and activated last once
            // place, portal and lever are set up.
            gameObject.SetActive(false);
            Place hall = gameObject.AddComponent<Place>();
            Portal portal = World.Add<Portal>(gameObject);
            // The hall's portal 0, at (20, 0, 4), links back to portal 0 of place 0, the entry, so
            // the two portals form a pair.
            portal.transform.position = new Vector3(20, 0, 4);
            portal.cameraZone = World.Add<ZoneCamera>(gameObject);
            portal.linkedPortalLoader = new PortalLoader { level = LevelType.ABBAYE, placeId = 0, portalId = 0 };
            // Neither the portal nor the place forces interactive states; both get the same empty
            // array.
            portal.interactiveToForce = hall.interactiveToForce = new Portal.PortalActionInteractiveState[0];
            World.Place(hall);
            // The place-taking overload leaves the lever for the hall to init.
            Lever(new Vector3(20, 0, 8), hall);
            gameObject.SetActive(true);
        });
        // The entry's portal 0 now leads to portal 0 of place 1, the hall, which Travel then
        // follows.
        World.entry.portals.values[0].linkedPortalLoader = new PortalLoader { level = LevelType.ABBAYE, placeId = 1, portalId = 0 };
    }

    /// <summary>Through the portal: Launch as the player's move calls it, then the blink's animation events.</summary>
    private static void Travel(Portal portal, HumanoidMove humanoid)
    {
        // The cutoff UI is fetched first so its blink and black background can be driven by hand.
        CutoffUI cutoff = GameController.GetInstance().GetUIController().cutoffUI;
        portal.Launch(humanoid);
        StandInEngine.Frame();
        // The blink's screen-black event is raised after the launch frame; frames then run, at
        // most 10, until the black background is hidden.
        cutoff.blinkUI.OnScreenBlack();
        for (int i = 0; i < 10 && cutoff.blackBackground.activeSelf; i++)
        {
            StandInEngine.Frame();
        }
        // Only then is the animation-end event raised, and one more frame lets the transition
        // close.
        cutoff.blinkUI.OnAnimationEnd();
        StandInEngine.Frame();
    }

    /// <summary>
    /// Travel fact: after Travel through entry portal 0, the hall named Hall must be the current
    /// place, active while the entry is inactive, stored as the current place id in the game save
    /// and written to a save file, and the cutoff must have left its transition.
    /// </summary>
    [Fact]
    public void ThroughThePortalThePlayerReachesTheLinkedPlaceWhichBecomesCurrentAndIsSaved()
    {
        GameController gameController = World.NewGame();
        Hall();
        HumanoidMove humanoid = Player(gameController);
        Assert.Empty(SavedPlaces());
        Travel(World.entry.portals.values[0], humanoid);
        World.AssertNoException();
        // Fetched by level and id after travel; Same below checks that the current place is this
        // very object.
        Place hall = World.placeController.GetPlace(LevelType.ABBAYE, 1);
        Assert.Equal("Hall", World.placeController.GetCurrentPlace().name);
        Assert.Same(hall, World.placeController.GetCurrentPlace());
        Assert.True(hall.gameObject.activeSelf);
        Assert.False(World.entry.gameObject.activeSelf);
        Assert.Equal(new PlaceId(LevelType.ABBAYE, 1), World.placeController.GetGameSave().GetCurrentPlaceId());
        Assert.NotEmpty(SavedPlaces());
        Assert.False(gameController.GetUIController().cutoffUI.IsOnTransition());
    }

    /// <summary>
    /// Closed-door fact: entry portal 0 gets a Door whose openConditions need an off-site lever at
    /// state 1. A floor click first gives a plain WalkSpot with no transition; after the lever is
    /// forced to 1 and two frames, the player's spot must be a PortalSpot and the cutoff on a
    /// transition.
    /// </summary>
    [Fact]
    public void APortalBehindAClosedDoorOpensToThePlayerWalkingOnItOnlyOnceItsLeverIsPulled()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        BoxCollider floor = Floor(camera, 8);
        Hall();
        ActionInteractive lever = Lever(new Vector3(50, 0, 50));
        Portal portal = World.entry.portals.values[0];
        portal.door = World.Add<Door>(World.entry.gameObject);
        portal.door.openConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = lever, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        portal.door.Init();
        // Replaces the entry's operated list, so the door is its only operated.
        World.entry.allOperateds.values = new AbstractOperated[] { portal.door };
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, floor.transform.position);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        Assert.False(gameController.GetUIController().cutoffUI.IsOnTransition());
        lever.ForceState(1);
        StandInEngine.Frame();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.IsType<PortalSpot>(humanoid.GetCurrentSpot());
        Assert.True(gameController.GetUIController().cutoffUI.IsOnTransition());
    }

    /// <summary>Loads abbaye 1 as the cutoff does and runs frames until its scene registered it.</summary>
    private static Place LoadHall()
    {
        World.placeController.LoadPlace(LevelType.ABBAYE, 1, true, true);
        // GetPlace stays null until the hall's scene has registered it, so up to 10 frames run;
        // the helper returns null if it never did, which the caller asserts against.
        for (int i = 0; i < 10 && World.placeController.GetPlace(LevelType.ABBAYE, 1) == null; i++)
        {
            StandInEngine.Frame();
        }
        return World.placeController.GetPlace(LevelType.ABBAYE, 1);
    }

    /// <summary>
    /// Streaming fact: the hall is loaded inactive, inited, its lever forced to 1 and its state
    /// saved; CleanPlaces(null) and a frame must destroy it while the entry stays place 0, and a
    /// second load must restore the lever at state 1.
    /// </summary>
    [Fact]
    public void APlaceUnloadedAndStreamedBackRestoresTheSavedStateOfItsInteractives()
    {
        World.NewGame();
        Hall();
        Place hall = LoadHall();
        Assert.NotNull(hall);
        // Loading alone leaves the hall inactive, so it is inited by hand with TryInit.
        Assert.False(hall.gameObject.activeSelf);
        hall.TryInit(true);
        ActionInteractive lever = hall.GetComponentInChildren<ActionInteractive>(true);
        lever.ForceState(1);
        // The save is taken explicitly before unloading; the state restored at the end comes from
        // it.
        World.placeController.GetGameSave().SavePlace(hall);
        // With null as argument the hall is dropped, while the entry, the current place, stays
        // registered.
        World.placeController.CleanPlaces(null);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Null(World.placeController.GetPlace(LevelType.ABBAYE, 1));
        // Unity's overloaded == is true for a destroyed object, which a plain reference check like
        // Assert.Null would not see, so this proves the old hall was destroyed.
        Assert.True(hall == null);
        Assert.Same(World.entry, World.placeController.GetPlace(LevelType.ABBAYE, 0));
        Place reloaded = LoadHall();
        // The reloaded hall is inited the same way before its lever is read.
        reloaded.TryInit(true);
        World.AssertNoException();
        Assert.Equal(1, reloaded.GetComponentInChildren<ActionInteractive>(true).GetState());
    }

    /// <summary>A look interactive with a cutoff camera onto a second camera zone of the entry place.</summary>
    private static LookInteractive Look(Vector3 position, out ZoneCamera zoomZone)
    {
        // The zoom zone is inited and appended to the entry's zones; as the second zone it takes
        // index 1, the zoneCameraId the look's camera loader names below.
        zoomZone = World.Add<ZoneCamera>(World.entry.gameObject);
        zoomZone.animationTrigger = "";
        zoomZone.Init();
        World.entry.zones.values = World.entry.zones.values.Append(zoomZone).ToArray();
        GameObject gameObject = Clickable("Look", position, World.entry);
        LookInteractive look = gameObject.AddComponent<LookInteractive>();
        // CUTOFF camera type with its target zone loaded as place 0 zone 1, the zone added above;
        // the spot allows 1 m for targeting and acting.
        InteractiveCamera interactiveCamera = new InteractiveCamera { cameraType = InteractiveCamera.InteractiveCameraType.CUTOFF, targetZoneLoader = new ZoneCameraLoader { level = LevelType.ABBAYE, placeId = 0, zoneCameraId = 1 } };
        look.interactionSpot = new InteractionSpot { interactiveCamera = interactiveCamera, distanceTargetMax = 1, distanceToActionMax = 1 };
        look.runes = new LookRune[0];
        look.soundEvents = new string[0];
        // Activated only after its fields are set, then added to the entry's interactives and
        // inited.
        gameObject.SetActive(true);
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(look).ToArray();
        look.Init();
        return look;
    }

    /// <summary>
    /// Zoom fact: once the player reaches the look, frames run until the zoom UI is active; its
    /// screen-black and animation-end events must leave the close button on zoom, the camera on the
    /// zoom zone, the look in ZOOM and the player's spot unfinished. Clicking close runs the unzoom
    /// the same way, after which the spot is finished and the camera is back on its earlier zone.
    /// </summary>
    [Fact]
    public void ALookWithACutoffCameraZoomsOntoItsZoneAndTheCloseButtonBringsThePlayerBack()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        LookInteractive look = Look(camera.transform.position + camera.transform.forward * 6, out ZoneCamera zoomZone);
        HumanoidMove humanoid = Player(gameController);
        UIController ui = gameController.GetUIController();
        // The zone targeted before the zoom, compared after the unzoom.
        AbstractZoneCamera gameZone = gameController.GetCameraController().GetTargetZone();
        ClickAt(camera, look.transform.position);
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        for (int i = 0; i < 300 && !ui.cutoffUI.zoomUI.IsActive(); i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.True(ui.cutoffUI.IsOnTransition());
        // Each cutoff step is driven by hand: screen black, a frame, animation end, a frame.
        ui.cutoffUI.zoomUI.OnScreenBlack();
        StandInEngine.Frame();
        ui.cutoffUI.zoomUI.OnAnimationEnd();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(ui.closeZoomUI.IsOnZoom());
        Assert.Same(zoomZone, gameController.GetCameraController().GetTargetZone());
        Assert.Equal((int)LookInteractive.InteractiveState.ZOOM, look.GetState());
        Assert.False(humanoid.GetCurrentSpot().IsFinish());
        World.Click(ui.closeZoomUI);
        StandInEngine.Frame();
        Assert.True(ui.cutoffUI.unzoomUI.IsActive());
        ui.cutoffUI.unzoomUI.OnScreenBlack();
        StandInEngine.Frame();
        ui.cutoffUI.unzoomUI.OnAnimationEnd();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.False(ui.closeZoomUI.IsOnZoom());
        Assert.True(humanoid.GetCurrentSpot().IsFinish());
        Assert.Same(gameZone, gameController.GetCameraController().GetTargetZone());
        Assert.False(ui.cutoffUI.IsOnTransition());
    }

    /// <summary>Frames with the inventory's animation events until it is open.</summary>
    private static Inventory OpenedInventory(GameController gameController)
    {
        Inventory inventory = gameController.GetInventory();
        // EndAnimation, the end event of the inventory's animation, is raised after each frame;
        // the loop stops once IsOpened is true or after 10 frames.
        for (int i = 0; i < 10 && !inventory.IsOpened(); i++)
        {
            StandInEngine.Frame();
            inventory.EndAnimation();
        }
        return inventory;
    }

    /// <summary>
    /// Key fact: the cellar key item is made to depend on interactive 0 of place 0 being at state
    /// 1, which is the lever this fact makes first. Pulling that lever must show the HUD key, post
    /// the new-object sound and open the inventory with the key selected.
    /// </summary>
    [Fact]
    public void PullingTheLeverTheKeyDependsOnPutsTheKeyInTheHudAndOpensTheInventoryOnIt()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        ActionInteractive lever = Lever(camera.transform.position + camera.transform.forward * 6);
        InventoryUI inventoryUI = gameController.GetUIController().inventoryUI;
        inventoryUI.GetItem(ItemType.CELLAR_KEY).conditions = new[] { new AbstractInteractiveState.InteractiveOperation { interactive = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 0, interactiveId = 0 }, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        // Refreshing before the pull hides the HUD key, since its condition fails while the lever
        // is at 0.
        inventoryUI.RefreshItems(false, false, World.entry);
        InventoryItemUI hudKey = inventoryUI.itemManager.itemTemplate;
        Assert.False(hudKey.gameObject.activeSelf);
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, lever.transform.position);
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        for (int i = 0; i < 300 && lever.GetState() == 0; i++)
        {
            StandInEngine.Frame();
        }
        // The player animator's RefreshItems and the HUD key's StopAction are called by hand
        // before the inventory is waited on.
        humanoid.GetAnimator().RefreshItems();
        hudKey.StopAction();
        Inventory inventory = OpenedInventory(gameController);
        World.AssertNoException();
        Assert.True(hudKey.gameObject.activeSelf);
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_inventory_newObject");
        Assert.True(inventory.IsOpened());
        Assert.Equal(ItemType.CELLAR_KEY, inventory.GetSelectedItem().itemType);
    }

    /// <summary>
    /// Use-item fact: a UseItemInteractive door needing the cellar key, with a save portal and no
    /// use conditions, opens the inventory with an item receiver when clicked; combining sends the
    /// player on an InteractionSpot, and once he arrives the door must reach state 1, save, close
    /// the inventory and leave the camera's edge-detect material as the entry's.
    /// </summary>
    [Fact]
    public void AClickOnALockedDoorOpensTheInventoryAndCombiningTheKeyOpensTheDoorAndSaves()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        Lever(new Vector3(50, 0, 50));
        GameObject gameObject = Clickable("Door", camera.transform.position + camera.transform.forward * 6, World.entry);
        UseItemInteractive door = gameObject.AddComponent<UseItemInteractive>();
        door.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        door.needItem = ItemType.CELLAR_KEY;
        door.hasSavePortal = true;
        door.useConditions = new AbstractInteractiveState.OperatedOperation[0];
        door.soundEvents = new string[0];
        gameObject.SetActive(true);
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(door).ToArray();
        door.Init();
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, door.transform.position);
        Inventory inventory = OpenedInventory(gameController);
        World.AssertNoException();
        Assert.True(inventory.IsOpened());
        Assert.True(inventory.HasItemReceiver());
        // The combine button gets a 10000 by 10000 rect and the pointer sits at the screen center,
        // so the click falls inside the button.
        inventory.combineButton.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(10000, 10000);
        Input.mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        World.Click(inventory.combineButton);
        Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        // EndAnimation is raised each frame, as in OpenedInventory, since the inventory closes
        // during the use.
        for (int i = 0; i < 300 && door.GetState() == 0; i++)
        {
            StandInEngine.Frame();
            inventory.EndAnimation();
        }
        World.AssertNoException();
        Assert.Equal(1, door.GetState());
        Assert.NotEmpty(SavedPlaces());
        Assert.True(inventory.IsClosed());
        Assert.Same(World.entry.edgeDetectMaterial, gameController.GetCameraController().GetEdgeDetectEffect().edgeDetectMaterial);
    }
    /// <summary>A camera zone of the entry scene: a box of 10 m around a point, with its framing.</summary>
    private static ZoneCamera Zone(GameObject place, Vector3 center, float fov, float shadowDistance)
    {
        // Each zone is a 10 by 4 by 10 box on the center point, with the camera 5 m above and 5 m
        // back in z; for center (15, 0, 4) the camera sits at (15, 5, -1).
        ZoneCamera zone = World.Add<ZoneCamera>(place);
        zone.transform.position = center;
        zone.gameObject.AddComponent<BoxCollider>().size = new Vector3(10, 4, 10);
        zone.cameraPosition = center + new Vector3(0, 5, -5);
        zone.cameraFov = fov;
        zone.shadowDistance = shadowDistance;
        zone.animationTrigger = "";
        Place entry = place.GetComponent<Place>();
        // Appended to the zones of the Place on that object; cameraSpeed is set to a default
        // instance on each call.
        entry.zones.values = entry.zones.values.Append(zone).ToArray();
        entry.cameraSpeed = new Place.CameraSpeed();
        return zone;
    }

    /// <summary>Frames until the player's camera framing settles.</summary>
    private static void Settle()
    {
        // 120 frames of 0.05 s give 6 s of game time for the camera to reach the zone's framing.
        for (int i = 0; i < 120; i++)
        {
            StandInEngine.Frame(0.05f);
        }
    }

    /// <summary>A new game whose entry holds a near zone around the portal, a far one beside it and a lever limited to the near zone; the player has walked off the portal.</summary>
    private static GameController ZonedEntry(out ZoneCamera far, out ActionInteractive lever)
    {
        // Locals receive the objects from the lambda, since C# forbids using out parameters inside
        // a lambda; they are copied into the out parameters after the game is made.
        ZoneCamera farZone = null;
        ActionInteractive nearLever = null;
        // The hook is expected to run inside NewGame, since farZone and nearLever are read right
        // after it.
        World.onEntry = place =>
        {
            // The near box spans x from -2 to 8 and the far one from 10 to 20, so they do not
            // overlap; near has a 50° field of view and 30 m shadows, far 70° and 80 m.
            ZoneCamera near = Zone(place, new Vector3(3, 0, 4), 50, 30);
            farZone = Zone(place, new Vector3(15, 0, 4), 70, 80);
            nearLever = Lever(new Vector3(4, 0, 6), place.GetComponent<Place>());
            // The facts expect this limit to disable the lever's collider once the camera leaves
            // the near zone.
            nearLever.interactionSpot.limitedCamera = new[] { near };
        };
        try
        {
            GameController gameController = World.NewGame();
            Player(gameController);
            Camera camera = World.InView(gameController);
            // Clicking the floor 8 m ahead walks the player off the portal; Settle then lets the
            // camera frame the near zone.
            ClickAt(camera, Floor(camera, 8).transform.position);
            Settle();
            far = farZone;
            lever = nearLever;
            return gameController;
        }
        finally
        {
            // Clearing the hook in finally keeps it from running for a later NewGame, even when
            // this one throws.
            World.onEntry = null;
        }
    }

    /// <summary>
    /// Reframe fact: in the near zone the camera is a player camera at 50° with 30 m shadows and
    /// the lever's collider is on; teleporting the player to the far zone's center and settling
    /// must give 70°, 80 m shadows, the far camera's x and a disabled lever collider.
    /// </summary>
    [Fact]
    public void ThePlayerWalkingIntoAnotherCameraZoneReframesTheCameraAndDisablesTheLeverLimitedToTheFirstZone()
    {
        GameController gameController = ZonedEntry(out ZoneCamera far, out ActionInteractive lever);
        CameraController cameraController = gameController.GetCameraController();
        World.AssertNoException();
        Assert.True(cameraController.GetTargetZone().IsPlayerCamera());
        Assert.Equal(50, cameraController.GetCamera().fieldOfView, 1);
        Assert.Equal(30, QualitySettings.shadowDistance, 1);
        Assert.True(lever.GetComponent<BoxCollider>().enabled);
        gameController.GetPlayerController().transform.position = new Vector3(15, 0, 4);
        Settle();
        World.AssertNoException();
        Assert.Equal(70, cameraController.GetCamera().fieldOfView, 1);
        Assert.Equal(80, QualitySettings.shadowDistance, 1);
        Assert.Equal(far.cameraPosition.x, cameraController.transform.position.x, 1);
        Assert.False(lever.GetComponent<BoxCollider>().enabled);
    }

    /// <summary>
    /// Deactivating the far zone's object must leave the camera on the near framing and the lever
    /// enabled, though the player stands inside the far box.
    /// </summary>
    [Fact]
    public void ACameraZoneWhoseColliderIsSwitchedOffIsIgnored()
    {
        GameController gameController = ZonedEntry(out ZoneCamera far, out ActionInteractive lever);
        far.gameObject.SetActive(false);
        gameController.GetPlayerController().transform.position = new Vector3(15, 0, 4);
        Settle();
        World.AssertNoException();
        Assert.Equal(50, gameController.GetCameraController().GetCamera().fieldOfView, 1);
        Assert.True(lever.GetComponent<BoxCollider>().enabled);
    }
    /// <summary>A new game whose entry allows cover (unless a lever gates it) with a low wall in view holding a crouch flag 0.8 m before its face; the player can cover.</summary>
    private static HumanoidMove CoverWall(bool gated)
    {
        // Same local-capture pattern as ZonedEntry; when gated, the entry's cover conditions need
        // a lever at state 1 that no fact pulls, so cover stays forbidden.
        GameObject flagged = null;
        World.onEntry = place =>
        {
            Place entry = place.GetComponent<Place>();
            entry.canCover = true;
            if (gated)
            {
                entry.coverConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = Lever(new Vector3(50, 0, 50), entry), op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
            }
            // The wall is a Decors box at (0, 0, 6) whose flag puts the crouch point 0.8 m before
            // it: 6 - 0.8 = 5.2 in z, the agent destination the cover fact checks.
            flagged = World.Child(place, "Wall");
            flagged.layer = LayerMask.NameToLayer("Decors");
            flagged.transform.position = new Vector3(0, 0, 6);
            flagged.AddComponent<BoxCollider>();
            HideStaticFlag flag = flagged.AddComponent<HideStaticFlag>();
            flag.down = true;
            flag.offset = new Vector3(0, 0, -0.8f);
            flag.hideNormal = HideStaticFlag.HideStaticFlagWay.BACKWARD;
        };
        try
        {
            GameController gameController = World.NewGame();
            HumanoidMove humanoid = Player(gameController);
            // The player's own canCover is set as well as the place's.
            humanoid.canCover = true;
            // The click targets the wall itself, so the flag on it decides the walk.
            ClickAt(World.InView(gameController), flagged.transform.position);
            World.AssertNoException();
            return humanoid;
        }
        finally
        {
            World.onEntry = null;
        }
    }

    /// <summary>
    /// Cover fact: the click must give a cover WalkSpot ending at z 5.2; once there the player is
    /// down and IsHide is true from a point at z 10 looking back toward him across the wall.
    /// </summary>
    [Fact]
    public void AClickOnAFlaggedWallCrouchesThePlayerAgainstItOutOfSightOfAGuardBeyond()
    {
        HumanoidMove humanoid = CoverWall(false);
        WalkSpot spot = Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        Assert.True(spot.IsCover());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        Assert.Equal(5.2f, agent.destination.z, 2);
        agent.transform.position = agent.destination;
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(SpotState.SUCCESS, spot.GetSpotState());
        Assert.True(humanoid.IsDown());
        Assert.True(GameController.GetInstance().GetInputsController().IsHide(humanoid, new Vector3(0, 0, 10), Vector3.back));
    }

    /// <summary>
    /// The gated place differs only by coverConditions: the walk is plain, the player stays up and
    /// is seen from the same point.
    /// </summary>
    [Fact]
    public void WhereThePlaceForbidsCoverAClickOnTheFlaggedWallIsAPlainWalkInSight()
    {
        HumanoidMove humanoid = CoverWall(true);
        WalkSpot spot = Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        Assert.False(spot.IsCover());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.False(humanoid.IsDown());
        Assert.False(GameController.GetInstance().GetInputsController().IsHide(humanoid, new Vector3(0, 0, 10), Vector3.back));
    }
    /// <summary>A stone to pick up in view (after the key lever) whose throw aims at a bell beside it, the bell ringing its first sound event when hit.</summary>
    private static PickInteractive Stone(Camera camera, out TargetInteractive bell)
    {
        // The off-site lever comes first; then the bell 9 m ahead and 2 m to the right, and the
        // stone 6 m ahead, at different screen points.
        Lever(new Vector3(50, 0, 50));
        GameObject bellObject = Clickable("Bell", camera.transform.position + camera.transform.forward * 9 + camera.transform.right * 2, World.entry);
        bell = bellObject.AddComponent<TargetInteractive>();
        // The facts expect a hit to post this first sound event, tracked as (Play_bell, bell
        // object).
        bell.soundEvents = new[] { "Play_bell" };
        bell.oultineMesh = bellObject.AddComponent<MeshRenderer>();
        bell.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera() };
        bell.actions = new AbstractTargetInteractive.TargetAction[0];
        bell.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        bellObject.SetActive(true);
        GameObject stoneObject = Clickable("Stone", camera.transform.position + camera.transform.forward * 6, World.entry);
        PickInteractive stone = stoneObject.AddComponent<PickInteractive>();
        stone.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        stone.pickType = HumanoidPickType.THROW;
        stone.targets = new AbstractTargetInteractive[] { bell };
        stone.soundEvents = new string[0];
        stoneObject.SetActive(true);
        // Both are appended to the entry's interactives, stone then bell, before Init; the bell is
        // also resumed.
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(stone).Append(bell).ToArray();
        stone.Init();
        bell.Init();
        bell.Resume();
        return stone;
    }

    /// <summary>Clicks the stone, walks the player onto it and ends the pick-up clip.</summary>
    private static HumanoidMove PickUp(GameController gameController, Camera camera, PickInteractive stone)
    {
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, stone.transform.position);
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        // After arriving, frames run until the player is picking; StopAction on his animator then
        // ends the pick-up clip and a frame applies it.
        for (int i = 0; i < 300 && !humanoid.IsPicking(); i++)
        {
            StandInEngine.Frame();
        }
        humanoid.GetAnimator().StopAction();
        StandInEngine.Frame();
        return humanoid;
    }

    /// <summary>
    /// Throw fact: the bell's collider is off until the stone is picked, which turns it on; a click
    /// on the bell starts the throw, StopAction ends it and frames run until Play_bell is posted on
    /// the bell, after which the sound UI must be active with its Sound bool set.
    /// </summary>
    [Fact]
    public void APickedStoneThrownAtABellRingsItAndShowsTheNoiseRing()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        PickInteractive stone = Stone(camera, out TargetInteractive bell);
        Assert.False(bell.GetComponent<BoxCollider>().enabled);
        HumanoidMove humanoid = PickUp(gameController, camera, stone);
        World.AssertNoException();
        Assert.True(bell.GetComponent<BoxCollider>().enabled);
        ClickAt(camera, bell.transform.position);
        for (int i = 0; i < 300 && !humanoid.IsOnAction(); i++)
        {
            StandInEngine.Frame();
        }
        humanoid.GetAnimator().StopAction();
        for (int i = 0; i < 300 && !AkSoundEngine.postedEvents.Contains(("Play_bell", bell.gameObject)); i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.Contains(("Play_bell", bell.gameObject), AkSoundEngine.postedEvents);
        Assert.True(gameController.GetUIController().soundUI.gameObject.activeSelf);
        Assert.True(gameController.GetUIController().soundUI.GetComponent<Animator>().GetBool("Sound"));
    }

    /// <summary>
    /// Drop fact: with the stone held, a click on a floor 12 m ahead, beyond the bell's 9 m, hits
    /// no target; the player must stop picking, the bell's collider goes off again and the stone
    /// can be used once more.
    /// </summary>
    [Fact]
    public void AClickBesideTheTargetsWhileAimingDropsTheStone()
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        PickInteractive stone = Stone(camera, out TargetInteractive bell);
        BoxCollider floor = Floor(camera, 12);
        HumanoidMove humanoid = PickUp(gameController, camera, stone);
        Assert.True(humanoid.IsPicking());
        ClickAt(camera, floor.transform.position);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.False(humanoid.IsPicking());
        Assert.False(bell.GetComponent<BoxCollider>().enabled);
        Assert.True(stone.CanBeUsed(humanoid));
    }

    /// <summary>A new game whose entry holds a particle decor bursting every 2 s, with or without its loop sound.</summary>
    private static ParticulesDecors Particles(bool withSound)
    {
        // Same capture pattern; World.StartNewGame starts the game here, and the decor is the
        // entry's only decor animation.
        ParticulesDecors decor = null;
        World.onEntry = place =>
        {
            decor = World.Add<ParticulesDecors>(place);
            decor.gameObject.AddComponent<ParticleSystem>();
            // restartTime 2: the facts expect no burst at 1 s and a burst by 2.1 s.
            decor.restartTime = 2;
            if (withSound)
            {
                decor.gameObject.AddComponent<EventLoopSound>().playSoundEvent = "Play_fire";
            }
            place.GetComponent<Place>().decorsAnimations.values = new AbstractDecorsAnimation[] { decor };
        };
        try
        {
            World.StartNewGame();
            return decor;
        }
        finally
        {
            World.onEntry = null;
        }
    }

    /// <summary>
    /// Burst fact: the decor is active with Play_fire posted on it at start; after 1 s its
    /// particles are not playing, and after a further 1.1 s, 2.1 s in total and past the 2 s
    /// restart time, they are.
    /// </summary>
    [Fact]
    public void AParticleDecorShowsWithItsSoundAndBurstsAgainEveryRestartTime()
    {
        ParticulesDecors decor = Particles(true);
        ParticleSystem particles = decor.GetComponent<ParticleSystem>();
        Assert.True(decor.gameObject.activeSelf);
        Assert.Contains(("Play_fire", decor.gameObject), AkSoundEngine.postedEvents);
        StandInEngine.Frame(1);
        Assert.False(particles.isPlaying);
        StandInEngine.Frame(1.1f);
        World.AssertNoException();
        Assert.True(particles.isPlaying);
    }

    /// <summary>
    /// Without an EventLoopSound the decor must still burst by 2.1 s and post no event on its
    /// object.
    /// </summary>
    [Fact]
    public void AParticleDecorWithoutSoundStillBursts()
    {
        ParticulesDecors decor = Particles(false);
        StandInEngine.Frame(2.1f);
        World.AssertNoException();
        Assert.True(decor.GetComponent<ParticleSystem>().isPlaying);
        Assert.DoesNotContain(AkSoundEngine.postedEvents, e => e.gameObject == decor.gameObject);
    }

    /// <summary>
    /// Shine fact: the door lever gated on the key lever shows no shine while the key is at 0; once
    /// the key is forced to 1 the shine is active and holds a clone of the Shine template, named
    /// with Unity's (Clone) suffix.
    /// </summary>
    [Fact]
    public void ALeverShinesOnlyWhileItCanBeUsed()
    {
        ActionInteractive key = null, door = null;
        World.onEntry = place =>
        {
            // The template asset is set on the UI controller inside the hook, before the levers
            // exist.
            GameController.GetInstance().GetUIController().itemShineTemplate = StandInEngine.CreateAsset(() => new GameObject("Shine"));
            key = Lever(new Vector3(50, 0, 50), World.entry);
            door = Lever(new Vector3(4, 0, 6), World.entry);
            door.useConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = key, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
            door.itemShine = World.Add<ItemShineUI>(door.gameObject);
            door.itemShine.gameObject.AddComponent<Canvas>();
            door.itemShine.root = door.itemShine.transform;
        };
        try
        {
            Player(World.NewGame());
        }
        finally
        {
            World.onEntry = null;
        }
        // The frame after the game starts lets the shine be evaluated before the first check.
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.False(door.itemShine.gameObject.activeSelf);
        key.ForceState(1);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(door.itemShine.gameObject.activeSelf);
        Assert.Equal("Shine(Clone)", door.itemShine.root.GetChild(0).name);
    }

    /// <summary>A new game whose entry holds an in-game hint (1 s delay) shown while its lever is not pulled, with a mouse and a pad popup.</summary>
    private static TutorialElementUI Hint(out ActionInteractive lever)
    {
        TutorialElementUI hint = null;
        ActionInteractive hintLever = null;
        // The hook builds an inactive hint under the entry with mouse and pad popups, makes it the
        // only in-game tutorial, and adds a TutorialOperated with a 1 s delay whose open condition
        // is the lever at state 0, as the entry's only operated.
        World.onEntry = place =>
        {
            hint = World.Add<TutorialElementUI>(place);
            hint.gameObject.SetActive(false);
            hint.i18nTexts = new I18nText[0];
            hint.mousePopup = World.Child(hint.gameObject, "Mouse");
            hint.padPopup = World.Child(hint.gameObject, "Pad");
            GameController.GetInstance().GetUIController().ingameTutorials = new[] { hint };
            hintLever = Lever(new Vector3(50, 0, 50), World.entry);
            TutorialOperated tutorial = World.Add<TutorialOperated>(place);
            tutorial.timeToDisplay = 1;
            tutorial.soundEvents = new string[0];
            tutorial.openTutorialConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = hintLever, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 0 } };
            World.entry.allOperateds.values = new AbstractOperated[] { tutorial };
        };
        try
        {
            World.NewGame();
            lever = hintLever;
            return hint;
        }
        finally
        {
            World.onEntry = null;
        }
    }

    /// <summary>
    /// Delay fact: at 0.5 s the hint is hidden; at 1.1 s, past the 1 s delay, plus one frame, it
    /// shows with the mouse popup and not the pad one; forcing the lever to 1 breaks the open
    /// condition and hides it after a frame.
    /// </summary>
    [Fact]
    public void AnInGameHintShowsItsMousePopupAfterItsDelayAndHidesOnceItsLeverIsPulled()
    {
        TutorialElementUI hint = Hint(out ActionInteractive lever);
        StandInEngine.Frame(0.5f);
        Assert.False(hint.gameObject.activeSelf);
        StandInEngine.Frame(0.6f);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(hint.gameObject.activeSelf);
        Assert.True(hint.mousePopup.activeSelf);
        Assert.False(hint.padPopup.activeSelf);
        lever.ForceState(1);
        StandInEngine.Frame();
        Assert.False(hint.gameObject.activeSelf);
    }

    /// <summary>
    /// Camera fact: with the camera trigger Travelling set, 2 s and a frame pass, twice the delay,
    /// and the hint must stay hidden.
    /// </summary>
    [Fact]
    public void AnInGameHintWaitsWhileTheCameraPlaysAnAnimation()
    {
        TutorialElementUI hint = Hint(out _);
        GameController.GetInstance().GetCameraController().SetCameraTrigger("Travelling");
        StandInEngine.Frame(2);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.False(hint.gameObject.activeSelf);
    }

    /// <summary>A crate in view (after the key lever) on an 8 m rail of 3 notches, its box at notch 1, grabbed through a pull/push handle beside it; its sounds and move RTPC.</summary>
    private static PickInteractive Crate(Camera camera, out DragInteractive crate)
    {
        Lever(new Vector3(50, 0, 50));
        // The rail is the clickable 8 m wide box 9 m ahead; the draggable box starts at the rail's
        // center, at notch 1 of notches 0, 1 and 2.
        GameObject rail = Clickable("Crate", camera.transform.position + camera.transform.forward * 9, World.entry);
        rail.GetComponent<BoxCollider>().size = new Vector3(8, 1, 1);
        crate = rail.AddComponent<DragInteractive>();
        crate.dragableCollider = World.Child(rail, "Box").AddComponent<BoxCollider>();
        crate.dragableCollider.transform.position = rail.transform.position;
        crate.scale = 1;
        crate.width = 1;
        crate.nbState = 3;
        crate.initialState = 1;
        crate.moveCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        // Move speed, animation scale and RTPC scale all share 1; moveRTPC names the parameter
        // Drag samples.
        crate.moveSpeed = crate.speedAnimationScale = crate.moveRTPCSpeedScale = 1;
        crate.moveRTPC = "Crate_speed";
        // Sound event 0 is empty; the facts look for Play_crate_grab on grabbing and
        // Play_crate_idle as the last event after the move.
        crate.soundEvents = new[] { "", "Play_crate_idle", "Play_crate_grab" };
        crate.oultineMesh = World.Child(rail, "Outline").AddComponent<MeshRenderer>();
        crate.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera() };
        crate.actions = new AbstractTargetInteractive.TargetAction[0];
        rail.SetActive(true);
        GameObject handleObject = Clickable("Handle", camera.transform.position + camera.transform.forward * 6, World.entry);
        PickInteractive handle = handleObject.AddComponent<PickInteractive>();
        handle.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        handle.pickType = HumanoidPickType.PULL_PUSH;
        handle.targets = new AbstractTargetInteractive[] { crate };
        handle.soundEvents = new string[0];
        handleObject.SetActive(true);
        // Handle then crate are appended and inited; the crate is also resumed.
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(handle).Append(crate).ToArray();
        handle.Init();
        crate.Init();
        crate.Resume();
        return handle;
    }

    /// <summary>Grabs the crate, clicks the rail at an x offset from its box and runs frames while the player moves it.</summary>
    private static HumanoidMove Drag(float offset, out DragInteractive crate, out float peakRtpc)
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        PickInteractive handle = Crate(camera, out crate);
        HumanoidMove humanoid = PickUp(gameController, camera, handle);
        // The click is offset in x from the box and lifted 0.5 m; frames then run until the player
        // is anchored to the box, and again while he stays anchored, keeping the highest
        // Crate_speed RTPC seen on the crate.
        ClickAt(camera, crate.dragableCollider.transform.position + new Vector3(offset, 0.5f, 0));
        peakRtpc = 0;
        for (int i = 0; i < 300 && !humanoid.HasAnchor(); i++)
        {
            StandInEngine.Frame();
        }
        // While anchored, the player must be parented to the box's transform, so he moves with it.
        Assert.Same(crate.dragableCollider.transform, humanoid.transform.parent);
        for (int i = 0; i < 300 && humanoid.HasAnchor(); i++)
        {
            StandInEngine.Frame();
            peakRtpc = Mathf.Max(peakRtpc, AkSoundEngine.rtpcValues[("Crate_speed", crate.gameObject)]);
        }
        World.AssertNoException();
        return humanoid;
    }

    /// <summary>
    /// Drag fact with offset +1.6: the crate must move one notch, from 1 to 0, its box ending 1 m
    /// past the rail's center in x; the RTPC rose above 0 during the move and is 0 after, the grab
    /// sound was posted, idle is the crate's last event, and the player is released and unparented.
    /// </summary>
    [Fact]
    public void AGrabbedCrateMovesOneNotchTowardTheClickCarryingThePlayerWithItsSoundsThenReleasesHim()
    {
        HumanoidMove humanoid = Drag(1.6f, out DragInteractive crate, out float peakRtpc);
        Assert.Equal(0, crate.GetState());
        Assert.Equal(crate.GetComponent<BoxCollider>().transform.position.x + 1, crate.dragableCollider.transform.position.x, 2);
        Assert.True(peakRtpc > 0);
        Assert.Equal(0, AkSoundEngine.rtpcValues[("Crate_speed", crate.gameObject)]);
        Assert.Contains(("Play_crate_grab", crate.gameObject), AkSoundEngine.postedEvents);
        Assert.Equal("Play_crate_idle", AkSoundEngine.postedEvents.Last(e => e.gameObject == crate.gameObject).name);
        Assert.False(humanoid.HasAnchor());
        Assert.NotSame(crate.dragableCollider.transform, humanoid.transform.parent);
    }

    /// <summary>
    /// With offset -3.6 the crate must stop at the last notch, state 2, its box 1 m below the
    /// rail's center in x.
    /// </summary>
    [Fact]
    public void ACrateDraggedPastTheEndOfItsRailStopsAtTheLastNotch()
    {
        Drag(-3.6f, out DragInteractive crate, out _);
        Assert.Equal(2, crate.GetState());
        Assert.Equal(crate.GetComponent<BoxCollider>().transform.position.x - 1, crate.dragableCollider.transform.position.x, 2);
    }

    /// <summary>The mouse resting a frame over a lever in view (gated on a key lever when asked), with the action cursor its own texture.</summary>
    private static Texture2D HoverLever(bool gated)
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        ActionInteractive key = Lever(new Vector3(50, 0, 50));
        ActionInteractive lever = Lever(camera.transform.position + camera.transform.forward * 6);
        // The gated case adds a use condition on the off-site key lever at state 1, which stays at
        // 0.
        if (gated)
        {
            lever.useConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = key, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        }
        Player(gameController);
        // A fresh 32 by 32 texture as the action cursor lets the facts compare Cursor.texture by
        // reference.
        gameController.cursors.actionCursor = new Cursors.CursorTexture { cursorTexture = new Texture2D(32, 32, TextureFormat.ARGB32, false) };
        Input.mousePosition = camera.WorldToScreenPoint(lever.transform.position);
        // Two frames run with the pointer over the lever before the cursor is read.
        StandInEngine.Frame();
        StandInEngine.Frame();
        World.AssertNoException();
        return gameController.cursors.actionCursor.cursorTexture;
    }

    [Fact]
    public void TheMouseOverALeverShowsTheActionCursor()
    {
        // The cursor must be the exact action texture returned.
        Assert.Same(HoverLever(false), Cursor.texture);
    }

    [Fact]
    public void TheMouseOverALeverThatCannotBeUsedKeepsTheMoveCursor()
    {
        HoverLever(true);
        // An unusable lever leaves the move cursor's texture in place.
        Assert.Same(GameController.GetInstance().cursors.moveCursor.cursorTexture, Cursor.texture);
    }

    /// <summary>A new game whose entry holds a gate played as a cinematic once its lever is pulled; the lever is pulled.</summary>
    private static Operated Gate()
    {
        Operated gate = null;
        // The hook adds a lever and an Operated gate with an Animator, set to launch a cinematic,
        // whose only condition takes it to state 1 when the lever is at 1 through the transition 0
        // to 1 with clip Open; the gate is the entry's only operated.
        World.onEntry = place =>
        {
            ActionInteractive lever = Lever(new Vector3(50, 0, 50), World.entry);
            gate = World.Add<Operated>(place, "Gate");
            gate.gameObject.AddComponent<Animator>();
            gate.soundEvents = new string[0];
            gate.launchCinematic = true;
            gate.initAnimation = Operated.OperatedInitAnimation.ANIMATION_WITHOUT_ACTION;
            gate.conditions = new[] { new AbstractInteractiveState.OperatedCondition { targetState = 1, operations = new[] { new AbstractInteractiveState.OperatedOperation { associated = lever, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } } } };
            gate.transitions = new[] { new AbstractInteractiveState.OperatedTransition { initalState = 0, finalState = 1, clipName = "Open", loopClipName = "" } };
            World.entry.allOperateds.values = new AbstractOperated[] { gate };
        };
        try
        {
            Player(World.NewGame());
        }
        finally
        {
            World.onEntry = null;
        }
        ((ActionInteractive)World.entry.allInteractives.values[0]).ForceState(1);
        StandInEngine.Frame();
        StandInEngine.Frame();
        World.AssertNoException();
        return gate;
    }

    /// <summary>
    /// Letterbox fact: the first OnAnimationEnd marks the letterbox as slid in; stopping the gate's
    /// action then sets Stop, and a second OnAnimationEnd, for the slide out, ends the cinematic
    /// and hides the letterbox.
    /// </summary>
    [Fact]
    public void ACinematicOperatedShowsTheLetterboxUntilItsClipEnds()
    {
        Operated gate = Gate();
        CinematicUI letterbox = GameController.GetInstance().GetUIController().cinematicUI;
        Assert.True(gate.IsCinematic());
        Assert.True(letterbox.gameObject.activeSelf);
        letterbox.OnAnimationEnd();
        gate.StopAction();
        StandInEngine.Frame();
        Assert.True(letterbox.GetComponent<Animator>().GetBool("Stop"));
        letterbox.OnAnimationEnd();
        World.AssertNoException();
        Assert.False(letterbox.IsCinematic());
        Assert.False(letterbox.gameObject.activeSelf);
    }

    /// <summary>
    /// Order fact: stopping the gate before the first OnAnimationEnd must not set Stop yet; the
    /// letterbox stays in cinematic and sets Stop only on the frame after its slide-in ends.
    /// </summary>
    [Fact]
    public void ACinematicEndingBeforeTheLetterboxHasSlidInLeavesItUntilThen()
    {
        Operated gate = Gate();
        CinematicUI letterbox = GameController.GetInstance().GetUIController().cinematicUI;
        gate.StopAction();
        StandInEngine.Frame();
        Assert.False(letterbox.GetComponent<Animator>().GetBool("Stop"));
        Assert.True(letterbox.IsCinematic());
        letterbox.OnAnimationEnd();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(letterbox.GetComponent<Animator>().GetBool("Stop"));
    }

    /// <summary>A look in view holding an inscription of Devots runes 3 (annotated "eau") and 4 on a rune just before it; the mouse rests on the rune after clicking the look if asked.</summary>
    private static ToolTipUI HoverRune(bool looked)
    {
        GameController gameController = World.NewGame();
        Camera camera = World.InView(gameController);
        Lever(new Vector3(50, 0, 50));
        GameObject gameObject = Clickable("Look", camera.transform.position + camera.transform.forward * 6, World.entry);
        LookInteractive look = gameObject.AddComponent<LookInteractive>();
        look.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        look.soundEvents = new string[0];
        // The look holds one rune object 1 m nearer the camera than itself, on the same clickable
        // layer with its own collider, carrying an inscription of Devots runes 3 and 4.
        GameObject runeObject = World.Child(gameObject, "Rune");
        runeObject.transform.position = gameObject.transform.position - camera.transform.forward;
        runeObject.layer = gameObject.layer;
        runeObject.AddComponent<BoxCollider>();
        LookRune rune = runeObject.AddComponent<LookRune>();
        rune.inscription = ScriptableObject.CreateInstance<Inscription>();
        rune.inscription.inscription = new SpeechLine { runes = new[] { 3, 4 }, i18n = World.Entry("water"), language = LanguageType.DEVOTS };
        look.runes = new[] { rune };
        gameObject.SetActive(true);
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(look).ToArray();
        look.Init();
        // Rune 3 gets a player annotation and rune 4 none, so the tooltip shows one annotation and
        // one notFoundRuneText.
        gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS).GetRuneData(3).SetAnnotation("eau");
        ToolTipUI toolTip = gameController.GetUIController().toolTipUI;
        toolTip.notFoundRuneText = "?";
        gameController.cursors.runesCursor = new Cursors.CursorTexture { cursorTexture = new Texture2D(32, 32, TextureFormat.ARGB32, false) };
        HumanoidMove humanoid = Player(gameController);
        // When looked, the look is clicked 0.4 m to the right of its center and frames run until
        // it leaves state NEW.
        if (looked)
        {
            ClickAt(camera, look.transform.position + camera.transform.right * 0.4f);
            NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
            agent.transform.position = agent.destination;
            for (int i = 0; i < 300 && look.GetState() == (int)LookInteractive.InteractiveState.NEW; i++)
            {
                StandInEngine.Frame();
            }
        }
        // The pointer then rests on the rune for two frames before the tooltip is returned.
        Input.mousePosition = camera.WorldToScreenPoint(runeObject.transform.position);
        StandInEngine.Frame();
        StandInEngine.Frame();
        World.AssertNoException();
        return toolTip;
    }

    /// <summary>
    /// Tooltip fact: rune 3's annotation appears upper-cased with a trailing space, rune 4 falls
    /// back to the question mark, and the cursor is the runes texture.
    /// </summary>
    [Fact]
    public void TheMouseOnALookedRuneShowsItsTooltipWithThePlayersAnnotationAndTheRuneCursor()
    {
        ToolTipUI toolTip = HoverRune(true);
        Assert.True(toolTip.gameObject.activeSelf);
        Assert.Equal(new[] { "EAU ", "?" }, toolTip.GetComponentsInChildren<ToolTipTextUI>().Select(t => t.text.text));
        Assert.Same(GameController.GetInstance().cursors.runesCursor.cursorTexture, Cursor.texture);
    }

    /// <summary>
    /// Without the look having been used, the same hover shows no tooltip.
    /// </summary>
    [Fact]
    public void TheMouseOnARuneOfALookNotYetUsedShowsNoTooltip()
    {
        Assert.False(HoverRune(false).gameObject.activeSelf);
    }

    /// <summary>A new game whose journal opens (on a revealed devot page of glyphs 0 and 1 if asked, with the journal key otherwise, glyph 9 annotated if asked) and runs a frame.</summary>
    private static TutorialUI OpenedJournal(bool page, bool annotated = false)
    {
        GameController gameController = World.StartNewGame();
        LanguageData devots = gameController.GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        // Runes 0, 1 and 2 are added to the Devots data before the journal opens; glyph 9,
        // annotated only when asked, is not among them.
        devots.AddRunes(new[] { 0, 1, 2 });
        if (annotated)
        {
            devots.GetRuneData(9).SetAnnotation("eau");
        }
        if (page)
        {
            // With a page, revealing page 0 is what opens the journal; without one, a frame and
            // the Space key do.
            devots.RevelePage(0, false, false, true);
        }
        else
        {
            StandInEngine.Frame();
            World.PressKey(KeyCode.Space);
        }
        Journal journal = gameController.GetJournal();
        // EndAnimation is raised after each frame, up to 10, until the journal is opened.
        for (int i = 0; i < 10 && !journal.IsOpened(); i++)
        {
            StandInEngine.Frame();
            journal.EndAnimation();
        }
        // The add-rune animation of each of the three added runes' keys is then ended, and a last
        // frame runs.
        for (int i = 0; i < 3; i++)
        {
            journal.devotLanguage.keys[i].EndAddRuneAnimation();
        }
        StandInEngine.Frame();
        World.AssertNoException();
        return gameController.GetUIController().tutorialUI;
    }

    /// <summary>
    /// Tutorial fact: with page 0 revealed the wait hint shows; putting runes 0 and 1 into its
    /// first two slots hides it, and after both keys' valid animations end and a frame, the
    /// after-valid hint shows.
    /// </summary>
    [Fact]
    public void TheJournalTutorialAsksForTheFirstPageThenCongratulatesOnceItIsValid()
    {
        TutorialUI tutorial = OpenedJournal(true);
        Journal journal = GameController.GetInstance().GetJournal();
        Assert.True(tutorial.waitFirstValidTuto.gameObject.activeSelf);
        JournalSlotUI[] slots = journal.devotLanguage.pages[0].GetPageSlots();
        LanguageData devots = GameController.GetInstance().GetLanguageController().GetLanguageData(LanguageType.DEVOTS);
        slots[0].Select(devots.GetRuneData(0), true);
        slots[1].Select(devots.GetRuneData(1), true);
        Assert.False(tutorial.waitFirstValidTuto.gameObject.activeSelf);
        journal.devotLanguage.keys[0].OnEndValidAnimation();
        journal.devotLanguage.keys[1].OnEndValidAnimation();
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(tutorial.afterFirstValidTuto.gameObject.activeSelf);
    }

    /// <summary>
    /// Two games in one fact: the no-journal hint shows on a plain opening and stays hidden when
    /// glyph 9 is annotated.
    /// </summary>
    [Fact]
    public void TheJournalOpenedWithoutAPageShowsTheFirstHintUnlessAGlyphOfTheTutorialIsAnnotated()
    {
        Assert.True(OpenedJournal(false).noJournalTuto.gameObject.activeSelf);
        Assert.False(OpenedJournal(false, true).noJournalTuto.gameObject.activeSelf);
    }
}

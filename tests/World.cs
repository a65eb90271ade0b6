/*
 * Builds in code the scenes and bundle templates that the game loads, and drives them as a player
 * would. BootTitle resets the engine, registers seven bundle builders and two scene builders with
 * StandInEngine, builds the main root inactive and runs frames until a GameController exists.
 * BootToRootMenu, PlayNewGame and EndBlink then push the menus and animations forward by raising
 * their events by hand. The static fields carry state between builders and callers: log is set on
 * each boot, fonts when the main menu builds, and entry when the entry scene builds. The hooks let
 * a caller edit a template before it starts.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The main scene's world as a Unity scene would hold it: PC platform, place controller, camera, title screen scene and the game controller's bundle.</summary>
public static class World
{
    /// <summary>
    /// The lowercased form names the scene's streaming-assets file, and the scene is the first
    /// abbaye definition, place 0.
    /// </summary>
    public const string ENTRY_SCENE = "A01_Entry";
    /// <summary>
    /// Set on each boot to the buffer Console writes to. It is null until the first boot, so
    /// AssertNoException needs a boot first.
    /// </summary>
    public static StringWriter log;
    /// <summary>
    /// Filled on each boot by BootTitle.
    /// </summary>
    public static PlaceController placeController;
    public static TitleScreen titleScreen;
    /// <summary>
    /// Assigned by BuildEntry whenever the entry scene is built, and overwritten by each later
    /// build. Puzzle, Host, InView and TouchTests read it.
    /// </summary>
    public static Place entry;
    /// <summary>
    /// Created at the start of BuildMainMenu. Text and the tooltip read whatever it holds at the
    /// moment of the call.
    /// </summary>
    public static FontDefinition fonts;
    /// <summary>Called with the main scene's root, then the entry place, before they start (a TestLauncher, a place's cinematic); kept until cleared.</summary>
    public static Action<GameObject> onMainScene, onEntry;
    /// <summary>Called with the journal bundle's template once built (more slots, pages or keys); kept until cleared.</summary>
    public static Action<Journal> onJournal;
    /// <summary>Called with the game controller's template once built (larger languages); kept until cleared.</summary>
    public static Action<GameController> onGameController;
    /// <summary>Called with the inventory bundle's template once built (more items); kept until cleared.</summary>
    public static Action<Inventory> onInventory;

    /// <summary>A new child object holding T.</summary>
    public static T Add<T>(GameObject parent, string name = null) where T : Component
    {
        // The child is named after T unless a name is given; for example, Add<Text>(root) makes a
        // child named Text.
        return Child(parent, name ?? typeof(T).Name).AddComponent<T>();
    }

    /// <summary>A new child object.</summary>
    public static GameObject Child(GameObject parent, string name)
    {
        GameObject gameObject = new GameObject(name);
        // SetParent keeps the new object's world position, so a child starts at the world origin
        // whatever its parent's position, and callers set its position afterwards.
        gameObject.transform.SetParent(parent.transform);
        return gameObject;
    }

    /// <summary>Builds the world and runs frames until the title's main menu waits for a button; the log is kept in World.log.</summary>
    public static GameController BootTitle()
    {
        // Reset comes first so that no object or sound record from a former boot survives. Console
        // output then goes to the fresh log that AssertNoException searches.
        Reset();
        log = new StringWriter();
        Console.SetOut(log);
        // A new GUID folder for each boot keeps the persistent data and streaming assets of one
        // boot separate from every other.
        string folder = Path.Combine(Path.GetTempPath(), "world", Guid.NewGuid().ToString("N"));
        Application.persistentDataPath = Path.Combine(folder, "persistent");
        Application.streamingAssetsPath = Path.Combine(folder, "StreamingAssets");
        // Each streaming-assets file is named by the lowercased scene name and holds that scene's
        // asset path.
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, "a00_titlescreen"), "Assets/Scenes/A00_TitleScreen.unity");
        File.WriteAllText(Path.Combine(Application.streamingAssetsPath, ENTRY_SCENE.ToLower()), "Assets/Scenes/" + ENTRY_SCENE + ".unity");
        // Seven bundles are registered by name, each with a template made by
        // StandInEngine.CreateAsset from one of the builders below.
        StandInEngine.AddBundleAsset("gamecontroller", "GameController", StandInEngine.CreateAsset(BuildGameController));
        StandInEngine.AddBundleAsset("journal", "Journal", StandInEngine.CreateAsset(BuildJournal));
        StandInEngine.AddBundleAsset("inventaire", "Inventaire", StandInEngine.CreateAsset(BuildInventory));
        StandInEngine.AddBundleAsset("terminal", "Terminal", StandInEngine.CreateAsset(BuildTerminal));
        StandInEngine.AddBundleAsset("visiocode", "Visiocode", StandInEngine.CreateAsset(BuildVisiocode));
        StandInEngine.AddBundleAsset("petskinloader", "PetSkinLoader", StandInEngine.CreateAsset(BuildPetSkinLoader));
        StandInEngine.AddBundleAsset("player", "Player", StandInEngine.CreateAsset(BuildPlayer));
        // The title scene and the entry scene are built by BuildTitleScreen and BuildEntry when
        // requested.
        StandInEngine.AddSceneBuilder(LevelDefinition.TITLE_SCENE_NAME, BuildTitleScreen);
        StandInEngine.AddSceneBuilder(ENTRY_SCENE, BuildEntry);

        GameObject root = new GameObject("Tour");
        // The root stays inactive until every field and the onMainScene hook are applied, so its
        // components start with the final setup.
        root.SetActive(false);
        Add<PCPlateform>(root);
        placeController = Add<PlaceController>(root);
        LevelDefinition levels = ScriptableObject.CreateInstance<LevelDefinition>();
        // The five other levels share one empty array. The abbaye holds the entry as place 0 and
        // A02_Terminal as place 1.
        levels.fortPlaces = levels.jardinPlaces = levels.fabriquePlaces = levels.exilPlaces = levels.simulationPlaces = new PlaceDefinition[0];
        levels.abbayePlaces = new[] { Definition(ENTRY_SCENE), Definition("A02_Terminal") };
        levels.abbayeColors = ScriptableObject.CreateInstance<LevelColors>();
        // One 4×4 texture is the abbaye's only skybox.
        levels.abbayeColors.skyboxes = new Texture[] { new Texture2D(4, 4, TextureFormat.ARGB32, false) };
        placeController.levelDefinition = levels;
        CameraController cameraController = placeController.cameraController = Add<CameraController>(root, "Camera");
        GameObject camera = cameraController.gameObject;
        // The camera object carries the camera itself, an Animator and each post effect, each
        // effect with its own new material.
        cameraController.cam = camera.AddComponent<Camera>();
        camera.AddComponent<Animator>();
        camera.AddComponent<BlurEffect>().blurMaterial = new Material();
        camera.AddComponent<EdgeDetect>().edgeDetectMaterial = new Material();
        camera.AddComponent<ColorEffect>().colorMaterial = new Material();
        camera.AddComponent<BloomEffect>().bloomMaterial = new Material();
        camera.AddComponent<UnityEngine.Rendering.PostProcessing.PostProcessLayer>();
        camera.AddComponent<JournalScreenShooter>();
        cameraController.hatchingEffect = camera.AddComponent<HatchingEffect>();
        cameraController.hatchingEffect.hatchingMaterial = new Material();
        cameraController.opaqueHatchingEffect = camera.AddComponent<OpaqueHatchingEffect>();
        cameraController.opaqueHatchingEffect.hatchingMaterial = new Material();
        Add<UnityEngine.EventSystems.EventSystem>(root);
        // The hook sees the complete root before activation; TouchTests uses it to swap the
        // platform.
        onMainScene?.Invoke(root);
        root.SetActive(true);
        // Up to 30 frames run until a GameController instance exists, and then one more frame runs
        // regardless. For example, an instance that appears on frame 5 stops the loop there, and
        // frame 6 still runs.
        for (int i = 0; i < 30 && GameController.GetInstance() == null; i++)
        {
            StandInEngine.Frame();
        }
        StandInEngine.Frame();
        // A boot that never made a GameController throws with the whole log, so the failure shows
        // what loading wrote.
        if (GameController.GetInstance() == null)
        {
            throw new Exception("The title did not boot:\n" + log);
        }
        // Even a successful boot fails here if the player loop logged an exception along the way.
        AssertNoException();
        return GameController.GetInstance();
    }

    /// <summary>A fresh engine: StandInEngine.Reset, the post-effect masks and the Wwise records cleared.</summary>
    public static void Reset()
    {
        // The static Wwise records are lists and maps that other code appends to, so clearing them
        // makes counts and lookups start empty.
        StandInEngine.Reset();
        PostEffectMaskRenderer.RemoveAll();
        AkSoundEngine.postedEvents.Clear();
        AkSoundEngine.postedTriggers.Clear();
        AkSoundEngine.rtpcValues.Clear();
        AkSoundEngine.states.Clear();
        AkSoundEngine.switches.Clear();
        AkSoundEngine.registeredObjects.Clear();
    }

    /// <summary>The pad's records cleared for the next test: stick centred, the given buttons released, joysticks unplugged.</summary>
    public static void Unplug(Rewired.Player player, params string[] buttons)
    {
        // Centring both axes and releasing the named buttons leaves player 0 idle for whichever
        // test uses it next.
        player.SetAxis("AxisX", 0);
        player.SetAxis("AxisY", 0);
        foreach (string button in buttons)
        {
            player.SetButton(button, false);
        }
        player.controllers.Joysticks.Clear();
    }

    /// <summary>Fails with the log from the first exception that the player loop caught, if any.</summary>
    public static void AssertNoException()
    {
        // The search is for "Exception:", so it matches any logged exception type followed by a
        // colon. Everything from the first match to the end of the log becomes the failure
        // message.
        string text = log.ToString();
        int first = text.IndexOf("Exception:");
        if (first >= 0)
        {
            throw new Exception(text.Substring(first));
        }
    }

    /// <summary>The title's "press a button": Return is pressed for one frame.</summary>
    public static void PressButton()
    {
        PressKey(KeyCode.Return);
    }

    /// <summary>The main menu's swap animation runs to its end: its two events, as the animation calls them.</summary>
    public static void EndSwap()
    {
        // Swap, then StopAnimation, is the order in which the animation raises its two events, and
        // the frame after lets the menu react. This needs a booted GameController.
        MainMenuSwapper swapper = GameController.GetInstance().uiController.mainMenu.swapper;
        swapper.Swap();
        swapper.StopAnimation();
        StandInEngine.Frame();
    }

    /// <summary>A mouse click released over the button, then the button's own check.</summary>
    public static void Click(OverableUI button)
    {
        // The button is held for one frame and released the next, and only then is the button's
        // own CheckClick called.
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        Input.SetMouseButton(0, false);
        StandInEngine.Frame();
        button.CheckClick();
    }

    /// <summary>Boots the title and opens the root menu (the EULA accepted first, as a former run would have).</summary>
    public static GameController BootToRootMenu()
    {
        GameController gameController = BootTitle();
        // The pref is written before PressButton; EndSwap then finishes the swap into the root
        // menu.
        PlayerPrefs.SetInt("COS_EULA_LOCAL", 1);
        PressButton();
        EndSwap();
        return gameController;
    }

    /// <summary>From the root menu: save slot 1, new game, and the blink's animation events until the player stands at the entry portal.</summary>
    public static GameController StartNewGame()
    {
        return PlayNewGame(BootToRootMenu());
    }

    /// <summary>A new game started as StartNewGame does, the Wwise events and switches it posted cleared.</summary>
    public static GameController NewGame()
    {
        GameController gameController = StartNewGame();
        // Only posted events and switches are cleared. Triggers, RTPC values, states and
        // registered objects from the start remain.
        AkSoundEngine.postedEvents.Clear();
        AkSoundEngine.switches.Clear();
        return gameController;
    }

    /// <summary>The root menu's clicks to slot 1's new game, then the blink to its end.</summary>
    public static GameController PlayNewGame(GameController gameController)
    {
        MainMenu menu = gameController.uiController.mainMenu;
        // Each click is followed by EndSwap except the last one: continue leads to the blink,
        // which EndBlink finishes.
        Click(menu.rootMenu.playButton);
        EndSwap();
        Click(menu.selectSaveMenu.save1Button);
        EndSwap();
        Click(menu.playMenu.continueButton);
        EndBlink(gameController);
        return gameController;
    }

    /// <summary>After a new game's continue: the blink's animation events, frames between until the player is spawned.</summary>
    public static void EndBlink(GameController gameController)
    {
        // One frame after continue, the black-screen event is raised by hand. Up to 10 frames then
        // wait for a PlayerController, and the end event follows even if none appeared, so callers
        // that need the player must check for it.
        StandInEngine.Frame();
        gameController.uiController.cutoffUI.blinkUI.OnScreenBlack();
        for (int i = 0; i < 10 && gameController.GetPlayerController() == null; i++)
        {
            StandInEngine.Frame();
        }
        gameController.uiController.cutoffUI.blinkUI.OnAnimationEnd();
        StandInEngine.Frame();
    }

    /// <summary>The player's move settings as its prefab holds them.</summary>
    public static HumanoidMove PlayerMoves(GameController gameController)
    {
        // This needs a spawned player; before EndBlink, GetPlayerController can still be null.
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        humanoid.rotationSpeed = humanoid.iddleRotationSpeed = 720;
        humanoid.walkSpeed = humanoid.onStartSpeed = humanoid.onStopSpeed = 1.5f;
        humanoid.runSpeed = 3;
        // Both curves are one object, flat at 1 between the keys at -1 and 1, so walk/run and
        // cover moves evaluate to 1 in that range.
        humanoid.GetAnimator().walkRunCurve = humanoid.GetAnimator().coverDownMoveCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
        return humanoid;
    }

    /// <summary>The screen and the entry's camera zone framing as the game sets them, one frame run.</summary>
    public static Camera InView(GameController gameController)
    {
        // entry.zones.values[0] is the portal's camera zone, the only ZoneCamera that BuildEntry
        // adds. One frame runs with the new resolution and field of view before the camera is
        // returned.
        Screen.SetResolution(1920, 1080, true);
        entry.zones.values[0].cameraFov = 40;
        StandInEngine.Frame();
        return gameController.GetCameraController().GetCamera();
    }

    /// <summary>A two-state lever as a place's scene holds it, its collider on the clickable layer, out of the pad's radar, added to the place's interactives (not inited).</summary>
    public static ActionInteractive Lever(Place place, Vector3 position)
    {
        GameObject gameObject = Child(place.gameObject, "Lever");
        // The lever stays inactive until its collider, spot, states and pad info are set.
        gameObject.SetActive(false);
        gameObject.transform.position = position;
        // The OnlyCliquable layer is also what the coverage test colours blue.
        gameObject.layer = LayerMask.NameToLayer("OnlyCliquable");
        gameObject.AddComponent<BoxCollider>();
        ActionInteractive lever = gameObject.AddComponent<ActionInteractive>();
        lever.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        // Two states, each with no events, so using the lever only moves it from state 0 to state
        // 1, which TouchTests checks.
        lever.states = new[] { new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] }, new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] } };
        lever.soundEvents = new string[0];
        lever.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        gameObject.SetActive(true);
        // The array is rebuilt with the lever appended. allInteractives must already be set, which
        // Place() does.
        place.allInteractives.values = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(place.allInteractives.values, lever));
        return lever;
    }

    /// <summary>A key pressed for one frame.</summary>
    public static void PressKey(KeyCode key)
    {
        // The key is held for one frame and released for the next, as with Click.
        Input.SetKey(key, true);
        StandInEngine.Frame();
        Input.SetKey(key, false);
        StandInEngine.Frame();
    }

    private static void BuildTitleScreen()
    {
        GameObject gameObject = new GameObject("TitleScreen");
        // The title screen stays inactive until its zone and lists are set.
        gameObject.SetActive(false);
        titleScreen = gameObject.AddComponent<TitleScreen>();
        titleScreen.cameraZone = Add<ZoneCamera>(gameObject);
        // cameraZone is added before Place() so that the zone scan includes it. Place() accepts
        // the TitleScreen, which is therefore a Place.
        Place(titleScreen);
        titleScreen.beginPortalLoader = new PortalLoader();
        gameObject.SetActive(true);
    }

    private static PlaceDefinition Definition(string sceneName)
    {
        // Every list starts as an empty array, so a definition loads nothing extra, keeps nothing
        // alive and sets no default states.
        return new PlaceDefinition { sceneName = sceneName, placeToLoads = new PlaceId[0], placeToKeepAlive = new PlaceId[0], interactivesDefaultStates = new int[0] };
    }

    /// <summary>The lists a place's scan fills: its own portals and camera zones, nothing else.</summary>
    public static void Place(Place place)
    {
        // Only portals and zones are collected, from all children including inactive ones, so they
        // must be added before this call. Every other list starts empty.
        place.allOperateds = new UniqueSortList<AbstractOperated> { values = new AbstractOperated[0] };
        place.allInteractives = new UniqueSortList<AbstractStatefullInteractive> { values = new AbstractStatefullInteractive[0] };
        place.portals = new UniqueSortList<Portal> { values = place.GetComponentsInChildren<Portal>(true) };
        place.zones = new UniqueSortList<ZoneCamera> { values = place.GetComponentsInChildren<ZoneCamera>(true) };
        place.decorsAnimations = new UniqueSortList<AbstractDecorsAnimation> { values = new AbstractDecorsAnimation[0] };
        place.loopSounds = new UniqueSortList<AbstractLoopSound> { values = new AbstractLoopSound[0] };
        place.puzzles = new UniqueSortList<AbstractPuzzle> { values = new AbstractPuzzle[0] };
        place.padLookRunes = new PadLookRune[0];
        place.specificFloorSounds = new Place.SpecificFloorSound[0];
        place.placeToLoads = place.placeToKeepAlive = new PlaceId[0];
        place.edgeDetectMaterial = new Material();
        place.wind = ScriptableObject.CreateInstance<WindConfig>();
        place.wind.windSpeedCurve = place.wind.windForceCurve = new AnimationCurve();
        place.wind.loopTime = 10;
        // Every collected zone gets an empty animation trigger, for example the title's zone and
        // the entry portal's zone.
        foreach (ZoneCamera zone in place.zones.values)
        {
            zone.animationTrigger = "";
        }
    }

    /// <summary>The first place of a new game (abbaye 0): a camera zone and the entry portal 0.</summary>
    private static void BuildEntry()
    {
        GameObject gameObject = new GameObject("Entry");
        gameObject.SetActive(false);
        entry = gameObject.AddComponent<Place>();
        Portal portal = Add<Portal>(gameObject);
        // The portal stands at (3, 0, 4); the player starts a new game at this portal, which is
        // where the touch tests' camera frames from.
        portal.transform.position = new Vector3(3, 0, 4);
        portal.cameraZone = Add<ZoneCamera>(gameObject);
        portal.linkedPortalLoader = new PortalLoader();
        // The portal and the place share one empty array.
        portal.interactiveToForce = entry.interactiveToForce = new Portal.PortalActionInteractiveState[0];
        // Place() runs after the portal and its zone are added, so both are scanned.
        Place(entry);
        // The onEntry hook then sees the scanned place just before activation.
        onEntry?.Invoke(gameObject);
        gameObject.SetActive(true);
    }

    private static GameObject BuildPlayer()
    {
        PlayerController player = new GameObject("Player").AddComponent<PlayerController>();
        player.playerJournal = Add<PlayerJournal>(player.gameObject);
        // The tattoo gets no particles, and an Animator on its own object.
        player.tatoo = Add<PlayerTatoo>(player.gameObject);
        player.tatoo.tatooParticles = new ParticleSystem[0];
        player.tatoo.gameObject.AddComponent<Animator>();
        player.playerMainMesh = Add<SkinnedMeshRenderer>(player.gameObject);
        player.collisionTrigger = Child(player.gameObject, "CollisionTrigger").transform;
        HumanoidMove humanoid = Add<HumanoidMove>(player.gameObject);
        // The animator sits on a child of the humanoid's object, with its own Animator beside it,
        // and looks from its own transform.
        HumanoidAnimator animator = Add<HumanoidAnimator>(humanoid.gameObject);
        animator.gameObject.AddComponent<Animator>();
        animator.lookPivot = animator.transform;
        animator.footStepSound = new FootStepSound { footStepSoundEvents = new string[0] };
        return player.gameObject;
    }

    /// <summary>A PNJ of the place as a scene holds it (its steps, its detector if a guard, a devot skin from its bundle carrying the HumanoidMove and HumanoidAnimator, a clickable collider), then initialised, registered and resumed as the place does (by the place itself when built before it starts).</summary>
    public static PNJ Pnj(Place place, Vector3 position, params PNJ.PNJStep[] tasks)
    {
        // Without a detector the PNJ is a plain one.
        return Pnj(place, position, null, tasks);
    }

    /// <summary>A guard: a PNJ with its detector.</summary>
    public static PNJ Pnj(Place place, Vector3 position, PNJDetector detectorTemplate, params PNJ.PNJStep[] tasks)
    {
        // The devotskin bundle is registered on every call, before the PNJ is built.
        StandInEngine.AddBundleAsset("devotskin", "DevotSkin", StandInEngine.CreateAsset(BuildPnjSkin));
        GameObject gameObject = Child(place.gameObject, "PNJ");
        gameObject.SetActive(false);
        gameObject.transform.position = position;
        // The PNJ's object is on the clickable layer and carries a capsule collider.
        gameObject.layer = LayerMask.NameToLayer("OnlyCliquable");
        gameObject.AddComponent<CapsuleCollider>();
        PNJ pnj = gameObject.AddComponent<PNJ>();
        pnj.tasks = tasks;
        pnj.detectorTemplate = detectorTemplate;
        pnj.needAgent = true;
        pnj.moveSpeedsRate = 1;
        // The default spot has no limited camera zones and a 1.5-unit range for both target and
        // action.
        pnj.defaultSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), limitedCamera = new ZoneCamera[0], distanceTargetMax = 1.5f, distanceToActionMax = 1.5f };
        pnj.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        gameObject.SetActive(true);
        // The PNJ is appended to the place's interactives whether or not the place has started.
        place.allInteractives.values = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(place.allInteractives.values, pnj));
        // GetPnjs is null until the place has started. A PNJ built before that is left to the
        // place; a later one is inited, added and resumed here, in that order.
        if (place.GetPnjs() != null)
        {
            pnj.Init();
            place.AddPNJ(pnj);
            pnj.Resume();
        }
        return pnj;
    }

    /// <summary>A PNJ step standing at its spot, with its wait type, speech and transitions.</summary>
    public static PNJ.PNJStep PnjStep(AbstractInteractive targetSpot, PNJ.PNJWaitType waitType, Speech speech, params PNJ.PNJTransition[] transitions)
    {
        // Each step gets its own pad info with no distances.
        return new PNJ.PNJStep { targetSpot = targetSpot, waitType = waitType, speech = speech, transitions = transitions, padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] } };
    }

    /// <summary>
    /// The HumanoidMove, HumanoidAnimator and Animator all sit on the skin's root, unlike the
    /// player, whose animator is a child.
    /// </summary>
    public static GameObject BuildPnjSkin()
    {
        PNJSkin skin = new GameObject("DevotSkin").AddComponent<PNJSkin>();
        skin.meshDefs = new PNJSkin.GhostMatDef[0];
        skin.journalHiddenElements = new GameObject[0];
        Add<SkinnedMeshRenderer>(skin.gameObject);
        HumanoidMove humanoid = skin.gameObject.AddComponent<HumanoidMove>();
        humanoid.rotationSpeed = humanoid.iddleRotationSpeed = humanoid.coverIddleRotationSpeed = 720;
        humanoid.walkSpeed = humanoid.onStartSpeed = humanoid.onStopSpeed = 1.5f;
        humanoid.runSpeed = 3;
        // Acceleration and angular speed are both 8, and looks turn up to 90°.
        humanoid.acceleration = humanoid.angularSpeed = 8;
        humanoid.lookAngleMax = 90;
        humanoid.speechAnchorOffset = new Vector3(0, 2, 0);
        HumanoidAnimator animator = skin.gameObject.AddComponent<HumanoidAnimator>();
        skin.gameObject.AddComponent<Animator>();
        animator.lookPivot = animator.transform;
        // Both curves are one object, flat at 1 between -1 and 1, as in PlayerMoves.
        animator.walkRunCurve = animator.coverDownMoveCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
        animator.footStepSound = new FootStepSound { footStepSoundEvents = new string[0] };
        animator.soundEvents = new string[0];
        return skin.gameObject;
    }

    /// <summary>The pet skins bundle: one animated skin with its mesh.</summary>
    private static GameObject BuildPetSkinLoader()
    {
        PetSkinLoader loader = new GameObject("PetSkinLoader").AddComponent<PetSkinLoader>();
        PetSkin pet = Add<PetSkin>(loader.gameObject, "Pet");
        pet.animator = pet.gameObject.AddComponent<Animator>();
        // The loader holds one pet, whose only mesh sits on its own object.
        pet.meshes = new[] { pet.gameObject.AddComponent<SkinnedMeshRenderer>() };
        loader.pets = new[] { pet };
        return loader.gameObject;
    }

    private static GameObject BuildJournal()
    {
        Journal journal = new GameObject("Journal").AddComponent<Journal>();
        GameObject root = journal.gameObject;
        journal.canvas3D = root.AddComponent<Canvas>();
        // Roll gives each button an Over animator; the close button also gets its image.
        journal.closeButton = Roll<JournalCloseUI>(root);
        journal.closeButton.closeImg = journal.closeButton.gameObject.AddComponent<Image>();
        journal.quitButton = Roll<JournalQuitUI>(root);
        journal.prevPage = TurnPage(root);
        journal.nextPage = TurnPage(root);
        journal.prevRappel = Roll<JournalTurnRappelUI>(root);
        journal.nextRappel = Roll<JournalTurnRappelUI>(root);
        // Each of the five languages gets its own JournalLanguageUI, with empty keys and pages
        // until filled below.
        journal.devotLanguage = JournalLanguage(root, LanguageType.DEVOTS);
        journal.guerrierLanguage = JournalLanguage(root, LanguageType.GUERRIERS);
        journal.bardeLanguage = JournalLanguage(root, LanguageType.BARDES);
        journal.alchimisteLanguage = JournalLanguage(root, LanguageType.ALCHIMISTES);
        journal.reclusLanguage = JournalLanguage(root, LanguageType.RECLUS);
        journal.bulle = Bulle(Child(root, "Rappel"));
        journal.inscription = Bulle(Child(root, "Inscription"));
        journal.feedBack = Add<JournalAnnotationFeedback>(root);
        journal.feedBack.gameObject.AddComponent<Animator>();
        journal.pageSlotBoxTemplate = Add<JournalSlotBoxUI>(root);
        journal.keyValidHalo = Add<Animator>(root, "KeyValidHalo");
        // One object serves all seven tab pad fields.
        journal.ongletPadXbox = journal.ongletPadPS = journal.ongletPadSwitch = journal.ongletPadPrev = journal.ongletPadNext = journal.ongletPadPrevMask = journal.ongletPadNextMask = Child(root, "OngletPad");
        // One Image serves both tip fields.
        journal.bulleTips = journal.inscriptionTips = Add<Image>(root, "Tips");
        // Six empty sprite slots.
        journal.bulleTipsSprites = new Sprite[6];
        root.AddComponent<Animator>();
        journal.closeButton.gameObject.AddComponent<RectTransform>();
        journal.quitButton.quitImg = journal.quitButton.gameObject.AddComponent<Image>();
        journal.journalRoot = Child(root, "Root").transform;
        journal.journalLight = Add<Light>(root);
        journal.keyDrag = Add<JournalKeyDragUI>(root);
        journal.pnjRoot = Child(root, "Pnj").transform;
        // One Image serves six medallion and illustration fields.
        journal.pnjExilImg = journal.pnjMedaillon = journal.pnjMedaillonMask = journal.inscriptionMedaillonMask = journal.leftIllustration = journal.rightIllustration = Add<Image>(root);
        journal.inscriptionMedaillon = Add<RectTransform>(root).gameObject.AddComponent<RawImage>();
        journal.prevRappel.pictoImg = journal.nextRappel.pictoImg = Add<Image>(root);
        journal.journalZoneCamera = Add<ZoneCamera>(root);
        journal.journalZoneCamera.cameraPosition = new Vector3(0, 0, -10);
        journal.journalZoneCamera.cameraFov = 60;
        JournalPadTips tips = journal.journalPadTips = Add<JournalPadTips>(root);
        tips.assignPicto = tips.assignButton = tips.annotationPicto = tips.annotationButton = tips.deletePicto = tips.deleteButton = Add<Image>(root);
        tips.assignIndics = tips.annotationIndics = tips.deleteIndics = new Sprite[6];
        journal.edgeJournal = new Material();
        // Only the devot language gets keys and a page: three keys for runes 0, 1 and 2, laid out
        // as 3 lines of 1.
        JournalLanguageUI devot = journal.devotLanguage;
        devot.keys = new JournalKeyUI[3];
        devot.nbLine = 3;
        devot.nbRaw = 1;
        for (int i = 0; i < devot.keys.Length; i++)
        {
            devot.keys[i] = Key(devot, i);
        }
        JournalHalfPageUI half = Add<JournalHalfPageUI>(devot.gameObject);
        // The left half page holds slots waiting for runes 0 and 1.
        half.pageSlots = new[] { Slot(half.gameObject, 0), Slot(half.gameObject, 1) };
        half.additionnalPageRunes = new JournalLookRune[0];
        devot.pages = new[] { new JournalLanguageUI.JournalPage { leftPage = half } };
        // The hook runs last, once the whole template is built.
        onJournal?.Invoke(journal);
        return root;
    }

    private static GameObject BuildInventory()
    {
        Inventory inventory = new GameObject("Inventaire").AddComponent<Inventory>();
        GameObject root = inventory.gameObject;
        // The inventory's canvas, animator and zone camera sit on its root.
        inventory.canvas3D = root.AddComponent<Canvas>();
        inventory.closeButton = Roll<InventoryCloseUI>(root);
        inventory.closeButton.closeImg = inventory.closeButton.gameObject.AddComponent<Image>();
        inventory.quitButton = Roll<InventoryQuitUI>(root);
        inventory.combineButton = Roll<InventoryCombineUI>(root);
        inventory.combineButton.closeImg = inventory.combineButton.gameObject.AddComponent<Image>();
        inventory.prevPage = ChangeItem(root);
        inventory.nextPage = ChangeItem(root);
        // The zoom manager's item template comes from Item.
        inventory.itemManager = new InventoryItemZoomManager { itemTemplate = Item(root) };
        ItemZoom key = Add<ItemZoom>(root);
        key.itemRotationPivot = key.transform;
        key.lookRunes = new InventoryLookRune[0];
        // The only item is one ItemZoom, rotating around its own transform and with no look runes.
        inventory.items = new[] { key };
        root.AddComponent<Animator>();
        inventory.zoneCamera = Add<ZoneCamera>(root);
        inventory.edgeInventory = new Material();
        inventory.combine = Child(root, "Combine");
        inventory.combineIndic = Add<Image>(root);
        inventory.indics = new Sprite[6];
        // The quit image and the combine collider share one Image.
        inventory.quitButton.quitImg = inventory.combineButton.colliderImg = Add<Image>(root);
        onInventory?.Invoke(inventory);
        return root;
    }

    /// <summary>
    /// Each item is a roll button with its image, animator, pulse image and Focus animator.
    /// </summary>
    private static InventoryItemUI Item(GameObject parent)
    {
        InventoryItemUI item = Roll<InventoryItemUI>(parent);
        item.itemImg = item.gameObject.AddComponent<Image>();
        item.itemAnimator = item.gameObject.AddComponent<Animator>();
        item.pulseImg = Add<Image>(item.gameObject);
        item.focusAnimator = Add<Animator>(item.gameObject, "Focus");
        return item;
    }

    private static JournalTurnPageUI TurnPage(GameObject parent)
    {
        JournalTurnPageUI page = Roll<JournalTurnPageUI>(parent);
        page.buttonImg = page.gameObject.AddComponent<Image>();
        page.indicImg = Add<Image>(page.gameObject);
        // Three empty indicator sprite slots.
        page.indics = new Sprite[3];
        return page;
    }

    private static InventoryChangeItemUI ChangeItem(GameObject parent)
    {
        // Built the same way as TurnPage, for the inventory's item buttons.
        InventoryChangeItemUI page = Roll<InventoryChangeItemUI>(parent);
        page.buttonImg = page.gameObject.AddComponent<Image>();
        page.indicImg = Add<Image>(page.gameObject);
        page.indics = new Sprite[3];
        return page;
    }

    /// <summary>
    /// Every array starts empty, so a language the journal never fills still has keys and pages to
    /// iterate.
    /// </summary>
    private static JournalLanguageUI JournalLanguage(GameObject parent, LanguageType language)
    {
        JournalLanguageUI languageUI = Add<JournalLanguageUI>(parent);
        languageUI.language = language;
        languageUI.keys = new JournalKeyUI[0];
        languageUI.pages = new JournalLanguageUI.JournalPage[0];
        languageUI.availablePages = new JournalLanguageUI.JournalPage[0];
        languageUI.ongletLeft = Onglet(languageUI.gameObject);
        languageUI.ongletRight = Onglet(languageUI.gameObject);
        languageUI.ongletActive = Onglet(languageUI.gameObject);
        return languageUI;
    }

    private static JournalLanguageUI.JournalOnglet Onglet(GameObject parent)
    {
        // Each tab gets new 3D and UI children, an animator and two images.
        return new JournalLanguageUI.JournalOnglet { onglet3D = Child(parent, "Onglet3D").transform, ongletUI = Child(parent, "OngletUI").transform, ongletAnimator = Add<Animator>(parent), ongletImg = Add<Image>(parent), ongletMaskImg = Add<Image>(parent) };
    }

    /// <summary>A puzzle of the entry place zooming on its own object, with its sound events.</summary>
    public static T Puzzle<T>(params string[] sounds) where T : AbstractPuzzle
    {
        // This needs entry to have been built. The puzzle zooms on its own transform.
        T puzzle = Add<T>(entry.gameObject);
        puzzle.puzzleZoomRoot = puzzle.transform;
        puzzle.soundEvents = sounds;
        return puzzle;
    }

    /// <summary>A look interactive on the puzzle's object hosting it as the entry place's next puzzle, as a scene would; inited.</summary>
    public static LookInteractive Host(AbstractPuzzle puzzle, AbstractInteractive result = null)
    {
        // The puzzle is appended to the entry's puzzle list before the loader is set.
        entry.puzzles.values = System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Append(entry.puzzles.values, puzzle));
        LookInteractive look = puzzle.gameObject.AddComponent<LookInteractive>();
        look.hasPuzzle = true;
        // puzzleId is the puzzle's index after the append, so the first hosted puzzle gets 0 and
        // the next one 1. Level ABBAYE, place 0, is the entry, the first abbaye definition.
        look.puzzleLoader = new PuzzleLoader { level = LevelType.ABBAYE, placeId = 0, puzzleId = entry.puzzles.values.Length - 1 };
        look.puzzleResult = result;
        look.runes = new LookRune[0];
        // The look interactive and the puzzle share the same sound array.
        look.soundEvents = puzzle.soundEvents;
        look.Init();
        return look;
    }

    /// <summary>A journal key of the language for its rune, as the journal bundle holds it.</summary>
    public static JournalKeyUI Key(JournalLanguageUI language, int runeId)
    {
        // The key's rune image is a child, and its Animator sits on the key itself.
        JournalKeyUI key = Roll<JournalKeyUI>(language.gameObject);
        key.runeId = runeId;
        key.runeImg = Add<Image>(key.gameObject);
        key.gameObject.AddComponent<Animator>();
        return key;
    }

    /// <summary>A devot page slot waiting for the given glyph.</summary>
    public static JournalSlotUI Slot(GameObject parent, int runeId)
    {
        // The slot's Over animator is a child; its own Animator and slot image sit on the slot.
        JournalSlotUI slot = Add<JournalSlotUI>(parent);
        slot.runeId = runeId;
        slot.language = LanguageType.DEVOTS;
        slot.gameObject.AddComponent<Animator>();
        slot.overAnimator = Add<Animator>(slot.gameObject, "Over");
        slot.slotImg = slot.gameObject.AddComponent<Image>();
        slot.runeAssignImg = Add<Image>(slot.gameObject);
        slot.runeValidImg = Add<Image>(slot.gameObject);
        return slot;
    }

    private static GameObject BuildTerminal()
    {
        TerminalUI terminal = new GameObject("Terminal").AddComponent<TerminalUI>();
        GameObject root = terminal.gameObject;
        // The navigation has three tabs: travel, status and link.
        TerminalNavigationUI navigation = terminal.terminalNavigationUI = Add<TerminalNavigationUI>(root);
        navigation.travelButton = Onglet(navigation.gameObject, TerminalUI.TerminalOngletType.TRAVEL);
        navigation.statusButton = Onglet(navigation.gameObject, TerminalUI.TerminalOngletType.STATUS);
        navigation.linkButton = Onglet(navigation.gameObject, TerminalUI.TerminalOngletType.LINK);
        // The number root and both pad masks are one object.
        navigation.numeroRoot = navigation.ongletPadPrevMask = navigation.ongletPadNextMask = Child(navigation.gameObject, "Numero");
        navigation.numeroImg = navigation.gameObject.AddComponent<Image>();
        navigation.numeroSprites = new Sprite[2];
        navigation.prevMenu = Add<Image>(navigation.gameObject);
        navigation.nextMenu = Add<Image>(navigation.gameObject);
        // The prev and next menus share one array of five empty sprites.
        navigation.prevMenuSprites = navigation.nextMenuSprites = new Sprite[5];
        terminal.terminalStatusUI = Add<TerminalStatusUI>(root);
        terminal.terminalStatusUI.links = new TerminalStatusLinkUI[0];
        terminal.terminalStatusUI.prisme = Add<TerminalStatusPrismeUI>(terminal.terminalStatusUI.gameObject);
        terminal.terminalStatusUI.prisme.prismeAnimator = terminal.terminalStatusUI.prisme.gameObject.AddComponent<Animator>();
        terminal.terminalTravelUI = Add<TerminalTravelUI>(root);
        // Two travel buttons, each built by Travel with its own definition.
        terminal.terminalTravelUI.travelButtons = new[] { Travel(terminal.terminalTravelUI.gameObject), Travel(terminal.terminalTravelUI.gameObject) };
        terminal.terminalTravelUI.travelSpecialistDoors = new TerminalTravelSpecialistDoorUI[0];
        terminal.terminalLinkUI = Add<TerminalLinkUI>(root);
        // The link screen has one bubble on each side and no PNJ links.
        terminal.terminalLinkUI.bullesLeft = new[] { TerminalBulle(terminal.terminalLinkUI.gameObject) };
        terminal.terminalLinkUI.bullesRight = new[] { TerminalBulle(terminal.terminalLinkUI.gameObject) };
        terminal.terminalLinkUI.pnjsLinks = new TerminalLinkPnjsUI[0];
        terminal.terminalLinkUI.parasites = Child(terminal.terminalLinkUI.gameObject, "Parasites");
        terminal.terminalTransitionUI = Add<TerminalTransitionUI>(root);
        terminal.terminalTransitionUI.gameObject.AddComponent<Animator>();
        // fond and fx are one object.
        terminal.fond = terminal.fx = Child(root, "Fond");
        terminal.fade = Add<Animator>(root, "Fade");
        terminal.canvas = root.AddComponent<Canvas>();
        return root;
    }

    /// <summary>A travel button to a terminal in the unloaded abbaye 1 (its interactive 0, reached by its portal 0).</summary>
    private static TerminalTravelButtonUI Travel(GameObject parent)
    {
        // terminalLoader and endStateLoader are one object. Place 1 is A02_Terminal, the second
        // abbaye definition.
        TerminalTravelButtonUI travel = Roll<TerminalTravelButtonUI>(parent);
        travel.buttonImg = travel.gameObject.AddComponent<Image>();
        travel.here = Add<Image>(travel.gameObject);
        travel.terminalTarget = ScriptableObject.CreateInstance<TerminalDefinition>();
        travel.terminalTarget.terminalLoader = travel.terminalTarget.endStateLoader = new AbstractInteractiveLoader { placeId = 1 };
        travel.terminalTarget.portal = new PortalLoader { placeId = 1 };
        travel.terminalTarget.speechs = new TerminalDefinition.TerminalSpeech[0];
        return travel;
    }

    private static TerminalBulleUI TerminalBulle(GameObject parent)
    {
        // The bubble holds templates for white and black runes, its images and its validator.
        TerminalBulleUI bulle = Add<TerminalBulleUI>(parent);
        GameObject gameObject = bulle.gameObject;
        bulle.whiteRuneTemplate = Add<TerminalWhiteRuneUI>(gameObject);
        bulle.whiteRuneTemplate.runeImg = bulle.whiteRuneTemplate.gameObject.AddComponent<Image>();
        TerminalBlackRuneUI black = bulle.blackRuneTemplate = Add<TerminalBlackRuneUI>(gameObject);
        // One Image backs all six black-rune image fields.
        black.backImg = black.cornerImg = black.runeImg = black.emptyImg = black.validBackImg = black.validCornerImg = Add<Image>(black.gameObject);
        black.cursor = Add<Animator>(black.gameObject, "Cursor");
        // Another single Image backs five bubble fields.
        bulle.pointe = bulle.trait = bulle.leftBarde = bulle.rightBarde = bulle.validateurImg = Add<Image>(gameObject);
        bulle.trad = Add<BulleTradUI>(gameObject);
        bulle.validateurAnimator = Add<Animator>(gameObject, "Validateur");
        bulle.validateurAnimator.gameObject.AddComponent<TerminalValidator>();
        return bulle;
    }

    private static GameObject BuildVisiocode()
    {
        // The lock's bubble holds a rune template, a validator animator and its images.
        VisiocodeUI visiocode = new GameObject("Visiocode").AddComponent<VisiocodeUI>();
        GameObject root = visiocode.gameObject;
        visiocode.visiocodeLockUI = Add<VisiocodeLockUI>(root);
        visiocode.visiocodeLockUI.bulle = Add<VisiocodeBulleUI>(visiocode.visiocodeLockUI.gameObject);
        VisiocodeRuneUI rune = visiocode.visiocodeLockUI.bulle.runeTemplate = Add<VisiocodeRuneUI>(visiocode.visiocodeLockUI.bulle.gameObject);
        // One Image backs all three rune image fields.
        rune.runeImg = rune.emptyImg = rune.validImg = Add<Image>(rune.gameObject);
        rune.cursor = Add<Animator>(rune.gameObject, "Cursor");
        visiocode.visiocodeLockUI.bulle.validateurAnimator = Add<Animator>(visiocode.visiocodeLockUI.bulle.gameObject);
        visiocode.visiocodeLockUI.bulle.validateurAnimator.gameObject.AddComponent<VisiocodeValidator>();
        visiocode.visiocodeLockUI.bulle.leftValidateurImg = visiocode.visiocodeLockUI.bulle.rightValidateurImg = Add<Image>(visiocode.visiocodeLockUI.bulle.gameObject);
        visiocode.visiocodeLockUI.image = Add<VisioCodeImageUI>(visiocode.visiocodeLockUI.gameObject);
        visiocode.visiocodeLockUI.image.animator = Add<Animator>(visiocode.visiocodeLockUI.image.gameObject);
        visiocode.visiocodeLockUI.image.cadre = visiocode.visiocodeLockUI.image.gameObject.AddComponent<Image>();
        // unlock, fond and fx are one object.
        visiocode.unlock = visiocode.fond = visiocode.fx = Child(root, "Fond");
        visiocode.fade = Add<Animator>(root, "Fade");
        visiocode.canvas = root.AddComponent<Canvas>();
        return root;
    }

    private static TerminalOngletButtonUI Onglet(GameObject parent, TerminalUI.TerminalOngletType type)
    {
        // This overload builds terminal tabs, told apart from the journal's Onglet by the type
        // argument.
        TerminalOngletButtonUI onglet = Roll<TerminalOngletButtonUI>(parent);
        onglet.newType = type;
        onglet.buttonImg = onglet.gameObject.AddComponent<Image>();
        return onglet;
    }

    private static GameObject BuildGameController()
    {
        GameObject gameObject = new GameObject("GameController");
        GameController gameController = gameObject.AddComponent<GameController>();
        gameController.soundObject = Child(gameObject, "Sound");
        Cursors cursors = gameController.cursors = new Cursors();
        // All nineteen cursor fields share one CursorTexture with a 32×32 texture.
        cursors.moveCursor = cursors.talkCursor = cursors.actionCursor = cursors.lookCursor = cursors.buttonCursor = cursors.dragCursor = cursors.dropCursor = cursors.waitCursor = cursors.aimCursor = cursors.throwCursor
            = cursors.grabAimCursor = cursors.grabMoveCursor = cursors.cinematicCursor = cursors.runesCursor = cursors.portalOpenCursor = cursors.portalClosedCursor = cursors.ghostCursor = cursors.itemCursor = cursors.clicCursor
            = new Cursors.CursorTexture { cursorTexture = new Texture2D(32, 32, TextureFormat.ARGB32, false) };
        TargetCursor target = gameController.targetCursor = Add<TargetCursor>(gameObject);
        // Nine target cursor fields share one MeshRenderer.
        target.coverCornerLeft = target.coverCornerRight = target.coverCornerDownLeft = target.coverCornerDownRight = target.coverDownLeft = target.coverDownRight = target.follow = target.followPatrol = target.followPatrolNoWeapon = Add<MeshRenderer>(target.gameObject);
        gameController.padPointer = Add<PadPointer>(gameObject);
        gameController.padPointer.cursorCirclePointer = gameController.padPointer.gameObject.AddComponent<Image>();
        gameController.padPointer.indic = Add<Image>(gameController.padPointer.gameObject);
        gameController.padPointer.gameObject.AddComponent<Animator>();
        gameController.padPointer.actionSprites = new Sprite[5];
        LanguageController languages = gameController.languageController = Add<LanguageController>(gameObject);
        // All five languages first share one definition with no runes, so the four kept ones have
        // an empty rune array.
        languages.devotLanguage = languages.guerrierLanguage = languages.bardeLanguage = languages.alchimisteLanguage = languages.reclusLanguage = ScriptableObject.CreateInstance<LanguageDefinition>();
        languages.devotLanguage.runes = new RuneDefinition[0];
        // devotLanguage is then replaced by its own definition with nbRunes 19. The loop relies on
        // CheckLanguage to set runes, since nothing here assigns them for this definition, and it
        // gives every rune the same glyph entry.
        languages.devotLanguage = ScriptableObject.CreateInstance<LanguageDefinition>();
        languages.devotLanguage.nbRunes = 19;
        languages.devotLanguage.CheckLanguage();
        foreach (RuneDefinition rune in languages.devotLanguage.runes)
        {
            rune.runeI18n = Entry("glyph", "glyphe");
        }
        // Ghosts use new materials and are shown for 0.5 s.
        gameController.pnjSkinLoader = new PNJSkinLoader { ghostMaterial = new Material(), emptyGhostMaterial = new Material(), ghostDisplayTime = 0.5f };
        // The ghost particles and ghost hide objects come from assets.
        gameController.pnjSkinLoader.ghostParticles = StandInEngine.CreateAsset(() => new GameObject("GhostParticles").AddComponent<ParticleSystem>().gameObject);
        gameController.pnjSkinLoader.ghostHide = StandInEngine.CreateAsset(() => new GameObject("GhostHide").AddComponent<MeshRenderer>().gameObject);
        gameController.obstacleTemplate = new GameObject("Obstacle").AddComponent<UnityEngine.AI.NavMeshObstacle>();
        gameController.rewired = new GameObject("Rewired").AddComponent<Rewired.InputManager>();
        gameController.globalTextures = new GameController.GlobalTexture[0];
        // The UI is built before the hook, so onGameController sees it.
        gameController.uiController = BuildUI(gameObject);
        onGameController?.Invoke(gameController);
        return gameObject;
    }

    private static UIController BuildUI(GameObject parent)
    {
        UIController ui = Add<UIController>(parent);
        GameObject root = ui.gameObject;
        ui.cutoffUI = Add<CutoffUI>(root);
        ui.cutoffUI.blinkUI = Add<BlinkUI>(ui.cutoffUI.gameObject);
        ui.cutoffUI.blinkUI.blinkAnimator = ui.cutoffUI.blinkUI.gameObject.AddComponent<Animator>();
        ui.cutoffUI.zoomUI = Zoom(ui.cutoffUI.gameObject);
        // Only zoomUI has zoom set.
        ui.cutoffUI.zoomUI.zoom = true;
        ui.cutoffUI.unzoomUI = Zoom(ui.cutoffUI.gameObject);
        // unzoomUI is pointed at zoomUI's effect, so both drive one ZoomEffect.
        ui.cutoffUI.unzoomUI.zoomEffect = ui.cutoffUI.zoomUI.zoomEffect;
        ui.cutoffUI.blackBackground = Child(ui.cutoffUI.gameObject, "Black");
        ui.toolTipUI = Add<ToolTipUI>(root);
        ui.toolTipUI.gameObject.AddComponent<Animator>();
        ui.toolTipUI.textTemplate = Add<ToolTipTextUI>(ui.toolTipUI.gameObject);
        ui.toolTipUI.textTemplate.text = ui.toolTipUI.textTemplate.gameObject.AddComponent<Text>();
        // One RectTransform backs six tooltip fields.
        ui.toolTipUI.textTemplate.textRect = ui.toolTipUI.anchor = ui.toolTipUI.bulle = ui.toolTipUI.center = ui.toolTipUI.borderRightRoot = ui.toolTipUI.borderRightAnchor = Add<RectTransform>(ui.toolTipUI.gameObject);
        // One Image backs the three tooltip border fields.
        ui.toolTipUI.borderLeft = ui.toolTipUI.borderRight = ui.toolTipUI.borderPivot = Add<Image>(ui.toolTipUI.gameObject);
        ui.cinematicUI = Add<CinematicUI>(root);
        ui.cinematicUI.gameObject.AddComponent<Animator>();
        ui.journalOpenUI = Roll<JournalOpenUI>(root);
        ui.journalOpenUI.openAnimator = ui.journalOpenUI.gameObject.AddComponent<Animator>();
        ui.closeZoomUI = Roll<CloseZoomUI>(root);
        ui.closeZoomUI.gameObject.AddComponent<Animator>();
        ui.closeZoomUI.closeImg = ui.closeZoomUI.gameObject.AddComponent<Image>();
        ui.detectionHaloUI = Add<DetectionHaloUI>(root);
        ui.detectionHaloUI.gameObject.AddComponent<Image>();
        ui.soundUI = Add<SoundUI>(root);
        ui.soundUI.gameObject.AddComponent<Animator>();
        ui.annotationUI = Add<JournalAnnotationUI>(root);
        // The annotation UI has no key lines.
        ui.annotationUI.keys = new JournalAnnotationKeyLineUI[0];
        // Its one keyboard def has no keys.
        ui.annotationUI.keyboardDefs = new[] { ScriptableObject.CreateInstance<KeyboardConfigDef>() };
        ui.annotationUI.keyboardDefs[0].keys = new KeyboardConfigDef.KeyDef[0];
        ui.languageValidationUI = Add<LanguageValidationUI>(root);
        ui.languageValidationUI.closeButton = Roll<CloseLanguageValidationUI>(ui.languageValidationUI.gameObject);
        ui.languageValidationUI.i18nTexts = new I18nText[0];
        ui.languageValidationUI.imgLanguage = Add<Image>(ui.languageValidationUI.gameObject);
        ui.languageValidationUI.imgLink = Add<Image>(ui.languageValidationUI.gameObject);
        ui.tutorialUI = new TutorialUI();
        // Each of the six tutorials gets its own element, all with empty texts and button images.
        ui.tutorialUI.noJournalTuto = Tutorial(root);
        ui.tutorialUI.waitFirstValidTuto = Tutorial(root);
        ui.tutorialUI.afterFirstValidTuto = Tutorial(root);
        ui.tutorialUI.linkedTuto = Tutorial(root);
        ui.tutorialUI.inventoryTuto = Tutorial(root);
        ui.tutorialUI.combineTuto = Tutorial(root);
        ui.ingameTutorials = new TutorialElementUI[0];
        ui.statUI = Add<StatUI>(root);
        ui.statUI.closeStatUI = Roll<CloseStatUI>(ui.statUI.gameObject);
        ui.statUI.i18nTexts = new I18nText[0];
        ui.loadUI = Add<LoadUI>(root);
        ui.loadUI.gameObject.AddComponent<Animator>();
        ui.unpluggedUI = Add<UnpluggedUI>(root);
        ui.unpluggedUI.i18nTexts = new I18nText[0];
        ui.unpluggedUI.defaultImg = Add<Image>(ui.unpluggedUI.gameObject);
        // Four pad images and a default one for the unplugged screen.
        ui.unpluggedUI.padImgs = new[] { Add<Image>(ui.unpluggedUI.gameObject), Add<Image>(ui.unpluggedUI.gameObject), Add<Image>(ui.unpluggedUI.gameObject), Add<Image>(ui.unpluggedUI.gameObject) };
        // BuildMainMenu creates this boot's fonts.
        ui.mainMenu = BuildMainMenu(root);
        // The tooltip fonts are read only after the main menu is built, so they get this boot's
        // fonts.
        ui.toolTipUI.textTemplate.defaultFont = ui.toolTipUI.textTemplate.italicFont = fonts;
        ui.inventoryUI = Add<InventoryUI>(root);
        ui.inventoryUI.itemDefs = new[] { ScriptableObject.CreateInstance<ItemDefinition>() };
        // The single item definition's two condition fields share one empty array.
        ui.inventoryUI.itemDefs[0].conditions = ui.inventoryUI.itemDefs[0].conditionsMinus = new AbstractInteractiveState.InteractiveOperation[0];
        ui.inventoryUI.itemManager = new InventoryItemManager();
        ui.inventoryUI.itemManager.itemTemplate = Item(ui.inventoryUI.gameObject);
        ui.radarUI = Add<RadarUI>(root);
        ui.radarUI.radarItemTemplate = Add<RadarItemUI>(ui.radarUI.gameObject);
        ui.radarUI.newPointCurve = new AnimationCurve();
        ui.radarUI.newPointLoopTime = 1;
        ui.radarUI.radarItemTemplate.gameObject.AddComponent<Animator>();
        // The inventory pulses once, pausing 1 s, with an empty curve.
        ui.inventoryPulse = new InventoryPulse { pauseTimes = new[] { 1f }, pulseTime = 1, pulseCurve = new AnimationCurve() };
        // Five door and key loaders are one object, pointing at place 1.
        ui.inventoryPulse.hasKey = ui.inventoryPulse.abbayeDoor = ui.inventoryPulse.fortDoor = ui.inventoryPulse.jardinDoor = ui.inventoryPulse.fabriqueDoor = new AbstractInteractiveLoader { placeId = 1 };
        ui.terminalKeyboardsUI = Add<TerminalKeyboardsUI>(root);
        ui.terminalKeyboardsUI.gameObject.AddComponent<Animator>();
        ui.terminalBandes = Child(root, "TerminalBandes");
        ui.visiocodeBandes = Child(root, "VisiocodeBandes");
        ui.creditsUI = Add<CreditsUI>(root);
        ui.creditsUI.creditsStopper = Add<CreditsStopper>(ui.creditsUI.gameObject);
        ui.credits = Add<Animator>(root, "Credits");
        ui.endText = Add<Animator>(root, "EndText");
        ui.introTextAnimator = Add<Animator>(root, "IntroText");
        ui.speechUITemplate = Add<SpeechUI>(root);
        BullesUI bulles = Add<BullesUI>(ui.speechUITemplate.gameObject);
        // The speech template holds one bubble in a vertical layout that sizes to its content.
        bulles.bulles = new[] { Bulle(bulles.gameObject) };
        bulles.gameObject.AddComponent<VerticalLayoutGroup>();
        bulles.gameObject.AddComponent<ContentSizeFitter>();
        bulles.gameObject.AddComponent<Animator>();
        ui.detectionUITemplate = Add<DetectionUI>(root);
        ui.detectionUITemplate.gameObject.AddComponent<Animator>();
        // The jauge and the arrow are the same Image.
        ui.detectionUITemplate.detectionJauge = ui.detectionUITemplate.arrow = ui.detectionUITemplate.gameObject.AddComponent<Image>();
        ui.detectionUITemplate.jaugeImgs = new Sprite[4];
        ui.inGameCanevas = Add<Canvas>(root, "InGame");
        ui.globalCanevas = Add<Canvas>(root, "Global");
        return ui;
    }

    private static MainMenu BuildMainMenu(GameObject parent)
    {
        // fonts is created before anything that calls Text, since each I18nText copies the
        // reference at creation.
        fonts = ScriptableObject.CreateInstance<FontDefinition>();
        fonts.latinFont = new Font();
        fonts.japaneseFont = new Font();
        fonts.russianFont = new Font();
        MainMenu menu = Add<MainMenu>(parent);
        GameObject root = menu.gameObject;
        menu.swapper = Add<MainMenuSwapper>(root);
        menu.swapper.animator = menu.swapper.gameObject.AddComponent<Animator>();
        I18nText press = Text(root, Entry("Press a button", "Appuyez sur un bouton"));
        press.i18n.japaneseTranslation = "ボタンを押してください";
        press.asiaticSize = 40;
        menu.pressButton = press.gameObject;
        menu.i18nTexts = new[] { press };
        RootMainMenu rootMenu = menu.rootMenu = Add<RootMainMenu>(root);
        // Button ids number each menu's controls from 0 in order. Selectors and sliders share the
        // same numbering; for example, in the options menu the language selector is 0 and the
        // buttons are 1 to 5.
        rootMenu.playButton = Button(rootMenu, 0);
        rootMenu.optionButton = Button(rootMenu, 1);
        rootMenu.fullVersionButton = Button(rootMenu, 2);
        rootMenu.quitButton = Button(rootMenu, 3);
        rootMenu.i18nTexts = new I18nText[0];
        rootMenu.accountName = Add<Text>(rootMenu.gameObject);
        rootMenu.accountImage = Add<RawImage>(rootMenu.gameObject);
        SelectSaveMainMenu saves = menu.selectSaveMenu = Add<SelectSaveMainMenu>(root);
        saves.save1Button = Button(saves, 0);
        saves.save2Button = Button(saves, 1);
        saves.save3Button = Button(saves, 2);
        saves.backButton = Button(saves, 3);
        saves.save1Name = Add<Text>(saves.gameObject); saves.save1Time = Add<Text>(saves.gameObject); saves.save1Runes = Add<Text>(saves.gameObject);
        saves.save2Name = Add<Text>(saves.gameObject); saves.save2Time = Add<Text>(saves.gameObject); saves.save2Runes = Add<Text>(saves.gameObject);
        saves.save3Name = Add<Text>(saves.gameObject); saves.save3Time = Add<Text>(saves.gameObject); saves.save3Runes = Add<Text>(saves.gameObject);
        // One Image backs the arrow and lock images of all three slots.
        saves.save1ArrowImg = saves.save1LockImg = saves.save2ArrowImg = saves.save2LockImg = saves.save3ArrowImg = saves.save3LockImg = Add<Image>(saves.gameObject);
        // One Text backs the three lock texts.
        saves.save1LockText = saves.save2LockText = saves.save3LockText = Add<Text>(saves.gameObject);
        saves.i18nTexts = new I18nText[0];
        // Entries given only English text get the same text in French.
        saves.saveNameI18n = Entry("$1 $2 $3");
        saves.saveTimeI18n = Entry("$1h$2");
        saves.saveRuneI18n = Entry("$1/$2");
        saves.saveEmptyI18n = Entry("Empty", "Vide");
        // Nine level names, with Abbey, Fort and Factory each appearing twice.
        saves.levelsI18n = new[] { Entry("Abbey"), Entry("Abbey"), Entry("Fort"), Entry("Fort"), Entry("Garden"), Entry("Factory"), Entry("Factory"), Entry("Exile"), Entry("Tower") };
        // The three save fonts share one new definition, separate from fonts.
        saves.nameFont = saves.timeFont = saves.runesFont = ScriptableObject.CreateInstance<FontDefinition>();
        PlayMainMenu play = menu.playMenu = Add<PlayMainMenu>(root);
        play.continueButton = Button(play, 0);
        play.deleteButton = Button(play, 1);
        play.backButton = Button(play, 2);
        play.saveName = Add<Text>(play.gameObject);
        play.continueText = Text(play.gameObject, Entry("Continue", "Continuer"));
        play.newGameText = Text(play.gameObject, Entry("New game", "Nouvelle partie"));
        // The two play texts are this menu's only I18n texts.
        play.i18nTexts = new[] { play.continueText, play.newGameText };
        DeleteSaveMainMenu delete = menu.deleteSaveMenu = Add<DeleteSaveMainMenu>(root);
        delete.yesButton = Button(delete, 0);
        delete.noButton = Button(delete, 1);
        delete.backButton = Button(delete, 2);
        delete.i18nTexts = new I18nText[0];
        PauseMainMenu pause = menu.pauseMenu = Add<PauseMainMenu>(root);
        pause.resumeButton = Button(pause, 0);
        pause.optionButton = Button(pause, 1);
        pause.quitterButton = Button(pause, 2);
        pause.i18nTexts = new I18nText[0];
        ConfirmQuitMenu quit = menu.confirmQuitMenu = Add<ConfirmQuitMenu>(root);
        quit.yesButton = Button(quit, 0);
        quit.noButton = Button(quit, 1);
        quit.backButton = Button(quit, 2);
        quit.lessOneMinuteText = Text(quit.gameObject, Entry("Last save less than a minute ago"));
        quit.oneMinuteText = Text(quit.gameObject, Entry("Last save a minute ago"));
        quit.severalMinutesText = Text(quit.gameObject, Entry("Last save $1 minutes ago"));
        quit.moreOneHourText = Text(quit.gameObject, Entry("Last save more than an hour ago"));
        // All four last-save texts are listed, so each one gets translated.
        quit.i18nTexts = new[] { quit.lessOneMinuteText, quit.oneMinuteText, quit.severalMinutesText, quit.moreOneHourText };
        OptionsMainMenu options = menu.optionMenu = Add<OptionsMainMenu>(root);
        options.languageSelector = Selector(options, 0);
        options.optionControlButton = Button(options, 1);
        options.optionAudioButton = Button(options, 2);
        options.optionImageButton = Button(options, 3);
        options.optionVideoButton = Button(options, 4);
        options.backButton = Button(options, 5);
        options.i18nTexts = new I18nText[0];
        // The language selector's entry gives English and French.
        options.languageI18n = Entry("English", "Français");
        OptionsAudioMenu audio = menu.optionAudioMenu = Add<OptionsAudioMenu>(root);
        audio.volumeSelector = Slider(audio, 0);
        audio.vfxSelector = Slider(audio, 1);
        audio.musicSelector = Slider(audio, 2);
        audio.resetButton = Button(audio, 3);
        audio.backButton = Button(audio, 4);
        audio.i18nTexts = new I18nText[0];
        OptionsControlsMenu controls = menu.optionControlsMenu = Add<OptionsControlsMenu>(root);
        controls.radarSelector = Selector(controls, 0);
        controls.controllerSelector = Selector(controls, 1);
        controls.backButton = Button(controls, 2);
        controls.controlTypes = new ControllerTypeMenu[0];
        controls.i18nTexts = new I18nText[0];
        controls.radarPressI18n = Entry("Press");
        controls.radarToggleI18n = Entry("Toggle");
        controls.radarOffI18n = Entry("Off");
        controls.mouseI18n = Entry("Mouse");
        controls.padI18n = Entry("Pad");
        OptionsImageMenu image = menu.optionImageMenu = Add<OptionsImageMenu>(root);
        image.brightnessSelector = Slider(image, 0);
        image.saturationSelector = Slider(image, 1);
        image.hatchingSelector = Selector(image, 2);
        image.resetButton = Button(image, 3);
        image.backButton = Button(image, 4);
        image.i18nTexts = new I18nText[0];
        // The three image-mode pictures share one Image.
        image.handheldImg = image.tabletopImg = image.dockedImg = Add<Image>(image.gameObject);
        image.hatchingOffI18n = Entry("Off");
        image.hatchingLowI18n = Entry("Low");
        image.hatchingOnI18n = Entry("On");
        OptionsVideoMenu video = menu.optionVideoMenu = Add<OptionsVideoMenu>(root);
        video.resolutionSelector = Selector(video, 0);
        video.windowModeSelector = Selector(video, 1);
        video.qualitySelector = Selector(video, 2);
        video.lock30FPSSelector = Selector(video, 3);
        video.backButton = Button(video, 4);
        video.i18nTexts = new I18nText[0];
        video.fullScreenI18n = Entry("Full screen");
        video.windowedI18n = Entry("Windowed");
        video.qualityLowI18n = Entry("Low");
        video.qualityMediumI18n = Entry("Medium");
        video.qualityHighI18n = Entry("High");
        video.offI18n = Entry("Off");
        video.onI18n = Entry("On");
        EulaMenu eula = menu.eulaMenu = Add<EulaMenu>(root);
        eula.linkButton = Button(eula, 0);
        eula.acceptButton = Button(eula, 1);
        eula.refuseButton = Button(eula, 2);
        eula.i18nLinkText = Text(eula.gameObject, Entry("Licence", "Licence"));
        // The licence link text is the EULA menu's only I18n text.
        eula.i18nTexts = new[] { eula.i18nLinkText };
        return menu;
    }

    public static I18nEntry Entry(string english, string french = null)
    {
        // French defaults to the English text; for example, Entry("Fort") gives Fort in both
        // languages.
        return new I18nEntry { englishTranslation = english, frenchTranslation = french ?? english };
    }

    public static I18nText Text(GameObject parent, I18nEntry entry)
    {
        // A Text child with I18nText beside it. Its font definition is whatever fonts held at the
        // call, so it must run after BuildMainMenu has created them.
        I18nText text = Add<Text>(parent).gameObject.AddComponent<I18nText>();
        text.i18n = entry;
        text.fontDefinition = fonts;
        return text;
    }

    private static MainMenuSelector Selector(AbstractMainMenu menu, int id)
    {
        MainMenuSelector selector = Add<MainMenuSelector>(menu.gameObject);
        SelectorParts(selector, menu, id);
        selector.valueText = selector.gameObject.AddComponent<Text>();
        // Each selector gets its own new font definition rather than fonts.
        selector.fontDefinition = ScriptableObject.CreateInstance<FontDefinition>();
        return selector;
    }

    private static MainMenuSlider Slider(AbstractMainMenu menu, int id)
    {
        MainMenuSlider slider = Add<MainMenuSlider>(menu.gameObject);
        SelectorParts(slider, menu, id);
        slider.sliderPosition = Add<RectTransform>(slider.gameObject);
        slider.sliderPositionMin = Add<RectTransform>(slider.gameObject);
        slider.sliderPositionMax = Add<RectTransform>(slider.gameObject);
        // One part per value from 0 to MAX_VALUE inclusive, each part holding its own value.
        slider.slideParts = new MainMenuSliderPart[MainMenuSlider.MAX_VALUE + 1];
        for (int value = 0; value <= MainMenuSlider.MAX_VALUE; value++)
        {
            slider.slideParts[value] = Add<MainMenuSliderPart>(slider.gameObject);
            slider.slideParts[value].value = value;
        }
        return slider;
    }

    private static void SelectorParts(AbstractMainMenuSelector selector, AbstractMainMenu menu, int id)
    {
        selector.menu = menu;
        selector.buttonId = id;
        // Both arrows are roll buttons, each with its own arrow image.
        selector.left = Roll<MainMenuSelectorButton>(selector.gameObject);
        selector.left.arrowImg = selector.left.gameObject.AddComponent<Image>();
        selector.right = Roll<MainMenuSelectorButton>(selector.gameObject);
        selector.right.arrowImg = selector.right.gameObject.AddComponent<Image>();
        selector.over = Add<MainMenuSelectorOver>(selector.gameObject);
        selector.overAnimator = selector.gameObject.AddComponent<Animator>();
    }

    private static MainMenuButton Button(AbstractMainMenu menu, int id)
    {
        MainMenuButton button = Roll<MainMenuButton>(menu.gameObject);
        // Each button knows its menu and its position in that menu.
        button.menu = menu;
        button.buttonId = id;
        return button;
    }

    private static T Roll<T>(GameObject parent) where T : RollButtonUI
    {
        T button = Add<T>(parent);
        // Every roll button gets a child Over animator.
        button.over = Add<Animator>(button.gameObject, "Over");
        return button;
    }

    private static ZoomUI Zoom(GameObject parent)
    {
        ZoomUI zoom = Add<ZoomUI>(parent);
        zoom.gameObject.AddComponent<Animator>();
        zoom.zoomEffect = Add<ZoomEffect>(zoom.gameObject);
        // The effect's image gets a new material.
        zoom.zoomEffect.gameObject.AddComponent<Image>().material = new Material();
        return zoom;
    }

    private static TutorialElementUI Tutorial(GameObject parent)
    {
        TutorialElementUI tutorial = Add<TutorialElementUI>(parent);
        tutorial.i18nTexts = new I18nText[0];
        // The five button image arrays share one empty array.
        tutorial.buttonsAction = tutorial.buttonsCancel = tutorial.buttonsJournal = tutorial.buttonsInventory = tutorial.buttonsClues = new Image[0];
        return tutorial;
    }

    private static BulleUI Bulle(GameObject parent)
    {
        BulleUI bulle = Add<BulleUI>(parent);
        bulle.center = bulle.gameObject.AddComponent<Image>();
        // Five side images share one Image, and the rune template carries its own.
        bulle.left = bulle.leftBarde = bulle.right = bulle.rightBarde = bulle.pointeImg = Add<Image>(bulle.gameObject);
        bulle.runeTemplate = Add<RuneUI>(bulle.gameObject);
        bulle.runeTemplate.img = bulle.runeTemplate.gameObject.AddComponent<Image>();
        bulle.trad = Add<BulleTradUI>(bulle.gameObject);
        return bulle;
    }
}

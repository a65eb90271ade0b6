using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>B1–B22: the gameplay core in a new game's entry place.</summary>
public class GameplayTests
{
    /// <summary>A box on the clickable Decors layer, in front of the camera.</summary>
    private static BoxCollider Floor(Camera camera, float distance)
    {
        BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.gameObject.layer = LayerMask.NameToLayer("Decors");
        floor.transform.position = camera.transform.position + camera.transform.forward * distance;
        floor.transform.SetParent(World.entry.transform);
        return floor;
    }

    /// <summary>A two-state lever added to the entry place's interactives (the first is the key the HUD pulse reads), with its collider on the clickable layer.</summary>
    private static ActionInteractive Lever(Vector3 position)
    {
        GameObject gameObject = new GameObject("Lever");
        gameObject.SetActive(false);
        gameObject.transform.SetParent(World.entry.transform);
        gameObject.transform.position = position;
        gameObject.layer = LayerMask.NameToLayer("OnlyCliquable");
        gameObject.AddComponent<BoxCollider>();
        ActionInteractive lever = gameObject.AddComponent<ActionInteractive>();
        lever.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        lever.states = new[] { State(), State() };
        lever.soundEvents = new string[0];
        lever.states[1].events = new[] { new AbstractInteractiveState.OperatedEvent { triggered = gameObject.AddComponent<Animator>(), triggerName = "Open", operations = new AbstractInteractiveState.OperatedOperation[0] } };
        gameObject.SetActive(true);
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(lever).ToArray();
        lever.Init();
        return lever;
    }

    private static ActionInteractive.ActionInteractiveState State()
    {
        return new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] };
    }

    /// <summary>The player's move settings as its prefab holds them.</summary>
    private static HumanoidMove Player(GameController gameController)
    {
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        humanoid.rotationSpeed = humanoid.iddleRotationSpeed = 720;
        humanoid.walkSpeed = humanoid.onStartSpeed = humanoid.onStopSpeed = 1.5f;
        humanoid.runSpeed = 3;
        humanoid.GetAnimator().walkRunCurve = humanoid.GetAnimator().coverDownMoveCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
        return humanoid;
    }

    private static System.Collections.Generic.IEnumerable<string> SavedPlaces()
    {
        return System.IO.Directory.EnumerateFiles(Application.persistentDataPath, "places_*.cos", System.IO.SearchOption.AllDirectories);
    }

    /// <summary>The screen and the entry's camera zone framing as the game sets them.</summary>
    private static Camera InView(GameController gameController)
    {
        Screen.SetResolution(1920, 1080, true);
        World.entry.zones.values[0].cameraFov = 40;
        StandInEngine.Frame();
        return gameController.GetCameraController().GetCamera();
    }

    /// <summary>A left click for one frame at the screen point of a world position.</summary>
    private static void ClickAt(Camera camera, Vector3 position)
    {
        Input.mousePosition = camera.WorldToScreenPoint(position);
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        Input.SetMouseButton(0, false);
    }

    [Fact]
    public void AClickOnTheFloorWalksThePlayerThereUntilTheSpotSucceeds()
    {
        GameController gameController = SoundTests.NewGame();
        Camera camera = InView(gameController);
        BoxCollider floor = Floor(camera, 8);
        Lever(new Vector3(50, 0, 50));
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, floor.transform.position);
        World.AssertNoException();
        WalkSpot spot = Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        Assert.Equal(camera.transform.position.z + 7.5f, agent.destination.z, 2);
        Assert.Equal(SpotState.IN_PROGRESS, spot.GetSpotState());
        agent.transform.position = agent.destination;
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(SpotState.SUCCESS, spot.GetSpotState());
    }

    [Fact]
    public void AClickOnALeverWalksThePlayerToItAdvancesItsStateFiresItsTriggerAndSaves()
    {
        GameController gameController = SoundTests.NewGame();
        Camera camera = InView(gameController);
        ActionInteractive lever = Lever(camera.transform.position + camera.transform.forward * 6);
        lever.states[1].hasSavePortal = true;
        HumanoidMove humanoid = Player(gameController);
        Assert.Empty(SavedPlaces());
        ClickAt(camera, lever.transform.position);
        World.AssertNoException();
        Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        agent.transform.position = agent.destination;
        for (int i = 0; i < 300 && lever.GetState() == 0; i++)
        {
            StandInEngine.Frame();
        }
        World.AssertNoException();
        Assert.Equal(1, lever.GetState());
        Assert.True(lever.GetComponent<Animator>().GetBool("Open"));
        for (int i = 0; i < 10 && !SavedPlaces().Any(); i++)
        {
            StandInEngine.Frame();
        }
        Assert.NotEmpty(SavedPlaces());
    }

    [Fact]
    public void AFrameInGameAdvancesTheGameTimeAndShaderClockButNotInPause()
    {
        GameController gameController = SoundTests.NewGame();
        Lever(new Vector3(50, 0, 50));
        Player(gameController);
        float gameTime = gameController.GetGameTime();
        float clockTime = gameController.GetClockTime();
        StandInEngine.Frame(0.5f);
        Assert.Equal(gameTime + 0.5f, gameController.GetGameTime(), 3);
        Assert.Equal(gameController.GetGameTime(), Shader.GetGlobalVector("_CustomTime").y, 3);
        Assert.Equal(clockTime + 0.5f, gameController.GetClockTime(), 3);
        World.PressKey(KeyCode.Escape);
        gameTime = gameController.GetGameTime();
        StandInEngine.Frame(0.5f);
        World.AssertNoException();
        Assert.True(gameController.GetPauseController().InPause());
        Assert.Equal(gameTime, gameController.GetGameTime());
    }

    [Fact]
    public void HoldingShiftShowsTheRadarOverALeverInViewAndLettingGoHidesIt()
    {
        GameController gameController = SoundTests.NewGame();
        Camera camera = InView(gameController);
        ActionInteractive lever = Lever(camera.transform.position + camera.transform.forward * 6);
        World.entry.portals.values[0].padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        lever.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new[] { new AbstractInteractive.InteractionPadInfo.InteractionPadDistance { dist = 10, angle = 180, angleWithInteractive = 180 } } };
        Player(gameController);
        RadarUI radar = gameController.GetUIController().radarUI;
        gameController.GetPlateformController().GetOptions().SetRadar(0);
        radar.radarItemTemplate.img = radar.radarItemTemplate.gameObject.AddComponent<UnityEngine.UI.Image>();
        radar.radarItemTemplate.found = World.Add<UnityEngine.UI.Image>(radar.radarItemTemplate.gameObject);
        Input.SetKey(KeyCode.LeftShift, true);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.True(radar.IsDisplayed());
        Assert.True(radar.radarItemTemplate.found.gameObject.activeSelf);
        radar.radarItemTemplate.EndIn();
        Input.SetKey(KeyCode.LeftShift, false);
        StandInEngine.Frame();
        Assert.True(radar.radarItemTemplate.GetComponent<Animator>().GetBool("Out"));
        radar.radarItemTemplate.EndOut();
        Assert.False(radar.IsDisplayed());
    }

    [Fact]
    public void ADoorGatedOnALeverCannotBeUsedUntilTheLeverIsPulled()
    {
        GameController gameController = SoundTests.NewGame();
        Camera camera = InView(gameController);
        ActionInteractive lever = Lever(new Vector3(50, 0, 50));
        ActionInteractive door = Lever(camera.transform.position + camera.transform.forward * 6);
        door.useConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = lever, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        HumanoidMove humanoid = Player(gameController);
        ClickAt(camera, door.transform.position);
        Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        Assert.Equal(0, door.GetState());
        lever.ForceState(1);
        StandInEngine.Frame();
        ClickAt(camera, door.transform.position);
        World.AssertNoException();
        Assert.Equal(1, lever.GetState());
        Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
    }

    [Fact]
    public void ThePlayerEnteringAnInvisibleSwitchActivatesItAndUnlocksTheLeverItGates()
    {
        GameController gameController = SoundTests.NewGame();
        Lever(new Vector3(50, 0, 50));
        InvisibleSwitch zone = World.Add<InvisibleSwitch>(World.entry.gameObject);
        zone.soundEvents = new string[0];
        zone.resetConditions = zone.activateConditions = new AbstractInteractiveState.OperatedOperation[0];
        BoxCollider collider = zone.gameObject.AddComponent<BoxCollider>();
        zone.Init();
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(zone).ToArray();
        ActionInteractive door = Lever(new Vector3(40, 0, 40));
        door.useConditions = new[] { new AbstractInteractiveState.OperatedOperation { associated = zone, op = AbstractInteractiveState.OperadedOperator.EQUAL, state = 1 } };
        HumanoidMove humanoid = Player(gameController);
        Assert.False(door.CanBeUsed(humanoid));
        PlayerCollisionTrigger trigger = gameController.GetPlayerController().collisionTrigger.gameObject.AddComponent<PlayerCollisionTrigger>();
        trigger.OnTriggerEnter(collider);
        StandInEngine.Frame();
        World.AssertNoException();
        Assert.Equal(1, zone.GetState());
        Assert.True(door.CanBeUsed(humanoid));
    }
}

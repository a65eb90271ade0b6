using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>B4 (touch): the Android platform's TouchController taps in a new game's entry place.</summary>
public class TouchTests
{
    /// <summary>A world whose main scene holds the Android platform, started into a new game by taps.</summary>
    private static GameController NewGame()
    {
        World.onMainScene = root =>
        {
            Object.DestroyImmediate(root.GetComponentInChildren<PCPlateform>(true).gameObject);
            World.Add<AndroidPlateform>(root);
        };
        World.onEntry = entry => entry.GetComponentInChildren<Portal>(true).padInfos = NoRadar();
        try
        {
            return StartByTaps(World.BootTitle());
        }
        finally
        {
            World.onMainScene = null;
            World.onEntry = null;
        }
    }

    /// <summary>Taps through the title and menus to slot 1's new game, the player standing at the entry portal.</summary>
    private static GameController StartByTaps(GameController gameController)
    {
        ReInput.touch.touches.Clear();
        PlayerPrefs.SetInt("COS_EULA_LOCAL", 1);
        Tap(Vector2.zero);
        World.EndSwap();
        MainMenu menu = gameController.uiController.mainMenu;
        foreach (OverableUI button in new OverableUI[] { menu.rootMenu.playButton, menu.selectSaveMenu.save1Button })
        {
            Tap(Vector2.zero);
            button.CheckClick();
            World.EndSwap();
        }
        Tap(Vector2.zero);
        menu.playMenu.continueButton.CheckClick();
        StandInEngine.Frame();
        gameController.uiController.cutoffUI.blinkUI.OnScreenBlack();
        for (int i = 0; i < 10 && gameController.GetPlayerController() == null; i++)
        {
            StandInEngine.Frame();
        }
        gameController.uiController.cutoffUI.blinkUI.OnAnimationEnd();
        StandInEngine.Frame();
        Screen.SetResolution(1920, 1080, true);
        World.entry.zones.values[0].cameraFov = 40;
        StandInEngine.Frame();
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        humanoid.rotationSpeed = humanoid.iddleRotationSpeed = 720;
        humanoid.walkSpeed = humanoid.onStartSpeed = humanoid.onStopSpeed = 1.5f;
        humanoid.runSpeed = 3;
        humanoid.GetAnimator().walkRunCurve = humanoid.GetAnimator().coverDownMoveCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
        return gameController;
    }

    /// <summary>Pad infos as a scene holds them for an interactive kept out of the radar.</summary>
    private static AbstractInteractive.InteractionPadInfo NoRadar()
    {
        return new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
    }

    /// <summary>A finger down for one frame at a screen point, then lifted.</summary>
    private static void Tap(Vector2 position, TouchPhase phase = TouchPhase.Began)
    {
        ReInput.touch.touches.Add(new Touch { position = position, phase = phase });
        StandInEngine.Frame();
        ReInput.touch.touches.Clear();
        StandInEngine.Frame();
    }

    private static Vector2 OnScreen(GameController gameController, Vector3 position)
    {
        return gameController.GetCameraController().GetCamera().WorldToScreenPoint(position);
    }

    private static Vector3 InFront(GameController gameController, float distance)
    {
        Transform camera = gameController.GetCameraController().GetCamera().transform;
        return camera.position + camera.forward * distance;
    }

    /// <summary>A two-state lever of the entry place with its collider on the clickable layer.</summary>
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
        lever.states = new[] { new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] }, new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] } };
        lever.soundEvents = new string[0];
        lever.padInfos = NoRadar();
        gameObject.SetActive(true);
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(lever).ToArray();
        lever.Init();
        return lever;
    }

    [Fact]
    public void ATapOnTheFloorWalksThePlayerThere()
    {
        GameController gameController = NewGame();
        Assert.IsType<TouchController>(gameController.GetInputsController());
        BoxCollider floor = new GameObject("Floor").AddComponent<BoxCollider>();
        floor.gameObject.layer = LayerMask.NameToLayer("Decors");
        floor.transform.position = InFront(gameController, 8);
        floor.transform.SetParent(World.entry.transform);
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        Tap(OnScreen(gameController, floor.transform.position));
        World.AssertNoException();
        Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        Assert.Equal(floor.transform.position.z - 0.5f, agent.destination.z, 2);
    }

    [Fact]
    public void ATapOnALeverUsesItOnceThePlayerArrives()
    {
        GameController gameController = NewGame();
        ActionInteractive lever = Lever(InFront(gameController, 6));
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        Tap(OnScreen(gameController, lever.transform.position));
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
    }

    [Fact]
    public void AnEndedTouchIsNoTap()
    {
        GameController gameController = NewGame();
        ActionInteractive lever = Lever(InFront(gameController, 6));
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        AbstractSpot before = humanoid.GetCurrentSpot();
        Tap(OnScreen(gameController, lever.transform.position), TouchPhase.Ended);
        World.AssertNoException();
        Assert.Same(before, humanoid.GetCurrentSpot());
        Assert.Equal(0, lever.GetState());
    }
}

/*
 * Plays a new game on the Android platform and checks how touches reach it: a tap on the floor
 * walks the player, a tap on a lever walks there and then operates it, and a touch in the Ended
 * phase does nothing. NewGame swaps the platform through World's static hooks and clears them in a
 * finally block. StartByTaps drives the title and menus with taps and direct CheckClick calls.
 * Tap, OnScreen and InFront turn points in front of the game camera into one-frame touches at
 * their screen positions.
 */
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The Android platform's TouchController taps in a new game's entry place.</summary>
public class TouchTests
{
    /// <summary>A world whose main scene holds the Android platform, started into a new game by taps.</summary>
    private static GameController NewGame()
    {
        // The hook runs on the main root before it activates. The PC platform's object is
        // destroyed immediately, so only the Android platform starts.
        World.onMainScene = root =>
        {
            Object.DestroyImmediate(root.GetComponentInChildren<PCPlateform>(true).gameObject);
            World.Add<AndroidPlateform>(root);
        };
        // The entry portal gets a pad info with no distances before the entry place activates.
        World.onEntry = entry => entry.GetComponentInChildren<Portal>(true).padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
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
        // Touches left over from an earlier test are cleared first.
        ReInput.touch.touches.Clear();
        PlayerPrefs.SetInt("COS_EULA_LOCAL", 1);
        // Each menu step taps, calls the button's own CheckClick, and then ends the swap
        // animation.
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
        // After continue, the blink is finished and the view is framed before the player's move
        // settings are applied.
        World.EndBlink(gameController);
        World.InView(gameController);
        World.PlayerMoves(gameController);
        return gameController;
    }

    /// <summary>A finger down for one frame at a screen point, then lifted.</summary>
    private static void Tap(Vector2 position, TouchPhase phase = TouchPhase.Began)
    {
        // The touch exists for one frame. A frame without touches follows, so the next Tap starts
        // from an empty list.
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

    /// <summary>A two-state lever of the entry place, inited.</summary>
    private static ActionInteractive Lever(Vector3 position)
    {
        ActionInteractive lever = World.Lever(World.entry, position);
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
        // The floor is eight units along the camera's forward from its position, on the Decors
        // layer and parented to the entry place.
        floor.transform.position = InFront(gameController, 8);
        floor.transform.SetParent(World.entry.transform);
        HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
        Tap(OnScreen(gameController, floor.transform.position));
        World.AssertNoException();
        Assert.IsType<WalkSpot>(humanoid.GetCurrentSpot());
        NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
        // The agent's destination lands half a unit short of the floor's centre in z, checked to
        // two decimal places.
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
        // The agent is moved straight onto its destination instead of walking there. Up to 300
        // frames then let the lever be used, stopping as soon as its state leaves 0.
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
        // The spot before the touch is kept so it can be compared by reference. An Ended touch
        // must neither change it nor operate the lever.
        AbstractSpot before = humanoid.GetCurrentSpot();
        Tap(OnScreen(gameController, lever.transform.position), TouchPhase.Ended);
        World.AssertNoException();
        Assert.Same(before, humanoid.GetCurrentSpot());
        Assert.Equal(0, lever.GetState());
    }
}

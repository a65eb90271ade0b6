using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>Issue 7 and B4: the gamepad selects interactives with the stick and acts on them, and browses the menus.</summary>
public class PadTests
{
    /// <summary>A two-state lever in the entry place, selectable with the pad within 5 units and 45° of the stick.</summary>
    private static ActionInteractive Lever(Vector3 position)
    {
        GameObject gameObject = new GameObject("Lever");
        gameObject.SetActive(false);
        gameObject.transform.SetParent(World.entry.transform);
        gameObject.transform.position = position;
        gameObject.AddComponent<BoxCollider>();
        ActionInteractive lever = gameObject.AddComponent<ActionInteractive>();
        lever.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        lever.states = new[] { new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] }, new ActionInteractive.ActionInteractiveState { events = new AbstractInteractiveState.OperatedEvent[0] } };
        lever.soundEvents = new string[0];
        lever.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new[] { new AbstractInteractive.InteractionPadInfo.InteractionPadDistance { dist = 5, angle = 45, angleWithInteractive = 180 } }, coverDists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        gameObject.SetActive(true);
        World.entry.allInteractives.values = World.entry.allInteractives.values.Append(lever).ToArray();
        lever.Init();
        return lever;
    }

    /// <summary>The stick held for one frame.</summary>
    private static void Stick(Player player, float x, float y)
    {
        player.SetAxis("AxisX", x);
        player.SetAxis("AxisY", y);
        StandInEngine.Frame();
    }

    private static void Press(Player player, string action)
    {
        player.SetButton(action, true);
        StandInEngine.Frame();
        player.SetButton(action, false);
        StandInEngine.Frame();
    }

    [Fact]
    public void TheStickSelectsTheLeverItPointsToAndActionPullsIt()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = SoundTests.NewGame();
            Screen.SetResolution(1920, 1080, true);
            World.entry.zones.values[0].cameraFov = 40;
            World.entry.portals.values[0].padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0], coverDists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
            player.controllers.Joysticks.Add(new Joystick("Xbox Controller"));
            StandInEngine.Frame();
            Camera camera = gameController.GetCameraController().GetCamera();
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            humanoid.rotationSpeed = humanoid.iddleRotationSpeed = 720;
            humanoid.walkSpeed = humanoid.onStartSpeed = humanoid.onStopSpeed = 1.5f;
            humanoid.runSpeed = 3;
            humanoid.GetAnimator().walkRunCurve = humanoid.GetAnimator().coverDownMoveCurve = new AnimationCurve(new Keyframe(-1, 1), new Keyframe(1, 1));
            ActionInteractive ahead = Lever(humanoid.transform.position + new Vector3(0, 0, 3));
            ActionInteractive left = Lever(humanoid.transform.position + new Vector3(-3, 0, 0));
            Press(player, "Action");
            Assert.IsType<PadController>(gameController.GetInputsController());
            Stick(player, 0, 1);
            World.AssertNoException();
            Assert.IsType<PadSpot>(humanoid.GetCurrentSpot());
            Assert.Equal(camera.WorldToScreenPoint(ahead.transform.position), gameController.GetInputsController().GetCursorPosition());
            Stick(player, -1, 0);
            Assert.Equal(camera.WorldToScreenPoint(left.transform.position), gameController.GetInputsController().GetCursorPosition());
            Press(player, "Action");
            World.AssertNoException();
            InteractionSpot spot = Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
            Stick(player, 0, 0);
            NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
            agent.transform.position = agent.destination;
            for (int i = 0; i < 300 && left.GetState() == 0; i++)
            {
                StandInEngine.Frame();
            }
            World.AssertNoException();
            Assert.Equal(1, left.GetState());
            Assert.Equal(0, ahead.GetState());
        }
        finally
        {
            player.SetAxis("AxisX", 0);
            player.SetAxis("AxisY", 0);
            player.controllers.Joysticks.Clear();
        }
    }

    [Fact]
    public void InTheRootMenuTheStickMovesTheSelectionDownAndActionClicksIt()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = World.BootToRootMenu();
            MainMenu menu = gameController.uiController.mainMenu;
            player.controllers.Joysticks.Add(new Joystick("Xbox Controller"));
            StandInEngine.Frame();
            Press(player, "Action");
            Assert.Same(menu.rootMenu.playButton, gameController.GetInputsController().GetOverUI());
            Stick(player, 0, -1);
            Stick(player, 0, 0);
            Assert.Same(menu.rootMenu.optionButton, gameController.GetInputsController().GetOverUI());
            Press(player, "Action");
            World.EndSwap();
            World.AssertNoException();
            Assert.Same(menu.optionMenu, menu.GetCurrentMenu());
        }
        finally
        {
            player.SetAxis("AxisY", 0);
            player.controllers.Joysticks.Clear();
        }
    }
}

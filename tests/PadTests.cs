/*
 * Drives the game with a simulated gamepad: each fact takes Rewired player 0, plugs a joystick
 * into it, sets stick axes and buttons, and runs one engine frame after each input change. It then
 * checks the inputs controller's cursor position and hovered UI element, and the states of the
 * interactives. The helpers build what a scene would hold (levers with pad distance bands, a
 * digicode hosted by a look interactive) and the input gestures (a one-frame stick, a press and
 * release, repeated stick steps). Each fact calls World.Unplug in a finally block, so the pad is
 * unplugged from the shared player 0 even when an assertion fails.
 */
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

/// <summary>The gamepad selects interactives with the stick and acts on them, and browses the menus.</summary>
public class PadTests
{
    /// <summary>A two-state lever in the entry place, selectable with the pad within 5 units and 45° of the stick.</summary>
    private static ActionInteractive Lever(Vector3 position)
    {
        // The lever starts in state 0; the facts below read a pull as its state turning to 1.
        ActionInteractive lever = World.Lever(World.entry, position);
        // A single distance band and no cover bands; the facts place levers 3 units from the
        // player, inside the 5-unit reach.
        lever.padInfos = new AbstractInteractive.InteractionPadInfo { dists = new[] { new AbstractInteractive.InteractionPadInfo.InteractionPadDistance { dist = 5, angle = 45, angleWithInteractive = 180 } }, coverDists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        // Init runs only after padInfos is assigned, so it is called on the finished lever.
        lever.Init();
        return lever;
    }

    /// <summary>The stick held for one frame.</summary>
    private static void Stick(Player player, float x, float y)
    {
        // Both axes are set before the single frame, so that frame sees the whole direction at
        // once; callers recentre with Stick(player, 0, 0) afterwards.
        player.SetAxis("AxisX", x);
        player.SetAxis("AxisY", y);
        StandInEngine.Frame();
    }

    /// <summary>
    /// Holds the button for one frame and releases it in a second frame, so the down and the up
    /// each fall in their own frame.
    /// </summary>
    private static void Press(Player player, string action)
    {
        player.SetButton(action, true);
        StandInEngine.Frame();
        player.SetButton(action, false);
        StandInEngine.Frame();
    }

    /// <summary>A new game in the entry place with the pad plugged, the player's walk set as a scene would.</summary>
    private static GameController PadGame(Player player, Joystick pad)
    {
        GameController gameController = World.NewGame();
        // The entry's first portal gets empty distance and cover lists, so among the things built
        // here only the levers carry distance bands.
        World.entry.portals.values[0].padInfos = new AbstractInteractive.InteractionPadInfo { dists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0], coverDists = new AbstractInteractive.InteractionPadInfo.InteractionPadDistance[0] };
        // The pad is added after NewGame, so the game already exists when the joystick shows up.
        player.controllers.Joysticks.Add(pad);
        World.InView(gameController);
        World.PlayerMoves(gameController);
        return gameController;
    }

    /// <summary>A digicode (code 5039) with its ten buttons in a row in front of the player, hosted by a look interactive as a scene would.</summary>
    private static DigicodePuzzle Digicode(Vector3 position, out LookInteractive look)
    {
        GameObject gameObject = new GameObject("Digicode");
        gameObject.transform.SetParent(World.entry.transform);
        DigicodePuzzle digicode = gameObject.AddComponent<DigicodePuzzle>();
        digicode.puzzleZoomRoot = gameObject.transform;
        digicode.soundEvents = new[] { "Play_digicode_ok" };
        // Ten buttons named Button0 to Button9 are made as components under the digicode's object.
        digicode.buttons = Enumerable.Range(0, 10).Select(i => World.Add<DigicodeButtonPuzzle>(gameObject, "Button" + i)).ToArray();
        foreach (DigicodeButtonPuzzle button in digicode.buttons)
        {
            // A button's id is its index in the array, so button 5 is digit 5; the same number is
            // its rune and its text entry below.
            button.puzzleElementId = System.Array.IndexOf(digicode.buttons, button);
            // Buttons sit 0.3 apart along x: button 9 is 2.7 to the right of button 0. With the
            // -1.35 offset that the digicode fact passes in, the row runs from -1.35 to +1.35
            // around the player.
            button.transform.position = position + new Vector3(button.puzzleElementId * 0.3f, 0, 0);
            button.soundEvents = new string[0];
            button.overMesh = World.Add<MeshRenderer>(button.gameObject, "Over");
            button.inscription = ScriptableObject.CreateInstance<Inscription>();
            button.inscription.inscription = new SpeechLine { runes = new[] { button.puzzleElementId }, i18n = World.Entry(button.puzzleElementId.ToString()), language = LanguageType.DEVOTS };
        }
        digicode.lightOn = new DigicodePuzzle.CommandLight { on = World.Child(gameObject, "OnOn"), off = World.Child(gameObject, "OnOff") };
        digicode.lightOff = new DigicodePuzzle.CommandLight { on = World.Child(gameObject, "OffOn"), off = World.Child(gameObject, "OffOff") };
        digicode.pageSwitch = World.Add<InvisibleSwitch>(gameObject);
        // The digicode is the entry's only puzzle, so it is puzzle 0 of that place.
        World.entry.puzzles = new UniqueSortList<AbstractPuzzle> { values = new AbstractPuzzle[] { digicode } };
        look = gameObject.AddComponent<LookInteractive>();
        look.hasPuzzle = true;
        // Points the look interactive at puzzle 0 of place 0 in ABBAYE, the slot that the entry's
        // puzzle list fills just above.
        look.puzzleLoader = new PuzzleLoader { level = LevelType.ABBAYE, placeId = 0, puzzleId = 0 };
        look.runes = new LookRune[0];
        look.soundEvents = new string[0];
        // The spot's distances are kept at 1, so the player stands close to the buttons once
        // there.
        look.interactionSpot = new InteractionSpot { interactiveCamera = new InteractiveCamera(), distanceTargetMax = 1, distanceToActionMax = 1 };
        // Init is called last, after the puzzle flag, loader, runes, sounds and spot are all set.
        look.Init();
        return digicode;
    }

    /// <summary>Moves the selection by steps along the row with the stick, pushed and released each step.</summary>
    private static void StepStick(Player player, int steps)
    {
        // Pushes |steps| times in the direction of the sign; for example, steps = -5 gives five
        // pushes left. The recentre after each push makes every step a fresh deflection, not one
        // long hold.
        for (int i = 0; i < System.Math.Abs(steps); i++)
        {
            Stick(player, System.Math.Sign(steps), 0);
            Stick(player, 0, 0);
        }
    }

    [Fact]
    public void TheStickSelectsTheLeverItPointsToAndActionPullsIt()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            // PadGame plugs an Xbox pad before any input is given.
            GameController gameController = PadGame(player, new Joystick("Xbox Controller"));
            Camera camera = gameController.GetCameraController().GetCamera();
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            // One lever is 3 units straight ahead (+z) and the other 3 units to the left (-x).
            // Both are inside the 5-unit band, so only the stick's direction decides between them.
            ActionInteractive ahead = Lever(humanoid.transform.position + new Vector3(0, 0, 3));
            ActionInteractive left = Lever(humanoid.transform.position + new Vector3(-3, 0, 0));
            // The first Action press switches the game to the pad; the next line checks that the
            // inputs controller became a PadController.
            Press(player, "Action");
            Assert.IsType<PadController>(gameController.GetInputsController());
            // Stick up points at the lever ahead. The player is then on a PadSpot and the cursor
            // sits on that lever's screen point.
            Stick(player, 0, 1);
            World.AssertNoException();
            Assert.IsType<PadSpot>(humanoid.GetCurrentSpot());
            Assert.Equal(camera.WorldToScreenPoint(ahead.transform.position), gameController.GetInputsController().GetCursorPosition());
            // Stick left moves the selection, and the cursor, to the left lever.
            Stick(player, -1, 0);
            Assert.Equal(camera.WorldToScreenPoint(left.transform.position), gameController.GetInputsController().GetCursorPosition());
            // Action on the selected lever sends the player toward it, which puts him on the
            // lever's InteractionSpot.
            Press(player, "Action");
            World.AssertNoException();
            Assert.IsType<InteractionSpot>(humanoid.GetCurrentSpot());
            Stick(player, 0, 0);
            NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
            // Moves the agent onto its destination, so the walk ends at once instead of taking
            // many frames.
            agent.transform.position = agent.destination;
            // Runs up to 300 frames and stops as soon as the left lever leaves state 0.
            for (int i = 0; i < 300 && left.GetState() == 0; i++)
            {
                StandInEngine.Frame();
            }
            World.AssertNoException();
            // Only the lever that was selected when Action was pressed was pulled; the lever ahead
            // stays at 0.
            Assert.Equal(1, left.GetState());
            Assert.Equal(0, ahead.GetState());
        }
        finally
        {
            World.Unplug(player);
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
            // The pad is plugged only once the root menu is up, and a frame then runs before any
            // input.
            player.controllers.Joysticks.Add(new Joystick("Xbox Controller"));
            StandInEngine.Frame();
            // The first press hovers the menu's first button, Play.
            Press(player, "Action");
            Assert.Same(menu.rootMenu.playButton, gameController.GetInputsController().GetOverUI());
            // One push down and a recentre move the hover one button down, to Options, and Play is
            // no longer shown as hovered.
            Stick(player, 0, -1);
            Stick(player, 0, 0);
            Assert.Same(menu.rootMenu.optionButton, gameController.GetInputsController().GetOverUI());
            Assert.False(menu.rootMenu.playButton.IsOver());
            // Action clicks Options. World.EndSwap runs before the current menu is compared with
            // the options menu.
            Press(player, "Action");
            World.EndSwap();
            World.AssertNoException();
            Assert.Same(menu.optionMenu, menu.GetCurrentMenu());
        }
        finally
        {
            World.Unplug(player);
        }
    }

    [Fact]
    public void InTheDigicodeZoomTheStickSelectsADigitAndActionPressesIt()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = PadGame(player, new Joystick("Xbox Controller"));
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            // The -1.35 x offset centres the ten-button row in front of the player, 1 unit up and
            // 3 ahead.
            DigicodePuzzle digicode = Digicode(humanoid.transform.position + new Vector3(-1.35f, 1, 3), out LookInteractive look);
            Press(player, "Action");
            // Sends the player to the look interactive's spot directly rather than through pad
            // selection; the agent is then moved onto its destination and frames run until the
            // spot reports him on action.
            humanoid.ChangeSpot(look.GetNewSpot(humanoid), false);
            NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
            agent.transform.position = agent.destination;
            for (int i = 0; i < 300 && !humanoid.GetCurrentSpot().IsPlayerOnAction(); i++)
            {
                StandInEngine.Frame();
            }
            // Before the zoom opens, the pad hovers nothing.
            Assert.Null(gameController.GetInputsController().GetOverUI());
            // Opening the zoom and running one frame makes button 0 the hovered element.
            gameController.GetUIController().closeZoomUI.SetOnZoom(true);
            StandInEngine.Frame();
            Assert.Same(digicode.buttons[0], gameController.GetInputsController().GetOverUI());
            int selected = 0;
            // The code 5039 is typed as relative moves from the current digit: +5, -5, +3, +6. For
            // example, going from 3 to 9 is six pushes right, and after each move the hovered
            // button must be that digit.
            foreach (int digit in new[] { 5, 0, 3, 9 })
            {
                StepStick(player, digit - selected);
                selected = digit;
                Assert.Same(digicode.buttons[digit], gameController.GetInputsController().GetOverUI());
                Press(player, "Action");
            }
            World.AssertNoException();
            // After the four correct digits the digicode is in state 1, and the ok sound was
            // posted on its own game object.
            Assert.Equal(1, digicode.GetState());
            Assert.Contains(("Play_digicode_ok", digicode.gameObject), AkSoundEngine.postedEvents);
        }
        finally
        {
            World.Unplug(player);
        }
    }

    [Fact]
    public void WhileAPnjTalksThePadSelectsItsBulleAndActionEndsTheTalk()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            GameController gameController = PadGame(player, new Joystick("Xbox Controller"));
            LanguageController languages = gameController.GetLanguageController();
            // A language definition with 3 runes is checked and the controller initialised before
            // the speech is built, so the speech's runes 1 and 2 are within range.
            languages.devotLanguage = ScriptableObject.CreateInstance<LanguageDefinition>();
            languages.devotLanguage.nbRunes = 3;
            languages.devotLanguage.CheckLanguage();
            languages.Init();
            Camera camera = gameController.GetCameraController().GetCamera();
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();
            Speech speech = ScriptableObject.CreateInstance<Speech>();
            speech.speechLines = new[] { new SpeechLine { runes = new[] { 1, 2 }, i18n = World.Entry("Hello"), language = LanguageType.DEVOTS } };
            speech.soundEvents = new string[0];
            // The transition has no conditions and leads to state 1; the first step uses it once
            // the talk ends.
            PNJ.PNJTransition afterTalk = new PNJ.PNJTransition { conditions = new AbstractInteractiveState.OperatedOperation[0], targetState = 1 };
            // The PNJ stands 6 units along the camera's view. Its first step waits for a talk
            // without a cinematic, using the speech and transition above; its second step waits
            // for nothing.
            PNJ pnj = World.Pnj(World.entry, camera.transform.position + camera.transform.forward * 6, World.PnjStep(null, PNJ.PNJWaitType.WAIT_TALK_NO_CINEMATIC, speech, afterTalk), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
            Press(player, "Action");
            humanoid.ChangeSpot(pnj.GetNewSpot(humanoid), false);
            NavMeshAgent agent = humanoid.transform.parent.GetComponent<NavMeshAgent>();
            agent.transform.position = agent.destination;
            HumanoidAnimator animator = pnj.GetHumanoid().GetAnimator();
            // Runs frames until the PNJ's animator is in talk, at most 300.
            for (int i = 0; i < 300 && !animator.IsOnTalk(); i++)
            {
                StandInEngine.Frame();
            }
            // Steps the talk forward by hand: start the speech, run a frame, end the bubble's
            // action, stop the animator's action, run a frame, so the speech bubbles are displayed
            // when the hover is checked.
            animator.StartSpeech();
            StandInEngine.Frame();
            pnj.GetSpeechUI().GetComponentInChildren<BullesUI>().EndAction();
            animator.StopAction();
            StandInEngine.Frame();
            World.AssertNoException();
            // The pad hovers the trad element of the first bubble, and the PNJ is still in state 0
            // before the press.
            Assert.Same(pnj.GetSpeechUI().GetFirstBulle().trad, gameController.GetInputsController().GetOverUI());
            Assert.Equal(0, pnj.GetState());
            // Action on that bubble ends the talk, and the transition takes the PNJ to state 1.
            Press(player, "Action");
            StandInEngine.Frame();
            World.AssertNoException();
            Assert.Equal(1, pnj.GetState());
        }
        finally
        {
            World.Unplug(player);
        }
    }

    [Fact]
    public void InGameADualSenseLightsItsBarInTheColourOfThePlace()
    {
        Player player = ReInput.players.GetPlayer(0);
        try
        {
            // The DualSense extension is kept in a variable, so its light colour can be read after
            // the game sets it.
            Rewired.ControllerExtensions.DualSenseExtension dualSense = new Rewired.ControllerExtensions.DualSenseExtension();
            GameController gameController = PadGame(player, new Joystick("Sony DualSense", dualSense));
            LevelColors colors = World.placeController.levelDefinition.GetPlaceColors(World.entry);
            // The place's PS5 colour is set to pure green after the game is built but before the
            // first press.
            colors.ps5Color = new Color(0, 1, 0, 1);
            // The first Action press switches to the pad, whose controller type is reported as PS,
            // and the light bar then holds the place's colour.
            Press(player, "Action");
            World.AssertNoException();
            Assert.IsType<PadController>(gameController.GetInputsController());
            Assert.Equal(InputsController.ControllerType.PS, gameController.GetInputsController().GetControllerType());
            Assert.Equal(colors.ps5Color, dualSense.lightColor);
        }
        finally
        {
            World.Unplug(player);
        }
    }
}

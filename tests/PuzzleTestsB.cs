/*
 * Runs xUnit scenarios against puzzles that each sit inside a LookInteractive hosted in the entry
 * place, driving them the way play would: items handed to elements, mouse presses and drags,
 * frames, and direct calls to methods that animation events would otherwise trigger. Each test
 * starts with World.NewGame, builds the puzzle's fields by hand, zooms the player in through Zoom,
 * acts, and checks states, animator flags and posted sound events. The static field zoomed ties
 * Zoom to Step and Drag: every frame-advancing helper except Click and DropRune's direct calls
 * feeds that look's LoopInteraction, so Zoom (or an explicit assignment) must come before any
 * Step. Each test ends with World.AssertNoException.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Puzzles hosted by a LookInteractive in the entry place, driven by mouse, items and animation events.</summary>
public class PuzzleTestsB
{
    /// <summary>
    /// Creates element T through World.Add with the puzzle's GameObject as parent and sets its
    /// element id and sound event list. The tests pass ids that carry meaning of their own, such as
    /// weights 100/200/500 in the balance test or -1 for the lens and start buttons.
    /// </summary>
    private static T Element<T>(AbstractPuzzle puzzle, int id = 0, params string[] sounds) where T : AbstractPuzzleElement
    {
        T element = World.Add<T>(puzzle.gameObject);
        element.puzzleElementId = id;
        element.soundEvents = sounds;
        return element;
    }

    private static ItemDefinition Item(ItemType type)
    {
        // Each call makes a fresh ItemDefinition asset, so items are never shared between calls.
        // The empty conditions array keeps the item free of extra operation requirements while
        // still being non-null.
        ItemDefinition item = ScriptableObject.CreateInstance<ItemDefinition>();
        item.conditions = new AbstractInteractiveState.InteractiveOperation[0];
        item.itemType = type;
        return item;
    }

    /// <summary>
    /// Shared by every test in the class. Zoom sets it, and Step reads it on each frame. Because it
    /// is static, a test that calls Step before Zoom would loop the look left over from an earlier
    /// test.
    /// </summary>
    private static LookInteractive zoomed;

    /// <summary>
    /// The steps mirror entering a zoom: start the interaction, finish the zoom cut, then mark the
    /// close-zoom UI as zoomed. Tests check ForceQuit and states only after this.
    /// </summary>
    private static HumanoidMove Zoom(LookInteractive look)
    {
        zoomed = look;
        // The humanoid is fetched from the game controller rather than passed in, so every zoom in
        // a test uses the same player.
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        look.OnZoomCut(humanoid);
        GameController.GetInstance().GetUIController().closeZoomUI.SetOnZoom(true);
        return humanoid;
    }

    private static bool Missing()
    {
        // Scans the whole postedEvents collection, not its last entry. It therefore cannot tell
        // which call posted the missing-object sound, only that one was posted at some point.
        return AkSoundEngine.postedEvents.Any(e => e.name == "Play_player_missingObject");
    }

    private static ActionInteractive Action(GameObject parent, string name)
    {
        // Builds a bare ActionInteractive for puzzles to drive. The tests using it expect states
        // from 0 to 2 at most, which matches the three entries of the states array. The empty
        // sound list avoids a null array when the action posts sounds.
        ActionInteractive action = World.Add<ActionInteractive>(parent, name);
        action.states = new ActionInteractive.ActionInteractiveState[3];
        action.soundEvents = new string[0];
        return action;
    }

    /// <summary>A frame of the player loop with the zoomed look's interaction loop.</summary>
    private static void Step(int frames = 1)
    {
        for (int i = 0; i < frames; i++)
        {
            StandInEngine.Frame();
            // Runs after the engine frame, so the look's loop sees input and time already updated
            // for that frame.
            zoomed.LoopInteraction(GameController.GetInstance().GetPlayerController().GetHumanoid());
        }
    }

    /// <summary>A mouse click: pressed and released, with the element's own check on each frame.</summary>
    private static void Click(AbstractPuzzleElement element)
    {
        // CheckClick is called once after the pressed frame and once after the released frame. The
        // element therefore sees both the press and the release without waiting for Step's look
        // loop. Click never touches zoomed.
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        element.CheckClick();
        Input.SetMouseButton(0, false);
        StandInEngine.Frame();
        element.CheckClick();
    }

    /// <summary>A mouse drag of the element from where it stands to a point on screen.</summary>
    private static void Drag(System.Action checkClick, Vector3 from, Vector3 to)
    {
        // Takes the click check as a delegate so the same routine serves church buttons, valves,
        // pumps, wheels and circle runes. The mouse is placed before the press so the press frame
        // already reports the start point.
        Input.mousePosition = from;
        Input.SetMouseButton(0, true);
        Step();
        // The element's CheckClick runs only on the press frame. The move and the release that
        // follow reach it only through the Steps, which also run the zoomed look's loop.
        checkClick();
        // The position jumps to the end point in a single frame, so the element sees one move of
        // the full distance. For example, 500→410 is a 90-pixel move to the left.
        Input.mousePosition = to;
        Step();
        Input.SetMouseButton(0, false);
        Step();
    }

    [Fact]
    public void TorchIsPlacedOnlyWithTheTorch()
    {
        World.NewGame();
        TorchPuzzle torch = World.Puzzle<TorchPuzzle>();
        torch.torch = Element<TorchDropPuzzle>(torch);
        torch.torch.lookTorchInteractive = World.Add<LookInteractive>(torch.gameObject, "TorchLook");
        LookInteractive look = World.Host(torch);
        HumanoidMove humanoid = Zoom(look);
        // A lighter (BRIQUET) is the wrong item. The test expects the state to stay 0, the
        // missing-object sound to play, and quitting to be refused while unsolved.
        torch.torch.OnItem(Item(ItemType.BRIQUET));
        Assert.Equal(0, torch.GetState());
        Assert.True(Missing());
        Assert.False(look.ForceQuit(humanoid));
        // The torch item solves the puzzle. The puzzle and the torch's own look both go to state
        // 1, and only then is quitting allowed.
        torch.torch.OnItem(Item(ItemType.TORCHE));
        Assert.Equal(1, torch.GetState());
        Assert.Equal(1, torch.torch.lookTorchInteractive.GetState());
        Assert.True(look.ForceQuit(humanoid));
        World.AssertNoException();
    }

    [Fact]
    public void MonkeyEatsFruitAndTheShowPlaysButAttacksOtherwise()
    {
        World.NewGame();
        TheatrePuzzle theatre = World.Puzzle<TheatrePuzzle>();
        Animator show = theatre.gameObject.AddComponent<Animator>();
        // The four sound names are passed in this order to the monkey's event list. The test only
        // checks that the third one, Play_turn, is posted on the monkey's object.
        theatre.monkey = Element<TheatreMonkeyPuzzle>(theatre, 0, "Play_eat", "Play_attack", "Play_turn", "Play_hide");
        theatre.monkey.theatre = theatre;
        theatre.monkey.gameObject.AddComponent<BoxCollider>();
        theatre.monkey.monkeyAnimator = theatre.monkey.gameObject.AddComponent<Animator>();
        theatre.monkey.fruit = World.Child(theatre.gameObject, "Fruit");
        LookInteractive look = World.Host(theatre);
        theatre.look = look;
        Zoom(look);
        // A wrong item (the lens) sets the Attack flag. While attacking, the test expects OnAction
        // to return true.
        theatre.monkey.OnItem(Item(ItemType.LENS));
        Assert.True(theatre.monkey.monkeyAnimator.GetBool("Attack"));
        Assert.True(theatre.OnAction());
        // Calls EndAttack directly, standing in for the attack animation's end event. The monkey
        // must leave the attack before it can be fed.
        theatre.monkey.EndAttack();
        theatre.monkey.OnItem(Item(ItemType.FRUITS_2));
        Assert.True(theatre.monkey.monkeyAnimator.GetBool("Eat"));
        // Feeding alone does not solve the puzzle: the state is still 0 until EndEat, the eat
        // animation's end event, runs.
        Assert.Equal(0, theatre.GetState());
        theatre.monkey.EndEat();
        // After EndEat, the puzzle and the hosting look both reach state 1. The show Animator,
        // added on the theatre's own object, is enabled with Play set.
        Assert.Equal(1, theatre.GetState());
        Assert.Equal(1, look.GetState());
        Assert.True(show.enabled);
        Assert.True(show.GetBool("Play"));
        Assert.True(theatre.IsPlaying());
        Assert.Contains(("Play_turn", theatre.monkey.gameObject), AkSoundEngine.postedEvents);
        World.AssertNoException();
    }

    [Fact]
    public void WagonLeavesAfterTheWaitOnlyWhenSwitchedAndNoLauncherRuns()
    {
        World.NewGame();
        WagonAutoLaunchPuzzle wagon = World.Add<WagonAutoLaunchPuzzle>(World.entry.gameObject);
        wagon.soundEvents = new string[0];
        // A wait of 0.5 s, checked below in frame counts: after the launcher is released, 20
        // frames are not enough for action1 to change but 40 frames are.
        wagon.waitTime = 0.5f;
        wagon.switchAction = Action(wagon.gameObject, "Switch");
        wagon.action1 = Action(wagon.gameObject, "Action1");
        wagon.action2 = Action(wagon.gameObject, "Action2");
        wagon.actionLauncher1 = World.Add<InvisibleSwitch>(wagon.gameObject);
        wagon.actionLauncher2 = World.Add<InvisibleSwitch>(wagon.gameObject);
        wagon.Resume();
        // The wagon is added to the entry place's operated list, which is the step that lets the
        // frames drive it. No look or zoom is involved in this test.
        World.entry.allOperateds.Add(wagon);
        // With the switch off, 60 frames leave action1 at 0.
        for (int i = 0; i < 60; i++) StandInEngine.Frame();
        Assert.Equal(0, wagon.action1.GetState());
        wagon.switchAction.ForceState(1);
        // The switch is on, but launcher 1 is running, so the test expects no departure over 60
        // frames.
        wagon.actionLauncher1.ForceState(1);
        for (int i = 0; i < 60; i++) StandInEngine.Frame();
        Assert.Equal(0, wagon.action1.GetState());
        // Releasing the launcher starts the count. Frames 1-20 leave action1 at 0, and frames
        // 21-40 move it to 1.
        wagon.actionLauncher1.ForceState(0);
        for (int i = 0; i < 20; i++) StandInEngine.Frame();
        Assert.Equal(0, wagon.action1.GetState());
        for (int i = 0; i < 20; i++) StandInEngine.Frame();
        Assert.Equal(1, wagon.action1.GetState());
        // Once it leaves, the switch is expected back at 0. Setting it again sends the wagon the
        // other way: action1 returns to 0 and action2 goes to 1.
        Assert.Equal(0, wagon.switchAction.GetState());
        wagon.switchAction.ForceState(1);
        for (int i = 0; i < 40; i++) StandInEngine.Frame();
        Assert.Equal(0, wagon.action1.GetState());
        Assert.Equal(1, wagon.action2.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void TankTransmutesEachIngotOnlyInItsOwnSlot()
    {
        World.NewGame();
        TransmutationTankPuzzle tank = World.Puzzle<TransmutationTankPuzzle>();
        tank.lingotAnimator = tank.gameObject.AddComponent<Animator>();
        tank.orState = Action(tank.gameObject, "Or");
        tank.argentState = Action(tank.gameObject, "Argent");
        // Two slots with ids 0 and 1. Each slot gets its full and error sound names and its own
        // lights animator, balance button and light below.
        tank.slots = new[] { 0, 1 }.Select(i => Element<TransmutationTankSlotPuzzle>(tank, i, "Play_full", "Play_error")).ToArray();
        foreach (TransmutationTankSlotPuzzle slot in tank.slots)
        {
            slot.lightsAnimator = slot.gameObject.AddComponent<Animator>();
            slot.balanceButton = World.Add<TransmutationBalanceButtonPuzzle>(slot.gameObject);
            slot.balanceButton.overMesh = World.Add<MeshRenderer>(slot.gameObject);
            slot.balanceButton.lightPuzzle = World.Add<TransmutationBalanceLightPuzzle>(slot.gameObject);
            slot.balanceButton.lightPuzzle.animator = slot.balanceButton.lightPuzzle.gameObject.AddComponent<Animator>();
        }
        tank.lingot = Element<TransmutationTankLingotPuzzle>(tank);
        tank.lingot.orState = tank.orState;
        tank.lingot.argentState = tank.argentState;
        LookInteractive look = World.Host(tank);
        Zoom(look);
        // Without the zoom the items would be offered outside any interaction. Here the lens (a
        // non-ingot) is refused with the missing-object sound.
        tank.slots[0].OnItem(Item(ItemType.LENS));
        Assert.True(Missing());
        // Gold placed in slot 0 is the wrong slot. The test expects orState 1 with slot 0's Error
        // flag, so 1 marks a gold ingot lying in a wrong slot.
        tank.slots[0].OnItem(Item(ItemType.LINGOT_OR));
        Assert.Equal(1, tank.orState.GetState());
        Assert.True(tank.slots[0].lightsAnimator.GetBool("Error"));
        // Clicking the ingot takes it back: orState returns to 0 and the tank's animator gets
        // Take.
        Click(tank.lingot);
        Assert.Equal(0, tank.orState.GetState());
        Assert.True(tank.lingotAnimator.GetBool("Take"));
        // Gold in slot 1 gives orState 2, its right slot. The tank stays at 0 until silver reaches
        // state 2 in slot 0, and only then does the tank go to 1.
        tank.slots[1].OnItem(Item(ItemType.LINGOT_OR));
        Assert.Equal(2, tank.orState.GetState());
        Assert.Equal(0, tank.GetState());
        tank.slots[0].OnItem(Item(ItemType.LINGOT_ARGENT));
        Assert.Equal(2, tank.argentState.GetState());
        Assert.Equal(1, tank.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void ChurchDoorOpensOnTargets2031()
    {
        World.NewGame();
        ChurchLockPuzzle churchLock = World.Puzzle<ChurchLockPuzzle>();
        ActionInteractive door = Action(World.entry.gameObject, "Door");
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        foreach (ZoneCamera zone in World.entry.GetComponentsInChildren<ZoneCamera>())
        {
            // Fixes the field of view on every zone camera and on the camera itself. Zone changes
            // then cannot alter the projection used to turn the targets into screen points for the
            // drags.
            zone.cameraFov = camera.fieldOfView = 60f;
        }
        Transform[] targets = Enumerable.Range(0, 4).Select(i => World.Add<Transform>(churchLock.gameObject, "Target" + i)).ToArray();
        for (int i = 0; i < 4; i++)
        {
            // Target i sits 3 units in front of the camera and 0.3·i units up. For example, target
            // 3 is 0.9 units up, so each target projects to a distinct screen height.
            targets[i].position = camera.transform.position + camera.transform.forward * 3f + camera.transform.up * (0.3f * i);
        }
        churchLock.buttons = Enumerable.Range(0, 4).Select(i => Element<ChurchButtonPuzzle>(churchLock, i, "Play_grab", "Play_snap")).ToArray();
        foreach (ChurchButtonPuzzle button in churchLock.buttons)
        {
            button.targets = targets;
            // A snap distance of 2 with targets only 0.3 units apart. The test relies on the drop
            // picking the nearest target, which it checks right after the first drag.
            button.targetSnap = 2f;
            button.runeMesh = World.Add<MeshRenderer>(button.gameObject, "Rune");
            button.rollMesh = World.Add<MeshRenderer>(button.gameObject, "Roll");
            button.inscription = ScriptableObject.CreateInstance<Inscription>();
            // Each button's inscription holds a single rune equal to its element id, so button i
            // shows rune i.
            button.inscription.inscription = new SpeechLine { runes = new[] { button.puzzleElementId }, i18n = World.Entry("rune"), language = LanguageType.DEVOTS };
        }
        // The door is passed to Host next to the puzzle. The test expects it to reach state 1 only
        // after the unzoom ends.
        LookInteractive look = World.Host(churchLock, door);
        HumanoidMove humanoid = Zoom(look);
        // solution[i] is the target index for button i, so the buttons go 0→2, 1→0, 2→3 and 3→1,
        // matching the digits in the test name.
        int[] solution = { 2, 0, 3, 1 };
        // This first drag starts at target 0's screen point, not at button 0. The test expects
        // button 0 to report target 3 as its current drag target, and quitting to stay refused
        // with the lock unsolved.
        Drag(churchLock.buttons[0].CheckClick, camera.WorldToScreenPoint(targets[0].position), camera.WorldToScreenPoint(targets[3].position));
        Assert.Equal(3, churchLock.buttons[0].GetCurrentDragTarget());
        Assert.False(look.ForceQuit(humanoid));
        for (int i = 0; i < 4; i++)
        {
            // Each drag starts at the button's own projected position and ends on its solution
            // target. The drag for button 0 overrides its earlier target 3.
            Drag(churchLock.buttons[i].CheckClick, camera.WorldToScreenPoint(churchLock.buttons[i].transform.position), camera.WorldToScreenPoint(targets[solution[i]].position));
        }
        Assert.True(look.ForceQuit(humanoid));
        look.OnUnZoomEnd(humanoid);
        Assert.Equal(1, door.GetState());
        World.AssertNoException();
    }

    /// <summary>
    /// Wraps Element for rotating parts with two positions, a 5° snap and a speed rate of 1. The
    /// angle step decides how far one position turns: 90 for the valve and wheels, 30 for the pump.
    /// </summary>
    private static T Rotate<T>(AbstractPuzzle puzzle, int id, int angleStep) where T : AbstractRotateElementPuzzle
    {
        T element = Element<T>(puzzle, id);
        element.nbPositions = 2;
        element.angleStep = angleStep;
        element.snapAngle = 5f;
        element.rotationSpeedRate = 1f;
        return element;
    }

    [Fact]
    public void FoundryPoursTheIngotOnlyWhenPumped()
    {
        World.NewGame();
        FoundryPuzzle foundry = World.Puzzle<FoundryPuzzle>();
        // The foundry's error, pour and silver sounds are set on the puzzle itself, not on an
        // element.
        foundry.soundEvents = new[] { "Play_error", "Play_pour", "Play_silver" };
        foundry.errorAnimator = foundry.gameObject.AddComponent<Animator>();
        foundry.lookRunes = new LookRune[0];
        foundry.metal = World.Add<FoundryMetalPuzzle>(foundry.gameObject);
        foundry.metal.animator = foundry.metal.gameObject.AddComponent<Animator>();
        foundry.silver = Element<FoundrySilverSlotPuzzle>(foundry, 0);
        foundry.silver.ampouleOn = World.Child(foundry.silver.gameObject, "On");
        foundry.silver.ampouleOff = World.Child(foundry.silver.gameObject, "Off");
        foundry.button = Element<FoundryButtonPuzzle>(foundry, 1);
        foundry.button.overMesh = World.Add<MeshRenderer>(foundry.button.gameObject);
        // One switch is shared by the valve and the pump. The valve opens it and the pump depends
        // on it, so the valve must be turned before pumping.
        InvisibleSwitch fluid = World.Add<InvisibleSwitch>(foundry.gameObject);
        foundry.valve = Rotate<FoundryValvePuzzle>(foundry, 2, 90);
        foundry.valve.fluidSwitch = fluid;
        foundry.pump = Rotate<FoundryPumpPuzzle>(foundry, 3, 30);
        foundry.pump.fluidSwitch = fluid;
        foundry.pump.needle = World.Add<Transform>(foundry.pump.gameObject);
        foundry.pump.ampouleOn = World.Child(foundry.pump.gameObject, "On");
        foundry.pump.ampouleOff = World.Child(foundry.pump.gameObject, "Off");
        foundry.pump.downBeginTime = 10f;
        foundry.pump.smoothRate = 60f;
        LookInteractive look = World.Host(foundry);
        foundry.look = look;
        HumanoidMove humanoid = Zoom(look);
        // The lens is refused. Cutlery (COUVERTS) put in the silver slot moves the foundry and its
        // look to state 2.
        foundry.silver.OnItem(Item(ItemType.LENS));
        Assert.True(Missing());
        foundry.silver.OnItem(Item(ItemType.COUVERTS));
        Assert.Equal(2, foundry.GetState());
        Assert.Equal(2, look.GetState());
        // Pressing the button before the pump is pumped keeps state 2 and sets Error on the error
        // animator.
        Click(foundry.button);
        Assert.Equal(2, foundry.GetState());
        Assert.True(foundry.errorAnimator.GetBool("Error"));
        // A 90-pixel drag to the left turns the valve one 90° step. The three extra frames let it
        // settle before the fluid switch is checked at 1.
        Drag(foundry.valve.CheckClick, new Vector3(500, 300), new Vector3(410, 300));
        Step(3);
        Assert.Equal(1, fluid.GetState());
        // Seven 30-pixel drags with 60 frames after each. The test expects the pump to be pumped
        // after this sequence and does not check the count between drags.
        for (int i = 0; i < 7; i++)
        {
            Drag(foundry.pump.CheckClick, new Vector3(500, 300), new Vector3(470, 300));
            Step(60);
        }
        Assert.True(foundry.pump.IsPumped());
        // With the pump pumped, the same button press moves the foundry to state 3 and sets
        // LaunchMetal.
        Click(foundry.button);
        Assert.Equal(3, foundry.GetState());
        Assert.True(foundry.metal.animator.GetBool("LaunchMetal"));
        // Runs the metal animation's end directly. Quitting is allowed afterwards.
        foundry.metal.StopAnimation();
        Assert.True(look.ForceQuit(humanoid));
        World.AssertNoException();
    }

    /// <summary>
    /// Creates a balance light with its own Animator, whose Error flag and StopAnimation the
    /// balance test checks and calls.
    /// </summary>
    private static TransmutationBalanceLightPuzzle Light(GameObject parent)
    {
        TransmutationBalanceLightPuzzle light = World.Add<TransmutationBalanceLightPuzzle>(parent);
        light.animator = light.gameObject.AddComponent<Animator>();
        return light;
    }

    [Fact]
    public void BalanceDosesPowdersIntoTheMeltingPotThatMakesTheAlloy()
    {
        World.NewGame();
        TransmutationMeltingPuzzle melting = World.Puzzle<TransmutationMeltingPuzzle>();
        melting.lightAnimator = melting.gameObject.AddComponent<Animator>();
        melting.alliageAnimator = World.Add<Animator>(melting.gameObject, "Alliage");
        melting.startButton = Element<TransmutationMeltingButtonPuzzle>(melting, 0);
        melting.startButton.overMesh = World.Add<MeshRenderer>(melting.startButton.gameObject);
        melting.startButton.lookRune = World.Add<LookRune>(melting.startButton.gameObject);
        melting.startButton.lookRune.inscription = ScriptableObject.CreateInstance<Inscription>();
        melting.startButton.lookRune.inscription.inscription = new SpeechLine { runes = new[] { 1 }, i18n = World.Entry("rune"), language = LanguageType.DEVOTS };
        melting.clearButton = Element<TransmutationMeltingClearButtonPuzzle>(melting, 1);
        melting.clearButton.overMesh = World.Add<MeshRenderer>(melting.clearButton.gameObject);
        melting.alliageFlag = World.Add<InvisibleSwitch>(melting.gameObject);
        melting.goodAlliageFlag = World.Add<InvisibleSwitch>(melting.gameObject);
        melting.alliageDoorFlag = World.Add<ExternalState>(melting.gameObject);
        // Points the alloy-door flag at an interactive of place 1 in the abbaye level through its
        // loader.
        melting.alliageDoorFlag.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 1 };
        TransmutationBalancePuzzle balance = World.Puzzle<TransmutationBalancePuzzle>();
        balance.melting = melting;
        melting.balancePuzzle = balance;
        balance.pan = World.Add<Transform>(balance.gameObject, "Pan");
        balance.arm = World.Add<Transform>(balance.gameObject, "Arm");
        balance.pointer = World.Add<Transform>(balance.gameObject, "Pointer");
        balance.lights = Enumerable.Range(0, 3).Select(i => new TransmutationBalancePuzzle.TransmutationBalanceLight { lightOn = World.Child(balance.gameObject, "On"), lightOff = World.Child(balance.gameObject, "Off") }).ToArray();
        // The element id is the weight's value in grams-like units: 100, 200 and 500. Weights are
        // added to the pan in the dose loop.
        balance.weights = new[] { 100, 200, 500 }.Select(w => Element<TransmutationBalanceWeightPuzzle>(balance, w)).ToArray();
        foreach (TransmutationBalanceWeightPuzzle weight in balance.weights)
        {
            weight.panPosition = balance.pan;
        }
        // Id -1 keeps the start button out of the 0-3 id range the powder buttons use.
        balance.startButton = Element<TransmutationBalanceStartPuzzle>(balance, -1);
        balance.startButton.overMesh = World.Add<MeshRenderer>(balance.startButton.gameObject);
        balance.startButton.lightPuzzle = Light(balance.gameObject);
        balance.buttons = new[] { 0, 1, 2, 3 }.Select(i => Element<TransmutationBalanceButtonPuzzle>(balance, i)).ToArray();
        foreach (TransmutationBalanceButtonPuzzle button in balance.buttons)
        {
            button.overMesh = World.Add<MeshRenderer>(button.gameObject);
            button.lightPuzzle = Light(button.gameObject);
            // Button i wants the pan total weightSolution[i]. The running totals 100, 100+200 =
            // 300 and 300+500 = 800 match buttons 0, 1 and 2. This is why the dose loop only ever
            // adds weights.
            button.weightSolution = new[] { 100, 300, 800, 100 }[button.puzzleElementId];
            button.weightIndicator = World.Add<InvisibleSwitch>(button.gameObject);
            button.powder = World.Add<TransmutationBalancePowderPuzzle>(button.gameObject);
            button.powder.animator = button.powder.gameObject.AddComponent<Animator>();
            button.powder.arm = World.Add<TransmutationBalanceArmPuzzle>(button.gameObject);
            button.powder.arm.animator = button.powder.arm.gameObject.AddComponent<Animator>();
            button.powder.arm.lightPuzzle = button.lightPuzzle;
            button.powder.arm.puzzle = balance;
        }
        // Only button 3 gets an ActionInteractive state, the tank. Its state stays 0 through every
        // dose.
        balance.buttons[3].state = Action(balance.gameObject, "Tank");
        // The melting pot reads the weight indicators of the three powder buttons only, not the
        // tank button's.
        melting.weightsIndicators = balance.buttons.Take(3).Select(b => b.weightIndicator).ToArray();
        LookInteractive lookMelting = World.Host(melting);
        balance.lookMelting = lookMelting;
        LookInteractive look = World.Host(balance);
        HumanoidMove humanoid = Zoom(look);
        // Pressing start with no powder chosen sets Error on the start light. StopAnimation clears
        // it so the next flag check reflects the next press.
        Click(balance.startButton);
        Assert.True(balance.startButton.lightPuzzle.animator.GetBool("Error"));
        balance.startButton.lightPuzzle.StopAnimation();
        // Choosing button 3 with the 100 weight on the pan does not dose the pot: melting stays at
        // 0 and button 3's light shows Error. The 100 weight stays on the pan for dose 1.
        Click(balance.buttons[3]);
        Click(balance.weights[0]);
        Click(balance.startButton);
        Assert.Equal(0, melting.GetState());
        Assert.True(balance.buttons[3].lightPuzzle.animator.GetBool("Error"));
        balance.buttons[3].lightPuzzle.StopAnimation();
        balance.startButton.lightPuzzle.StopAnimation();
        // Doses 1-3 choose buttons 0-2 in order. Dose 1 reuses the 100 already on the pan, and
        // doses 2 and 3 add 200 then 500. The pot and its look move to the dose number after each
        // start press.
        for (int dose = 1; dose <= 3; dose++)
        {
            Click(balance.buttons[dose - 1]);
            Assert.Equal(0, balance.buttons[3].GetState());
            if (dose > 1)
            {
                Click(balance.weights[dose - 1]);
            }
            Click(balance.startButton);
            Assert.Equal(dose, melting.GetState());
            Assert.Equal(dose, lookMelting.GetState());
            Step(30);
            // After 30 frames, the powder's action end and the arm's animation end run directly,
            // freeing the balance for the next dose.
            balance.buttons[dose - 1].powder.StopAction();
            balance.buttons[dose - 1].powder.arm.StopAnimation();
        }
        // The third indicator at 1 and the third light on show the third dose was recorded.
        Assert.Equal(1, balance.buttons[2].weightIndicator.GetState());
        Assert.True(balance.lights[2].lightOn.activeSelf);
        Assert.True(look.ForceQuit(humanoid));
        // Leaves the balance look, then zooms into the melting look by hand. Setting zoomed keeps
        // any later Step on the melting look. The Clicks below advance frames without using it.
        look.StopInteraction(humanoid);
        lookMelting.StartInteraction(humanoid, null);
        lookMelting.OnZoomCut(humanoid);
        zoomed = lookMelting;
        // With three doses in, starting the pot sets both alloy flags and empties the pot back to
        // state 0.
        Click(melting.startButton);
        Assert.Equal(1, melting.alliageFlag.GetState());
        Assert.Equal(1, melting.goodAlliageFlag.GetState());
        Assert.Equal(0, melting.GetState());
        melting.StopAnimation();
        // A second start on the empty pot sets Error, and the clear button sets Empty.
        Click(melting.startButton);
        Assert.True(melting.lightAnimator.GetBool("Error"));
        melting.StopAnimation();
        Click(melting.clearButton);
        Assert.True(melting.lightAnimator.GetBool("Empty"));
        World.AssertNoException();
    }

    /// <summary>Frames of the tap game where every animation ends at once (the buttons' and hand's animation events), until the condition holds.</summary>
    private static void Play(TapTapPuzzle tap, System.Func<bool> until)
    {
        // Stops when the condition holds or after 600 frames. If the condition never holds it
        // returns silently, and the next assertions fail instead.
        for (int i = 0; i < 600 && !until(); i++)
        {
            Step();
            // Ending every animation each frame stands in for the animation events, so buttons and
            // the hand can move to their next phase without waiting for real clips.
            foreach (TapTapButtonPuzzle button in tap.buttons)
            {
                button.StopAnimation();
            }
            tap.hand.StopAnimation();
        }
    }

    [Fact]
    public void TapTapIsWonByHittingTheIdiotAndLosesPointsOnTheBards()
    {
        World.NewGame();
        TapTapPuzzle tap = World.Puzzle<TapTapPuzzle>();
        tap.rouesAnimator = tap.gameObject.AddComponent<Animator>();
        tap.hand = World.Add<Animator>(tap.gameObject, "Hand").gameObject.AddComponent<TapTapHandPuzzle>();
        tap.cursor = World.Add<TapTapCursorPuzzle>(tap.gameObject, "Cursor");
        // Equal minimum and maximum offsets with a high speed leave the cursor no range to vary.
        tap.cursor.minOffset = tap.cursor.maxOffset = 1f;
        tap.cursor.speed = 100f;
        // Win at a score of 2 and lose at -5. Each bard press costs 1 point.
        tap.scoreWin = 2;
        tap.scoreLoose = -5;
        tap.bardeLoosePoints = 1;
        tap.otherPuzzle = World.Add<FlappiPuzzle>(tap.gameObject);
        tap.pnj = Pnj(3);
        // The single combination pairs the IDIOT and BARDE1 button types.
        tap.combinaisons = new[] { new TapTapPuzzle.TapTapCombinaison { button1 = TapTapPuzzle.TapTapButtonType.IDIOT, button2 = TapTapPuzzle.TapTapButtonType.BARDE1 } };
        tap.buttons = Enumerable.Range(0, 5).Select(i => Element<TapTapButtonPuzzle>(tap, i)).ToArray();
        foreach (TapTapButtonPuzzle button in tap.buttons)
        {
            button.gameObject.AddComponent<Animator>();
            button.root = World.Child(button.gameObject, "Root");
            button.buttonTypes = Enumerable.Range(0, 4).Select(i => World.Child(button.root, "Type" + i)).ToArray();
            button.hand = tap.hand;
            // Each button's elementId copies its puzzle element id, 0-4.
            button.elementId = button.puzzleElementId;
        }
        LookInteractive look = World.Host(tap);
        HumanoidMove humanoid = Zoom(look);
        // Waits for button 1 to show, then clicks it. Afterwards the test waits for button 0 to
        // show before hitting it.
        Play(tap, () => tap.buttons[1].IsDisplayed());
        Click(tap.buttons[1]);
        Play(tap, () => tap.buttons[0].IsDisplayed());
        // Four hits on button 0. Before each one quitting is still refused. After each hit the
        // play loop also stops once quitting becomes possible, so a win ends the waiting early.
        for (int hit = 1; hit <= 4; hit++)
        {
            Assert.False(look.ForceQuit(humanoid));
            Click(tap.buttons[0]);
            Play(tap, () => tap.buttons[0].IsDisplayed() || look.ForceQuit(humanoid));
        }
        Assert.True(look.ForceQuit(humanoid));
        Assert.Equal(1, tap.GetState());
        // Ending the unzoom after the win moves the puzzle's PNJ to state 2.
        look.OnUnZoomEnd(humanoid);
        Assert.Equal(2, tap.pnj.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void FlappiIsWonWhenTheTimerEndsUntouchedAndLostWhenHit()
    {
        World.NewGame();
        FlappiPuzzle flappi = World.Puzzle<FlappiPuzzle>();
        flappi.soundEvents = new[] { "Play_hit" };
        flappi.rouesAnimator = flappi.gameObject.AddComponent<Animator>();
        // A puzzle time of 1 s. The untouched round below is not over after 30 frames but is over
        // after 40 more.
        flappi.puzzleTimeMax = 1f;
        flappi.pillarSpeed = 1f;
        flappi.nbPillarMax = 10;
        flappi.cursor = World.Child(flappi.gameObject, "Cursor");
        flappi.otherPuzzle = World.Add<TapTapPuzzle>(flappi.gameObject);
        flappi.pnj = Pnj(3);
        flappi.pillarTemplate = World.Add<FlappiPillarPuzzle>(flappi.gameObject, "Pillar");
        flappi.pillarTemplate.pillarTypes = Enumerable.Range(0, 4).Select(i => World.Child(flappi.pillarTemplate.gameObject, "Type" + i)).ToArray();
        flappi.button = Element<FlappiButtonPuzzle>(flappi, 0);
        flappi.button.bird = World.Add<FlappiBirdPuzzle>(flappi.gameObject, "Bird");
        flappi.button.bird.birdAnimator = flappi.button.bird.gameObject.AddComponent<Animator>();
        flappi.button.bird.upLocalPosition = new Vector3(0f, 1f, 0f);
        flappi.button.bird.upSpeed = 5f;
        flappi.button.bird.downSpeed = 1f;
        LookInteractive look = World.Host(flappi);
        HumanoidMove humanoid = Zoom(look);
        // Holding the mouse for one frame, then calling OnEnter, makes the bird flap. The test
        // checks it rose above y = 0.
        Input.SetMouseButton(0, true);
        Step();
        flappi.button.OnEnter();
        Input.SetMouseButton(0, false);
        Assert.True(flappi.button.bird.transform.localPosition.y > 0f);
        Step(30);
        // Calls the bird's trigger with a collider added to the pillar template. This hit loses
        // the game, but quitting stays refused until the bird's EndAnimation runs.
        flappi.button.bird.OnTriggerEnter(flappi.pillarTemplate.gameObject.AddComponent<BoxCollider>());
        Step(60);
        Assert.False(look.ForceQuit(humanoid));
        flappi.button.bird.EndAnimation();
        Assert.True(look.ForceQuit(humanoid));
        // A lost round leaves the puzzle at 0, posts the hit sound, leaves the PNJ at 0 after the
        // unzoom, and sets the player's ActionNope flag.
        Assert.Equal(0, flappi.GetState());
        Assert.Contains(("Play_hit", flappi.gameObject), AkSoundEngine.postedEvents);
        look.OnUnZoomEnd(humanoid);
        Assert.Equal(0, flappi.pnj.GetState());
        Assert.True(humanoid.GetAnimator().GetComponent<Animator>().GetBool("ActionNope"));
        // Leaving and zooming again starts a new round. Without any touch, the timer ends it as a
        // win: the puzzle goes to state 1 and the PNJ to 2.
        look.StopInteraction(humanoid);
        Zoom(look);
        Step(30);
        Assert.False(look.ForceQuit(humanoid));
        Step(40);
        Assert.True(look.ForceQuit(humanoid));
        Assert.Equal(1, flappi.GetState());
        look.OnUnZoomEnd(humanoid);
        Assert.Equal(2, flappi.pnj.GetState());
        World.AssertNoException();
    }

    private static SurvivorPadPuzzleUI SurvivorPadTemplate()
    {
        // Builds the pad UI template: one circle with one rune placed 0.5 units above the circle's
        // centre, starting at snap 1 with 10° snaps, plus the fade, tutorial and back parts.
        SurvivorPadPuzzleUI ui = new GameObject("SurvivorPad").AddComponent<SurvivorPadPuzzleUI>();
        ui.survivorCircleUI = World.Add<SurvivorCirclesUI>(ui.gameObject, "Circles");
        ui.survivorCircleUI.cicleLinks = new SurvivorCircleLinkUI[0];
        SurvivorCircleUI circle = World.Add<SurvivorCircleUI>(ui.survivorCircleUI.gameObject, "Circle");
        circle.circleOver = World.Add<Animator>(circle.gameObject, "Over");
        circle.initialSnap = 1;
        circle.snapAngle = 10f;
        SurvivorCircleRuneUI rune = World.Add<SurvivorCircleRuneUI>(circle.gameObject, "Rune");
        rune.transform.localPosition = new Vector3(0f, 0.5f, 0f);
        rune.mainAnimator = rune.gameObject.AddComponent<Animator>();
        rune.over = World.Add<Animator>(rune.gameObject, "RuneOver");
        rune.runeImg = World.Add<UnityEngine.UI.Image>(rune.gameObject, "Img");
        rune.dragImg = World.Add<UnityEngine.UI.Image>(rune.gameObject, "Drag");
        rune.languageType = LanguageType.DEVOTS;
        rune.runeId = 1;
        circle.runes = new[] { rune };
        ui.survivorCircleUI.circles = new[] { circle };
        ui.hideClic = World.Child(ui.gameObject, "HideClic");
        ui.fade = World.Add<Animator>(ui.gameObject, "Fade");
        ui.tuto = World.Add<SurvivorCircleTutoUI>(ui.gameObject, "Tuto");
        ui.back = World.Child(ui.gameObject, "Back");
        return ui;
    }

    /// <summary>Drags the circle's rune around the circle's centre on screen by `angle` degrees.</summary>
    private static void Turn(SurvivorPadPuzzle pad, Camera camera, float angle)
    {
        SurvivorCircleUI circle = pad.GetComponentInChildren<SurvivorCircleUI>();
        Vector3 centre = camera.WorldToScreenPoint(circle.transform.position);
        Vector3 from = camera.WorldToScreenPoint(circle.runes[0].transform.position);
        // v is the rune's offset from the centre in screen pixels, rotated by the standard 2D
        // rotation matrix. Screen y points up, so a positive angle turns counter-clockwise. For v
        // = (0, 50) and -120°, cos = -0.5 and sin ≈ -0.866, giving (43.3, -25): a clockwise turn.
        Vector3 v = from - centre;
        float cos = (float)System.Math.Cos(angle * Mathf.Deg2Rad), sin = (float)System.Math.Sin(angle * Mathf.Deg2Rad);
        // The drag ends at the rotated point around the centre. The distance from the centre is
        // kept, so only the angle changes.
        Drag(circle.runes[0].CheckClick, from, centre + new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, 0f));
    }

    [Fact]
    public void SurvivorPadIsSolvedWhenTheCircleSnapsBackToItsPlace()
    {
        World.NewGame();
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        foreach (ZoneCamera zone in World.entry.GetComponentsInChildren<ZoneCamera>())
        {
            zone.cameraFov = camera.fieldOfView = 60f;
        }
        // The journal's pad UI list holds the one template, and the pad builds its screen from
        // that.
        GameController.GetInstance().GetJournal().survivorPuzzlePadUIs = new[] { StandInEngine.CreateAsset(SurvivorPadTemplate) };
        SurvivorPadPuzzle pad = World.Puzzle<SurvivorPadPuzzle>();
        // Places the pad 3 units straight ahead, facing the way the camera faces, so the circle
        // and rune project inside the screen.
        pad.transform.position = camera.transform.position + camera.transform.forward * 3f;
        pad.transform.rotation = camera.transform.rotation;
        pad.sloganRunes = World.Add<LookRune>(pad.gameObject, "Slogan");
        pad.sloganRunes.inscription = ScriptableObject.CreateInstance<Inscription>();
        pad.sloganRunes.inscription.inscription = new SpeechLine { runes = new[] { 2 }, i18n = World.Entry("slogan"), language = LanguageType.DEVOTS };
        pad.otherSurvivorPad1 = World.Add<ExternalState>(pad.gameObject);
        // Two other pads in the abbaye's place 1, with interactive ids 1 and 2, are linked through
        // external states.
        pad.otherSurvivorPad1.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 1, interactiveId = 1 };
        pad.otherSurvivorPad2 = World.Add<ExternalState>(pad.gameObject);
        pad.otherSurvivorPad2.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 1, interactiveId = 2 };
        LookInteractive look = World.Host(pad);
        pad.lookInteractive = look;
        pad.Resume();
        HumanoidMove humanoid = Zoom(look);
        SurvivorCircleTutoUI tuto = pad.GetComponentInChildren<SurvivorCircleTutoUI>(true);
        // The tutorial plays on first zoom. Hiding it and stepping two frames puts the look in
        // state 1 before the circle can be turned.
        Assert.True(tuto.IsOnAnimation());
        tuto.Hide();
        Step(2);
        Assert.Equal(1, look.GetState());
        // A -120° turn puts the pad at state 1 and quitting stays refused. A +60° turn then gives
        // state 2 on pad and look, the glow sound, and allows quitting.
        Turn(pad, camera, -120f);
        Step(2);
        Assert.Equal(1, pad.GetState());
        Assert.False(look.ForceQuit(humanoid));
        Turn(pad, camera, 60f);
        Step(2);
        Assert.Equal(2, pad.GetState());
        Assert.Equal(2, look.GetState());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_runes_glow");
        Assert.True(look.ForceQuit(humanoid));
        World.AssertNoException();
    }

    /// <summary>A PNJ of the entry place standing still through the given number of steps.</summary>
    private static PNJ Pnj(int steps)
    {
        // Every step has no wait type and null parts, so the PNJ changes state only when driven.
        // The count sets how many states exist.
        return World.Pnj(World.entry, new Vector3(40, 0, 40), Enumerable.Range(0, steps).Select(i => World.PnjStep(null, PNJ.PNJWaitType.NONE, null)).ToArray());
    }

    private static Inscription Inscription(params int[] runes)
    {
        Inscription inscription = ScriptableObject.CreateInstance<Inscription>();
        // The runes are given in order, and the chapel test compares its solved runes with such an
        // order.
        inscription.inscription = new SpeechLine { runes = runes, i18n = World.Entry("inscription"), language = LanguageType.DEVOTS };
        return inscription;
    }

    /// <summary>The chapel: three wheels of two positions (solved at 1), the lens slot (the lens held: its state in abbaye 1 is 1) and the procession PNJ (steps 0-2) it freezes at 1 and sends to 2.</summary>
    private static ChapelPuzzle Chapel(out LookInteractive look)
    {
        World.NewGame();
        PNJ procession = Pnj(3);
        ChapelPuzzle chapel = World.Puzzle<ChapelPuzzle>();
        chapel.gameObject.AddComponent<BoxCollider>();
        chapel.objectsToDestroy = new GameObject[0];
        chapel.processionWaitState = 1;
        chapel.processionState = 2;
        chapel.solvedInscription = Inscription(0, 1);
        // The lens operated gets empty condition and transition arrays so it holds no logic of its
        // own.
        chapel.lensOperated = World.Add<Operated>(chapel.gameObject, "LensOperated");
        chapel.lensOperated.conditions = new AbstractInteractiveState.OperatedCondition[0];
        chapel.lensOperated.transitions = new AbstractInteractiveState.OperatedTransition[0];
        // Three wheels with ids 0-2. Each gets 90° steps, two inscriptions (runes 0 and 1) and a
        // collider, and is solved at position 1.
        chapel.wheels = Enumerable.Range(0, 3).Select(i => Rotate<ChapelWheelPuzzle>(chapel, i, 90)).ToArray();
        foreach (ChapelWheelPuzzle wheel in chapel.wheels)
        {
            wheel.gameObject.AddComponent<BoxCollider>();
            wheel.solvePosition = 1;
            wheel.inscriptions = new[] { Inscription(0), Inscription(1) };
            wheel.rollMesh = World.Add<MeshRenderer>(wheel.gameObject);
            wheel.runeMeshs = new[] { World.Add<MeshRenderer>(wheel.gameObject), World.Add<MeshRenderer>(wheel.gameObject) };
        }
        chapel.lens = Element<ChapelLensPuzzle>(chapel, -1, "Play_lens_off", "Play_lens_on");
        chapel.lens.gameObject.AddComponent<BoxCollider>();
        chapel.lens.lens = World.Child(chapel.lens.gameObject, "Lens");
        chapel.lens.overMesh = World.Add<MeshRenderer>(chapel.lens.gameObject);
        chapel.lens.lensState = World.Add<ExternalState>(chapel.gameObject);
        chapel.lens.lensState.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 1, interactiveId = 0 };
        // Forcing the external lens state to 1 before hosting is the setup behind "the lens held"
        // in the method summary.
        chapel.lens.lensState.ForceState(1);
        // The procession is passed to Host. The test reads it back through the look's
        // puzzleResult.
        look = chapel.lookInteractive = World.Host(chapel, procession);
        // Resume runs before Zoom. The test expects the procession to be at its wait state 1 once
        // zoomed.
        chapel.Resume();
        Zoom(look);
        return chapel;
    }

    /// <summary>A wheel dragged one position to the left (90° on a 90 px drag).</summary>
    private static void Turn(ChapelWheelPuzzle wheel)
    {
        Drag(wheel.CheckClick, new Vector3(500, 300), new Vector3(410, 300));
        Step(3);
    }

    [Fact]
    public void ChapelIsSolvedWithTheLensSetAndTheThreeWheelsTurnedWhileTheProcessionWaits()
    {
        ChapelPuzzle chapel = Chapel(out LookInteractive look);
        PNJ procession = look.puzzleResult as PNJ;
        // The procession is held at state 1 while the chapel is open.
        Assert.Equal(1, procession.GetState());
        // Setting the lens turns the lens element to 1, shows its child and posts Play_lens_on.
        // The external lens state drops to 0.
        chapel.lens.OnItem(Item(ItemType.LENS));
        Assert.Equal(1, chapel.lens.GetState());
        Assert.True(chapel.lens.lens.activeSelf);
        Assert.Equal(0, chapel.lens.lensState.GetState());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_lens_on");
        // The chapel stays at 0 until the last wheel turns, checked before each turn.
        foreach (ChapelWheelPuzzle wheel in chapel.wheels)
        {
            Assert.Equal(0, chapel.GetState());
            Turn(wheel);
        }
        Assert.Equal(1, chapel.GetState());
        Assert.Equal(1, look.GetState());
        // Once solved, the runes read 0 then 1, the same order as solvedInscription.
        Assert.Equal(new[] { 0, 1 }, chapel.GetRunes());
        // Stopping the interaction releases the procession to state 2.
        look.StopInteraction(GameController.GetInstance().GetPlayerController().GetHumanoid());
        Assert.Equal(2, procession.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void ChapelRefusesAnotherItemThanTheLensAndStaysUnsolvedWithoutIt()
    {
        ChapelPuzzle chapel = Chapel(out LookInteractive look);
        // The lighter is refused: the missing-object sound plays and the lens stays at 0.
        chapel.lens.OnItem(Item(ItemType.BRIQUET));
        Assert.True(Missing());
        Assert.Equal(0, chapel.lens.GetState());
        foreach (ChapelWheelPuzzle wheel in chapel.wheels)
        {
            Turn(wheel);
        }
        // All three wheels report solved, yet the chapel and its look stay at 0, because the lens
        // was never set.
        Assert.True(chapel.wheels.All(wheel => wheel.IsSolved()));
        Assert.Equal(0, chapel.GetState());
        Assert.Equal(0, look.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void StagePlayEndsWhenTheIdiotReachesItsLastStateThenTheActorsAndCurtainReset()
    {
        World.NewGame();
        ScenePuzzle scene = World.Puzzle<ScenePuzzle>();
        // The idiot's second step has a transition to state 2 after 0.5 s with no conditions. This
        // is the timed move that ends the play.
        PNJ.PNJTransition after = new PNJ.PNJTransition { waitTime = 0.5f, conditions = new AbstractInteractiveState.OperatedOperation[0], targetState = 2 };
        scene.idiot = World.Pnj(World.entry, new Vector3(40, 0, 40), World.PnjStep(null, PNJ.PNJWaitType.NONE, null), World.PnjStep(null, PNJ.PNJWaitType.NONE, null, after), World.PnjStep(null, PNJ.PNJWaitType.NONE, null));
        scene.choeur1 = Pnj(2);
        scene.choeur2 = Pnj(2);
        scene.pnjs = new[] { scene.idiot, scene.choeur1, scene.choeur2 };
        scene.endSpectactorPnjs = new[] { Pnj(1) };
        // The play ends when the idiot reaches state 2.
        scene.lastState = 2;
        scene.curtain = World.Add<Operated>(scene.gameObject, "Curtain");
        scene.curtain.conditions = new AbstractInteractiveState.OperatedCondition[0];
        scene.curtain.transitions = new AbstractInteractiveState.OperatedTransition[0];
        scene.curtain.gameObject.AddComponent<Animator>();
        scene.curtain.soundEvents = new string[0];
        // Init runs on the curtain before the scene resumes, so its animator is ready for the
        // ForceOff check.
        scene.curtain.Init();
        LookInteractive look = World.Host(scene);
        scene.Resume();
        HumanoidMove humanoid = Zoom(look);
        // Zooming in starts the play and every actor goes to state 1.
        Assert.True(scene.pnjs.All(pnj => pnj.GetState() == 1));
        Assert.False(look.ForceQuit(humanoid));
        // Steps until quitting is allowed, with a cap of 120 frames. The assertions after it show
        // whether the end was reached.
        for (int i = 0; i < 120 && !look.ForceQuit(humanoid); i++)
        {
            Step();
        }
        Assert.Equal(2, scene.idiot.GetState());
        Assert.Equal(1, scene.GetState());
        // The unzoom cut resets every actor to 0 and sets ForceOff on the curtain animator.
        look.OnUnZoomCut(humanoid);
        Assert.True(scene.pnjs.All(pnj => pnj.GetState() == 0));
        Assert.True(scene.curtain.GetAnimator().GetBool("ForceOff"));
        World.AssertNoException();
    }

    private static T Roll<T>(GameObject parent, string name) where T : RollButtonUI
    {
        // Every roll button gets its Over animator child.
        T button = World.Add<T>(parent, name);
        button.over = World.Add<Animator>(button.gameObject, "Over");
        return button;
    }

    /// <summary>A card-sorting screen: glyph `id` of the recluse to drop on its one slot (a 100 px square at the screen point (1600, 900)), a reset button and the drag cursor.</summary>
    private static SurvivorCardUI SurvivorCard(GameObject parent, int id)
    {
        SurvivorCardUI card = World.Add<SurvivorCardUI>(parent, "Card" + id);
        SurvivorCardRuneUI rune = Roll<SurvivorCardRuneUI>(card.gameObject, "Rune");
        rune.runeId = id;
        rune.runeImg = World.Add<UnityEngine.UI.Image>(rune.gameObject, "Img");
        rune.dragImg = World.Add<UnityEngine.UI.Image>(rune.gameObject, "Drag");
        rune.backImg = World.Add<UnityEngine.UI.Image>(rune.gameObject, "Back");
        rune.emptyImg = World.Add<UnityEngine.UI.Image>(rune.gameObject, "Empty");
        rune.drop = World.Add<SurvivorCardDropUI>(card.gameObject, "Drop");
        SurvivorCardSlotUI slot = Roll<SurvivorCardSlotUI>(card.gameObject, "Slot");
        slot.runeIds = new[] { id };
        // The slot accepts only this card's glyph id and uses a gabarit animator. Its Valid flag
        // is checked after a good drop.
        slot.useGabarit = true;
        slot.gabarit = World.Add<Animator>(slot.gameObject, "Gabarit");
        // Adds a RectTransform with a 100 × 100 size and an Image. The position below then places
        // the square's centre at (1600, 900).
        slot.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(100, 100);
        slot.gameObject.AddComponent<UnityEngine.UI.Image>();
        slot.transform.position = new Vector3(1600, 900, 0);
        card.runes = new[] { rune };
        card.slots = new[] { slot };
        card.reset = Roll<SurvivorCardResetUI>(card.gameObject, "Reset");
        card.dragObject = World.Child(card.gameObject, "DragObject");
        card.dragImg = World.Add<UnityEngine.UI.Image>(card.dragObject);
        return card;
    }

    private static SurvivorPuzzleUI SurvivorTemplate()
    {
        SurvivorPuzzleUI ui = new GameObject("SurvivorPuzzle").AddComponent<SurvivorPuzzleUI>();
        ui.survivorPuzzleUI1 = SurvivorCard(ui.gameObject, 0);
        ui.survivorPuzzleUI2 = SurvivorCard(ui.gameObject, 1);
        ui.survivorPuzzleUI3 = SurvivorCard(ui.gameObject, 2);
        ui.hideClic = World.Child(ui.gameObject, "HideClic");
        // Three step markers, one per card screen.
        ui.steps = Enumerable.Range(0, 3).Select(i => World.Child(ui.gameObject, "Step" + i)).ToArray();
        ui.stepBack = World.Child(ui.gameObject, "StepBack");
        ui.swapper = World.Add<SurvivorPuzzleSwapper>(ui.gameObject);
        ui.fade = World.Add<Animator>(ui.gameObject, "Fade");
        ui.back = World.Child(ui.gameObject, "Back");
        return ui;
    }

    /// <summary>The survivor's screens under the entry place's canvas (the journal bundle holds their template and the recluse's pages 0-6, three glyphs in the recluse language), zoomed in.</summary>
    private static SurvivorPuzzle Survivor(out LookInteractive look)
    {
        // The hook edits the journal that NewGame builds: it sets the template and seven recluse
        // pages, each with a left page with empty slot and rune arrays.
        World.onJournal = journal =>
        {
            journal.survivorPuzzleTemplate = StandInEngine.CreateAsset(SurvivorTemplate);
            journal.reclusLanguage.pages = Enumerable.Range(0, 7).Select(i => new JournalLanguageUI.JournalPage { leftPage = World.Add<JournalHalfPageUI>(journal.reclusLanguage.gameObject) }).ToArray();
            foreach (JournalLanguageUI.JournalPage page in journal.reclusLanguage.pages)
            {
                page.leftPage.pageSlots = new JournalSlotUI[0];
                page.leftPage.additionnalPageRunes = new JournalLookRune[0];
            }
        };
        // The finally block clears the hook even if NewGame throws, so a failed setup cannot pass
        // the hook to a later game.
        try
        {
            World.NewGame();
        }
        finally
        {
            World.onJournal = null;
        }
        LanguageController languages = GameController.GetInstance().GetLanguageController();
        // Gives the recluse language three runes. CheckLanguage runs on the new definition before
        // the controller's Init, so Init works from the finished definition.
        languages.reclusLanguage = ScriptableObject.CreateInstance<LanguageDefinition>();
        languages.reclusLanguage.nbRunes = 3;
        languages.reclusLanguage.CheckLanguage();
        languages.Init();
        SurvivorPuzzle survivor = World.Puzzle<SurvivorPuzzle>();
        survivor.screenCanvas = survivor.gameObject.AddComponent<Canvas>();
        survivor.screenCanvas.sortingOrder = 1;
        survivor.survivor = Pnj(1);
        look = survivor.lookInteractive = World.Host(survivor);
        survivor.Resume();
        Zoom(look);
        // One frame after zooming lets the survivor screen open, and the test then checks the
        // fade's Activation flag.
        Step();
        return survivor;
    }

    /// <summary>The mouse drags the screen's glyph from its card onto a screen point.</summary>
    private static void DropRune(SurvivorCardUI card, Vector3 to)
    {
        // The press always happens at (100, 100). The glyph is picked up by the direct CheckClick
        // call, and only the release point matters for the drop.
        Input.mousePosition = new Vector3(100, 100);
        Input.SetMouseButton(0, true);
        Step();
        card.runes[0].CheckClick();
        Input.mousePosition = to;
        Step();
        Input.SetMouseButton(0, false);
        Step();
    }

    /// <summary>Frames of the zoomed look with the journal's animation events until the condition holds.</summary>
    private static void JournalAnimations(System.Func<Journal, bool> until)
    {
        Journal journal = GameController.GetInstance().GetJournal();
        // At most 10 frames. Each frame calls the journal's EndAnimation in place of its animation
        // events.
        for (int i = 0; i < 10 && !until(journal); i++)
        {
            Step();
            journal.EndAnimation();
        }
    }

    [Fact]
    public void SurvivorCardsAreSortedOverThreeScreensRevealingTheReclusePagesThenTheSurvivorTalks()
    {
        SurvivorPuzzle survivor = Survivor(out LookInteractive look);
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        SurvivorPuzzleUI ui = survivor.GetComponentInChildren<SurvivorPuzzleUI>(true);
        LanguageData reclus = GameController.GetInstance().GetLanguageController().GetLanguageData(LanguageType.RECLUS);
        Assert.True(ui.fade.GetBool("Activation"));
        // Each of the three cards is solved in turn. The glyph must already be known, not UNKNOWN,
        // before it is dropped on its slot's position.
        foreach (SurvivorCardUI card in new[] { ui.survivorPuzzleUI1, ui.survivorPuzzleUI2, ui.survivorPuzzleUI3 })
        {
            Assert.True(card.gameObject.activeSelf);
            Assert.NotEqual(RuneStateData.UNKNOWN, reclus.GetRuneData(card.runes[0].runeId).GetState());
            DropRune(card, card.slots[0].transform.position);
            Assert.True(card.slots[0].gabarit.GetBool("Valid"));
            Assert.True(ui.swapper.IsOnAnimation());
            // Swap, OpenJournal and End run in order, standing in for the swapper's animation
            // events. The journal then opens on the recluse language.
            ui.swapper.Swap();
            ui.swapper.OpenJournal();
            ui.swapper.End();
            JournalAnimations(journal => journal.IsOpened());
            Assert.Equal(LanguageType.RECLUS, GameController.GetInstance().GetJournal().GetLanguage());
            Step(2);
            // Escape closes the journal, and the loop waits until it reports closed before the
            // next card.
            World.PressKey(KeyCode.Escape);
            JournalAnimations(journal => journal.IsClosed());
            Assert.True(GameController.GetInstance().GetJournal().IsClosed());
            Step(2);
        }
        // After three cards, the look is at state 4 and recluse pages 4, 5 and 6 are available.
        // They are sorted because the available pages come in no fixed order.
        Assert.Equal(4, look.GetState());
        Assert.Equal(new[] { 4, 5, 6 }, reclus.GetAvailablePages().OrderBy(page => page));
        Assert.True(look.ForceQuit(humanoid));
        look.OnUnZoomEnd(humanoid);
        // After the unzoom the player stands at the interaction spot of the survivor PNJ, ready to
        // talk.
        Assert.Same(survivor.survivor, (humanoid.GetCurrentSpot() as InteractionSpot)?.GetInteractive());
        World.AssertNoException();
    }

    [Fact]
    public void ASurvivorGlyphDroppedBesideTheSlotStaysOnItsCard()
    {
        SurvivorPuzzle survivor = Survivor(out LookInteractive look);
        SurvivorCardUI card = survivor.GetComponentInChildren<SurvivorPuzzleUI>(true).survivorPuzzleUI1;
        // (800, 300) lies well outside the 100-pixel slot square around (1600, 900). The glyph's
        // drop stays unused and the card unsolved.
        DropRune(card, new Vector3(800, 300));
        Assert.False(card.runes[0].drop.IsUsed());
        Assert.False(card.IsSolved());
        // The look stays at state 1 and quitting is refused.
        Assert.Equal(1, look.GetState());
        Assert.False(look.ForceQuit(GameController.GetInstance().GetPlayerController().GetHumanoid()));
        World.AssertNoException();
    }
}

/*
 * Tests calculator, command panel, card lock, fairy door, lockers, survivor door, bells, cafeteria
 * clock and rosette puzzles, each hosted in a LookInteractive built by World helpers after
 * World.NewGame. Shared helpers build elements and rotors, create items and enter zoom, and Press
 * and DragPiece script a mouse press, move and release across frames. Tests then assert puzzle,
 * element and host states, animator parameters and posted sound events. The cafeteria test instead
 * installs its puzzles through World.onEntry, so they exist when the place is entered, and removes
 * the hook afterwards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Puzzles hosted by a LookInteractive in the entry place.</summary>
public class PuzzleTestsA
{
    /// <summary>
    /// The sound names passed here become the element's soundEvents, and some tests later expect
    /// them to be posted.
    /// </summary>
    private static T Element<T>(AbstractPuzzle puzzle, params string[] sounds) where T : AbstractPuzzleElement
    {
        T element = World.Add<T>(puzzle.gameObject);
        element.soundEvents = sounds;
        return element;
    }

    /// <summary>A rotating element with 36° steps, one screen pixel per degree.</summary>
    private static T Rotor<T>(AbstractPuzzle puzzle, int positions) where T : AbstractRotateElementPuzzle
    {
        // Each rotor gets 36-degree steps, a rate of 1, a snap angle of 5, and forceOnExit; with
        // 10 positions, 36-degree steps make a full turn.
        T rotor = Element<T>(puzzle);
        rotor.nbPositions = positions;
        rotor.angleStep = 36;
        rotor.rotationSpeedRate = 1;
        rotor.snapAngle = 5;
        rotor.forceOnExit = true;
        return rotor;
    }

    private static ItemDefinition Item(ItemType type)
    {
        // Items have no conditions, so only the item type decides whether a slot accepts them.
        ItemDefinition item = ScriptableObject.CreateInstance<ItemDefinition>();
        item.conditions = new AbstractInteractiveState.InteractiveOperation[0];
        item.itemType = type;
        return item;
    }

    private static HumanoidMove Zoom(LookInteractive look)
    {
        // Starts the interaction for the player's humanoid and sets the zoom flag, the order the
        // puzzle tests use before acting.
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        GameController.GetInstance().GetUIController().closeZoomUI.SetOnZoom(true);
        return humanoid;
    }

    /// <summary>Mouse press with the element's check on the press frame, a move of the cursor (drag steps), then release.</summary>
    private static void Press(AbstractPuzzleElement element, int steps = 0)
    {
        // The press starts at x = 500, and CheckClick is called in the frame where the button is
        // down.
        Input.mousePosition = new Vector3(500, 500, 0);
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        element.CheckClick();
        // The cursor then moves left by 36 pixels per step, about one rotor position each; for
        // example steps = 9 ends at x = 176, and a negative step count moves right; 0 is a plain
        // click.
        Input.mousePosition = new Vector3(500 - 36 * steps, 500, 0);
        StandInEngine.Frame();
        // The release gets its own frame after the move frame, so the drag is seen before the
        // button goes up.
        Input.SetMouseButton(0, false);
        StandInEngine.Frame();
    }

    private static CalculatorVariatorPuzzle[] CalculatorLine(CalculatorPuzzle calculator)
    {
        // Four ten-position variators per line, each with a Roll transform; the calculator asserts
        // below treat index 0 as the leading digit.
        return Enumerable.Range(0, 4).Select(i =>
        {
            CalculatorVariatorPuzzle variator = Rotor<CalculatorVariatorPuzzle>(calculator, 10);
            variator.numeroRoll = World.Add<Transform>(variator.gameObject, "Roll");
            return variator;
        }).ToArray();
    }

    [Fact]
    public void CalculatorSumsTheRowsAndErrsPastFourDigits()
    {
        World.NewGame();
        // The error sound name is registered here and asserted after the overflow.
        CalculatorPuzzle calculator = World.Puzzle<CalculatorPuzzle>("Play_calculator_error");
        calculator.numberLine1 = CalculatorLine(calculator);
        calculator.numberLine2 = CalculatorLine(calculator);
        // The list of number elements is left empty for this test.
        calculator.numbers = new CalculatorNumberPuzzle[0];
        calculator.button = Element<CalculatorButtonPuzzle>(calculator);
        calculator.resultAnimators = Enumerable.Range(0, 4).Select(i => World.Add<Animator>(calculator.gameObject)).ToArray();
        calculator.voyantAnimator = World.Add<Animator>(calculator.gameObject);
        // One inscription per digit 0 to 9, each holding the digit as its single rune.
        calculator.numberInsciptions = Enumerable.Range(0, 10).Select(i =>
        {
            Inscription inscription = ScriptableObject.CreateInstance<Inscription>();
            inscription.inscription = new SpeechLine { runes = new[] { i }, i18n = World.Entry(i.ToString()), language = LanguageType.DEVOTS };
            return inscription;
        }).ToArray();
        LookInteractive look = World.Host(calculator);
        HumanoidMove humanoid = Zoom(look);
        // Leading digits of 9 and 2 sum to 11, which needs a fifth digit, so the button press is
        // expected to light the Error indicator and leave the state at 0.
        Press(calculator.numberLine1[0], 9);
        Press(calculator.numberLine2[0], 2);
        look.LoopInteraction(humanoid);
        World.Click(calculator.button);
        Assert.True(calculator.voyantAnimator.GetBool("Error"));
        Assert.Equal(0, calculator.GetState());
        Assert.Contains(("Play_calculator_error", calculator.gameObject), AkSoundEngine.postedEvents);
        Press(calculator.numberLine2[0], -2);
        Press(calculator.numberLine2[3], 4);
        World.Click(calculator.button);
        Assert.Equal(new[] { 9, 0, 0, 4 }, calculator.resultAnimators.Select(a => a.GetInteger("counter")));
        Assert.Equal(1, calculator.GetState());
        World.AssertNoException();
    }

    private static CommandPuzzle Command(out LookInteractive look)
    {
        // Both sound names given here belong to the command panel; the error one is asserted in
        // the failing test.
        CommandPuzzle command = World.Puzzle<CommandPuzzle>("Play_command_reset", "Play_command_error");
        // The variators and the switch each have two positions, so one step moves each to position
        // 1.
        command.variator1 = Rotor<CommandVariatorPuzzle>(command, 2);
        command.variator2 = Rotor<CommandVariatorPuzzle>(command, 2);
        command.switch1 = Rotor<CommandSwitchPuzzle>(command, 2);
        command.buttons = Enumerable.Range(0, 4).Select(i =>
        {
            CommandButtonPuzzle button = Element<CommandButtonPuzzle>(command);
            button.overMesh = World.Add<MeshRenderer>(button.gameObject);
            return button;
        }).ToArray();
        command.lookRunes = new LookRune[0];
        command.lightAnimator = World.Add<Animator>(command.gameObject);
        look = World.Host(command);
        return command;
    }

    [Fact]
    public void CommandPanelSolvesInOrder()
    {
        World.NewGame();
        CommandPuzzle command = Command(out LookInteractive look);
        HumanoidMove humanoid = Zoom(look);
        // OnZoomCut is called before acting, and LoopInteraction follows every step to let the
        // panel process it.
        look.OnZoomCut(humanoid);
        // The solving order is button 0, switch, variator 1, button 2, variator 2; after these
        // five steps the light animator State is expected to be 5.
        World.Click(command.buttons[0]);
        look.LoopInteraction(humanoid);
        Press(command.switch1, 1);
        look.LoopInteraction(humanoid);
        Press(command.variator1, 1);
        look.LoopInteraction(humanoid);
        World.Click(command.buttons[2]);
        look.LoopInteraction(humanoid);
        Press(command.variator2, 1);
        look.LoopInteraction(humanoid);
        Assert.Equal(5, command.lightAnimator.GetInteger("State"));
        Assert.True(look.ForceQuit(humanoid));
        // Only after both unzoom calls are the puzzle and host states checked as 1.
        look.OnUnZoomCut(humanoid);
        look.OnUnZoomEnd(humanoid);
        Assert.Equal(1, command.GetState());
        Assert.Equal(1, look.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void CommandPanelErrsOnAWrongButtonOrOrder()
    {
        World.NewGame();
        CommandPuzzle command = Command(out LookInteractive look);
        HumanoidMove humanoid = Zoom(look);
        // Starting with button 1 is wrong: the Error bool is set and the panel reports an action
        // in progress.
        World.Click(command.buttons[1]);
        look.LoopInteraction(humanoid);
        Assert.True(command.lightAnimator.GetBool("Error"));
        Assert.True(command.OnAction());
        // While that action runs, a switch press is expected to leave the switch at 0.
        Press(command.switch1, 1);
        Assert.Equal(0, command.switch1.GetState());
        // Stopping the action puts button 1 back to 0, and the next switch press is expected to
        // move it to 1.
        command.StopAction();
        Assert.Equal(0, command.buttons[1].GetState());
        Press(command.switch1, 1);
        look.LoopInteraction(humanoid);
        Assert.Equal(1, command.switch1.GetState());
        Assert.True(command.OnAction());
        // The light State stays 0 and ForceQuit returns false, so the panel is not counted as
        // solved.
        Assert.Equal(0, command.lightAnimator.GetInteger("State"));
        Assert.False(look.ForceQuit(humanoid));
        Assert.Contains(("Play_command_error", command.gameObject), AkSoundEngine.postedEvents);
    }

    [Fact]
    public void CardLockOpensOnlyWithAKeycard()
    {
        World.NewGame();
        CardLockPuzzle cardLock = World.Puzzle<CardLockPuzzle>();
        cardLock.slot = Element<CardLockSlotPuzzle>(cardLock, "Play_card_insert");
        // The card object is checked after unzoom; keepCardDisplayed makes it stay active.
        cardLock.card = World.Child(cardLock.gameObject, "Card");
        cardLock.lights = World.Add<Operated>(cardLock.gameObject);
        cardLock.keepCardDisplayed = true;
        // The puzzle keeps a reference to its own host look.
        LookInteractive look = cardLock.look = World.Host(cardLock);
        HumanoidMove humanoid = Zoom(look);
        // A lighter is refused with the missing-object sound; a CARTE_X2 then sets both the lock
        // and the host to state 1.
        cardLock.slot.OnItem(Item(ItemType.BRIQUET));
        Assert.Equal(0, cardLock.GetState());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_player_missingObject");
        cardLock.slot.OnItem(Item(ItemType.CARTE_X2));
        Assert.Equal(1, cardLock.GetState());
        Assert.Equal(1, look.GetState());
        Assert.True(look.ForceQuit(humanoid));
        look.OnUnZoomCut(humanoid);
        Assert.True(cardLock.card.activeSelf);
        World.AssertNoException();
    }

    private static FairyDoorPuzzle FairyDoor(out LookInteractive look)
    {
        FairyDoorPuzzle door = World.Puzzle<FairyDoorPuzzle>("Play_fairyDoor_insert");
        door.slot = Element<FairyDoorSlotPuzzle>(door);
        door.slot.overMesh = World.Add<MeshRenderer>(door.gameObject);
        door.slot.alliageFlag = World.Add<InvisibleSwitch>(door.gameObject);
        // The door's Operated gets an Animator on the same object, and Init runs only after its
        // sound list is set.
        door.doorAnimator = World.Add<Operated>(door.gameObject);
        World.Add<Animator>(door.doorAnimator.gameObject);
        door.doorAnimator.soundEvents = new string[0];
        door.doorAnimator.Init();
        door.goodAlliageFlag = World.Add<ExternalState>(door.gameObject);
        // The good-alloy flag is an ExternalState whose loader points at ABBAYE place 1; the
        // success test forces it to 1.
        door.goodAlliageFlag.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 1 };
        look = World.Host(door);
        return door;
    }

    [Fact]
    public void FairyDoorOpensWithTheGoodAlloy()
    {
        World.NewGame();
        FairyDoorPuzzle door = FairyDoor(out LookInteractive look);
        // Forcing the flag to 1 before inserting the alloy is what makes it count as good here.
        door.goodAlliageFlag.ForceState(1);
        HumanoidMove humanoid = Zoom(look);
        // The alloy opens the door and sets the slot's alloy flag to 1, and no Error shows after
        // the unzoom.
        door.slot.OnItem(Item(ItemType.ALLIAGE));
        Assert.Equal(1, door.GetState());
        Assert.Equal(1, door.slot.alliageFlag.GetState());
        Assert.True(look.ForceQuit(humanoid));
        look.OnUnZoomCut(humanoid);
        look.OnUnZoomEnd(humanoid);
        Assert.Equal(1, look.GetState());
        Assert.False(door.doorAnimator.GetComponentInChildren<Animator>().GetBool("Error"));
        World.AssertNoException();
    }

    [Fact]
    public void FairyDoorErrsWithABadAlloyOrAnotherItem()
    {
        World.NewGame();
        FairyDoorPuzzle door = FairyDoor(out LookInteractive look);
        HumanoidMove humanoid = Zoom(look);
        // A lighter is refused and leaves the slot at 0 with the missing-object sound.
        door.slot.OnItem(Item(ItemType.BRIQUET));
        Assert.Equal(0, door.slot.GetState());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_player_missingObject");
        // Without the good-alloy flag, the alloy leaves the door at 0, the door Animator shows
        // Error after the unzoom cut, and the slot goes back to 0.
        door.slot.OnItem(Item(ItemType.ALLIAGE));
        Assert.Equal(0, door.GetState());
        Assert.True(look.ForceQuit(humanoid));
        look.OnUnZoomCut(humanoid);
        Assert.True(door.doorAnimator.GetComponentInChildren<Animator>().GetBool("Error"));
        Assert.Equal(0, door.slot.GetState());
    }

    [Fact]
    public void LockersOpenAndGiveTheCard()
    {
        World.NewGame();
        LockersPuzzle lockers = World.Puzzle<LockersPuzzle>();
        // Two lockers, each carrying a locked and an open sound; only locker 1 gets a save switch.
        lockers.lockers = Enumerable.Range(0, 2).Select(i =>
        {
            LockerPuzzle locker = Element<LockerPuzzle>(lockers, "Play_locker_locked", "Play_locker_open");
            locker.animator = World.Add<Animator>(locker.gameObject);
            locker.boxCollider = World.Add<BoxCollider>(locker.gameObject);
            return locker;
        }).ToArray();
        lockers.lockers[1].stateSave = World.Add<InvisibleSwitch>(lockers.gameObject);
        lockers.lockerCard = Element<LockerCardPuzzle>(lockers);
        lockers.lockerCard.meshRenderer = World.Add<MeshRenderer>(lockers.lockerCard.gameObject);
        lockers.lockerCard.meshRenderer2 = World.Add<MeshRenderer>(lockers.lockerCard.gameObject);
        // The card shares locker 1's save switch, so it can be taken only once that locker is
        // saved as open.
        lockers.lockerCard.lockerOpenState = lockers.lockers[1].stateSave;
        LookInteractive look = lockers.look = World.Host(lockers);
        Zoom(look);
        // Locker 0 has no save switch; pressing it sets Locked, starts an action, and
        // StopLockAction ends it before the next press.
        Press(lockers.lockers[0]);
        Assert.True(lockers.lockers[0].animator.GetBool("Locked"));
        Assert.True(lockers.OnAction());
        lockers.lockers[0].StopLockAction();
        // Pressing the card while locker 1 is still closed leaves the puzzle FREE.
        Press(lockers.lockerCard);
        Assert.Equal((int)AbstractPuzzle.PuzzleState.FREE, lockers.GetState());
        // Opening locker 1 saves state 1 and turns off its collider.
        Press(lockers.lockers[1]);
        Assert.Equal(1, lockers.lockers[1].stateSave.GetState());
        Assert.False(lockers.lockers[1].boxCollider.enabled);
        // Taking the card then completes the puzzle and hides its mesh, while the host stays in
        // ZOOM.
        Press(lockers.lockerCard);
        Assert.Equal((int)AbstractPuzzle.PuzzleState.COMPLETED, lockers.GetState());
        Assert.Equal((int)LookInteractive.InteractiveState.ZOOM, look.GetState());
        Assert.False(lockers.lockerCard.meshRenderer.enabled);
        World.AssertNoException();
    }

    [Fact]
    public void SurvivorDoorUnlocksWithTheSummitKey()
    {
        World.NewGame();
        SurvivorDoorPuzzle door = World.Puzzle<SurvivorDoorPuzzle>();
        // This collider on the door is asserted to stay enabled after the key goes in.
        BoxCollider collider = door.gameObject.AddComponent<BoxCollider>();
        door.slot = Element<SurvivorDoorLockPuzzle>(door);
        door.slot.key = World.Child(door.gameObject, "Key");
        // The slot accepts only CELLAR_KEY items.
        door.slot.keyType = ItemType.CELLAR_KEY;
        LookInteractive look = door.look = World.Host(door);
        HumanoidMove humanoid = Zoom(look);
        look.OnZoomCut(humanoid);
        // A lens is refused with the missing-object sound, and ForceQuit returns false while the
        // door is locked.
        door.slot.OnItem(Item(ItemType.LENS));
        Assert.False(look.ForceQuit(humanoid));
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_player_missingObject");
        // The key posts the summit-key sound on the door's GameObject; after the quit and unzoom,
        // the door and host are at 1.
        door.slot.OnItem(Item(ItemType.CELLAR_KEY));
        Assert.Contains(("Play_summitKey_insert", door.gameObject), AkSoundEngine.postedEvents);
        Assert.True(collider.enabled);
        Assert.True(look.ForceQuit(humanoid));
        look.OnUnZoomCut(humanoid);
        Assert.Equal(1, door.GetState());
        Assert.Equal(1, look.GetState());
        World.AssertNoException();
    }

    [Fact]
    public void BellsKeepTheDraggedRollsAndLockThemOnceCalled()
    {
        World.NewGame();
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        // The camera and the first zone use the same 60-degree field of view, so screen points
        // worked out here match the zoomed view.
        camera.fieldOfView = World.entry.zones.values[0].cameraFov = 60;
        BellsPuzzle bells = World.Puzzle<BellsPuzzle>();
        bells.callSwitch = World.Add<ActionInteractive>(bells.gameObject);
        bells.buttons = Enumerable.Range(0, 5).Select(i =>
        {
            BellsButtonPuzzle button = Element<BellsButtonPuzzle>(bells);
            button.gameObject.AddComponent<BoxCollider>();
            button.rollMesh = World.Add<MeshRenderer>(button.gameObject);
            // Each roll has five targets 5 units in front of the camera, offset right by the roll
            // index and up by the target index, so target t is position t of that roll.
            button.targets = Enumerable.Range(0, 5).Select(t => World.Add<Transform>(bells.gameObject)).ToArray();
            Transform eye = camera.transform;
            for (int t = 0; t < 5; t++)
            {
                button.targets[t].position = eye.position + eye.forward * 5 + eye.right * i + eye.up * t;
            }
            // A target snap of 30 is set on each roll.
            button.targetSnap = 30;
            button.saveButtonState = World.Add<ActionInteractive>(button.gameObject);
            return button;
        }).ToArray();
        // Every ActionInteractive under the puzzle, including the call switch and each save
        // switch, is initialised after its sounds and states are set.
        foreach (ActionInteractive action in bells.GetComponentsInChildren<ActionInteractive>())
        {
            action.soundEvents = new string[0];
            action.states = new ActionInteractive.ActionInteractiveState[0];
            action.Init();
        }
        LookInteractive look = World.Host(bells);
        HumanoidMove humanoid = Zoom(look);
        look.OnZoomCut(humanoid);
        BellsButtonPuzzle roll = bells.buttons[2];
        // Dragging roll 2 from target 0's screen point to target 3's leaves it at state 3, saves
        // 3, and keeps its collider on.
        Input.mousePosition = camera.WorldToScreenPoint(roll.targets[0].position);
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        roll.CheckClick();
        Input.mousePosition = camera.WorldToScreenPoint(roll.targets[3].position);
        StandInEngine.Frame();
        Input.SetMouseButton(0, false);
        StandInEngine.Frame();
        Assert.Equal(3, roll.GetState());
        Assert.Equal(3, roll.saveButtonState.GetState());
        Assert.True(roll.GetComponent<BoxCollider>().enabled);
        // Forcing the call switch and cycling unzoom, Resume and zoom is expected to set the rolls
        // to 1, 3, 4, 2, 4 and disable every roll's collider.
        bells.callSwitch.ForceState(1, false);
        look.OnUnZoomCut(humanoid);
        look.Resume();
        look.OnZoomCut(humanoid);
        Assert.Equal(new[] { 1, 3, 4, 2, 4 }, bells.buttons.Select(b => b.GetState()));
        Assert.DoesNotContain(bells.buttons, b => b.GetComponent<BoxCollider>().enabled);
        World.AssertNoException();
    }

    [Fact]
    public void CafeteriaClockAndRingFollowTheServicePhases()
    {
        CafeteriaClockPuzzle clock = null;
        CafeteriaRingPuzzle ring = null;
        // The hook runs when the entry place is built during NewGame, so the clock and ring exist
        // on that place and are listed among its operateds.
        World.onEntry = place =>
        {
            clock = World.Add<CafeteriaClockPuzzle>(place);
            clock.soundEvents = new[] { "Play_cafeteria_door" };
            clock.firstTimeFlag = World.Add<InvisibleSwitch>(clock.gameObject);
            clock.autoCloseDoor = World.Add<InvisibleSwitch>(clock.gameObject);
            // Both puzzles use a step of 10 and a serving duration of 2; the clock also has 3
            // servings, and the ring a bell distance of 40.
            clock.stepDuration = 10;
            clock.servingDuration = 2;
            clock.nbServing = 3;
            clock.needle = World.Add<Transform>(clock.gameObject);
            clock.littleNeedle = World.Add<Transform>(clock.gameObject);
            ring = World.Add<CafeteriaRingPuzzle>(place);
            ring.soundEvents = new[] { "Play_cafeteria_bell" };
            ring.firstTimeFlag = World.Add<ExternalState>(ring.gameObject);
            ring.firstTimeFlag.interactiveLoader = new AbstractInteractiveLoader { level = LevelType.ABBAYE, placeId = 1 };
            ring.stepDuration = 10;
            ring.servingDuration = 2;
            ring.bellDistance = 40;
            place.GetComponent<Place>().allOperateds = new UniqueSortList<AbstractOperated> { values = new AbstractOperated[] { clock, ring } };
        };
        try
        {
            World.NewGame();
            GameController gameController = GameController.GetInstance();
            // Right after entry, the clock's first-time flag is 1 and ComputeSate(false) gives 3.
            Assert.Equal(1, clock.firstTimeFlag.GetState());
            Assert.Equal(3, clock.ComputeSate(false));
            clock.autoCloseDoor.ForceState(1);
            ring.firstTimeFlag.ForceState(1);
            // At clock time 15, after one frame, the clock is in state 1, the ring is at 0, and
            // the needle is at 180 degrees, checked at zero decimal places.
            gameController.SetClockTime(15);
            StandInEngine.Frame();
            Assert.Equal(1, clock.GetState());
            Assert.Equal(0, ring.GetState());
            Assert.Equal(180, clock.needle.localEulerAngles.z, 0);
            // At clock time 21, the ring reaches 1, and both the door and bell sounds have been
            // posted on their own objects.
            gameController.SetClockTime(21);
            StandInEngine.Frame();
            Assert.Equal(3, clock.ComputeSate(false));
            Assert.Equal(1, ring.GetState());
            Assert.Contains(("Play_cafeteria_door", clock.gameObject), AkSoundEngine.postedEvents);
            Assert.Contains(("Play_cafeteria_bell", ring.gameObject), AkSoundEngine.postedEvents);
            World.AssertNoException();
        }
        finally
        {
            // The hook is cleared even on failure, so later NewGame calls do not add these
            // puzzles.
            World.onEntry = null;
        }
    }

    /// <summary>Drags the piece with the cursor at a screen point, through the place's physic loops, and drops it.</summary>
    private static void DragPiece(LookInteractive look, RosetteElementPuzzle piece, Vector3 screenPoint)
    {
        Input.mousePosition = screenPoint;
        Input.SetMouseButton(0, true);
        StandInEngine.Frame();
        // CheckClick runs in the press frame, and two physic loops run while the button is held,
        // before the release frame.
        piece.CheckClick();
        look.PhysicLoop();
        look.PhysicLoop();
        Input.SetMouseButton(0, false);
        StandInEngine.Frame();
    }

    [Fact]
    public void RosetteIsSolvedWhenEveryPieceLiesOnIt()
    {
        World.NewGame();
        Camera camera = GameController.GetInstance().GetCameraController().GetCamera();
        camera.fieldOfView = World.entry.zones.values[0].cameraFov = 60;
        RosettePuzzle rosette = World.Puzzle<RosettePuzzle>();
        // The rosette sits 5 units straight ahead on the Puzzle layer with a 2-unit box collider,
        // so the screen centre falls on it.
        rosette.transform.position = camera.transform.position + camera.transform.forward * 5;
        rosette.gameObject.layer = LayerMask.NameToLayer("Puzzle");
        rosette.gameObject.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
        rosette.rosetteRunes = new LookRune[0];
        rosette.elements = Enumerable.Range(0, 2).Select(i =>
        {
            RosetteElementPuzzle piece = Element<RosetteElementPuzzle>(rosette, "Play_rosette_take", "Play_rosette_drop");
            // Both pieces start 3 units to the right of the rosette.
            piece.transform.position = rosette.transform.position + camera.transform.right * 3;
            piece.gameObject.AddComponent<MeshRenderer>();
            piece.rollMesh = piece.horizontalMesh = World.Add<MeshRenderer>(piece.gameObject);
            return piece;
        }).ToArray();
        LookInteractive look = World.Host(rosette);
        HumanoidMove humanoid = Zoom(look);
        look.OnZoomCut(humanoid);
        RosetteElementPuzzle first = rosette.elements[0];
        // Dropping at screen point (10, 10), away from the rosette, leaves the piece at state 0
        // and back at its start position.
        DragPiece(look, first, new Vector3(10, 10, 0));
        Assert.Equal(0, first.GetState());
        Assert.Equal(rosette.transform.position + camera.transform.right * 3, first.transform.position);
        foreach (RosetteElementPuzzle piece in rosette.elements)
        {
            // Each piece is dropped at the screen centre and the loop runs; once both lie on the
            // rosette, the first piece and the rosette reach 1 and the drop sound is posted.
            DragPiece(look, piece, new Vector3(Screen.width / 2, Screen.height / 2, 0));
            look.LoopInteraction(humanoid);
        }
        Assert.Equal(1, first.GetState());
        Assert.Equal(1, rosette.GetState());
        Assert.Contains(("Play_rosette_drop", first.gameObject), AkSoundEngine.postedEvents);
        World.AssertNoException();
    }
}

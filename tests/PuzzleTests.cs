/*
 * Builds digicode, lantern and weapons puzzles with World helpers, hosts each in a
 * LookInteractive, and drives them by clicks, items and interaction calls. Each test starts from
 * World.NewGame, then checks the puzzle state, the host state and the posted sound events. Element
 * gives every element an id and no sounds of its own. Digicode wires ten numbered buttons, two
 * lights and a page switch before hosting.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Puzzles hosted by a LookInteractive in the entry place.</summary>
public class PuzzleTests
{
    /// <summary>
    /// Adds the element to the puzzle's own GameObject, so the puzzle and all its elements share
    /// one object, and gives it an empty sound list.
    /// </summary>
    private static T Element<T>(AbstractPuzzle puzzle, int id) where T : AbstractPuzzleElement
    {
        T element = World.Add<T>(puzzle.gameObject);
        element.puzzleElementId = id;
        element.soundEvents = new string[0];
        return element;
    }

    private static DigicodePuzzle.CommandLight Light(GameObject parent)
    {
        // The On and Off objects are both created under the same parent, one per state of the
        // light.
        return new DigicodePuzzle.CommandLight { on = World.Add<Transform>(parent, "On").gameObject, off = World.Add<Transform>(parent, "Off").gameObject };
    }

    private static DigicodePuzzle Digicode(out LookInteractive look)
    {
        // The sound name given here is the one the first digicode test later expects to be posted
        // on this GameObject.
        DigicodePuzzle digicode = World.Puzzle<DigicodePuzzle>("Play_digicode_ok");
        // Button index equals element id, so buttons[digit] is the button for that digit.
        digicode.buttons = Enumerable.Range(0, 10).Select(i => Element<DigicodeButtonPuzzle>(digicode, i)).ToArray();
        foreach (DigicodeButtonPuzzle button in digicode.buttons)
        {
            button.inscription = ScriptableObject.CreateInstance<Inscription>();
            // Each button's inscription holds its own id as its single rune.
            button.inscription.inscription = new SpeechLine { runes = new[] { button.puzzleElementId }, i18n = World.Entry(button.puzzleElementId.ToString()), language = LanguageType.DEVOTS };
        }
        digicode.lightOn = Light(digicode.gameObject);
        digicode.lightOff = Light(digicode.gameObject);
        digicode.pageSwitch = World.Add<InvisibleSwitch>(digicode.gameObject);
        look = World.Host(digicode);
        return digicode;
    }

    [Fact]
    public void DigicodeOpensOn5039AndTheLookKeepsItsState()
    {
        World.NewGame();
        DigicodePuzzle digicode = Digicode(out LookInteractive look);
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        // Entering 5, 0, 3, 9 is expected to solve the code and move the puzzle to state 1.
        foreach (int digit in new[] { 5, 0, 3, 9 })
        {
            World.Click(digicode.buttons[digit]);
        }
        Assert.Equal(1, digicode.GetState());
        // ForceQuit returns true here once solved, and false in the next test while unsolved.
        Assert.True(look.ForceQuit(humanoid));
        Assert.True(digicode.lightOn.on.activeSelf);
        look.StopInteraction(humanoid);
        // The host keeps state 1 after the interaction stops.
        Assert.Equal(1, look.GetState());
        World.AssertNoException();
        Assert.Contains(("Play_digicode_ok", digicode.gameObject), AkSoundEngine.postedEvents);
    }

    [Fact]
    public void DigicodeWrongDigitStartsTheCodeAgain()
    {
        World.NewGame();
        DigicodePuzzle digicode = Digicode(out LookInteractive look);
        // The wrong 4 after 5, 0 starts the code again, so the trailing 3, 9 do not solve it and
        // the state stays 0.
        foreach (int digit in new[] { 5, 0, 4, 3, 9 })
        {
            World.Click(digicode.buttons[digit]);
        }
        Assert.Equal(0, digicode.GetState());
        Assert.False(look.ForceQuit(GameController.GetInstance().GetPlayerController().GetHumanoid()));
        // A fresh full 5039 then solves it, with no new StartInteraction needed.
        foreach (int digit in new[] { 5, 0, 3, 9 })
        {
            World.Click(digicode.buttons[digit]);
        }
        Assert.Equal(1, digicode.GetState());
    }

    [Fact]
    public void LanternLightsOnlyWithTheLighter()
    {
        World.NewGame();
        LanternPuzzle lantern = World.Puzzle<LanternPuzzle>();
        lantern.slot = Element<LanternSlotPuzzle>(lantern, 0);
        LookInteractive look = World.Host(lantern);
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        // The zoom flag is set before the items are offered.
        GameController.GetInstance().GetUIController().closeZoomUI.SetOnZoom(true);
        ItemDefinition item = ScriptableObject.CreateInstance<ItemDefinition>();
        item.conditions = new AbstractInteractiveState.InteractiveOperation[0];
        item.itemType = ItemType.TORCHE;
        // A TORCHE is refused: the puzzle stays FREE and the missing-object sound is posted; the
        // same item turned into a BRIQUET then completes it.
        lantern.slot.OnItem(item);
        Assert.Equal((int)AbstractPuzzle.PuzzleState.FREE, lantern.GetState());
        Assert.Contains(AkSoundEngine.postedEvents, e => e.name == "Play_player_missingObject");
        item.itemType = ItemType.BRIQUET;
        lantern.slot.OnItem(item);
        Assert.Equal((int)AbstractPuzzle.PuzzleState.COMPLETED, lantern.GetState());
        Assert.True(look.ForceQuit(humanoid));
        World.AssertNoException();
    }

    [Fact]
    public void WeaponsToggleBitsAndClearTheirPartner()
    {
        World.NewGame();
        WeaponsPuzzle weapons = World.Puzzle<WeaponsPuzzle>();
        // Nine weapon elements, with ids 0 to 8.
        weapons.weapons = Enumerable.Range(0, 9).Select(i => Element<WeaponPuzzle>(weapons, i)).ToArray();
        LookInteractive look = World.Host(weapons);
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        look.StartInteraction(humanoid, null);
        // This click comes before the zoom flag is set and is expected to change nothing.
        World.Click(weapons.weapons[0]);
        Assert.Equal(0, weapons.GetState());
        GameController.GetInstance().GetUIController().closeZoomUI.SetOnZoom(true);
        // After clicking 0, 1, 4 and 5, only bits 1 and 5 remain, so the state is 2 | 32 = 34;
        // clicking 5 again toggles its bit off, leaving 2.
        World.Click(weapons.weapons[0]);
        World.Click(weapons.weapons[1]);
        World.Click(weapons.weapons[4]);
        World.Click(weapons.weapons[5]);
        Assert.Equal(2 | 32, weapons.GetState());
        World.Click(weapons.weapons[5]);
        Assert.Equal(2, weapons.GetState());
        look.StopInteraction(humanoid);
        // The host mirrors the puzzle's final value of 2 after the interaction stops.
        Assert.Equal(2, look.GetState());
        World.AssertNoException();
    }
}

/*
 * Runs a five-button bell combination puzzle whose solved state is held by an external call
 * switch, not by the buttons. On resume, a solved puzzle puts the buttons at a fixed combination;
 * otherwise each button is restored from its saved-state interactive. Buttons are clickable only
 * during a zoom and only while unsolved, and leaving the zoom disables them again. For gamepad
 * browsing, the buttons and the three switches are laid out in one row.
 */
using System;
using UnityEngine;

/**
 * Script that handles the puzzle when the player talk to the boy in the cafeteria.
 */
public class BellsPuzzle : AbstractPuzzle
{

    /// <summary>
    /// 1D array contains the five buttons of the puzzle.
    /// The buttons have to be read from left to right.
    /// </summary>
    public BellsButtonPuzzle[] buttons;

    /// <summary>
    /// Switch that the player hit to start the puzzle state.
    /// </summary>
    public AbstractInteractive callSwitch;

    /// <summary>
    /// Switch that the player hit to trigger a special event.
    /// </summary>
    public AbstractInteractive wrongSwitch;

    /// <summary>
    /// Switch that the player hit to go back to the normal boy puzzle.
    /// </summary>
    public AbstractInteractive nopeSwitch;

    /// <summary>
    /// Resets to FREE and initialises every button, which also places each at its initial target.
    /// </summary>
    public override void Init(AbstractInteractive result)
    {
        SetState((int)PuzzleState.FREE);

        foreach (BellsButtonPuzzle button in buttons)
        {
            button.Init(this);
        }
    }

    public override void Resume()
    {
        // When solved, each of the five buttons is forced to its fixed target index; this path
        // indexes buttons 0 to 4 directly.
        if (IsSolved()) {
            buttons[0].ForceTarget(1);
            buttons[1].ForceTarget(3);
            buttons[2].ForceTarget(4);
            buttons[3].ForceTarget(2);
            buttons[4].ForceTarget(4);

            foreach (BellsButtonPuzzle button in buttons) {
                button.SetClicable(false);
            }
        } else {
            foreach (BellsButtonPuzzle button in buttons) {
                // Reads the position each button mirrored into its saved-state interactive on its
                // last release.
                button.ForceTarget(button.saveButtonState.GetState());
                // Buttons stay unclickable after resume until the next zoom cut enables them.
                button.SetClicable(false);
            }
        }
    }

    public override void StartInteraction(HumanoidMove humanoid)
    {
        
    }

    protected override void ResumePuzzleElementRunes()
    {
        
    }

    public override void StopInteraction(HumanoidMove humanoid)
    {
        
    }

    public override void LoopInteraction(HumanoidMove humanoid)
    {
        
    }

    public override void PhysicLoop()
    {
        
    }

    public override bool OnAction()
    {
        return false;
    }

    /// <summary>
    /// Zooming in enables the buttons only while the puzzle is unsolved.
    /// </summary>
    public override void OnZoomCut(HumanoidMove humanoid)
    {
        bool isSolved = IsSolved();
        foreach (BellsButtonPuzzle button in buttons)
        {
            button.SetClicable(!isSolved);
        }
    }

    public bool IsSolved() {
        // Solved means the call switch's state is above zero; the buttons' positions are not
        // checked here.
        return callSwitch.GetState() > 0;
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
        foreach (BellsButtonPuzzle button in buttons)
        {
            button.SetClicable(false);
        }
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
        
    }

    public override bool IsEnd()
    {
        return false;
    }

    public override void ClicOnElement(int elementId)
    {

    }

    public override void ForceElementState(int elementId, int newState)
    {
        // elementId indexes the buttons array directly, so it must be 0 to buttons.Length - 1.
        buttons[elementId].ForceTarget(newState);
    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        // Reuses the previous browser when its id is this puzzle's instance id as a string, which
        // keeps the gamepad selection across refreshes.
        if (previousBrowser != null && previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
        {
            return previousBrowser;
        }

        // One row: buttons first in array order, then the call, wrong and nope switches, with
        // browsing starting on the first button.
        AbstractPadInteractive[] interactives = new AbstractPadInteractive[buttons.Length + 3];
        for (int i = 0; i < buttons.Length; i++)
        {
            interactives[i] = buttons[i];
        }
        interactives[buttons.Length] = callSwitch;
        interactives[buttons.Length + 1] = wrongSwitch;
        interactives[buttons.Length + 2] = nopeSwitch;

        return new ZoomInteractiveBrowser(buttons[0], new AbstractPadInteractive[][] { interactives }, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        // Lists the buttons by index 0 to 4, so it requires at least five buttons.
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[]{buttons[0], buttons[1], buttons[2], buttons[3], buttons[4], callSwitch, wrongSwitch, nopeSwitch});
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return new AbstractRuneTip[] { };
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

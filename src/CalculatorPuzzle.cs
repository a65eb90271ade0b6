/*
 * Runs a four-digit adding machine. Two rows of rotating dials each set the digits of one number,
 * and ClicOnElement adds the two rows and drives four digit counters on the result display. Init
 * registers every dial, number and the button with this puzzle, then Resume turns all dials back
 * to target 0. While the player interacts, LoopInteraction records the runes under each dial's
 * current position. OnAction stays true until the display animations finish, and the dials read it
 * to disable themselves in the meantime. The puzzle moves to its second state on the first
 * non-zero sum, and IsEnd never closes it.
 */
using System;
using UnityEngine;

public class CalculatorPuzzle : AbstractPuzzle
{
    public CalculatorVariatorPuzzle[] numberLine1;
    public CalculatorVariatorPuzzle[] numberLine2;
    public CalculatorButtonPuzzle button;
    public CalculatorNumberPuzzle[] numbers;
    public Animator[] resultAnimators;
    public Animator voyantAnimator;
    public Inscription[] numberInsciptions;

    /// <summary>
    /// The puzzle is put in state 0 before the elements are initialised. Resume at the end then
    /// sets both rows to target 0.
    /// </summary>
    public override void Init(AbstractInteractive result)
    {
        SetState(0);

        foreach (CalculatorVariatorPuzzle calc in numberLine1)
            calc.Init(this);
        foreach (CalculatorVariatorPuzzle calc in numberLine2)
            calc.Init(this);

        foreach (CalculatorNumberPuzzle calc in numbers)
            calc.Init(this);

        button.Init(this);

        InitSound();

        Resume();
    }

    /// <summary>
    /// Only the dials are reset here. The result counters, the indicator and the solved state keep
    /// their values.
    /// </summary>
    public override void Resume()
    {
        foreach (CalculatorVariatorPuzzle calc in numberLine1)
            calc.ForceTarget(0);
        foreach (CalculatorVariatorPuzzle calc in numberLine2)
            calc.ForceTarget(0);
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

    /// <summary>
    /// Runs every interaction frame. For each dial it reads the target the drag is heading to and
    /// clamps it into the inscription array: a target of -1 gives index 0, and one past the end
    /// gives the last index. It then adds that inscription's runes to the data of the language the
    /// inscription belongs to.
    /// </summary>
    public override void LoopInteraction(HumanoidMove humanoid)
    {
        GameController gc = GameController.GetInstance();
        foreach (CalculatorVariatorPuzzle calc in numberLine1)
        {
            Inscription insc = numberInsciptions[Mathf.Clamp(calc.GetInProgressDragTarget(), 0, numberInsciptions.Length - 1)];
            gc.GetLanguageController().GetLanguageData(insc.inscription.language).AddRunes(insc.inscription);
        }
        foreach (CalculatorVariatorPuzzle calc in numberLine2)
        {
            Inscription insc = numberInsciptions[Mathf.Clamp(calc.GetInProgressDragTarget(), 0, numberInsciptions.Length - 1)];
            gc.GetLanguageController().GetLanguageData(insc.inscription.language).AddRunes(insc.inscription);
        }
    }

    public override void PhysicLoop()
    {

    }

    /// <summary>
    /// True while any of the four result counters or the indicator is still in its first pass on
    /// layer 0, meaning normalized time below 1. The dials treat this as busy and refuse input, so
    /// no new sum can be entered mid-animation. Needs at least four result animators.
    /// </summary>
    public override bool OnAction()
    {
        return resultAnimators[0].GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ||
            resultAnimators[1].GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ||
            resultAnimators[2].GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ||
            resultAnimators[3].GetCurrentAnimatorStateInfo(0).normalizedTime < 1 ||
            voyantAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1;
    }

    public override void OnZoomCut(HumanoidMove humanoid)
    {
    }

    public override void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    public override void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    /// <summary>
    /// Never signals an end, even once the puzzle is solved.
    /// </summary>
    public override bool IsEnd()
    {
        return false;
    }

    /// <summary>
    /// Reads each row as a base-10 number from its four dials, most significant first. For example,
    /// targets 1, 2, 0, 5 give 1205. elementId is ignored.
    /// </summary>
    public override void ClicOnElement(int elementId)
    {
        int number1 = (numberLine1[0].GetCurrentDragTarget() * 1000) + (numberLine1[1].GetCurrentDragTarget() * 100) + (numberLine1[2].GetCurrentDragTarget() * 10) + numberLine1[3].GetCurrentDragTarget();
        int number2 = (numberLine2[0].GetCurrentDragTarget() * 1000) + (numberLine2[1].GetCurrentDragTarget() * 100) + (numberLine2[2].GetCurrentDragTarget() * 10) + numberLine2[3].GetCurrentDragTarget();

        // A sum outside 0..9999 cannot fit the four counters. In that case the indicator gets its
        // Error trigger, sound 0 plays and the counters are left unchanged.
        int result = number1 + number2;
        if (result < 0 || result > 9999)
        {
            voyantAnimator.SetTrigger("Error");
            PlaySound(0);
            return;
        }

        // Left-pads with zeros to four characters so each counter gets exactly one digit. 1205 +
        // 37 = 1242 maps straight across, while 42 becomes "0042" and sets the counters to 0, 0,
        // 4, 2.
        string resultString = result.ToString();

        while(resultString.Length < 4)
        {
            resultString = "0" + resultString;
        }

        char[] chars = resultString.ToCharArray();
        for (int cpt = 0; cpt < 4; cpt++)
		{
            int value;
            if(chars.Length > cpt)
            {
                if(int.TryParse(chars[cpt].ToString(), out value))
                {
                    resultAnimators[cpt].SetInteger("counter", value);
                }
                else
                {
                    resultAnimators[cpt].SetInteger("counter", 0);
                }
            }
            else
            {
                resultAnimators[cpt].SetInteger("counter", 0);
            }
		}

        // Only a non-zero sum moves the puzzle to state 1. 0000 + 0000 updates the counters but
        // does not change the state.
        if(result > 0)
            SetState(1);
    }

    public override void ForceElementState(int elementId, int newState)
    {

    }

    public override bool ElementIsDisplayed(int elementId)
    {
        return true;
    }

    /// <summary>
    /// Returns no browser outside the zoom view and keeps the previous browser when it was built
    /// for this instance. Otherwise it builds a free browser that starts on the button and covers
    /// the eight dials and the button. Each row must have at least four dials.
    /// </summary>
    public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
    {
        if (!GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
            return null;

        if (previousBrowser != null)
        {
            if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
                return previousBrowser;
        }

        return new ZoomFreeInteractiveBrowser(button, new AbstractPadInteractive[] {
            numberLine1[0],numberLine1[1], numberLine1[2], numberLine1[3],
             numberLine2[0], numberLine2[1], numberLine2[2], numberLine2[3],
            button}, GetInstanceID());
    }

    public override int GetNbState()
    {
        return 2;
    }

    /// <summary>
    /// Gives the radar the same nine targets as the browser.
    /// </summary>
    public override AbstractPadInteractive[] GetRadarInteractives()
    {
        return ZoomInteractiveBrowser.GetDefaultRadarInteractives(new AbstractPadInteractive[] {
            numberLine1[0],numberLine1[1], numberLine1[2], numberLine1[3],
             numberLine2[0], numberLine2[1], numberLine2[2], numberLine2[3],
            button});
    }

    protected override AbstractRuneTip[] GetRuneTips()
    {
        return null;
    }

    public override AbstractPadUI GetUIBrowser()
    {
        return null;
    }
}

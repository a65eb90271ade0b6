/*
 * Button that opens the journal and runs the "new runes" alert animation. Its visibility starts
 * from whether any language is known outside the title screen, but Loop and OnAddPage can switch
 * it back on. Loop only runs while the journal is closed, off the title screen and not
 * force-closed. It feeds the controller type to the animator and triggers StartNew or StopNew when
 * the new-runes status changes. CloseJournalButton and ReOpenJournalButton toggle forceClosed,
 * which pauses Loop and hides the button from IsDisplayed.
 */
using UnityEngine;
using UnityEngine.UI;
using static InputsController;

public class JournalOpenUI : RollButtonUI
{
    public Animator openAnimator;

    /// <summary>
    /// True between a StartNew trigger and the matching StopNew. This makes the alert sound and
    /// trigger fire once per change, not every frame.
    /// </summary>
    private bool newRunes;

    /// <summary>
    /// Set by CloseJournalButton and cleared by ReOpenJournalButton and Init. While set, Loop does
    /// nothing and IsDisplayed returns false.
    /// </summary>
    private bool forceClosed;

    public void Init()
    {
        gameObject.SetActive(true);
        InitRoll();
        newRunes = false;
        forceClosed = false;
        ForceRefreshDisplay();
    }

    public void ForceRefreshDisplay()
    {
        GameController controller = GameController.GetInstance();
        gameObject.SetActive(controller.GetLanguageController().HasKnownLanguage() && !controller.GetPlaceController().IsOnTitleScreen());
    }

    public void Loop()
    {
        GameController controller = GameController.GetInstance();
        if (controller.GetJournal().IsClosed() && !controller.GetPlaceController().IsOnTitleScreen() && !forceClosed)
        {
            // Animator float parameters need a number, so the controller type enum is passed as
            // its integer value.
            openAnimator.SetFloat("ControllerType", (int)controller.GetInputsController().GetControllerType());
            LoopRoll();
            // Alert changes are held back during a cutoff transition and picked up on the first
            // Loop after it ends.
            if(!controller.GetUIController().cutoffUI.IsOnTransition())
            {
                if (controller.GetLanguageController().HasNewRunes())
                {
                    // New runes bring the button back even if ForceRefreshDisplay had hidden it.
                    if (!gameObject.activeSelf)
                    {
                        gameObject.SetActive(true);
                    }
                    if (!newRunes)
                    {
                        controller.PlayGlobalSound("Play_rune_new_alert", false);
                        openAnimator.SetTrigger("StartNew");
                        newRunes = true;
                    }
                }
                else if (newRunes)
                {
                    openAnimator.SetTrigger("StopNew");
                    newRunes = false;
                }
            }
        }
    }

    public override void CheckClick()
    {
        GameController controller = GameController.GetInstance();
        Journal journal = controller.GetJournal();
        // Clicks only count while the journal is closed, so the button cannot reopen an already
        // open journal.
        if (journal.IsClosed() && controller.GetInputsController().OnUiClic())
        {
            controller.PlayGlobalSound("Play_journal_open", false);
            journal.OpenJournal(true);
        }
    }

    public void ReOpenJournalButton()
    {
        gameObject.SetActive(true);
        // The Open trigger is only set when the animator is enabled, but forceClosed is cleared
        // either way.
        if (openAnimator.enabled)
        {
            openAnimator.SetTrigger("Open");
        }
        forceClosed = false;
    }

    /// <summary>
    /// A forced close deactivates the object at once. Otherwise the Close animation plays only if
    /// the button is visible and animated. forceClosed is set in both cases.
    /// </summary>
    public void CloseJournalButton(bool force)
    {
        if (force)
        {
            gameObject.SetActive(false);
        }
        else if(gameObject.activeSelf && openAnimator.enabled)
        {
            openAnimator.SetTrigger("Close");
        }
        forceClosed = true;
    }

    public override bool IsDisplayed()
    {
        GameController controller = GameController.GetInstance();
        // Not a target while force-closed, while the journal is not closed, or during a drag.
        return (!forceClosed && controller.GetJournal().IsClosed() && !controller.GetInputsController().IsDragging());
    }

    public void OnAddPage()
    {
        if(!gameObject.activeSelf)
        {
            gameObject.SetActive(true);
        }
    }

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override AbstractRuneTip GetRuneTip()
    {
        return null;
    }

    public override bool CanOver()
    {
        return true;
    }

    public override bool ForceCusorOn()
    {
        GameController controller = GameController.GetInstance();
        UIController uiController = controller.GetUIController();
        // Keeps the cursor on the button only when no camera, cutoff or terminal keyboard
        // animation is running.
        return (!controller.GetCameraController().IsOnAnimation() && !uiController.cutoffUI.IsOnTransition() && !uiController.terminalKeyboardsUI.IsOnAnimation());
    }

    public override string GetOverSoundEvent()
    {
        return "Play_inGame_hover";
    }

    public override bool DisplayToolTip()
    { return false; }
}

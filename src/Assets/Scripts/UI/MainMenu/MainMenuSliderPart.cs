/*
 * Represents one clickable step of a slider. It carries the value the slider should jump to,
 * tracks whether the pointer is over it, and registers or unregisters itself with the input
 * controller as the pointer enters or is forced out. The owning slider must call Init before use,
 * so that clicks have a slider to update.
 */
using UnityEngine;

public class MainMenuSliderPart : PointableUI, OverableUI, OverableInteractive
{
    public int value;

    private MainMenuSlider slider;
    private bool isOver;

    public void Init(MainMenuSlider newSlider)
    {
        this.slider = newSlider;
        InitRoll();
    }

    public void InitRoll()
    {
        this.isOver = false;
    }

    public void ForceExit()
    {
        this.isOver = false;
        GameController.GetInstance().GetInputsController().ExitUI(this);
    }

    /**
     * OverableInteractive
     */
    public InteractiveCursorType GetCursorType()
    {
        // Shows the drop cursor while the click is held and the drag cursor otherwise.
        if (GameController.GetInstance().GetInputsController().IsOnClic())
        {
            return InteractiveCursorType.DROP;
        }
        else
        {
            return InteractiveCursorType.DRAG;
        }
    }

    /**
     * OverableGestible
     */
    public bool AutoExit(bool forceExit)
    {
        // Exits only when forced; the return value tells the caller whether the exit happened.
        if (forceExit)
        {
            ForceExit();
        }

        return forceExit;
    }

    /**
     * OverableGestible
     */
    public void CheckClick()
    {
        GameController c = GameController.GetInstance();

        if (c.GetInputsController().IsOnClic())
        {
            // The click sound plays only when the value actually changes, but the slider is always
            // set and the menu always notified.
            if (slider.GetCurrentValue() != this.value)
            {
                c.PlayGlobalSound("Play_menu_clic", true);
            }
            slider.SetCurrentValue(this.value, true);
        }
    }

    /**
     * OverableGestible
     */
    public bool IsDisplayed()
    {
        return true;
    }

    /**
     * OverableGestible
     */
    public bool TryOpenJournal()
    {
        return false;
    }

    /**
     * OverableUI
     */
    public void OnOver()
    {
        OnPointerEnter();
    }

    /**
     * PointableUI
     */
    public override void OnPointerEnter()
    {
        // Registers with the input controller only on the first entry, so repeated enter calls do
        // not register twice.
        if (!this.isOver)
        {
            GameController.GetInstance().GetInputsController().EnterUI(this);
        }
        this.isOver = true;
    }

    public override bool ForceCusorOn()
    {
        return false;
    }

    public override bool DisplayToolTip()
    {
        return false;
    }

    public bool IsOver()
    {
        return this.isOver;
    }
}

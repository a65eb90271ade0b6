/*
 * Base class for hoverable UI buttons with an over animator, an optional rune tooltip and a hover
 * sound. Hover starts through OnPointerEnter or OnOver. While isOn is set, LoopRoll re-checks the
 * state every frame and rolls out when the cursor is off. ForceExit clears the hover, the tooltip
 * and the inputs controller's UI focus. isOn tracks pointer presence and isOver tracks whether the
 * roll-over animation is showing; subclasses supply visibility, tip, sound and whether rolling
 * over is allowed.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class RollButtonUI : PointableUI, OverableUI, OverableInteractive
{
    /// <summary>
    /// May sit on the button's own GameObject (globalOver) or on a separate object that is switched
    /// on and off.
    /// </summary>
    public Animator over;

    protected Image     overImg;
    protected bool      isOn;
    protected bool      isOver;
    protected bool      tipDisplayed;
    private bool        globalOver;

    /// <summary>
    /// Must run before any hover call. It activates over so its Image can be fetched, then hides a
    /// separate over again.
    /// </summary>
    public void InitRoll()
    {
        over.gameObject.SetActive( true ); //now, we can have the ref of over
        globalOver = over.gameObject.GetInstanceID() == gameObject.GetInstanceID();
        overImg = over.GetComponent<Image>();
        if ( !globalOver )
            over.gameObject.SetActive( false ); //must be true by default to have ref to over

        isOn = false;
        isOver = false;
        tipDisplayed = false;
    }

    /// <summary>
    /// While the pointer is on the button, OnOverIn runs every frame, so EnterRune and EnterUI are
    /// called again on each frame of the hover.
    /// </summary>
    public void LoopRoll()
    {
        if ( isOn )
        {
            if ( GameController.GetInstance().GetInputsController().IsCursorOff() )
                OnOverOut();
            else
                OnOverIn();
        }
    }

    /// <summary>
    /// Returns its argument, after exiting first when it is true.
    /// </summary>
    public bool AutoExit( bool forceExit )
    {
        if ( forceExit )
            ForceExit();

        return forceExit;
    }
        
    /// <summary>
    /// isOn stays false when the button is not displayed, because OnOverIn returns false.
    /// </summary>
    public override void OnPointerEnter()
    {
        isOn = OnOverIn();
    }

    /// <summary>
    /// Rolls out before isOn is cleared, then leaves the tooltip and the inputs controller's UI
    /// focus.
    /// </summary>
    public void ForceExit()
    {
        AbstractRuneTip tip = GetRuneTip();
        GameController gameController = GameController.GetInstance();

        OnOverOut();
        isOn = false;
        if ( tip != null )
            gameController.GetUIController().toolTipUI.ExitRune( tip );
        gameController.GetInputsController().ExitUI( this );
        tipDisplayed = false;
    }

    /// <summary>
    /// Returns false and does nothing while the button is hidden. The sound plays only on first
    /// entry, and is skipped with the cursor off unless ForceCusorOn. Roll-over needs CanOver, no
    /// current over and a visible cursor. An inactive over object is just activated instead of
    /// being triggered.
    /// </summary>
    protected bool OnOverIn()
    {
        if ( IsDisplayed() )
        {
            GameController gameController = GameController.GetInstance();
            AbstractRuneTip tip = GetRuneTip();
            bool cursorOff = gameController.GetInputsController().IsCursorOff();

            if ( !isOn && !isOver )
            {
                if ( !cursorOff || ForceCusorOn() )
                    gameController.PlayGlobalSound( GetOverSoundEvent(), true );
            }

            if ( CanOver() && !isOver && !cursorOff )
            {
                if ( over.gameObject.activeSelf )
                {
                    over.ResetTrigger( "RollOver" );
                    over.ResetTrigger( "RollOut" );
                    over.SetTrigger( "RollOver" );
                }
                else
                    over.gameObject.SetActive( true );
                isOver = true;
            }

            if ( tip == null )
            {
                tipDisplayed = false;
            }
            else
            {
                gameController.GetUIController().toolTipUI.EnterRune( tip );
                tipDisplayed = true;
            }

            gameController.GetInputsController().EnterUI( this );
            return true;
        }
        return false;
    }

    /// <summary>
    /// Respects CanOver, unlike ForceOverOut.
    /// </summary>
    protected void OnOverOut()
    {
        if ( isOver && CanOver() )
        {
            ForceOverOut();
        }
    }

    /// <summary>
    /// Triggers fire only if the animator is active and enabled, but isOver is cleared either way.
    /// </summary>
    public void ForceOverOut()
    {
        if ( over.isActiveAndEnabled )
        {
            over.ResetTrigger( "RollOver" );
            over.ResetTrigger( "RollOut" );
            over.SetTrigger( "RollOut" );
        }
        isOver = false;
    }

    /// <summary>
    /// isOn is set after OnOverIn, so the sound check still sees the earlier value, and isOn
    /// becomes true even when the button is hidden.
    /// </summary>
    public void OnOver()
    {
        OnOverIn();
        isOn = true;
    }

    public bool TryOpenJournal()
    {
        return false;
    }

    public bool IsOver()
    {
        return isOver;
    }

    protected void HideIfKeyboard(Image buttonImg)
    {
        HideIfKeyboard(buttonImg, false);
    }

    /// <summary>
    /// With a mouse and no force flag the image is shown. Otherwise it is hidden once; the enabled
    /// check keeps ForceExit from running again on later calls.
    /// </summary>
    protected void HideIfKeyboard(Image buttonImg, bool forceHide)
    {
        if(GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE && !forceHide)
            buttonImg.enabled = true;
        else if(buttonImg.enabled)
        {
            buttonImg.enabled = false;
            ForceExit();
            if (!globalOver)
                over.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reverse of HideIfKeyboard: shown for non-mouse controllers, hidden once for the mouse.
    /// </summary>
    protected void HideIfNotKeyboard(Image buttonImg)
    {
        if(GameController.GetInstance().GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
            buttonImg.enabled = true;
        else if(buttonImg.enabled)
        {
            buttonImg.enabled = false;
            ForceExit();
            if (!globalOver)
                over.gameObject.SetActive(false);
        }
    }

    public abstract InteractiveCursorType GetCursorType();
    public abstract void CheckClick();
    public abstract bool IsDisplayed();
    public abstract AbstractRuneTip GetRuneTip();
    public abstract bool CanOver();
    public abstract string GetOverSoundEvent();
}

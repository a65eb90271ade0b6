/*
 * Shows one radar marker that follows an interactive on screen, cycling READY, IN, DISPLAYED, OUT
 * and back to READY. Each frame RadarUI calls Prepare, then DisplayInteractive if the item is
 * still wanted, then Loop. A pending hide from Prepare that was not cancelled by
 * DisplayInteractive makes Loop start the exit animation. EndIn and EndOut finish the two animated
 * transitions, and LateLoop moves the marker to its interactive's screen position.
 */
using UnityEngine;
using UnityEngine.UI;

public class RadarItemUI : MonoBehaviour
{
    /// <summary>
    /// READY means free for reuse; IN and OUT are the animated transitions; DISPLAYED is the
    /// resting visible state.
    /// </summary>
    private enum RadarState { READY, IN, DISPLAYED, OUT };

    public Image img;
    public Image found;
    /// <summary>
    /// Multiplied by the pulse value from RadarUI to give the found image's alpha; for example 0.8
    /// × 0.5 = 0.4.
    /// </summary>
    public float fadeAlpha;

    private Animator animator;
    private AbstractPadInteractive interactive;
    /// <summary>
    /// True from the moment an in or out animation starts until EndIn or EndOut runs.
    /// </summary>
    private bool onAnimation;
    /// <summary>
    /// Set by Prepare at the start of each pass and cleared by DisplayInteractive when the item is
    /// wanted again.
    /// </summary>
    private bool needHide;
    private RadarState state;

    /// <summary>
    /// Leaves the item hidden and READY, so RadarUI treats it as free.
    /// </summary>
    public void Init()
    {
        animator = GetComponent<Animator>();
        onAnimation = false;
        interactive = null;
        needHide = false;
        gameObject.SetActive( false );
        state = RadarState.READY;
    }

    public void Prepare()
    {
        needHide = true;
    }

    /// <summary>
    /// If the hide request survived and the item is fully displayed, the out animation starts.
    /// Otherwise, an item with no interactive or still READY is hidden outright. needHide is
    /// cleared at the end so every frame starts from Prepare.
    /// </summary>
    public void Loop()
    {
        if ( needHide && state == RadarState.DISPLAYED )
        {
            if ( gameObject.activeSelf && !onAnimation )
            {
                ResetTrigger();
                if ( IsPortal() )
                    animator.SetTrigger( "OutPortal" );
                else
                    animator.SetTrigger( "Out" );
                state = RadarState.OUT;
            }
        }
        else if ( interactive == null || state == RadarState.READY ) 
        {
            onAnimation = false;
            interactive = null;
            gameObject.SetActive( false );
        }
        needHide = false;
    }

    /// <summary>
    /// Does nothing while no interactive is assigned; the found alpha pulses with newPointAlpha.
    /// </summary>
    public void LateLoop( Camera mainCamera, float newPointAlpha )
    {
        if ( interactive != null )
        {
            transform.position = interactive.GetCursorScreenPosition( mainCamera );
            found.color = new Color( 1, 1, 1, fadeAlpha * newPointAlpha );
        }
    }

    /// <summary>
    /// The in animation restarts only when the item is READY or is switching to a different
    /// interactive. The same interactive in any other state keeps its current animation and only
    /// gets its colour and found flag refreshed. The interactive is assigned first so IsPortal
    /// tests the new one.
    /// </summary>
    public void DisplayInteractive( AbstractPadInteractive newInteractive, bool target )
    {
        if ( state == RadarState.READY || !UseInteractive( newInteractive ) )
        {
            interactive = newInteractive;
            if ( IsPortal() )
            {
                if ( !gameObject.activeSelf )
                    gameObject.SetActive( true );
                ResetTrigger();
                animator.SetTrigger( "InPortal" );
            }
            else if ( gameObject.activeSelf )
            {
                ResetTrigger();
                animator.SetTrigger( "In" );
            }
            else
            {
                // On a fresh activation that is not a portal, no trigger is set here.
                gameObject.SetActive( true );
                ResetTrigger();
            }
            onAnimation = true;
            state = RadarState.IN;
        }

        // Black marks the selected target and white every other marker.
        if ( target )
            img.color = Color.black;
        else
            img.color = Color.white;

        found.gameObject.SetActive( newInteractive.IsRadarNew() );
        needHide = false;
    }

    /// <summary>
    /// False when no interactive is assigned; otherwise the two instance ids are compared.
    /// </summary>
    public bool UseInteractive( AbstractPadInteractive otherInteractive )
    {
        return interactive != null && otherInteractive.GetInstanceId() == interactive.GetInstanceId();
    }

    /// <summary>
    /// Portals use their own InPortal and OutPortal triggers.
    /// </summary>
    private bool IsPortal()
    {
        if ( interactive == null )
            return false;
        InteractiveCursorType type = interactive.GetCursorType();
        return type == InteractiveCursorType.PORTAL_OPEN || type == InteractiveCursorType.PORTAL_CLOSED;
    }

    /// <summary>
    /// Clears all four triggers so an earlier pending trigger cannot fire after the new one.
    /// </summary>
    private void ResetTrigger()
    {
        animator.ResetTrigger( "In" );
        animator.ResetTrigger( "InPortal" );
        animator.ResetTrigger( "Out" );
        animator.ResetTrigger( "OutPortal" );
    }

    /// <summary>
    /// A displayed item animates out. An item mid-animation is left alone for EndIn or EndOut to
    /// finish. Anything else is reset to READY immediately.
    /// </summary>
    public void Hide()
    {
        if ( state == RadarState.DISPLAYED )
        {
            ResetTrigger();
            if ( IsPortal() )
                animator.SetTrigger( "OutPortal" );
            else
                animator.SetTrigger( "Out" );
            onAnimation = true;
            state = RadarState.OUT;
        }
        else if ( !onAnimation )
        {
            interactive = null;
            needHide = false;
            gameObject.SetActive( false );
            state = RadarState.READY;
        }
    }

    public bool IsAvailable()
    {
        return state == RadarState.READY;
    }

    public void EndIn()
    {
        onAnimation = false;
        state = RadarState.DISPLAYED;
    }

    public void EndOut()
    {
        onAnimation = false;
        state = RadarState.READY;
        gameObject.SetActive( false );
    }

    /// <summary>
    /// Resets straight to READY with no out animation, dropping any transition in progress.
    /// </summary>
    public void CleanOnPlaceChange()
    {
        onAnimation = false;
        interactive = null;
        needHide = false;
        gameObject.SetActive( false );
        state = RadarState.READY;
    }
}

/*
 * Switches a set of post-effect mask meshes on or off once per Resume, based on displayConditions.
 * Init fills the set from the enclosing Place when none is assigned. Resume evaluates the
 * conditions and applies the result, and GetState reports that cached result until the next
 * Resume.
 */
using UnityEngine;

public class DisplayedFX : AbstractOperated
{
    ////PUBLIC

    public AbstractInteractiveState.OperatedOperation[] displayConditions;

    public PostEffectMaskMesh[] fxs;

    ////PRIVATE

    private bool display;

    ////////////
    /// UNITY
    ///////////

    override public void Init()
    {
        // Only an unassigned or empty fxs list is filled; a list that is already set is kept as it
        // is.
        if ((fxs == null || fxs.Length == 0))
        {
            Place parentPlace = GetComponentInParent<Place>();
            if (parentPlace == null)
            {
                // With no parent Place the array is left empty, so Resume's loop has nothing to
                // switch.
                fxs = new PostEffectMaskMesh[0];
                return;
            }

            fxs = parentPlace.GetComponentsInChildren<PostEffectMaskMesh>();
        }
    }

    override public void Resume()
    {
        display = true;
        foreach (AbstractInteractiveState.OperatedOperation operation in displayConditions)
        {
            if (operation.IsValid() == false)
            {
                display = false;
                break;
            }
        }

        foreach (PostEffectMaskMesh fx in fxs)
        {
            fx.gameObject.SetActive(display);
        }
    }

    override public void Loop()
    {
    }

    override public void LateLoop()
    {
    }

    override public void PhysicLoop()
    {
    }

    override public bool IsOnAction()
    {
        return false;
    }

    override public bool IsCinematic()
    {
        return false;
    }

    public void ForceState(int newState)
    {
    }

    override public int GetState()
    {
        if (display == false)
        {
            return 0;
        }

        return 1;
    }

    override public int GetNbState()
    {
        return 2;
    }

    override public bool IsOnAnimation()
    {
        return IsOnAction();
    }
}

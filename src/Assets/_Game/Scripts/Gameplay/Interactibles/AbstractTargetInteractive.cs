/*
 * Base for target interactives whose concrete subclasses supply the behaviour through six abstract
 * hooks, while this class keeps the shared bookkeeping. Init and Resume clear the pick link and
 * both interaction flags before calling OnInit or OnResume. Activate and Desactivate attach or
 * detach a PickInteractive, and a target that is not clickable on its own has its colliders on
 * only while one is attached. During an interaction, PrepareInteraction, StartInteraction and
 * StopInteraction set the flags around the subclass hooks, and the humanoid is released as soon as
 * the subclass reports it is no longer on action.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class AbstractTargetInteractive : AbstractStatefullInteractive
{
    public TargetAction[] actions;
    public Vector3 soundOffset;
    public bool canBeClic;
    public InteractionSpot interactionSpot;

    protected PickInteractive pickInteractive;
    /// <summary>
    /// waitInteraction is set by PrepareInteraction and cleared when the interaction starts or
    /// stops; interact becomes true only once a non-ghost humanoid has started.
    /// </summary>
    protected bool waitInteraction;
    protected bool interact;

    protected abstract void OnInit();
    protected abstract void OnResume();
    protected abstract void OnStartInteraction(HumanoidMove humanoid);
    protected abstract void OnLoopInteraction(HumanoidMove humanoid);
    protected abstract void OnStopInteraction(HumanoidMove humanoid);
    protected abstract bool IsOnAction(HumanoidMove humanoid);

    override public void Init()
    {
        pickInteractive = null;
        waitInteraction = false;
        interact = false;
        InitColliders();
        SearchPlace();
        InitSound();
        OnInit();
    }

    override public void Resume()
    {
        pickInteractive = null;
        waitInteraction = false;
        interact = false;
        // Colliders follow canBeClic here, so a non-clickable target stays unhittable until
        // Activate attaches a PickInteractive.
        EnableColliders(canBeClic);
        OnResume();
    }

    override public void Loop()
    {
    }

    override public void PhysicLoop()
    {
    }

    public void Activate(PickInteractive newPickInteractive)
    {
        pickInteractive = newPickInteractive;
        waitInteraction = false;
        interact = false;
        // Clickable targets keep their colliders as canBeClic set them; only non-clickable ones
        // are toggled by attaching or detaching a PickInteractive.
        if (!canBeClic)
        {
            EnableColliders(true);
        }
    }

    public void Desactivate()
    {
        pickInteractive = null;
        if (!canBeClic)
        {
            EnableColliders(false);
        }
    }

    override public void PrepareInteraction(HumanoidMove humanoid)
    {
        waitInteraction = true;
        interact = false;
    }

    override public void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
    {
        OnStartInteraction(humanoid);
        waitInteraction = false;
        // A ghost humanoid still runs the start hook but never sets interact.
        interact = !humanoid.IsGhost();
    }

    override public void LoopInteraction(HumanoidMove humanoid)
    {
        OnLoopInteraction(humanoid);
    }

    override public void StopInteraction(HumanoidMove humanoid)
    {
        waitInteraction = false;
        OnStopInteraction(humanoid);
    }

    override public bool ForceTransition(HumanoidMove humanoid)
    {
        return false;
    }

    override public bool ForceQuit(HumanoidMove humanoid)
    {
        // The humanoid leaves the interaction as soon as the subclass reports it is no longer on
        // action.
        return !IsOnAction(humanoid);
    }

    override public bool ForcePlayerToRun()
    {
        return false;
    }

    override public bool ForcePlayerToWalk()
    {
        return false;
    }

    override public bool IsOnAction()
    {
        return IsOnAction(GameController.GetInstance().GetPlayerController().GetHumanoid());
    }

    override public bool IsEndInteraction(HumanoidMove humanoid)
    {
        return false;
    }

    override public InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
    {
        InteractionSpot spot;
        // A clickable target with no PickInteractive attached uses its configured spot; otherwise
        // a spot is built around where the humanoid already stands.
        if (canBeClic && pickInteractive == null)
        {
            spot = interactionSpot.GetCopy(this, 0, humanoid);
        }
        else
        {
            spot = new InteractionSpot(this, 0);
            // The offset equals the humanoid's current position relative to the target, and with
            // unlimited distances and a static position the humanoid is not sent anywhere to reach
            // it.
            spot.targetDelta = humanoid.transform.position - transform.position;
            spot.distanceTargetMax = float.MaxValue;
            spot.forceTargetPosition = false;
            spot.distanceToActionMax = float.MaxValue;
            spot.interactiveCamera = new InteractiveCamera();
            spot.staticPosition = true;
        }

        // Whichever branch ran, the spot takes on the humanoid's down, on-action and cover state.
        spot.down = humanoid.IsDown();
        spot.onAngle = humanoid.IsOnAction();
        spot.SetCover(humanoid.GetCurrentSpot().IsCover());
        return spot;
    }

    override public SpotType GetSpotType()
    {
        return SpotType.TRANSITION;
    }


    override public bool OpenKeys()
    {
        return false;
    }

    override public bool IsPlayerOnAction()
    {
        return false;
    }

    override public bool ReUse()
    {
        return false;
    }

    override public bool IsReady()
    {
        return true;
    }

    override public Vector3 GetTargetPosition()
    {
        return transform.position;
    }

    override public void OnZoomCut(HumanoidMove humanoid)
    {
    }

    override public void OnUnZoomCut(HumanoidMove humanoid)
    {
    }

    override public void OnUnZoomEnd(HumanoidMove humanoid)
    {
    }

    public Vector3 GetSoundPosition()
    {
        // soundOffset is in the object's local axes and unscaled: an offset of (0, 1, 2) gives one
        // unit along transform.up plus two along transform.forward from the pivot.
        return transform.position + transform.right * soundOffset.x + transform.up * soundOffset.y + transform.forward * soundOffset.z;
    }

    override public void OnOver()
    {
        GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
    }

    override public void OnChangeCamera(AbstractZoneCamera newCamera)
    {
    }

    override public bool IsCinematic()
    {
        return false;
    }

    override public bool NeedLookOnCinematic()
    {
        return true;
    }

    override public void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
    {
    }

    override public bool CanBeEscaped()
    {
        return false;
    }

    override public InteractiveCursorType GetAimCursor()
    {
        return InteractiveCursorType.MOVE;
    }

    [System.Serializable]
    public class TargetAction
    {
        /// <summary>
        /// Pairs a PNJ with a state number for the actions list.
        /// </summary>
        public PNJ pnj;
        public int state;
    }
}

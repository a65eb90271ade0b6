/*
 * A spot the humanoid walks to and picks from, which then hands control to its targets.
 * StartInteraction plays the pick, disables the colliders and marks the targets for activation;
 * LoopInteraction activates them once the humanoid's action ends. StopInteraction deactivates the
 * targets and restores the colliders. The same flags drive the spot type, the pad browser choice
 * and whether the radar shows it as new.
 */
using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

public class PickInteractive : AbstractStatefullInteractive
{
	public InteractionSpot interactionSpot;
	public HumanoidPickType pickType;
	public AbstractTargetInteractive[] targets;
	public AbstractInteractiveState.OperatedOperation[] useConditions;


	[InfoBox("Initial padinteractive use only (ignored at radar level)")]
	public MonoBehaviour initialPadInteractive;
	[Tooltip("Available Lines on Browser")]
	public AbstractPadInteractiveBrowser.PadInteractiveBrowserLine[] padInteractives;
	[Tooltip("PadInteractive Informations")]
	public AbstractInteractive.InteractionPadInfo padInfos;
	public AbstractInteractiveState.OperatedOperation[] usedForRadar;

	/// <summary>
	/// True from StartInteraction to StopInteraction; while set, CanBeUsed refuses a new pick.
	/// </summary>
	private bool interact;
	/// <summary>
	/// Defers target activation until the pick animation is over.
	/// </summary>
	private bool needActivateTarget;
	/// <summary>
	/// Radar flag; it only becomes true when no usedForRadar conditions exist.
	/// </summary>
	private bool hasBeenUsed;

	public override void Init()
	{
		hasBeenUsed = false;

		Resume();
		SearchPlace();
		// Resume must run first so both interaction flags start cleared.
		InitColliders();
	}

	public override void Loop()
	{
	}

	public override void PhysicLoop()
	{
	}

	public override void Resume()
	{
		interact = false;
		needActivateTarget = false;
	}

	public override void PrepareInteraction(HumanoidMove humanoid)
	{
		return;
	}

	public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
	{
		FlagHasBeenUsed();
		humanoid.Pick(pickType);
		interact = true;
		needActivateTarget = true;
		// Colliders stay off for the whole interaction so the spot cannot be picked again.
		EnableColliders(false);
	}

	public override void StopInteraction(HumanoidMove humanoid)
	{
		humanoid.ForceStopAction();
		foreach (AbstractTargetInteractive abstractTargetInteractive in targets)
		{
			abstractTargetInteractive.Desactivate();
		}
		interact = false;
		needActivateTarget = false;
		EnableColliders(true);
	}

	public override void LoopInteraction(HumanoidMove humanoid)
	{
		// Targets are activated exactly once, on the first loop after the humanoid stops acting,
		// with this pick passed to each.
		if (needActivateTarget && !IsOnAction(humanoid))
		{
			foreach (AbstractTargetInteractive abstractTargetInteractive in targets)
			{
				abstractTargetInteractive.Activate(this);
			}
			needActivateTarget = false;
		}
	}

	public override bool ForceTransition(HumanoidMove humanoid)
	{
		return false;
	}

	public override bool ForceQuit(HumanoidMove humanoid)
	{
		return false;
	}

	public override bool ForcePlayerToRun()
	{
		return false;
	}

	public override bool ForcePlayerToWalk()
	{
		return false;
	}

	private bool IsOnAction(HumanoidMove humanoid)
	{
		return humanoid.IsOnAction();
	}

	public override bool IsOnAction()
	{
		return IsOnAction(GameController.GetInstance().GetPlayerController().GetHumanoid());
	}

	public override bool IsEndInteraction(HumanoidMove humanoid)
	{
		return false;
	}

	public override int GetState()
	{
		return 0;
	}

	public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
	{
		return interactionSpot.GetCopy(this, 180, humanoid);
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.ACTION;
	}

	public override SpotType GetSpotType()
	{
		// TRANSITION while the player's humanoid is still acting, AIM once the pick is done and
		// the interaction continues, WALK otherwise.
		return IsOnAction() ? SpotType.TRANSITION : interact ? SpotType.AIM : SpotType.WALK;
	}

	public override bool CanBeUsed(HumanoidMove humanoid)
	{
		return CheckUseCondition() && !interact;
	}

	public override int GetNbState()
	{
		return 0;
	}

	public override bool OpenKeys()
	{
		return false;
	}

	public override void LookAtInteractive(HumanoidMove humanoid)
	{
		humanoid.LookAt(transform.position);
	}

	public override Vector3 GetLookDirection(HumanoidMove humanoid)
	{
		return transform.position - humanoid.transform.position;
	}

	public override bool IsPlayerOnAction()
	{
		return false;
	}

	public override bool ReUse()
	{
		return false;
	}

	public override bool IsReady()
	{
		return true;
	}

	public override Vector3 GetTargetPosition()
	{
		return transform.position;
	}

	public override void ForceState(int newState, bool allowTransition)
	{
		return;
	}

	public override void OnZoomCut(HumanoidMove humanoid)
	{
		return;
	}

	public override void OnUnZoomCut(HumanoidMove humanoid)
	{
		return;
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid)
	{
		return;
	}

	public override void OnChangeCamera(AbstractZoneCamera newCamera)
	{
		// Colliders follow whether the interaction spot can be used from the new camera.
		EnableColliders(interactionSpot.CanBeUsedOnCamera(newCamera));
	}

	public override void IsOverMouse()
	{
		return;
	}

	public override void OnOver()
	{
		GameController.GetInstance().PlayGlobalSound("Play_world_hover", true);
	}

	public override bool IsCinematic()
	{
		return false;
	}

	public override bool NeedLookOnCinematic()
	{
		return true;
	}

	public override void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
	{
	}

	public override bool CanBeEscaped()
	{
		return !IsOnAction();
	}

	public override bool ToSave()
	{
		return false;
	}

	public override int GetDefaultState()
	{
		return 0;
	}

	public override bool NeedInteraction()
	{
		return true;
	}

	public override InteractiveCursorType GetAimCursor()
	{
		// PULL_PUSH picks show the grab aiming cursor.
		return pickType == HumanoidPickType.PULL_PUSH ? InteractiveCursorType.GRAB_AIM : InteractiveCursorType.AIM;
	}
	
	public override void OnItem(ItemDefinition item)
    {
    }

    public override void OnDragOver()
    {
    }

    public override bool CanReceiveItem()
    {
        return false;
    }

    public override void Hide()
    {
    }

    public override bool CanBeUsedByPlayer()
	{
		// Also requires the colliders to be on, so it is false during an interaction or on an
		// unsuitable camera.
		return colliderEnabled && CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		if (previousBrowser != null)
		{
			// A browser built for this instance, matched by its id string, is reused as is.
			if (previousBrowser.GetBrowserId().Equals(GetInstanceID().ToString()))
			{
				return previousBrowser;
			}
		}
		// Only a single target whose exact type is DragInteractive gets the drag browser; any
		// other case builds a zoom browser.
		if (targets.Length == 1 && targets[0].GetType().Equals(typeof(DragInteractive)))
		{
			return new DragInteractiveBrowser((DragInteractive)targets[0], GetInstanceID());
		}
		return new ZoomInteractiveBrowser(initialPadInteractive, padInteractives, GetInstanceID());
	}

	public override PNJ GetFollowable()
	{
		return null;
	}

	private bool CheckUseCondition()
	{
		// Null or empty conditions allow use; any invalid one forbids it.
		if (useConditions != null)
		{
			foreach (AbstractInteractiveState.OperatedOperation condition in useConditions)
			{
				if (!condition.IsValid())
				{
					return false;
				}
			}
		}
		return true;
	}

	protected override AbstractInteractive.InteractionPadInfo GetPadInfos()
	{
		return padInfos;
	}

	public override OverableUI TryEnterUI(bool onSelect)
	{
		return null;
	}

	public override bool DisplayCursor()
	{
		return true;
	}

	public override ItemReceiver GetItemReceiver()
	{
		return null;
	}

	public override bool InRadar()
	{
		// Listed on the radar only when the pad info has at least one distance.
		return padInfos.dists.Length != 0;
	}

	public override AbstractPadInteractive[] GetRadarInteractives()
	{
		return targets;
	}

	public override AbstractPadUI GetUIBrowser()
	{
		return null;
	}

	public override bool IsRadarNew()
	{
		// Without radar conditions, the spot is new until it is first used.
		if (usedForRadar == null || usedForRadar.Length == 0)
		{
			return !hasBeenUsed;
		}

		// With radar conditions, the spot stays new while any of them fails, whatever hasBeenUsed
		// holds.
		foreach (AbstractInteractiveState.OperatedOperation condition in usedForRadar)
        {
			if(!condition.IsValid())
            {
				return true;
            }
        }
		return false;
	}

	public override void FlagHasBeenUsed()
	{
		hasBeenUsed = usedForRadar == null || usedForRadar.Length == 0;
	}

	public override bool HasBeenFlagUsed()
	{
		return hasBeenUsed;
	}
}

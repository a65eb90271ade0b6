/*
 * A stop point in a scripted sequence that a humanoid reaches and interacts with. Init makes
 * IsOnAction true until PrepareInteraction runs. StartInteraction may start an action and arms the
 * follow-up. LoopInteraction clears the action flag once the humanoid is idle and requests bloom
 * on the click mesh. ForceQuit ends the interaction once nothing is running and, if waitClic is
 * set, once the player clicks. StopInteraction then reveals a page, launches the player cinematic
 * and may save the place. Most other overrides return fixed values that keep it out of the radar,
 * items and saving.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Rendering;

public class CinematicTarget : AbstractStatefullInteractive, AbstractPostEffectMaskMesh
{
	/// <summary>
	/// Returned by ForcePlayerToWalk and ForcePlayerToRun respectively.
	/// </summary>
	public bool forceWalk;

	public bool forceRun;

	/// <summary>
	/// When set, NeedInteraction returns false.
	/// </summary>
	public bool pathPoint;

	/// <summary>
	/// If set, StartInteraction starts action on the humanoid, and IsOnAction stays true until the
	/// humanoid stops acting.
	/// </summary>
	public bool launchAction;

	public HumanoidActionType action;

	public AbstractInteractive playerCinematic;

	public bool playerCinematicStatic;

	public PageRevelator forceRevelePage;

	public InteractionSpot interactionSpot;

	public bool hasSavePortal;

	/// <summary>
	/// Requires a game click before ForceQuit lets the interaction end; meanwhile the spot type
	/// becomes TALK and waitClicMesh is drawn with bloom.
	/// </summary>
	public bool waitClic;

	public MeshRenderer waitClicMesh;

	/// <summary>
	/// True from Init until PrepareInteraction, which keeps IsOnAction true before the interaction
	/// begins.
	/// </summary>
	private bool waitInteraction;

	private bool onAction;

	/// <summary>
	/// Set by StartInteraction and cleared by the next StopInteraction, so the page reveal and
	/// player cinematic run at most once per start; the save does not depend on it.
	/// </summary>
	private bool canLaunchNextAction;

	public CinematicTarget() : base()
	{
		// Gives interactionSpot a default instance so GetNewInteractionSpot has one to copy from.
		interactionSpot = new InteractionSpot();
	}

	public override void Init()
	{
		SearchPlace();

		waitInteraction = true;

		onAction = false;

		canLaunchNextAction = false;
	}

	public override void Loop()
	{
		return;
	}

	public override void PhysicLoop()
	{
		return;
	}

	public override void Resume()
	{

		return;
	}

	public override void PrepareInteraction(HumanoidMove humanoid)
	{
		waitInteraction = false;
	}

	public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
	{
		if (launchAction)
		{
			humanoid.StartAction(action, null, true);

			onAction = true;
		}

		canLaunchNextAction = true;
	}

	public override void StopInteraction(HumanoidMove humanoid)
	{
		if (canLaunchNextAction)
		{
			canLaunchNextAction = false;

			if (forceRevelePage != null)
			{
				forceRevelePage.ForceRevelated();
			}

			// Ghost humanoids never trigger the player cinematic.
			if (playerCinematic != null && !humanoid.IsGhost())
			{
				GameController.GetInstance().GetPlayerController().LaunchCinematic(playerCinematic, playerCinematicStatic);
			}
		}

		if (hasSavePortal)
		{
			GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(GetPlace());
		}
	}

	public override void LoopInteraction(HumanoidMove humanoid)
	{
		// onAction is only cleared after PrepareInteraction, once the humanoid reports no running
		// action.
		if (!waitInteraction && !humanoid.IsOnAction())
		{
			onAction = false;
		}

		if (waitClic && waitClicMesh != null)
		{
			// Bloom is requested on every interaction loop; DrawOnFX then draws waitClicMesh with
			// the cover bloom material.
			PostEffectMaskRenderer.AddBloom(this);
		}
	}

	public override bool ForceTransition(HumanoidMove humanoid)
	{
		return false;
	}

	public override bool ForceQuit(HumanoidMove humanoid)
	{
		// Example: with waitClic and launchAction both false, this is true as soon as
		// PrepareInteraction has run, because IsOnAction is then false.
		return !IsOnAction() && (!waitClic || GameController.GetInstance().GetInputsController().OnGameClic());
	}

	public override bool IsEndInteraction(HumanoidMove humanoid)
	{
		return false;
	}

	public override bool ForcePlayerToRun()
	{
		return forceRun;
	}

	public override bool ForcePlayerToWalk()
	{
		return forceWalk;
	}

	public override int GetState()
	{
		return 0;
	}

	public override bool IsOnAction()
	{
		return waitInteraction || onAction;
	}

	public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
	{
		return interactionSpot.GetCopy(this, 45, humanoid);
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.ACTION;
	}

	public override SpotType GetSpotType()
	{
		// TALK only while waiting for the click after any action has finished.
		if (waitClic && !IsOnAction())
		{
			return SpotType.TALK;
		}

		return SpotType.TRANSITION;
	}

	public override bool CanBeUsed(HumanoidMove humanoid)
	{
		return true;
	}

	public override int GetNbState()
	{
		return 1;
	}

	public override bool OpenKeys()
	{
		return false;
	}

	public override void LookAtInteractive(HumanoidMove humanoid)
	{
		humanoid.LookToward(transform.forward);
	}

	public override Vector3 GetLookDirection(HumanoidMove humanoid)
	{
		return transform.forward;
	}

	public override bool IsPlayerOnAction()
	{
		return IsOnAction();
	}

	public override bool ReUse()
	{
		return true;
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

	public override void IsOverMouse()
	{
		return;
	}

	public override void OnOver()
	{
		return;
	}

	public override void OnChangeCamera(AbstractZoneCamera newCamera)
	{
		return;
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
		return;
	}

	public override bool CanBeEscaped()
	{
		return false;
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
		return !pathPoint;
	}

	public override InteractiveCursorType GetAimCursor()
	{
		return InteractiveCursorType.MOVE;
	}

	public override void OnItem(ItemDefinition item)
	{
		return;
	}

	public override void OnDragOver()
	{
		return;
	}

	public override void Hide()
	{
		return;
	}

	public override bool CanBeUsedByPlayer()
	{
		// Returning false makes radar filters that check this, such as those in
		// ZoomInteractiveBrowser, leave the target out.
		return false;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		return null;
	}

	public override PNJ GetFollowable()
	{
		return null;
	}

	protected override AbstractInteractive.InteractionPadInfo GetPadInfos()
	{
		return null;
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

	public override bool CanReceiveItem()
	{
		return false;
	}

	public override bool InRadar()
	{
		return false;
	}

	public override AbstractPadInteractive[] GetRadarInteractives()
	{
		return new AbstractPadInteractive[0];
	}

	public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom)
	{
		if (waitClicMesh != null && waitClic)
		{
			commandBuffer.DrawRenderer(waitClicMesh, GameController.GetInstance().GetUIController().coverBloomMat);
		}
	}

	public bool OnlyOneFrame()
	{
		return true;
	}

	public override AbstractPadUI GetUIBrowser()
	{
		return null;
	}

	public override bool IsRadarNew()
	{
		return false;
	}

	public override void FlagHasBeenUsed()
	{
		return;
	}

	public override bool HasBeenFlagUsed()
	{
		return false;
	}
}

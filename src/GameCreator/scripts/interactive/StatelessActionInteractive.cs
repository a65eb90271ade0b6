/*
 * A stateless interactive that makes the humanoid play one configured action when the interaction
 * starts. Its use depends only on useConditions. When any condition is invalid, CanBeUsed is false
 * and GetNewInteractionSpot swaps the spot's camera for a fresh InteractiveCamera. Colliders are
 * switched per zone camera by the interaction spot's camera test. Most other overrides return
 * fixed values: a single state 0, always saved, never escapable. The radar lists this object only
 * when hasRadar is set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class StatelessActionInteractive : AbstractInteractive
{
  /// <summary>
  /// Action played by StartInteraction. The item argument there is ignored, so the same action
  /// plays whatever the player holds.
  /// </summary>
  public HumanoidActionType humanoidAction;

  public InteractionSpot interactionSpot;

  /// <summary>
  /// Every operation must be valid for the object to be usable. A null or empty array means it is
  /// always usable.
  /// </summary>
  public AbstractInteractiveState.OperatedOperation[] useConditions;
  public AbstractInteractive.InteractionPadInfo padInfos;
  /// <summary>
  /// Drives both InRadar and GetRadarInteractives.
  /// </summary>
  public bool hasRadar;

  public override void Init()
  {
    // The place is resolved before the colliders are initialised. There is no state to reset.
    SearchPlace();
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
  }

  public override void PrepareInteraction(HumanoidMove humanoid)
  {
  }

  public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
  {
    humanoid.StartAction(humanoidAction, null, false);
  }

  /// <summary>
  /// Stops at the first invalid operation. For example, conditions [valid, invalid, valid] return
  /// false after checking the second one.
  /// </summary>
  private bool CheckUseCondition()
  {
    if (useConditions != null)
    {
      foreach (AbstractInteractiveState.OperatedOperation op in useConditions)
      {
        if (!op.IsValid())
        {
          return false;
        }
      }
    }
    return true;
  }

  public override void StopInteraction(HumanoidMove humanoid)
  {
  }

  public override void LoopInteraction(HumanoidMove humanoid)
  {
  }

  /// <summary>
  /// This object's own IsOnAction is always false, so this tracks only the humanoid's action.
  /// ForceQuit is its exact negation, so the interaction is quit as soon as the humanoid's action
  /// ends.
  /// </summary>
  public override bool ForceTransition(HumanoidMove humanoid)
  {
    return IsOnAction(humanoid);
  }

  public override bool ForceQuit(HumanoidMove humanoid)
  {
    return !IsOnAction(humanoid);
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
    return IsOnAction() || humanoid.IsOnAction();
  }

  public override bool IsOnAction()
  {
    return false;
  }

  public override bool IsEndInteraction(HumanoidMove humanoid)
  {
    return true;
  }

  public override int GetState()
  {
    return 0;
  }

  public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
  {
    // The copy uses a 0 angle. When conditions fail, the spot is still returned, but with a
    // default camera instead of the configured one.
    InteractionSpot result = interactionSpot.GetCopy(this, 0.0f, humanoid);
    if (!CheckUseCondition())
    {
      result.interactiveCamera = new InteractiveCamera();
    }
    return result;
  }

  public override InteractiveCursorType GetCursorType()
  {
    return InteractiveCursorType.ACTION;
  }


  public override SpotType GetSpotType()
  {
    // IsOnAction always returns false here, so this always yields WALK.
    if (IsOnAction())
    {
      return SpotType.TRANSITION;
    }
    return SpotType.WALK;
  }

  public override bool CanBeUsed(HumanoidMove humanoid)
  {
    return CheckUseCondition();
  }

  public override int GetNbState()
  {
    return 0;
  }

  public override void ForceState(int newState, bool allowTransition)
  {
  }

  public override bool OpenKeys()
  {
    return false;
  }

  public override void LookAtInteractive(HumanoidMove humanoid)
  {
    humanoid.LookAt(base.transform.position);
  }

  public override Vector3 GetLookDirection(HumanoidMove humanoid)
  {
    return humanoid.transform.forward;
  }

  public override bool IsPlayerOnAction()
  {
    return interactionSpot.IsPlayerOnAction();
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
    return base.transform.position;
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

  public override void OnChangeCamera(AbstractZoneCamera newCamera)
  {
    // Colliders are enabled only when the interaction spot reports it can be used from the new
    // camera.
    EnableColliders(interactionSpot.CanBeUsedOnCamera(newCamera));
  }

  public override void IsOverMouse()
  {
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
    return false;
  }

  public override bool ToSave()
  {
    return true;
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
    return InteractiveCursorType.MOVE;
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
    // Checks against the player's humanoid, though CanBeUsed ignores its argument and tests only
    // useConditions.
    return CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
  }

  override public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
  {
    return null;
  }

  public override PNJ GetFollowable()
  {
    return null;
  }

  override protected AbstractInteractive.InteractionPadInfo GetPadInfos()
  {
    return padInfos;
  }

  override public OverableUI TryEnterUI(bool onSelect)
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
    return hasRadar;
  }

  /// <summary>
  /// Returns a one-element array holding this object, or an empty array, never null.
  /// </summary>
  public override AbstractPadInteractive[] GetRadarInteractives()
  {
    if (hasRadar)
    {
      return new AbstractPadInteractive[] { this };
    }
    return new AbstractPadInteractive[] { };
  }

  public override AbstractPadUI GetUIBrowser()
  {
    return null;
  }

  public override bool IsRadarNew()
  {
    return true;
  }

  public override void FlagHasBeenUsed()
  {
  }

  public override bool HasBeenFlagUsed()
  {
    return false;
  }
}

/*
 * An object that accepts one item type and can be used once. Dropping an item on it (OnItem) does
 * one of three things: with the right type, it sends the humanoid to a copy of the spot carrying
 * the item and launches a cinematic; with the wrong type and moveOnNope set, it still walks there;
 * otherwise it plays NOPE in place. StartInteraction then checks the item again. A matching owned
 * item marks the object used, plays humanoidAction, starts the minActionTime countdown, forces the
 * listed action states, and optionally saves the place. Colliders follow "unused and conditions
 * valid", and state 1 means used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class UseItemInteractive : AbstractStatefullInteractive
{
  public InteractionSpot interactionSpot;

  public ItemType needItem;

  public HumanoidActionType humanoidAction;

  /// <summary>
  /// Also selects between a copy of interactionSpot and a static spot in GetNewInteractionSpot.
  /// </summary>
  public bool moveOnNope;

  /// <summary>
  /// Length of the countdown during which IsOnAction stays true after a successful use.
  /// </summary>
  public float minActionTime;
  public bool hasSavePortal;

  public ActionInteractive.ActionToForce[] interactiveToForces;
  public AbstractInteractiveState.OperatedOperation[] useConditions;
  public AbstractInteractive.InteractionPadInfo padInfos;

  /// <summary>
  /// Set once by a successful use. Only ForceState with state 0 clears it.
  /// </summary>
  private bool used;

  private float actionTimeLeft;

  /// <summary>
  /// Set by a successful use so colliders are re-evaluated once, either when the humanoid's action
  /// ends or when the interaction stops.
  /// </summary>
  private bool needRefresh;
  /// <summary>
  /// Last camera test from OnChangeCamera while unused. It is false until the first camera change,
  /// which keeps Loop from refreshing.
  /// </summary>
  private bool canBeUsedOnCamera;

  public override void Init()
  {
    used = false;
    actionTimeLeft = 0.0f;
    SearchPlace();
    InitColliders();
  }

  public override void Loop()
  {
    // Keeps colliders in step with changing use conditions, but only while unused, visible from
    // the camera, and with the player idle.
    if (!used && canBeUsedOnCamera && !GameController.GetInstance().GetPlayerController().GetHumanoid().IsOnAction())
    {
      RefreshColliders();
    }
  }

  public override void PhysicLoop()
  {
  }

  public override void Resume()
  {
    actionTimeLeft = 0.0f;
    needRefresh = false;
  }

  public override void PrepareInteraction(HumanoidMove humanoid)
  {
  }

  public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
  {
    if (!used)
    {

      // The item must match the needed type and also be owned. Any other item, or none, plays
      // NOPE.
      if (item != null && item.itemType == needItem && item.IsOwned())
      {
        used = true;
        humanoid.StartAction(humanoidAction, null, false);
        actionTimeLeft = minActionTime;
        needRefresh = true;
        if (interactiveToForces != null)
        {
          foreach (ActionInteractive.ActionToForce f in interactiveToForces)
          {
            f.ForceActionInteractiveState();
          }
        }
        if (hasSavePortal)
        {
          GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(GetPlace());
        }
      }
      else
      {
        humanoid.StartAction(HumanoidActionType.NOPE, null, false);
      }
    }
  }

  private void RefreshColliders()
  {
    // Once used, colliders are always off. Before that, they follow the use conditions.
    EnableColliders(!used && CheckUseCondition());
  }

  public override void StopInteraction(HumanoidMove humanoid)
  {
    if (needRefresh)
    {
      RefreshColliders();
      needRefresh = false;
    }
  }

  public override void LoopInteraction(HumanoidMove humanoid)
  {
    // For example, with minActionTime 1.5 at 60 frames per second, the countdown runs about 90
    // frames. It may end slightly below zero, and then it stops decreasing.
    if (actionTimeLeft > 0)
    {
      actionTimeLeft -= Time.deltaTime;
    }
    if(needRefresh && !humanoid.IsOnAction())
    {
      RefreshColliders();
      needRefresh = false;
    }
  }

  public override bool ForceTransition(HumanoidMove humanoid)
  {
    return IsOnAction(humanoid);
  }

  public override bool ForceQuit(HumanoidMove humanoid)
  {
    UIController uiController = GameController.GetInstance().GetUIController();
    // Quitting also waits for any cutoff transition and any close zoom to finish.
    return !IsOnAction(humanoid) && !uiController.cutoffUI.IsOnTransition() && !uiController.closeZoomUI.IsOnZoom();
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
    return actionTimeLeft > 0.0f;
  }

  public override bool IsEndInteraction(HumanoidMove humanoid)
  {
    return true;
  }

  public override int GetState()
  {
    if (used)
    {
      return 1;
    }
    return 0;
  }

  public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
  {
    if (moveOnNope)
    {
      return interactionSpot.GetCopy(this, 180.0f, humanoid);
    }
    // Without moveOnNope, a fresh spot with staticPosition set and lookAt this transform replaces
    // the configured spot.
    return new InteractionSpot(this, 180.0f) { staticPosition = true, lookAt = this.transform };
  }

  public override InteractiveCursorType GetCursorType()
  {
    return InteractiveCursorType.ITEM;
  }


  /// <summary>
  /// Checked in order: TRANSITION during the countdown, LOOK while the close zoom is active,
  /// otherwise WALK.
  /// </summary>
  public override SpotType GetSpotType()
  {
    if (IsOnAction())
    {
      return SpotType.TRANSITION;
    }
    if (GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
    {
      return SpotType.LOOK;
    }
    return SpotType.WALK;
  }

  public override bool CanBeUsed(HumanoidMove humanoid)
  {
    AbstractSpot spot = humanoid.GetCurrentSpot();
    bool isCurrentlyUse = false;
    if (spot.GetType().Equals(typeof(InteractionSpot)))
    {
      InteractionSpot iSpot = (InteractionSpot)spot;
      if (GetInstanceID() == iSpot.GetInteractive().GetInstanceID())
      {
        isCurrentlyUse = true;
      }
    }
    // Here | binds tighter than &&. The result is therefore: conditions valid, and either not
    // counting down or already on this object's spot, and not used. A used object is never usable.
    return CheckUseCondition() && !IsOnAction() | isCurrentlyUse && !used;
  }

  public override int GetNbState()
  {
    return 2;
  }

  public override void ForceState(int newState, bool allowTransition)
  {
    // Any nonzero state marks it used. For example, state 1 sets used, and the refresh then turns
    // colliders off.
    used = newState != 0;
    RefreshColliders();
  }

  public override bool OpenKeys()
  {
    return false;
  }

  public override void LookAtInteractive(HumanoidMove humanoid)
  {
    humanoid.LookToward(GetLookDirection(humanoid));
  }

  public override Vector3 GetLookDirection(HumanoidMove humanoid)
  {
    return -transform.forward;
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
    // Once used, camera changes touch neither the colliders nor canBeUsedOnCamera.
    if (!used)
    {
      canBeUsedOnCamera = interactionSpot.CanBeUsedOnCamera(newCamera);
      EnableColliders(canBeUsedOnCamera);
    }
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
    // Only a CUTOFF camera adds its target zone's place. The HashSet drops duplicates.
    if (interactionSpot.interactiveCamera.cameraType == InteractiveCamera.InteractiveCameraType.CUTOFF)
    {
      linkedPlace.Add(new PlaceId(interactionSpot.interactiveCamera.targetZoneLoader.level, interactionSpot.interactiveCamera.targetZoneLoader.placeId));
    }
  }

  public override bool CanBeEscaped()
  {
    // Escape is allowed only during a close zoom.
    return GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
  }

  public override bool ToSave()
  {
    return true;
  }

  public override int GetDefaultState()
  {
    return 0;
  }

  public Transform GetAnchorTransform()
  {
    return null;
  }

  public float GetSpeed()
  {
    return 1.0f;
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
    PlayerController playerController = GameController.GetInstance().GetPlayerController();
    // Dropped items are ignored while the player controller is busy. Ownership is not checked
    // here; StartInteraction checks it.
    if (!playerController.IsOnAction())
    {
      HumanoidMove humanoid = playerController.GetHumanoid();
      if (item != null && item.itemType == needItem)
      {
        InteractionSpot newSpot = interactionSpot.GetCopy(this, 180.0f, humanoid);
        // The camera is turned off on the copy, and the item is attached so StartInteraction
        // receives it.
        newSpot.interactiveCamera.cameraType = InteractiveCamera.InteractiveCameraType.OFF;
        newSpot.SetItemToUse(item);
        humanoid.ChangeSpot(newSpot, false);
        playerController.LaunchCinematic();
      }
      else if (moveOnNope)
      {
        InteractionSpot newSpot = interactionSpot.GetCopy(this, 180.0f, humanoid);
        newSpot.interactiveCamera.cameraType = InteractiveCamera.InteractiveCameraType.OFF;
        newSpot.SetItemToUse(item);
        humanoid.ChangeSpot(newSpot, false);
      }
      else
      {
        // Neither matching nor moveOnNope: the humanoid stops, faces the object, and refuses.
        humanoid.Stop(false, false, true);
        humanoid.LookAt(base.transform.position);
        humanoid.StartAction(HumanoidActionType.NOPE, null, false);
      }
    }
  }

  public override void OnDragOver()
  {
  }

  public override bool CanReceiveItem()
  {
    return true;
  }

  public override void Hide()
  {
  }

  public override bool CanBeUsedByPlayer()
  {
    return colliderEnabled && CanBeUsed(GameController.GetInstance().GetPlayerController().GetHumanoid());
  }

  override public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
  {
    return null;
  }

  public override PNJ GetFollowable()
  {
    return null;
  }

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
    // Offers itself as a receiver only when the player could use it now.
    if(CanBeUsedByPlayer())
    {
      return this;
    }
    return null;
  }

  public override bool InRadar()
  {
    return padInfos.dists.Length != 0;
  }

  public override AbstractPadInteractive[] GetRadarInteractives()
  {
    return new AbstractPadInteractive[] { };
  }

  public override AbstractPadUI GetUIBrowser()
  {
    return null;
  }

  public override bool IsRadarNew()
  {
    // Stays new on the radar until used.
    return !used;
  }

  public override void FlagHasBeenUsed()
  {
  }

  public override bool HasBeenFlagUsed()
  {
    return false;
  }
}

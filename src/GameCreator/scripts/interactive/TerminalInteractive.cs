/*
 * A terminal the player activates once and then reuses through the shared TerminalUI. State 0
 * means inactive. The first StartInteraction moves it to state 1, saves the place, starts the
 * animator and sound 0, and sets activation, which OnZoomCut passes to TerminalUI.Open and then
 * clears. Zooming in hides the in-world screen and glow and shows the filter screen. Unzooming
 * shows the out screen and glow again, then stops the humanoid's action. Busy status comes from
 * TerminalUI.IsOnAnimation.
 */
using System.Collections.Generic;
using UnityEngine;

public class TerminalInteractive : AbstractStatefullInteractive
{
  public InteractionSpot interactionSpot;
  /// <summary>
  /// Index into the TerminalUI definitions, used by IsRadarNew.
  /// </summary>
  public int terminalNumero;
  public PortalLoader terminalPortal;

  public MeshRenderer screenMesh;
  public MeshRenderer screenOut;
  public GameObject filterScreen;

  public ParticleSystem launchParticles;

  public PostEffectMaskMesh glow;

  public Animator animator;

  /// <summary>
  /// Camera cutoff delay for the first use. useDelay applies to every later use.
  /// </summary>
  public float activateDelay;
  public float useDelay;
  /// <summary>
  /// Reset to 1 in Init, Resume and OnZoomCut, and written to the glow material every Loop.
  /// </summary>
  public float glowIntensity;

  public AbstractInteractive.InteractionPadInfo padInfos;

  /// <summary>
  /// 0 means not yet activated. ForceState writes any value unchecked, and GetNbState reports 7.
  /// </summary>
  private int currentState;

  /// <summary>
  /// True only between the first StartInteraction and the next OnZoomCut.
  /// </summary>
  private bool activation;

  public override void Init()
  {
    SearchPlace();
    InitColliders();

    currentState = 0;
    screenMesh.enabled = true;
    screenOut.gameObject.SetActive(false);
    launchParticles.gameObject.SetActive(false);
    glow.gameObject.SetActive(false);
    animator.enabled = false;
    // Replaces the material with a copy, so setting _Intensity changes only this terminal's glow
    // and not the shared material asset.
    glow.postEffectMaskMaterial = new Material(glow.postEffectMaskMaterial);
    glowIntensity = 1.0f;
    activation = false;
    filterScreen.gameObject.SetActive(false);
    RefreshGlowIntensity();
    InitSound();
  }

  public override void Loop()
  {
    RefreshGlowIntensity();
  }

  private void RefreshGlowIntensity()
  {
    glow.postEffectMaskMaterial.SetFloat("_Intensity", glowIntensity);
  }

  public override void PhysicLoop()
  {
  }

  public override void Resume()
  {
    // Visuals are rebuilt from currentState. The shared TerminalUI is also moved to this
    // terminal's transform and resumed with it, so the last terminal to resume decides its
    // placement.
    TerminalUI terminalUI = GameController.GetInstance().GetUIController().GetTerminalUI();
    screenMesh.enabled = currentState == 0;
    screenOut.gameObject.SetActive(currentState != 0);
    launchParticles.gameObject.SetActive(false);
    glow.gameObject.SetActive(currentState != 0);
    glowIntensity = 1.0f;
    animator.enabled = false;
    RefreshGlowIntensity();
    terminalUI.transform.position = base.transform.position;
    terminalUI.transform.rotation = base.transform.rotation;
    terminalUI.Resume(true, this);
    filterScreen.gameObject.SetActive(false);
    activation = false;
  }

  public override void PrepareInteraction(HumanoidMove humanoid)
  {
  }

  public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
  {
    // Only the first use changes state. The place is saved right after the state changes.
    if(currentState == 0)
    {
      currentState = 1;
      activation = true;
      Save();
      animator.enabled = true;
      PlaySound(0);
    }
    // The TERMINAL action plays on every use, activated or not.
    humanoid.StartAction(HumanoidActionType.TERMINAL, null, true);
  }

  public void Save()
  {
    GameController.GetInstance().GetPlaceController().GetGameSave().SavePlace(GetPlace());
  }

  public override void StopInteraction(HumanoidMove humanoid)
  {
  }

  public override void LoopInteraction(HumanoidMove humanoid)
  {
  }

  public override bool ForceTransition(HumanoidMove humanoid)
  {
    return IsOnAction(humanoid);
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
    return IsOnAction() || humanoid.IsOnAction();
  }

  public override bool IsOnAction()
  {
    return GameController.GetInstance().GetUIController().GetTerminalUI().IsOnAnimation();
  }

  public override bool IsEndInteraction(HumanoidMove humanoid)
  {
    return true;
  }

  public override int GetState()
  {
    return currentState;
  }

  public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
  {
    // Uses a 180 angle. The cutoff delay depends on the state at the moment of the call:
    // activateDelay while still at 0, useDelay afterwards.
    InteractionSpot result = interactionSpot.GetCopy(this, 180.0f, humanoid);
    if(currentState == 0)
    {
      result.interactiveCamera.cutoffDelay = activateDelay;
    }
    else
    {
      result.interactiveCamera.cutoffDelay = useDelay;
    }
    return result;
  }

  public override InteractiveCursorType GetCursorType()
  {
    return InteractiveCursorType.ACTION;
  }

  public override SpotType GetSpotType()
  {
    if (IsOnAction())
    {
      return SpotType.TRANSITION;
    }
    return SpotType.LOOK;
  }

  public override bool CanBeUsed(HumanoidMove humanoid)
  {
    AbstractSpot spot = humanoid.GetCurrentSpot();
    bool isCurrentlyUse = false;
    // Exact type comparison, so subclasses of InteractionSpot never count as the current use.
    if (spot.GetType().Equals(typeof(InteractionSpot)))
    {
      InteractionSpot iSpot = (InteractionSpot)spot;
      if (GetInstanceID() == iSpot.GetInteractive().GetInstanceID())
      {
        isCurrentlyUse = true;
      }
    }
    // The non-short-circuit | evaluates both sides. Usable when the terminal UI is not animating,
    // or when the humanoid already stands on this terminal's spot, even during animation.
    return !IsOnAction() | isCurrentlyUse;
  }

  public override int GetNbState()
  {
    return 7;
  }

  public override void ForceState(int newState, bool allowTransition)
  {
    currentState = newState;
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
    screenMesh.enabled = false;
    screenOut.gameObject.SetActive(false);
    glow.gameObject.SetActive(false);
    glowIntensity = 1.0f;
    animator.enabled = false;
    RefreshGlowIntensity();
    launchParticles.gameObject.SetActive(false);
    // Open receives true only on the zoom that follows activation, because the flag is cleared
    // right after.
    GameController.GetInstance().GetUIController().GetTerminalUI().Open(activation);
    activation = false;
    filterScreen.gameObject.SetActive(true);
  }

  public override void OnUnZoomCut(HumanoidMove humanoid)
  {
    screenOut.gameObject.SetActive(true);
    glow.gameObject.SetActive(true);
    filterScreen.gameObject.SetActive(false);
  }

  public override void OnUnZoomEnd(HumanoidMove humanoid)
  {
    humanoid.ForceStopAction();
  }

  public override void OnChangeCamera(AbstractZoneCamera newCamera)
  {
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
    // Escape is blocked while the terminal UI animates.
    return !GameController.GetInstance().GetUIController().GetTerminalUI().IsOnAnimation();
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
    // Also requires the colliders to be enabled, unlike CanBeUsed alone.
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
    // New while the state is below the speech count plus one. For example, with 3 speeches, states
    // 0 to 3 are new and state 4 or higher is not.
    return currentState < GameController.GetInstance().GetUIController().GetTerminalUI().GetTerminalDefinition(terminalNumero).speechs.Length + 1;
  }

  public override void FlagHasBeenUsed()
  {
  }

  public override bool HasBeenFlagUsed()
  {
    return false;
  }
}

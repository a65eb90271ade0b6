/*
 * Invisible two-state switch that the player cannot use directly. It turns ON when all its
 * activate conditions hold, when a PNJ overlaps its box (ifPNJ), or when Trigger is called.
 * Without autoReset it stays ON until every reset condition holds. With autoReset, PhysicLoop
 * copies the per-step triggered flag into activated and then clears it, so the switch stays ON
 * only while something retriggers it each physics step. Each OFF to ON edge can play a stinger at
 * once or after stringerDelay, and while ON with stopAttack it ends any attack running in the
 * current place.
 */
using System.Collections.Generic;
using UnityEngine;

public class InvisibleSwitch : AbstractStatefullInteractive
{
	public bool autoReset;
	public AbstractInteractiveState.OperatedOperation[] resetConditions;
	public AbstractInteractiveState.OperatedOperation[] activateConditions;
	public bool checkAtResume;
	public AbstractInteractive playerCinematic;
	public bool forceStopPlayer;
	public bool onlyIfPlayerFollow;
	[Tooltip("Always false if !autoReset")]
	public bool ifPNJ;
	public bool killIfHit;
	public BlinkType killBlinkType;
	public bool stopAttack;
	public StringerType stringer;
	public float stringerDelay;

	private BoxCollider boxCollider;
	private int pnjLayer;
	/// <summary>
	/// Reported state: true is SwitchStateBase.ON.
	/// </summary>
	private bool activated;
	/// <summary>
	/// Set by Trigger or the PNJ overlap and cleared at the end of every PhysicLoop; only autoReset
	/// reads it.
	/// </summary>
	private bool triggered;
	/// <summary>
	/// Countdown for a delayed stinger; zero or below means none pending.
	/// </summary>
	public float stringerDelayLeft;

	public override void Init()
	{
		boxCollider = GetComponent<BoxCollider>();
		pnjLayer = LayerMask.GetMask("PNJ");
		activated = false;
		triggered = false;
		stringerDelayLeft = 0;

		InitSound();
	}

	public override void Resume()
	{
		triggered = false;
		if (checkAtResume)
		{
			// An empty condition list never activates the switch; otherwise every condition must
			// be valid.
			activated = activateConditions.Length > 0;
			foreach (AbstractInteractiveState.OperatedOperation condition in activateConditions)
			{
				if (!condition.IsValid())
				{
					activated = false;
					break;
				}
			}
		}
		// Any delayed stinger still pending is dropped on resume.
		stringerDelayLeft = 0;
	}

	public override void Loop()
	{
		if (!autoReset)
		{
			if (activated)
			{
				// Same all-must-hold rule for resetting: no reset conditions means the switch
				// never turns OFF here.
				bool resetted = resetConditions.Length > 0;
				foreach (AbstractInteractiveState.OperatedOperation condition in resetConditions)
				{
					if (!condition.IsValid())
					{
						resetted = false;
						break;
					}
				}
				if (resetted)
				{
					activated = false;
				}
			}
			else
			{
				bool trigerred = activateConditions.Length > 0;
				foreach (AbstractInteractiveState.OperatedOperation condition in activateConditions)
				{
					if (!condition.IsValid())
					{
						trigerred = false;
						break;
					}
				}
				if (trigerred)
				{
					// Called before setting activated so the stinger fires only on the OFF to ON
					// edge.
					TryPlayStringer();
					activated = true;
				}
			}
		}

		if (stringerDelayLeft > 0)
		{
			stringerDelayLeft -= Time.deltaTime;
			// Fires once when the countdown crosses zero, e.g. a 0.5 s delay fires on the first
			// frame after 0.5 s have elapsed.
			if (stringerDelayLeft <= 0)
			{
				PlayStringer();
			}
		}

		if (stopAttack && activated)
		{
			UIController uiController = GameController.GetInstance().GetUIController();
			DetectionHaloUI detectionHaloUI = uiController.detectionHaloUI;
			// Runs only while an attack is in progress, then resumes the detection halo and stops
			// every PNJ in the current place.
			if (detectionHaloUI.IsOnAttack())
			{
				detectionHaloUI.Resume();

				foreach (PNJ pnj in GameController.GetInstance().GetPlaceController().GetCurrentPlace().GetPnjs())
				{
					pnj.StopAttack();
				}
			}
		}
	}

	public override void PhysicLoop()
	{
		// Overlap box centred on the collider centre offset from the transform, with half its size
		// as extents and the transform's rotation, tested against the PNJ layer only.
		if (ifPNJ && boxCollider != null && Physics.CheckBox(transform.position + boxCollider.center, boxCollider.size * 0.5f, transform.rotation, pnjLayer))
		{
			TryPlayStringer();
			activated = true;
			triggered = true;
		}

		if (autoReset)
		{
			// With autoReset the state follows this step's trigger alone: no trigger since the
			// last physics step turns it OFF.
			activated = triggered;
		}
		triggered = false;
    }

	public override int GetState()
	{
		return activated ? (int)SwitchStateBase.ON : (int)SwitchStateBase.OFF;
	}

	public override bool IsOnAction()
	{
		return false;
	}

	public void Trigger()
	{
		PlayerController playerController = GameController.GetInstance().GetPlayerController();
		HumanoidMove humanoid = playerController.GetHumanoid();
		// The spot must be exactly FollowSpot (a subclass does not match) and in position;
		// otherwise the call does nothing at all.
		if (!onlyIfPlayerFollow || (humanoid.GetCurrentSpot().GetType().Equals(typeof(FollowSpot)) && ((FollowSpot)(humanoid.GetCurrentSpot())).IsInPosition()))
		{
			//cinematic
			if (!activated && playerCinematic != null && !playerController.IsOnCinematic())
			{
				if (forceStopPlayer)
				{
					playerController.GetHumanoid().Stop();
				}
				playerController.LaunchCinematic(playerCinematic);
			}

			//sound
			if (!activated && soundEvents.Length > 0)
            {
				PlaySound(SoundMove.EventType.START);
            }

			// Skipped when the player is already caught; any anchor is released before switching
			// to a CaughtSpot at this switch's position.
			if (killIfHit && !humanoid.GetCurrentSpot().GetType().Equals(typeof(CaughtSpot)))
			{
				if (humanoid.HasAnchor())
				{
					humanoid.QuitAnchor();
				}
				humanoid.ChangeSpot(new CaughtSpot(transform.position, killBlinkType));
			}

			TryPlayStringer();
			activated = true;
			triggered = true;
		}
	}

	private void TryPlayStringer()
	{
		if (!activated)
		{
			if (stringerDelay == 0)
			{
				PlayStringer();
			}
			else
			{
				stringerDelayLeft = stringerDelay;
			}
		}
	}

	private void PlayStringer()
	{
		// NONE has no case and plays nothing.
		switch (stringer)
		{
			case StringerType.EVENT:
				GameController.GetInstance().GetPlaceController().PlayStringer("Evenement");
				break;
			case StringerType.SUCCESS:
				GameController.GetInstance().GetPlaceController().PlayStringer("Succes");
				break;
			case StringerType.PANORAMA:
				GameController.GetInstance().GetPlaceController().PlayStringer("Panorama");
				break;
			case StringerType.ENCEINTE:
				GameController.GetInstance().GetPlaceController().PlayStringer("Enceinte_stinger");
				break;
			case StringerType.MONSTER:
				GameController.GetInstance().GetPlaceController().PlayStringer("Monstre");
				break;
			case StringerType.PORTE_FIN:
				GameController.GetInstance().GetPlaceController().PlayStringer("N5_summitDoor");
				break;
		}
	}

	public override int GetNbState()
	{
		return 2;
	}

	public override void ForceState(int newState, bool allowTransition = false)
	{
		// Ignored with autoReset, since the next PhysicLoop would overwrite the value anyway.
		if (!autoReset)
		{
			activated = newState == (int)SwitchStateBase.ON;
		}
	}

	public override void PrepareInteraction(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override void StartInteraction(HumanoidMove humanoid, ItemDefinition item)
	{
		//not managed
		return;
	}

	public override void StopInteraction(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override void LoopInteraction(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override bool ForceTransition(HumanoidMove humanoid)
	{
		//not managed
		return true;
	}

	public override bool ForceQuit(HumanoidMove humanoid)
	{
		//not managed
		return true;
	}

	public override bool IsEndInteraction(HumanoidMove humanoid)
	{
		//not managed
		return true;
	}

	public override bool ForcePlayerToRun()
	{
		//not managed
		return false;
	}

	public override bool ForcePlayerToWalk()
	{
		//not managed
		return false;
	}

	public override InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid)
	{
		//not managed
		return null;
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.MOVE;
	}

	public override SpotType GetSpotType()
	{
		return SpotType.WALK;
	}

	public override bool CanBeUsed(HumanoidMove humanoid)
	{
		return false;
	}

	public override bool OpenKeys()
	{
		return false;
	}

	public override void LookAtInteractive(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override Vector3 GetLookDirection(HumanoidMove humanoid)
	{
		return humanoid.transform.forward;
	}

	public override bool IsPlayerOnAction()
	{
		//not managed
		return false;
	}

	public override bool ReUse()
	{
		//not managed
		return false;
	}

	public override bool IsReady()
	{
		//not managed
		return false;
	}

	public override Vector3 GetTargetPosition()
	{
		//not managed
		return Vector3.zero;
	}

	public override void OnZoomCut(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override void OnUnZoomCut(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override void OnUnZoomEnd(HumanoidMove humanoid)
	{
		//not managed
		return;
	}

	public override void IsOverMouse()
	{
		//not managed
		return;
	}

	public override void OnOver()
	{
		//not managed
		return;
	}

	public override void OnChangeCamera(AbstractZoneCamera newCamera)
	{
		//not managed
		return;
	}

	public override bool IsCinematic()
	{
		return false;
	}

	public override bool NeedLookOnCinematic()
	{
		return false;
	}

	public override void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace)
	{
		//not managed
	}

	public override bool CanBeEscaped()
	{
		//not managed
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
		//not managed
		return;
	}

	public override void OnDragOver()
	{
		//not managed
		return;
	}

	public override bool CanReceiveItem()
	{
		//not managed
		return false;
	}

	public override void Hide()
	{
		//not managed
		return;
	}

	public override bool CanBeUsedByPlayer()
	{
		//not managed
		return false;
	}

	public override AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		//not managed
		return null;
	}

	public override PNJ GetFollowable()
	{
		//not managed
		return null;
	}

	protected override AbstractInteractive.InteractionPadInfo GetPadInfos()
	{
		//not managed
		return null;
	}

	public override OverableUI TryEnterUI(bool onSelect)
	{
		//not managed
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
		//not managed
		return false;
	}

	public override AbstractPadInteractive[] GetRadarInteractives()
	{
		//not managed
		return new AbstractPadInteractive[0];
	}

	public override AbstractPadUI GetUIBrowser()
	{
		//not managed
		return null;
	}

	public override bool IsRadarNew()
	{
		//not managed
		return false;
	}

	public override void FlagHasBeenUsed()
	{
	}

	public override bool HasBeenFlagUsed()
	{
		return false;
	}

	public enum StringerType
    {
		NONE = 0,
		EVENT,
		SUCCESS,
		PANORAMA,
		ENCEINTE,
		MONSTER,
		PORTE_FIN
    }
}

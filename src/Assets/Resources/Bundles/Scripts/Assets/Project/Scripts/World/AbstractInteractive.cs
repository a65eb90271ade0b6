/*
 * Base types for world interactives. AbstractInteractiveLoader reads and writes an interactive's
 * state by level, place and id. It goes to the live object when its place is loaded and
 * initialized, and to save data otherwise. AbstractInteractiveState supplies the comparison
 * operators behind state conditions and events, plus sound posting. AbstractInteractive declares
 * the interaction lifecycle and manages child colliders. Its InteractionPadInfo decides whether
 * the player is close and facing enough for pad selection, returning a distance and priority for
 * ranking; previousRate favors the previously chosen interactive.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AbstractInteractiveLoader
{
	public LevelType level;

	public int placeId;

	public int interactiveId;

	public void ForceState(int newState)
	{
		PlaceController pc = GameController.GetInstance().GetPlaceController();

		Place place = pc.GetPlace(level, placeId);

		// Unloaded place: the state goes straight into save data with no range or equality check.
		if (place == null || !place.IsInit())
		{
			pc.GetGameSave().GetPlaceData(level, placeId).SetState(interactiveId, newState);
		}
		else
		{
			AbstractInteractive interactive = place.allInteractives.Get(interactiveId);

			// Loaded place: a state equal to the current one or at or above GetNbState is ignored,
			// and the save is updated only after the live change.
			if (interactive.GetState() != newState && newState < interactive.GetNbState())
			{
				interactive.ForceState(newState, false);

				pc.GetGameSave().GetPlaceData(level, placeId).SetState(interactiveId, newState);
			}
		}
	}

	public int GetState()
	{
		PlaceController pc = GameController.GetInstance().GetPlaceController();

		Place place = pc.GetPlace(level, placeId);

		GameSave save = pc.GetGameSave();

		// No save yet reads as state 0.
		if (save == null)
		{
			return 0;
		}

		if (place == null || !place.IsInit())
		{

			return save.GetPlaceData(level, placeId).GetState(interactiveId);
		}
		else
		{
			return place.allInteractives.Get(interactiveId).GetState();
		}
	}
}

public abstract class AbstractInteractiveState : MonoBehaviour
{
	public enum OperadedOperator
	{
		EQUAL,
		NOT_EQUAL,
		SUPERIOR,
		SUPERIOR_EQUAL,
		INFERIOR,
		INFERIOR_EQUAL
	}

	public static class CONSTELLATION_DOOR_STATE { public const int CLOSED = 0; }

	[System.Serializable]
	public class OperatedEvent
	{
		public Animator triggered;
		public OperatedOperation[] operations;
		public string triggerName;

		public bool IsValid()
		{
			bool isValid = true;

			// All operations must pass; an empty array counts as valid.
			foreach (OperatedOperation op in operations)
			{
				if (!op.IsValid())
				{
					isValid = false;
					break;
				}
			}

			return isValid;
		}
	}

	[System.Serializable]
	public class OperatedTransition
	{
		public int initalState;
		public int finalState;
		public string clipName;
		public string loopClipName;
		public bool hasSavePortal;
	}

	[System.Serializable]
	public class OperatedOperation
	{
		public AbstractInteractiveState associated;
		public OperadedOperator op;
		public int state;

		/// <summary>
		/// Compares the associated state's current value (left side) with the configured state
		/// (right side).
		/// </summary>
		public bool IsValid()
		{
			return OperationResult(op, associated.GetState(), state);
		}
	}

	[System.Serializable]
	public class InteractiveOperation
	{
		public AbstractInteractiveLoader interactive;
		public OperadedOperator op;
		public int state;

		public bool IsValid()
		{
			return OperationResult(op, interactive.GetState(), state);
		}
	}

	[System.Serializable]
	public class OperatedCondition
	{
		public OperatedOperation[] operations;
		public int targetState;
		public bool IsValid()
		{
			bool isValid = true;

			foreach (OperatedOperation op in operations)
			{
				if (!op.IsValid())
				{
					isValid = false;
					break;
				}
			}

			return isValid;
		}
	}

	/// <summary>
	/// Unknown operators fall back to equality.
	/// </summary>
	public static bool OperationResult(OperadedOperator op, int value1, int value2)
	{
		switch (op)
		{
			case OperadedOperator.EQUAL:
				return (value1 == value2);
			case OperadedOperator.NOT_EQUAL:
				return (value1 != value2);
			case OperadedOperator.SUPERIOR:
				return (value1 > value2);
			case OperadedOperator.SUPERIOR_EQUAL:
				return (value1 >= value2);
			case OperadedOperator.INFERIOR:
				return (value1 < value2);
			case OperadedOperator.INFERIOR_EQUAL:
				return (value1 <= value2);
			default:
				return (value1 == value2);
		}
	}

	public string[] soundEvents;

	public abstract int GetState();

	public abstract bool IsOnAction();

	public abstract bool IsOnAnimation();

	public void PlaySound(int soundId)
	{
		// Out-of-range ids and blank or whitespace-only entries post nothing; the name is trimmed
		// before posting.
		if (soundId >= 0 && soundId < soundEvents.Length)
		{
			string sound = soundEvents[soundId].Trim();
			if (!sound.Equals(""))
			{
				SoundUtils.PostEvent(sound, gameObject);
			}
		}
	}

	public void InitSound()
	{
		// A Wwise AkGameObj is added only when sounds exist and none is present, with environment
		// awareness off.
		if (soundEvents.Length > 0 && GetComponent<AkGameObj>() == null)
		{
			AkGameObj gameObj = gameObject.AddComponent<AkGameObj>();
			gameObj.isEnvironmentAware = false;
		}
	}

	public abstract int GetNbState();
}

public abstract class AbstractStatefullInteractive : AbstractInteractive
{
}

public abstract class AbstractInteractive : AbstractInteractiveState, ItemReceiver, AbstractPadInteractive, OverableInteractive
{
	[System.Serializable]
	public class InteractionPadInfo
	{
		[System.Serializable]
		public class InteractionPadDistance
		{
			public float dist;
			public float angle;           
			public float angleWithInteractive;

			public bool CanBeUsedInPad(float playerDist, float playerAngle, float interactiveAngle, bool isPrevious, float distY)
			{
				// With checkY off, distY is -1 and this test always passes; otherwise vertical gap
				// must not exceed the horizontal limit.
				if (distY > dist)
				{
					return false;
				}

				// A non-negative angleWithInteractive is a maximum angle between the interactive's
				// forward and the direction to the player. A negative one is a minimum, so the
				// player must stand at least that far off the forward.
				if (angleWithInteractive >= 0.0f)
				{
					if (isPrevious)
					{
						// The previous interactive gets every limit widened by previousRate: with
						// dist 2 it stays valid up to 2.2.
						return (playerDist <= dist * previousRate && playerAngle <= angle * previousRate && interactiveAngle <= angleWithInteractive * previousRate);
					}
					else
					{
						return (playerDist <= dist && playerAngle <= angle && interactiveAngle <= angleWithInteractive);
					}
				}
				else
				{
					if (isPrevious)
					{
						// In the minimum-angle case the player-facing limit is not widened; only
						// distance and the interactive angle are.
						return (playerDist <= dist * previousRate && playerAngle <= angle && interactiveAngle * previousRate >= Mathf.Abs(angleWithInteractive));
					}
					else
					{
						return (playerDist <= dist && playerAngle <= angle && interactiveAngle >= Mathf.Abs(angleWithInteractive));
					}
				}
			}
		}

		public Vector2 offset;
		public InteractionPadDistance[] dists;
		public InteractionPadDistance[] coverDists;
		public Transform cursorRoot;
		public Vector3 cursorOffset;
		public int priority;
		public bool checkY;

		public float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priorityOut, bool isPrevious, bool onCover, bool onAutoMode, Transform transform, Vector3 center)
		{
			// The offset is in the interactive's local horizontal axes: x along right, y along
			// forward.
			Vector3 pos = center + transform.right * offset.x + transform.forward * offset.y;
			Vector3 offsetPos = pos - playerPosition;

			float dist = Utils.To2D(offsetPos).magnitude;
			float distY;

			if (checkY)
			{
				distY = Mathf.Abs(pos.y - playerPosition.y);
			}
			else
			{
				distY = -1;
			}


			if (CanBeUsedInPad(dist, Utils.Angle2D(playerDirection, offsetPos), Utils.Angle2D(transform.forward, -offsetPos), isPrevious, onCover, onAutoMode, distY))
			{
				priorityOut = priority;
				if (isPrevious)
				{
					// Accepted distances for the previous interactive are divided by previousRate,
					// so 2.2 ranks as 2.0 and beats a newcomer at 2.1.
					return dist / previousRate;
				}
				else
				{
					return dist;
				}
			}
			else
			{
				// Rejection is reported as -1 with the lowest possible priority.
				priorityOut = int.MaxValue;
				return -1;
			}
		}

		private bool CanBeUsedInPad(float playerDist, float playerAngle, float interactiveAngle, bool isPrevious, bool onCover, bool onAutomode, float distY)
		{
			if (onAutomode)
			{
				// Auto mode treats the player as 1 unit closer, accepting candidates 1 unit beyond
				// the normal limits.
				playerDist -= 1.0f;
			}

			InteractionPadDistance[] target = dists;

			// Cover limits replace the normal ones only when some are configured; any single
			// passing entry accepts, and an empty set rejects.
			if (onCover && coverDists.Length > 0)
			{
				target = coverDists;
			}

			foreach (InteractionPadDistance dist in target)
			{
				if (dist.CanBeUsedInPad(playerDist, playerAngle, interactiveAngle, isPrevious, distY))
				{
					return true;
				}
			}

			return false;
		}

		public Vector3 GetCursorWorldPosition(Transform interactive)
		{
			Transform transform;
			if (cursorRoot == null)
			{
				transform = interactive;
			}
			else
			{
				transform = cursorRoot;
			}

			// The cursor offset is applied along cursorRoot's axes when one is set, else along the
			// interactive's own.
			return transform.position + transform.right * cursorOffset.x +
				transform.up * cursorOffset.y +
				transform.forward * cursorOffset.z;
		}
	}

	/// <summary>
	/// Filled by InitColliders from this object and its children; EnableColliders toggles them
	/// together.
	/// </summary>
	protected Collider[] colliders;
	protected Place place;
	/// <summary>
	/// False when no colliders were found; EnableColliders leaves it unchanged in that case.
	/// </summary>
	protected bool colliderEnabled;

	/// <summary>
	/// Scales pad limits up and reported distance down for the previously selected interactive.
	/// </summary>
	public const float previousRate = 1.1f;

	public abstract void Init();

	public abstract void Loop();

	public abstract void PhysicLoop();

	public abstract void Resume();

	public abstract void PrepareInteraction(HumanoidMove humanoid);

	public abstract void StartInteraction(HumanoidMove humanoid, ItemDefinition item);

	public abstract void StopInteraction(HumanoidMove humanoid);

	public abstract void LoopInteraction(HumanoidMove humanoid);

	public abstract bool ForceTransition(HumanoidMove humanoid);

	public abstract bool ForceQuit(HumanoidMove humanoid);

	public abstract bool IsEndInteraction(HumanoidMove humanoid);

	public abstract bool ForcePlayerToRun();

	public abstract bool ForcePlayerToWalk();

	public abstract InteractionSpot GetNewInteractionSpot(HumanoidMove humanoid);

	public AbstractSpot GetNewSpot(HumanoidMove humanoid)
	{
		return GetNewInteractionSpot(humanoid);
	}

	protected void InitColliders()
	{
		colliders = GetComponentsInChildren<Collider>();

		colliderEnabled = (colliders != null && colliders.Length != 0);
	}

	protected void EnableColliders(bool enabled)
	{
		if (colliders != null && colliders.Length > 0)
		{
			colliderEnabled = enabled;

			foreach (Collider collider in colliders)
			{
				collider.enabled = enabled;
			}
		}
	}

	public abstract InteractiveCursorType GetCursorType();

	public abstract SpotType GetSpotType();

	public abstract bool CanBeUsed(HumanoidMove humanoid);

	public abstract bool CanBeUsedByPlayer();

	public abstract bool OpenKeys();

	public abstract void LookAtInteractive(HumanoidMove humanoid);

	public abstract Vector3 GetLookDirection(HumanoidMove humanoid);

	public abstract bool IsPlayerOnAction();

	public abstract bool ReUse();

	public abstract bool IsReady();

	public abstract Vector3 GetTargetPosition();

	public abstract void OnZoomCut(HumanoidMove humanoid);

	public abstract void OnUnZoomCut(HumanoidMove humanoid);

	public abstract void OnUnZoomEnd(HumanoidMove humanoid);

	public abstract void IsOverMouse();

	public abstract void OnOver();

	public abstract void OnChangeCamera(AbstractZoneCamera newCamera);

	public Place GetPlace()
	{
		return place;
	}

	protected void SearchPlace()
	{
		place = GetComponentInParent<Place>();
	}

	public override bool IsOnAnimation()
	{
		// Treats any ongoing action as animating.
		return IsOnAction();
	}

	public abstract bool IsCinematic();

	public abstract bool NeedLookOnCinematic();

	public abstract void ForceState(int newState, bool allowTransition);

	public abstract void SearchPlaceToLoad(HashSet<PlaceId> linkedPlace);

	public abstract bool CanBeEscaped();

	public abstract bool ToSave();

	public abstract int GetDefaultState();

	public abstract bool NeedInteraction();

	public abstract InteractiveCursorType GetAimCursor();

	public abstract void OnItem(ItemDefinition item);

	public abstract void OnDragOver();

	public abstract bool CanReceiveItem();

	public Vector3 GetCursorWorldPosition()
	{
		InteractionPadInfo info = GetPadInfos();
		// Without pad info the cursor sits at the interactive's pivot.
		if (info == null)
		{
			return transform.position;
		}
		else
		{
			return info.GetCursorWorldPosition(transform);
		}
	}

	public Vector3 GetCursorScreenPosition(Camera camera)
	{
		return camera.WorldToScreenPoint(GetCursorWorldPosition());
	}

	public abstract void Hide();

	public bool IsActivate()
	{
		return gameObject.activeSelf;
	}

	public abstract OverableUI TryEnterUI(bool onSelect);

	public Transform GetLookTransform()
	{
		return transform;
	}

	public int GetInstanceId()
	{
		return GetInstanceID();
	}

	public float GetInteractionOffset(Vector3 playerPosition, Vector3 playerDirection, out int priority, bool isPrevious, bool onCover)
	{
		InteractionPadInfo info = GetPadInfos();

		// Missing pad info reads as rejection, the same as failing the distance checks.
		if (info == null)
		{
			priority = int.MaxValue;
			return -1;
		}

		return info.GetInteractionOffset(playerPosition, playerDirection, out priority, isPrevious, onCover, false, transform, transform.position);
	}

	public bool IsNear(Vector3 playerPosition, Vector3 playerDirection)
	{
		InteractionPadInfo info = GetPadInfos();

		if (info == null)
		{
			return false;
		}

		int priority;
		// Uses auto mode, which adds 1 unit of range, and neither cover nor previous rules; any
		// non-negative offset counts as near.
		return info.GetInteractionOffset(playerPosition, playerDirection, out priority, false, false, true, transform, transform.position) >= 0;
	}

	public abstract AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser);

	public abstract PNJ GetFollowable();

	public bool SkipSeenTest()
	{
		return false;
	}

	public bool PlayItemErrorSound()
	{
		return true;
	}

	protected abstract InteractionPadInfo GetPadInfos();

	public abstract bool DisplayCursor();

	public abstract ItemReceiver GetItemReceiver();

	public abstract bool InRadar();

	public abstract AbstractPadInteractive[] GetRadarInteractives();

	public abstract AbstractPadUI GetUIBrowser();

	public abstract bool IsRadarNew();

	public abstract void FlagHasBeenUsed();

	public abstract bool HasBeenFlagUsed();
}

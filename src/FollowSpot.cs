/*
 * Makes a humanoid follow a PNJ leader in two phases. While searchPosition is true the humanoid
 * walks to a slot behind the leader; after it arrives or is teleported, it keeps formation. Init
 * picks the first target and starts the follow. Each PhysicLoop step then recomputes the target
 * and, as needed, teleports by rerunning Init, moves the humanoid, hands it to a WalkSpot, queues
 * the target on the current place, or stops it. Quit marks the spot finished, which is what
 * IsFinish and GetSpotState report.
 */
using UnityEngine;

public class FollowSpot : AbstractSpot
{
	public FollowSpot(PNJ newLeader, bool newSearchPosition, float newLeaderOffsetY, float newTeleportDist)
	{
		this.leader = newLeader;
		this.searchPosition = newSearchPosition;
		this.leaderOffsetY = newLeaderOffsetY;
		this.teleportDist = newTeleportDist;
	}

	public Vector3 GetTargetPosition()
	{
		return this.target;
	}

	public void ForceLook(HumanoidMove humanoid)
	{
	}

	public void Init(HumanoidMove humanoid)
	{
		Vector3 leaderDirection;
		// In search mode the target is one follower distance behind the leader's current facing,
		// and the humanoid walks there. Otherwise the humanoid snaps to the leader's initial
		// follow position, facing the initial direction flattened onto XZ and normalized.
		if (this.searchPosition)
		{
			leaderDirection = this.leader.GetLeaderHumanoid().transform.forward;
			this.target = this.leader.GetLeaderHumanoid().transform.position - leaderDirection * this.leader.GetFollowerDistance();
		}
		else
		{
			leaderDirection = this.leader.GetInitialFollowDirection();
			this.target = this.leader.GetInitialFollowPosition(this.leaderOffsetY);
		}
		humanoid.MoveTo(this.target, false, false);
		if (!this.searchPosition)
		{
			humanoid.ChangePosition(this.target, new Vector2(leaderDirection.x, leaderDirection.z).normalized, true);
		}
		humanoid.Follow(this.target, this.leader.GetLeaderHumanoid(), !this.searchPosition);
		this.isFinish = false;
	}

	public void Loop(HumanoidMove humanoid, bool onCinematic)
	{
	}

	public void PhysicLoop(HumanoidMove humanoid)
	{
		if (!this.isFinish)
		{
			// A negative teleportDist turns teleporting off. At or beyond that distance from the
			// leader, search mode ends, the leader is flagged as used, and Init reruns in
			// non-search mode, placing the humanoid directly at the initial follow position.
			if (this.teleportDist >= 0f)
			{
				if (Vector3.Distance(humanoid.transform.position, this.leader.GetHumanoid().transform.position) >= this.teleportDist)
				{
					if (this.searchPosition)
					{
						this.searchPosition = false;
						this.leader.FlagHasBeenUsed();
					}
					this.Init(humanoid);
					return;
				}
			}
			Vector3 followPosition = this.leader.GetFollowPosition(this.leaderOffsetY);
			// The target sits around the follow position. It mixes 0.8 of the unit direction
			// toward the humanoid with 0.2 of the leader's backward direction, scaled by the
			// follower distance. With distance 1 and the humanoid straight behind the leader, the
			// two add up to 1 unit behind. Straight in front, they partly cancel to 0.6 units in
			// front.
			this.target = followPosition + ((humanoid.transform.position - followPosition).normalized * 0.8f - this.leader.GetHumanoid().transform.forward * 0.2f) * this.leader.GetFollowerDistance();
			// Arrival ends search mode: within 0.8 of the target while the leader's head is
			// moving, or within 0.1 when it is still.
			if (this.searchPosition)
			{
				if (this.leader.HeadIsMoving())
				{
					if (Vector3.Distance(this.target, humanoid.transform.position) < 0.8f)
					{
						this.searchPosition = false;
						this.leader.FlagHasBeenUsed();
					}
				}
				else if (Vector3.Distance(this.target, humanoid.transform.position) < 0.1f)
				{
					this.searchPosition = false;
					this.leader.FlagHasBeenUsed();
				}
			}
			if (this.leader.HeadIsMoving())
			{
				if (!humanoid.IsMoving())
				{
					humanoid.MoveTo(this.target, false, false);
				}
				if (this.searchPosition)
				{
					Vector3 navMeshPosition = humanoid.Follow(this.target, this.leader.GetLeaderHumanoid(), !this.searchPosition);
					// When the navmesh position returned by Follow lies more than 0.1 from the
					// target, a WalkSpot to that navmesh position replaces this spot.
					if (this.searchPosition && Vector3.Distance(this.target, navMeshPosition) > 0.1f)
					{
						humanoid.ChangeSpot(new WalkSpot(navMeshPosition, humanoid, false, false), false);
					}
				}
				else
				{
					GameController.GetInstance().GetPlaceController().GetCurrentPlace().AddSpotToUpdate(humanoid, this.target, this.leader);
				}
			}
			else if (humanoid.IsMoving() && !this.searchPosition)
			{
				humanoid.Stop(false, false, false);
				humanoid.LookToward(this.leader.GetHumanoid().transform.forward);
			}
		}
	}

	public void Quit(HumanoidMove humanoid)
	{
		humanoid.ResetSpeeds();
		humanoid.RefreshDoorLayer();
		this.isFinish = true;
	}

	public SpotType GetSpotType(HumanoidMove humanoid)
	{
		return SpotType.FOLLOW;
	}

	public float GetDestinationDistanceMax(float defaultDistanceMax)
	{
		return 0f;
	}

	public bool ForceWalk()
	{
		return false;
	}

	public bool ForceRun()
	{
		return false;
	}

	public bool ForceTargetPosition()
	{
		return false;
	}

	public SpotState GetSpotState()
	{
		if (this.isFinish)
		{
			return SpotState.SUCCESS;
		}
		return SpotState.IN_PROGRESS;
	}

	public bool OpenKeys()
	{
		return false;
	}

	public bool AutoRotateHumanoid(HumanoidMove humanoid)
	{
		return true;
	}

	public bool IsFinish()
	{
		return this.isFinish;
	}

	public bool CanSwitchToStickMove(HumanoidMove humanoid)
	{
		return this.IsFinish();
	}

	/// <summary>
	/// Does not set isFinish itself. Instead it resets speeds and switches the humanoid to a
	/// WalkSpot at its current position.
	/// </summary>
	public void ForceFinish(HumanoidMove humanoid)
	{
		humanoid.ResetSpeeds();
		humanoid.ChangeSpot(new WalkSpot(humanoid.transform.position, humanoid, false, false), false);
	}

	public bool IsPlayerOnAction()
	{
		return false;
	}

	public bool TryResetSpot(AbstractSpot newSpot)
	{
		return false;
	}

	public bool IsSameSpot(AbstractSpot newSpot)
	{
		return false;
	}

	public void OnZoomCut(HumanoidMove humanoid)
	{
	}

	public void OnUnZoomCut(HumanoidMove humanoid)
	{
	}

	public void OnUnZoomEnd(HumanoidMove humanoid)
	{
	}

	public Vector3 GetNormalHide()
	{
		return Vector3.zero;
	}

	public bool GoToDown()
	{
		return false;
	}

	public bool IsCover()
	{
		return false;
	}

	public bool CanBeEscaped()
	{
		return GameController.GetInstance().GetPlayerController().GetHumanoid().IsOnAllowedDoorLayer();
	}

	public bool IsFollowing(PNJ otherFollowable)
	{
		// Two followers count as in the same line when the humanoids at the end of their leaders'
		// queues share an instance ID.
		return this.leader.GetEndQueue().GetHumanoid().GetInstanceID() == otherFollowable.GetEndQueue().GetHumanoid().GetInstanceID();
	}

	public InteractiveCursorType GetAimCursor()
	{
		return InteractiveCursorType.MOVE;
	}

	public HumanoidAnimatorType GetAnimatorType()
	{
		HumanoidAnimatorType animatorType = this.leader.GetAnimatorType();
		// The leader's PREY or PATROL animator is copied only once the humanoid is in formation;
		// every other case uses DEFAULT.
		if (this.searchPosition || (animatorType != HumanoidAnimatorType.PREY && animatorType != HumanoidAnimatorType.PATROL))
		{
			return HumanoidAnimatorType.DEFAULT;
		}
		return this.leader.GetAnimatorType();
	}

	public PNJ GetLeader()
	{
		return this.leader;
	}

	public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		return null;
	}

	public Vector3 GetHumanoidDirection(HumanoidMove humanoid)
	{
		return humanoid.GetVelocity();
	}

	public void ForceFinishMove()
	{
	}

	public bool IsInPosition()
	{
		return !this.searchPosition;
	}

	public bool IsFinishForTest()
	{
		return !this.searchPosition;
	}

	public AbstractPadInteractive[] GetRadarInteractives()
	{
		return InGameInteractiveBrowser.GetDefaultRadarInteractives(null);
	}

	public bool CanChangeZoneCamera()
	{
		return true;
	}

	public AbstractPadInteractive GetTargetInteractive()
	{
		if (this.searchPosition)
		{
			return this.leader;
		}
		return null;
	}

	public AbstractPadUI GetUIBrowser()
	{
		return null;
	}

	public bool CanBeEchapOnPC()
	{
		return this.CanBeEscaped() && !this.searchPosition && !this.IsFinish();
	}

	private PNJ leader;

	private bool isFinish;

	private Vector3 target;

	private bool searchPosition;

	private float leaderOffsetY;

	private float teleportDist;
}

/*
 * Drives one humanoid's movement by tying together a NavMeshAgent added to the parent object, a
 * HumanoidAnimator found among the children, and an AbstractSpot that decides the current goal and
 * behaviour. Init must run first. After that, Loop runs each frame for looking, portals, off-mesh
 * links, anchors and easing this transform toward the agent, and PhysicLoop picks walking or
 * running and ticks the spot. This transform is a visual child of the agent's transform. It trails
 * the agent, and needUpdatePosition and needUpdateRotation report whether it is still catching up.
 * When stopped, the agent is swapped for a NavMeshObstacle through SetObtacle, and door access is
 * kept as area bits in maskArea that are copied into agent.areaMask.
 */
using System;
using UnityEngine;
using UnityEngine.AI;

public class HumanoidMove : MonoBehaviour
{
	/// <summary>
	/// Walk and run speeds are multiplied in place, so each Init call scales them again; for
	/// example, walkSpeed 2 with rate 1.5 becomes 3, and a second call makes it 4.5.
	/// </summary>
	public void Init(AbstractSpot initSpot, bool newGhost, bool needAgent, float moveSpeedsRate, HumanoidAnimatorType newAnimatorType, int newFootStepId = 0, ObstacleAvoidanceType obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance)
	{
		this.animatorType = newAnimatorType;
		this.walkSpeed *= moveSpeedsRate;
		this.runSpeed *= moveSpeedsRate;
		// Cached so that ChangePosition can restart these effects after a teleport.
		this.particles = base.GetComponentsInChildren<ParticleSystem>();
		this.humanoidAnimator = base.GetComponentInChildren<HumanoidAnimator>();
		// The animator must be set up here, before ResetAgent, because ResetAgent ends in Stop,
		// which calls into the animator.
		this.humanoidAnimator.Init(this.canCover, newFootStepId);
		this.humanoidAnimator.Restart(this);
		this.isGhost = newGhost;
		// Ghosts start unable to act as obstacles, so SetObtacle leaves their agent enabled;
		// SetCanBeObstacle can change this later.
		this.canBeObstacle = (this.isGhost ? false : true);
		if (needAgent)
		{
			// The agent sits on the parent object, so this transform moves as the agent's child;
			// ResetAgent zeroes its local offset.
			this.agent = base.transform.parent.gameObject.AddComponent<NavMeshAgent>();
		}
		else
		{
			this.agent = null;
		}
		if (this.agent != null)
		{
			this.agent.baseOffset = this.baseOffset;
			this.agent.autoBraking = true;
			this.agent.stoppingDistance = 0f;
			if (this.isGhost)
			{
				this.obstacle = null;
				this.agent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
			}
			else
			{
				// Spawned as a child of the agent's object. With carving off, it only feeds other
				// agents' avoidance and does not cut the navmesh.
				this.obstacle = UnityEngine.Object.Instantiate<NavMeshObstacle>(GameController.GetInstance().obstacleTemplate, this.agent.transform.position, this.agent.transform.rotation, this.agent.transform);
				this.obstacle.carving = false;
				this.agent.obstacleAvoidanceType = obstacleAvoidanceType;
			}
			this.agent.agentTypeID = 0;
			this.agent.radius = 0.5f;
			this.agent.height = 2f;
			this.agent.avoidancePriority = 50;
			// Seeds GetMovementDirection so it has a heading before the agent has ever moved.
			this.lastMovementDirection = this.agent.transform.forward;
			// Off-mesh links are not crossed by the agent on its own; Loop detects them and hands
			// control to a LinkSpot.
			this.agent.autoTraverseOffMeshLink = false;
			this.agent.autoRepath = true;
			// maskArea is the allowed-area set that the door layer methods edit and then copy into
			// agent.areaMask.
			this.maskArea = this.agent.areaMask;
		}
		else
		{
			this.lastMovementDirection = base.transform.forward;
		}
		// Runs before the spot is assigned; the Stop call inside ResetAgent does not replace the
		// spot unless asked to.
		this.ResetAgent();
		this.spot = initSpot;
		this.spot.Init(this);
		this.newSpot = false;
		// Walk only writes speeds when run is true, so setting run first forces walk speed,
		// angular speed and acceleration onto the new agent.
		this.run = true;
		this.inPause = false;
		this.onAngle = false;
		this.down = false;
		this.lookTarget = null;
		this.actionAnchor = null;
		this.onPortalArea = null;
		this.staticLeader = null;
		this.walkBackTimeLeft = 0f;
		this.Walk(true);
	}

	/// <summary>
	/// Puts the visual back at the agent's origin and clears per-move state. If it was parented to
	/// an action anchor, it is reparented to the agent first.
	/// </summary>
	private void ResetAgent()
	{
		this.SetObtacle(false);
		if (this.agent != null && this.actionAnchor != null)
		{
			this.actionAnchor = null;
			base.transform.parent = this.agent.transform;
		}
		base.transform.localPosition = Vector3.zero;
		base.transform.localRotation = Quaternion.identity;
		this.needUpdatePosition = false;
		this.needUpdateRotation = false;
		this.pick = -1;
		this.actionAnchor = null;
		this.walkBackTimeLeft = 0f;
		this.onPortalArea = null;
		this.currentAreaMask = -1;
		this.forceDisabled = false;
		this.forcePosition = false;
		// Stop ends with SetObtacle(true), so after a reset the humanoid is an obstacle whenever
		// it is allowed to be one.
		this.Stop(false, false, false);
	}

	/// <summary>
	/// Per-frame step. The order is: keep looking, detect portals, take over off-mesh links,
	/// release finished anchors, tick the spot, ease position, ease rotation, drive the animator,
	/// record heading. While forcePosition is set, only the spot and the area mask are updated.
	/// forceRun is not read here.
	/// </summary>
	public void Loop(bool update, bool onCinematic, bool forceRun, HumanoidAnimatorType newAnimatorType)
	{
		this.animatorType = newAnimatorType;
		if (!this.forcePosition)
		{
			// Re-aims the parent only once the target leaves the lookAngleMax cone, so small drift
			// does not keep turning the body.
			if (this.lookTarget != null && Utils.Angle2D(this.lookTarget.transform.position - base.transform.position, base.transform.forward) > this.lookAngleMax)
			{
				this.LookAt(this.lookTarget.position, false);
			}
			if (this.walkOnPortal && this.agent != null)
			{
				NavMeshHit navMeshHit;
				// An unlimited search radius finds the nearest navmesh point from anywhere, and
				// its mask gives the area bits under the agent.
				if (NavMesh.SamplePosition(this.agent.transform.position, out navMeshHit, float.MaxValue, NavMesh.AllAreas))
				{
					this.currentAreaMask = navMeshHit.mask;
					if (this.walkOnPortal)
					{
						GameController instance = GameController.GetInstance();
						this.onPortalArea = instance.GetPlaceController().GetCurrentPlace().SearchPortalTarget(this.currentAreaMask);
						// A portal launches only when it is open, is not a respawn portal, the
						// spot is a walk type other than PortalSpot or CaughtSpot, and the player
						// is not in a cinematic.
						if (this.onPortalArea != null && !this.onPortalArea.respanwPortal && this.onPortalArea.IsOpen() && this.GetCurrentSpot().GetSpotType(this) == SpotType.WALK && !this.GetCurrentSpot().GetType().Equals(typeof(PortalSpot)) && !this.GetCurrentSpot().GetType().Equals(typeof(CaughtSpot)) && !instance.GetPlayerController().IsOnCinematic())
						{
							this.onPortalArea.Launch(this);
						}
					}
					else
					{
						this.onPortalArea = null;
					}
				}
				else
				{
					this.currentAreaMask = -1;
					this.onPortalArea = null;
				}
			}
			else
			{
				this.currentAreaMask = -1;
				this.onPortalArea = null;
			}
			// Replaces whatever spot is active with a LinkSpot. Setting newSpot makes the update
			// branch below skip its Loop this frame, so it first ticks on the next call.
			if (this.agent != null && this.agent.isOnOffMeshLink && !this.spot.GetType().Equals(typeof(LinkSpot)))
			{
				this.spot = new LinkSpot(this.agent);
				this.spot.Init(this);
				this.newSpot = true;
				this.Walk(true);
				this.pick = -1;
				this.down = true;
				this.needUpdatePosition = true;
				this.needUpdateRotation = true;
			}
			// When the anchored action ends, QuitAnchor warps the agent to wherever the visual
			// finished.
			if (this.agent != null && this.actionAnchor != null && !this.actionAnchor.IsOnAction())
			{
				this.QuitAnchor();
			}
			// Without an update, no spot logic runs and both catch-up flags are cleared, so
			// NeedUpdatePosition reports false.
			if (!update)
			{
				this.needUpdatePosition = false;
				this.needUpdateRotation = false;
			}
			else
			{
				if (!this.newSpot)
				{
					this.spot.Loop(this, onCinematic);
				}
				else
				{
					this.newSpot = false;
				}
				this.needUpdatePosition = false;
				// While stopped, a leftover yaw offset from the parent above 0.01 degrees still
				// needs easing. eulerAngles.y runs from 0 to 360, so 359.9 also counts.
				this.needUpdateRotation = (!this.IsMoving() && Mathf.Abs(base.transform.localRotation.eulerAngles.y) > 0.01f);
				// While anchored, the parent is the anchor transform, so the visual does not chase
				// the agent.
				if (this.agent != null && this.actionAnchor == null)
				{
					if (this.IsMoving())
					{
						// While moving, the visual catches the agent at onStartSpeed. When
						// stopped, it uses onStopSpeed, aiming at the spot's XZ target at the
						// agent's height if the spot forces its target.
						this.needUpdatePosition |= this.LerpPosition(this.agent.transform.position, this.onStartSpeed);
					}
					else if (this.spot.ForceTargetPosition())
					{
						Vector3 targetPosition = this.spot.GetTargetPosition();
						this.needUpdatePosition |= this.LerpPosition(new Vector3(targetPosition.x, this.agent.transform.position.y, targetPosition.z), this.onStopSpeed);
					}
					else
					{
						this.needUpdatePosition |= this.LerpPosition(this.agent.transform.position, this.onStopSpeed);
					}
				}
			}
			// lockRotation turns off both the agent's own rotation and the easing, so facing is
			// left to other code.
			if (this.lockRotation)
			{
				if (this.agent != null)
				{
					this.agent.updateRotation = false;
				}
				this.needUpdateRotation = false;
			}
			else if (this.agent == null)
			{
				// Without an agent, the visual turns toward its parent's rotation.
				this.needUpdateRotation = this.LerpRotation(base.transform.parent.rotation, this.iddleRotationSpeed);
			}
			else if (this.spot.AutoRotateHumanoid(this) || onCinematic)
			{
				// The agent's own turning is disabled, so facing comes only from the easing below.
				this.agent.updateRotation = false;
				if (this.IsMoving())
				{
					Vector3 humanoidDirection = this.spot.GetHumanoidDirection(this);
					Quaternion targetRotation;
					// A zero horizontal direction keeps the current rotation, because LookRotation
					// needs a non-zero vector.
					if (humanoidDirection.x != 0f || humanoidDirection.z != 0f)
					{
						targetRotation = Quaternion.LookRotation(new Vector3(humanoidDirection.x, 0f, humanoidDirection.z), Vector3.up);
					}
					else
					{
						targetRotation = base.transform.rotation;
					}
					this.needUpdateRotation = this.LerpRotation(targetRotation, this.rotationSpeed);
				}
				else if (this.down || this.onAngle)
				{
					this.needUpdateRotation = this.LerpRotation(this.agent.transform.rotation, this.coverIddleRotationSpeed);
				}
				else
				{
					this.needUpdateRotation = this.LerpRotation(this.agent.transform.rotation, this.iddleRotationSpeed);
				}
			}
			else
			{
				this.agent.updateRotation = false;
				this.needUpdateRotation = false;
			}
			this.humanoidAnimator.Loop(this);
			// Only non-zero horizontal velocity updates the heading, so the last direction
			// survives a stop; the stored vector keeps its vertical part.
			if (this.agent != null && (this.agent.velocity.x != 0f || this.agent.velocity.z != 0f))
			{
				this.lastMovementDirection = this.agent.velocity.normalized;
			}
		}
		else if (update)
		{
			if (!this.newSpot)
			{
				this.spot.Loop(this, onCinematic);
			}
			else
			{
				this.newSpot = false;
			}
			if (this.walkOnPortal && this.agent != null)
			{
				NavMeshHit navMeshHit;
				if (NavMesh.SamplePosition(this.agent.transform.position, out navMeshHit, float.MaxValue, NavMesh.AllAreas))
				{
					this.currentAreaMask = navMeshHit.mask;
				}
				else
				{
					this.currentAreaMask = -1;
				}
			}
			this.onPortalArea = null;
		}
	}

	/// <summary>
	/// Returns true while still travelling. The position snaps to the target once it is within
	/// deltaTime * lerpSpeed; for example, 0.02 s at speed 5 snaps within 0.1. Otherwise the step
	/// is capped by the remaining distance, so it never passes the target.
	/// </summary>
	private bool LerpPosition(Vector3 lerpTarget, float lerpSpeed)
	{
		float maxStep = Time.deltaTime * lerpSpeed;
		if (Vector3.Distance(base.transform.position, lerpTarget) <= maxStep)
		{
			base.transform.position = lerpTarget;
			return false;
		}
		base.transform.position += (lerpTarget - base.transform.position).normalized * Mathf.Min(Vector3.Distance(lerpTarget, base.transform.position), lerpSpeed * Time.deltaTime * lerpSpeed);
		return true;
	}

	/// <summary>
	/// Returns true while still turning. The frame's budget is deltaTime * lerpSpeed, and reaching
	/// the target within it snaps the rotation. Otherwise four Slerps each take t = budget / (4 *
	/// angle). For example, angle 40 with budget 8 gives t = 0.05 each, and 0.95^4 leaves about
	/// 81%, so roughly 7.4 is covered.
	/// </summary>
	private bool LerpRotation(Quaternion lerpTarget, float lerpSpeed)
	{
		float angleToTarget = Utils.Angle2D(base.transform.forward, lerpTarget * Vector3.forward);
		float maxAngleStep = Time.deltaTime * lerpSpeed;
		if (angleToTarget <= maxAngleStep)
		{
			base.transform.rotation = lerpTarget;
			return false;
		}
		float t = maxAngleStep / (4f * angleToTarget);
		for (int i = 0; i < 4; i++)
		{
			base.transform.rotation = Quaternion.Slerp(base.transform.rotation, lerpTarget, t);
		}
		return true;
	}

	/// <summary>
	/// Decision order: a near sharp turn forces a walk, spot, portal or box carrying forces a walk,
	/// a forced run runs, and otherwise distance decides. The distance thresholds leave a band
	/// where the current mode is kept. For example, with walkDistMax 2, a spot margin of 0 and
	/// runDistMin 4, at 3 remaining neither Walk nor Run is called.
	/// </summary>
	private void UpdateRunWalk(bool forceRun, bool forceWalk)
	{
		if (!forceWalk && (this.canRun || forceRun || this.spot.ForceRun()))
		{
			// IsNearHugeTurn is false without an agent, so agent is non-null inside this branch.
			if (this.IsNearHugeTurn())
			{
				this.Walk(false);
				if (this.agent.velocity.magnitude > this.walkSpeed)
				{
					// Walk only lowers the target speed, so current velocity above walkSpeed is
					// also clamped to make the slowdown immediate.
					this.agent.velocity = this.agent.velocity.normalized * this.walkSpeed;
					return;
				}
			}
			else if (this.spot.ForceWalk() || (this.onPortalArea != null && !this.onPortalArea.runOnPortal) || (this.animatorType == HumanoidAnimatorType.BIG_BOX || this.animatorType == HumanoidAnimatorType.LITTLE_BOX))
			{
				this.Walk(false);
			}
			else if (forceRun || this.spot.ForceRun() || (this.onPortalArea != null && this.onPortalArea.runOnPortal))
			{
				this.Run();
			}
			else if (this.IsAtDestination(this.walkDistMax + this.spot.GetDestinationDistanceMax(0f)))
			{
				this.Walk(false);
			}
			else if (!this.IsAtDestination(this.runDistMin))
			{
				this.Run();
			}
		}
		else
		{
			this.Walk(false);
		}
	}

	/// <summary>
	/// Only acts when switching from running. Angular speed and acceleration are rewritten only on
	/// request, whereas Run always rewrites them.
	/// </summary>
	private void Walk(bool forceAccelerationChange)
	{
		if (this.agent != null && this.run)
		{
			this.agent.speed = this.walkSpeed;
			if (forceAccelerationChange)
			{
				this.agent.angularSpeed = this.angularSpeed;
				this.agent.acceleration = this.acceleration;
			}
			this.run = false;
		}
	}

	/// <summary>
	/// Unlike Walk, this writes every value whatever the current mode, which restores values that
	/// Follow or ForceSpeed overwrote.
	/// </summary>
	public void ResetSpeeds()
	{
		if (this.agent != null)
		{
			this.agent.speed = this.walkSpeed;
			this.agent.angularSpeed = this.angularSpeed;
			this.agent.acceleration = this.acceleration;
			this.run = false;
		}
	}

	/// <summary>
	/// Applied to the agent at once only while running; otherwise the next Run picks it up.
	/// </summary>
	public void ChangeRunSpeed(float newRunSpeed)
	{
		this.runSpeed = newRunSpeed;
		if (this.agent != null && this.run)
		{
			this.agent.speed = this.runSpeed;
		}
	}

	private void Run()
	{
		if (this.agent != null && !this.run)
		{
			this.agent.speed = this.runSpeed;
			this.agent.angularSpeed = this.angularSpeed;
			this.agent.acceleration = this.acceleration;
			this.run = true;
		}
	}

	public void PhysicLoop(bool forceRun, bool forceWalk)
	{
		this.UpdateRunWalk(forceRun, forceWalk);
		this.spot.PhysicLoop(this);
	}

	/// <summary>
	/// Matches the leader's agent settings scaled by 1 + 0.5 * horizontal gap, clamped to 2. For
	/// example, 1 unit behind gives 1.5x, and 2 or more units gives 2x. Returns the sampled
	/// destination, or the current position when either side lacks an agent or no navmesh point is
	/// found.
	/// </summary>
	public Vector3 Follow(Vector3 destination, HumanoidMove leader, bool updateArea)
	{
		if (this.agent != null && leader.agent != null)
		{
			NavMeshHit navMeshHit;
			if (NavMesh.SamplePosition(destination, out navMeshHit, float.PositiveInfinity, NavMesh.AllAreas))
			{
				float speedRate = 1f + Utils.Distance2D(navMeshHit.position, base.transform.position) * 0.5f;
				speedRate = Mathf.Clamp(speedRate, 0f, 2f);
				this.agent.speed = leader.agent.speed * speedRate;
				this.agent.angularSpeed = leader.agent.angularSpeed * speedRate;
				this.agent.acceleration = leader.agent.acceleration * speedRate;
				// updateArea copies the leader's areas so the follower can pass the same doors;
				// otherwise its own maskArea is restored.
				if (updateArea)
				{
					if (this.agent.areaMask != leader.agent.areaMask)
					{
						this.agent.areaMask = leader.agent.areaMask;
					}
				}
				else if (this.agent.areaMask != this.maskArea)
				{
					this.agent.areaMask = this.maskArea;
				}
				// run mirrors canRun rather than the leader's mode; Walk and Run later compare
				// against this flag.
				this.run = this.canRun;
				this.isMoving = true;
				this.inPause = false;
				this.down = false;
				this.onAngle = false;
				this.pick = -1;
				this.forceDisabled = false;
				this.SetObtacle(false);
				this.agent.destination = navMeshHit.position;
				return navMeshHit.position;
			}
			return base.transform.position;
		}
		return base.transform.position;
	}

	/// <summary>
	/// Needs at least three corners. Vector a points from the agent to the next corner, and b
	/// points from the corner after that back to the next corner. If the path continues straight, a
	/// and b are 180 apart; if it doubles back, they are near 0. A small angle within
	/// hugeAngleDistMax of the corner therefore means a sharp turn is close.
	/// </summary>
	public bool IsNearHugeTurn()
	{
		if (this.agent == null || this.agent.path.corners.Length < 3 || this.GetCurrentSpot().GetType().Equals(typeof(PadSpot)))
		{
			return false;
		}
		if (this.agent.path.corners.Length < 3 || this.GetCurrentSpot().GetType().Equals(typeof(PadSpot)))
		{
			return false;
		}
		Vector2 a = new Vector2(this.agent.path.corners[1].x - this.agent.transform.position.x, this.agent.path.corners[1].z - this.agent.transform.position.z);
		Vector2 b = new Vector2(this.agent.path.corners[1].x - this.agent.path.corners[2].x, this.agent.path.corners[1].z - this.agent.path.corners[2].z);
		return a.magnitude < this.hugeAngleDistMax && Vector2.Angle(a, b) <= this.hugeAngleMax;
	}

	public bool ChangeSpot(AbstractSpot changeSpot, bool forceWalk = false)
	{
		return this.ChangeSpot(changeSpot, forceWalk, true, true);
	}

	/// <summary>
	/// With init true, the current spot may absorb the new one through TryResetSpot, in which case
	/// nothing changes and false is returned. With init false, the new spot is not initialised; the
	/// humanoid is sent to its target instead. The old spot's Quit runs before the swap, and down
	/// is only ever set here, never cleared.
	/// </summary>
	public bool ChangeSpot(AbstractSpot changeSpot, bool forceWalk, bool init, bool resetAnimation)
	{
		this.StopLook();
		if (resetAnimation)
		{
			this.humanoidAnimator.StopActionsAnimation();
		}
		if (!init || !this.spot.TryResetSpot(changeSpot))
		{
			this.SetObtacle(false);
			this.spot.Quit(this);
			this.spot = changeSpot;
			if (init)
			{
				this.spot.Init(this);
			}
			else
			{
				this.MoveTo(this.spot.GetTargetPosition(), false, this.spot.GoToDown());
			}
			this.newSpot = true;
			if (forceWalk)
			{
				this.Walk(true);
			}
			this.pick = -1;
			if (this.spot.GoToDown())
			{
				this.down = true;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Turns the parent horizontally, then restores this transform's world rotation, so the visual
	/// stays put and Loop eases it round through needUpdateRotation.
	/// </summary>
	public void LookToward(Vector3 lookDirection)
	{
		Quaternion rotation = base.transform.rotation;
		if (this.agent == null)
		{
			base.transform.parent.LookAt(base.transform.parent.position + new Vector3(lookDirection.x, 0f, lookDirection.z));
		}
		else
		{
			this.agent.transform.LookAt(this.agent.transform.position + new Vector3(lookDirection.x, 0f, lookDirection.z));
		}
		base.transform.rotation = rotation;
		if (Mathf.Abs(base.transform.localRotation.eulerAngles.y) > 0.01f)
		{
			this.needUpdateRotation = true;
		}
		this.StopLook();
	}

	public void LookAt(Vector3 lookPosition)
	{
		this.LookAt(lookPosition, true);
	}

	/// <summary>
	/// The point is flattened to the parent's height, so only yaw changes. Loop passes resetTarget
	/// false so tracking continues.
	/// </summary>
	private void LookAt(Vector3 lookPosition, bool resetTarget)
	{
		Quaternion rotation = base.transform.rotation;
		if (this.agent == null)
		{
			base.transform.parent.LookAt(new Vector3(lookPosition.x, base.transform.parent.position.y, lookPosition.z));
		}
		else
		{
			this.agent.transform.LookAt(new Vector3(lookPosition.x, this.agent.transform.position.y, lookPosition.z));
		}
		base.transform.rotation = rotation;
		if (Mathf.Abs(base.transform.localRotation.eulerAngles.y) > 0.01f)
		{
			this.needUpdateRotation = true;
		}
		if (resetTarget)
		{
			this.lookTarget = null;
		}
	}

	public void Look(Transform newLookTarget)
	{
		// Targets are compared by instance ID, so repeating the current target does nothing, while
		// null clears tracking without turning.
		if (this.lookTarget == null || newLookTarget == null || this.lookTarget.GetInstanceID() != newLookTarget.GetInstanceID())
		{
			if (newLookTarget != null)
			{
				this.humanoidAnimator.StopActionsAnimation();
				this.LookAt(newLookTarget.position);
			}
			this.lookTarget = newLookTarget;
		}
	}

	public void StopLook()
	{
		this.lookTarget = null;
	}

	public bool IsLookingSomething()
	{
		return this.lookTarget != null;
	}

	public float GetLookRate()
	{
		if (this.lookTarget == null)
		{
			return 0f;
		}
		// For example, with lookAngleMax 60, a target 30 off facing gives a magnitude of 0.5;
		// anything past 60 clamps to 1, and the sign comes from Utils.SignedAngle2D.
		return Mathf.Clamp(Utils.SignedAngle2D(this.lookTarget.transform.position - base.transform.position, base.transform.forward) / this.lookAngleMax, -1f, 1f);
	}

	public float GetMoveAngle()
	{
		if (this.agent == null || this.agent.velocity.x == 0f && this.agent.velocity.z == 0f)
		{
			return 0f;
		}
		// The signed angle between facing and velocity divided by 180; for example, velocity 90
		// off facing gives a magnitude of 0.5.
		return -Utils.SignedAngle2D(base.transform.forward, this.agent.velocity) / 180f;
	}

	public bool IsAtDestination()
	{
		// Spots that force their target need remainingDistance 0; other spots accept 0.1.
		if (this.spot.ForceTargetPosition())
		{
			return this.IsAtDestination(0f);
		}
		return this.IsAtDestination(0.1f);
	}

	public bool IsAtDestination(float targetDistanceMax)
	{
		// True when not moving or without an agent. Otherwise, the straight distance must be under
		// the limit plus 1 and remainingDistance must be within the limit; for example, with limit
		// 0.1, 0.9 straight and 0.05 remaining passes.
		return !this.IsMoving() || this.agent == null || ((this.agent.transform.position - this.agent.destination).magnitude < targetDistanceMax + 1f && this.agent.remainingDistance <= targetDistanceMax);
	}

	public bool CheckIsAtClickPosition(float targetDistanceMax)
	{
		return this.agent == null || Utils.Distance2D(this.agent.transform.position, this.GetCurrentSpot().GetTargetPosition()) <= targetDistanceMax;
	}

	public bool IsRunning()
	{
		// The threshold is the midpoint of walk and run speeds; for example, walk 2 and run 6 give
		// 4.
		return this.GetCurrentSpeed() > (this.walkSpeed + this.runSpeed) * 0.5f;
	}

	public AbstractSpot GetCurrentSpot()
	{
		return this.spot;
	}

	public void MoveTo(Vector3 destination, bool keepOnAngle, bool keepIsDown)
	{
		NavMeshHit navMeshHit;
		// Ignored without an agent or when no navmesh point exists. The destination is snapped to
		// the nearest navmesh point.
		if (this.agent != null && NavMesh.SamplePosition(destination, out navMeshHit, float.PositiveInfinity, NavMesh.AllAreas))
		{
			this.isMoving = true;
			this.inPause = false;
			// down is kept if already down on a non-ghost, if keepIsDown is set, or if keepOnAngle
			// is set while onAngle.
			this.down = ((this.down && !this.isGhost) || keepIsDown || (keepOnAngle && this.onAngle));
			if (!keepOnAngle)
			{
				this.onAngle = false;
			}
			this.pick = -1;
			this.forceDisabled = false;
			this.SetObtacle(false);
			// Clearing forceDisabled and calling SetObtacle(false) usually re-enables the agent.
			// When canBeObstacle is false, SetObtacle does nothing, so the enabled state is
			// checked before setting the destination.
			if (this.agent.enabled)
			{
				this.agent.destination = navMeshHit.position;
			}
			this.humanoidAnimator.StopAction();
		}
	}

	/// <summary>
	/// Teleports the agent to the nearest navmesh point, or to the raw position if none is found.
	/// The door mask is refreshed first so the agent uses the current maskArea. lookDirection.y
	/// maps to world Z. Nothing happens without an agent.
	/// </summary>
	public void ChangePosition(Vector3 newPosition, Vector2 lookDirection, bool resetAgent)
	{
		if (this.agent != null)
		{
			this.SetObtacle(false);
			this.RefreshDoorLayer();
			NavMeshHit navMeshHit;
			if (NavMesh.SamplePosition(newPosition, out navMeshHit, float.PositiveInfinity, NavMesh.AllAreas))
			{
				this.agent.Warp(navMeshHit.position);
			}
			else
			{
				this.agent.Warp(newPosition);
			}
			if (resetAgent)
			{
				this.ResetAgent();
			}
			this.forcePosition = false;
			this.agent.transform.LookAt(this.agent.transform.position + new Vector3(lookDirection.x, 0f, lookDirection.y));
			base.transform.localPosition = Vector3.zero;
			base.transform.localRotation = Quaternion.identity;
			this.onPortalArea = null;
			// Each particle system is stopped, cleared and replayed so no trail is left from the
			// old position.
			foreach (ParticleSystem particleSystem in this.particles)
			{
				particleSystem.Stop();
				particleSystem.Clear();
				particleSystem.Play();
			}
		}
	}

	public bool IsMoving()
	{
		if (this.agent == null)
		{
			// Agentless humanoids take their moving state from staticLeader, and count as not
			// moving without one.
			return (!(this.staticLeader == null)) && this.staticLeader.IsMoving();
		}
		return this.isMoving;
	}

	public bool NeedUpdatePosition()
	{
		return this.needUpdatePosition;
	}

	public bool NeedUpdateRotation()
	{
		return this.needUpdateRotation;
	}

	public bool NeedUpdatePositionRotation()
	{
		return this.needUpdatePosition || this.needUpdateRotation;
	}

	/// <summary>
	/// The visual's rotation is moved onto the agent and the local rotation is zeroed, so facing is
	/// kept with no easing pending. resetSpot swaps in a finished WalkSpot here without calling the
	/// old spot's Quit. The method ends by turning the humanoid into an obstacle when allowed.
	/// </summary>
	public void Stop(bool newOnAngle, bool newDown, bool resetSpot, bool resetVelocity)
	{
		this.isMoving = false;
		this.inPause = false;
		this.pick = -1;
		this.onAngle = newOnAngle;
		this.down = newDown;
		if (this.agent != null)
		{
			this.agent.transform.rotation = base.transform.rotation;
			base.transform.localRotation = Quaternion.identity;
			this.SetObtacle(false);
			if (this.agent.isOnNavMesh)
			{
				this.agent.ResetPath();
			}
			if (resetVelocity)
			{
				this.agent.velocity = Vector3.zero;
			}
			if (resetSpot)
			{
				this.spot = new WalkSpot(this.agent.transform.position, this, false, true);
				this.spot.ForceFinish(this);
			}
			this.SetObtacle(true);
		}
		this.walkBackTimeLeft = 0f;
		this.humanoidAnimator.StopActionsAnimation();
	}

	public void Stop(bool newOnAngle = false, bool newDown = false, bool resetSpot = false)
	{
		this.Stop(newOnAngle, newDown, resetSpot, true);
	}

	public void CompleteStop()
	{
	}

	public void Pause()
	{
		// inPause remembers whether it was moving, so Resume only restarts a move that was
		// actually interrupted.
		this.inPause = this.isMoving;
		this.isMoving = false;
		if (this.agent != null && this.agent.enabled)
		{
			this.agent.ResetPath();
			this.agent.velocity = Vector3.zero;
		}
	}

	public void Resume()
	{
		if (this.inPause)
		{
			// Heads back to the spot's target while keeping the on-angle and crouch state.
			this.MoveTo(this.spot.GetTargetPosition(), true, true);
		}
	}

	public float GetCurrentSpeed()
	{
		if (this.agent == null)
		{
			if (this.staticLeader == null)
			{
				return 0f;
			}
			return this.staticLeader.GetCurrentSpeed();
		}
		else if (this.needUpdatePosition)
		{
			if (this.IsMoving())
			{
				return this.onStartSpeed;
			}
			return this.onStopSpeed;
		}
		else
		{
			return this.agent.velocity.magnitude;
		}
	}

	public float GetCurrentUpDownWay()
	{
		if (this.IsMoving() && this.agent != null)
		{
			// A dead zone of 0.1 with full effect at 0.3 on the normalized vertical part. For
			// example, 0.2 gives 0.5, -0.2 gives -0.5, and -0.05 gives 0.
			float y = this.agent.velocity.normalized.y;
			if (y > 0f)
			{
				return Mathf.Clamp01((y - 0.1f) * 5f);
			}
			return -Mathf.Clamp01((-y - 0.1f) * 5f);
		}
		return 0f;
	}

	public void StartAction(HumanoidActionType actionType, HumanoidAnchor newActionAnchor, bool stayInPosition = false)
	{
		this.StartAnchor(newActionAnchor);
		this.humanoidAnimator.StartAction(actionType, stayInPosition);
	}

	/// <summary>
	/// The visual is reparented under the anchor transform. A null anchor or an anchor without a
	/// transform only clears actionAnchor. ForceY drops the local height to 0.
	/// </summary>
	public void StartAnchor(HumanoidAnchor newActionAnchor)
	{
		if (newActionAnchor == null || newActionAnchor.GetAnchorTransform() == null)
		{
			this.actionAnchor = null;
		}
		else
		{
			this.actionAnchor = newActionAnchor;
			base.transform.parent = this.actionAnchor.GetAnchorTransform();
			if (newActionAnchor.ForceY())
			{
				base.transform.localPosition = new Vector3(base.transform.localPosition.x, 0f, base.transform.localPosition.z);
			}
		}
	}

	public HumanoidAnchor GetAnchor()
	{
		return this.actionAnchor;
	}

	public bool HasAnchor()
	{
		return this.actionAnchor != null;
	}

	public void StartTalk(HumanoidTalkType iddleType, bool stayInPosition, SpeechUI talkSpeech)
	{
		this.humanoidAnimator.StartTalk(iddleType, stayInPosition, talkSpeech);
	}

	public void ForceStopAction()
	{
		this.pick = -1;
		if (this.actionAnchor != null)
		{
			this.actionAnchor.ForceStop();
			if (this.agent != null)
			{
				this.QuitAnchor();
			}
			else
			{
				this.humanoidAnimator.StopAction();
			}
		}
		else
		{
			this.humanoidAnimator.StopAction();
		}
		this.StopActionsAnimation();
	}

	/// <summary>
	/// Uses the agent directly. The agent is warped to wherever the visual ended up, sampled only
	/// within maskArea, and its destination is set to itself so it stays still. The spot becomes a
	/// finished WalkSpot. The previous spot's Quit runs last, after the replacement.
	/// </summary>
	public void QuitAnchor()
	{
		AbstractSpot previousSpot = this.spot;
		this.SetObtacle(false);
		NavMeshHit navMeshHit;
		if (NavMesh.SamplePosition(base.transform.position, out navMeshHit, float.PositiveInfinity, this.maskArea))
		{
			this.agent.Warp(navMeshHit.position);
		}
		else
		{
			this.agent.Warp(base.transform.position);
		}
		this.agent.ResetPath();
		this.agent.destination = this.agent.transform.position;
		this.spot = new WalkSpot(this.agent.transform.position, this, false, true);
		this.spot.ForceFinish(this);
		this.actionAnchor = null;
		base.transform.parent = this.agent.transform;
		this.SetObtacle(true);
		this.humanoidAnimator.StopAction();
		this.humanoidAnimator.StopActionsAnimation();
		if (previousSpot != null)
		{
			previousSpot.Quit(this);
		}
	}

	public void StartIddle(int iddleId, bool forceIddle)
	{
		this.humanoidAnimator.StartIddle(iddleId, forceIddle);
	}

	public bool IsOnAction()
	{
		// Also true while the current place is running an action, even if this humanoid's animator
		// is not.
		return this.humanoidAnimator.IsOnAction() || GameController.GetInstance().GetPlaceController().IsCurrentPlaceOnAction();
	}

	public bool IsOnTalk()
	{
		return this.humanoidAnimator.IsOnTalk();
	}

	public Vector3 GetSpeechAnchor()
	{
		return this.humanoidAnimator.lookPivot.position + this.speechAnchorOffset;
	}

	public void ResetDoorLayer()
	{
		if (this.agent != null)
		{
			// Resets the allowed areas to area 0 alone, dropping every door bit.
			this.maskArea = 1;
			if (this.agent.areaMask != this.maskArea)
			{
				this.agent.areaMask = this.maskArea;
			}
		}
	}

	public void AddDoorLayer(int doorLayerId)
	{
		if (this.agent != null && this.spot.GetSpotType(this) != SpotType.FOLLOW)
		{
			// doorLayerId is an area index; for example, 3 adds bit 8, turning mask 1 into 9.
			// Ignored while following, because Follow manages areaMask from the leader.
			this.maskArea |= 1 << doorLayerId;
			if (this.agent.areaMask != this.maskArea)
			{
				this.agent.areaMask = this.maskArea;
			}
		}
	}

	public void RemoveDoorLayer(int doorLayerId)
	{
		if (this.agent != null && this.spot.GetSpotType(this) != SpotType.FOLLOW)
		{
			this.maskArea &= ~(1 << doorLayerId);
			if (this.agent.areaMask != this.maskArea)
			{
				this.agent.areaMask = this.maskArea;
			}
		}
	}

	public bool IsOnAllowedDoorLayer()
	{
		// currentAreaMask is -1 when unknown, and -1 has all bits set, so the check then passes
		// for any positive maskArea.
		return (this.maskArea & this.currentAreaMask) > 0;
	}

	public void RefreshDoorLayer()
	{
		if (this.agent != null && this.agent.areaMask != this.maskArea)
		{
			this.agent.areaMask = this.maskArea;
		}
	}

	/// <summary>
	/// Direct velocity control. Off the navmesh it falls back to a WalkSpot at the current
	/// position; on it, any path is dropped so the path does not steer against the given velocity.
	/// Speeds below 0.01 count as not moving.
	/// </summary>
	public void UpdateVelocity(Vector3 newVelocity, Vector3 newDirection, float rotationSpeed)
	{
		if (this.agent != null)
		{
			this.isMoving = (newVelocity.magnitude >= 0.01f);
			this.inPause = false;
			if (!this.agent.isOnNavMesh)
			{
				this.ChangeSpot(new WalkSpot(base.transform.position, this, false, true), false);
			}
			else if (this.agent.hasPath)
			{
				this.ResetPath();
			}
			this.agent.velocity = newVelocity;
			if (newDirection.magnitude > 0.001f)
			{
				this.LerpRotation(Quaternion.LookRotation(newDirection, Vector3.up), rotationSpeed);
			}
		}
	}

	public void ResetPath()
	{
		if (this.agent != null && this.agent.isOnNavMesh)
		{
			this.agent.ResetPath();
		}
	}

	public void StartWalkBack(Vector3 direction, float distanceTargetMin)
	{
		this.SetObtacle(false);
		if (this.agent != null)
		{
			this.agent.ResetPath();
		}
		// Duration is the missing distance divided by speed; for example, min 3, a direction of
		// length 1 and speed 2 give 1 s. A result of zero or less makes UpdateWalkBack return
		// false straight away.
		this.walkBackTimeLeft = (distanceTargetMin - new Vector2(direction.x, direction.z).magnitude) / this.walkBackSpeed;
		this.UpdateWalkBack(direction);
	}

	public bool UpdateWalkBack(Vector3 direction)
	{
		if (this.agent != null && this.walkBackTimeLeft > 0f)
		{
			// Speed grows by walkBackAcceleration per call, not per second, and is capped at
			// walkBackSpeed; the direction is flattened to horizontal.
			this.agent.velocity = new Vector3(direction.x, 0f, direction.z).normalized * Mathf.Min(this.agent.velocity.magnitude + this.walkBackAcceleration, this.walkBackSpeed);
			this.walkBackTimeLeft -= Time.deltaTime;
			return true;
		}
		return false;
	}

	public void StopWalkBack()
	{
		this.walkBackTimeLeft = 0f;
		this.SetObtacle(true);
	}

	public bool IsWalkBack()
	{
		if (this.walkBackTimeLeft <= 0f)
		{
			// After the timer runs out, it still counts as walking back while horizontal velocity
			// points more than 90 away from facing.
			return this.agent != null && (this.agent.velocity.x != 0f || this.agent.velocity.z != 0f) && Utils.Angle2D(this.agent.velocity, base.transform.forward) > 90f;
		}
		return true;
	}

	public bool IsOnNavMesh(Vector3 destination)
	{
		if (this.agent == null)
		{
			return false;
		}
		NavMeshHit navMeshHit;
		// True only when the nearest point on the agent's current areas lies within 0.1 of the
		// given position.
		return NavMesh.SamplePosition(destination, out navMeshHit, float.PositiveInfinity, this.agent.areaMask) && (navMeshHit.position - destination).magnitude < 0.1f;
	}

	public bool IsOnAngle()
	{
		return this.onAngle;
	}

	public bool IsDown()
	{
		return this.down;
	}

	public void SetDown(bool newDown)
	{
		this.down = newDown;
	}

	public void SetOnAngle(bool newOnAngle)
	{
		this.onAngle = newOnAngle;
	}

	public Vector3 GetLookPosition(float maxSize)
	{
		if (this.down)
		{
			// Eye height above the animator's base is 0.6 when down and 1.6 otherwise, capped at
			// maxSize.
			return new Vector3(this.humanoidAnimator.lookPivot.position.x, this.humanoidAnimator.transform.position.y + Mathf.Min(0.6f, maxSize), this.humanoidAnimator.lookPivot.position.z);
		}
		return new Vector3(this.humanoidAnimator.lookPivot.position.x, this.humanoidAnimator.transform.position.y + Mathf.Min(1.6f, maxSize), this.humanoidAnimator.lookPivot.position.z);
	}

	public Vector3 GetLookDirection()
	{
		return new Vector3(this.humanoidAnimator.transform.forward.x, 0f, this.humanoidAnimator.transform.forward.z);
	}

	public Vector3 GetMovementDirection()
	{
		return this.lastMovementDirection;
	}

	public bool IsInAnimationTransition()
	{
		return this.humanoidAnimator.IsInTransition();
	}

	public void Pick(HumanoidPickType pickType)
	{
		this.pick = (int)pickType;
	}

	public bool IsPicking()
	{
		GameController instance = GameController.GetInstance();
		// pick is -1 when nothing is picked; a pick only counts while the journal and the
		// inventory are both closed.
		return this.pick >= 0 && instance.GetJournal().IsClosed() && instance.GetInventory().IsClosed();
	}

	public int GetPickType()
	{
		return this.pick;
	}

	public Vector3 GetAgentPosition()
	{
		if (this.agent == null)
		{
			return base.transform.position;
		}
		return this.agent.transform.position;
	}

	/// <summary>
	/// The agent and the obstacle are switched in opposite directions. The switch is skipped
	/// without an agent, when canBeObstacle is false, or while forceDisabled is set. During a cover
	/// zone, a request to become an obstacle enables the agent instead.
	/// </summary>
	public void SetObtacle(bool isObstacle)
	{
		if (this.agent != null && this.canBeObstacle && !this.forceDisabled)
		{
			if (isObstacle && !GameController.GetInstance().IsOnCoverZone())
			{
				this.agent.enabled = false;
				if (this.obstacle != null)
				{
					this.obstacle.enabled = true;
					this.obstacle.carving = false;
					return;
				}
			}
			else
			{
				if (this.obstacle != null)
				{
					this.obstacle.enabled = false;
				}
				this.agent.enabled = true;
			}
		}
	}

	public void EnableAgent(bool isEnableAgent)
	{
		if (this.agent != null)
		{
			this.agent.enabled = isEnableAgent;
			// forceDisabled blocks SetObtacle until MoveTo, Follow or ResetAgent clears it.
			this.forceDisabled = !isEnableAgent;
		}
	}

	public void SetCanBeObstacle(bool newCanBeObstacle)
	{
		this.canBeObstacle = newCanBeObstacle;
	}

	public void SetObtacleCarving(bool isCarving)
	{
		if (this.obstacle != null)
		{
			this.obstacle.carving = isCarving;
		}
	}

	public void RestartAnimator()
	{
		this.humanoidAnimator.Restart(this);
	}

	public void StopActionsAnimation()
	{
		this.humanoidAnimator.StopActionsAnimation();
	}

	public bool IsOnPortalArea()
	{
		return this.onPortalArea;
	}

	public int GetCurrentAreaMask()
	{
		return this.currentAreaMask;
	}

	public bool IsGhost()
	{
		return this.isGhost;
	}

	public HumanoidAnimator GetAnimator()
	{
		return this.humanoidAnimator;
	}

	public Vector3 GetDestination()
	{
		if (this.agent == null)
		{
			return base.transform.position;
		}
		return this.agent.destination;
	}

	public float GetDestinationDistance()
	{
		if (this.agent == null)
		{
			return 0f;
		}
		// PadSpot reports a fixed 1.
		if (this.spot.GetType().Equals(typeof(PadSpot)))
		{
			return 1f;
		}
		return Vector3.Distance(base.transform.position, this.agent.destination);
	}

	public void StartForcePosition(Vector3 forcedPosition, Vector3 forcedRotation)
	{
		// Saves the current pose for StopForcePosition. While the flag is set, Loop skips easing
		// and looking. ChangePosition and ResetAgent clear the flag without restoring the pose.
		this.forcePosition = true;
		this.previousPosition = base.transform.position;
		this.previousRotation = base.transform.rotation;
		base.transform.position = forcedPosition;
		base.transform.eulerAngles = forcedRotation;
	}

	public void StopForcePosition()
	{
		if (this.forcePosition)
		{
			this.forcePosition = false;
			base.transform.position = this.previousPosition;
			base.transform.rotation = this.previousRotation;
		}
	}

	public HumanoidAnimatorType GetAnimatorType()
	{
		HumanoidAnimatorType humanoidAnimatorType;
		if (this.spot == null)
		{
			humanoidAnimatorType = HumanoidAnimatorType.DEFAULT;
		}
		else
		{
			// The spot's type wins over the stored type unless it is DEFAULT. DEFAULT with
			// canCover inside a cover zone becomes STEALTH.
			humanoidAnimatorType = this.GetCurrentSpot().GetAnimatorType();
			if (humanoidAnimatorType == HumanoidAnimatorType.DEFAULT)
			{
				humanoidAnimatorType = this.animatorType;
			}
		}
		if (humanoidAnimatorType == HumanoidAnimatorType.DEFAULT && this.canCover && GameController.GetInstance().IsOnCoverZone())
		{
			return HumanoidAnimatorType.STEALTH;
		}
		return humanoidAnimatorType;
	}

	public void SetAnimatorType(HumanoidAnimatorType newAnimatorType)
	{
		// Loop overwrites animatorType with its argument on every call, so this only lasts until
		// the next Loop.
		this.animatorType = newAnimatorType;
	}

	public void ForceAnimatorType(HumanoidAnimatorType newAnimatorType)
	{
		this.animatorType = newAnimatorType;
		this.humanoidAnimator.RestartAnimatorType(this);
	}

	public void ForceSpeed(float newSpeed)
	{
		if (this.agent != null)
		{
			this.agent.speed = newSpeed;
		}
	}

	public float GetMaxSpeed()
	{
		if (this.agent == null)
		{
			return 0f;
		}
		return this.agent.speed;
	}

	public Vector3 GetVelocity()
	{
		if (this.agent == null)
		{
			return Vector3.zero;
		}
		return this.agent.velocity;
	}

	public void SetStaticLeader(HumanoidMove newStaticLeader)
	{
		// Agentless humanoids borrow IsMoving and GetCurrentSpeed from this leader.
		this.staticLeader = newStaticLeader;
	}

	public float angularSpeed;

	public float rotationSpeed;

	public float acceleration;

	public bool canAnticipateRotation;

	[Header("IDDLE")]
	public float iddleRotationSpeed;

	/// <summary>
	/// Speed used to ease the visual toward the agent while stopped; onStartSpeed is the same while
	/// moving. GetCurrentSpeed also reports both during catch-up.
	/// </summary>
	public float onStopSpeed;

	public float onStartSpeed;

	/// <summary>
	/// Half-width of the cone that a look target may drift within before re-aiming; it also scales
	/// GetLookRate.
	/// </summary>
	public float lookAngleMax;

	public bool lockRotation;

	[Header("WALK")]
	public float walkSpeed;

	/// <summary>
	/// Remaining distance, plus the spot's margin, below which UpdateRunWalk switches to walking.
	/// </summary>
	public float walkDistMax;

	public float walkBackSpeed;

	public float walkBackAcceleration;

	public bool walkOnPortal;

	[Header("RUN")]
	public bool canRun;

	public float runSpeed;

	/// <summary>
	/// Remaining distance above which UpdateRunWalk switches to running; between the two thresholds
	/// the mode is kept.
	/// </summary>
	public float runDistMin;

	/// <summary>
	/// Largest angle between the IsNearHugeTurn vectors that still counts as a sharp turn.
	/// </summary>
	public float hugeAngleMax;

	public float hugeAngleDistMax;

	[Header("COVER")]
	public bool canCover;

	public float coverIddleRotationSpeed;

	[Header("SPEECH")]
	public Vector3 speechAnchorOffset;

	[Header("AGENT")]
	public float farDestinationDistance;

	public float baseOffset;

	private NavMeshAgent agent;

	private HumanoidAnimator humanoidAnimator;

	private AbstractSpot spot;

	/// <summary>
	/// Tracks the mode last written to the agent. Walk and Run only write speeds when it changes.
	/// </summary>
	private bool run;

	/// <summary>
	/// Set on a spot swap so the next Loop skips one spot tick.
	/// </summary>
	private bool newSpot;

	private bool isMoving;

	private bool onAngle;

	private bool down;

	private bool needUpdatePosition;

	private bool needUpdateRotation;

	private bool inPause;

	private Vector3 lastMovementDirection;

	private Transform lookTarget;

	/// <summary>
	/// Picked type as an int, with -1 meaning none.
	/// </summary>
	private int pick;

	private HumanoidAnchor actionAnchor;

	private NavMeshObstacle obstacle;

	private float walkBackTimeLeft;

	private Portal onPortalArea;

	/// <summary>
	/// Area bits under the agent from the last sample, or -1 when unknown.
	/// </summary>
	private int currentAreaMask;

	private bool isGhost;

	private bool canBeObstacle;

	/// <summary>
	/// Set by EnableAgent(false), and stops SetObtacle from toggling the agent back on.
	/// </summary>
	private bool forceDisabled;

	private bool forcePosition;

	private Vector3 previousPosition;

	private Quaternion previousRotation;

	private int maskArea;

	private HumanoidAnimatorType animatorType;

	private HumanoidMove staticLeader;

	private ParticleSystem[] particles;
}

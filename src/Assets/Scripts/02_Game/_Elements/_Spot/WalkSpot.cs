/*
 * Sends a humanoid to a point, optionally ending in a cover pose (crouched against a surface or
 * pressed to a corner), or steers it toward a portal exit. The two constructors fill a
 * WalkSpotDefinition. One uses a bare position and can copy the humanoid's current pose. The other
 * uses a ray hit that the inputs controller analyses for a hide configuration. Both then run
 * SearchPortal, which may move the target to a door exit and drop the cover flags. Init issues the
 * MoveTo, Loop watches for arrival to stop, orient and set SUCCESS or FAILLED, and a short
 * interrupt timer limits when stick input may take over.
 */
using System;
using UnityEngine;

public class WalkSpot : AbstractSpot
{
	/// <summary>
	/// Plain data for one move: the destination, whether it ends crouched or on a corner, the
	/// surface normal and corner direction used for orientation, and any portal found at the
	/// destination.
	/// </summary>
	public class WalkSpotDefinition
	{
		public Vector3 targetPosition;
		public bool onAngle;
		public bool down;
		public Vector3 hideNormal;
		public Vector3 angleDirection;
		public Portal targetPortal;

		public WalkSpotDefinition(Vector3 newTargetPosition)
		{
			targetPosition = newTargetPosition;
			onAngle = false;
			down = false;
			hideNormal = Vector3.zero;
			angleDirection = Vector3.zero;
			targetPortal = null;
		}
	}

	/// <summary>
	/// Seconds after Init during which stick input alone cannot interrupt an unfinished, non-cover
	/// move.
	/// </summary>
	private const float INTERUPT_TIME = 0.7f;

	private SpotState spotState;
	private bool forceRun;
	private bool isCover;

	private WalkSpotDefinition param;
	private float interuptTimeleft;

	/// <summary>
	/// The humanoid may be null here; then only newForceRun decides running and no pose is copied.
	/// </summary>
	public WalkSpot(Vector3 newTargetPosition, HumanoidMove humanoid, bool newForceRun = false, bool keepDown = false)
	{
		if (humanoid == null)
		{
			forceRun = newForceRun;
		}
		else
		{
			AbstractSpot lastSpot = humanoid.GetCurrentSpot();
			if (lastSpot == null)
			{
				forceRun = newForceRun;
			}
			else
			{
				// Running carries over when the humanoid is already running, or when the previous
				// spot is still in progress and forced running, so a chained click does not slow
				// to a walk.
				forceRun = newForceRun || humanoid.IsRunning() || (lastSpot.GetSpotState() == SpotState.IN_PROGRESS && lastSpot.ForceRun());
			}
		}
		param = new WalkSpotDefinition(newTargetPosition);
		if (keepDown && humanoid != null)
		{
			// With keepDown the new move keeps the current crouch and corner pose instead of
			// standing up.
			param.down = humanoid.IsDown();
			param.onAngle = humanoid.IsOnAngle();
		}

		// A bare position has no hide configuration, so the cover cursor is hidden.
		GameController.GetInstance().targetCursor.Hide();

		SearchPortal();
	}

	/// <summary>
	/// Unlike the other constructor, humanoid must be non-null here; it is dereferenced at once.
	/// </summary>
	public WalkSpot(Vector3 newTargetPosition, RaycastHit targetRay, HumanoidMove humanoid, bool newForceRun)
	{
		AbstractSpot lastSpot = humanoid.GetCurrentSpot();
		if (lastSpot == null)
		{
			forceRun = newForceRun;
		}
		else
		{
			forceRun = newForceRun || humanoid.IsRunning() || (lastSpot.GetSpotState() == SpotState.IN_PROGRESS && lastSpot.ForceRun());
		}
		param = new WalkSpotDefinition(newTargetPosition);
		GameController gameController = GameController.GetInstance();

		bool detectOnlyAngle = !gameController.CanSearchHideSpot();
		gameController.GetInputsController().DetectHideConfiguration(targetRay, param, detectOnlyAngle);

		// Cover is dropped when the previous spot is exactly a FollowSpot (an exact type check, so
		// subclasses do not match), or when crouching is asked for while the player's humanoid is
		// not using the STEALTH animator, or when only corners could be detected.
		if (
			((lastSpot != null && lastSpot.GetType().Equals(typeof(FollowSpot))) ||
			(gameController.GetPlayerController().GetHumanoid().GetAnimatorType() != HumanoidAnimatorType.STEALTH && param.down)) ||
			detectOnlyAngle
			)
		{
			param.down = false;
			param.onAngle = false;
		}

		gameController.targetCursor.Show(param);
		// Computed after the flags are cleared above, so a cancelled cover is not reported.
		isCover = param.down || param.onAngle;

		SearchPortal();
	}

	private void SearchPortal()
	{
		GameController gameController = GameController.GetInstance();

		Place currentPlace = gameController.GetPlaceController().GetCurrentPlace();
		if (currentPlace != null)
		{
			// Only runs when a current place exists; otherwise the definition stays as built.
			param.targetPortal = currentPlace.SearchPortalTarget(param.targetPosition);
			if (param.targetPortal != null)
			{
				// A door state above zero, which GetCursorType treats as open, retargets the move
				// to the portal's exit. With a closed door or no door the clicked point is kept,
				// but the cover flags are still cleared and the cursor hidden.
				if (param.targetPortal.door != null && param.targetPortal.door.GetState() > 0)
				{
					param.targetPosition = param.targetPortal.GetExit(false);
				}

				param.down = false;
				param.onAngle = false;

				gameController.targetCursor.Hide();
			}
		}
	}

	public InteractiveCursorType GetCursorType()
	{
		// MOVE whenever there is no portal, no door, or the portal is fully hidden. Otherwise: an
		// open door gives PORTAL_OPEN, and a closed one gives PORTAL_CLOSED. Both fall back to
		// MOVE while the main menu is open, and a closed HIDE_IF_CLOSED portal also gives MOVE.
		if (param.targetPortal == null || param.targetPortal.door == null || param.targetPortal.hide == Portal.PortalHideType.HIDE)
		{
			return InteractiveCursorType.MOVE;
		}
		else
		{
			if (param.targetPortal.door.GetState() > 0)
			{
				if (GameController.GetInstance().GetUIController().mainMenu.IsOpen())
				{
					return InteractiveCursorType.MOVE;
				}
				return InteractiveCursorType.PORTAL_OPEN;
			}
			else if (param.targetPortal.hide == Portal.PortalHideType.HIDE_IF_CLOSED || GameController.GetInstance().GetUIController().mainMenu.IsOpen())
			{
				return InteractiveCursorType.MOVE;
			}
			else
			{
				return InteractiveCursorType.PORTAL_CLOSED;
			}
		}
	}

	public Vector3 GetTargetPosition()
	{
		return param.targetPosition;
	}

	public void ForceLook(HumanoidMove humanoid)
	{

	}

	public AbstractInteractive GetClosedPortailInteractive()
	{
		// Non-null only when the target portal has a door whose state is zero or below and an
		// interaction for the closed case.
		if (param.targetPortal == null || param.targetPortal.interactionIfClosed == null || param.targetPortal.door == null || param.targetPortal.door.GetState() > 0)
		{
			return null;
		}

		return param.targetPortal.interactionIfClosed;
    }

    #region AbstractSpot

    public void Init(HumanoidMove humanoid)
	{
		// Starts the move with the definition's pose flags and restarts the interrupt timer at
		// INTERUPT_TIME.
		humanoid.MoveTo(GetTargetPosition(), param.onAngle, param.down);
		spotState = SpotState.IN_PROGRESS;
		interuptTimeleft = INTERUPT_TIME;
	}

	public void Loop(HumanoidMove humanoid, bool onCinematic)
	{
		if (spotState == SpotState.IN_PROGRESS)
		{
			if (humanoid.IsMoving())
			{
				if (humanoid.IsAtDestination())
				{
					// Stopping with the pose flags lets the humanoid settle into cover on arrival.
					humanoid.Stop(param.onAngle, param.down);
					if (param.onAngle || param.down)
					{
						Vector3 lookAtTarget;
						if (!param.onAngle && param.down)
						{
							// The hide normal rotated 90 degrees in the XZ plane gives the wall's
							// direction, e.g. normal (1,0,0) yields (0,0,-1). It is flipped when
							// it points more than 90 degrees away from the movement direction, so
							// the humanoid keeps facing the way it was heading.
							lookAtTarget = new Vector3(param.hideNormal.z, 0.0f, -param.hideNormal.x);
							if (Utils.Angle2D(humanoid.GetMovementDirection(), lookAtTarget) > 90.0f)	
							{
								lookAtTarget = -lookAtTarget;
							}
						}
						else
						{
							lookAtTarget = param.angleDirection;
						}	
						// The corner or wall direction is nudged by a hundredth of the hide normal
						// before the humanoid turns toward it.
						Vector3 targetLook = lookAtTarget + param.hideNormal * 0.01f;
						humanoid.LookToward(targetLook);
					}
					spotState = SpotState.SUCCESS;
				}
				else if (param.down && Vector3.Distance(humanoid.transform.position, param.targetPosition) < 0.5f)
				{
					humanoid.SetDown(param.down);
				}
			}
			else
			{
				// Stopped at the destination without passing through the arrival branch above
				// counts as a failure. Stopped elsewhere leaves the spot in progress.
				if (humanoid.IsAtDestination())
				{
					spotState = SpotState.FAILLED;
				}
			}

			// Counts down only while in progress and stops once below zero, e.g. 0.7 drops by each
			// frame's delta until it goes negative.
			if(interuptTimeleft >= 0.0f)
			{
				interuptTimeleft -= Time.deltaTime;
			}
		}
	}

	public void PhysicLoop(HumanoidMove humanoid)
	{

	}

	public void UpdateDestination(HumanoidMove humanoid, Vector3 newDestination)
	{
		// Replaces the whole definition with a plain one. Cover flags, hide normal and portal are
		// lost, but isCover, the state and the interrupt timer are left as they were.
		param = new WalkSpotDefinition(newDestination);
		humanoid.MoveTo(newDestination, false, false);
	}

	public void Quit(HumanoidMove humanoid)
	{
		isCover = false;
	}

	public SpotType GetSpotType(HumanoidMove humanoid)
	{
		return SpotType.WALK;
	}

	public float GetDestinationDistanceMax(float defaultDistanceMax)
	{
		// Zero distance means a cover move must reach its exact point.
		if (param.onAngle || param.down)
		{
			return 0.0f;
		}

		return defaultDistanceMax;
	}

	public bool ForceWalk()
	{
		return false;
	}

	public bool ForceRun()
	{
		// Moves that end in cover always run.
		return forceRun || param.onAngle || param.down;
	}

	public bool ForceTargetPosition()
	{
		return false;
	}

	public SpotState GetSpotState()
	{
		return spotState;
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
		return spotState != SpotState.IN_PROGRESS;
	}

	public bool CanSwitchToStickMove(HumanoidMove humanoid)
	{
		if (isCover)
		{
			// A finished cover move still waits until the humanoid has finished rotating.
			return (IsFinish() && !humanoid.NeedUpdateRotation());
		}
		else if (IsFinish())
		{
			return true;
		}
		else
		{
			GameController gameController = GameController.GetInstance();
			// An unfinished move yields to stick control at once during an attack on the detection
			// halo. Otherwise it yields only after INTERUPT_TIME has run out and the stick points
			// more than 45 degrees away from where the humanoid faces.
			return (gameController.GetUIController().detectionHaloUI.IsOnAttack() || (interuptTimeleft <= 0.0f && Utils.Angle2D(humanoid.transform.forward, Utils.To3D(gameController.GetInputsController().GetStickDirection())) > 45.0f));
		}
	}

	public void ForceFinish(HumanoidMove humanoid)
	{
		// The state is set even if the humanoid had already stopped; a moving humanoid stops in
		// the requested pose.
		spotState = SpotState.SUCCESS;
		if (humanoid.IsMoving())
		{
			humanoid.Stop(param.onAngle, param.down);
		}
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
		return param.hideNormal;
	}

	public bool GoToDown()
	{
		return param.down;
	}

	public bool IsCover()
	{
		return isCover;
	}

    public void SetCover(bool newCover)
    {
        isCover = newCover;
    }

	public bool CanBeEscaped()
	{
		return true;
	}

	public InteractiveCursorType GetAimCursor()
	{
		return InteractiveCursorType.MOVE;
	}

	public HumanoidAnimatorType GetAnimatorType()
	{
		return HumanoidAnimatorType.DEFAULT;
	}

	public AbstractPadInteractiveBrowser GetRefreshedBrowser(AbstractPadInteractiveBrowser previousBrowser)
	{
		return null;
	}

	public Vector3 GetHumanoidDirection(HumanoidMove humanoid)
	{
		// The current velocity is used, so the reported direction follows the actual movement.
		return humanoid.GetVelocity();
	}

	public void ForceFinishMove()
	{

	}

	public WalkSpotDefinition GetWalkSpotParameters()
	{
		return param;
	}

	public bool IsFinishForTest()
	{
		return IsFinish();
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
		// The portal is exposed as the target only while the move is still running.
		if (IsFinish())
		{
			return null;
		}

		return GetWalkSpotParameters().targetPortal;
    }

    public AbstractPadUI GetUIBrowser()
    {
        return null;
    }

	public bool CanBeEchapOnPC()
	{
		return false;
	}
	#endregion
}

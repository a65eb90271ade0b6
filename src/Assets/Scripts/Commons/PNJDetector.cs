/*
 * Runs one NPC's detection of the player as a state machine that moves from WAIT to ALERT to
 * ATTACK, driven by sight, hearing and bumping into the player. Init must run before anything
 * reads the level, because it precomputes the reciprocals used there. Resume resets the runtime
 * state. Each PhysicLoop call then subtracts Time.deltaTime from a shared countdown until it
 * reaches zero and an attack starts. GetDetectionLevel reads the same countdown as a 0–1 value for
 * the UI. The Force methods, OnUncoverCollision and Catch change the state directly or set
 * one-shot flags that the next PhysicLoop consumes.
 */
using UnityEngine;

public class PNJDetector : ScriptableObject
{
    public enum DetectionType
    {
        ATTACK,
        ALERT,
        ALERT_LOOK
    }

	private enum PNJDetectorState {
		WAIT,
		ALERT,
		ATTACK,
		CATCH
	}

	public BlinkType blinkType;
	public bool hideUI;

	[Header("DETECTION")]
	public float lookAngleMax;
	public float lookDistMax;
	public float listenDistMax;
	public float maxSize;
	public bool canSkipAction;
	public bool skipCoverTest;
	public DetectionType detectionType;
	public HumanoidAnimatorType attackAnimation;

	[Header("THRESHOLDS")]
	public float alertTime;
	public float startCalmTime;
	public float calmFactor;

	[Header("THRESHOLDS COLLISION")]
	public float alertCollisionTime;
	public float startCollisionCalmTime;
	public float collisionCalmFactor;

	// Vars
	private float detectionLevelLeft;
	private float startCalmTimeLeft;
	private PNJDetectorState detectionState;
	private WalkSpot followSpot;
	/// <summary>
	/// Reciprocals of the alert times, so GetDetectionLevel can turn the seconds left into a
	/// fraction with one multiply.
	/// </summary>
	private float revertAlertTime;
	private float revertCollisionAlertTime;
	private bool forceSeePlayer;
	private bool onCollision;
	private bool useCollisionRate;

	public void Init() {
		revertAlertTime  = 1.0f/alertTime;
		// Zero or less disables collisions entirely in OnUncoverCollision, so 1 is only a fallback
		// here.
		if (alertCollisionTime > 0f) {
			revertCollisionAlertTime = 1.0f/alertCollisionTime;
		} else {
			revertCollisionAlertTime = 1.0f;
		}
	}

	public void Resume() {
		detectionState = PNJDetectorState.WAIT;
		// detectionLevelLeft is the number of seconds of detection left before an attack, and it
		// starts full.
		detectionLevelLeft = alertTime;
		startCalmTimeLeft = startCalmTime;
		followSpot = null;
		forceSeePlayer = false;
		onCollision = false;
		useCollisionRate = false;
	}

    /// <summary>
    /// forceRun is an output: it is set true in ATTACK and false in WAIT and ALERT, and is left
    /// untouched in CATCH.
    /// </summary>
    public void PhysicLoop(PNJ pnj, ref bool forceRun) {
		GameController gameController = GameController.GetInstance();
        HumanoidMove pnjMove = pnj.GetHumanoid();
        HumanoidMove player = gameController.GetPlayerController().GetHumanoid();
        Place currentPlace = gameController.GetPlaceController().GetCurrentPlace();

        if (currentPlace.CanCatchPlayer())
        {
            // Hearing range is measured between the two look positions, not between the
            // transforms.
            bool yell = Vector3.Distance(player.GetLookPosition(maxSize), pnjMove.GetLookPosition(maxSize)) <= listenDistMax;

            bool canSee = false;
            // In a place that can't cover, and without skipCoverTest, canSee stays false, so only
            // collisions can raise the alert.
            if (currentPlace.CanCover() || skipCoverTest)
            {
                // Within hearing range the angle limit is dropped (-1), so the NPC notices the
                // player behind it if the line of sight holds.
                if (forceSeePlayer)
                {
                    // Player noticed !
                    canSee = true;
                }
                else if (yell)
                {
                    // Player yell, but does the PNJ see it ?
                    canSee = maxSize == -1 || pnj.SeePlayer(-1, true, lookDistMax);
                }
                else
                {
                    // Does PNJ see player ?
                    canSee = pnj.SeePlayer(lookAngleMax, true, lookDistMax);
                }
            }
            // forceSeePlayer lasts for a single step.
            forceSeePlayer = false;

            // useCollisionRate latches, staying unchanged when neither stimulus is present, so
            // ALERT calms at the rate of its last cause.
            if (canSee)
            {
                useCollisionRate = false;
            }
            else if (onCollision)
            {
                useCollisionRate = true;
            }

            switch (detectionState)
			{
                case PNJDetectorState.WAIT:
                    // While busy with an action, the NPC ignores the player unless canSkipAction
                    // is set.
                    if (!pnjMove.IsOnAction() || canSkipAction)
                    {
                        if (canSee || onCollision)
                        {
                            // hmmm...
                            if (useCollisionRate) 
                            {
                                // A collision refills the countdown to alertCollisionTime on each
                                // step. With 0.5 and a 0.02 step, the countdown becomes 0.48 left.
                                detectionLevelLeft = alertCollisionTime;
                            }
                            detectionLevelLeft -= Time.deltaTime;

                            if (detectionLevelLeft <= 0)
                            {
                                // attack !
                                LaunchAttack(pnj, pnjMove, player);
                            }
                            else if (canSee)
                            {
                                // continue to see hmmm
                                detectionState = PNJDetectorState.ALERT;
                                startCalmTimeLeft = startCalmTime;
                            }
                            else
                            {
                                detectionState = PNJDetectorState.ALERT;
                                // A collision-only alert waits startCollisionCalmTime before
                                // calming down.
                                startCalmTimeLeft = startCollisionCalmTime;
                            }
                        }
                    }
					forceRun = false;
					break;
				
				case PNJDetectorState.ALERT:
                    if (canSee || onCollision)
					{
						detectionLevelLeft -= Time.deltaTime;
						// Any stimulus restarts the full calm delay, even one caused by a
						// collision.
						startCalmTimeLeft = startCalmTime;

						if (detectionLevelLeft <= 0)
						{
							// attack !
                            LaunchAttack(pnj, pnjMove, player);
						}
					}
					else
					{
						// Calming only starts once the delay expires. With alertTime 2, calmFactor
						// 0.5 and 1 second left, WAIT is reached after 2 more seconds.
						if (startCalmTimeLeft <= 0)
						{
                            if (useCollisionRate)
                            {
                                detectionLevelLeft += Time.deltaTime * collisionCalmFactor;
                                if (detectionLevelLeft >= alertCollisionTime)
                                {
                                    detectionState = PNJDetectorState.WAIT;
                                    // The countdown is refilled to alertTime, not to the collision
                                    // time, so the next WAIT starts from the sight rate.
                                    detectionLevelLeft = alertTime;
                                }
                            }
                            else
                            {
                                detectionLevelLeft += Time.deltaTime * calmFactor;
                                if (detectionLevelLeft >= alertTime)
                                {
                                    detectionState = PNJDetectorState.WAIT;
                                    detectionLevelLeft = alertTime;
                                }
                            }
						}
						else
						{
							startCalmTimeLeft -= Time.deltaTime;
						}
					}
					forceRun = false;
					break;
				
				case PNJDetectorState.ATTACK:
                    // The follow spot is refreshed with the player's current position on each
                    // step, so the chase tracks the player.
                    if (detectionType == DetectionType.ATTACK)
					{
						// continue to look at player
                        currentPlace.AddSpotToUpdate(pnjMove, player.transform.position, null);
					}
					forceRun = true;
					break;
			}
		}
		// Collision is a one-step flag, cleared even when the place can't catch the player.
		onCollision = false;
	}

    /// <summary>
    /// ATTACK chases a spot at the player's position at this moment. ALERT_LOOK stops the NPC and
    /// turns it to the player. ALERT only changes state and calls pnj.LaunchAttack.
    /// </summary>
    private void LaunchAttack(PNJ pnj, HumanoidMove pnjMove, HumanoidMove player) {
        detectionState = PNJDetectorState.ATTACK;
        if (detectionType == DetectionType.ATTACK)
		{
			pnj.ForceStopAll();
            followSpot = new WalkSpot(player.transform.position, pnjMove);
            pnjMove.ChangeSpot(followSpot);
        }
        else if (detectionType == DetectionType.ALERT_LOOK)
        {
            pnj.ForceStopAll();
			pnjMove.Stop(false, false, true, true);
            pnjMove.Look(player.transform);
        }
        pnj.LaunchAttack();
    }

    /// <summary>
    /// This has side effects: ATTACK calls LaunchPNJAttack on every query. ALERT and CATCH are
    /// clamped to 0.01–0.99, keeping 0 and 1 for WAIT and ATTACK. For example, alertTime 2 with 0.5
    /// left gives 1 - 0.5 × 0.5 = 0.75.
    /// </summary>
    public float GetDetectionLevel()
    {
        if (detectionState == PNJDetectorState.WAIT)
        {
            return 0;
        }
        else if (detectionState == PNJDetectorState.ATTACK)
        {
            GameController.GetInstance().LaunchPNJAttack();
            return 1;
        }
        else
        {
            float finalAlert;
            if (useCollisionRate)
            {
                finalAlert = 1 - detectionLevelLeft * revertCollisionAlertTime;
            }
            else
            {
                finalAlert = 1 - detectionLevelLeft * revertAlertTime;
            }

            if (finalAlert > 0)
            {
                GameController.GetInstance().GetUIController().detectionHaloUI.OnAlert();
            }
            return Mathf.Clamp(finalAlert, 0.01f, 0.99f);
        }
    }

	/// <summary>
	/// The calm delay is overwritten in any state, but only WAIT is promoted to ALERT.
	/// </summary>
	public void ForceAlert(float actionTimeMin) {
		startCalmTimeLeft = actionTimeMin;
		if (detectionState == PNJDetectorState.WAIT) {
			detectionState = PNJDetectorState.ALERT;
		}
	}

	/// <summary>
	/// CATCH has no case in PhysicLoop, so detection stops changing until Resume.
	/// </summary>
	public void Catch(HumanoidMove pnjMove) {
        pnjMove.ForceStopAction();
        pnjMove.ChangeSpot(new WalkSpot(GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position, pnjMove));
        detectionState = PNJDetectorState.CATCH;
	}

	public bool HasCaught () {
		return detectionState == PNJDetectorState.CATCH;
	}

    public bool IsOnAttack()
    {
        return detectionState == PNJDetectorState.ATTACK;
    }

    public void ForceDetectPlayer(PNJ pnj, HumanoidMove pnjMove, TargetInteractive target)
    {
        // A null target, or a target less than 90 degrees from the NPC's facing, triggers the
        // attack at once.
        if (target == null || Utils.Angle2D(pnjMove.transform.forward, target.transform.position - pnjMove.transform.position) < 90)
        {
            LaunchAttack(pnj, pnjMove, GameController.GetInstance().GetPlayerController().GetHumanoid());

            if (detectionState != PNJDetectorState.ATTACK)
            {
                detectionState = PNJDetectorState.ATTACK;
                GameController.GetInstance().LaunchPNJAttack();
            }
        }
    }

    public void ForceSeePlayer()
    {
        forceSeePlayer = true;
    }

    public void OnUncoverCollision(HumanoidMove pnjMove)
    {
		if (alertCollisionTime > 0f) {
			// The exact type must match, so subclasses of FollowSpot fall to the else branch. A
			// follower passes the hit to its leader and doesn't set onCollision.
			if (pnjMove.GetCurrentSpot ().GetType ().Equals (typeof(FollowSpot))) {
				((FollowSpot)pnjMove.GetCurrentSpot ()).GetLeader ().OnPlayerCollision ();
			} else {
				
				HumanoidMove player = GameController.GetInstance ().GetPlayerController ().GetHumanoid ();

				// The vector points from the NPC to the player, whatever its name says.
				Vector3 vPlayerToPNJ = (player.transform.position - pnjMove.transform.position);
				// The player gets a WalkBackSpot from that vector with 1.5 when standing still,
				// slower than 0.1, or facing more than 150 degrees away from it, which means
				// heading toward the NPC.
				if (!player.IsMoving () || player.GetCurrentSpeed () < 0.1f || Utils.Angle2D (vPlayerToPNJ, player.transform.forward) > 150) {
					player.ChangeSpot (new WalkBackSpot (vPlayerToPNJ, 1.5f));
				}
				onCollision = true;
			}
		}
    }
}

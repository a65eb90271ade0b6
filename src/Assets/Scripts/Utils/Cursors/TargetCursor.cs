/*
 * Places one marker mesh in the world to preview where the player character will take cover or
 * follow a non-player character, hiding all markers first on each call so at most one is visible
 * afterwards. Each Show overload records whether a marker of its own family was already visible
 * before hiding, and passes that to LerpPosition so a marker that stays up glides toward its new
 * spot instead of jumping. Hide clears every marker.
 */
using UnityEngine;

public class TargetCursor : MonoBehaviour
{
    public MeshRenderer coverCornerLeft;
    public MeshRenderer coverCornerRight;
    public MeshRenderer coverCornerDownLeft;
    public MeshRenderer coverCornerDownRight;
    public MeshRenderer coverDownLeft;
    public MeshRenderer coverDownRight;
    public MeshRenderer follow;
    public MeshRenderer followPatrol;
    public MeshRenderer followPatrolNoWeapon;
    /// <summary>
    /// Minimum ground-plane distance between the marker and the player character; cover spots
    /// closer than this show no marker.
    /// </summary>
    public float distanceMin;

    public void Hide()
    {
        coverCornerLeft.gameObject.SetActive(false);
        coverCornerRight.gameObject.SetActive(false);
        coverCornerDownLeft.gameObject.SetActive(false);
        coverCornerDownRight.gameObject.SetActive(false);
        coverDownLeft.gameObject.SetActive(false);
        coverDownRight.gameObject.SetActive(false);
        follow.gameObject.SetActive(false);
        followPatrol.gameObject.SetActive(false);
        followPatrolNoWeapon.gameObject.SetActive(false);
    }

    public void Show(WalkSpot.WalkSpotDefinition param)
    {
        // Only the cover markers count here, so switching from a follow marker to a cover marker
        // snaps instead of gliding.
        bool alreadyShown = (coverCornerLeft.gameObject.activeSelf || coverCornerRight.gameObject.activeSelf || coverCornerDownLeft.gameObject.activeSelf
            || coverCornerDownRight.gameObject.activeSelf || coverDownLeft.gameObject.activeSelf || coverDownRight.gameObject.activeSelf);
        Hide();

        transform.position = LerpPosition(param.targetPosition, alreadyShown);
        float distance = Utils.Distance2D(transform.position, GameController.GetInstance().GetPlayerController().GetHumanoid().transform.position);
        // Below this distance every marker stays hidden, since Hide has already run.
        if (distance >= distanceMin)
        {
            if (param.onAngle)
            {
                // The sign of the angle from the cover normal to the corner direction picks the
                // side: positive gives a left marker, otherwise a right one; down picks the low
                // variant.
                if (Utils.SignedAngle2D(param.hideNormal, param.angleDirection) > 0)
                {
                    if (param.down)
                    {
                        coverCornerDownLeft.gameObject.SetActive(true);
                    }
                    else
                    {
                        coverCornerLeft.gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (param.down)
                    {
                        coverCornerDownRight.gameObject.SetActive(true);
                    }
                    else
                    {
                        coverCornerRight.gameObject.SetActive(true);
                    }
                }
                transform.LookAt(transform.position + param.angleDirection);
            }
            else
            {
                // Without a corner, only low cover gets a marker; a spot that is neither on an
                // angle nor down leaves everything hidden.
                if (param.down)
                {
                    HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
                    // Rotates the normal a quarter turn in the ground plane, e.g. normal (1,0,0)
                    // gives (0,0,-1), a direction running along the cover.
                    Vector3 forward = new Vector3(param.hideNormal.z, 0, -param.hideNormal.x);
                    Vector3 humanoidDirection = param.targetPosition - humanoid.transform.position;
                    float angleHumanoidForwardAndHide = Utils.Angle2D(humanoidDirection, forward);
                    Vector3 humanoidXZVector = new Vector3(humanoidDirection.x, humanoidDirection.z);
                    // Flips that direction to point the way the player approaches the spot; if the
                    // player stands on the spot or approaches at exactly 90 degrees, the marker's
                    // current facing decides instead, which keeps it steady.
                    if (humanoidXZVector.magnitude > 0.001f && angleHumanoidForwardAndHide != 90)
                    {
                        if (angleHumanoidForwardAndHide > 90)
                        {
                            forward = -forward;
                        }
                    }
                    else
                    {
                        if (Utils.Angle2D(transform.forward, forward) > 90)
                        {
                            forward = -forward;
                        }
                    }
                    if (Utils.SignedAngle2D(param.hideNormal, forward) > 0)
                    {
                        coverDownLeft.gameObject.SetActive(true);
                    }
                    else
                    {
                        coverDownRight.gameObject.SetActive(true);
                    }
                    transform.LookAt(transform.position + forward);
                }
            }
        }
    }

    public void Show(PNJ leader)
    {
        HumanoidMove humanoid = GameController.GetInstance().GetPlayerController().GetHumanoid();
        AbstractSpot currentSpot = humanoid.GetCurrentSpot();
        bool alreadyShown = (follow.gameObject.activeSelf || followPatrol.gameObject.activeSelf || followPatrolNoWeapon.gameObject.activeSelf);
        Hide();
        // A marker shows only when the player is not already following this leader; the type check
        // is exact, so a subclass of FollowSpot counts as not following.
        if (!currentSpot.GetType().Equals(typeof(FollowSpot)) || !((FollowSpot)currentSpot).IsFollowing(leader))
        {
            HumanoidMove leaderHumanoid = leader.GetHumanoid();

			// Puts the marker behind the leader at its follower distance, facing the leader.
			transform.position = LerpPosition(leaderHumanoid.transform.position - (leaderHumanoid.transform.forward * leader.GetFollowerDistance()), alreadyShown);
            transform.LookAt(leaderHumanoid.transform.position);

            // A patrolling leader or a sword-carrying player gives the patrol marker, a prey
            // leader the plain follow marker, and anything else the no-weapon marker.
            if(leaderHumanoid.GetAnimatorType() == HumanoidAnimatorType.PATROL || humanoid.GetAnimatorType() == HumanoidAnimatorType.SWORD)
            {
                follow.gameObject.SetActive(false);
                followPatrol.gameObject.SetActive(true);
                followPatrolNoWeapon.gameObject.SetActive(false);
            }
            else if (leaderHumanoid.GetAnimatorType() == HumanoidAnimatorType.PREY)
            {
                follow.gameObject.SetActive(true);
                followPatrol.gameObject.SetActive(false);
                followPatrolNoWeapon.gameObject.SetActive(false);
            }
            else
            {
                follow.gameObject.SetActive(false);
                followPatrol.gameObject.SetActive(false);
                followPatrolNoWeapon.gameObject.SetActive(true);
            }
        }
        else
        {
            follow.gameObject.SetActive(false);
            followPatrol.gameObject.SetActive(false);
            followPatrolNoWeapon.gameObject.SetActive(false);
        }
    }

    private Vector3 LerpPosition(Vector3 targetPosition, bool isAlreadyShown)
    {
        // Smoothing applies only with the mouse controller, a marker already up, and a move over
        // 0.01 units; otherwise the marker snaps.
        if (GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE && isAlreadyShown && Vector3.Distance(transform.position, targetPosition) > 0.01f)
        {
            // Covers deltaTime*25 of the gap each frame, about 0.42 at 60 frames per second; Lerp
            // clamps this to 1, so below 25 frames per second it snaps.
            return Vector3.Lerp(transform.position, targetPosition, Time.deltaTime * 25);
        }
        else
        {
            return targetPosition;
        }
    }
}

/*
 * Turns a box collider into cover and picks one face of it to hide against. PreComputeInfo caches
 * the collider's world-space centre. For a given player position and direction, ComputeHideInfo
 * chooses the face from zHide and xHide. It then sets the hide normal, a point on that face
 * clamped to the player, and a corner point in the player's direction. CreateWalkSpot reads the
 * normal these calls leave behind.
 */
using UnityEngine;

public class HideFlag : AsbtractHideFlag
{
	public override void PreComputeInfo()
	{
		// Each centre component is scaled by the matching base.scale component and laid along the
		// transform's own axes, giving the centre in world space.
		this.centerPosition = base.boxCollider.transform.position + base.boxCollider.transform.right * base.boxCollider.center.x * base.scale.x + base.boxCollider.transform.up * base.boxCollider.center.y * base.scale.y + base.boxCollider.transform.forward * base.boxCollider.center.z * base.scale.z;
	}

	public override void ComputeHideInfo(Vector3 playerPosition, Vector3 playerDirection)
	{
		// These are the results kept when there is no collider or both ways are OFF. In that case
		// the normal stays zero and dist stays float.MaxValue.
		this.hidePosition = base.transform.position;
		this.hideAnglePosition = this.hidePosition;
		this.hitHideNormal = Vector3.zero;
		this.dist = float.MaxValue;
		if (base.boxCollider != null)
		{
			// zHide wins over xHide. A zHide of ON selects the forward face and BACK the back
			// face; only when zHide is OFF does xHide pick the right face (ON) or the left face
			// (BACK).
			HideFlag.HideFlagWay hideFlagWay = this.zHide;
			if (hideFlagWay != HideFlag.HideFlagWay.ON)
			{
				if (hideFlagWay != HideFlag.HideFlagWay.BACK)
				{
					if (this.xHide != HideFlag.HideFlagWay.ON)
					{
						if (this.xHide == HideFlag.HideFlagWay.BACK)
						{
							this.ComputeLeftHideInfo(playerPosition, playerDirection);
						}
					}
					else
					{
						this.ComputeRightHideInfo(playerPosition, playerDirection);
					}
				}
				else
				{
					this.ComputeBackHideInfo(playerPosition, playerDirection);
				}
			}
			else
			{
				this.ComputeForwardHideInfo(playerPosition, playerDirection);
			}
		}
	}

	private void ComputeForwardHideInfo(Vector3 playerPosition, Vector3 playerDirection)
	{
		// offsetMax is half the face's length along its tangent, inset by 0.01. For size.x 2 and
		// scale.x 1.5 it is 2 × 1.5 × 0.5 − 0.01 = 1.49. The hide point starts at the face centre,
		// half the scaled depth out along the normal.
		float offsetMax = base.boxCollider.size.x * base.scale.x * 0.5f - 0.01f;
		this.hitHideNormal = base.transform.forward;
		this.hidePosition = this.centerPosition + this.hitHideNormal * base.boxCollider.size.z * base.scale.z * 0.5f;
		this.ClampWithPlayerPosition(playerPosition, playerDirection, offsetMax);
		this.ComputeDist(playerPosition);
	}

	private void ComputeBackHideInfo(Vector3 playerPosition, Vector3 playerDirection)
	{
		float offsetMax = base.boxCollider.size.x * base.scale.x * 0.5f - 0.01f;
		this.hitHideNormal = -base.transform.forward;
		this.hidePosition = this.centerPosition + this.hitHideNormal * base.boxCollider.size.z * base.scale.z * 0.5f;
		this.ClampWithPlayerPosition(playerPosition, playerDirection, offsetMax);
		this.ComputeDist(playerPosition);
	}

	private void ComputeRightHideInfo(Vector3 playerPosition, Vector3 playerDirection)
	{
		float offsetMax = base.boxCollider.size.z * base.scale.z * 0.5f - 0.01f;
		this.hitHideNormal = base.transform.right;
		this.hidePosition = this.centerPosition + this.hitHideNormal * base.boxCollider.size.x * base.scale.x * 0.5f;
		this.ClampWithPlayerPosition(playerPosition, playerDirection, offsetMax);
		this.ComputeDist(playerPosition);
	}

	private void ComputeLeftHideInfo(Vector3 playerPosition, Vector3 playerDirection)
	{
		float offsetMax = base.boxCollider.size.z * base.scale.z * 0.5f - 0.01f;
		this.hitHideNormal = -base.transform.right;
		this.hidePosition = this.centerPosition + this.hitHideNormal * base.boxCollider.size.x * base.scale.x * 0.5f;
		this.ClampWithPlayerPosition(playerPosition, playerDirection, offsetMax);
		this.ComputeDist(playerPosition);
	}

	private void ClampWithPlayerPosition(Vector3 playerPosition, Vector3 playerDirection, float offsetMax)
	{
		// A normal whose world-z part exceeds 0.1 has the player's x clamped; otherwise the
		// player's z is clamped. For example, with the face centre at x 3, offsetMax 1.49 and the
		// player at x 5, the hide point gets x 4.49.
		if (Mathf.Abs(this.hitHideNormal.z) > 0.1f)
		{
			Vector3 clampedPosition = new Vector3(Mathf.Clamp(playerPosition.x, this.hidePosition.x - offsetMax, this.hidePosition.x + offsetMax), this.hidePosition.y, this.hidePosition.z);
			// The corner equals the clamped point when the player's direction along that axis is
			// under 0.1. Otherwise it is the face end in the direction of travel, measured from
			// the unclamped centre, which is why hidePosition is overwritten only afterwards.
			if (Mathf.Abs(playerDirection.x) < 0.1f)
			{
				this.hideAnglePosition = clampedPosition;
			}
			else if (playerDirection.x < 0f)
			{
				this.hideAnglePosition = new Vector3(this.hidePosition.x - offsetMax, this.hidePosition.y, this.hidePosition.z);
			}
			else
			{
				this.hideAnglePosition = new Vector3(this.hidePosition.x + offsetMax, this.hidePosition.y, this.hidePosition.z);
			}
			this.hidePosition = clampedPosition;
		}
		else
		{
			Vector3 clampedPosition = new Vector3(this.hidePosition.x, this.hidePosition.y, Mathf.Clamp(playerPosition.z, this.hidePosition.z - offsetMax, this.hidePosition.z + offsetMax));
			if (Mathf.Abs(playerDirection.z) < 0.1f)
			{
				this.hideAnglePosition = clampedPosition;
			}
			else if (playerDirection.z < 0f)
			{
				this.hideAnglePosition = new Vector3(this.hidePosition.x, this.hidePosition.y, this.hidePosition.z - offsetMax);
			}
			else
			{
				this.hideAnglePosition = new Vector3(this.hidePosition.x, this.hidePosition.y, this.hidePosition.z + offsetMax);
			}
			this.hidePosition = clampedPosition;
		}
	}

	public override WalkSpot CreateWalkSpot(RaycastHit targetRay, HumanoidMove humanoid)
	{
		WalkSpot walkSpot = new WalkSpot(targetRay.point, targetRay, humanoid, true);
		WalkSpot.WalkSpotDefinition walkSpotParameters = walkSpot.GetWalkSpotParameters();
		// Only a spot that is neither on an angle nor already down becomes low cover against the
		// chosen face and is shown on the target cursor; other spots are returned unchanged.
		if (!walkSpotParameters.onAngle && !walkSpotParameters.down)
		{
			walkSpotParameters.down = true;
			walkSpotParameters.hideNormal = this.hitHideNormal;
			walkSpot.SetCover(true);
			GameController.GetInstance().targetCursor.Show(walkSpotParameters);
		}
		return walkSpot;
	}

	public override bool IsStatic()
	{
		return false;
	}

	public override bool AutoHide(HumanoidMove humanoid, WalkSpot.WalkSpotDefinition newSpotInfos, Vector2 direction, float force)
	{
		// True only when all of these hold: the humanoid is not already on an angle; the new spot
		// is on an angle and lies under 0.4 away in 2D; the input is within 90° of the humanoid's
		// facing (with zero force) or of the spot's angle direction; and the humanoid is within
		// 90° of the hide normal as seen from the hide angle position.
		return !humanoid.IsOnAngle() && newSpotInfos.onAngle && Utils.Distance2D(humanoid.transform.position, newSpotInfos.targetPosition) < 0.4f && ((force == 0f && Utils.Angle2D(humanoid.transform.forward, direction) <= 90f) || Utils.Angle2D(newSpotInfos.angleDirection, direction) <= 90f) && Utils.Angle2D(newSpotInfos.hideNormal, humanoid.transform.position - this.GetHideAnglePosition()) <= 90f;
	}

	public HideFlag.HideFlagWay xHide;

	public bool yHide;

	public HideFlag.HideFlagWay zHide;

	private Vector3 centerPosition;

	public enum HideFlagWay
	{
		ON,
		BACK,
		OFF
	}
}

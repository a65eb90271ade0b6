/*
 * Gives a fixed hide point with a configured normal and cover style. PreComputeInfo places the
 * point and picks the normal; ComputeHideInfo repeats that only when alwaysRefresh is set.
 * CreateWalkSpot stamps the configured target, down, onAngle and angle direction onto the walk
 * spot.
 */
using UnityEngine;

public class HideStaticFlag : AsbtractHideFlag
{
	public override void PreComputeInfo()
	{
		// The offset is applied along the transform's right, up and forward axes with no scaling.
		// The angle position is the same point.
		this.hidePosition = base.transform.position + base.transform.right * this.offset.x + base.transform.up * this.offset.y + base.transform.forward * this.offset.z;
		this.hideAnglePosition = this.hidePosition;
		switch (this.hideNormal)
		{
		case HideStaticFlag.HideStaticFlagWay.RIGHT:
			this.hitHideNormal = base.transform.right;
			break;
		case HideStaticFlag.HideStaticFlagWay.LEFT:
			this.hitHideNormal = -base.transform.right;
			break;
		case HideStaticFlag.HideStaticFlagWay.FORWARD:
			this.hitHideNormal = base.transform.forward;
			break;
		// BACKWARD falls to the default branch and gets the backward normal.
		default:
			this.hitHideNormal = -base.transform.forward;
			break;
		}
	}

	public override void ComputeHideInfo(Vector3 playerPosition, Vector3 playerDirection)
	{
		if (this.alwaysRefresh)
		{
			this.PreComputeInfo();
		}
		this.ComputeDist(playerPosition);
	}

	public override WalkSpot CreateWalkSpot(RaycastHit targetRay, HumanoidMove humanoid)
	{
		WalkSpot walkSpot = new WalkSpot(targetRay.point, targetRay, humanoid, true);
		WalkSpot.WalkSpotDefinition walkSpotParameters = walkSpot.GetWalkSpotParameters();
		walkSpotParameters.targetPosition = this.hideAnglePosition;
		walkSpotParameters.down = this.down;
		walkSpotParameters.onAngle = this.onAngle;
		// Cover is set when the flag is down, on an angle, or both. The angle direction is written
		// only for an angle spot, while the cursor is shown in every case.
		walkSpot.SetCover(this.down || this.onAngle);
		if (this.onAngle)
		{
			switch (this.angleDirection)
			{
			case HideStaticFlag.HideStaticFlagWay.RIGHT:
				walkSpotParameters.angleDirection = base.transform.right;
				break;
			case HideStaticFlag.HideStaticFlagWay.LEFT:
				walkSpotParameters.angleDirection = -base.transform.right;
				break;
			case HideStaticFlag.HideStaticFlagWay.FORWARD:
				walkSpotParameters.angleDirection = base.transform.forward;
				break;
			default:
				walkSpotParameters.angleDirection = -base.transform.forward;
				break;
			}
		}
		GameController.GetInstance().targetCursor.Show(walkSpotParameters);
		return walkSpot;
	}

	public override bool IsStatic()
	{
		return true;
	}

	public override bool AutoHide(HumanoidMove humanoid, WalkSpot.WalkSpotDefinition newSpotInfos, Vector2 direction, float force)
	{
		return false;
	}

	public HideStaticFlag.HideStaticFlagWay hideNormal;

	public bool down;

	public bool onAngle;

	public HideStaticFlag.HideStaticFlagWay angleDirection;

	public Vector3 offset;

	public bool alwaysRefresh;

	public enum HideStaticFlagWay
	{
		LEFT,
		RIGHT,
		FORWARD,
		BACKWARD
	}
}

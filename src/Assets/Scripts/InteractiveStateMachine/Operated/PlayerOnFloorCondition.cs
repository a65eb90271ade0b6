/*
 * Reads 1 when the player's current area mask equals the single-bit mask of any listed door id,
 * and 0 otherwise.
 */
using UnityEngine;

public class PlayerOnFloorCondition : AbstractOperated
{
	public int[] doors; //the int is the id of DoorId it's same as bitmask

	public override void Init ()
	{
	}

	public override void Resume ()
	{
	}

	public override void Loop ()
	{
	}

	public override void LateLoop ()
	{
	}

	public override void PhysicLoop ()
	{
	}

	public override bool IsOnAction ()
	{
		return false;
	}

	public override bool IsCinematic ()
	{
		return false;
	}

	public void ForceState (int newState)
	{
	}

	public override int GetState ()
	{
		int l_playerMask = GameController.GetInstance ().GetPlayerController ().GetHumanoid ().GetCurrentAreaMask ();

		// The test is exact equality: door id 3 gives 8, which matches a player mask of 8 but not
		// 12, where a second bit is also set.
		foreach (int i_doorId in this.doors)
			if (1 << i_doorId == l_playerMask)
				return 1;
		return 0;
	}

	public override int GetNbState ()
	{
		return 2;
	}

	public override bool IsOnAnimation ()
	{
		return this.IsOnAction ();
	}
}

/*
 * Keeps a character's footstep switches matched to its movement and floor, and posts the footstep
 * events. Init must run first. It stores the target object and pushes Walk and Stone, so the
 * cached values match the engine. UpdateSwitches then sets each switch only when its value
 * changes, and PlaySound posts one event from the inspector list.
 */
using System;
using UnityEngine;

[Serializable]
public class FootStepSound
{
	/// <summary>
	/// PlaySound picks one by footStepId; ids outside the array are clamped to its ends.
	/// </summary>
	public string[] footStepSoundEvents;

	private GameObject gameObject;

	private float lastFootStepTime;

	private const string STATE_SWITCH = "FS_State";

	private const string STATE_SWITCH_WALK = "Walk";

	private const string STATE_SWITCH_RUN = "Run";

	private const string STATE_SWITCH_WALK_COVER = "Crouch";

	private const string STATE_SWITCH_RUN_COVER = "Crouch_Fast";

	private const string STATE_MATERIAL = "Material";

	private const string STATE_MATERIAL_STONE = "Stone";

	private const string STATE_MATERIAL_STONE_STAIRS = "Stone_stairs";

	private const string STATE_MATERIAL_STONE_MOIST = "Stone_moist";

	private const string STATE_MATERIAL_STONE_ROCKY = "Stone_rocky";

	private const string STATE_MATERIAL_GRASS = "Grass";

	private const string STATE_MATERIAL_CARPET = "Carpet";

	private const string STATE_MATERIAL_WOOD = "Wood";

	private const string STATE_MATERIAL_METAL = "Metal_stairs";

	private string state;

	private string material;

	public void Init(GameObject newGameObject)
	{
		this.gameObject = newGameObject;
		this.lastFootStepTime = Time.time;
		this.state = STATE_SWITCH_WALK;
		this.material = STATE_MATERIAL_STONE;
		SoundUtils.SetSwitch(STATE_SWITCH, this.state, this.gameObject);
		SoundUtils.SetSwitch(STATE_MATERIAL, this.material, this.gameObject);
	}

	public void UpdateSwitches(HumanoidMove humanoid)
	{
		string moveSwitch;
		// Running and being down combine into four values: down and running gives Crouch_Fast, and
		// down alone gives Crouch.
		if (humanoid.IsRunning())
		{
			if (humanoid.IsDown())
			{
				moveSwitch = STATE_SWITCH_RUN_COVER;
			}
			else
			{
				moveSwitch = STATE_SWITCH_RUN;
			}
		}
		else if (humanoid.IsDown())
		{
			moveSwitch = STATE_SWITCH_WALK_COVER;
		}
		else
		{
			moveSwitch = STATE_SWITCH_WALK;
		}
		// Comparing against the cached value avoids setting the same switch on every update.
		if (!moveSwitch.Equals(this.state))
		{
			this.state = moveSwitch;
			SoundUtils.SetSwitch(STATE_SWITCH, this.state, this.gameObject);
		}
		string materialSwitch;
		switch (GameController.GetInstance().GetPlaceController().GetCurrentPlace().GetPlaceFloorSound(humanoid))
		{
		case FloorSoundType.STONE_MOIST:
			materialSwitch = STATE_MATERIAL_STONE_MOIST;
			break;
		case FloorSoundType.STONE_ROCKY:
			materialSwitch = STATE_MATERIAL_STONE_ROCKY;
			break;
		case FloorSoundType.GRASS:
			materialSwitch = STATE_MATERIAL_GRASS;
			break;
		case FloorSoundType.CARPET:
			materialSwitch = STATE_MATERIAL_CARPET;
			break;
		case FloorSoundType.WOOD:
			materialSwitch = STATE_MATERIAL_WOOD;
			break;
		case FloorSoundType.METAL:
			materialSwitch = STATE_MATERIAL_METAL;
			break;
		default:
			// Any other floor type falls back to stone, using the stairs variant whenever the
			// vertical direction is nonzero.
			if (humanoid.GetCurrentUpDownWay() != 0f)
			{
				materialSwitch = STATE_MATERIAL_STONE_STAIRS;
			}
			else
			{
				materialSwitch = STATE_MATERIAL_STONE;
			}
			break;
		}
		if (!materialSwitch.Equals(this.material))
		{
			this.material = materialSwitch;
			SoundUtils.SetSwitch(STATE_MATERIAL, this.material, this.gameObject);
		}
	}

	public void PlaySound(int footStepId, bool forceOnZoom)
	{
		float time = Time.time;
		// A call within 0.01 s of the previous one is dropped, so two step events that land
		// together post one sound.
		if (Mathf.Abs(this.lastFootStepTime - time) > 0.01f)
		{
			// Steps are muted during a close zoom unless forceOnZoom is set; the time is still
			// recorded when muted.
			if (forceOnZoom || !GameController.GetInstance().uiController.closeZoomUI.IsOnZoom())
			{
				// Example: with three events, footStepId 5 plays index 2 and -1 plays index 0.
				SoundUtils.PostEvent(this.footStepSoundEvents[Mathf.Clamp(footStepId, 0, this.footStepSoundEvents.Length - 1)], this.gameObject);
			}
			this.lastFootStepTime = time;
		}
	}
}

using System;
using UnityEngine;

[Serializable]
public class FootStepSound
{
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
		this.state = "Walk";
		this.material = "Stone";
		SoundUtils.SetSwitch("FS_State", this.state, this.gameObject);
		SoundUtils.SetSwitch("Material", this.material, this.gameObject);
	}

	public void UpdateSwitches(HumanoidMove humanoid)
	{
		string text;
		if (humanoid.IsRunning())
		{
			if (humanoid.IsDown())
			{
				text = "Crouch_Fast";
			}
			else
			{
				text = "Run";
			}
		}
		else if (humanoid.IsDown())
		{
			text = "Crouch";
		}
		else
		{
			text = "Walk";
		}
		if (!text.Equals(this.state))
		{
			this.state = text;
			SoundUtils.SetSwitch("FS_State", this.state, this.gameObject);
		}
		string text2;
		switch (GameController.GetInstance().GetPlaceController().GetCurrentPlace().GetPlaceFloorSound(humanoid))
		{
		case FloorSoundType.STONE_MOIST:
			text2 = "Stone_moist";
			break;
		case FloorSoundType.STONE_ROCKY:
			text2 = "Stone_rocky";
			break;
		case FloorSoundType.GRASS:
			text2 = "Grass";
			break;
		case FloorSoundType.CARPET:
			text2 = "Carpet";
			break;
		case FloorSoundType.WOOD:
			text2 = "Wood";
			break;
		case FloorSoundType.METAL:
			text2 = "Metal_stairs";
			break;
		default:
			if (humanoid.GetCurrentUpDownWay() != 0f)
			{
				text2 = "Stone_stairs";
			}
			else
			{
				text2 = "Stone";
			}
			break;
		}
		if (!text2.Equals(this.material))
		{
			this.material = text2;
			SoundUtils.SetSwitch("Material", this.material, this.gameObject);
		}
	}

	public void PlaySound(int footStepId, bool forceOnZoom)
	{
		float time = Time.time;
		if (Mathf.Abs(this.lastFootStepTime - time) > 0.01f)
		{
			if (forceOnZoom || !GameController.GetInstance().uiController.closeZoomUI.IsOnZoom())
			{
				SoundUtils.PostEvent(this.footStepSoundEvents[Mathf.Clamp(footStepId, 0, this.footStepSoundEvents.Length - 1)], this.gameObject);
			}
			this.lastFootStepTime = time;
		}
	}
}

/*
 * Static wrappers over AkSoundEngine that skip the call when the target GameObject is null or the
 * name is blank after trimming. Names must not be null, because Trim is called on them.
 */
using System;
using UnityEngine;

public class SoundUtils
{
	public static void PostEvent(string eventName, GameObject soundObject)
	{
		if (soundObject != null && !eventName.Trim().Equals(string.Empty))
		{
			AkSoundEngine.PostEvent(eventName, soundObject);
		}
	}

	public static void RegisterGameObj(GameObject soundObject)
	{
		if (soundObject != null)
		{
			AkSoundEngine.RegisterGameObj(soundObject);
		}
	}

	public static void UnregisterGameObj(GameObject soundObject)
	{
		if (soundObject != null)
		{
			AkSoundEngine.UnregisterGameObj(soundObject);
		}
	}

	public static void SetRTPCValue(string rtpcName, float value, GameObject soundObject)
	{
		if (soundObject != null && !rtpcName.Trim().Equals(string.Empty))
		{
			AkSoundEngine.SetRTPCValue(rtpcName, value, soundObject);
		}
	}

	/// <summary>
	/// No game object is passed, so the RTPC value applies globally.
	/// </summary>
	public static void SetGlobalRTPCValue(string rtpcName, float value)
	{
		if (!rtpcName.Trim().Equals(string.Empty))
		{
			AkSoundEngine.SetRTPCValue(rtpcName, value);
		}
	}

	public static void SetState(string stateName, string stateValue)
	{
		// Only the group name is checked; stateValue is passed through unchanged.
		if (!stateName.Trim().Equals(string.Empty))
		{
			AkSoundEngine.SetState(stateName, stateValue);
		}
	}

	public static void SetSwitch(string switchName, string switchValue, GameObject soundObject)
	{
		if (soundObject != null && !switchName.Trim().Equals(string.Empty))
		{
			AkSoundEngine.SetSwitch(switchName, switchValue, soundObject);
		}
	}

	/// <summary>
	/// Posts a trigger, not an event, with the same guards as PostEvent.
	/// </summary>
	public static void PostTrigger(string eventName, GameObject soundObject)
	{
		if (soundObject != null && !eventName.Trim().Equals(string.Empty))
		{
			AkSoundEngine.PostTrigger(eventName, soundObject);
		}
	}
}

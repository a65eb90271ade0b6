// Stand-in for the Wwise sound engine: no audio, it keeps what it is told so that it can be read back.
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
	public static readonly List<GameObject> registeredObjects = new List<GameObject>();
	/// <summary>The events and the triggers posted, in order, with the game object they were posted on.</summary>
	public static readonly List<(string name, GameObject gameObject)> postedEvents = new List<(string, GameObject)>();
	public static readonly List<(string name, GameObject gameObject)> postedTriggers = new List<(string, GameObject)>();
	/// <summary>The last value of each RTPC on each game object; a global RTPC is kept with a null game object.</summary>
	public static readonly Dictionary<(string name, GameObject gameObject), float> rtpcValues = new Dictionary<(string, GameObject), float>();
	public static readonly Dictionary<string, string> states = new Dictionary<string, string>();
	public static readonly Dictionary<(string name, GameObject gameObject), string> switches = new Dictionary<(string, GameObject), string>();

	public static void RegisterGameObj(GameObject gameObject)
	{
		if (!registeredObjects.Contains(gameObject))
		{
			registeredObjects.Add(gameObject);
		}
	}

	public static void UnregisterGameObj(GameObject gameObject)
	{
		registeredObjects.Remove(gameObject);
	}

	public static void PostEvent(string eventName, GameObject gameObject)
	{
		postedEvents.Add((eventName, gameObject));
	}

	public static void PostTrigger(string triggerName, GameObject gameObject)
	{
		postedTriggers.Add((triggerName, gameObject));
	}

	public static void SetRTPCValue(string rtpcName, float value, GameObject gameObject = null)
	{
		rtpcValues[(rtpcName, gameObject)] = value;
	}

	public static void SetState(string stateGroup, string state)
	{
		states[stateGroup] = state;
	}

	public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject)
	{
		switches[(switchGroup, gameObject)] = switchState;
	}
}

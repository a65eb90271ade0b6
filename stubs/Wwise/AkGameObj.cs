// Stand-in for the Wwise sound engine: AkGameObj, the component that registers its game object to the sound engine.
using UnityEngine;

public class AkGameObj : MonoBehaviour
{
	public bool isEnvironmentAware = true;

	private void Awake()
	{
		AkSoundEngine.RegisterGameObj(gameObject);
	}

	private void OnDestroy()
	{
		AkSoundEngine.UnregisterGameObj(gameObject);
	}
}

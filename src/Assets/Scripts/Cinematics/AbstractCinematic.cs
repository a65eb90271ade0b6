/*
 * Base for cinematics: subclasses run numbered steps, and PlaySound plays the global sound event
 * at an index, skipping out-of-range indexes.
 */
using UnityEngine;

public abstract class AbstractCinematic : MonoBehaviour {
	public string[] soundEvents;

    public abstract void LaunchCinematic(int cinematicId);

    public void OnCutoffEnd() {
        
    }

    public void PlaySound(int soundId) {
        if (soundId >= 0 && soundId < soundEvents.Length) {
            GameController.GetInstance().PlayGlobalSound(soundEvents[soundId]);
        }
    }
}

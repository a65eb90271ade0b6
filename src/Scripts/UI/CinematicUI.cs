/*
 * Turns a cinematic overlay on and off through an animator, ignoring requests while a transition
 * is running. OnAnimationEnd must be called when the animation finishes; it allows new requests
 * again and, after a stop, deactivates the object.
 */
using UnityEngine;

public class CinematicUI : MonoBehaviour {

	public void Init() {
		gameObject.SetActive(true);
		cinematicAnimator = GetComponent<Animator>();
		gameObject.SetActive(false);
		onAction = false;
		isCinematic = false;
	}

	public void SetCinetamic(bool newIsCinematic) {
		// A request made while onAction is set is dropped, not queued. For example, asking for
		// false during the start animation leaves the overlay on.
		if (!onAction && isCinematic != newIsCinematic) {
			isCinematic = newIsCinematic;
			if (isCinematic) {
				gameObject.SetActive(true);
			} else {
				cinematicAnimator.SetTrigger("Stop");
			}
			onAction = true;
		}
	}

	public void OnAnimationEnd() {
		onAction = false;
		if (!isCinematic) {
			gameObject.SetActive(false);
		}
	}

	public bool IsCinematic() {
		return isCinematic;
	}

    #region private members

    private Animator cinematicAnimator;
    private bool onAction;
    private bool isCinematic;
    
    #endregion

}

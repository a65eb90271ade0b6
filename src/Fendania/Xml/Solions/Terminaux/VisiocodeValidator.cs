/*
 * Relays the two validator animation end notifications to the lock UI, which lifts the bubble's
 * input lock.
 */
using UnityEngine;

public class VisiocodeValidator : MonoBehaviour
{ 
	public void OnValidEnd()
	{ 
		GameController.GetInstance().GetUIController().GetVisiocodeUI().visiocodeLockUI.OnValidEnd();
	}

	public void OnUnvalidEnd()
	{ 
		GameController.GetInstance().GetUIController().GetVisiocodeUI().visiocodeLockUI.OnUnvalidEnd();
	}
}

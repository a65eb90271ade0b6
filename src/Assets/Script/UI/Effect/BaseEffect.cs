using UnityEngine;

/**
 * Controller générique d'effect, overridé par les differents objets concernés
 */
public class BaseEffect : MonoBehaviour {

	/**
	 * Demande de transition inter-camera
	 */
	protected Camera mainCamera;
	protected Material effectMat;


	// ---------------------------------------------------------
	// Fonctions 

	protected void Init (Material newEffetMat) {
		mainCamera = GetComponent<Camera> ();

		// The material is copied, so changes to effectMat do not alter the shared asset.
		effectMat = new Material(newEffetMat);
	}

	/// <summary>
	/// Screen height in pixels: 2160 counts as very high and 1080 as high.
	/// </summary>
	public static bool IsVeryHighResolution () {
		return Screen.height > 2000;
	}

	public static bool IsHighResolution () {
		return Screen.height > 800;
	}
}

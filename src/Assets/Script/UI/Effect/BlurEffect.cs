using UnityEngine;

/**
 * Flou plein écran (clignements, réveils), coupé quand son intensité est nulle
 */
public class BlurEffect : BaseEffect {

	public Material blurMaterial;


	// ---------------------------------------------------------
	// Fonctions 

	public void Awake () {
		Init(blurMaterial);
	}

	public void SetIntensity (float intensity) {
		effectMat.SetFloat("_Intensity", intensity);
		enabled = intensity > 0;
	}
}

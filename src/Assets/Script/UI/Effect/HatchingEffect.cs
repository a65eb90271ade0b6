using UnityEngine;

/**
 * Hachures de la scène, selon le taux choisi dans les options
 */
public class HatchingEffect : BaseEffect {

	public Material hatchingMaterial;


	// ---------------------------------------------------------
	// Fonctions 

	public void Awake () {
		Init(hatchingMaterial);
	}

	public void LateUpdate () {
		GameController gameController = GameController.GetInstance();
		if (gameController != null) {
			// hachures de 0 (réduites) à 2 (complètes)
			effectMat.SetFloat("_HatchingRate", gameController.GetPlateformController().GetOptions().GetHatching() / 2f);
		}
	}
}

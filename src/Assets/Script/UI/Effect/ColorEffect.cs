using UnityEngine;

/**
 * Effet de couleur de la caméra : table de couleurs du niveau, skybox, mode terminal,
 * luminosité et saturation choisies dans les options
 */
public class ColorEffect : BaseEffect {

	public Material colorMaterial;
	public LevelColors levelColors;
	public Texture skyboxTexture;
	public Vector2 skyboxOffset;
	public Vector2 skyboxScale;

	private bool isTerminal;


	// ---------------------------------------------------------
	// Fonctions 

	public void Awake () {
		Init(colorMaterial);
		isTerminal = false;
	}

	/**
	 * Avant le rendu, on pousse dans le material les valeurs posées par le lieu courant, le journal ou l'inventaire
	 */
	public void LateUpdate () {
		if (levelColors != null) {
			AbstractOptions options = GameController.GetInstance().GetPlateformController().GetOptions();

			effectMat.SetTexture("_ColorMap", levelColors.colorMap);
			effectMat.SetTexture("_SkyboxTex", skyboxTexture);
			effectMat.SetVector("_SkyboxOffset", skyboxOffset);
			effectMat.SetVector("_SkyboxScale", skyboxScale);
			// luminosité de 0 à 20 (10 par défaut : neutre), saturation de 0 à 20 (20 par défaut : pleine)
			effectMat.SetFloat("_Brightness", options.GetBrightness() / 10f);
			effectMat.SetFloat("_Saturation", options.GetSaturation() / 20f);
		}
	}

	/**
	 * Rendu : l'image de la caméra passe par le material de couleur
	 */
	public void OnRenderImage (RenderTexture source, RenderTexture destination) {
		Graphics.Blit(source, destination, effectMat);
	}

	public void SetTerminal (bool newIsTerminal) {
		isTerminal = newIsTerminal;
		effectMat.SetFloat("_Terminal", isTerminal ? 1 : 0);
	}

	public bool IsTerminal () {
		return isTerminal;
	}
}

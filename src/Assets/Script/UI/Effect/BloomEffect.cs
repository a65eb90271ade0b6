using UnityEngine;
using UnityEngine.Rendering;

/**
 * Bloom des objets du masque de post-effet (interactifs survolés, runes, fantômes...),
 * coloré par la table de couleurs du niveau
 */
public class BloomEffect : BaseEffect {

	public Material bloomMaterial;
	public Texture colorMap;

	private CommandBuffer maskBuffer;


	// ---------------------------------------------------------
	// Fonctions 

	public void Awake () {
		Init(bloomMaterial);
		maskBuffer = new CommandBuffer();
		mainCamera.AddCommandBuffer(CameraEvent.BeforeImageEffects, maskBuffer);
	}

	/**
	 * Avant le rendu, on réenregistre le masque de la frame
	 */
	public void LateUpdate () {
		effectMat.SetTexture("_ColorMap", colorMap);
		maskBuffer.Clear();
		PostEffectMaskRenderer.DrawBlooms(maskBuffer);
	}
}

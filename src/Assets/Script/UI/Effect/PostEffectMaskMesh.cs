/*
 * Registers its renderer in PostEffectMaskRenderer's bloom list while the component is enabled, so
 * BloomEffect draws it into the mask every frame. Because OnlyOneFrame returns false, it stays
 * listed until OnDisable removes it.
 */
using UnityEngine;
using UnityEngine.Rendering;

/**
 * Mesh dessiné dans le masque du bloom tant qu'il est actif
 */
public class PostEffectMaskMesh : MonoBehaviour, AbstractPostEffectMaskMesh {

	public Material postEffectMaskMaterial;
	public float intensity = 1;

	private Renderer meshRenderer;


	// ---------------------------------------------------------
	// Fonctions 

	public void Awake () {
		meshRenderer = GetComponent<Renderer>();
	}

	public void OnEnable () {
		PostEffectMaskRenderer.AddBloom(this);
	}

	public void OnDisable () {
		PostEffectMaskRenderer.RemoveBloom(this);
	}

	public void DrawOnFX (CommandBuffer commandBuffer, bool isBloom) {
		postEffectMaskMaterial.SetFloat("_MaskIntensity", intensity);
		// Submesh 0 of the renderer fetched in Awake is drawn with the mask material.
		commandBuffer.DrawRenderer(meshRenderer, postEffectMaskMaterial, 0);
	}

	public bool OnlyOneFrame () {
		return false;
	}
}

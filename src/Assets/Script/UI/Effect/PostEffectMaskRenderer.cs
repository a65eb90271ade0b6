using System.Collections.Generic;
using UnityEngine.Rendering;

/**
 * Ensemble des objets dessinés dans le masque du bloom
 */
public static class PostEffectMaskRenderer {

	private static List<AbstractPostEffectMaskMesh> blooms = new List<AbstractPostEffectMaskMesh>();


	// ---------------------------------------------------------
	// Fonctions 

	public static void AddBloom (AbstractPostEffectMaskMesh mesh) {
		if (!blooms.Contains(mesh)) {
			blooms.Add(mesh);
		}
	}

	public static void RemoveBloom (AbstractPostEffectMaskMesh mesh) {
		blooms.Remove(mesh);
	}

	public static void RemoveAll () {
		blooms.Clear();
	}

	/**
	 * Dessine le masque, puis retire ceux qui ne demandaient qu'une frame (survol)
	 */
	public static void DrawBlooms (CommandBuffer commandBuffer) {
		for (int i = 0; i < blooms.Count; i++) {
			blooms[i].DrawOnFX(commandBuffer, true);
		}
		blooms.RemoveAll(mesh => mesh.OnlyOneFrame());
	}
}

using UnityEngine;

/**
 * Couleurs d'un niveau : table de couleurs des effets, sprites de décor, skyboxes,
 * fond du médaillon PNJ du journal et couleur de la barre lumineuse des manettes PlayStation
 */
public class LevelColors : ScriptableObject {

	public Texture colorMap;
	public Sprite[] sprites;
	public Texture[] skyboxes;
	public Color pnjBackColor;
	public Color psColor;
	public Color ps5Color;


	// ---------------------------------------------------------
	// Fonctions 

	public Sprite GetSprite (int spriteId) {
		return sprites[Mathf.Clamp(spriteId, 0, sprites.Length - 1)];
	}

	public Texture GetSkybox (int skyboxId) {
		return skyboxes[Mathf.Clamp(skyboxId, 0, skyboxes.Length - 1)];
	}
}

/*
 * Serialised settings for PNJ rendering and ghost assets; skins themselves are looked up through
 * AssetBundleController.
 */
using UnityEngine;

[System.Serializable]
public class PNJSkinLoader
{
    public Material pnjCombineMaterial;

    [UnityEngine.Header("GHOSTS")]
    public Material ghostMaterial;
    public Material emptyGhostMaterial;
    public GameObject ghostParticles;
    public GameObject ghostHide;
    /// <summary>
    /// Seconds a full ghost fade takes; the ghost uses its reciprocal as the fade rate.
    /// </summary>
    public float ghostDisplayTime;

    public PNJSkin GetSkin(PNJSkinType type)
    {
        return AssetBundleController.GetInstance().GetSkin(type);
    }
}

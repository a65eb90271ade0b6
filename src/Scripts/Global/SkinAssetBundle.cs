/*
 * Starts asynchronous loads of ten NPC skin asset bundles as soon as an instance is built, reports
 * whether every one of those requests has finished, and then pulls the skin prefab for a requested
 * type out of its bundle. The constructor fires all the requests, BundlesAreLoaded is polled until
 * it returns true, and GetSkin then reads the bundle held by the matching request.
 */
using UnityEngine;

/// <summary>
/// Keeps one load request per skin bundle for as long as the instance lives, so each bundle is
/// requested once and reused by every later GetSkin call.
/// </summary>
public class SkinAssetBundle
{
    
    /// <summary>
    /// Each field holds the pending or finished request for one bundle, named by the bundle string
    /// passed in the constructor.
    /// </summary>
    private AssetBundleCreateRequest devotSkin;
    private AssetBundleCreateRequest enfantSkin;
    private AssetBundleCreateRequest mendiantSkin;
    private AssetBundleCreateRequest guerrierSkin;
    private AssetBundleCreateRequest bardeHommeSkin;
    private AssetBundleCreateRequest bardeFemmeSkin;
    private AssetBundleCreateRequest gardeEliteSkin;
    private AssetBundleCreateRequest monstreSkin;
    private AssetBundleCreateRequest alchismiteSkin;
    private AssetBundleCreateRequest reclusSkin;

    /// <summary>
    /// All ten loads start here without waiting; the bundle names are lowercase, while GetSkin
    /// looks up mixed-case asset names inside them.
    /// </summary>
    public SkinAssetBundle(AssetBundleController assetBundleController)
    {
        devotSkin = assetBundleController.LoadAssetBundleAsync("devotskin");
        enfantSkin = assetBundleController.LoadAssetBundleAsync("enfantskin");
        mendiantSkin = assetBundleController.LoadAssetBundleAsync("mendiantskin");
        guerrierSkin = assetBundleController.LoadAssetBundleAsync("guerrierskin");
        bardeHommeSkin = assetBundleController.LoadAssetBundleAsync("bardehommeskin");
        bardeFemmeSkin = assetBundleController.LoadAssetBundleAsync("bardefemmeskin");
        gardeEliteSkin = assetBundleController.LoadAssetBundleAsync("guerriereliteskin");
        monstreSkin = assetBundleController.LoadAssetBundleAsync("monstreskin");
        alchismiteSkin = assetBundleController.LoadAssetBundleAsync("alchimisteskin");
        reclusSkin = assetBundleController.LoadAssetBundleAsync("reclusskin");
    }

    /// <summary>
    /// Returns true only when all ten requests are done, so a single pending bundle keeps it false.
    /// </summary>
    public bool BundlesAreLoaded()
    {
        return devotSkin.isDone && enfantSkin.isDone && mendiantSkin.isDone && guerrierSkin.isDone &&
               bardeHommeSkin.isDone && bardeFemmeSkin.isDone && gardeEliteSkin.isDone && monstreSkin.isDone &&
               alchismiteSkin.isDone && reclusSkin.isDone;
    }

    /// <summary>
    /// Loads the prefab from the bundle on every call and returns its PNJSkin component.
    /// </summary>
    public PNJSkin GetSkin(PNJSkinType type)
    {
        switch (type)
        {
            case PNJSkinType.DEVOT:
                return devotSkin.assetBundle.LoadAsset<GameObject>("DevotSkin").GetComponent<PNJSkin>();
            case PNJSkinType.ENFANT:
                return enfantSkin.assetBundle.LoadAsset<GameObject>("EnfantSkin").GetComponent<PNJSkin>();
            case PNJSkinType.GUERRIER:
                return guerrierSkin.assetBundle.LoadAsset<GameObject>("GuerrierSkin").GetComponent<PNJSkin>();
            case PNJSkinType.BARDE_FEMME:
                return bardeFemmeSkin.assetBundle.LoadAsset<GameObject>("BardeFemmeSkin").GetComponent<PNJSkin>();
            case PNJSkinType.BARDE_HOMME:
                return bardeHommeSkin.assetBundle.LoadAsset<GameObject>("BardeHommeSkin").GetComponent<PNJSkin>();
            case PNJSkinType.MENDIANT:
                return mendiantSkin.assetBundle.LoadAsset<GameObject>("MendiantSkin").GetComponent<PNJSkin>();
            case PNJSkinType.GARDE_ELITE:
                return gardeEliteSkin.assetBundle.LoadAsset<GameObject>("GuerrierEliteSkin").GetComponent<PNJSkin>();
            case PNJSkinType.MONSTRE:
                return monstreSkin.assetBundle.LoadAsset<GameObject>("MonstreSkin").GetComponent<PNJSkin>();
            case PNJSkinType.ALCHIMISTE:
                return alchismiteSkin.assetBundle.LoadAsset<GameObject>("AlchimisteSkin").GetComponent<PNJSkin>();
            case PNJSkinType.RECLUS:
                return reclusSkin.assetBundle.LoadAsset<GameObject>("ReclusSkin").GetComponent<PNJSkin>();
            // Any PNJSkinType value without its own case gets the devot skin.
            default:
                return devotSkin.assetBundle.LoadAsset<GameObject>("DevotSkin").GetComponent<PNJSkin>();
        }
    }
}

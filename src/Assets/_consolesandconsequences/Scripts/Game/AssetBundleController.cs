/*
 * Keeps one persistent controller that loads asset bundles from the streaming assets folder and
 * drives the scene loaders built on them. Bundles loaded synchronously are cached by name, while
 * async requests are returned uncached and become visible to IsAssetBundleLoaded only once passed
 * to AddLoadedAssetBundle. Per-scene loaders sit in placeLoaders and are advanced together by
 * Loop. A fixed set of common bundles is requested once by TryLoadCommonBundles, polled with
 * CommonBundlesAreLoaded, and only then read through the Get...Template methods, each of which
 * loads a prefab and returns one of its components.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AssetBundleController : MonoBehaviour
{
    /// <summary>
    /// Singleton reference shared by GetInstance and TryInstantiate; GetInstance returns null until
    /// TryInstantiate has run.
    /// </summary>
    private static AssetBundleController staticInstance;

    /// <summary>
    /// Loaded bundles keyed by AssetBundle.name, filled by LoadAssetBundle and
    /// AddLoadedAssetBundle.
    /// </summary>
    private Dictionary<string, AssetBundle> assetBundles;

    /// <summary>
    /// Scene loaders keyed by scene name; an entry may be null when registered through
    /// AddFakePlaceLoader.
    /// </summary>
    private Dictionary<string, PlaceLoader> placeLoaders;

    /// <summary>
    /// Pending or finished requests for the common bundles; each stays null until
    /// TryLoadCommonBundles starts it.
    /// </summary>
    private AssetBundleCreateRequest gameControllerBundle;
    private AssetBundleCreateRequest playerBundle;
    private AssetBundleCreateRequest journalBundle;
    private AssetBundleCreateRequest inventoryBundle;
    private AssetBundleCreateRequest terminalBundle;
    private AssetBundleCreateRequest visiocodeBundle;
    private AssetBundleCreateRequest petSkinLoaderBundle;
    
    /// <summary>
    /// These three loaders are kept outside placeLoaders, so Loop, TryLoadInProgress and IsEmpty
    /// never see them.
    /// </summary>
    private PlaceLoader mainSceneLoader;
    private PlaceLoader reloadSceneLoader;
    private PlaceLoader demoSceneLoader;

    private SkinAssetBundle skinBundles;

    public static AssetBundleController GetInstance()
    {
        return staticInstance;
    }

    /// <summary>
    /// Reuses a controller already in the scene if one exists; otherwise creates a new GameObject,
    /// gives it empty dictionaries and marks it persistent.
    /// </summary>
    public static AssetBundleController TryInstantiate()
    {
        if (staticInstance == null)
        {
            staticInstance = FindObjectOfType<AssetBundleController>();
        }
        
        if (staticInstance == null)
        {
            staticInstance = new GameObject("AssetBundleController").AddComponent<AssetBundleController>();
            staticInstance.assetBundles = new Dictionary<string, AssetBundle>();
            staticInstance.placeLoaders = new Dictionary<string, PlaceLoader>();

            DontDestroyOnLoad(staticInstance.gameObject);
        }

        return staticInstance;
    }

    /// <summary>
    /// Returns the cached bundle when present; otherwise loads it synchronously from
    /// StreamingAssets and caches it under the bundle's own name, so a later call with the same
    /// name hits the cache only if that name matches.
    /// </summary>
    public AssetBundle LoadAssetBundle(string bundleName)
    {
        AssetBundle source;
        if (!assetBundles.TryGetValue(bundleName, out source))
        {
            source = AssetBundle.LoadFromFile(Path.Combine(Application.streamingAssetsPath, bundleName));
            AddLoadedAssetBundle(source);
        }

        return source;
    }

    /// <summary>
    /// The request is not recorded in assetBundles, so IsAssetBundleLoaded stays false for it
    /// unless the finished bundle is passed to AddLoadedAssetBundle.
    /// </summary>
    public AssetBundleCreateRequest LoadAssetBundleAsync(string bundleName)
    {
        return AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, bundleName));
    }

    public bool IsAssetBundleLoaded(string bundleName)
    {
        return assetBundles.ContainsKey(bundleName);
    }

    public void AddLoadedAssetBundle(AssetBundle assetBundle)
    {
        // Dictionary.Add throws if a bundle with the same name is already registered.
        assetBundles.Add(assetBundle.name, assetBundle);
    }

    /// <summary>
    /// Creates the "Tour" loader once and on later calls resets that same instance with the new
    /// activation flag and mode; the reload and demo getters below follow the same pattern.
    /// </summary>
    public PlaceLoader GetMainSceneLoader(bool allowSceneActivation, LoadSceneMode loadSceneMode)
    {
        if (mainSceneLoader == null)
        {
            mainSceneLoader = new PlaceLoader("Tour", allowSceneActivation, loadSceneMode);
        }
        else
        {
            mainSceneLoader.Reset("Tour", allowSceneActivation, loadSceneMode);
        }

        return mainSceneLoader;
    }

    public PlaceLoader GetReloadSceneLoader(bool allowSceneActivation, LoadSceneMode loadSceneMode)
    {
        if (reloadSceneLoader == null)
        {
            reloadSceneLoader = new PlaceLoader("ReloadScreen", allowSceneActivation, loadSceneMode);
        }
        else
        {
            reloadSceneLoader.Reset("ReloadScreen", allowSceneActivation, loadSceneMode);
        }

        return reloadSceneLoader;
    }

    public PlaceLoader GetDemoSceneLoader(bool allowSceneActivation, LoadSceneMode loadSceneMode)
    {
        if (demoSceneLoader == null)
        {
            demoSceneLoader = new PlaceLoader("DemoScreen", allowSceneActivation, loadSceneMode);
        }
        else
        {
            demoSceneLoader.Reset("DemoScreen", allowSceneActivation, loadSceneMode);
        }

        return demoSceneLoader;
    }

    /// <summary>
    /// An existing loader for the scene is reset and returned rather than replaced, so callers
    /// holding the old reference keep the same object.
    /// </summary>
    public PlaceLoader AddPlaceLoader(string sceneName, bool allowSceneActivation, LoadSceneMode loadSceneMode = LoadSceneMode.Additive)
    {
        PlaceLoader loader;
        if (placeLoaders.TryGetValue(sceneName, out loader))
        {
            loader.Reset(sceneName, allowSceneActivation, loadSceneMode);
        }
        else
        {
            loader = new PlaceLoader(sceneName, allowSceneActivation, loadSceneMode);
            placeLoaders.Add(sceneName, loader);
        }

        return loader;
    }

    public void AddFakePlaceLoader(string sceneName)
    {
        // A null entry makes HasPlaceLoader return true and IsEmpty return false while Loop and
        // TryLoadInProgress skip it; calling this for a name already present throws.
        placeLoaders.Add(sceneName, null);
    }

    public bool HasPlaceLoader(string sceneName)
    {
        return placeLoaders.ContainsKey(sceneName);
    }

    /// <summary>
    /// If any loader reports WaitBundleLoad as true, the method returns before any loader's Loop
    /// runs, so all loaders advance only in frames where none is waiting.
    /// </summary>
    public void Loop()
    {
        foreach(PlaceLoader placeLoader in placeLoaders.Values)
        {
            if (placeLoader != null && placeLoader.WaitBundleLoad())
            {
                return;
            }
        }

        foreach (PlaceLoader placeLoader in placeLoaders.Values)
        {
            if (placeLoader != null)
            {
                placeLoader.Loop();
            }
        }
    }

    /// <summary>
    /// Removes the loader, then unloads a cached bundle stored under the lower-cased scene name;
    /// passing false to UnloadAsync leaves objects already loaded from it in place.
    /// </summary>
    public void TryRemove(string sceneName)
    {
        if (placeLoaders.ContainsKey(sceneName))
        {
            placeLoaders.Remove(sceneName);
        }

        AssetBundle assetBundle;
        if (assetBundles.TryGetValue(sceneName.ToLower(), out assetBundle))
        {
            assetBundles.Remove(sceneName.ToLower());
            assetBundle.UnloadAsync(false);
        }
    }

    /// <summary>
    /// Activates every real loader; the result counts fake entries too, so it is true whenever any
    /// scene name is registered.
    /// </summary>
    public bool TryLoadInProgress()
    {
        foreach (PlaceLoader placeLoader in placeLoaders.Values)
        {
            if(placeLoader != null)
            {
                placeLoader.Activate();
            }
        }

        return placeLoaders.Count > 0;
    }

    public bool IsEmpty()
    {
        return placeLoaders.Count == 0;
    }

    /// <summary>
    /// Each request is started only while its field is null, so calling this repeatedly starts no
    /// duplicate loads.
    /// </summary>
    public void TryLoadCommonBundles()
    {
        if(gameControllerBundle == null)
        {
            gameControllerBundle = LoadAssetBundleAsync("gamecontroller");
        }

        if(playerBundle == null)
        {
            playerBundle = LoadAssetBundleAsync("player");
        }

        if(journalBundle == null)
        {
            journalBundle = LoadAssetBundleAsync("journal");
        }

        if(inventoryBundle == null)
        {
            inventoryBundle = LoadAssetBundleAsync("inventaire");
        }

        if(terminalBundle == null)
        {
            terminalBundle = LoadAssetBundleAsync("terminal");
        }

        if(visiocodeBundle == null)
        {
            visiocodeBundle = LoadAssetBundleAsync("visiocode");
        }

        if(petSkinLoaderBundle == null)
        {
            petSkinLoaderBundle = LoadAssetBundleAsync("petskinloader");
        }

        if (skinBundles == null)
        {
            skinBundles = new SkinAssetBundle(this);
        }
    }

    /// <summary>
    /// Stays false until TryLoadCommonBundles has run and every request, plus the skin bundles, has
    /// finished.
    /// </summary>
    public bool CommonBundlesAreLoaded()
    {
        return gameControllerBundle != null &&
            gameControllerBundle.isDone &&
            playerBundle != null &&
            playerBundle.isDone &&
            journalBundle != null &&
            journalBundle.isDone &&
            inventoryBundle != null &&
            inventoryBundle.isDone &&
            terminalBundle != null &&
            terminalBundle.isDone &&
            visiocodeBundle != null &&
            visiocodeBundle.isDone &&
            petSkinLoaderBundle != null &&
            petSkinLoaderBundle.isDone &&
            skinBundles != null &&
            skinBundles.BundlesAreLoaded();
    }

    /// <summary>
    /// The template getters read from the requests directly; calling one before
    /// TryLoadCommonBundles dereferences a null field, so they belong after CommonBundlesAreLoaded
    /// returns true.
    /// </summary>
    public GameController GetGameControllerTemplate()
    {
        return gameControllerBundle.assetBundle.LoadAsset<GameObject>("GameController").GetComponent<GameController>();
    }

    public PlayerController GetPlayerTemplate()
    {
        return playerBundle.assetBundle.LoadAsset<GameObject>("Player").GetComponent<PlayerController>();
    }

    public Journal GetJournalTemplate()
    {
        return journalBundle.assetBundle.LoadAsset<GameObject>("Journal").GetComponent<Journal>();
    }

    public Inventory GetInventoryTemplate()
    {
        return inventoryBundle.assetBundle.LoadAsset<GameObject>("Inventaire").GetComponent<Inventory>();
    }

    public TerminalUI GetTerminalTemplate()
    {
        return terminalBundle.assetBundle.LoadAsset<GameObject>("Terminal").GetComponent<TerminalUI>();
    }

    public VisiocodeUI GetVisiocodeTemplate()
    {
        return visiocodeBundle.assetBundle.LoadAsset<GameObject>("Visiocode").GetComponent<VisiocodeUI>();
    }

    public PetSkinLoader GetPetSkinLoader()
    {
        return petSkinLoaderBundle.assetBundle.LoadAsset<GameObject>("PetSkinLoader").GetComponent<PetSkinLoader>();
    }

    public PNJSkin GetSkin(PNJSkinType type)
    {
        return skinBundles.GetSkin(type);
    }

    public static string GetBundleDirectoryName()
    {
        return "CoSBundles/Windows";
    }
}

/*
 * Loads one scene from its asset bundle in the given LoadSceneMode, holding activation until
 * allowed. When activation is allowed up front or the bundle is already loaded, the bundle is
 * taken at once and the scene load starts immediately. Otherwise the bundle is requested
 * asynchronously, and Loop starts the scene load once it arrives. Activate may be called at any
 * point: before the scene load exists, it sets a flag that Loop applies later.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlaceLoader
{
    private AssetBundleCreateRequest bundleRequest;
    private AsyncOperation async;
    private bool needActivate;
    private LoadSceneMode loadSceneMode;

    public PlaceLoader(string sceneName, bool allowSceneActivation, LoadSceneMode newLoadSceneMode)
    {
        Reset(sceneName, allowSceneActivation, newLoadSceneMode);
    }

    public void Reset(string sceneName, bool allowSceneActivation, LoadSceneMode newLoadSceneMode)
    {
        AssetBundleController assetBundleController = AssetBundleController.GetInstance();
        loadSceneMode = newLoadSceneMode;
        string bundleName = sceneName.ToLower();
        needActivate = false;
        // The bundle name is the scene name in lower case, and the first scene path in the bundle
        // decides which scene is loaded.
        if (allowSceneActivation || assetBundleController.IsAssetBundleLoaded(bundleName))
        {
            AssetBundle assetBundle = assetBundleController.LoadAssetBundle(bundleName);
            async = SceneManager.LoadSceneAsync(Path.GetFileNameWithoutExtension(assetBundle.GetAllScenePaths()[0]), loadSceneMode);
            async.allowSceneActivation = allowSceneActivation;
            bundleRequest = null;
        }
        else
        {
            async = null;
            bundleRequest = assetBundleController.LoadAssetBundleAsync(bundleName);
        }
    }

    public void Activate()
    {
        if (async == null)
        {
            needActivate = true;
        }
        else
        {
            async.allowSceneActivation = true;
            needActivate = false;
        }
    }

    public void Loop()
    {
        if (bundleRequest != null)
        {
            if (bundleRequest.isDone)
            {
                // Activation stays off here even if Activate was called; the else branch applies
                // the pending flag on a later Loop call.
                async = SceneManager.LoadSceneAsync(Path.GetFileNameWithoutExtension(bundleRequest.assetBundle.GetAllScenePaths()[0]), loadSceneMode);
                async.allowSceneActivation = false;
                AssetBundleController.GetInstance().AddLoadedAssetBundle(bundleRequest.assetBundle);
                bundleRequest = null;
            }
        }
        else if (async != null && needActivate)
        {
            async.allowSceneActivation = true;
            needActivate = false;
        }
    }

    public bool WaitBundleLoad()
    {
        return bundleRequest != null && !bundleRequest.isDone;
    }

}

using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Gestionnaire d'ecran reload sur la console
/// </summary>
public class ReloadScreen : AbstractGameLauncher
{
    /// <summary>
    /// Loader animator
    /// </summary>
    public Animator loader;

    /// <summary>
    /// The timeout ui before show demo end screen
    /// </summary>
    public DemoEndScreen demoEndScreen;
    
    /// <summary>
    /// The camera use to display demo end screen
    /// </summary>
    public Camera cam;

    /// <summary>
    /// Le chargeur de scène pour la scène principale
    /// </summary>
    private PlaceLoader mainSceneLoader;
    /// <summary>
    /// Le chargeur de scène pour la scène titre
    /// </summary>
    private PlaceLoader titleSceneLoader;
    /// <summary>
    /// Est ce que le jeu doit se terminer
    /// </summary>
    private bool end;

    /// <summary>
    /// Initialise l'écran
    /// </summary>
    public void Start()
    {
        AssetBundleController assetBundleController = AssetBundleController.TryInstantiate();
        // The demo end screen is shown when it is set and the demo rune count is 0 or more. A
        // negative count hides it and shows the loader.
        if (demoEndScreen != null && AbstractPlateform.GetCurrentPlateform().GetDemoNbRunes() >= 0)
        {
            demoEndScreen.Show(cam);
            loader.gameObject.SetActive(false);
        }
        else
        {
            if (demoEndScreen != null)
            {
                demoEndScreen.Hide();
            }
            loader.gameObject.SetActive(true);
        }
        
        // Both scenes load additively. The main scene is activated in TryLaunchGame, and the title
        // loader is handed over there first.
        mainSceneLoader = assetBundleController.GetMainSceneLoader(false, LoadSceneMode.Additive);
        titleSceneLoader = assetBundleController.AddPlaceLoader("A00_TitleScreen", false, LoadSceneMode.Additive);
        assetBundleController.TryLoadCommonBundles();
        end = false;
    }
    
    /// <summary>
    /// Update
    /// </summary>
    public void Update()
    {
        if (demoEndScreen != null && demoEndScreen.IsDisplayed())
        {
            demoEndScreen.Loop();
        }
        else
        {
            // Once the demo end screen is gone, the loader that Start hid is shown again.
            if (!loader.gameObject.activeSelf)
            {
                loader.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Try launch the game after min loading time
    /// </summary>
    public override void TryLaunchGame()
    {
        // The launch is held while the demo end screen is displayed, and the loader keeps looping.
        if (demoEndScreen == null || !demoEndScreen.IsDisplayed())
        {
            // The end flag makes sure the main scene is activated only once. The bundles must be
            // loaded before the scene is activated.
            if (!end && !mainSceneLoader.WaitBundleLoad() && AssetBundleController.GetInstance().CommonBundlesAreLoaded())
            {
                LoadSceneInfos.Create(titleSceneLoader);
                mainSceneLoader.Loop();
                mainSceneLoader.Activate();
                end = true;
                return;
            }
        }
        loader.SetTrigger("Loop");
    }
}

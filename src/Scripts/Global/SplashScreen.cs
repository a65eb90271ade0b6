using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Gestionnaire de l'écran de splash screen
/// </summary>
public class SplashScreen : AbstractGameLauncher
{
    /// <summary>
    /// Premier panel de splash screen
    /// </summary>
    public AbstractVideoPlayer splashScreenPublisher;

    /// <summary>
    /// Second panel de splashscreen
    /// </summary>
    public AbstractVideoPlayer splashScreenDevelopper;

    /// <summary>
    /// Loader animator
    /// </summary>
    public Animator loader;

    /// <summary>
    /// Est ce que le premier splashScreen est lancé
    /// </summary>
    private bool isVideoStarted;

    /// <summary>
    /// Temps restant pour lancer le premiere vidéo
    /// </summary>
    private float waitToLaunchFirstVideoTimeLeft;

    /// <summary>
    /// Est ce que le premier splashScreen doit terminer de jouer
    /// </summary>
    private bool waitVideoPublisherEnd;

    /// <summary>
    /// Est ce que le second splashScreen doit terminer de jouer
    /// </summary>
    private bool waitVideoDevelopperEnd;

    /// <summary>
    /// Est ce que le jeu doit se terminer
    /// </summary>
    private bool end;

    /// <summary>
    /// Le chargeur de scène pour la scène principale
    /// </summary>
    private PlaceLoader mainSceneLoader;
    /// <summary>
    /// Le chargeur de scène pour la scène titre
    /// </summary>
    private PlaceLoader titleSceneLoader;

    /// <summary>
    /// Le gestionnaire de la plateforme
    /// </summary>
    private AbstractPlateform plateformManager;

    /// <summary>
    /// AssetBundle de la démo
    /// </summary>
    private AssetBundleCreateRequest demoBundleRequest;

    /// <summary>
    /// Doit jouer le son de fenlato
    /// </summary>
    private bool needPlaySound;

    /// <summary>
    /// Initialise l'écran de Splash Screen
    /// </summary>
    public void Start()
    {
        AssetBundleController assetBundleController = AssetBundleController.TryInstantiate();
        plateformManager = AbstractPlateform.GetCurrentPlateform();
        // The splash screen runs at quality level 0.
        plateformManager.SetQualityLevel(0);
        splashScreenPublisher.Init();
        splashScreenDevelopper.Init();
        waitVideoPublisherEnd = true;
        waitVideoDevelopperEnd = true;
        isVideoStarted = false;
        end = false;
        plateformManager.SetCursorVisibility(false);
        loader.gameObject.SetActive(false);
        // The first video starts after 0.1 s, counted only while CanLaunchGame is true.
        waitToLaunchFirstVideoTimeLeft = 0.1f;
        mainSceneLoader = assetBundleController.GetMainSceneLoader(false, LoadSceneMode.Additive);
        titleSceneLoader = assetBundleController.AddPlaceLoader("A00_TitleScreen", false, LoadSceneMode.Additive);
        assetBundleController.TryLoadCommonBundles();
        if (plateformManager.IsDemo())
        {
            // The demo bundle name is lowercased to "demoscreen". TryLaunchGame waits until this
            // request is registered and cleared. Outside demo it stays null, so there is nothing
            // to wait for.
            demoBundleRequest = assetBundleController.LoadAssetBundleAsync("DemoScreen".ToLower());
        }
        else
        {
            demoBundleRequest = null;
        }
        // The object is registered for sound events and unregistered in TryLaunchGame before the
        // scene changes.
        SoundUtils.RegisterGameObj(this.gameObject);
    } 
    
    /// <summary>
    /// Met à jour l'écran de Splash Screen
    /// </summary>
    public void Update()
    {
        plateformManager.Loop();

        if (demoBundleRequest != null)
        {
            if (demoBundleRequest.isDone)
            {
                AssetBundleController.GetInstance().AddLoadedAssetBundle(demoBundleRequest.assetBundle);
                demoBundleRequest = null;
            }
        }
        
        if (plateformManager.IsLoggedOnSplashScreen())
        {
            plateformManager.GetSaveManager().Loop();
        }
        // The whole video sequence waits for the platform to allow launching. The video Loop calls
        // below still run every frame.
        if (plateformManager.CanLaunchGame())
        {
            // Each logo sound is posted on the first frame its video reports playing, not when
            // Play is called. The publisher video is checked first.
            if (needPlaySound)
            {
                if (splashScreenPublisher.IsPlaying())
                {
                    SoundUtils.PostEvent("Play_Focus_logo", this.gameObject);
                    needPlaySound = false;
                }
                else if (splashScreenDevelopper.IsPlaying())
                {
                    SoundUtils.PostEvent("Play_Fenlato_splashscreen", this.gameObject);
                    needPlaySound = false;
                }
            }

            if (waitToLaunchFirstVideoTimeLeft > 0)
            {
                waitToLaunchFirstVideoTimeLeft -= Time.deltaTime;
                if (waitToLaunchFirstVideoTimeLeft <= 0)
                {
                    splashScreenPublisher.Play();
                    needPlaySound = true;
                }
            }
            else
            {
                // Waiting for a video to report playing first stops a not-yet-started video from
                // being read as finished. The flag is reset before the second video for the same
                // reason.
                if (!isVideoStarted)
                {
                    isVideoStarted = splashScreenPublisher.IsPlaying() || splashScreenDevelopper.IsPlaying();
                }
                else
                {
                    if (waitVideoPublisherEnd)
                    {
                        if (!splashScreenPublisher.IsPlaying())
                        {
                            waitVideoPublisherEnd = false;
                            splashScreenPublisher.Stop();
                            isVideoStarted = false;
                            splashScreenDevelopper.Play();
                            needPlaySound = true;
                        }
                    }
                    else if (waitVideoDevelopperEnd)
                    {
                        if (!splashScreenDevelopper.IsPlaying())
                        {
                            // After both videos, the loader is shown and save data is preloaded.
                            // TryLaunchGame waits for save operations to finish.
                            waitVideoDevelopperEnd = false;
                            splashScreenDevelopper.Stop();
                            loader.gameObject.SetActive(true);
                            loader.SetTrigger("Logo");
        
                            plateformManager.GetSaveManager().PreLoadData();
                        }
                    }
                }
            }
        }
        
        splashScreenPublisher.Loop();
        splashScreenDevelopper.Loop();
    }

    /// <summary>
    /// Try launch the game after min loading time
    /// </summary>
    public override void TryLaunchGame()
    {
        // Launching needs all of these: not already launched, main and common bundles loaded, no
        // save operation running, and the demo bundle registered.
        if (!end && !mainSceneLoader.WaitBundleLoad() && AssetBundleController.GetInstance().CommonBundlesAreLoaded() &&
            !plateformManager.GetSaveManager().HasOperationInProgress() && demoBundleRequest == null)
        {
            // The platform is notified and sound is unregistered before the title loader is handed
            // over and the main scene is activated.
            plateformManager.OnSplashScreenEnd();
            SoundUtils.UnregisterGameObj(this.gameObject);
            LoadSceneInfos.Create(titleSceneLoader);
            mainSceneLoader.Loop();
            mainSceneLoader.Activate();
            end = true;
            return;
        }
        loader.SetTrigger("Loop");
    }
}

/*
 * Drives the game's places at runtime. On start it queues asset-bundle loaders for the title
 * screen and for every scene that already-present places depend on, and until a GameController
 * exists its Update pumps those loaders and creates one once loading has settled. Loaded places
 * report in through RegisterPlace, which stores them, inactive, in their PlaceDefinition. SetPlace
 * and ResumePlace switch the current place, save the old one into the selected GameSave, and
 * CleanPlaces unloads scenes outside a keep-alive set. BackToTitle tears this down and either
 * reloads the scene or rebuilds a GameController on the title screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlaceController : MonoBehaviour
{
    public enum RadarMode { PRESS, TOGGLE, OFF, COUNT }

    public LevelDefinition levelDefinition;
    public TitleScreen titleScreen = null;
    public Portal startPortal;
    public CameraController cameraController;
    private GameSave[] gameSaves;
    /// <summary>
    /// Index into gameSaves; Start sets it to -1, so GetGameSave returns null until SelectGameSave
    /// picks a slot.
    /// </summary>
    private int currentGameSaveId = 0;
    private Place currentPlace;
    private AmbianceSound ambianceSound;
    /// <summary>
    /// Smoothed wind level updated by Loop and read through GetWindForceSound; starting at 0 and
    /// easing toward a target clamped to 0–100 keeps it in that range.
    /// </summary>
    private float windForceSound = 0;
    private AbstractPlayerCamera playerCamera;
    private AbstractPlateform plateformController;
    /// <summary>
    /// Loader for a full scene reload started by BackToTitle; while it is non-null, Update pumps it
    /// instead of waiting to build a GameController.
    /// </summary>
    private PlaceLoader reloadSceneLoader;

    public void Start()
    {

        playerCamera = new PlayerCamera();
        plateformController = AbstractPlateform.GetCurrentPlateform();
        plateformController.OnGameLaunched();
        reloadSceneLoader = null;
        AssetBundleController assetBundleController = AssetBundleController.TryInstantiate();
        // Objects created afterwards go into this scene while it stays the active scene.
        SceneManager.SetActiveScene(gameObject.scene);
        HashSet<string> places = new HashSet<string>();
        HashSet<PlaceId> dependencies = new HashSet<PlaceId>();
        LoadSceneInfos loadSceneInfos = FindObjectOfType<LoadSceneInfos>();

        // Cosmetik patch de chargement des scenes d'intro à cause de rooms vu dans le scenario
        AssetBundleController.GetInstance().TryRemove("Tour");
        windForceSound = 0;
        LoadGameSaves(plateformController.GetSaveManager());
        // Cleared after loading the slots, so no save is selected while the title screen is up.
        currentGameSaveId = -1;
        // A title screen preloaded by an earlier scene is activated; otherwise the title scene is
        // queued only when none is assigned and none is found among the loaded objects.
        if (loadSceneInfos != null && loadSceneInfos.HasPreLoadTitle())
        {
            loadSceneInfos.GetPreLoadTitle().Activate();
        }
        else if (titleScreen == null && FindObjectOfType<TitleScreen>() == null)
        {
            assetBundleController.AddPlaceLoader("A00_TitleScreen", true);
        }
        // Places already in the hierarchy get fake loaders and count as present, and their
        // dependencies are gathered; FindObjectsOfType returns only active objects, so places that
        // RegisterPlace already deactivated are not seen here.
        Place[] placesFound = FindObjectsOfType<Place>();
        foreach (Place place in placesFound)
        {
            string sceneName = place.gameObject.scene.name;
            assetBundleController.AddFakePlaceLoader(sceneName);
            places.Add(sceneName);
            foreach (PlaceId placeToLoad in place.placeToLoads)
            {
                dependencies.Add(placeToLoad);
            }
        }
        // Definitions whose Place was already registered also count as present and add their
        // dependencies.
        foreach (PlaceDefinition placeDefinition in levelDefinition)
        {
            if (placeDefinition.IsValid() && placeDefinition.IsLoaded())
            {
                places.Add(placeDefinition.sceneName);
                foreach (PlaceId placeToLoad in placeDefinition.placeToLoads)
                {
                    dependencies.Add(placeToLoad);
                }
            }
        }
        // The HashSet drops duplicates, so each missing dependency scene is queued once, and
        // scenes already present are skipped.
        foreach (PlaceId dependence in dependencies)
        {
            PlaceDefinition placeDefinition = levelDefinition.GetPlaceDefinition(dependence);
            if (!places.Contains(placeDefinition.sceneName))
            {
                assetBundleController.AddPlaceLoader(placeDefinition.sceneName, true);
            }
        }
        assetBundleController.TryLoadCommonBundles();
    }

    public void LoadGameSaves(AbstractSaveManager saveManager)
    {
        // Builds three fresh slots, replacing any loaded before, each created with the demo flag
        // and filled from the level definition.
        gameSaves = new GameSave[3];
        for (int i = 0; i < 3; i++)
        {
            gameSaves[i] = new GameSave(i, saveManager, plateformController.IsDemo());
            gameSaves[i].LoadPlacesData(levelDefinition);
        }
    }

    public float GetWindForceSound()
    {
        return windForceSound;
    }

    public void BackToTitle()
    {
        GameController gameController = GameController.GetInstance();
        AbstractPlateform plateformController = gameController.GetPlateformController();
        // This local plateformController comes from the GameController and hides the field of the
        // same name. A full reload is needed when the platform asks for it or titleScreen is null,
        // which CleanPlaces causes after leaving the title on such platforms.
        bool forceReload = plateformController.NeedReloadAllOnBackTitle() || titleScreen == null;
        GameSave gameSave = GetGameSave();
        // The journal is written only when a slot is selected and the language is known.
        if (gameSave != null && gameController.GetLanguageController().HasKnownLanguage())
        {
            gameSave.TrySaveJournal();
        }
        gameController.ClearGameController();
        // Clearing startPortal makes the next Init look up the title screen's begin portal again.
        startPortal = null;
        if (currentPlace != null)
        {
            currentPlace.Hide();
            currentPlace = null;
            PostEffectMaskRenderer.RemoveAll();
        }
        // Every registered place scene is unloaded, whatever the keep-alive lists say.
        foreach (PlaceDefinition placeDefinition in levelDefinition)
        {
            placeDefinition.Unload();
        }
        if (forceReload)
        {
            // Demo builds with a rune count of zero or more reload through the demo loader. Both
            // loaders use Single mode, replacing all loaded scenes, and are activated at once;
            // afterwards Update keeps pumping reloadSceneLoader.
            if (plateformController.IsDemo() && plateformController.GetDemoNbRunes() >= 0)
            {
                reloadSceneLoader = AssetBundleController.GetInstance().GetDemoSceneLoader(true, LoadSceneMode.Single);
            }
            else
            {
                reloadSceneLoader = AssetBundleController.GetInstance().GetReloadSceneLoader(true, LoadSceneMode.Single);
            }
            reloadSceneLoader.Activate();
        }
        else
        {
            // Without a reload, the selected save's current place and its dependencies are queued
            // with activation held back, then a new GameController is created on the kept title
            // screen.
            if (gameSave != null && !gameSave.IsEmptySave())
            {
                LoadPlace(gameSave.GetCurrentPlaceId(), true, false);
            }
            Instantiate(AssetBundleController.GetInstance().GetGameControllerTemplate()).Init(titleScreen, this, cameraController, plateformController);
        }
    }

    public void RegisterPlace(Place newPlace)
    {
        string sceneName = newPlace.gameObject.scene.name;
        // This is an exact type check: a subclass of TitleScreen would be handled as an ordinary
        // place.
        if (newPlace.GetType() == typeof(TitleScreen))
        {
            titleScreen = (TitleScreen)newPlace;
            // Registered places start inactive; SetPlace activates one when it becomes current.
            titleScreen.gameObject.SetActive(false);
        }
        else
        {
            // Only the first definition with a matching scene name receives the place; a scene
            // with no matching definition is left unstored and active.
            foreach (PlaceDefinition placeDefinition in levelDefinition)
            {
                if (placeDefinition.sceneName.Equals(sceneName))
                {
                    placeDefinition.SetPlace(newPlace);
                    newPlace.gameObject.SetActive(false);
                    break;
                }
            }
        }
        // The asset bundle controller's loader for this scene is dropped once its place has
        // registered.
        AssetBundleController.GetInstance().TryRemove(sceneName);
    }

    public void LoadPlace(PlaceId placeId, bool loadSubPlace, bool allowSceneActivation)
    {
        LoadPlace(placeId.level, placeId.id, loadSubPlace, allowSceneActivation);
    }

    public void LoadPlace(LevelType levelType, int placeId, bool loadSubPlace, bool allowSceneActivation)
    {
        PlaceDefinition placeDefinition = levelDefinition.GetPlaceDefinition(levelType, placeId);
        AssetBundleController assetBundleController = AssetBundleController.GetInstance();
        // A loader is added only if none is pending for the scene, the definition has a scene name
        // and its place is not yet registered, so repeated calls queue nothing new.
        if (!assetBundleController.HasPlaceLoader(placeDefinition.sceneName) && placeDefinition.IsValid() && !placeDefinition.IsLoaded())
        {
            assetBundleController.AddPlaceLoader(placeDefinition.sceneName, allowSceneActivation);
        }
        // Dependencies are followed one level deep: the recursive calls pass false, so a
        // dependency's own placeToLoads are not loaded.
        if (loadSubPlace)
        {
            foreach (PlaceId placeToLoad in placeDefinition.placeToLoads)
            {
                LoadPlace(placeToLoad, false, allowSceneActivation);
            }
        }
    }

    public void CleanPlaces(Place previousPlace)
    {
        // Runs only on a real change of place or when there is no previous place; currentPlace
        // must already be set, since its instance id is read.
        if (previousPlace == null || previousPlace.GetInstanceID() != currentPlace.GetInstanceID())
        {
            PlaceId currentPlaceId = levelDefinition.SearchPlaceId(currentPlace);
            HashSet<PlaceId> placeToKeepAlive = new HashSet<PlaceId>
            {
                currentPlaceId
            };
            // With async loading, the keep set gets the current place's keep-alive list plus each
            // listed place's own keep-alive list, two levels in all. Without it, the placeToLoads
            // of the current and previous places are kept instead.
            if (plateformController.CanLoadPlaceAsync())
            {
                foreach (PlaceId alivePlaceId in currentPlace.placeToKeepAlive)
                {
                    placeToKeepAlive.Add(alivePlaceId);
                    PlaceDefinition alivePlaceDefinition = levelDefinition.GetPlaceDefinition(alivePlaceId);
                    foreach (PlaceId extraAlivePlaceId in alivePlaceDefinition.placeToKeepAlive)
                    {
                        placeToKeepAlive.Add(extraAlivePlaceId);
                    }
                }
            }
            else
            {
                foreach (PlaceId dependencyPlaceId in currentPlace.placeToLoads)
                {
                    placeToKeepAlive.Add(dependencyPlaceId);
                }
                if (previousPlace != null)
                {
                    foreach (PlaceId dependencyPlaceId in previousPlace.placeToLoads)
                    {
                        placeToKeepAlive.Add(dependencyPlaceId);
                    }
                }
            }
            // The previous place is always kept, so the change that leaves it never unloads it.
            if (previousPlace != null)
            {
                placeToKeepAlive.Add(levelDefinition.SearchPlaceId(previousPlace));
            }
            GameController.GetInstance().CleanOnPlaceChange();
            CleanLevelPlaces(placeToKeepAlive, levelDefinition.abbayePlaces, LevelType.ABBAYE);
            CleanLevelPlaces(placeToKeepAlive, levelDefinition.fortPlaces, LevelType.FORT);
            CleanLevelPlaces(placeToKeepAlive, levelDefinition.jardinPlaces, LevelType.JARDIN);
            CleanLevelPlaces(placeToKeepAlive, levelDefinition.fabriquePlaces, LevelType.FABRIQUE);
            CleanLevelPlaces(placeToKeepAlive, levelDefinition.exilPlaces, LevelType.EXIL);
            CleanLevelPlaces(placeToKeepAlive, levelDefinition.simulationPlaces, LevelType.SIMULATION);
            // On platforms that reload everything on return to title, leaving the title screen
            // unloads its scene and clears titleScreen, which later forces BackToTitle into a full
            // reload.
            if (titleScreen != null && plateformController.NeedReloadAllOnBackTitle() && previousPlace != null && previousPlace.GetType().Equals(typeof(TitleScreen)))
            {
                SceneManager.UnloadSceneAsync(titleScreen.gameObject.scene);
                titleScreen = null;
            }
        }
    }

    /// <summary>
    /// A place's index in the level array is its id, so fortPlaces[3] is checked as PlaceId(FORT,
    /// 3); loaded places missing from the keep set are unloaded.
    /// </summary>
    private void CleanLevelPlaces(HashSet<PlaceId> placeToKeepAlive, PlaceDefinition[] levelPlaces, LevelType levelType)
    {
        for (int i = 0; i < levelPlaces.Length; i++)
        {
            PlaceDefinition place = levelPlaces[i];
            if (place != null && place.IsLoaded() && !placeToKeepAlive.Contains(new PlaceId(levelType, i)))
            {
                place.Unload();
            }
        }
    }

    public bool TryLoadInProgress()
    {
        return AssetBundleController.GetInstance().TryLoadInProgress();
    }

    public void Init(ZoneCamera startZone, float zoomMusicRate)
    {
        // With no start portal, the title screen's begin portal is looked up and the title
        // initialised; an existing start portal is instead forced into its interactive state.
        if (startPortal == null)
        {
            startPortal = titleScreen.beginPortalLoader.SearchPortal(this);
            titleScreen.TryInit(true);
        }
        else
        {
            startPortal.ForcePortalActionInteractiveState();
        }
        // On the first call ambianceSound is still null, so SetPlace skips audio, and the current
        // place's sound and music are started explicitly below.
        SetPlace(startZone.GetPlace(), false);
        playerCamera.Init(startZone);
        ambianceSound = new AmbianceSound(gameObject, zoomMusicRate);
        ambianceSound.Start();
        if (currentPlace != null)
        {
            ambianceSound.PlaySound(currentPlace.GetAmbianceSound(), currentPlace.reverbLevel);
            ambianceSound.LoopMusic(currentPlace.GetMusicLoop());
        }
    }

    public void PhysicLoop()
    {
        currentPlace.PhysicLoop();
    }

    public void Loop()
    {
        AssetBundleController.GetInstance().Loop();
        currentPlace.Loop();

        // Eases toward the place's wind rate × 50, clamped to 0–100. Mathf.SmoothStep clamps
        // deltaTime × 10 to 1 and eases it, so at 60 FPS, going from 0 toward 50 (rate 1), the
        // value reaches about 3.7 after one frame.
        windForceSound = Mathf.SmoothStep(windForceSound, Mathf.Clamp(currentPlace.GetWindRate() * 50, 0, 100), Time.deltaTime * 10);
        ambianceSound.LoopMusic(currentPlace.GetMusicLoop());
}

    public void LateLoop()
    {
        GameController gameController = GameController.GetInstance();
        PlayerController playerController = gameController.GetPlayerController();
        currentPlace.LateLoop();
        if (playerController != null)
        {

            // The player camera follows zone changes only when the humanoid's current spot allows
            // it or the camera is animating.
            if (playerController.GetHumanoid().GetCurrentSpot().CanChangeZoneCamera() || gameController.GetCameraController().IsOnAnimation())
            {
                playerCamera.LateLoop(currentPlace);
            }
        }
        // Followers copy the game camera's position and rotation after the place's LateLoop and
        // the player camera update have run.
        if (currentPlace.cameraFollowers != null && currentPlace.cameraFollowers.Length > 0)
        {
            Transform gameCamera = GameController.GetInstance().GetCameraController().transform;
            foreach (Transform follower in currentPlace.cameraFollowers)
            {
                follower.transform.position = gameCamera.position;
                follower.transform.rotation = gameCamera.rotation;
            }
        }
    }

    public AbstractPlayerCamera GetPlayerCamera()
    {
        return playerCamera;
    }

    public void Update()
    {
        // Works only while no GameController instance exists: it pumps saves and bundle loading
        // itself until it can create one.
        if (GameController.GetInstance() == null)
        {
            plateformController.GetSaveManager().Loop(); // not nicy
            if (reloadSceneLoader == null)
            {
                AssetBundleController assetBundleController = AssetBundleController.GetInstance();
                assetBundleController.Loop();
                // a program will initialize title screen (fasted view than all scenes loaded, best ux)
                if (FindObjectOfType<Place>() == null && assetBundleController != null && assetBundleController.IsEmpty() && assetBundleController.CommonBundlesAreLoaded() && !plateformController.GetSaveManager().HasOperationInProgress())
                {
                    LoadSceneInfos loadSceneInfos = FindObjectOfType<LoadSceneInfos>();
                    Place forceTitleScreen;
                    // Both branches pass the stored title screen and clear startPortal; the only
                    // difference is that a present LoadSceneInfos object is destroyed.
                    if (loadSceneInfos != null)
                    {
                        forceTitleScreen = titleScreen;
                        startPortal = null; // already inited
                        Destroy(loadSceneInfos.gameObject);
                    } else {
                        forceTitleScreen = titleScreen;
                        startPortal = null;
                    }
                    Instantiate(AssetBundleController.GetInstance().GetGameControllerTemplate()).Init(forceTitleScreen, this, cameraController, plateformController);
                    currentPlace.UpdateCamDirection(playerCamera);
                }
            } else
            {
                AssetBundleController assetBundleController = AssetBundleController.GetInstance();
                assetBundleController.Loop();
                // The reload loader is pumped only while the controller reports a load in
                // progress.
                if (assetBundleController.TryLoadInProgress())
                {
                    reloadSceneLoader.Loop();
                }
            }
        }
    }

    public void SetPlace(Place newPlace, bool save)
    {
        GameController gameController = GameController.GetInstance();
        PlayerController playerController = gameController.GetPlayerController();
        UIController uiController = gameController.GetUIController();
        // The old place is captured before the swap, so CleanPlaces can compare it with the new
        // one and keep it.
        Place previousPlace = currentPlace;
        if (currentPlace != null)
        {
            currentPlace.Hide();
            if (save)
            {
                // Needs a selected save slot whenever save is true.
                GetGameSave().SavePlace(currentPlace);
            }
            PostEffectMaskRenderer.RemoveAll();
        }
        currentPlace = newPlace;
        if (ambianceSound != null)
        {
            ambianceSound.PlaySound(currentPlace.GetAmbianceSound(), currentPlace.reverbLevel);
            ambianceSound.LoopMusic(currentPlace.GetMusicLoop());
        }
        currentPlace.gameObject.SetActive(true);
        if (currentPlace.decorsCanvas != null)
        {
            currentPlace.decorsCanvas.worldCamera = gameController.GetCameraController().GetCamera();
        }
        if (playerController != null)
        {
            playerController.ChangeRunSpeed(currentPlace.additionalPlayerSpeedRate);
            playerController.ShowPlayerShadow(!currentPlace.hidePlayerShadow);
            // The footstep id is reset to 0 on every place change, while run speed and shadow
            // visibility come from the new place.
            playerController.GetHumanoid().GetAnimator().SetFootStepId(0);
        }
        // While the close-zoom UI is zoomed, unloading is skipped, so old scenes stay loaded until
        // a later change runs CleanPlaces.
        if (!gameController.GetUIController().closeZoomUI.IsOnZoom())
        {
            CleanPlaces(previousPlace);
        }
        uiController.HideInGameTutorials();
    }

    public void ResumePlace(Place newPlace, Portal portal, bool save, bool forceResume, bool resumeZoom, AbstractZoneCamera newZone)
    {
        UIController ui = GameController.GetInstance().GetUIController();
        // Decided before anything changes: a null current place or a different instance counts as
        // a change.
        bool changePlace = currentPlace == null || currentPlace.GetInstanceID() != newPlace.GetInstanceID();
        if (resumeZoom)
        {
            ui.cutoffUI.zoomUI.ResetZoom();
            ui.cutoffUI.unzoomUI.ResetZoom();
        }
        if (portal != null)
        {
            Place place = portal.GetPlace();
            PlaceId placeId = levelDefinition.SearchPlaceId(place);
            // The portal's index in its place's portal array becomes the saved portal id; it stays
            // 0 if the portal is not found there.
            int portalId = 0;
            for (int i = 0; i < place.portals.values.Length; i++)
            {
                Portal placePortal = place.portals.values[i];
                if (placePortal != null && placePortal.GetInstanceID() == portal.GetInstanceID())
                {
                    portalId = i;
                    break;
                }
            }
            GetGameSave().SetCurrentPortal(placeId, portalId);
        }
        // The place switch, UI resumes and unused-asset unload run only on a real change or when
        // forced; the camera update below always runs.
        if (changePlace || forceResume)
        {
            SetPlace(newPlace, save);
            ui.detectionHaloUI.Resume();
            ui.GetTerminalUI().Resume(false);
            ui.GetVisiocodeUI().Resume(false);
            currentPlace.Resume();
            Resources.UnloadUnusedAssets();
        }
        playerCamera.OnChangePlace(newZone);
        currentPlace.UpdateCamDirection(playerCamera);
    }

    public Place GetCurrentPlace()
    {
        return currentPlace;
    }

    public bool IsCurrentPlaceOnAction()
    {
        if (currentPlace == null)
        {
            return false;
        }
        return currentPlace.IsOnAction();
    }

    public bool IsOnTitleScreen()
    {
        return currentPlace == null || currentPlace.GetType() == typeof(TitleScreen);
    }

    public Place GetPlace(PlaceId placeId)
    {
        return levelDefinition.GetPlaceDefinition(placeId).GetPlace();
    }

    public Place GetPlace(LevelType levelType, int placeId)
    {
        return levelDefinition.GetPlaceDefinition(levelType, placeId).GetPlace();
    }

    public GameSave GetGameSave()
    {
        // The -1 set by Start yields null; SelectGameSave stores any value unchecked.
        if (currentGameSaveId < 0 || currentGameSaveId > gameSaves.Length)
        {
            return null;
        }
        return gameSaves[currentGameSaveId];
    }

    public GameSave[] GetGameSaves()
    {
        return gameSaves;
    }

    public void SelectGameSave(int newGameSaveId)
    {
        currentGameSaveId = newGameSaveId;
    }

    public void Clear()
    {
        GameController gameController = GameController.GetInstance();
        ambianceSound.Stop();
        // Save slots are reloaded from the save manager unless the inputs controller is exactly
        // TestController.
        if (!gameController.GetInputsController().GetType().Equals(typeof(TestController)))
        {
            LoadGameSaves(gameController.GetPlateformController().GetSaveManager());
        }
    }

    public void PlayStringer(string stringerName)
    {
        ambianceSound.PlayStringer(stringerName);
    }

    public void TryPauseMusic()
    {
        ambianceSound.TryPauseMusic();
    }

    public void TryResumeMusic()
    {
        ambianceSound.TryResumeMusic();
    }

    public PlaceId GetPlaceId(Place place)
    {
        return levelDefinition.SearchPlaceId(place);
    }

}

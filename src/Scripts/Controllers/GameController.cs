/*
 * Runs the game's per-frame loop as a single MonoBehaviour that other classes reach through
 * GetInstance. Init unloads the splash or reload scene, builds the controllers, journal and
 * inventory, and starts either on the title screen or in game, depending on whether the place
 * controller has a start portal. Each Update picks one branch: the journal or inventory is open,
 * the game is paused, or normal play. It then pushes shader globals and checks for a
 * controller-type switch. LateUpdate tracks window resizes and FixedUpdate drives physics. All
 * global sounds go through the single soundObject, and ClearGameController tears everything down
 * and clears the static instance.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Pairs a shader property name with a texture; SetGlobalTextures binds each pair globally.
    /// </summary>
    [Serializable]
    public class GlobalTexture
    {
        public string name;
        public Texture texture;
    }

    public Cursors cursors;
    public TargetCursor targetCursor;
    public UnityEngine.AI.NavMeshObstacle obstacleTemplate;
    public LanguageController languageController;
    public UIController uiController;
    public PNJSkinLoader pnjSkinLoader;
    public GameObject soundObject;
    [Range(0f, 1f)]
    public float zoomMusicRate;
    public PadPointer padPointer;
    public Rewired.InputManager rewired;
    public Rewired.InputManager rewiredSwitch;
    public GlobalTexture[] globalTextures;
    public Animator reclusHardwareScreenTemplate;
    public Animator reclusHardwareLargeScreenTemplate;
    /// <summary>
    /// Starting value copied into clockTime by Init.
    /// </summary>
    public float initialClockTime;
    public Mesh[] projectorMeshs;

    private InputsController inputsController;
    private PlaceController placeController;
    private CameraController cameraController;
    private PlayerController playerController;
    private PauseController pauseController;
    private QualityController qualityController;
    private Journal journal;
    private Inventory inventory;
    private PetSkinLoader petSkinLoader;
    private AbstractPlateform plateformController;
    private EventSystem currentEventSystem;
    /// <summary>
    /// Seconds played, counted only in the normal-play branch of Update, so journal, inventory and
    /// pause time are excluded; Init resets it to 0 and it drives the _CustomTime shader vector.
    /// </summary>
    private float gameTime;
    /// <summary>
    /// Countdown in seconds that throttles hover sounds in PlayGlobalSound; Update lowers it each
    /// frame while it is positive.
    /// </summary>
    private float lastOverTime;
    private bool allowBaking;
    /// <summary>
    /// Advances only in normal play while the player's humanoid is off a portal area; SetClockTime
    /// can overwrite it.
    /// </summary>
    private float clockTime;
    /// <summary>
    /// Last seen screen size, compared in LateUpdate to detect a window resize.
    /// </summary>
    private int previousHeight;
    private int previousWidth;
    /// <summary>
    /// Assigned in Init and set back to null in ClearGameController, so GetInstance returns null
    /// before Init and after teardown.
    /// </summary>
    private static GameController staticInstance;

    public static GameController GetInstance() { return staticInstance; }
    /// <summary>
    /// Call order matters. staticInstance is assigned before any sub-controller is initialised, so
    /// a controller that calls GetInstance during Init gets this object. The sound object is
    /// registered before the first global sound is posted. Options are initialised before the input
    /// controller is created from the platform.
    /// </summary>
    public void Init(Place startPlace, PlaceController newPlaceController, CameraController newCameraController, AbstractPlateform newPlateformController)
    {
        AssetBundleController assetBundleController = AssetBundleController.GetInstance();

        SplashScreen splashScreen = FindObjectOfType<SplashScreen>();
        ReloadScreen reloadScreen = FindObjectOfType<ReloadScreen>();
        // Each loading screen found is unloaded asynchronously along with the whole scene that
        // holds it.
        if (splashScreen != null)
        {
            SceneManager.UnloadSceneAsync(splashScreen.gameObject.scene);
        }
        if (reloadScreen != null)
        {
            SceneManager.UnloadSceneAsync(reloadScreen.gameObject.scene);
        }
        staticInstance = this;

        // Initialize manager
        placeController = newPlaceController;
        cameraController = newCameraController;
        qualityController = new QualityController();
        currentEventSystem = EventSystem.current;
        clockTime = initialClockTime;
        previousHeight = Screen.height;
        previousWidth = Screen.width;
        allowBaking = true;
        lastOverTime = 0;
        SoundUtils.RegisterGameObj(soundObject);
        PlayGlobalSound("Play_wind_global", false);
        SoundUtils.SetRTPCValue("wind_force", placeController.GetWindForceSound(), soundObject);

        // A Rewired InputManager is spawned only when none exists yet, so re-running Init after a
        // reload does not create a second one.
        if (!FindObjectOfType<Rewired.InputManager>())
        {
            Instantiate(rewired);
        }
        plateformController = newPlateformController;
        plateformController.GetOptions().Init();
        inputsController = plateformController.CreateInputController(cursors, cameraController.GetCamera());
        padPointer.Init();

        // Instanciate gameObjects
        journal = Instantiate(assetBundleController.GetJournalTemplate());
        inventory = Instantiate(assetBundleController.GetInventoryTemplate());
        petSkinLoader = assetBundleController.GetPetSkinLoader();
        pauseController = new PauseController();
        // No start portal means the title screen. The default rune state must be set before
        // languageController.Init for it to take effect.
        if (placeController.startPortal == null)
        {// Hide title text
            languageController.defaultRuneState = RuneStateData.UNKNOWN;
        }
        languageController.Init();
        // The final argument is true on the title screen.
        uiController.Init(journal, Instantiate(assetBundleController.GetTerminalTemplate(), transform), Instantiate(assetBundleController.GetVisiocodeTemplate(), transform), placeController.startPortal == null);
        pauseController.Init();
        startPlace.TryInit(true);
        // Cleared here so the InitPlayerController call in the in-game branch always creates a
        // fresh player.
        playerController = null;

        // Only an in-game start loads the journal text into the language controller, and this runs
        // after journal.Init.
        bool isGameInLaunch;
        if (placeController.startPortal == null)
        {// Title screen
            isGameInLaunch = false;
            placeController.Init(placeController.titleScreen.cameraZone, zoomMusicRate);
            cameraController.Init(placeController.titleScreen.cameraZone);
            inputsController.SetCursor(InteractiveCursorType.MOVE, false);
            uiController.mainMenu.Show();
            inputsController.DisplayCursor(false);
        }
        else
        {// In Game
            ZoneCamera startZone = placeController.startPortal.GetZoneCamera();
            isGameInLaunch = true;
            placeController.Init(startZone, zoomMusicRate);
            cameraController.Init(startZone);
            uiController.mainMenu.Hide();
            inputsController.DisplayCursor(true);
            InitPlayerController(placeController.startPortal);
        }
        gameTime = 0;
        // Resets the shader time to zero until the first gameplay frame writes it again.
        Shader.SetGlobalVector("_CustomTime", new Vector4(0, 0, 0, 0));
        journal.Init();
        inventory.Init();
        if (isGameInLaunch)
        {
            languageController.Load(journal);
            uiController.journalOpenUI.ForceRefreshDisplay();
        }
        placeController.GetCurrentPlace().Resume();
        qualityController.Loop();
        SetGlobalTextures();
    }

    public void SetGlobalTextures()
    {
        foreach (GlobalTexture globalTexture in globalTextures)
        {
            Shader.SetGlobalTexture(globalTexture.name, globalTexture.texture);
        }
    }

    public void Update()
    {
        // Sampled at the start of the frame and only used for the controller-type check at the
        // end.
        bool annotationIsOpened = uiController.annotationUI.IsOpen();
        GameSave gameSave = placeController.GetGameSave();
        if (gameSave != null)
        {
            gameSave.Loop();
        }

        #region Event system
        // The event system is re-fetched if it is lost and reactivated if it is inactive. A
        // controller switch at the end of a frame deactivates it, so it comes back on the next
        // Update.
        if (currentEventSystem == null)
        {
            currentEventSystem = EventSystem.current;
        }
        if (currentEventSystem != null && !currentEventSystem.gameObject.activeSelf)
        {
            currentEventSystem.gameObject.SetActive(true);
        }
        #endregion

        if (lastOverTime > 0)
        {
            lastOverTime -= Time.deltaTime;
        }

        // Priority order is journal, then inventory, then pause, then normal play. While the main
        // menu is open, the journal and inventory branches are skipped and control falls through
        // to pause or normal play.
        if (!journal.IsClosed() && !uiController.mainMenu.IsOpen())
        {// Can't go in-game
            inputsController.Loop();
            journal.Loop();
            uiController.Loop(true);
            targetCursor.Hide();
        }
        else if (!inventory.IsClosed() && !uiController.mainMenu.IsOpen())
        {// Can't go in-game
            inputsController.Loop();
            inventory.Loop();
            uiController.Loop(true);
            targetCursor.Hide();
        }
        else if (pauseController.InPause())
        {// Pause
            inputsController.Loop();
            SearchUiInput();
            uiController.Loop(true);
            targetCursor.Hide();
        }
        else
        {
            // Loop
            uiController.cutoffUI.Loop();
            placeController.Loop();
            inputsController.Loop();
            // With no player, as on the title screen, only UI pointing and clicking is handled.
            if (playerController == null)
            {
                SearchUiInput();
            }
            else
            {
                AbstractZoneCamera zoneCamera = cameraController.GetTargetZone();
                playerController.Loop();
                // The sound listener object follows the target camera zone's dedicated sound
                // transform if it has one. Otherwise it sits at the humanoid's look position and
                // faces along its look direction.
                if (zoneCamera != null && zoneCamera.GetSpecificSoundPosition() != null)
                {// Move sound GameObj
                    soundObject.transform.position = zoneCamera.GetSpecificSoundPosition().position;
                    soundObject.transform.rotation = zoneCamera.GetSpecificSoundPosition().rotation;
                }
                else
                {
                    soundObject.transform.position = playerController.GetHumanoid().GetLookPosition(float.PositiveInfinity);
                    soundObject.transform.LookAt(soundObject.transform.position + playerController.GetHumanoid().GetLookDirection());
                }
            }
            uiController.Loop(false);

            gameTime += Time.deltaTime;
            // The vector holds gameTime scaled by 1/20, 1, 2 and 3; at gameTime 40 it is (2, 40,
            // 80, 120).
            Shader.SetGlobalVector("_CustomTime", new Vector4(gameTime / 20, gameTime, gameTime * 2, gameTime * 3));

            SoundUtils.SetRTPCValue("wind_force", placeController.GetWindForceSound(), soundObject);

            // The inventory is only tried when the journal stayed closed, so both cannot open in
            // the same frame.
            journal.TryOpen();
            if (journal.IsClosed())
            {// Inventory
                inventory.TryOpen();
            }
            if (playerController != null && !playerController.GetHumanoid().IsOnPortalArea())
            {// Update clock time
                clockTime += Time.deltaTime;
            }
        }

        #region Launch shader resolution
        // Runs every frame whatever the branch, so resolution changes take effect even in menus or
        // pause.
        if (BaseEffect.IsVeryHighResolution())
        {
            Shader.SetGlobalFloat("_ResolutionScale", 0.5f);
            Shader.SetGlobalFloat("_ResolutionHatchingScale", 0.65f);
        }
        else if (BaseEffect.IsHighResolution())
        {
            Shader.SetGlobalFloat("_ResolutionScale", 1f);
            Shader.SetGlobalFloat("_ResolutionHatchingScale", 0.65f);
        }
        else
        {
            Shader.SetGlobalFloat("_ResolutionScale", 1f);
            Shader.SetGlobalFloat("_ResolutionHatchingScale", 0.35f);
        }
        #endregion

        #region Launch shader hatching rate
        // Any hatching value other than OFF or LOW gets the full rates of 1.
        switch (plateformController.GetOptions().GetHatching())
        {
            case (int)AbstractOptions.HatchingOption.OFF:
                Shader.SetGlobalFloat("_UiHatchingRate", 0.5f);
                Shader.SetGlobalFloat("_MainUiHatchingRate", 0);
                break;
            case (int)AbstractOptions.HatchingOption.LOW:
                Shader.SetGlobalFloat("_UiHatchingRate", 0.6f);
                Shader.SetGlobalFloat("_MainUiHatchingRate", 0.3f);
                break;
            default:
                Shader.SetGlobalFloat("_UiHatchingRate", 1f);
                Shader.SetGlobalFloat("_MainUiHatchingRate", 1f);
                break;
        }
        #endregion

        pauseController.Loop();
        padPointer.Loop();
        qualityController.Loop();

        plateformController.Loop();
        plateformController.GetSaveManager().Loop();

        // A switch is only tried when the main menu is not waiting for a button press and the
        // platform allows it. The camera must also be still, unless the main menu or the unplugged
        // UI is open. On success the cursor resets to MOVE and is shown, and the event system is
        // turned off until the next Update.
        if (!uiController.mainMenu.WaitPressButton() && plateformController.CanSwitchControllerType() && (!cameraController.IsOnAnimation() || uiController.mainMenu.IsOpen() || uiController.unpluggedUI.IsOpen()))
        {// Check controller type
            if (inputsController.TrySwitchControllerType(ref inputsController, annotationIsOpened, false))
            {
                cursors.SetCursor(InteractiveCursorType.MOVE, true, false);
                inputsController.DisplayCursor(true);
                currentEventSystem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Same switch as at the end of Update, but without the menu and camera conditions, with false
    /// for the annotation flag and true for the last flag.
    /// </summary>
    public void SwitchControllerType()
    {
        if (plateformController.CanSwitchControllerType())
        {// Check controller type
            // Passed by ref so the call can replace inputsController with a controller of another
            // type.
            if (inputsController.TrySwitchControllerType(ref inputsController, false, true))
            {
                cursors.SetCursor(InteractiveCursorType.MOVE, true, false);
                inputsController.DisplayCursor(true);
                currentEventSystem.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Replaces the controller that Update, FixedUpdate and the cursor code use from now on.
    /// </summary>
    public void ChangeInputController(InputsController newInputsController)
    {
        inputsController = newInputsController;
    }

    public void ForcePlayerCamera()
    {
        cameraController.LookToCameraDefinition(placeController.GetPlayerCamera(), false);
    }

    public void LateUpdate()
    {
        // A resize is reported for exactly one LateUpdate, then the stored size catches up.
        bool windowSizeHasChanged = false;
        if (previousHeight != Screen.height || previousWidth != Screen.width)
        {
            previousHeight = Screen.height;
            previousWidth = Screen.width;
            windowSizeHasChanged = true;
        }

        cameraController.LateLoop();
        uiController.LateLoop(windowSizeHasChanged);
        placeController.LateLoop();
        // Only the pad pointer is null-checked here; the other late loops assume Init has run.
        if (padPointer != null)
        {
            padPointer.LateLoop();
        }
        inventory.LateLoop();
        journal.LateLoop(windowSizeHasChanged);
    }

    private void SearchUiInput()
    {
        // While the main menu is open and animating, the cursor update ignores the UI and hovered
        // UI clicks are not checked.
        bool ignoreUi = uiController.mainMenu.IsOpen() && uiController.mainMenu.IsOnAnimation();
        inputsController.SearchNewSpot(Vector3.zero, out InteractiveCursorType targetCursorType, out OverableInteractive forcedOverable, out ItemReceiver itemReceiver);
        OverableUI overableUI = inputsController.GetOverUI();
        // Any cursor type other than MOVE that falls outside the enum range BUTTON to DROP becomes
        // MOVE. This relies on the declaration order of InteractiveCursorType.
        if (targetCursorType != InteractiveCursorType.MOVE && (targetCursorType < InteractiveCursorType.BUTTON || targetCursorType > InteractiveCursorType.DROP))
        {
            targetCursorType = InteractiveCursorType.MOVE;
        }
        inputsController.SetCursor(targetCursorType, ignoreUi);
        if (overableUI != null && !ignoreUi)
        {
            overableUI.CheckClick();
        }
    }

    /// <summary>
    /// Input physics runs every step, place and player physics only when not paused, and the pause
    /// controller's physics last.
    /// </summary>
    public void FixedUpdate()
    {
        inputsController.PhysicLoop();
        if (!pauseController.InPause())
        {
            placeController.PhysicLoop();
            if (playerController != null)
            {
                playerController.PhysicLoop();
            }
        }
        pauseController.PhysicLoop();
    }

    /// <summary>
    /// Only the first call creates the player, so repeated calls keep the existing one.
    /// </summary>
    public void InitPlayerController(Portal initPortal)
    {
        if (playerController == null)
        {
            playerController = Instantiate(AssetBundleController.GetInstance().GetPlayerTemplate());
            playerController.Init(initPortal);
        }
    }

    public LanguageController GetLanguageController() { return languageController; }

    public InputsController GetInputsController() { return inputsController; }

    public PlaceController GetPlaceController() { return placeController; }

    public Journal GetJournal() { return journal; }
    public Inventory GetInventory() { return inventory; }
    /// <summary>
    /// Returns false while there is no place controller or current place.
    /// </summary>
    public bool IsOnCoverZone()
    {
        if (placeController == null || placeController.GetCurrentPlace() == null)
        {
            return false;
        }
        return placeController.GetCurrentPlace().CanCover();
    }
    /// <summary>
    /// Hide spots need a place that can cover and has not blocked them; false without a current
    /// place.
    /// </summary>
    public bool CanSearchHideSpot()
    {
        if (placeController == null || placeController.GetCurrentPlace() == null)
        {
            return false;
        }
        Place currentPlace = placeController.GetCurrentPlace();
        return currentPlace.CanCover() && !currentPlace.blockHideSpots;
    }

    public void LaunchPNJAttack()
    {
        uiController.detectionHaloUI.LaunchPNJAttack();
        placeController.GetCurrentPlace().LaunchPNJAttack();
    }

    public CameraController GetCameraController() { return cameraController; }

    public PlayerController GetPlayerController() { return playerController; }

    public UIController GetUIController() { return uiController; }

    /// <summary>
    /// Minimum gap in seconds between two hover sounds.
    /// </summary>
    private const float TIME_BTW_OVER_MIN = 0.1f;
    public PauseController GetPauseController() { return pauseController; }
    /// <summary>
    /// Hover sounds (isOver) play only when the countdown has run out. The countdown restarts only
    /// with a mouse controller, so other controllers play every hover. With a mouse, a second hover
    /// 0.05 s after the first is silent and one 0.1 s later plays. Other events always play.
    /// </summary>
    public void PlayGlobalSound(string globalEventName, bool isOver = false)
    {
        if (isOver)
        {
            if (lastOverTime <= 0)
            {
                SoundUtils.PostEvent(globalEventName, soundObject);
                if (inputsController.GetControllerType() == InputsController.ControllerType.MOUSE)
                {
                    lastOverTime = TIME_BTW_OVER_MIN;
                }
            }
        }
        else
        {// Sound without skip
            SoundUtils.PostEvent(globalEventName, soundObject);
        }

    }

    /// <summary>
    /// Starts the countdown so a hover sound requested within the next 0.1 s is skipped.
    /// </summary>
    public void SkipNextSoundOver()
    {
        lastOverTime = TIME_BTW_OVER_MIN;
    }

    public void SetGlobalRTPCValue(string rtpcName, float value)
    {
        SoundUtils.SetRTPCValue(rtpcName, value, soundObject);
    }

    /// <summary>
    /// Sub-systems are cleared and the static instance dropped first. The stop events are posted
    /// through soundObject before it is unregistered and destroyed. Then the journal, inventory,
    /// player if any, and this object are destroyed.
    /// </summary>
    public void ClearGameController()
    {
        journal.ClearJournal();
        inventory.ClearInventory();

        cameraController.StopAnimation();
        pauseController.Clear();
        plateformController.Clear();
        placeController.Clear();
        staticInstance = null;

        PlayGlobalSound("Stop_wind_global", false);
        PlayGlobalSound("Global_resume", false);
        PlayGlobalSound("Stop_all", false);
        SoundUtils.UnregisterGameObj(soundObject);
        Destroy(soundObject);

        Destroy(journal.gameObject);
        Destroy(inventory.gameObject);
        if (playerController != null)
        {
            Destroy(playerController.gameObject);
        }
        Destroy(gameObject);
    }
    /// <summary>
    /// The screenshot goes to the journal if it is not closed, otherwise to the inventory if it is
    /// not closed, and is otherwise dropped.
    /// </summary>
    public void SetScreenShot(RenderTexture newScreenShot)
    {
        if (!journal.IsClosed())
        {
            journal.SetScreenShot(newScreenShot);
        }
        else if (!inventory.IsClosed())
        {
            inventory.SetScreenShot(newScreenShot);
        }
    }

    /// <summary>
    /// True only with a player, the journal and inventory closed, no pause, and no visiocode UI.
    /// The terminal UI must also not be shown while the camera colour effect is in terminal mode.
    /// </summary>
    public bool IsInGame()
    {
        return playerController != null && journal.IsClosed() && inventory.IsClosed() && !pauseController.InPause() && (!cameraController.GetColorEffect().IsTerminal() || !uiController.GetTerminalUI().IsDisplayed()) && !uiController.GetVisiocodeUI().IsDisplayed();
    }
    public bool CanDisplayToolTip()
    {
        // The journal and inventory must each be fully closed or fully opened, not between the
        // two. Pause is allowed only with one of them opened. No cutoff transition, terminal or
        // keyboard animation, or virtual keyboard may be active.
        return (journal.IsClosed() || journal.IsOpened()) && (inventory.IsClosed() || inventory.IsOpened()) && (!pauseController.InPause() || journal.IsOpened() || inventory.IsOpened()) && !uiController.cutoffUI.IsOnTransition() && (!uiController.GetTerminalUI().IsDisplayed() || !uiController.GetTerminalUI().IsOnAnimation()) && !uiController.terminalKeyboardsUI.IsOnAnimation() && !plateformController.IsOnVirtualKeyboard();

    }
    public QualityController GetQualityController() { return qualityController; }

    public AbstractPlateform GetPlateformController() { return plateformController; }

    public void CleanOnPlaceChange() { uiController.radarUI.CleanOnPlaceChange(); }

    public bool AllowBaking() { return allowBaking; }

    public float GetGameTime() { return gameTime; }

    public float GetClockTime()
    {
        return clockTime;
    }

    public void SetClockTime(float newClockTime)
    {
        clockTime = newClockTime;
    }

    public PetSkinLoader GetPetSkinLoader() { return petSkinLoader; }
}

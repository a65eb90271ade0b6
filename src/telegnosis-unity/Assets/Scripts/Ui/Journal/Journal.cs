/*
 * Runs the in-game journal as a state machine driven by a per-frame Loop. Opening is requested by
 * OpenJournal, started by TryOpen, and waits two frames before asking for a screenshot.
 * SetScreenShot then switches the journal to open: the shared scene camera is moved onto the
 * journal zone and the speech bubble or inscription is shown. Closing plays an animation and then
 * puts the camera, shadows, skybox and effects back as they were. While open, the journal routes
 * page turns, tab changes, recalled speech lines and rune-slot validation to the language pages.
 * It also gives pad browsers and tutorials the current bubble and slot boxes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Journal : MonoBehaviour, AbstractPadUI, IEnumerable<BulleTradUI>
{
    /// <summary>
    /// Open sequence is CLOSED, WAIT, NEED_SCREENSHOT, NEED_OPEN, WAIT_OPEN_ANIMATION, OPENED.
    /// Close sequence is OPENED, WAIT_CLOSE_ANIMATION, CLOSED. Only Loop, TryOpen, SetScreenShot
    /// and Close change the state.
    /// </summary>
    private enum JournalState
    {
        CLOSED,
        WAIT,
        NEED_SCREENSHOT,
        NEED_OPEN,
        WAIT_OPEN_ANIMATION,
        OPENED,
        WAIT_CLOSE_ANIMATION
    }

    /// <summary>
    /// Animator trigger names; ResetTriggers clears both before either is set, so a trigger that
    /// never fired cannot run later.
    /// </summary>
    private const string CLOSE_JOURNAL = "CloseJournal";
    private const string CHANGE_ONGLET = "ChangeOnglet";

    public ZoneCamera journalZoneCamera;
    public Canvas canvas3D;
    public JournalCloseUI closeButton;
    public JournalQuitUI quitButton;
    public JournalLanguageUI devotLanguage;
    public JournalLanguageUI guerrierLanguage;
    public JournalLanguageUI bardeLanguage;
    public JournalLanguageUI alchimisteLanguage;
    public JournalLanguageUI reclusLanguage;

    public BulleUI inscription;
    public RawImage inscriptionMedaillon;
    public Image inscriptionMedaillonMask;

    public BulleUI bulle;
    public Transform pnjRoot;
    public Image pnjMedaillon;
    public Image pnjMedaillonMask;
    public Image pnjExilImg;
    public Sprite[] pnjExilSprites;

    public Image leftIllustration;
    public Image rightIllustration;

    public JournalTurnPageUI prevPage;
    public JournalTurnPageUI nextPage;

    public JournalTurnRappelUI prevRappel;
    public JournalTurnRappelUI nextRappel;

    public Transform ui2DRoot;
    public Transform journalRoot;
    public Light journalLight;
    public JournalKeyDragUI keyDrag;

    public JournalSlotBoxUI pageSlotBoxTemplate;
    public JournalAnnotationFeedback feedBack;
    public Animator keyValidHalo;

    public float blurIntensity;

    public Sprite slotEmpty;
    public Sprite slotAssign;
    public Sprite slotValid;
    public Sprite slotLinked;

    public Material edgeJournal;

    public JournalPadTips journalPadTips;
    public GameObject ongletPadXbox;
    public GameObject ongletPadPS;
    public GameObject ongletPadSwitch;
    public GameObject ongletPadPrev;
    public GameObject ongletPadNext;
    public GameObject ongletPadPrevMask;
    public GameObject ongletPadNextMask;

    public Image bulleTips;
    public Image inscriptionTips;
    public Sprite[] bulleTipsSprites;

    public SurvivorPuzzleUI survivorPuzzleTemplate;
    public SurvivorPadPuzzleUI[] survivorPuzzlePadUIs;

    /// <summary>
    /// The current step of the open/close sequence; the queries IsClosed, IsOpened, OnPause and
    /// BeforeScreenshot all read it.
    /// </summary>
    private JournalState state;

    /// <summary>
    /// The journal reuses the main scene camera rather than its own. The previous* fields keep the
    /// camera's pose, field of view and shadow distance from TryOpen so the closing branch of Loop
    /// can put them back.
    /// </summary>
    private Camera defaultCamera;
    private Vector3 previousPosition;
    private Quaternion previousRotation;
    private float previousFov;

    /// <summary>
    /// Public, and refreshed in TryOpen because other code can change
    /// QualitySettings.shadowDistance between openings.
    /// </summary>
    public float previousShadowDistance;

    private ColorEffect colorEffect;
    private ZoomEffect zoomEffect;
    /// <summary>
    /// Whether the zoom effect was active before opening; the effect is turned off while the
    /// journal is shown and restored to this value on close.
    /// </summary>
    private bool zoomEnabled;
    private int journalCameraMask;
    private int sceneCameraMask;

    /// <summary>
    /// Frames left to wait in the WAIT state before the screenshot is launched; TryOpen sets it to
    /// 2.
    /// </summary>
    private int nbWaitFrame;

    private Animator globalAnimator;
    /// <summary>
    /// Animation guards. waitAnimation covers open, close and tab validation; waitRuneAnimation
    /// covers a tab change or a new rune; waitValidAnimation covers slot validation. While any of
    /// them is set, clicks, tutorials and pad browsers are blocked.
    /// </summary>
    private bool waitAnimation;
    private bool waitRuneAnimation;
    private bool waitValidAnimation;

    private LanguageType targetLanguage;

    /// <summary>
    /// One journal copy of each NPC skin type, created the first time that type is shown and reused
    /// afterwards; entries are never removed.
    /// </summary>
    private Dictionary<PNJSkinType, PNJSkin> skinJournalMap;
    private PNJSkin currentSkin;

    /// <summary>
    /// The recalled speech lines. speechLineId is the line on display, and the rappel arrows keep
    /// it between 0 and speechLineMax.
    /// </summary>
    private SpeechLine[] speechLines;
    private int speechLineId;
    private int speechLineMax;

    private bool isInscription;
    /// <summary>
    /// needOpen records that an opening was asked for and TryOpen should start it. autoOpen records
    /// that the opening waits for the terminal keyboard to close, and AutoOpenJournal then performs
    /// it.
    /// </summary>
    private bool needOpen;

    /// <summary>
    /// Pool of slot boxes. Element 0 is the scene template itself, and clones are added on demand
    /// by ShowSlotBoxes. The pool never shrinks.
    /// </summary>
    private List<JournalSlotBoxUI> pageSlotBoxes;
    /// <summary>
    /// Slots waiting for their validation animation, processed one at a time by ValidNextSlot.
    /// </summary>
    private Queue<JournalSlotUI> slotToValid;

    private bool autoOpen;

    /// <summary>
    /// Created lazily by TryInitPageBrowser and then kept; Close only resets its position.
    /// onPageBrowser chooses between it and the language page browser.
    /// </summary>
    private UIPageBrowser pageBrowser;
    private bool onPageBrowser;
    /// <summary>
    /// Whether the terminal colour effect was on when the journal opened, so closing can turn it
    /// back on.
    /// </summary>
    private bool wasOnTerminal;

    private JournalPnjRappelType pnjRappelType;

    /// <summary>
    /// Set when at least one slot validated in the current batch, so achievements are refreshed
    /// once the validation queue is empty.
    /// </summary>
    private bool needRefreshAchivements;

    /// <summary>
    /// Must run before any other method. It records the scene camera and its culling mask and
    /// builds the journal layer mask. It starts CLOSED and inactive, with every pad hint hidden and
    /// the slot box pool holding only the template.
    /// </summary>
    public void Init()
    {
        var gameController = GameController.GetInstance();

        state = JournalState.CLOSED;
        gameObject.SetActive(false);
        defaultCamera = gameController.GetCameraController().GetCamera();
        canvas3D.worldCamera = defaultCamera;

        colorEffect = FindObjectOfType<ColorEffect>();
        zoomEffect = gameController.GetUIController().cutoffUI.zoomUI.zoomEffect;
        zoomEnabled = false;
        journalCameraMask = LayerMask.GetMask("Journal", "JournalPNJ");
        sceneCameraMask = defaultCamera.cullingMask;

        nbWaitFrame = 0;
        globalAnimator = GetComponentInChildren<Animator>();
        waitAnimation = false;
        waitRuneAnimation = false;
        waitValidAnimation = false;

        closeButton.Init();
        quitButton.Init();

        prevPage.Init();
        nextPage.Init();

        prevRappel.Init();
        nextRappel.Init();

        targetLanguage = LanguageType.DEVOTS;
        devotLanguage.Init(this);
        guerrierLanguage.Init(this);
        bardeLanguage.Init(this);
        alchimisteLanguage.Init(this);
        reclusLanguage.Init(this);

        bulle.Init();
        inscription.Init();

        feedBack.Init();

        speechLines = null;
        speechLineId = 0;
        speechLineMax = 0;
        isInscription = false;

        needOpen = false;
        needRefreshAchivements = false;

        skinJournalMap = new Dictionary<PNJSkinType, PNJSkin>();

        pageSlotBoxes = new List<JournalSlotBoxUI>();
        // The template is reused as the first pool entry, so it is hidden here rather than being
        // kept aside as a prefab.
        pageSlotBoxes.Add(pageSlotBoxTemplate);
        pageSlotBoxTemplate.gameObject.SetActive(false);
        slotToValid = new Queue<JournalSlotUI>();
        keyValidHalo.gameObject.SetActive(false);

        autoOpen = false;

        pageBrowser = null;
        onPageBrowser = false;

        ongletPadXbox.SetActive(false);
        ongletPadPS.SetActive(false);
        ongletPadSwitch.SetActive(false);
        ongletPadPrev.SetActive(false);
        ongletPadNext.SetActive(false);
        ongletPadPrevMask.SetActive(false);
        ongletPadNextMask.SetActive(false);
        bulleTips.gameObject.SetActive(false);
        inscriptionTips.gameObject.SetActive(false);

        pnjRappelType = JournalPnjRappelType.PNJ;
    }

    /// <summary>
    /// Ignored unless fully OPENED, so a close request during the open animation or the screenshot
    /// steps has no effect. The actual teardown happens in Loop once EndAnimation clears
    /// waitAnimation.
    /// </summary>
    public void Close()
    {
        if (state == JournalState.OPENED)
        {
            var gameController = GameController.GetInstance();

            state = JournalState.WAIT_CLOSE_ANIMATION;
            waitAnimation = true;

            ResetTriggers();
            globalAnimator.SetTrigger(CLOSE_JOURNAL);

            gameController.GetUIController().tutorialUI.Hide();

            if (pageBrowser != null)
            {
                // The page browser is kept between openings, so its selection is moved back to the
                // start instead of being rebuilt.
                pageBrowser.ResetPosition(0, 0);
            }

            onPageBrowser = false;
            HideSlotBoxes();

            var gameSave = gameController.GetPlaceController().GetGameSave();
            gameSave.TrySaveJournal();
            var plateformController = gameController.GetPlateformController();
            plateformController.ResetVirtualKeyboard();
        }
    }

    /// <summary>
    /// Stores what the journal should show: the recalled speech lines, an NPC skin or an
    /// inscription. It then either opens at once, through needOpen and TryOpen, or waits for the
    /// terminal keyboard to close, through autoOpen.
    /// </summary>
    public void OpenJournal(SpeechLine[] newSpeechLines, int newSpeechLineId, int newSpeechLineMax, PNJ pnj, bool newIsInscription, HumanoidAnimator pnjAnimator, JournalPnjRappelType newPnjRappelType)
    {
        var terminalKeyboards = GameController.GetInstance().GetUIController().terminalKeyboardsUI;

        pnjRappelType = newPnjRappelType;

        speechLines = newSpeechLines;

        if (speechLines == null || speechLines.Length == 0)
        {
            speechLineId = 0;
            speechLineMax = 0;
        }
        else
        {
            // The start index is clamped to 0..Length, while the last reachable line is capped at
            // Length - 1. Example: 3 lines and newSpeechLineMax 5 give speechLineMax 2.
            // RefreshRappel later clamps speechLineId into that range.
            speechLineId = Mathf.Clamp(newSpeechLineId, 0, speechLines.Length);
            speechLineMax = Mathf.Min(speechLines.Length - 1, newSpeechLineMax);
        }

        // Every skin copy is hidden first, so only the current NPC's skin can be visible.
        foreach (var skin in skinJournalMap.Values)
        {
            skin.gameObject.SetActive(false);
        }

        if (GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom())
        {
            // Closezoom target and on zoom : that's an inscription but we don't know yet.
            isInscription = true;
        }
        else
        {
            isInscription = newIsInscription;
        }

        if ((pnj != null) && !isInscription)
        {
            PNJSkin skin = null;

            if (!skinJournalMap.TryGetValue(pnj.skinType, out skin))
            {
                // Looked up here because each renderer of a new skin copy is moved onto this
                // layer, which matches the journal camera mask built in Init.
                int journalPnjLayer = LayerMask.NameToLayer("JournalPNJ");

                skin = Instantiate(GameController.GetInstance().pnjSkinLoader.GetSkin(pnj.skinType), pnjRoot);
                skinJournalMap.Add(pnj.skinType, skin);

                // Ajust local position of the skin.
                skin.transform.localPosition = skin.journalOffset;
                skin.transform.localEulerAngles = skin.journalRotationOffset;
                skin.ShowAllVariations();

                // On met tous les renderers dans la JournalPNJ layer.
                foreach (Renderer rendererContainer in skin.gameObject.GetComponentsInChildren<Renderer>())
                {
                    rendererContainer.gameObject.layer = journalPnjLayer;
                }

                skin.Init4Journal();
            }

            // Cached copies are still reset on each opening with this NPC's skin variation and
            // animator.
            skin.Reset4Journal(pnj.skinVariationId, pnjAnimator);
            currentSkin = skin;
        }
        else
        {
            currentSkin = null;
        }

        // Open the journal or wait for the terminal to close.
        if (terminalKeyboards.IsOpen())
        {
            // While the keyboard is open, the opening is handed to AutoOpenJournal and the
            // keyboard is hidden. needOpen is left as it was.
            AuthoriseAutoOpen();
            terminalKeyboards.Hide(true);
        }
        else
        {
            needOpen = true;
            autoOpen = false;
        }
    }

    /// <summary>
    /// Opens the journal without a given speech. With the keyboard open, it clears the bubble,
    /// looks for something to recall and defers through autoOpen. Otherwise the bubble is cleared,
    /// and optionally searched, only when the terminal link is not selected. This keeps a selected
    /// terminal link's content in place.
    /// </summary>
    public void OpenJournal(bool searchRappel)
    {
        var uiController = GameController.GetInstance().GetUIController();
        var terminalKeyboards = uiController.terminalKeyboardsUI;

        if (terminalKeyboards.IsOpen())
        {
            speechLines = null;
            speechLineId = 0;
            speechLineMax = 0;
            isInscription = false;
            currentSkin = null;
            SearchRappel();
            AuthoriseAutoOpen();
            terminalKeyboards.Hide(true);
        }
        else
        {
            var terminal = uiController.GetTerminalUI();

            needOpen = true;
            autoOpen = false;

            if (!terminal.IsDisplayed() || !terminal.terminalLinkUI.IsSelected())
            {
                speechLines = null;
                speechLineId = 0;
                speechLineMax = 0;
                isInscription = false;
                currentSkin = null;

                if (searchRappel)
                {
                    SearchRappel();
                }
            }
        }
    }

    /// <summary>
    /// Picks what to recall in order: the first assigned, displayed speech that is not talking;
    /// then a displayed terminal link; then the player's current spot. Each source is reached
    /// through a ForceOpenJournal or OpenJournal call of its own rather than by setting fields
    /// here.
    /// </summary>
    private void SearchRappel()
    {
        bool useTargetPNJ = false;

        foreach (var speechUI in GameController.GetInstance().GetUIController().GetSpeechsUI())
        {
            if (speechUI.IsAssigned() && speechUI.IsDiplayed() && !speechUI.IsTalking())
            {
                speechUI.GetFirstBulle().trad.ForceOpenJournal();
                useTargetPNJ = true;
                break;
            }
        }

        if (!useTargetPNJ)
        {
            GameController gameController = GameController.GetInstance();
            PlayerController playerController = gameController.GetPlayerController();
            UIController uiController = gameController.GetUIController();

            // If no SpeechUI, try with a Terminal.
            TerminalUI terminal = uiController.GetTerminalUI();

            if (terminal.IsDisplayed() && terminal.terminalLinkUI.gameObject.activeSelf)
            {
                terminal.terminalLinkUI.GetCurrentBulle().trad.ForceOpenJournal();
            }
            else if (playerController != null && !uiController.GetVisiocodeUI().IsDisplayed())
            {
                //sinon, essayer avec un livre du decor.
                AbstractSpot spot = playerController.GetHumanoid().GetCurrentSpot();

                // Exact type comparisons, so subclasses of InteractionSpot, LookInteractive or
                // ActionInteractive are not matched.
                if (spot.GetType().Equals(typeof(InteractionSpot)))
                {
                    AbstractInteractive interactive = ((InteractionSpot)spot).GetInteractive();

                    if (interactive.GetType().Equals(typeof(LookInteractive)))
                    {
                        ((LookInteractive)interactive).OpenJournal(null);
                    }
                    else if (interactive.GetType().Equals(typeof(ActionInteractive)))
                    {
                        ((ActionInteractive)interactive).OpenJournal(null);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Counterpart of AuthoriseAutoOpen. It calls OpenJournal(false), so no recall search is made
    /// at this point, and does nothing unless an opening was deferred.
    /// </summary>
    public void AutoOpenJournal()
    {
        if (autoOpen)
        {
            GameController.GetInstance().PlayGlobalSound("Play_journal_open");
            OpenJournal(false);
        }
    }

    public void AuthoriseAutoOpen()
    {
        autoOpen = true;
    }

    /// <summary>
    /// Starts opening only from CLOSED with a pending request and the keyboard closed. It pauses
    /// the game, saves the camera state and enters WAIT for two frames. needOpen is cleared only
    /// here, so a request made while the keyboard is open stays pending.
    /// </summary>
    public void TryOpen()
    {
        if (state == JournalState.CLOSED && needOpen)
        {
            var gameController = GameController.GetInstance();
            var uiController = gameController.GetUIController();

            if (!uiController.terminalKeyboardsUI.IsOpen())
            {
                // Open it only when if terminal is closed.
                gameController.GetPauseController().EnterPause(true, false, true);
                state = JournalState.WAIT;
                nbWaitFrame = 2;
                blurIntensity = 0.0f;

                previousPosition = defaultCamera.transform.position;
                previousRotation = defaultCamera.transform.rotation;
                previousFov = defaultCamera.fieldOfView;
                // Update the current shadow distance since it can be changed via TransitionController
                previousShadowDistance = QualitySettings.shadowDistance;

                var journalOpenUI = uiController.journalOpenUI;
                journalOpenUI.ForceExit();
                journalOpenUI.over.gameObject.SetActive(false);

                uiController.HideInGameTutorials();

                needOpen = false;
            }
        }
    }

    /// <summary>
    /// True only for a request that was deferred behind the terminal keyboard, since an immediate
    /// request sets autoOpen to false.
    /// </summary>
    public bool NeedOpen()
    {
        return needOpen && autoOpen;
    }

    /// <summary>
    /// Called every frame while the journal is active or opening. It first advances the open steps
    /// (WAIT countdown, then NEED_OPEN setup). It then finishes an open or close once waitAnimation
    /// is clear, and then handles cursor, clicks, pad hints and child loops.
    /// </summary>
    public void Loop()
    {
        var gameController = GameController.GetInstance();
        var inputsController = gameController.GetInputsController();
        var languageController = gameController.GetLanguageController();
        var placeController = gameController.GetPlaceController();

        var gameSave = placeController.GetGameSave();

        bool hasSeveralLanguages = languageController.HasSeveralLanguages();
        InputsController.ControllerType controllerType = inputsController.GetControllerType();

        if (state == JournalState.NEED_OPEN)
        {
            // The book itself is shown only when there is a page or more than one language;
            // otherwise only the bubble area is set up.
            var needDisplayJournal = languageController.HasAvailablePage() || hasSeveralLanguages;
            gameController.GetUIController().EnableCanevas(false);
            inputsController.ExitAllUI();
            gameObject.SetActive(true);
            closeButton.Resume();
            quitButton.Resume();
            prevPage.Resume();
            nextPage.Resume();
            feedBack.Resume();

            // If the target language is unknown, take the first available language.
            if (languageController.GetLanguageData(targetLanguage).GetState() == LanguageData.LanguageDataState.UNKNOW)
            {
                targetLanguage = languageController.GetFirstKnownLanguage();
            }

            devotLanguage.Resume(targetLanguage, hasSeveralLanguages, needDisplayJournal);
            guerrierLanguage.Resume(targetLanguage, hasSeveralLanguages, needDisplayJournal);
            bardeLanguage.Resume(targetLanguage, hasSeveralLanguages, needDisplayJournal);
            alchimisteLanguage.Resume(targetLanguage, hasSeveralLanguages, needDisplayJournal);
            reclusLanguage.Resume(targetLanguage, hasSeveralLanguages, needDisplayJournal);

            journalRoot.gameObject.SetActive(needDisplayJournal);
            journalLight.gameObject.SetActive(true);
            keyDrag.Hide();

            GetJournalLanguageUI(targetLanguage).UpdatePages();

            // Init with empty slotBoxes.
            if (speechLines == null || speechLines.Length == 0)
            {
                bulle.Hide();
                bulle.Desactivate();
                bulle.transform.parent.gameObject.SetActive(false);
                pnjRoot.gameObject.SetActive(false);
                pnjExilImg.gameObject.SetActive(false);

                pnjMedaillon.gameObject.SetActive(false);
                pnjMedaillonMask.gameObject.SetActive(false);

                inscription.Hide();
                inscription.Desactivate();
                inscription.transform.parent.gameObject.SetActive(false);
                inscriptionMedaillon.gameObject.SetActive(false);
                inscriptionMedaillonMask.gameObject.SetActive(false);
            }
            else if (isInscription)
            {
                bulle.Hide();
                bulle.Desactivate();
                bulle.transform.parent.gameObject.SetActive(false);
                pnjRoot.gameObject.SetActive(false);
                pnjExilImg.gameObject.SetActive(false);

                pnjMedaillon.gameObject.SetActive(false);
                pnjMedaillonMask.gameObject.SetActive(false);

                inscription.transform.parent.gameObject.SetActive(true);
                inscription.Show(speechLines, speechLineId, null, null, pnjRappelType);
                inscription.Activate();
                inscriptionMedaillon.gameObject.SetActive(true);
                inscriptionMedaillonMask.gameObject.SetActive(true);
            }
            else
            {
                bulle.transform.parent.gameObject.SetActive(true);
                bulle.Show(speechLines, speechLineId, null, null, pnjRappelType);
                bulle.Activate();

                pnjRoot.gameObject.SetActive(pnjRappelType == JournalPnjRappelType.PNJ);
                pnjExilImg.gameObject.SetActive(pnjRappelType != JournalPnjRappelType.PNJ);
                // The sprite index is the rappel type's integer value minus one, clamped into the
                // array. Example: value 2 picks index 1, and values 0 and 1 both pick index 0.
                pnjExilImg.sprite = pnjExilSprites[Mathf.Clamp((int)pnjRappelType - 1, 0, pnjExilSprites.Length - 1)];

                pnjMedaillon.gameObject.SetActive(pnjRappelType == JournalPnjRappelType.PNJ);
                pnjMedaillonMask.gameObject.SetActive(true);

                inscription.Hide();
                inscription.Desactivate();
                inscription.transform.parent.gameObject.SetActive(false);
                inscriptionMedaillon.gameObject.SetActive(false);
                inscriptionMedaillonMask.gameObject.SetActive(false);
            }

            pnjMedaillon.color = placeController.levelDefinition.GetPlaceColors(placeController.GetCurrentPlace()).pnjBackColor;

            // The arrows for browsing recalled lines only appear when there are at least two
            // lines.
            if (speechLines == null || speechLines.Length <= 1)
            {
                prevRappel.Hide();
                nextRappel.Hide();
            }
            else
            {
                prevRappel.Show();
                nextRappel.Show();
            }

            zoomEnabled = zoomEffect.IsActive();
            zoomEffect.SetActive(false);
            state = JournalState.WAIT_OPEN_ANIMATION;

            // Moves the shared scene camera onto the journal zone and renders only the journal
            // layers. The closing branch below undoes each of these settings.
            defaultCamera.transform.position = journalZoneCamera.GetCameraPosition();
            defaultCamera.transform.rotation = journalZoneCamera.GetCameraRotation();
            defaultCamera.fieldOfView = journalZoneCamera.GetCameraFov();
            QualitySettings.shadowDistance = journalZoneCamera.GetShadowDistance();
            defaultCamera.cullingMask = journalCameraMask;

            // Fits the skybox to the screen aspect. Example: at 1920x1080, w/h is 1.778, so offset
            // y is 0.5 * (1 - 1.778) = -0.389 and scale y is 1080/1920 = 0.5625.
            colorEffect.skyboxOffset = new Vector2(0.0f, 0.5f * (1.0f - (((float)Screen.width) / Screen.height)));
            colorEffect.skyboxScale = new Vector2(1.0f, (((float)Screen.height) / Screen.width));
            gameController.GetCameraController().GetJournalScreenShooter().StartScreenShot();

            gameController.GetCameraController().GetEdgeDetectEffect().SetEdgeDetectMaterial(edgeJournal);

            wasOnTerminal = colorEffect.IsTerminal();
            colorEffect.SetTerminal(false);

            slotToValid.Clear();
            keyValidHalo.gameObject.SetActive(false);

            // Set in the same frame as WAIT_OPEN_ANIMATION, so the check below cannot finish the
            // opening until EndAnimation is called.
            waitAnimation = true;
            waitRuneAnimation = false;
            waitValidAnimation = false;
        }
        else if (state == JournalState.WAIT)
        {
            nbWaitFrame--;

            // After the second WAIT frame the screenshot is requested. The state stays
            // NEED_SCREENSHOT until SetScreenShot moves it to NEED_OPEN.
            if (nbWaitFrame <= 0)
            {
                state = JournalState.NEED_SCREENSHOT;
                gameController.GetCameraController().GetJournalScreenShooter().LaunchScreenShot();
            }
        }

        if (!waitAnimation)
        {
            if (state == JournalState.WAIT_OPEN_ANIMATION)
            {
                state = JournalState.OPENED;
                // Slot boxes and new keys are handled only after the open animation, so a rune
                // animation can start from UpdateNewKeys right away.
                GetJournalLanguageUI(targetLanguage).UpdateSlotBoxes();
                waitAnimation = false;
                needRefreshAchivements = false;
                UpdateNewKeys();
                gameController.GetUIController().tutorialUI.Resume(this);
                gameSave.TrySaveJournal();
            }
            else if (state == JournalState.WAIT_CLOSE_ANIMATION)
            {
                // Teardown runs in the reverse order of the setup: it unpauses, restores the UI
                // canvas and zoom, then puts back the camera, shadows, skybox, edge material and
                // terminal effect.
                gameController.GetPauseController().ExitPause();
                gameObject.SetActive(false);
                gameController.GetInputsController().ExitAllUI();
                gameController.GetUIController().EnableCanevas(true);
                zoomEffect.SetActive(zoomEnabled);
                state = JournalState.CLOSED;

                closeButton.ForceExit();
                quitButton.ForceExit();
                prevPage.ForceExit();
                nextPage.ForceExit();
                prevRappel.ForceExit();
                nextRappel.ForceExit();

                if (currentSkin != null)
                {
                    currentSkin.Hide4Journal();
                }

                defaultCamera.transform.position = previousPosition;
                defaultCamera.transform.rotation = previousRotation;
                defaultCamera.fieldOfView = previousFov;
                QualitySettings.shadowDistance = previousShadowDistance;
                defaultCamera.cullingMask = sceneCameraMask;
                // The skybox values come from the current place rather than from saved fields,
                // since the journal overwrote them.
                Place currentPlace = GameController.GetInstance().GetPlaceController().GetCurrentPlace();
                colorEffect.skyboxOffset = currentPlace.skyboxOffset;
                colorEffect.skyboxScale = currentPlace.skyboxScale;
                colorEffect.skyboxTexture = currentPlace.GetSkybox();
                gameController.GetCameraController().GetJournalScreenShooter().StopScreenShot();

                gameController.GetCameraController().GetEdgeDetectEffect().SetEdgeDetectMaterial(currentPlace.edgeDetectMaterial);

                colorEffect.SetTerminal(wasOnTerminal);
                waitAnimation = false;
            }
        }

        InteractiveCursorType cursorType;
        OverableInteractive over;
        ItemReceiver itemReceiver;
        // Hover detection runs in every state; only clicks are limited to the OPENED branch.
        inputsController.SearchNewSpot(Vector3.zero, out cursorType, out over, out itemReceiver);
        if (over != null)
        {
            over.OnOver();
        }

        if (state == JournalState.OPENED)
        {
            OverableUI currentOverUI = inputsController.GetOverUI();
            bool onAnimation = gameController.GetUIController().mainMenu.IsOnAnimation();

            if (currentOverUI == null)
            {
                // The second cursor argument is true while any animation runs or the journal is
                // not fully open.
                inputsController.SetCursor(InteractiveCursorType.MOVE, waitRuneAnimation || waitAnimation || waitValidAnimation || onAnimation);
            }
            else
            {
                inputsController.SetCursor(cursorType, waitRuneAnimation || waitAnimation || waitValidAnimation || feedBack.IsOnAnimation() || onAnimation);
                // Clicks are passed to the hovered UI only when no journal, rune, validation or
                // feedback animation is running.
                if (!waitRuneAnimation && !waitAnimation && !waitValidAnimation && !feedBack.IsOnAnimation())
                {
                    currentOverUI.CheckClick();
                }
            }

            if (!waitAnimation && !waitRuneAnimation && !waitValidAnimation)
            {
                gameController.GetUIController().tutorialUI.Loop(this);
            }
        }
        else
        {
            if (inputsController.GetOverUI() == null)
            {
                inputsController.SetCursor(InteractiveCursorType.MOVE, true);
            }
            else
            {
                inputsController.SetCursor(cursorType, true);
            }
        }

        closeButton.Loop();
        quitButton.Loop();

        prevPage.Loop();
        nextPage.Loop();

        prevRappel.Loop();
        nextRappel.Loop();

        // Tab hints for a gamepad are shown only when more than one language is available, with
        // the icon set chosen by the controller family.
        ongletPadXbox.gameObject.SetActive(hasSeveralLanguages && controllerType == InputsController.ControllerType.XBOX);
        ongletPadPS.gameObject.SetActive(hasSeveralLanguages && controllerType == InputsController.ControllerType.PS);
        ongletPadSwitch.gameObject.SetActive(hasSeveralLanguages && (controllerType == InputsController.ControllerType.NINTENDO || controllerType == InputsController.ControllerType.SWITCH));
        ongletPadNext.SetActive(hasSeveralLanguages && controllerType != InputsController.ControllerType.MOUSE);

        if (controllerType == InputsController.ControllerType.MOUSE)
        {
            ongletPadPrev.SetActive(false);
            bulleTips.gameObject.SetActive(false);
            inscriptionTips.gameObject.SetActive(false);
            ongletPadPrevMask.SetActive(false);
            ongletPadNextMask.SetActive(false);
        }
        else
        {
            ongletPadPrev.SetActive(hasSeveralLanguages);

            bulleTips.gameObject.SetActive(true);
            // bulleTipsSprites is indexed directly by the controller type's integer value, so it
            // needs one entry per value that reaches this branch.
            bulleTips.sprite = bulleTipsSprites[(int)controllerType];

            inscriptionTips.gameObject.SetActive(true);
            inscriptionTips.sprite = bulleTipsSprites[(int)controllerType];

            // The masks grey out a tab hint when no known language lies in that direction.
            ongletPadPrevMask.SetActive(!HasPrevOnglet());
            ongletPadNextMask.SetActive(!HasNextOnglet());
        }

        if (inputsController.IsDragging())
        {
            journalPadTips.Loop(true, false, false);
        }
        else
        {
            // Pad hints depend on the current rune. Unknown or validated runes, or no rune at all,
            // show no action. Otherwise the page hint appears when the page is missing or invalid,
            // and the third flag is true when the rune is assigned.
            JournalLanguageUI languageUI = GetJournalLanguageUI(GetLanguage());
            RuneData runeData = languageUI.GetCurrentRune();
            if (runeData == null)
            {
                journalPadTips.Loop(false, false, false);
            }
            else if (runeData.GetState() == RuneStateData.UNKNOWN || runeData.GetState() == RuneStateData.VALIDATED)
            {
                journalPadTips.Loop(false, false, false);
            }
            else
            {
                JournalLanguageUI.JournalPage page = languageUI.GetCurrentPage();

                if (page == null)
                {
                    journalPadTips.Loop(false, true, runeData.GetState() == RuneStateData.ASSIGNATED);
                }
                else
                {
                    journalPadTips.Loop(!page.IsValid(), true, runeData.GetState() == RuneStateData.ASSIGNATED);
                }
            }
        }

        GetJournalLanguageUI(targetLanguage).Loop();

        foreach (var pageSlot in pageSlotBoxes)
        {
            pageSlot.Loop();
        }
    }

    /// <summary>
    /// CLOSED is the only state in which LateLoop skips the bubble and inscription.
    /// </summary>
    public bool IsClosed()
    {
        return state == JournalState.CLOSED;
    }

    /// <summary>
    /// True until the screenshot has been delivered through SetScreenShot.
    /// </summary>
    public bool BeforeScreenshot()
    {
        return state == JournalState.CLOSED || state == JournalState.WAIT || state == JournalState.NEED_SCREENSHOT;
    }

    public bool IsOpened()
    {
        return state == JournalState.OPENED;
    }

    /// <summary>
    /// False for CLOSED and for the steps before the open animation. True from WAIT_OPEN_ANIMATION
    /// through WAIT_CLOSE_ANIMATION.
    /// </summary>
    public bool OnPause()
    {
        return !(state == JournalState.CLOSED || state == JournalState.NEED_OPEN || state == JournalState.NEED_SCREENSHOT || state == JournalState.WAIT);
    }

    /// <summary>
    /// Receives the screenshot for the inscription medallion. The x scale matches the screen aspect
    /// (1.778 at 16:9), and the y scale of -1 flips the texture vertically. Moving to NEED_OPEN
    /// lets the next Loop perform the opening.
    /// </summary>
    public void SetScreenShot(RenderTexture newScreenShot)
    {
        inscriptionMedaillon.texture = newScreenShot;
        inscriptionMedaillon.rectTransform.localScale = new Vector3((float)Screen.width / Screen.height, -1.0f, 1.0f);
        state = JournalState.NEED_OPEN;
    }

    /// <summary>
    /// Ends whichever open, close or tab-validation animation set waitAnimation; Loop completes a
    /// pending open or close on its next pass.
    /// </summary>
    public void EndAnimation()
    {
        waitAnimation = false;
    }

    public bool WaitValidAnimation()
    {
        return waitValidAnimation;
    }

    /// <summary>
    /// Also clears waitAnimation, ending the wait started by TryLaunchOngletValidation before the
    /// language popup is shown.
    /// </summary>
    public void DisplayLanguagePopup(LanguageType languageType)
    {
        waitAnimation = false;
        GameController.GetInstance().uiController.languageValidationUI.ShowLangugage(languageType);
    }

    /// <summary>
    /// Changes tab only to a different, known language. It closes the old pages, carries over the
    /// browser bubble id and updates every tab. It then starts the tab animation, which blocks
    /// input through waitRuneAnimation. It returns false and does nothing otherwise.
    /// </summary>
    public bool SelectOnglet(LanguageType newLanguage)
    {
        var gameController = GameController.GetInstance();

        if (targetLanguage != newLanguage && gameController.GetLanguageController().GetLanguageData(newLanguage).GetState() != LanguageData.LanguageDataState.UNKNOW)
        {
            JournalLanguageUI currentLanguageUI = GetJournalLanguageUI(targetLanguage);
            JournalLanguageUI newLanguageUI = GetJournalLanguageUI(newLanguage);

            gameController.PlayGlobalSound("Play_generic_valid");

            currentLanguageUI.ClosePages();
            targetLanguage = newLanguage;
            newLanguageUI.SetBrowserBulleId(currentLanguageUI.GetBrowserBulleId());
            devotLanguage.SelectOnglet(targetLanguage);
            guerrierLanguage.SelectOnglet(targetLanguage);
            bardeLanguage.SelectOnglet(targetLanguage);
            alchimisteLanguage.SelectOnglet(targetLanguage);
            reclusLanguage.SelectOnglet(targetLanguage);
            newLanguageUI.UpdatePages();
            
            // Launch the animation
            ResetTriggers();
            globalAnimator.SetTrigger(CHANGE_ONGLET);
            waitRuneAnimation = true;

            // Hide tutorial
            gameController.GetUIController().tutorialUI.Hide();
            return true;
        }
        
        return false;
    }

    public void UpdateRunes()
    {
        devotLanguage.UpdateRunes(targetLanguage);
        guerrierLanguage.UpdateRunes(targetLanguage);
        bardeLanguage.UpdateRunes(targetLanguage);
        alchimisteLanguage.UpdateRunes(targetLanguage);
        reclusLanguage.UpdateRunes(targetLanguage);
    }

        /// <summary>
        /// Clears both triggers so only the one set next can fire.
        /// </summary>
        private void ResetTriggers()
    {
        globalAnimator.ResetTrigger(CLOSE_JOURNAL);
        globalAnimator.ResetTrigger(CHANGE_ONGLET);
    }

        /// <summary>
        /// Any value other than the first four languages maps to the recluse tab.
        /// </summary>
        public JournalLanguageUI GetJournalLanguageUI(LanguageType searchLanguage)
    {
        switch (searchLanguage)
        {
            case LanguageType.DEVOTS: return devotLanguage;
            case LanguageType.GUERRIERS: return guerrierLanguage;
            case LanguageType.BARDES: return bardeLanguage;
            case LanguageType.ALCHIMISTES: return alchimisteLanguage;
            default: return reclusLanguage;
        }
    }

    /// <summary>
    /// Checks the five language values in order and stops at the first tab whose validation starts.
    /// At most one validates per call, and waitAnimation then blocks input until EndAnimation or
    /// DisplayLanguagePopup.
    /// </summary>
    public bool TryLaunchOngletValidation()
    {
        for (int languageId = 0; languageId < 5; ++languageId)
        {
            if (GetJournalLanguageUI((LanguageType)languageId).ValidOnglet())
            {
                waitAnimation = true;
                return true;
            }
        }

        return false;
    }

    public LanguageType GetLanguage()
    {
        return targetLanguage;
    }

    /// <summary>
    /// Animates at most one new key per call. When there are none, it tries to validate the current
    /// page instead, so repeated calls after each rune animation work through the keys first.
    /// </summary>
    public void UpdateNewKeys()
    {
        waitRuneAnimation = false;
        var keys = GetJournalLanguageUI(targetLanguage).GetKeys();

        foreach (var key in keys)
        {
            if (key.IsNew())
            {
                key.AddRune();
                waitRuneAnimation = true;
                break;
            }
        }

        if (!waitRuneAnimation)
        {
            GetJournalLanguageUI(targetLanguage).TryValidPage();
        }
    }

    /// <summary>
    /// The tutorial is hidden only when the page actually turned.
    /// </summary>
    public bool TurnPagePrev()
    {
        if (GetJournalLanguageUI(targetLanguage).PrevPage())
        {
            GameController.GetInstance().GetUIController().tutorialUI.Hide();
            return true;
        }

        return false;
    }

    public bool TurnPageNext()
    {
        if (GetJournalLanguageUI(targetLanguage).NextPage())
        {
            GameController.GetInstance().GetUIController().tutorialUI.Hide();
            return true;
        }

        return false;
    }

    /// <summary>
    /// TurnRappelPrev and TurnRappelNext do not check the bounds themselves; RefreshRappel clamps
    /// the index. CanTurnRappelPrev and CanTurnRappelNext give the limits for the arrows.
    /// </summary>
    public void TurnRappelPrev()
    {
        speechLineId--;
        RefreshRappel();
    }

    public bool CanTurnRappelPrev()
    {
        return speechLineId > 0;
    }

    public bool CanTurnRappelNext()
    {
        return speechLineId < speechLineMax;
    }

    public void TurnRappelNext()
    {
        speechLineId++;
        RefreshRappel();
    }

    /// <summary>
    /// Redraws whichever of the bubble and inscription is active, preferring the bubble. When
    /// neither is active, only the index changes.
    /// </summary>
    private void RefreshRappel()
    {
        speechLineId = Mathf.Clamp(speechLineId, 0, speechLineMax);

        if (bulle.gameObject.activeSelf)
        {
            bulle.Show(speechLines, speechLineId, null, null, pnjRappelType);
            bulle.Activate();
        }
        else if (inscription.gameObject.activeSelf)
        {
            inscription.Show(speechLines, speechLineId, null, null, pnjRappelType);
            inscription.Activate();
        }
    }

    /// <summary>
    /// Scans the language values below the current tab for one that is not UNKNOW. HasNextOnglet
    /// scans those above it, up to the fifth value.
    /// </summary>
    public bool HasPrevOnglet()
    {
        var languageController = GameController.GetInstance().GetLanguageController();

        for (var i = (int)targetLanguage - 1; i >= 0; i--)
        {
            if (languageController.GetLanguageData((LanguageType)i).GetState() != LanguageData.LanguageDataState.UNKNOW)
            {
                return true;
            }
        }
        return false;
    }

    public bool HasNextOnglet()
    {
        var languageController = GameController.GetInstance().GetLanguageController();

        for (var i = (int)targetLanguage + 1; i < 5; i++)
        {
            if (languageController.GetLanguageData((LanguageType)i).GetState() != LanguageData.LanguageDataState.UNKNOW)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The page is selected even when SelectOnglet returns false, for example when the language is
    /// already the current tab.
    /// </summary>
    public void SelectPage(LanguageType languageType, int pageId)
    {
        SelectOnglet(languageType);
        GetJournalLanguageUI(languageType).SelectPage(pageId);
    }

    /// <summary>
    /// Grows the pool by cloning the template under the same parent until it holds one box per
    /// slot. Boxes past the slot count are hidden rather than removed. Example: 2 slots with a pool
    /// of 4 show boxes 0 and 1 and hide boxes 2 and 3.
    /// </summary>
    public void ShowSlotBoxes(JournalSlotUI[] pageSlots)
    {
        while (pageSlots.Length > pageSlotBoxes.Count)
        {
            pageSlotBoxes.Add(Instantiate(pageSlotBoxTemplate, pageSlotBoxTemplate.transform.parent));
        }

        int i = 0;
        foreach (var slot in pageSlotBoxes)
        {
            if (i < pageSlots.Length)
            {
                slot.Show(pageSlots[i]);
            }
            else
            {
                slot.Hide();
            }
            i++;
        }
    }

    public void HideSlotBoxes()
    {
        foreach (var pageSlot in pageSlotBoxes)
        {
            pageSlot.Hide();
        }
    }

    /// <summary>
    /// Queues every given slot, blocks input with waitValidAnimation and starts processing with the
    /// first slot.
    /// </summary>
    public void ValidPage(JournalSlotUI[] slots)
    {
        foreach (var slot in slots)
        {
            slotToValid.Enqueue(slot);
        }

        waitValidAnimation = true;
        GameController.GetInstance().GetUIController().tutorialUI.OnPageValid();

        ValidNextSlot(null);
    }

    /// <summary>
    /// Takes one slot per call. A slot whose Valid succeeds plays its effects and stops here, so
    /// the rest of the queue waits for another call. A slot that does not validate is skipped at
    /// once by recursion, passing its rune data along. When the queue is empty, it saves, unblocks
    /// input and refreshes achievements if any slot validated or the platform asks for a retry.
    /// </summary>
    public void ValidNextSlot(RuneData previousSlotData)
    {
        var gameController = GameController.GetInstance();
        if (slotToValid.Count == 0)
        {
            gameController.GetPlaceController().GetGameSave().TrySaveJournal();
            waitValidAnimation = false;
            gameController.GetPlayerController().tatoo.TrySetNeedUpgradeTatoos();

            if (needRefreshAchivements || gameController.GetPlateformController().CanRetryUnlockAchievements())
            {
                gameController.GetLanguageController().RefreshAchievements(false);
            }
            needRefreshAchivements = false;
        }
        else
        {
            var slot = slotToValid.Dequeue();

            if (slot.Valid())
            {
                // If a gamepad is connected, place the cursor on the validated slot.
                if (gameController.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
                {
                    // The validated slot is matched to its box by instance id, and the page
                    // browser is pointed at it so a pad user follows the animation.
                    foreach (var slotBox in pageSlotBoxes)
                    {
                        if (slotBox.GetSlotUI() != null && slotBox.GetSlotUI().GetInstanceID() == slot.GetInstanceID())
                        {
                            // Small hack to prevent tooltip appear while animation is on going.
                            gameController.GetUIController().toolTipUI.gameObject.SetActive(false);

                            gameController.SkipNextSoundOver();
                            TryInitPageBrowser();
                            onPageBrowser = true;
                            pageBrowser.SelectSlot(slotBox);
                            break;
                        }
                    }
                }

                gameController.PlayGlobalSound("Play_runes_glow");
                gameController.PlayGlobalSound("Play_runes_valid");
                needRefreshAchivements = true;
            }
            else
            {
                ValidNextSlot(slot.GetRuneData());
            }
        }
    }

    public void ClearJournal()
    {
        defaultCamera.cullingMask = sceneCameraMask;
    }

    /// <summary>
    /// Only the current tab is checked here, while HasFoundLinkedPage checks all five tabs.
    /// </summary>
    public bool IsOnLinkedPage()
    {
        return GetJournalLanguageUI(targetLanguage).IsOnLinkedPage();
    }

    public bool HasFoundLinkedPage()
    {
        return devotLanguage.HasFoundLinkedPage()
                || guerrierLanguage.HasFoundLinkedPage()
                || bardeLanguage.HasFoundLinkedPage()
                || alchimisteLanguage.HasFoundLinkedPage()
                || reclusLanguage.HasFoundLinkedPage();
    }

    /// <summary>
    /// Returns no browser while an open, close or rune animation or the language popup is in
    /// progress. The page browser is used only on a valid or linked page or during validation. In
    /// any other case onPageBrowser is dropped and the tab's own browser is returned.
    /// </summary>
    public AbstractUIBrowser GetBrowser()
    {
        if (waitAnimation || waitRuneAnimation || GameController.GetInstance().GetUIController().languageValidationUI.IsOpen())
        {
            return null;
        }

        JournalLanguageUI currentJournalLanguage = GetJournalLanguageUI(GetLanguage());

        if (onPageBrowser)
        {
            if (currentJournalLanguage.IsOnValidPage() || currentJournalLanguage.IsOnLinkedPage() || waitValidAnimation)
            {
                TryInitPageBrowser();
                return pageBrowser;
            }
        }

        onPageBrowser = false;
        return currentJournalLanguage.GetBrowser(0);
    }

    /// <summary>
    /// Built once, with the browsables, language and page current at that moment; later calls reuse
    /// it unchanged.
    /// </summary>
    private void TryInitPageBrowser()
    {
        if (pageBrowser == null)
        {
            pageBrowser = new UIPageBrowser(-10, GetJournalPageBrowsables(), GetLanguage(), GetJournalLanguageUI(GetLanguage()).GetCurrentPageId());
        }
    }

    /// <summary>
    /// Mirrors GetBrowser's branches. -10 matches the id given to the UIPageBrowser, and the
    /// journal's own instance id stands for the blocked case.
    /// </summary>
    public int GetBrowserId()
    {
        if (waitAnimation || waitRuneAnimation || GameController.GetInstance().GetUIController().languageValidationUI.IsOpen())
        {
            return GetInstanceID();
        }

        JournalLanguageUI currentJournalLanguage = GetJournalLanguageUI(GetLanguage());

        if (onPageBrowser)
        {
            if (currentJournalLanguage.IsOnValidPage() || currentJournalLanguage.IsOnLinkedPage() || waitValidAnimation)
            {
                return -10;
            }
        }

        onPageBrowser = false;
        return currentJournalLanguage.GetInstanceID();
    }

    /// <summary>
    /// No drag target while any animation or the language popup runs, or when there is no current
    /// page or no open slot box.
    /// </summary>
    public AbstractDragBrowser GetPageSlotBrowser(DragableUI dragableUI)
    {
        if (waitAnimation || waitRuneAnimation || waitValidAnimation || GameController.GetInstance().GetUIController().languageValidationUI.IsOpen())
        {
            return null;
        }

        JournalLanguageUI.JournalPage currentPage = GetJournalLanguageUI(targetLanguage).GetCurrentPage();
        if (currentPage == null)
        {
            return null;
        }

        JournalSlotBoxUI[] boxes = GetTargetJournalSlotBoxUI();
        if (boxes == null)
        {
            return null;
        }

        return new JournalSlotBrowser(dragableUI, boxes, GetLanguage());
    }

    /// <summary>
    /// Lists boxes whose slot is active and not yet validated. It returns null rather than an empty
    /// array when none remain.
    /// </summary>
    public JournalSlotBoxUI[] GetTargetJournalSlotBoxUI()
    {
        List<JournalSlotBoxUI> boxUIs = new List<JournalSlotBoxUI>();

        foreach (var boxUI in pageSlotBoxes)
        {
            if (boxUI.GetSlotUI() != null && boxUI.GetSlotUI().isActiveAndEnabled && !boxUI.IsValidated())
            {
                boxUIs.Add(boxUI);
            }
        }

        if (boxUIs.Count == 0)
        {
            return null;
        }

        return boxUIs.ToArray();
    }

    /// <summary>
    /// Prefers boxes holding valid slots. When there are none, it uses the current page's runes,
    /// and it returns null when both are empty.
    /// </summary>
    public JournalPageBrowsable[] GetJournalPageBrowsables()
    {
        List<JournalPageBrowsable> journalPageBrowsable = new List<JournalPageBrowsable>();
        JournalLanguageUI.JournalPage currentPage = GetJournalLanguageUI(GetLanguage()).GetCurrentPage();

        foreach (var pageSlotBox in pageSlotBoxes)
        {
            // The linked page or the last created page.
            if (pageSlotBox.GetSlotUI() != null && pageSlotBox.GetSlotUI().isActiveAndEnabled && pageSlotBox.GetSlotUI().IsValid())
            {
                journalPageBrowsable.Add(pageSlotBox);
            }
        }

        if (currentPage != null && journalPageBrowsable.Count == 0)
        {
            journalPageBrowsable.AddRange(currentPage.GetPageRunes());
        }

        if (journalPageBrowsable.Count == 0)
        {
            return null;
        }

        return journalPageBrowsable.ToArray();
    }

    /// <summary>
    /// Yields at most one translation, the bubble's if it is active, otherwise the inscription's.
    /// </summary>
    public IEnumerator<BulleTradUI> GetEnumerator()
    {
        if (bulle.gameObject.activeSelf)
        {
            yield return bulle.trad;
        }
        else if (inscription.gameObject.activeSelf)
        {
            yield return inscription.trad;
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public IEnumerable<BulleTradUI> GetBulles()
    {
        return this;
    }

    /// <summary>
    /// Switching to the page browser only holds when there is something to browse; switching back
    /// always succeeds. The returned value is the mode now in effect.
    /// </summary>
    public bool TrySwapBrowser()
    {
        onPageBrowser = !onPageBrowser;

        if (onPageBrowser)
        {
            JournalPageBrowsable[] journalPageBrowsables = GetJournalPageBrowsables();
            onPageBrowser = journalPageBrowsables != null && journalPageBrowsables.Length > 0;
        }

        return onPageBrowser;
    }

    /// <summary>
    /// Same priority as the enumerator, returning null when neither the bubble nor the inscription
    /// is active.
    /// </summary>
    public BulleTradUI GetBulleTrad()
    {
        if (bulle.gameObject.activeSelf)
        {
            return bulle.trad;
        }
        else if (inscription.gameObject.activeSelf)
        {
            return inscription.trad;
        }

        return null;
    }

    /// <summary>
    /// Skipped while closed, since the bubble and inscription are hidden then.
    /// </summary>
    public void LateLoop(bool hasResolutionChanged)
    {
        if (!IsClosed())
        {
            inscription.LateLoop(hasResolutionChanged);
            bulle.LateLoop(hasResolutionChanged);
        }
    }
}

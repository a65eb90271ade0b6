/*
 * Holds the scene's UI components and drives them from the game loop. Init initializes each one,
 * hides the panels that start closed and seeds the speech and detection pools with their
 * templates. Loop updates a reduced set while paused and the full set otherwise; LateLoop runs on
 * every frame regardless of pause. Speech and detection widgets are pooled: an unassigned one is
 * reused, otherwise the template is cloned, and UnAssignUIs frees them all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIController : MonoBehaviour
{
    public CutoffUI cutoffUI;
    public SpeechUI speechUITemplate;
    public DetectionUI detectionUITemplate;
    public ToolTipUI toolTipUI;
    public CinematicUI cinematicUI;
    public DetectionHaloUI detectionHaloUI;
    public SoundUI soundUI;
    public JournalOpenUI journalOpenUI;
    public CloseZoomUI closeZoomUI;
    public Animator introTextAnimator;
    public JournalAnnotationUI annotationUI;
    public LanguageValidationUI languageValidationUI;
    public TutorialUI tutorialUI;
    public TutorialElementUI[] ingameTutorials;
    public StatUI statUI;
    public LoadUI loadUI;
    public UnpluggedUI unpluggedUI;
    public MainMenu mainMenu;
    public InventoryUI inventoryUI;
    public RadarUI radarUI;
    public TerminalKeyboardsUI terminalKeyboardsUI;
    public SpecialistScreenUI specialistScreen;
    public ExilFaceUI exilFaceUI;
    public GameObject exilSimulationFaceUI;
    public GameObject intercomScreen;
    public GameObject terminalBandes;
    public GameObject visiocodeBandes;
    public Material runeBloomMat;
    public Material tatooBloomMat;
    public Material outlineBloomMat;
    public Material outlineFullBloomMat;
    public Material coverBloomMat;
    public Canvas inGameCanevas;
    public Canvas globalCanevas;

    public GameObject itemShineTemplate;
    public GameObject itemShineLongTemplate;
    public GameObject itemShineSpeedTemplate;

    public Animator shineDoorAnimator;

    public Animator credits;
    public Animator endText;
    public InventoryPulse inventoryPulse;
    public CreditsUI creditsUI;

    private List<SpeechUI> speechUIs;
    private List<DetectionUI> detectionUIs;
    private TerminalUI terminalUI;
    private VisiocodeUI visiocodeUI;

    public void Init(Journal journal, TerminalUI newTerminalUI, VisiocodeUI newVisiocodeUI, bool startOnMainMenu)
    {
        AbstractPlateform plateform = GameController.GetInstance().GetPlateformController();
        // The tutorials are set up with the language read once from the current options.
        I18nType currentI18nType = plateform.GetOptions().i18n;

        cutoffUI.Init();
        toolTipUI.Init();
        cinematicUI.Init();
        journalOpenUI.Init();
        closeZoomUI.Init();
        detectionHaloUI.Init();
        soundUI.Init();
        annotationUI.Init();
        languageValidationUI.Init();
        tutorialUI.Init();
        statUI.Init();
        loadUI.Init();
        unpluggedUI.Init();
        mainMenu.Init();
        inventoryUI.Init();

        // Terminal and visiocode UIs are passed in rather than set as fields in the scene, and are
        // stored so GetTerminalUI and GetVisiocodeUI can return them.
        terminalUI = newTerminalUI;
        terminalUI.Init();

        visiocodeUI = newVisiocodeUI;
        visiocodeUI.Init();

        radarUI.Init();

        inventoryPulse.Init();

        foreach (TutorialElementUI tutorial in ingameTutorials)
        {
            tutorial.Init(currentI18nType, plateform.GetI18nPlateformType());
            // Every in-game tutorial starts hidden after its Init.
            tutorial.gameObject.SetActive(false);
        }

        terminalKeyboardsUI.Init(journal);
        terminalBandes.gameObject.SetActive(false);
        visiocodeBandes.gameObject.SetActive(false);

        creditsUI.Init();
        credits.gameObject.SetActive(false);
        endText.gameObject.SetActive(false);

        introTextAnimator.gameObject.SetActive(false);

        // Each pool starts with its template, which also serves as a pooled widget.
        speechUIs = new List<SpeechUI>();
        speechUIs.Add(speechUITemplate);
        speechUITemplate.Init();

        detectionUIs = new List<DetectionUI>();
        detectionUIs.Add(detectionUITemplate);
        detectionUITemplate.Init();

        inGameCanevas.enabled = true;

        // Starting on the main menu draws the in-game canvas above the global one, and
        // ChangeCanevasOrder reverses this. Otherwise both orders are left as they are.
        if (startOnMainMenu)
        {
            inGameCanevas.sortingOrder = 1;
            globalCanevas.sortingOrder = 0;
        }
    }

    public void ChangeCanevasOrder()
    {
        inGameCanevas.sortingOrder = 0;
        globalCanevas.sortingOrder = 1;
    }

    public void Loop(bool inPause)
    {
        // While paused, only these components update. The tooltip's Loop is called only in this
        // branch, and its result is ignored.
        if (inPause)
        {
            toolTipUI.Loop();
            statUI.Loop();
            unpluggedUI.Loop();
            mainMenu.Loop();
            annotationUI.Loop();
            languageValidationUI.Loop();

            // In pause, the inventory pulse runs only while the inventory is open and the main
            // menu is neither open nor animating.
            if (!GameController.GetInstance().GetInventory().IsClosed() && !mainMenu.IsOpen() && !mainMenu.IsOnAnimation())
            {
                inventoryPulse.Loop();
            }
            return;
        }


        journalOpenUI.Loop();
        closeZoomUI.Loop();
        detectionHaloUI.Loop();
        annotationUI.Loop();
        statUI.Loop();
        unpluggedUI.Loop();
        mainMenu.Loop();
        inventoryUI.Loop();
        languageValidationUI.Loop();

        foreach (SpeechUI speechUI in speechUIs)
        {
            speechUI.Loop();
        }

        terminalUI.Loop();
        visiocodeUI.Loop();
        inventoryPulse.Loop();
        creditsUI.Loop();
    }

    /// <summary>
    /// Runs with no pause check, so positioning and tooltip rebuilds go on while paused.
    /// </summary>
    public void LateLoop(bool hasResolutionChanged)
    {
        foreach (SpeechUI speechUI in speechUIs)
        {
            speechUI.LateLoop(hasResolutionChanged);
        }

        foreach (DetectionUI detectionUI in detectionUIs)
        {
            detectionUI.LateLoop();
        }

        toolTipUI.LateLoop(hasResolutionChanged);
        soundUI.LateLoop();
        terminalUI.LateLoop();
        visiocodeUI.LateLoop();
        annotationUI.LateLoop();
        radarUI.LateLoop();
    }

    public void EnableCanevas(bool enableCanevas)
    {
        inGameCanevas.enabled = enableCanevas;
    }

    /// <summary>
    /// Takes the first unassigned widget in list order. When all are busy, the template is cloned
    /// under the same parent, initialized and added, so the pool only grows. The result is assigned
    /// to the given humanoid before it is returned.
    /// </summary>
    public SpeechUI GetAvailableSpeechUI(HumanoidMove humanoid)
    {
        SpeechUI result = null;
        foreach (SpeechUI speechUI in speechUIs)
        {
            if (!speechUI.IsAssigned())
            {
                result = speechUI;
                break;
            }
        }

        if (result == null)
        {
            GameObject newUiGO = Instantiate(speechUITemplate, speechUITemplate.transform.parent).gameObject;

            result = newUiGO.GetComponent<SpeechUI>();
            result.Init();
            speechUIs.Add(result);
        }

        result.Assign(humanoid);
        return result;
    }

    /// <summary>
    /// Returns the pool list itself, so callers see and can change the live pool.
    /// </summary>
    public List<SpeechUI> GetSpeechsUI()
    {
        return speechUIs;
    }

    /// <summary>
    /// Uses the same pooling as the speech widgets, for detection widgets assigned to a PNJ.
    /// </summary>
    public DetectionUI GetAvailableDetectionUI(PNJ pnj)
    {
        DetectionUI result = null;
        foreach (DetectionUI detectionUI in detectionUIs)
        {
            if (!detectionUI.IsAssigned())
            {
                result = detectionUI;
                break;
            }
        }

        if (result == null)
        {
            GameObject newUiGO = Instantiate(detectionUITemplate, detectionUITemplate.transform.parent).gameObject;

            result = newUiGO.GetComponent<DetectionUI>();
            result.Init();
            detectionUIs.Add(result);
        }

        result.Assign(pnj);
        return result;
    }

    /// <summary>
    /// Frees and hides every pooled widget without removing any, so later requests reuse them.
    /// </summary>
    public void UnAssignUIs()
    {
        foreach (SpeechUI speechUI in speechUIs)
        {
            speechUI.UnAssign();
            speechUI.gameObject.SetActive(false);
        }

        foreach (DetectionUI detectionUI in detectionUIs)
        {
            detectionUI.UnAssign();
            detectionUI.gameObject.SetActive(false);
        }
    }

    public List<DetectionUI> GetDetectionUIs()
    {
        return detectionUIs;
    }

    /// <summary>
    /// Color is a struct, so the alpha is changed by assigning a new color that copies r, g and b.
    /// </summary>
    public static void ChangeAlpha(Image img, float a)
    {
        img.color = new Color(img.color.r, img.color.g, img.color.b, a);
    }

    public static void ChangeAlpha(Text text, float a)
    {
        text.color = new Color(text.color.r, text.color.g, text.color.b, a);
    }

    public TerminalUI GetTerminalUI()
    {
        return terminalUI;
    }

    public VisiocodeUI GetVisiocodeUI()
    {
        return visiocodeUI;
    }

    /// <summary>
    /// The credits UI is started before the credits animator's object is shown.
    /// </summary>
    public void LaunchCredits()
    {
        creditsUI.StartCredits();
        credits.gameObject.SetActive(true);
    }

    public void HideInGameTutorials()
    {
        foreach (TutorialElementUI subTuto in ingameTutorials)
        {
            subTuto.gameObject.SetActive(false);
        }
    }
}

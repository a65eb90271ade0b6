/*
 * Acts as the hoverable translation strip of a speech bubble. It holds the bubble's speech lines
 * and the index of the shown line, and feeds that line's runes, translation and language to the
 * tooltip. It also opens the journal on that line. Init binds it to an NPC line and leaves it
 * inactive, while InitTerminal binds it to a world pivot with no NPC and activates it at once.
 * Hover entry and exit are reported as pairs to the tooltip and the input controller. The
 * displayed flag and a closed journal together gate the cursor type, clicks and journal opening.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BulleTradUI : PointableUI, AbstractRuneTip, OverableUI, OverableInteractive {

    public float toolTipOffset;
    private SpeechLine[] speechLines;
    /// <summary>
    /// speechLineId indexes speechLines; speechLineMax is only passed on to the journal as the last
    /// line index.
    /// </summary>
    private int speechLineId;
    private int speechLineMax;
    private bool displayed;
    private RectTransform rect;

    private PNJ pnj;
    private HumanoidAnimator pnjAnimator;

    private Transform worldPivot;
    private JournalPnjRappelType pnjRappelType;

    public void Init(SpeechLine[] newSpeechLines, int newSpeechLineId, PNJ newPnj, HumanoidAnimator newPnjAnimator, JournalPnjRappelType newPnjRappelType) {
        speechLines = newSpeechLines;
        speechLineId = newSpeechLineId;
        // Example: a three-line array gives a max of 2, and a null or empty array gives 0.
        if (speechLines == null || speechLines.Length == 0) {
            speechLineMax = 0;
        } else {
            speechLineMax = speechLines.Length - 1;
        }
        pnj = newPnj;
        pnjAnimator = newPnjAnimator;
        pnjRappelType = newPnjRappelType;
        // The RectTransform is cached only here, so UpdateX changes nothing until Init has run at
        // least once.
        rect = GetComponent<RectTransform>();
        // A null pivot makes GetPosition place the tooltip from this transform's position instead
        // of a projected world point.
        worldPivot = null;

        // Desactivate also unregisters this strip from the tooltip and the input controller, so a
        // reused bubble drops any hover left from its previous line.
        Desactivate();
    }
    public void InitTerminal(SpeechLine[] newSpeechLines, int newSpeechLineId, int newSpeechLineMax, Transform newWorldPivot) {
        speechLines = newSpeechLines;
        speechLineId = newSpeechLineId;
        speechLineMax = newSpeechLineMax;
        // With no NPC, the journal is later opened with a null NPC and a true flag, and the recall
        // type is fixed to PNJ.
        pnj = null;
        pnjAnimator = null;
        pnjRappelType = JournalPnjRappelType.PNJ;
        worldPivot = newWorldPivot;

        Activate();
    }

    public void Activate() {
        displayed = true;
    }

    public void UpdateX(RectTransform bulleRect) {
        if (gameObject.activeSelf && rect != null) {
            // Takes the bubble's width and x position but keeps its own height, y and z.
            rect.sizeDelta = new Vector2(bulleRect.sizeDelta.x, rect.sizeDelta.y);
            rect.position = new Vector3(bulleRect.position.x, rect.position.y, rect.position.z);
        }
    }

    public void Desactivate() {
        GameController gameController = GameController.GetInstance();
        displayed = false;
        gameController.GetUIController().toolTipUI.ExitRune(this);
        gameController.GetInputsController().ExitUI(this);
    }

    public int[] GetRunes() {
        // With no lines, an empty rune array is returned instead of indexing; GetLanguageType
        // falls back to DEVOTS the same way.
        if (speechLines == null) {
            return new int[0];
        }
        return speechLines[speechLineId].runes;
    }

    public string GetTranslation(I18nType type) {
        return speechLines[speechLineId].i18n.GetTranslation(type);
    }

    public LanguageData GetLanguage() {
        return GameController.GetInstance().GetLanguageController().GetLanguageData(speechLines[speechLineId].language);
    }

    public LanguageType GetLanguageType() {
        if (speechLines == null) {
            return LanguageType.DEVOTS;
        }
        return speechLines[speechLineId].language;
    }


    /// <summary>
    /// Only pointer entry plays the hover sound; TryEnterUI registers the same way silently and
    /// returns this strip even when disabled.
    /// </summary>
    public override void OnPointerEnter() {
        if (this.enabled) {
            GameController gameController = GameController.GetInstance();
            gameController.GetUIController().toolTipUI.EnterRune(this);
            gameController.GetInputsController().EnterUI(this);
            gameController.PlayGlobalSound("Play_world_hover", false);
        }
    }

    public OverableUI TryEnterUI(bool onSelect) {
        if (this.enabled) {
            GameController gameController = GameController.GetInstance();
            gameController.GetUIController().toolTipUI.EnterRune(this);
            gameController.GetInputsController().EnterUI(this);
        }
        return this;
    }

    public InteractiveCursorType GetCursorType() {
        GameController gameController = GameController.GetInstance();
        if (displayed && gameController.GetJournal().IsClosed()) {
            // Mouse users, or NPCs that cannot receive an item right now, get the RUNES cursor; a
            // pad user facing an NPC that can take an item gets ITEM. Without a displayed strip or
            // with the journal open, the cursor is MOVE.
            if (gameController.GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE || (pnj != null && !pnj.CanReceiveItem())) {
                return InteractiveCursorType.RUNES;
            } else {
                return InteractiveCursorType.ITEM;
            }
        } else {
            return InteractiveCursorType.MOVE;
        }
    }

    public Vector3 GetPosition() {
        if (worldPivot == null) {
            // The offset is scaled from a 2160-pixel screen height: at 1080 pixels, an offset of
            // 100 becomes 50 pixels upward.
            return transform.position + toolTipOffset * Screen.height / 2160f * Vector3.up;
        } else {
            // For a terminal, the world pivot is first projected to screen space, and then the
            // same scaled offset is added.
            return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(worldPivot.position) + toolTipOffset * Screen.height / 2160f * Vector3.up;
        }
    }

    public bool AutoExit(bool forceExit) {
        // Exits only when forced and the component is enabled, and reports whether it did.
        if (forceExit && this.enabled) {
            GameController gameController = GameController.GetInstance();
            gameController.GetUIController().toolTipUI.ExitRune(this);
            gameController.GetInputsController().ExitUI(this);
            return true;
        }
        return false;
    }

    public void CheckClick() {
        GameController gameController = GameController.GetInstance();
        InputsController inputsController = gameController.GetInputsController();
        if (displayed && gameController.GetJournal().IsClosed()) {
            HumanoidMove humanoid = gameController.GetPlayerController().GetHumanoid();

            // The open-journal input is checked first, so it wins over a plain UI click in the
            // same frame.
            if (inputsController.OnOpenJournalClic()) {
                gameController.PlayGlobalSound("Play_journal_open", false);
                gameController.GetJournal().OpenJournal(speechLines, speechLineId, speechLineMax, pnj, pnj == null, pnjAnimator, pnjRappelType);
                gameController.GetUIController().toolTipUI.ExitRune(this);
                gameController.GetInputsController().ExitUI(this);
            } else {
                // A UI click acts only in game and when the player's current spot can be escaped.
                // Mouse input, no NPC, or an NPC unable to receive an item makes the player quit
                // the spot. Otherwise the player moves to the NPC's new interaction spot.
                if (gameController.IsInGame() && inputsController.OnUiClic() && humanoid.GetCurrentSpot().CanBeEscaped()) {
                    if (inputsController.GetControllerType() == InputsController.ControllerType.MOUSE || pnj == null || !pnj.CanReceiveItem()) {
                        humanoid.GetCurrentSpot().Quit(humanoid);
                    } else {
                        humanoid.ChangeSpot(pnj.GetNewInteractionSpot(humanoid), false);
                    }
                }
            }
        }
    }

    public bool TryOpenJournal() {
        GameController gameController = GameController.GetInstance();
        if (displayed && gameController.GetJournal().IsClosed()) {
            gameController.PlayGlobalSound("Play_journal_open", false);
            // After the journal opens, the tooltip and input registrations are cleared so no hover
            // state stays attached to this strip.
            ForceOpenJournal();
            gameController.GetUIController().toolTipUI.ExitRune(this);
            gameController.GetInputsController().ExitUI(this);
            return true;
        }
        return false;
    }

    public void ForceOpenJournal() {
        GameController.GetInstance().GetJournal().OpenJournal(speechLines, speechLineId, speechLineMax, pnj, pnj == null, pnjAnimator, pnjRappelType);
    }

    public bool IsDisplayed() {
        // Showing the tooltip also requires the game controller to allow tooltips at this moment.
        return displayed && GameController.GetInstance().CanDisplayToolTip();
    }

    public override bool ForceCusorOn() {
        return true;
    }

    public bool IsKeyRune() {
        return false;
    }

    public void OnOver() {
        TryEnterUI(true);
    }

    public PNJ GetPNJ() {
        return pnj;
    }

    public SpeechLine GetSpeechLine() {
        return speechLines[speechLineId];
    }

    public override bool DisplayToolTip() {
        return true;
    }

}

/*
 * Handles one sliding button of the church lock, a drag element carrying a single inscription. The
 * player drags it while the lock state is 0; MoveElement moves the button, its rune mesh and roll
 * mesh together and recomputes the tooltip anchor. Unlike the chapel wheels, its rune stays active
 * in every state. Once the lock state is above 0, a journal click opens its inscription instead of
 * starting a drag.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ChurchButtonPuzzle : AbstractDragElementPuzzle, AbstractRuneTip, AbstractPostEffectMaskMesh {

    public Inscription inscription;
    public Vector3 bulleOffset;
    public MeshRenderer runeMesh;
    public MeshRenderer rollMesh;
    /// <summary>
    /// Tooltip point, recomputed after every move so the tooltip follows the button.
    /// </summary>
    Vector3 anchor;

    public void Init(AbstractPuzzle newPuzzle) {
        InitDragElement(newPuzzle);
        this.anchor = LookRune.ComputeAnchor(transform, bulleOffset);
    }

    public Vector3 GetPosition() {
        return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(this.anchor);
    }

    public int[] GetRunes() {
        return inscription.inscription.runes;
    }

    public string GetTranslation(I18nType type) {
        return inscription.inscription.i18n.GetTranslation(type);
    }

    public LanguageData GetLanguage() {
        return GameController.GetInstance().GetLanguageController().GetLanguageData(inscription.inscription.language);
    }

    public LanguageType GetLanguageType() {
        return inscription.inscription.language;
    }

    /// <summary>
    /// In game the rune is bloomed in every state; the roll outline only while the lock state is 0.
    /// </summary>
    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom) {
        GameController gameController = GameController.GetInstance();
        UIController uiController = gameController.GetUIController();
        if(gameController.IsInGame()) {
            if(puzzle != null && puzzle.GetState() == 0) {
                commandBuffer.DrawRenderer(rollMesh, uiController.outlineBloomMat, 0);
            }
            commandBuffer.DrawRenderer(runeMesh, uiController.runeBloomMat, 0);
        }
    }

    public override void OnEnter() {
        GameController gameController = GameController.GetInstance();
        gameController.GetUIController().toolTipUI.EnterRune(this);
        gameController.GetInputsController().EnterUI(this);
        PostEffectMaskRenderer.AddBloom(this);
    }
    
    public override bool AutoExit(bool forceExit) {
        GameController gameController = GameController.GetInstance();
        gameController.GetUIController().toolTipUI.ExitRune(this);
        gameController.GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    /// <summary>
    /// The cursor shows RUNES once the lock is solved and DRAG before that.
    /// </summary>
    public override InteractiveCursorType GetCursorType () {
        if(puzzle != null && puzzle.GetState() > 0) {
            return InteractiveCursorType.RUNES;
        } else {
            return InteractiveCursorType.DRAG;
        }
    }

    protected override bool IsActiveRune() {
        return true;
    }

    public override bool IsDisplayed() {
        GameController gameController = GameController.GetInstance();
        return gameController.GetJournal().IsClosed() && !gameController.GetInputsController().IsDragging();
    }

    /// <summary>
    /// Solved: a journal click opens the inscription and releases the tooltip and UI focus.
    /// Unsolved: a drag start hands this button to the inputs controller.
    /// </summary>
    public override void CheckClick() {
        if(IsDisplayed()) {
            GameController gameController = GameController.GetInstance();
            InputsController inputController = gameController.GetInputsController();
            if(puzzle.GetState() > 0) {
                if(inputController.OnOpenJournalClic()) {
                    puzzle.OpenJournal(this);
                    gameController.GetUIController().toolTipUI.ExitRune(this);
                    inputController.ExitUI(this);
                }
            } else if(inputController.OnStartDrag()) {
                inputController.EnterDragUI(this);
            }
        }
    }

    /// <summary>
    /// Rune and roll meshes are set to the same world position as the button.
    /// </summary>
    public override void MoveElement(Vector3 targetPosition) {

        transform.position = targetPosition;
        runeMesh.transform.position = targetPosition;
        rollMesh.transform.position = targetPosition;
        this.anchor = LookRune.ComputeAnchor(transform, bulleOffset);
    }

    public bool OnlyOneFrame() {
        return false;
    }

    public bool IsKeyRune() {
        return false;
    }

    /// <summary>
    /// Opens the journal without checking the lock state, unlike CheckClick.
    /// </summary>
    public override bool TryOpenJournal() {
        GameController gameController = GameController.GetInstance();
        gameController.PlayGlobalSound("Play_journal_open", false);
        puzzle.OpenJournal(this);
        gameController.GetUIController().toolTipUI.ExitRune(this);
        return true;
    }

    public override ItemReceiver GetItemReceiver() {
        return null;
    }

    public override bool CanBeUsedByPlayer() {
        return true;
    }

    public override bool DisplayCursor() {
        return false;
    }

    public override Vector3 GetCursorWorldPosition() {
        return transform.position;
    }

    public SpeechLine GetSpeechLine() {
        return inscription.inscription;
    }
}

/*
 * Handles one rotating wheel of the chapel puzzle, which the player drags while the parent puzzle
 * state is 0. Rotation arrives through RotateElement and turns the wheel and its roll mesh
 * together. The inherited snapedPosition gives the inscription the wheel rests on and is negative
 * between positions; runes, translation, journal and rune bloom all read it. Hover effects and
 * dragging stop once the puzzle state leaves 0.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class ChapelWheelPuzzle : AbstractRotateElementPuzzle, AbstractRuneTip, AbstractPostEffectMaskMesh {

    public Inscription[] inscriptions;
    public Vector3 bulleOffset;
    public MeshRenderer[] runeMeshs;
    public MeshRenderer rollMesh;
    Collider wheelCollider;
    /// <summary>
    /// World point for the rune tooltip, computed once in Init from bulleOffset; GetPosition
    /// projects it to screen space with the game camera.
    /// </summary>
    Vector3 anchor;

    public void Init(AbstractPuzzle newPuzzle) {
        wheelCollider = GetComponent<Collider>();
        wheelCollider.enabled = false;
        InitDragElement(newPuzzle);
        this.anchor = LookRune.ComputeAnchor(transform, bulleOffset);
    }

    public void EnableCollider(bool enableCollider) {
        wheelCollider.enabled = enableCollider;
    }

    public Vector3 GetPosition() {
        return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(this.anchor);
    }

    /// <summary>
    /// Between positions the wheel reports no runes and, in GetTranslation, an empty text.
    /// </summary>
    public int[] GetRunes() {
        if(snapedPosition < 0) {
            return new int[0];
        } 
        return GetSpeechLine().runes;
    }

    public string GetTranslation(I18nType type) {
        if(snapedPosition < 0) {
            return "";
        } 
        return GetSpeechLine().i18n.GetTranslation(type);
    }

    public LanguageData GetLanguage() {
        return GameController.GetInstance().GetLanguageController().GetLanguageData(inscriptions[Mathf.Clamp(snapedPosition, 0, inscriptions.Length)].inscription.language);
    }

    public LanguageType GetLanguageType() {
        return inscriptions[Mathf.Clamp(snapedPosition, 0, inscriptions.Length)].inscription.language;
    }

    /// <summary>
    /// The roll outline is drawn whenever the wheel is active; the rune bloom only for the mesh at
    /// the snapped position, so runeMeshs is indexed the same way as inscriptions.
    /// </summary>
    public void DrawOnFX(CommandBuffer commandBuffer, bool isBloom) {
        GameController gameController = GameController.GetInstance();
        if(IsActiveRune() && gameController.IsInGame()) {
            UIController uiController = gameController.GetUIController();
            commandBuffer.DrawRenderer(rollMesh, uiController.outlineBloomMat, 0);
            if(snapedPosition >= 0) {
                commandBuffer.DrawRenderer(runeMeshs[snapedPosition], uiController.runeBloomMat, 0);
            }
        }
    }

    /// <summary>
    /// A wheel stays active only while the parent puzzle exists and its state is 0.
    /// </summary>
    protected override bool IsActiveRune() {
        return puzzle != null && puzzle.GetState() == 0;
    }

    public override void OnEnter() {
        if(IsActiveRune()) {
            GameController gameController = GameController.GetInstance();
            gameController.GetUIController().toolTipUI.EnterRune(this);
            gameController.GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    /// <summary>
    /// Between positions nothing opens and false is returned.
    /// </summary>
    public override bool TryOpenJournal() {
        if(snapedPosition < 0) {
            return false;
        }

        GameController gameController = GameController.GetInstance();
        gameController.PlayGlobalSound("Play_journal_open", false);
        puzzle.OpenJournal(this);
        gameController.GetUIController().toolTipUI.ExitRune(this);
        return true;
    }
    
    public override bool AutoExit(bool forceExit) {
        GameController gameController = GameController.GetInstance();
        gameController.GetUIController().toolTipUI.ExitRune(this);
        gameController.GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    public override InteractiveCursorType GetCursorType () {
        return InteractiveCursorType.DRAG;
    }

    public override bool IsDisplayed() {
        GameController gameController = GameController.GetInstance();
        return gameController.GetJournal().IsClosed() && !gameController.GetInputsController().IsDragging();
    }

    /// <summary>
    /// A drag starts only while unsolved, with the journal closed and no drag already running.
    /// </summary>
    public override void CheckClick() {
        InputsController inputController = GameController.GetInstance().GetInputsController();
        if(IsDisplayed() && puzzle.GetState() == 0 && inputController.OnStartDrag()) {
            inputController.EnterDragUI(this);
        }
    }

    public bool OnlyOneFrame() {
        return false;
    }

    /// <summary>
    /// Only the Y angle is set, so any X or Z tilt on the wheel becomes zero; the roll mesh copies
    /// the resulting world angles.
    /// </summary>
    public override void RotateElement(float angle) {

        transform.eulerAngles = new Vector3(0.0f, angle, 0.0f);
        rollMesh.transform.eulerAngles = transform.eulerAngles;
    }

    public bool IsKeyRune() {
        return false;
    }

    public override ItemReceiver GetItemReceiver() {
        return null;
    }

    public override bool CanBeUsedByPlayer() {
        return IsActiveRune() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public override bool DisplayCursor() {
        return false;
    }

    public override Vector3 GetCursorWorldPosition() {
        return transform.position;
    }

    /// <summary>
    /// Reads back the world Y angle written by RotateElement.
    /// </summary>
    public override float GetCurrentRotation() {
        return transform.eulerAngles.y;
    }

    public SpeechLine GetSpeechLine() {
        return inscriptions[Mathf.Clamp(snapedPosition, 0, inscriptions.Length)].inscription;
    }

    public bool IsSnapped() {
        return snapedPosition >= 0;
    }
}

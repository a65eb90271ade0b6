/*
 * Shows one calculator digit as a rune whose inscription follows the position of a linked rotating
 * variator. Every lookup clamps the variator's in-progress position into the inscription or mesh
 * array, so the tooltip, language and bloom mesh change while the variator is still turning.
 * Hovering while the puzzle is idle shows the rune tooltip and bloom, and a journal click opens
 * the journal on this rune. The element serves as its own rune tip for the puzzle's journal.
 */
using System;
using UnityEngine;

/**
 * Script that control the numbers of the calculator puzzle.
 */
public class CalculatorNumberPuzzle : AbstractPuzzleElement, AbstractRuneTip, AbstractPostEffectMaskMesh
{

    /// <summary>
    /// Array of inscriptions controllede by the attached variator.
    /// </summary>
    public Inscription[] inscriptions;

    /// <summary>
    /// World point projected to the screen to place the tooltip.
    /// </summary>
    public Transform anchor;

    /// <summary>
    /// MeshRenderer of the rune, used for the bloom on FX.
    /// </summary>
    public MeshRenderer[] runeMeshs;

    /// <summary>
    /// The variator attached to this number. Controls the active number of the calculator.
    /// </summary>
    public CalculatorVariatorPuzzle variator;

    /// <summary>
    /// Only stores the puzzle and links the variator back to this number; no sound setup or
    /// look-interactive lookup happens here.
    /// </summary>
    public void Init(AbstractPuzzle newPuzzle)
    {
        puzzle = newPuzzle;
        variator.SetNumber(this);
    }

    /// <summary>
    /// Gets the current position on screen where the tooltip is displyed.
    /// </summary>
    public Vector3 GetPosition()
    {
        // Follows the camera each call, so the tooltip tracks the anchor as the view moves.
        return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(anchor.position);
    }

    /// <summary>
    /// Gets the current linked Runes. 
    /// </summary>
    public int[] GetRunes()
    {
        return GetSpeechLine().runes;
    }

    /// <summary>
    /// Call the I18nController to get the translation with the specified type.
    /// </summary>
    public string GetTranslation(I18nType type)
    {
        return GetSpeechLine().i18n.GetTranslation(type);
    }

    /// <summary>
    /// Gets the current SpeechLine.
    /// </summary>
    public SpeechLine GetSpeechLine()
    {
        // Clamps the variator position into the inscription range; a variator at position 5 with
        // four inscriptions reads index 3.
        return inscriptions[Mathf.Clamp(variator.GetInProgressDragTarget(), 0, inscriptions.Length - 1)].inscription;
    }

    /// <summary>
    /// Gets the current LanguageData linked to the SpeechLine.
    /// </summary>
    public LanguageData GetLanguage()
    {
        // Uses the same clamped index as GetSpeechLine, so language data and text always come from
        // one inscription.
        return GameController.GetInstance().GetLanguageController().GetLanguageData(inscriptions[Mathf.Clamp(variator.GetInProgressDragTarget(), 0, inscriptions.Length - 1)].inscription.language);
    }

    public LanguageType GetLanguageType()
    {
        return inscriptions[Mathf.Clamp(variator.GetInProgressDragTarget(), 0, inscriptions.Length - 1)].inscription.language;
    }

    public void DrawOnFX(UnityEngine.Rendering.CommandBuffer commandBuffer, bool isBloom)
    {
        GameController gameController = GameController.GetInstance();

        if (IsActiveRune() && gameController.IsInGame())
        {
            // The mesh is picked with its own clamp against runeMeshs, which may differ in length
            // from inscriptions.
            commandBuffer.DrawRenderer(runeMeshs[Mathf.Clamp(variator.GetInProgressDragTarget(), 0, runeMeshs.Length - 1)], gameController.GetUIController().runeBloomMat, 0);
        }
    }

    #region OverableUI

    public override void OnEnter()
    {
        // Tooltip, UI entry and bloom are all skipped while the puzzle is acting.
        if (IsActiveRune())
        {
            GameController gameController = GameController.GetInstance();
            gameController.GetUIController().toolTipUI.EnterRune(this);
            gameController.GetInputsController().EnterUI(this);
            PostEffectMaskRenderer.AddBloom(this);
        }
    }

    public override bool AutoExit(bool forceExit)
    {
        GameController gameControler = GameController.GetInstance();
        gameControler.GetUIController().toolTipUI.ExitRune(this);
        gameControler.GetInputsController().ExitUI(this);
        PostEffectMaskRenderer.RemoveBloom(this);
        return true;
    }

    #endregion OverableUI

    #region LookElement

    public override InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.RUNES;
    }

    protected override bool IsActiveRune()
    {
        // Uses the puzzle's OnAction directly, which AbstractPuzzle also returns from IsOnAction.
        return !puzzle.OnAction();
    }

    public override bool IsDisplayed()
    {
        GameController gameController = GameController.GetInstance();
        // Hidden while the journal is open, during any drag, or while the puzzle acts.
        return gameController.GetJournal().IsClosed() && !gameController.GetInputsController().IsDragging() && !puzzle.IsOnAction();
    }

    public override void CheckClick()
    {
        if (IsDisplayed())
        {
            GameController gameController = GameController.GetInstance();
            InputsController inputsController = gameController.GetInputsController();
            // After opening the journal the tooltip and UI focus are dropped, so the rune does not
            // stay hovered behind the journal.
            if (inputsController.OnOpenJournalClic())
            {
                puzzle.OpenJournal(this);
                gameController.GetUIController().toolTipUI.ExitRune(this);
                inputsController.ExitUI(this);
            }
        }
    }

    #endregion LookElement

    public bool OnlyOneFrame()
    {
        return false;
    }

    public bool IsKeyRune()
    {
        return false;
    }

    /// <summary>
    /// Always reports success; unlike CheckClick it plays the journal sound and does not exit the
    /// UI focus.
    /// </summary>
    public override bool TryOpenJournal()
    {
        GameController gameController = GameController.GetInstance();
        gameController.PlayGlobalSound("Play_journal_open");
        puzzle.OpenJournal(this);
        gameController.GetUIController().toolTipUI.ExitRune(this);
        return true;
    }

    public override ItemReceiver GetItemReceiver()
    {
        return null;
    }

    public override bool CanBeUsedByPlayer()
    {
        // Usable only while the rune is active and the close-up zoom is open.
        return IsActiveRune() && GameController.GetInstance().GetUIController().closeZoomUI.IsOnZoom();
    }

    public override bool DisplayCursor()
    {
        return false;
    }

    public override Vector3 GetCursorWorldPosition()
    {
        return transform.position;
    }

    public override int GetState()
    {
        return (int)PuzzleElementState.BASE;
    }

    public override bool IsOnAction()
    {
        return false;
    }

    public override int GetNbState()
    {
        return 1;
    }
}

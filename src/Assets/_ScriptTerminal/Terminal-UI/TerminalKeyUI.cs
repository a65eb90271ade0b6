/*
 * Represents one clickable rune key on a keyboard used by either the terminal link UI or the
 * visiocode lock UI. Init binds the key to a language and rune id. Resume rebinds the id and
 * resets hover and animator state each time the keyboard is shown. A click enters the rune into
 * the terminal link UI when the camera's colour effect is in terminal mode, and into the visiocode
 * lock UI otherwise. Only runes whose state is neither UNKNOWN nor NEW can be entered. The key is
 * also its own rune tip, exposing rune id, translation, state and language.
 */
using UnityEngine;
using UnityEngine.UI;

public class TerminalKeyUI : RollButtonUI, AbstractRuneTip
{
    public Image runeImg;

    private Animator animator;
    private int runeId;
    private RuneData runeData;
    private LanguageData language;

    /// <summary>
    /// Init must come before Resume, because only Init caches the Animator that Resume drives.
    /// </summary>
    public void Init(LanguageData newLanguage, int newRuneId)
    {
        language = newLanguage;
        gameObject.SetActive(true);
        InitRoll();
        SetRuneId(newRuneId);
        runeImg.gameObject.SetActive(true);
        animator = GetComponent<Animator>();
    }

    public void Resume(int newRuneId)
    {
        SetRuneId(newRuneId);
        over.gameObject.SetActive(false);
        // WaitLinked is true only for a linked rune whose linked rune is not yet translated. State
        // receives the rune state's enum value.
        animator.SetBool("WaitLinked", runeData.GetDefinition().isLinkedRune && !runeData.GetLinkedRune().IsTranslated());
        animator.SetInteger("State", (int)runeData.GetState());
        isOver = false;
    }

    private void SetRuneId(int newRuneId)
    {
        runeId = newRuneId;
        // runeData may be null when the language has no rune for this id. In that case the sprite
        // keeps its previous value, GetState reports UNKNOWN and GetRuneTip returns null.
        runeData = language.GetRuneData(runeId);
        if (runeData != null)
        {
            runeImg.sprite = runeData.GetLargeRune();
        }
    }

    public void Loop()
    {
        LoopRoll();
    }

    public override void CheckClick()
    {
        GameController gameController = GameController.GetInstance();
        InputsController inputsController = gameController.GetInputsController();
        // A click counts only for a known, not-new rune, and only when the target UI accepts a
        // rune through CanEnterRune.
        if (runeData != null && runeData.GetState() != RuneStateData.UNKNOWN && runeData.GetState() != RuneStateData.NEW && inputsController.OnUiClic())
        {
            if (gameController.GetCameraController().GetColorEffect().IsTerminal())
            {
                TerminalLinkUI terminalLinkUI = gameController.GetUIController().GetTerminalUI().terminalLinkUI;
                if (terminalLinkUI.CanEnterRune())
                {
                    terminalLinkUI.EnterRune(runeData);
                }
            }
            else
            {
                VisiocodeLockUI visiocodeLockUI = gameController.GetUIController().GetVisiocodeUI().visiocodeLockUI;
                if (visiocodeLockUI.CanEnterRune())
                {
                    visiocodeLockUI.EnterRune(runeData);
                }
            }
        }
    }

    public override bool IsDisplayed()
    {
        GameController gameController = GameController.GetInstance();
        if (runeData != null)
        {
            // With a mouse, an UNKNOWN rune key is not displayed. With any other controller type
            // it stays displayed. In both cases an open annotation UI hides the key.
            if (runeData.GetState() != RuneStateData.UNKNOWN || gameController.GetInputsController().GetControllerType() != InputsController.ControllerType.MOUSE)
            {
                return !gameController.GetUIController().annotationUI.IsOpen();
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same terminal or visiocode choice as CheckClick. The cursor is BUTTON when that
    /// target can take a rune and MOVE otherwise.
    /// </summary>
    public override InteractiveCursorType GetCursorType()
    {
        GameController gameController = GameController.GetInstance();
        bool canEnter;
        if (gameController.GetCameraController().GetColorEffect().IsTerminal())
        {
            canEnter = gameController.GetUIController().GetTerminalUI().terminalLinkUI.CanEnterRune();
        }
        else
        {
            canEnter = gameController.GetUIController().GetVisiocodeUI().visiocodeLockUI.CanEnterRune();
        }
        if (canEnter)
        {
            return InteractiveCursorType.BUTTON;
        }
        else
        {
            return InteractiveCursorType.MOVE;
        }
    }

    public int[] GetRunes()
    {
        return new int[] { runeId };
    }

    public string GetTranslation(I18nType type)
    {
        return runeData.GetTranslation(type);
    }

    public RuneStateData GetState()
    {
        if (runeData == null)
        {
            return RuneStateData.UNKNOWN;
        }
        else
        {
            return runeData.GetState();
        }
    }

    public LanguageData GetLanguage()
    {
        return language;
    }

    public LanguageType GetLanguageType()
    {
        return language.GetLanguageType();
    }

    public Vector3 GetPosition()
    {
        // The tip sits 7 units above the key at a 1080-pixel screen height and scales with height.
        // For example, on a 2160-pixel screen it sits 14 units above.
        return transform.position + (Vector3.up * 7 * Screen.height/1080);
    }

    public override AbstractRuneTip GetRuneTip()
    {
        // The same known-and-not-new rule as CheckClick decides whether this key offers a tip.
        return runeData != null && runeData.GetState() != RuneStateData.UNKNOWN && runeData.GetState() != RuneStateData.NEW ? this : null;
    }

    public override bool CanOver()
    {
        return true;
    }

    public override bool ForceCusorOn()
    {
        return false;
    }

    public override string GetOverSoundEvent()
    {
        return "Play_runes_hover";
    }

    public bool IsKeyRune()
    {
        return true;
    }

    public SpeechLine GetSpeechLine()
    {
        return null;
    }

    public override bool DisplayToolTip()
    {
        return false;
    }
}

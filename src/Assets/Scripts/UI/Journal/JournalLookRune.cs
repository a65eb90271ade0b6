/*
 * Lets a rune inscription printed on a journal page act as a hover target that shows its tooltip
 * and illustration. Init computes two fixed world points from the object's BoxCollider, and the
 * getters convert them to screen space on every call. OnEnter and AutoExit are the paired entry
 * and exit: they register with or release from the tooltip UI and the input controller, toggle the
 * illustration, and set isOn. The rune data returned to the tooltip comes straight from the
 * attached inscription's SpeechLine.
 */
using UnityEngine;
using static InputsController;

public class JournalLookRune : MonoBehaviour, AbstractRuneTip, LookElement, OverableUI, OverableInteractive, JournalPageBrowsable
{
    public Inscription inscription;
    public Vector3 bulleOffset;
    public UnityEngine.UI.Image illustration;

    /// <summary>
    /// World-space tooltip anchor offset by bulleOffset. The center is the same point with no
    /// offset. Both are computed once in Init.
    /// </summary>
    private Vector3 anchor;
    private Vector3 center;

    /// <summary>
    /// Set only by OnEnter and cleared by every exit path. JournalSlotBoxUI reads it through IsOn
    /// so that it leaves the illustration alone while this rune is hovered.
    /// </summary>
    private bool isOn;

    public void Init()
    {
        illustration.gameObject.SetActive(false);
        anchor = LookRune.ComputeAnchor(transform.GetComponent<BoxCollider>(), transform, bulleOffset);
        center = LookRune.ComputeAnchor(transform.GetComponent<BoxCollider>(), transform, Vector3.zero);
        isOn = false;
    }

    public void Resume()
    {
        illustration.gameObject.SetActive(false);
        isOn = false;
    }

    /// <summary>
    /// forceExit is ignored: the rune always leaves the tooltip and input registration and reports
    /// true.
    /// </summary>
    public bool AutoExit(bool forceExit)
    {
        GameController controller = GameController.GetInstance();
        controller.GetUIController().toolTipUI.ExitRune(this);
        controller.GetInputsController().ExitUI(this);
        illustration.gameObject.SetActive(false);
        isOn = false;
        return true;
    }

    public InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.MOVE;
    }

    public int GetInstanceId()
    {
        return gameObject.GetInstanceID();
    }

    public Vector3 GetPosition()
    {
        // Converted on each call, so camera movement after Init is reflected in the tooltip
        // position.
        return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(anchor);
    }

    public Vector3 GetCenter()
    {
        return GameController.GetInstance().GetCameraController().GetCamera().WorldToScreenPoint(center);
    }

    public int[] GetRunes()
    {
        return inscription.inscription.runes;
    }

    public string GetTranslation(I18nType type)
    {
        return inscription.inscription.i18n.GetTranslation(type);
    }

    public LanguageData GetLanguage()
    {
        return GameController.GetInstance().GetLanguageController().GetLanguageData(inscription.inscription.language);
    }

    public LanguageType GetLanguageType()
    {
        return inscription.inscription.language;
    }

    public void OnEnter()
    {
        GameController controller = GameController.GetInstance();
        UIController uiController = controller.GetUIController();
        // While the main menu is open, entering does nothing, so isOn stays false and no tooltip
        // appears over the menu.
        if (!uiController.mainMenu.IsOpen())
        {
            uiController.toolTipUI.EnterRune(this);
            controller.GetInputsController().EnterUI(this);
            illustration.gameObject.SetActive(true);
            isOn = true;
        }
    }

    public void CheckClick()
    { }

    public bool IsDisplayed()
    {
        return GameController.GetInstance().GetJournal().IsOpened();
    }

    public bool ForceCusorOn()
    {
        return false;
    }

    public bool IsKeyRune()
    {
        return false;
    }

    public LookInteractive GetLookInteractive()
    {
        return null;
    }

    public void OnOver()
    {
        GameController controller = GameController.GetInstance();
        if (!controller.GetInputsController().IsDragging())
        {
            // The hover sound is skipped while something is being dragged across the rune.
            controller.PlayGlobalSound("Play_world_rune_hover", true);
        }
    }

    public bool TryOpenJournal()
    { return false; }

    public bool IsOn()
    { return isOn; }

    public SpeechLine GetSpeechLine()
    { return inscription.inscription; }
}

/*
 * Tab button that switches the open journal to one language. Hovering plays a sound and registers
 * the tab with the input controller. CheckClick selects the tab's language on a UI click and then
 * releases the tab. The tab is only displayed while the journal is open.
 */
using UnityEngine;
using UnityEngine.UI;
using static InputsController;

public class JournalOngletUI : PointableUI, OverableUI, OverableInteractive
{
    public LanguageType language;

    /// <summary>
    /// The tab leaves only when forced. Returning forceExit tells the caller whether the exit
    /// actually happened.
    /// </summary>
    public bool AutoExit(bool forceExit)
    {
        if (forceExit)
        {
            GameController controller = GameController.GetInstance();
            controller.GetInputsController().ExitUI(this);
        }
        return forceExit;
    }

    public InteractiveCursorType GetCursorType()
    {
        return InteractiveCursorType.BUTTON;
    }

    public override void OnPointerEnter()
    {
        GameController controller = GameController.GetInstance();
        controller.PlayGlobalSound("Play_generic_hover", true);
        controller.GetInputsController().EnterUI(this);
    }

    public void CheckClick()
    {
        GameController controller = GameController.GetInstance();
        InputsController inputsController = controller.GetInputsController();
        if (inputsController.OnUiClic())
        {
            controller.GetJournal().SelectOnglet(language);
            // Released right after selecting, so the tab is no longer registered as the hovered
            // element once the journal changes language.
            inputsController.ExitUI(this);
        }
    }

    public bool IsDisplayed()
    {
        return GameController.GetInstance().GetJournal().IsOpened();
    }

    public override bool ForceCusorOn()
    { return false; }

    /// <summary>
    /// Registers with the input controller like OnPointerEnter, but without the hover sound.
    /// </summary>
    public void OnOver()
    {
        GameController controller = GameController.GetInstance();
        controller.GetInputsController().EnterUI(this);
    }

    public bool TryOpenJournal()
    { return false; }

    public override bool DisplayToolTip()
    { return false; }
}

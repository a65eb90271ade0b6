/*
 * A close button for the journal, built on the roll-button behaviour. Init and Loop keep its cross
 * image visible only for mouse players. A UI click while the journal is open plays the close sound
 * and closes the journal. Hover is refused while something is being dragged.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalCloseUI : RollButtonUI
{
	public Image closeImg;

	public void Init()
	{
		gameObject.SetActive(true);
		// The cross image only shows with a mouse. Other controllers close the journal another
		// way, so the image would only mislead.
		closeImg.enabled = GameController.GetInstance().GetInputsController().GetControllerType() == InputsController.ControllerType.MOUSE;
		InitRoll();
	}

	public void Loop()
	{
		// Hover and roll updates stop while the journal is closed, so the button keeps whatever
		// state it had when the journal closed.
		if (GameController.GetInstance().GetJournal().IsClosed())
		{
			return;
		}
		HideIfKeyboard(closeImg);
		LoopRoll();
	}

	public void Resume()
	{
		// Clears the hover highlight and flag directly, so a reopened journal never shows a stale
		// hover.
		over.gameObject.SetActive(false);
		isOver = false;
	}

	public override void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		InputsController inputsController = instance.GetInputsController();
		Journal journal = instance.GetJournal();
		// The cursor-off check stops a hidden cursor from closing the journal through a stray UI
		// click.
		if (journal.IsOpened() && !inputsController.IsCursorOff() && inputsController.OnUiClic())
		{
			instance.PlayGlobalSound("Play_journal_close");
			journal.Close();
		}
	}

	public override bool IsDisplayed()
	{
		return !GameController.GetInstance().GetJournal().IsClosed();
	}

	public override InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.BUTTON;
	}

	public override AbstractRuneTip GetRuneTip()
	{
		return null;
	}

	public override bool CanOver()
	{
		return !GameController.GetInstance().GetInputsController().IsDragging();
	}

	public override bool ForceCusorOn()
	{
		return true;
	}

	public override string GetOverSoundEvent()
	{
		return "Play_generic_hover";
	}

	public override bool DisplayToolTip()
	{
		return false;
	}
}

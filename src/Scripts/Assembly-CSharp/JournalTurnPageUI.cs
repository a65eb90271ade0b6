/*
 * Journal page-turn button, one instance per direction as set by prev; a UI click turns the page
 * back or forward. Each frame while the journal is open, it shows either the clickable image for
 * mouse users or a controller hint for pad users.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalTurnPageUI : RollButtonUI
{
	public void Init()
	{
		gameObject.SetActive(true);
		this.buttonImg.gameObject.SetActive(false);
		this.indicImg.gameObject.SetActive(false);
		this.InitRoll();
		this.buttonImg.enabled = true;
		// Loop indexes indics by the controller type's numeric value, so it needs an entry for
		// every type. Slot 0 is filled here from the button image.
		this.indics[0] = this.buttonImg.sprite;
	}

	public void Loop()
	{
		GameController instance = GameController.GetInstance();
		if (instance.GetJournal().IsClosed())
		{
			return;
		}
		InputsController.ControllerType controllerType = instance.GetInputsController().GetControllerType();
		// Any controller type other than MOUSE counts as a pad. The button image is hidden, and
		// the hint image is shown with the sprite for that type.
		bool usePad = controllerType != InputsController.ControllerType.MOUSE;
		this.LoopRoll();
		this.buttonImg.gameObject.SetActive(!usePad);
		this.indicImg.gameObject.SetActive(usePad);
		this.indicImg.sprite = this.indics[(int)controllerType];
	}

	public void Resume()
	{
		this.over.gameObject.SetActive(false);
		this.buttonImg.gameObject.SetActive(false);
		this.indicImg.gameObject.SetActive(false);
		this.isOver = false;
	}

	public override void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		if (instance.GetInputsController().OnUiClic())
		{
			if (this.prev)
			{
				instance.GetJournal().TurnPagePrev();
				return;
			}
			instance.GetJournal().TurnPageNext();
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
		this.buttonImg.enabled = true;
		this.indicImg.enabled = true;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		this.buttonImg.enabled = false;
		this.indicImg.enabled = false;
		this.ForceExit();
	}

	/// <summary>
	/// Visibility follows the journal being open, not this object's own active state.
	/// </summary>
	public override bool IsDisplayed()
	{
		return GameController.GetInstance().GetJournal().IsOpened();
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

	public bool prev;

	public Image buttonImg;

	public Image indicImg;

	public Sprite[] indics;
}

/*
 * Turns the journal's rappel in one direction, set by prev, from a UI click or the right stick.
 * Loop reads the stick with auto-repeat and greys the icon with offColor when the journal cannot
 * turn that way. It turns the rappel only when that is allowed, and CheckClick does the same for a
 * click.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalTurnRappelUI : RollButtonUI
{
	public void Init()
	{
		base.gameObject.SetActive(true);
		this.pressed = false;
		this.timeLeft = 0f;
		this.InitRoll();
	}

	public void Loop()
	{
		if (!base.gameObject.activeSelf)
		{
			return;
		}
		GameController instance = GameController.GetInstance();
		InputsController inputsController = instance.GetInputsController();
		bool turnRequested;
		if (this.prev)
		{
			// prev reacts to the stick pushed to 0.5 or above, next to -0.5 or below.
			turnRequested = (inputsController.GetRightAxisY() >= 0.5f);
		}
		else
		{
			turnRequested = (inputsController.GetRightAxisY() <= -0.5f);
		}
		// Auto-repeat: the first frame of a hold fires at once and arms 0.3 s. Later frames fire
		// only when the timer runs out, then rearm at 0.1 s. A 0.5 s hold therefore fires near 0,
		// 0.3, 0.4 and 0.5 s.
		if (turnRequested)
		{
			if (this.pressed)
			{
				this.timeLeft -= Time.deltaTime;
				if (this.timeLeft <= 0f)
				{
					this.timeLeft = 0.1f;
				}
				else
				{
					turnRequested = false;
				}
			}
			else
			{
				this.timeLeft = 0.3f;
			}
			this.pressed = true;
		}
		else
		{
			// Releasing clears the timer, so the next push fires immediately.
			this.timeLeft = 0f;
			this.pressed = false;
		}
		this.LoopRoll();
		// The repeat timer runs even when no turn is possible. The icon colour shows whether a
		// turn is possible, and the turn and its sound happen only then.
		if (this.prev)
		{
			if (GameController.GetInstance().GetJournal().CanTurnRappelPrev())
			{
				this.pictoImg.color = Color.white;
				if (turnRequested)
				{
					instance.GetJournal().TurnRappelPrev();
					instance.PlayGlobalSound("Play_generic_valid", false);
					return;
				}
			}
			else
			{
				this.pictoImg.color = this.offColor;
			}
			return;
		}
		if (GameController.GetInstance().GetJournal().CanTurnRappelNext())
		{
			this.pictoImg.color = Color.white;
			if (turnRequested)
			{
				instance.GetJournal().TurnRappelNext();
				instance.PlayGlobalSound("Play_generic_valid", false);
			}
		}
		else
		{
			this.pictoImg.color = this.offColor;
		}
	}

	public override void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		if (instance.GetInputsController().OnUiClic())
		{
			Journal journal = instance.GetJournal();
			if (this.prev)
			{
				if (journal.CanTurnRappelPrev())
				{
					journal.TurnRappelPrev();
					instance.PlayGlobalSound("Play_generic_valid", false);
					return;
				}
			}
			else if (journal.CanTurnRappelNext())
			{
				journal.TurnRappelNext();
				instance.PlayGlobalSound("Play_generic_valid", false);
			}
		}
	}

	public void Show()
	{
		base.gameObject.SetActive(true);
		this.over.gameObject.SetActive(false);
		this.isOver = false;
	}

	public void Hide()
	{
		base.gameObject.SetActive(false);
		this.ForceExit();
	}

	public override bool IsDisplayed()
	{
		// Unlike the page-turn button, this one also needs its own object to be active.
		return GameController.GetInstance().GetJournal().IsOpened() && this.gameObject.activeSelf;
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

	public Image pictoImg;

	public Color offColor;

	private bool pressed;

	private float timeLeft;
}

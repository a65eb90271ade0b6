/*
 * The hover zone of a selector, and the zone that pad navigation moves through. It keeps isOn
 * (entered) apart from isOver (entered with the cursor shown). On CheckClick it turns a left or
 * right pad stick direction into a step of its selector. MainMenuSelector.Loop reads IsOver to
 * play its roll animation.
 */
using UnityEngine;

/// <summary>
/// Zone de survol d'un sélecteur du menu principal : c'est elle que la manette parcourt, le stick gauche/droite change la valeur
/// </summary>
public class MainMenuSelectorOver : PointableUI, OverableUI, OverableInteractive
{
	public void Init(AbstractMainMenuSelector newSelector)
	{
		this.selector = newSelector;
		this.InitRoll();
	}

	public void InitRoll()
	{
		this.isOn = false;
		this.isOver = false;
	}

	/// <summary>
	/// Le survol s'éteint tant que le curseur est coupé
	/// </summary>
	public void LoopRoll()
	{
		if (this.isOn)
		{
			// isOver is recomputed only while entered, so hiding the cursor drops the highlight
			// and showing it again restores it without a new enter.
			this.isOver = !GameController.GetInstance().GetInputsController().IsCursorOff();
		}
	}

	public void ForceExit()
	{
		this.isOn = false;
		this.isOver = false;
		GameController.GetInstance().GetInputsController().ExitUI(this);
	}

	public bool IsOver()
	{
		return this.isOver;
	}

	public InteractiveCursorType GetCursorType()
	{
		return InteractiveCursorType.MOVE;
	}

	public bool AutoExit(bool forceExit)
	{
		if (forceExit)
		{
			this.ForceExit();
		}
		// Returns whether it exited, so with false the zone stays entered.
		return forceExit;
	}

	public void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		PadStick padStick = instance.GetInputsController().GetPadStick();
		if (padStick == null)
		{
			// With no pad stick there is no direction to read.
			return;
		}
		switch (padStick.GetPadDirection())
		{
		case PadStick.PadDirection.LEFT:
			if (this.selector.CanLeftClic())
			{
				instance.PlayGlobalSound("Play_menu_clic", false);
				this.selector.OnLeftClic();
			}
			break;
		case PadStick.PadDirection.RIGHT:
			if (this.selector.CanRightClic())
			{
				instance.PlayGlobalSound("Play_menu_clic", false);
				this.selector.OnRightClic();
			}
			break;
		}
	}

	public bool IsDisplayed()
	{
		return base.gameObject.activeInHierarchy;
	}

	public bool TryOpenJournal()
	{
		return false;
	}

	public void OnOver()
	{
		this.OnPointerEnter();
	}

	public override void OnPointerEnter()
	{
		GameController instance = GameController.GetInstance();
		// The hover sound and EnterUI happen only on the first enter; later calls just refresh
		// isOver.
		if (!this.isOn)
		{
			instance.PlayGlobalSound("Play_menu_hover", true);
			instance.GetInputsController().EnterUI(this);
		}
		this.isOn = true;
		this.isOver = !instance.GetInputsController().IsCursorOff();
	}

	public override bool ForceCusorOn()
	{
		return false;
	}

	public override bool DisplayToolTip()
	{
		return false;
	}

	private AbstractMainMenuSelector selector;

	private bool isOn;

	private bool isOver;
}

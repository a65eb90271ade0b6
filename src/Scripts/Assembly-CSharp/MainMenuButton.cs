/*
 * A main menu button that runs the shared roll-over loop. On a UI click while the cursor is on, it
 * hands its buttonId to the owning menu's OnClic, which picks the action from that number.
 */
using UnityEngine;

/// <summary>
/// Bouton d'un menu principal : transmet son identifiant au menu lors du clic
/// </summary>
public class MainMenuButton : RollButtonUI
{
	/// <summary>
	/// Boucle du bouton
	/// </summary>
	public void Loop()
	{
		base.LoopRoll();
	}

	public override void CheckClick()
	{
		InputsController inputsController = GameController.GetInstance().GetInputsController();
		// Clicks count only while the cursor is on.
		if (!inputsController.IsCursorOff() && inputsController.OnUiClic())
		{
			this.menu.OnClic(this.buttonId);
		}
	}

	public override bool IsDisplayed()
	{
		return base.gameObject.activeInHierarchy;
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
		return true;
	}

	public override bool ForceCusorOn()
	{
		return true;
	}

	public override string GetOverSoundEvent()
	{
		return "Play_menu_hover";
	}

	public override bool DisplayToolTip()
	{
		return false;
	}

	public AbstractMainMenu menu;

	/// <summary>
	/// This is read by the owning menu's OnClic switch. In OptionsVideoMenu, 4 goes back and any id
	/// without a case does nothing.
	/// </summary>
	public int buttonId;
}

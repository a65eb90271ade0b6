/*
 * The left or right arrow of a selector. It finds its direction by comparing itself with the
 * selector's left field and hides its image when the selector cannot move further that way. On a
 * click it plays the click sound and steps the selector. Init must run before any other call,
 * since every check goes through the selector.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Flèche gauche ou droite d'un sélecteur du menu principal
/// </summary>
public class MainMenuSelectorButton : RollButtonUI
{
	public void Init(AbstractMainMenuSelector newSelector)
	{
		this.selector = newSelector;
	}

	/// <summary>
	/// N'affiche la flèche que si la valeur peut encore changer dans son sens
	/// </summary>
	public void UpdateImage()
	{
		this.arrowImg.enabled = this.CanClic();
	}

	private bool CanClic()
	{
		if (this.selector.left == this)
		{
			return this.selector.CanLeftClic();
		}
		return this.selector.CanRightClic();
	}

	public override void CheckClick()
	{
		GameController instance = GameController.GetInstance();
		InputsController inputsController = instance.GetInputsController();
		if (!inputsController.IsCursorOff() && inputsController.OnUiClic() && this.CanClic())
		{
			instance.PlayGlobalSound("Play_menu_clic", false);
			if (this.selector.left == this)
			{
				this.selector.OnLeftClic();
			}
			else
			{
				this.selector.OnRightClic();
			}
		}
	}

	public override bool IsDisplayed()
	{
		// Since the image must also be enabled, an arrow hidden at the end of the range is not
		// displayed; for example, at value 0 the left arrow is off.
		return base.gameObject.activeInHierarchy && this.arrowImg.enabled;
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

	public Image arrowImg;

	private AbstractMainMenuSelector selector;
}

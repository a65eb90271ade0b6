/*
 * Base class for a selector widget tied to a menu. Subclasses define left and right clicks and
 * hover, and the buttons, hover parts and animator are set as fields.
 */
using UnityEngine;

public abstract class AbstractMainMenuSelector : MonoBehaviour
{
	public abstract void OnLeftClic();

	public abstract void OnRightClic();

	public abstract bool CanLeftClic();

	public abstract bool CanRightClic();

	public abstract bool IsOver();

	public AbstractMainMenu menu;

	public MainMenuSelectorButton left;

	public MainMenuSelectorButton right;

	public MainMenuSelectorOver over;

	public Animator overAnimator;

	public int buttonId;
}

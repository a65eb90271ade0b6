/*
 * Draws the dragged key's rune under the cursor while a journal key is dragged.
 */
using UnityEngine;
using UnityEngine.UI;

public class JournalKeyDragUI : MonoBehaviour
{

	public Image runeImg;
	private Vector3 offset;

	/// <summary>
	/// With a mouse, the offset keeps the grab point: a key 20 px right of the cursor stays 20 px
	/// right while it moves. Pads use no offset, so the image sits on the cursor.
	/// </summary>
	public void Show(RuneData runeData, Vector3 keyPosition, bool displayed)
	{
		InputsController inputsController = GameController.GetInstance().GetInputsController();
		runeImg.sprite = runeData.GetLargeRune();
		if (inputsController.GetControllerType() == InputsController.ControllerType.MOUSE)
		{
			offset = keyPosition - GameController.GetInstance().GetInputsController().GetCursorPosition();
		}
		else
		{
			offset = Vector3.zero;
		}
		Loop(displayed);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Moves the image every call, but changes its active state only when `displayed` differs from
	/// it.
	/// </summary>
	public void Loop(bool displayed)
	{
		transform.position = GameController.GetInstance().GetInputsController().GetCursorPosition() + offset;
		if (gameObject.activeSelf && !displayed)
		{
			gameObject.SetActive(false);
		}
		else if (!gameObject.activeSelf & displayed)
		{
			gameObject.SetActive(true);
		}
	}
}

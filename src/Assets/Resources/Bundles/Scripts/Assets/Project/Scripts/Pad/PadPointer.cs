/*
 * Shows and animates an on-screen pointer for non-mouse controllers. Init centers it and leaves it
 * inactive. Loop, run each frame, hides it for the mouse or outside the game, and otherwise fires
 * the animator's "On" or "Off" trigger from the displayed flag. The animator calls OnOn or OnOff
 * when a transition ends, which clears the onAnimation lock. LateLoop then adjusts the indicator's
 * alpha.
 */
using UnityEngine;
using UnityEngine.UI;

public class PadPointer : MonoBehaviour
{
	/// <summary>
	/// Seconds the pointer must stay undisplayed before "Off" fires; SetDisplayed restarts this
	/// countdown on every change.
	/// </summary>
	private const float HIDE_TIME = 0.1f;

	public Image cursorCirclePointer;
	public Image indic;
	/// <summary>
	/// A negative value makes LateLoop tie the indicator's alpha to the circle pointer instead of
	/// using this value.
	/// </summary>
	public float indicAlpha;
	public Sprite[] actionSprites;

	// Private
	private Animator cursorFocusAnimator;
	private bool displayed;
	/// <summary>
	/// Blocks new triggers until OnOn or OnOff reports that the current transition has ended.
	/// </summary>
	private bool onAnimation;
	/// <summary>
	/// Lasts one frame: Loop clears it at its end, so SetInteractiveHasChanged must run before Loop
	/// in the same frame.
	/// </summary>
	private bool interactiveHasChanged;
	private float hideTimeLeft;


	// *******************
	// Public
	// *******************
	public void Init()
	{
		gameObject.SetActive(true);

		cursorFocusAnimator = GetComponent<Animator>();
		// Position is in screen pixels; on a 1920x1080 screen GetCursorPosition turns (960, 540)
		// into (0.5, 0.5).
		transform.position = new Vector3(0.5f * Screen.width, 0.5f * Screen.height, 0.0f);

		displayed = false;
		onAnimation = false;
		interactiveHasChanged = false;
		hideTimeLeft = HIDE_TIME;

		gameObject.SetActive(false);
	}

	public void Loop()
	{
		GameController instance = GameController.GetInstance();
		InputsController.ControllerType type = instance.GetInputsController().GetControllerType();

		// Mouse (cursor off)
		if (type == InputsController.ControllerType.MOUSE)
		{
			if (gameObject.activeSelf)
			{
				gameObject.SetActive(false);
				onAnimation = false;
			}
		}
		else if (instance.IsInGame())
		{
			hideTimeLeft -= Time.deltaTime;
			if (gameObject.activeSelf)
			{
				if (!onAnimation)
				{
					if (!displayed)
					{
						if (hideTimeLeft <= 0.0f)
						{
							cursorFocusAnimator.SetTrigger("Off");
							onAnimation = true;
						}
					}
					else if (interactiveHasChanged)
					{
						cursorFocusAnimator.SetTrigger("On");
						onAnimation = true;
					}
				}
			}
			else
			{
				if (displayed)
				{
					gameObject.SetActive(true);
					// No trigger is set here, so the lock stays on until an animator callback
					// clears it.
					onAnimation = true;
				}
			}
			// The controller type's int value indexes actionSprites, so the array needs an entry
			// for each type used in game.
			indic.sprite = actionSprites[(int)type];
		}
		else if (gameObject.activeSelf)
		{
			gameObject.SetActive(false);
			onAnimation = false;
		}

		interactiveHasChanged = false;
	}


	public void DisplayCursorCirclePointer(Sprite cursorSprite)
	{
		cursorCirclePointer.sprite = cursorSprite;
	}

	public void SetInteractiveHasChanged()
	{
		interactiveHasChanged = true;
	}

	public bool IsDisplayed()
	{
		return displayed;
	}

	public void SetDisplayed(bool newDisplayed)
	{
		if (displayed != newDisplayed)
		{
			hideTimeLeft = HIDE_TIME;
		}

		displayed = newDisplayed;

	}

	public Vector3 GetCursorPosition()
	{
		return new Vector3(transform.position.x / Screen.width, transform.position.y / Screen.height, 0.0f);
	}

	public void OnOn()	// Call By Animator
	{
		onAnimation = false;
	}

	public void OnOff()	// Call By Animator
	{
		gameObject.SetActive(false);
		onAnimation = false;
	}

	public void LateLoop()
	{
		if (indicAlpha >= 0.0f)
		{
			indic.color = new Color(indic.color.r, indic.color.g, indic.color.b, indicAlpha);
		}
		else
		{
			// The min only lowers the indicator's alpha, so once it is lowered it stays down until
			// indicAlpha is set non-negative.
			indic.color = new Color(indic.color.r, indic.color.g, indic.color.b, Mathf.Min(indic.color.a, cursorCirclePointer.color.a));
		}
	}


}

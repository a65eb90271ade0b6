/*
 * Pointer controller for touch input, built on Rewired's touch data. RefreshInputs runs each frame
 * and derives hasTouch, startClick on the frame a touch begins, endClick on the first frame after
 * it lifts, and the double-tap flag. Game and UI clicks fire on release. Most pad, stick and
 * shortcut queries return false, zero or null. The controller hands over to a PadController once
 * buttons or axes move while no finger is down.
 */
using UnityEngine;

public class TouchController : AbstractPointerController
{  
	/// <summary>
	/// Seconds after a touch begins during which the radar keeps showing the spot's own target
	/// rather than the selected interactive.
	/// </summary>
	private const float RADAR_TIME = 0.75f;

	private bool startClick;
	private bool endClick;
	private bool cursorDisplayed;
	private bool hasTouch;
	private Vector3 lastTouchPosition;
	private float timeBeforePreviousClick;
	private OverableUI previousOverUI;
	/// <summary>
	/// When set, a touch already held at creation is ignored until it lifts, so that release does
	/// not count as a click.
	/// </summary>
	private bool skipFirst;

	public TouchController(Cursors newCursors, Camera newMainCamera, bool newSkipFirst) : base(newCursors, newMainCamera)
	{
		startClick = false;
		endClick = false;
		cursorDisplayed = true;
		hasTouch = false;
		lastTouchPosition = Vector3.zero;
		timeBeforePreviousClick = 0.0f;
		previousOverUI = null;
		skipFirst = newSkipFirst;
		doubleClic = false;
	}

	public override void RefreshInputs()
	{
		bool previousHasTouch = hasTouch;
		// Captured before this frame's touches are read, so it reflects the previous frame.
		previousOverUI = GetOverUI();
		// Becomes true only if a touch existed last frame and none exists now; the check below
		// cancels it while a finger stays down.
		endClick = hasTouch;
		hasTouch = false;
		timeBeforePreviousClick += Time.deltaTime;
		for (int i = 0; i < Rewired.ReInput.touch.touchCount; ++i)
		{
			UnityEngine.Touch touch = Rewired.ReInput.touch.GetTouch(i);
			// Only the first touch still in progress counts. lastTouchPosition keeps its last
			// value after release, so release-frame clicks use where the finger lifted.
			if (touch.phase != TouchPhase.Ended && touch.phase != TouchPhase.Canceled)
			{
				hasTouch = true;
				lastTouchPosition = touch.position;
				break;
			}
		}

		startClick = !previousHasTouch && hasTouch;

		if (endClick && hasTouch)
		{
			endClick = false;
		}

		if (skipFirst)
		{
			// Forcing hasTouch false here also keeps previousHasTouch false next frame, so lifting
			// the skipped touch never produces endClick.
			if (hasTouch)
			{
				startClick = false;
				endClick = false;
				hasTouch = false;
				doubleClic = false;
				timeBeforePreviousClick = 0.0f;
			}
			else
			{
				skipFirst = false;
			}
		}

		if (startClick)
		{
			// The timer measures from the previous touch start, not its release; a second tap
			// starting within doubleClicTime of the first sets doubleClic.
			doubleClic = timeBeforePreviousClick <= doubleClicTime;
			timeBeforePreviousClick = 0.0f;
		}
	}

	public override bool CanQuitUi()
	{
		return !endClick;
	}

	public override void DisplayCursor(bool displayCursor)
	{
		cursorDisplayed = displayCursor;
	}

	public override bool IsCursorDisplayed()
	{
		return cursorDisplayed;
	}

	protected override void ShowCursor(InteractiveCursorType cursorType, bool displayed)
	{
	}

	public override Vector3 GetCursorPosition()
	{
		return lastTouchPosition;
	}

	public override bool OnGameClic()
	{
		return endClick;
	}

	public override bool OnUiClic()
	{
		return endClick;
	}

	public override bool OnDoubleClic()
	{
		return false;
	}

	public override bool OnTripleClic()
	{
		return false;
	}

	public override bool OnStartDrag()
	{
		return startClick && GameController.GetInstance().GetJournal().IsClosed();
	}

	public override bool OnEndDrag()
	{
		return endClick || !hasTouch;
	}

	public override void OnShortcuts()
	{

	}

	public override bool IsShortcutJournal()
	{
		return false;
	}

	public override bool IsShortcutEscape()
	{
		return false;
	}

	public override bool IsShortcutPause()
	{
		return false;
	}

	public override bool IsShortcutValid()
	{
		return false;
	}

	public override void CheckJournalOngletShortcuts(Journal journal)
	{
	}

	public override void CheckTerminalShortcuts()
	{
	}

	public override bool IsOnClic()
	{
		return hasTouch;
	}

	public override Vector2 GetStickDirection()
	{
		return Vector2.zero;
	}

	public override float GetStickForce()
	{
		return 0;
	}

	public override bool IsShortcutPrev()
	{
		return false;
	}

	public override bool IsShortcutNext()
	{
		return false;
	}

	public override InputsController GetStartInputsController()
	{
		if (hasTouch)
		{
			// Clears this frame's click flags so the touch that selected this controller does not
			// also act as a click.
			startClick = false;
			endClick = false;
			return this;
		}
		else
		{
			return null;
		}
	}

	protected override void TryDisplayRadar(GameController gameController, PlayerController playerController, AbstractPadInteractive selected, bool onAttack)
	{
		if (!onAttack && gameController.IsInGame() && !IsDragging() && !IsCursorOff() && playerController != null)
		{
			AbstractSpot playerSpot = playerController.GetHumanoid().GetCurrentSpot();
			// Within RADAR_TIME of a touch start, or with no touch, the radar shows the spot's
			// target; a longer hold shows the selected interactive.
			if (timeBeforePreviousClick < RADAR_TIME || !hasTouch)
			{
				gameController.GetUIController().radarUI.DisplayInteractives(playerSpot.GetTargetInteractive(), playerSpot.GetRadarInteractives(), true, true);
			}
			else
			{
				gameController.GetUIController().radarUI.DisplayInteractives(selected, playerSpot.GetRadarInteractives(), false, true);
			}
		}
		else
		{
			gameController.GetUIController().radarUI.Hide();
		}
	}

	public override bool VirtualKeyboardBackspace()
	{
		return false;
	}

	public override bool VirtualKeyboardValid()
	{
		return false;
	}

	public override PadStick GetPadStick()
	{
		return null;
	}

	public override bool OnTouch()
	{
		return hasTouch;
	}

	public override bool OnOpenJournalClic()
	{
		// Consumes the click flags, so later queries in the same frame, such as OnGameClic,
		// IsShortcutAnnotation or IsShortcutDeleteRune, see no click.
		bool res = endClick && doubleClic;
		startClick = false;
		endClick = false;
		return res;
	}

	public override bool IsShortcutAnnotation()
	{
		return OnOpenJournalClic();
	}

	public override bool IsShortcutDeleteRune()
	{
		return OnOpenJournalClic();
	}

	public override OverableUI GetPreviousOverUI()
	{
		return previousOverUI;
	}

	public override bool TrySwitchControllerType(ref InputsController oldInputs, bool isAnnoatationOpen, bool force)
	{
		bool valid = false;

		// No switch while a finger is down.
		if (IsShortcutPause() || hasTouch)
		{
			return false;
		}

		// Any button press or stick deflection past 0.5 moves control to a pad.
		if (valid || player.GetAnyButtonDown() || Mathf.Abs(player.GetAxis("AxisX")) > 0.5f || Mathf.Abs(player.GetAxis("AxisY")) > 0.5f)
		{
			// Hover, UI and drag state is torn down before the swap so the new PadController
			// starts with none of it.
			previousInteractive = null;
			if (onUI != null)
			{
				onUI.AutoExit(true);
			}
			onUI = null;
			if (onDrag != null)
			{
				onDrag.QuitDrag(null, null);
			}
			onDrag = null;
			GameController.GetInstance().GetUIController().toolTipUI.ForceExitRune();
			// The caller's reference is replaced through ref; returning true signals that the swap
			// happened.
			oldInputs = new PadController(cursors, mainCamera);
			return true;
		}

		return false;
	}

	public override bool IsShortcutFullVersion()
	{
		return false;
	}
}

/*
 * Turns d-pad or analog stick input into discrete, auto-repeating direction actions. Loop runs
 * once per frame and builds the axis, with the d-pad taking precedence over the stick. It then
 * applies a 0.4 threshold and gates onAction: true on the first frame of a press, again after 0.3
 * s of holding, then every 0.1 s. The getters read the state left by the last Loop.
 */
using UnityEngine;
using Rewired;

public class PadStick
{
	public enum PadDirection
	{
		NONE,

		LEFT,
		RIGHT,
		UP,
		DOWN
	}

	public enum PadAngleDirection
	{
		NONE,

		UP,
		RIGHT_UP,
		RIGHT,
		RIGHT_DOWN,
		DOWN,
		LEFT_DOWN,
		LEFT,
		LEFT_UP
	}

	public const float FIRST_PRESS_TIME_LEFT = 0.3f;
	public const float NEXT_PRESS_TIME_LEFT = 0.1f;

	private const float PAD_THRESHOLD = 0.4f;

	private bool needRestart;
	private bool onAction;
	private bool onFirstAction;
	private Vector2 axis;
	private Vector2 axisAbs;
	private float restartTimeLeft;

	public PadStick()
	{
		needRestart = false;
		onAction = false;
		onFirstAction = false;
		axis = Vector2.zero;
		axisAbs = Vector2.zero;
		restartTimeLeft = 0.0f;
	}

	public void Loop(Vector2 newAxis, Player player)
	{
		bool hasDPad = false;
		axis = Vector2.zero;
		// Left wins over right and up wins over down; a diagonal is normalized to about (0.707,
		// 0.707), which still passes the threshold.
		if(player.GetButton("DPadLeft"))
		{
			axis += Vector2.left;
			hasDPad = true;
		}
		else if(player.GetButton("DPadRight"))
		{
			axis += Vector2.right;
			hasDPad = true;
		}

		if(player.GetButton("DPadUp"))
		{
			axis += Vector2.up;
			hasDPad = true;
		}
		else if(player.GetButton("DPadDown"))
		{
			axis += Vector2.down;
			hasDPad = true;
		}

		if(hasDPad)
		{
			axis.Normalize();
			axisAbs = new Vector2(Mathf.Abs(axis.x), Mathf.Abs(axis.y));
		}
		else
		{
			axis = newAxis;
			axisAbs = new Vector2(Mathf.Abs(axis.x), Mathf.Abs(axis.y));
		}

		bool isAction = (axisAbs.x > PAD_THRESHOLD || axisAbs.y > PAD_THRESHOLD);

		// Releasing re-arms the first-action flag. The first repeat after a press sees the
		// previous onAction true and clears it, so only the opening frame reports IsFirstAction.
		if(!isAction)
		{
			onFirstAction = true;
		}
		else if(onAction)
		{
			onFirstAction = false;
		}

		// Worked case: press on frame 1 gives onAction true because needRestart was false. The
		// countdown then starts from 0.3 and onAction stays false until it runs out. It resets to
		// 0.1, which lets the next frame act again.
		onAction = (isAction && !needRestart);
		needRestart = isAction;

		if (needRestart)
		{
			restartTimeLeft -= Time.deltaTime;

			if (restartTimeLeft <= 0.0f)
			{
				restartTimeLeft = NEXT_PRESS_TIME_LEFT;
				needRestart = false;
			}
		}
		else
		{
			restartTimeLeft = FIRST_PRESS_TIME_LEFT;
		}
	}

	public PadDirection GetPadDirection()
	{
		return GetPadDirection(false);
	}

	public PadDirection GetPadDirection(bool checkOnlyHorizontal)
	{
		if (onAction)
		{
			// Ties go horizontal; with checkOnlyHorizontal any x not above zero yields LEFT.
			if (axisAbs.x >= axisAbs.y || checkOnlyHorizontal)
			{
				if (axis.x > 0.0f)
				{
					return PadDirection.RIGHT;
				}
				else
				{
					return PadDirection.LEFT;
				}
			}
			else
			{
				if (axis.y > 0.0f)
				{
					return PadDirection.UP;
				}
				else
				{
					return PadDirection.DOWN;
				}
			}
		}
		else
		{
			return PadDirection.NONE;
		}
	}

	public PadAngleDirection GetPadAngleDirection(bool priorityVertical)
	{
		if (onAction)
		{
			// SignedAngle from the axis to up gives clockwise degrees from up: right is 90, left
			// -90, down 180. The int cast truncates.
			int angle = (int)Vector2.SignedAngle(axis, Vector2.up);

			int absAngle = Mathf.Abs(angle);
			int modulo = absAngle % 90;
			bool isDiagonal;

			// Near-vertical input (within 45 degrees of up or down) uses the narrow cardinal band
			// (2 degrees) when it matches priorityVertical, otherwise a 22-degree band.
			if ((absAngle < 45 || absAngle > 135) == priorityVertical)
			{
				isDiagonal = (modulo > 2 && modulo < 88);
			}
			else
			{
				isDiagonal = (modulo > 22 && modulo < 78);
			}

			if (!isDiagonal)
			{
				angle += 45;
			}

			if (angle < 0)
			{
				angle += 360;
			}

			angle /= 90;

			if(isDiagonal)
			{
				// Example: angle -30, diagonal, becomes 330, /90 = 3, giving 8 (LEFT_UP).
				// Non-diagonal -90 +45 = -45 → 315 → 3 → 7 (LEFT).
				return (PadAngleDirection)(2 * angle + 2);
			}
			else
			{
				return (PadAngleDirection)(2 * angle + 1);
			}
		}
		else
		{
			return PadAngleDirection.NONE;
		}
	}

	public bool IsOnAction()
	{
		return onAction;
	}

	public bool IsFirstAction()
	{
		return onFirstAction && onAction;
	}

	public Vector2 GetAxis()
	{
		return axis;
	}

	public void ForceRestartTime()
	{
		restartTimeLeft = FIRST_PRESS_TIME_LEFT;
	}
}

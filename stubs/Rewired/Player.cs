// Stand-in for the Rewired input plugin: a player, whose buttons and axes the launcher or a test sets.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class Player
	{
		/// <summary>Keyboard and mouse, and the joysticks that the launcher or a test plugs in Joysticks.</summary>
		public readonly ControllerHelper controllers = new ControllerHelper();

		private readonly Dictionary<string, bool> buttons = new Dictionary<string, bool>();
		private readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		// The buttons as the current frame sees them, and as the previous frame saw them.
		private Dictionary<string, bool> frameButtons = new Dictionary<string, bool>();
		private Dictionary<string, bool> previousButtons = new Dictionary<string, bool>();
		private int frame = -1;
		private bool changed;

		public class ControllerHelper
		{
			public readonly List<Joystick> Joysticks = new List<Joystick>();
		}

		public void SetButton(string actionName, bool pressed)
		{
			changed |= IsPressed(buttons, actionName) != pressed;
			buttons[actionName] = pressed;
		}

		public void SetAxis(string actionName, float value)
		{
			axes[actionName] = value;
		}

		public bool GetButton(string actionName)
		{
			ReadFrame();
			return IsPressed(frameButtons, actionName);
		}

		/// <summary>Pressed in this frame and not in the previous one.</summary>
		public bool GetButtonDown(string actionName)
		{
			ReadFrame();
			return IsPressed(frameButtons, actionName) && !IsPressed(previousButtons, actionName);
		}

		public bool GetAnyButtonDown()
		{
			ReadFrame();
			foreach (KeyValuePair<string, bool> button in frameButtons)
			{
				if (button.Value && !IsPressed(previousButtons, button.Key))
				{
					return true;
				}
			}
			return false;
		}

		public float GetAxis(string actionName)
		{
			// Axes skip the per-frame copy, so a set value reads at once, whereas Rewired updates
			// input once per frame.
			axes.TryGetValue(actionName, out float value);
			return value;
		}

		// A new frame takes the buttons as they are set; a change within a frame shows at the next read.
		private void ReadFrame()
		{
			if (frame != Time.frameCount)
			{
				previousButtons = frameButtons;
				frame = Time.frameCount;
			}
			else if (!changed)
			{
				return;
			}
			frameButtons = new Dictionary<string, bool>(buttons);
			changed = false;
		}

		private static bool IsPressed(Dictionary<string, bool> state, string actionName)
		{
			state.TryGetValue(actionName, out bool pressed);
			return pressed;
		}
	}
}

// Stand-in for the Unity engine: Input (keys, mouse buttons and mouse position), KeyCode, Touch and TouchPhase.
// The launcher or a test sets the state; "Down" and "Up" compare it with the state at the end of the previous frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        RightArrow = 275,
        LeftArrow = 276,
        RightShift = 303,
        LeftShift = 304
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> previousKeys = new HashSet<KeyCode>();
        private static readonly bool[] buttons = new bool[3];
        private static readonly bool[] previousButtons = new bool[3];

        /// <summary>
        /// Settable here, like inputString below, so the launcher or a test can drive them; in
        /// Unity both are read only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        /// <summary>The characters typed this frame ('\b' for a backspace); emptied at the end of the frame.</summary>
        public static string inputString { get; set; }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            buttons[button] = pressed;
        }

        public static bool GetKey(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key) && !previousKeys.Contains(key);
        }

        public static bool GetMouseButton(int button)
        {
            return buttons[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return buttons[button] && !previousButtons[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return !buttons[button] && previousButtons[button];
        }

        /// <summary>A key or a mouse button went down this frame.</summary>
        public static bool anyKeyDown
        {
            get { return !previousKeys.IsSupersetOf(keys) || GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2); }
        }

        internal static void EndFrame()
        {
            previousKeys.Clear();
            previousKeys.UnionWith(keys);
            buttons.CopyTo(previousButtons, 0);
            inputString = "";
        }

        internal static void Reset()
        {
            keys.Clear();
            previousKeys.Clear();
            System.Array.Clear(buttons, 0, buttons.Length);
            System.Array.Clear(previousButtons, 0, previousButtons.Length);
            mousePosition = Vector3.zero;
            inputString = "";
        }
    }
}

// Stand-in for Unity's Input and Screen: keys, buttons and the mouse are set by the start's typed
// commands; the screen has a fixed size.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		static readonly Dictionary<KeyCode, float> releaseAt = new Dictionary<KeyCode, float>();
		static readonly List<KeyValuePair<KeyCode, float>> queued = new List<KeyValuePair<KeyCode, float>>();
		static Vector3 mouse, lastMouse, nextMouse;
		internal static KeyCode pressedThisFrame, releasedThisFrame;

		/// Presses a key at the next frame and lets it go after the given seconds (at least one frame).
		internal static void Press(KeyCode key, float seconds) { queued.Add(new KeyValuePair<KeyCode, float>(key, seconds)); }
		internal static void MoveMouse(float x, float y) { nextMouse = new Vector3(x, y, 0); }
		internal static void BeginFrame()
		{
			down.Clear(); up.Clear(); pressedThisFrame = releasedThisFrame = KeyCode.None;
			foreach (var k in releaseAt.Where(p => p.Value <= Time.time).Select(p => p.Key).ToList()) { releaseAt.Remove(k); held.Remove(k); up.Add(k); releasedThisFrame = k; }
			foreach (var q in queued) { down.Add(q.Key); held.Add(q.Key); releaseAt[q.Key] = Time.time + Mathf.Max(q.Value, Time.frameStep / 2); pressedThisFrame = q.Key; }
			queued.Clear();
			lastMouse = mouse; mouse = nextMouse;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
		public static bool anyKeyDown { get { return down.Count > 0; } }
		public static Vector3 mousePosition { get { return mouse; } }
		/// <summary>
		/// The raw value is returned unsmoothed. Unity's GetAxis eases keyboard axes toward their
		/// target over several frames, but here the value jumps straight to -1, 0 or 1.
		/// </summary>
		public static float GetAxis(string axis) { return GetAxisRaw(axis); }
		public static float GetAxisRaw(string axis)
		{
			switch (axis)
			{
				case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
				case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1 : 0);
				case "Mouse X": return (mouse.x - lastMouse.x) * 0.1f;
				case "Mouse Y": return (mouse.y - lastMouse.y) * 0.1f;
				// An axis not listed gives 0 here. Unity throws an ArgumentException for an axis
				// that is not set up.
				default: return 0;
			}
		}
		/// <summary>
		/// A button name not listed maps to None and reads as never pressed. Unity throws an
		/// ArgumentException for a button that is not set up.
		/// </summary>
		static KeyCode Button(string name) { return name == "Fire1" ? KeyCode.Mouse0 : name == "Fire2" ? KeyCode.Mouse1 : name == "Fire3" ? KeyCode.Mouse2 : name == "Jump" ? KeyCode.Space : KeyCode.None; }
		public static bool GetButtonDown(string name) { return GetKeyDown(Button(name)); }
		public static bool GetButtonUp(string name) { return GetKeyUp(Button(name)); }
		public static string[] GetJoystickNames() { return new string[0]; }
	}

	public struct Resolution { public int width, height, refreshRate; public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; } }

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static bool fullScreen { get; set; }
		public static bool showCursor { get; set; } = true;
		public static bool lockCursor { get; set; }
		public static Resolution[] resolutions { get; } = { new Resolution { width = 800, height = 600, refreshRate = 60 }, new Resolution { width = 1280, height = 720, refreshRate = 60 }, new Resolution { width = 1920, height = 1080, refreshRate = 60 } };
		/// <summary>
		/// The change takes effect at once here. Unity applies a resolution change only once the
		/// current frame has finished.
		/// </summary>
		public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36,
		Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9, Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62,
		Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Delete = 127,
		Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadPeriod = 266, KeypadDivide = 267,
		KeypadMultiply = 268, KeypadMinus = 269, KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272, UpArrow = 273, DownArrow = 274, RightArrow = 275,
		LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281, F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
		Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6, JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3,
		JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9
	}
}

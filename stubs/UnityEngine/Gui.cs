// Stand-in for Unity's immediate-mode GUI: nothing is drawn. Each control that OnGUI draws is
// recorded in order with its kind and text, so the start can print the screen; a button or toggle
// returns true on the pass where the start clicks it, and a field returns what the start types in.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text; this.image = image; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip; }
		public static GUIContent none { get { return new GUIContent(); } }
	}
	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public bool wordWrap;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState();
		public GUIStyle() { }
		/// <summary>
		/// Copies only name, fontSize and wordWrap, not the state colours and backgrounds, unlike
		/// Unity, which copies the whole style.
		/// </summary>
		public GUIStyle(GUIStyle other) { name = other.name; fontSize = other.fontSize; wordWrap = other.wordWrap; }
		public static implicit operator GUIStyle(string name) { return GUI.skin.GetStyle(name); }
		public static GUIStyle none { get { return new GUIStyle(); } }
	}
	public class GUISkin : Object
	{
		public GUIStyle box = new GUIStyle { name = "box" }, button = new GUIStyle { name = "button" }, label = new GUIStyle { name = "label" }, textField = new GUIStyle { name = "textfield" };
		public GUIStyle[] customStyles = new GUIStyle[0];
		public GUIStyle GetStyle(string name)
		{
			foreach (var s in customStyles) if (s != null && s.name == name) return s;
			return new GUIStyle { name = name };
		}
	}
	public sealed class GUILayoutOption { internal GUILayoutOption() { } }
	/// <summary>
	/// hotControl is only stored; no control here sets or reads it.
	/// </summary>
	public static class GUIUtility { public static int hotControl { get; set; } }

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }
	public class Event
	{
		public EventType type = EventType.Repaint;
		public KeyCode keyCode;
		public char character;
		public Vector2 mousePosition;
		public static Event current { get; internal set; } = new Event();
		public void Use() { type = EventType.Used; }
	}

	public static class GUI
	{
		internal class Control { public string kind, text; public bool enabled; public object value; }
		internal static List<Control> current = new List<Control>(), last = new List<Control>();
		internal static int clickAt = -1, typeAt = -1;
		internal static string typed;
		public static GUISkin skin { get; set; } = new GUISkin();
		public static Color color { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static string tooltip { get; set; } = "";
		static string nextName, focused;

		internal static void BeginPass()
		{
			current = new List<Control>();
			tooltip = "";
			// A key pressed this frame is a KeyDown event; one let go this frame (and none pressed) a KeyUp.
			var key = Input.pressedThisFrame; var up = key == KeyCode.None || key >= KeyCode.Mouse0;
			if (up) key = Input.releasedThisFrame;
			Event.current = key == KeyCode.None || key >= KeyCode.Mouse0 ? new Event { mousePosition = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y) }
				: new Event { type = up ? EventType.KeyUp : EventType.KeyDown, keyCode = key, character = !up && key == KeyCode.Return ? '\n' : '\0' };
		}
		/// Each behaviour's OnGUI starts with the default skin, colours and enabled state.
		internal static void ResetState() { enabled = true; color = contentColor = backgroundColor = Color.white; skin = defaultSkin; }
		static readonly GUISkin defaultSkin = skin;
		internal static void EndPass() { last = current; clickAt = typeAt = -1; typed = null; }

		static string Text(object content)
		{
			if (content is GUIContent g) return g.text != "" || g.image == null ? g.text : "[" + g.image.name + "]";
			if (content is Texture t) return "[" + t.name + "]";
			return content?.ToString() ?? "";
		}
		static int Record(string kind, object content, object value = null)
		{
			if (content is GUIContent g && g.tooltip != "" && current.Count == clickAt) tooltip = g.tooltip;
			current.Add(new Control { kind = kind, text = Text(content), enabled = enabled, value = value });
			return current.Count - 1;
		}
		internal static bool Clicked(string kind, object content) { int i = Record(kind, content); return enabled && i == clickAt; }
		// Typed text is cut to maxLength, as the engine's fields do.
		internal static string Field(string kind, string text, int maxLength = -1)
		{
			int i = current.Count;
			if (enabled && i == typeAt && typed != null) { text = maxLength >= 0 && typed.Length > maxLength ? typed.Substring(0, maxLength) : typed; GUI.changed = true; }
			if (nextName != null && nextName == focused) kind += "*";
			nextName = null;
			Record(kind, text ?? "", text);
			return text;
		}
		internal static bool Toggle(bool value, object content)
		{
			if (Clicked("Toggle", content)) { value = !value; changed = true; }
			current[current.Count - 1].value = value;
			return value;
		}
		internal static float Slider(float value, float min, float max)
		{
			int i = current.Count;
			if (enabled && i == typeAt && typed != null && float.TryParse(typed, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) { value = Mathf.Clamp(v, Mathf.Min(min, max), Mathf.Max(min, max)); changed = true; }
			Record("Slider", min + ".." + max, value);
			return value;
		}
		public static bool changed { get; set; }

		/// <summary>
		/// Position and style are ignored in every overload: a button counts as clicked by its
		/// index in this pass's record, not by the mouse falling inside the rect as in Unity.
		/// </summary>
		public static bool Button(Rect position, string text) { return Clicked("Button", text); }
		public static bool Button(Rect position, GUIContent content) { return Clicked("Button", content); }
		public static bool Button(Rect position, Texture image) { return Clicked("Button", image); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked("Button", text); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return Clicked("Button", content); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Clicked("Button", image); }
		public static void Label(Rect position, string text) { Record("Label", text); }
		public static void Label(Rect position, GUIContent content) { Record("Label", content); }
		public static void Label(Rect position, Texture image) { Record("Label", image); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text); }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { Record("Label", content); }
		public static void Label(Rect position, Texture image, GUIStyle style) { Record("Label", image); }
		public static void Box(Rect position, string text) { Record("Box", text); }
		/// <summary>
		/// Draws nothing and records no control.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode mode) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode mode, bool alphaBlend) { }
		public static string TextField(Rect position, string text) { return Field("TextField", text); }
		public static string TextField(Rect position, string text, int maxLength) { return Field("TextField", text, maxLength); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Field("TextField", text); }
		public static string TextField(Rect position, string text, int maxLength, GUIStyle style) { return Field("TextField", text, maxLength); }
		/// <summary>
		/// Groups here only match Unity's signatures and shift nothing, since no control has a
		/// position.
		/// </summary>
		public static void BeginGroup(Rect position) { }
		public static void BeginGroup(Rect position, GUIStyle style) { }
		public static void BeginGroup(Rect position, string text, GUIStyle style) { }
		public static void EndGroup() { }
		public static void SetNextControlName(string name) { nextName = name; }
		/// <summary>
		/// Only records the name; Field then marks the field with that name by adding * to its
		/// kind, and no keyboard focus moves, unlike Unity.
		/// </summary>
		public static void FocusControl(string name) { focused = name; }
	}
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }

	public static class GUILayout
	{
		/// <summary>
		/// Width and Height ignore their sizes.
		/// </summary>
		public static GUILayoutOption Width(float w) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float h) { return new GUILayoutOption(); }
		public static bool Button(object content, params GUILayoutOption[] options) { return GUI.Clicked("Button", content); }
		public static bool Button(object content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("Button", content); }
		public static void Label(object content, params GUILayoutOption[] options) { GUI.Label(default(Rect), Content(content)); }
		public static void Label(object content, GUIStyle style, params GUILayoutOption[] options) { GUI.Label(default(Rect), Content(content)); }
		static GUIContent Content(object content) { return content as GUIContent ?? (content is Texture t ? new GUIContent(t) : new GUIContent(content?.ToString() ?? "")); }
		public static void Box(object content, params GUILayoutOption[] options) { GUI.Box(default(Rect), Content(content).text); }
		public static void Box(object content, GUIStyle style, params GUILayoutOption[] options) { GUI.Box(default(Rect), Content(content).text); }
		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Field("TextField", text); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Field("TextField", text, maxLength); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Field("TextField", text); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.Field("TextField", text, maxLength); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Field("TextArea", text); }
		public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Field("TextArea", text, maxLength); }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Field("TextArea", text); }
		public static bool Toggle(bool value, object content, params GUILayoutOption[] options) { return GUI.Toggle(value, content); }
		public static bool Toggle(bool value, object content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggle(value, content); }
		public static float HorizontalSlider(float value, float left, float right, params GUILayoutOption[] options) { return GUI.Slider(value, left, right); }
		public static float HorizontalSlider(float value, float left, float right, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) { return GUI.Slider(value, left, right); }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginArea(Rect area) { }
		public static void BeginArea(Rect area, GUIStyle style) { }
		public static void BeginArea(Rect area, string text) { }
		public static void BeginArea(Rect area, string text, GUIStyle style) { }
		public static void EndArea() { }
		/// <summary>
		/// Returns the scroll position unchanged, unlike Unity, which returns the position after
		/// the user scrolls.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 position, params GUILayoutOption[] options) { return position; }
		public static Vector2 BeginScrollView(Vector2 position, GUIStyle style, params GUILayoutOption[] options) { return position; }
		public static Vector2 BeginScrollView(Vector2 position, bool alwaysH, bool alwaysV, params GUILayoutOption[] options) { return position; }
		public static void EndScrollView() { }
	}
}

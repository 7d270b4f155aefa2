// Stand-in for the Unity engine: the immediate-mode GUI (GUI, GUILayout, styles and skins). It lays out and draws nothing;
// a button answers true in the frame where the host clicked a button with that text, and what was drawn is recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }

	[Serializable]
	public class RectOffset
	{
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal { get { return left + right; } }
		public int vertical { get { return top + bottom; } }

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		internal RectOffset Copy() { return new RectOffset(left, right, top, bottom); }
		public override string ToString() { return string.Format("RectOffset (l:{0} r:{1} t:{2} b:{3})", left, right, top, bottom); }
	}

	[Serializable]
	public class GUIStyleState
	{
		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
		internal GUIStyleState Copy() { return new GUIStyleState { textColor = textColor, background = background }; }
	}

	[Serializable]
	public class GUIStyle
	{
		public string name { get; set; } = "";
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public RectOffset padding { get; set; } = new RectOffset();
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset border { get; set; } = new RectOffset();
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public bool stretchWidth { get; set; } = true;
		public bool stretchHeight { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment;
			padding = other.padding?.Copy(); margin = other.margin?.Copy(); border = other.border?.Copy();
			fixedWidth = other.fixedWidth; fixedHeight = other.fixedHeight; wordWrap = other.wordWrap; richText = other.richText;
			stretchWidth = other.stretchWidth; stretchHeight = other.stretchHeight;
			normal = other.normal?.Copy(); hover = other.hover?.Copy(); active = other.active?.Copy();
		}

		public static GUIStyle none { get { return new GUIStyle(); } }
		public override string ToString() { return string.Format("GUIStyle '{0}'", name); }
	}

	public class GUISkin : ScriptableObject
	{
		public GUIStyle box { get; set; } = new GUIStyle { name = "box" };
		public GUIStyle button { get; set; } = new GUIStyle { name = "button" };
		public GUIStyle label { get; set; } = new GUIStyle { name = "label" };
		public GUIStyle textField { get; set; } = new GUIStyle { name = "textfield" };
		public GUIStyle textArea { get; set; } = new GUIStyle { name = "textarea" };
		public GUIStyle toggle { get; set; } = new GUIStyle { name = "toggle" };
		public GUIStyle window { get; set; } = new GUIStyle { name = "window" };
		public GUIStyle horizontalSlider { get; set; } = new GUIStyle { name = "horizontalslider" };
		public GUIStyle horizontalSliderThumb { get; set; } = new GUIStyle { name = "horizontalsliderthumb" };
		public GUIStyle verticalSlider { get; set; } = new GUIStyle { name = "verticalslider" };
		public GUIStyle verticalSliderThumb { get; set; } = new GUIStyle { name = "verticalsliderthumb" };
		public GUIStyle horizontalScrollbar { get; set; } = new GUIStyle { name = "horizontalscrollbar" };
		public GUIStyle horizontalScrollbarThumb { get; set; } = new GUIStyle { name = "horizontalscrollbarthumb" };
		public GUIStyle verticalScrollbar { get; set; } = new GUIStyle { name = "verticalscrollbar" };
		public GUIStyle verticalScrollbarThumb { get; set; } = new GUIStyle { name = "verticalscrollbarthumb" };
		public GUIStyle scrollView { get; set; } = new GUIStyle { name = "scrollview" };
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];
	}

	public class GUIContent
	{
		public string text { get; set; } = "";
		public Texture image { get; set; }
		public string tooltip { get; set; } = "";

		public GUIContent() { }
		public GUIContent(string text) { this.text = text ?? ""; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, Texture image) { this.text = text ?? ""; this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text ?? ""; this.tooltip = tooltip ?? ""; }
		public GUIContent(Texture image, string tooltip) { this.image = image; this.tooltip = tooltip ?? ""; }
		public GUIContent(string text, Texture image, string tooltip) { this.text = text ?? ""; this.image = image; this.tooltip = tooltip ?? ""; }
		public GUIContent(GUIContent src) { if (src != null) { text = src.text; image = src.image; tooltip = src.tooltip; } }

		public static GUIContent none { get { return new GUIContent(""); } }

		// What the host names a button by: its text, or for an image button the texture's name.
		internal string Key { get { return !string.IsNullOrEmpty(text) ? text : (image != null ? image.name : ""); } }
	}

	public sealed class GUILayoutOption
	{
		internal readonly string kind;
		internal readonly object value;
		internal GUILayoutOption(string kind, object value) { this.kind = kind; this.value = value; }
	}

	public static class GUIUtility
	{
		/// <summary>
		/// Plain stored values that no control in this stub ever sets, unlike Unity, where pressing
		/// a control makes it the hot control and focusing a text field sets keyboardControl.
		/// </summary>
		public static int hotControl { get; set; }
		public static int keyboardControl { get; set; }
	}

	public static class GUI
	{
		static GUISkin skinValue, defaultSkin;
		static readonly HashSet<string> pendingClicks = new HashSet<string>();
		static readonly HashSet<string> clickedThisFrame = new HashSet<string>();
		static readonly List<string> pendingTyped = new List<string>();
		static readonly List<string> typedThisFrame = new List<string>();
		// What the last OnGUI pass drew, one line each: "[Button] Back", "[Label] Version: 1", "[Box] ...", "[TextField] ...", "[Toggle] ...", "[Texture] name".
		internal static readonly List<string> lastFrameContents = new List<string>();

		public static GUISkin skin
		{
			get { return skinValue ? skinValue : (defaultSkin ? defaultSkin : (defaultSkin = new GUISkin { name = "GameSkin" })); }
			set { skinValue = value; }
		}
		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		// Host hooks. A click names a button by its text; the clicks given before a frame apply to that frame's OnGUI, and a
		// click no button took in that frame is dropped (with a warning) at the next BeginFrame.
		internal static void Click(string text) { pendingClicks.Add(text ?? ""); }
		// Typed text goes to the first TextField/TextArea drawn (and enabled) in the coming frame's OnGUI; several Type calls
		// for the same frame go to the first, second, ... text field drawn in it.
		internal static void Type(string text) { pendingTyped.Add(text ?? ""); }

		internal static void BeginFrame()
		{
			foreach (string missed in clickedThisFrame) Debug.LogWarning("GUI: no enabled button \"" + missed + "\" was drawn in the frame it was clicked in");
			foreach (string missed in typedThisFrame) Debug.LogWarning("GUI: no enabled text field took the typed text \"" + missed + "\"");
			clickedThisFrame.Clear();
			clickedThisFrame.UnionWith(pendingClicks);
			pendingClicks.Clear();
			typedThisFrame.Clear();
			typedThisFrame.AddRange(pendingTyped);
			pendingTyped.Clear();
			lastFrameContents.Clear();
			changed = false;
		}

		internal static void Record(string kind, string text) { lastFrameContents.Add("[" + kind + "] " + text); }

		internal static bool Clicked(string kind, GUIContent content)
		{
			string key = content?.Key ?? "";
			Record(kind, key);
			// The host names a button by its text without the blanks around it (its lines are trimmed).
			if (!enabled || !(clickedThisFrame.Remove(key) || clickedThisFrame.Remove(key.Trim()))) return false;
			changed = true;
			return true;
		}

		internal static string Typed(string text, int maxLength)
		{
			if (enabled && typedThisFrame.Count > 0)
			{
				// The typed text replaces the field's whole value, cut to maxLength, instead of
				// being inserted at a caret as in Unity; with nothing pending, the passed-in text
				// comes back unchanged.
				text = typedThisFrame[0];
				typedThisFrame.RemoveAt(0);
				if (maxLength >= 0 && text.Length > maxLength) text = text.Substring(0, maxLength);
				changed = true;
			}
			Record("TextField", text);
			return text;
		}

		internal static bool Toggled(bool value, GUIContent content) { return Clicked("Toggle", content) ? !value : value; }

		public static void Label(Rect position, string text) { Record("Label", text); }
		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", text); }
		public static void Label(Rect position, GUIContent content) { Record("Label", content?.Key); }
		public static void Label(Rect position, Texture image) { Record("Texture", image != null ? image.name : ""); }
		public static void Box(Rect position, string text) { Record("Box", text); }
		public static void Box(Rect position, string text, GUIStyle style) { Record("Box", text); }
		public static void Box(Rect position, GUIContent content) { Record("Box", content?.Key); }
		public static bool Button(Rect position, string text) { return Clicked("Button", new GUIContent(text)); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Clicked("Button", new GUIContent(text)); }
		public static bool Button(Rect position, Texture image) { return Clicked("Button", new GUIContent(image)); }
		public static bool Button(Rect position, GUIContent content) { return Clicked("Button", content); }
		public static bool Toggle(Rect position, bool value, string text) { return Toggled(value, new GUIContent(text)); }
		public static string TextField(Rect position, string text) { return Typed(text, -1); }
		public static string TextField(Rect position, string text, int maxLength) { return Typed(text, maxLength); }
		public static string TextField(Rect position, string text, GUIStyle style) { return Typed(text, -1); }
	}

	public static class GUILayout
	{
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }

		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		/// <summary>
		/// The scroll position is returned as given, so a scroll view never scrolls, unlike Unity,
		/// where dragging or the mouse wheel changes the returned position.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options) { return scrollPosition; }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void Space(float pixels) { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Record("Label", text); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", text); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.Record("Texture", image != null ? image.name : ""); }
		public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Texture", image != null ? image.name : ""); }
		public static void Label(GUIContent content, params GUILayoutOption[] options) { GUI.Record("Label", content?.Key); }
		public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { GUI.Record("Label", content?.Key); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.Clicked("Button", new GUIContent(text)); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("Button", new GUIContent(text)); }
		public static bool Button(Texture image, params GUILayoutOption[] options) { return GUI.Clicked("Button", new GUIContent(image)); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("Button", new GUIContent(image)); }
		public static bool Button(GUIContent content, params GUILayoutOption[] options) { return GUI.Clicked("Button", content); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.Clicked("Button", content); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.Toggled(value, new GUIContent(text)); }
		public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Toggled(value, new GUIContent(text)); }
		public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) { return GUI.Toggled(value, content); }

		public static string TextField(string text, params GUILayoutOption[] options) { return GUI.Typed(text, -1); }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Typed(text, maxLength); }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Typed(text, -1); }
		public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) { return GUI.Typed(text, maxLength); }
		public static string TextArea(string text, params GUILayoutOption[] options) { return GUI.Typed(text, -1); }
		public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) { return GUI.Typed(text, maxLength); }
		public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.Typed(text, -1); }
	}
}

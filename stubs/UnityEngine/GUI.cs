// Stands in for Unity's engine API: immediate-mode GUI (nothing is drawn; Button and Toggle answer clicks).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

	public class GUIContent
	{
		public string text = "", tooltip = "";
		public Texture image;
		public static GUIContent none => new GUIContent("");
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
		public GUIContent(string text, string tooltip) { this.text = text; this.tooltip = tooltip; }
	}
	public class GUIStyleState { public Color textColor = Color.black; public Texture2D background; }
	public class RectOffset { public int left, right, top, bottom; public RectOffset() { } public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; } }
	public class GUIStyle
	{
		public string name = "";
		public int fontSize;
		public FontStyle fontStyle;
		public TextAnchor alignment;
		public bool wordWrap, richText = true, stretchWidth, stretchHeight;
		public float fixedWidth, fixedHeight;
		public GUIStyleState normal = new GUIStyleState(), hover = new GUIStyleState(), active = new GUIStyleState(), focused = new GUIStyleState();
		public RectOffset padding = new RectOffset(), margin = new RectOffset(), border = new RectOffset();
		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			name = other.name; fontSize = other.fontSize; fontStyle = other.fontStyle; alignment = other.alignment; wordWrap = other.wordWrap; richText = other.richText;
			normal = other.normal; hover = other.hover; active = other.active; focused = other.focused; padding = other.padding; margin = other.margin; border = other.border;
		}
		public static implicit operator GUIStyle(string name) => new GUIStyle { name = name };
		public static GUIStyle none => new GUIStyle();
		public Vector2 CalcSize(GUIContent c) => new Vector2((c.text?.Length ?? 0) * fontSize * 0.6f, fontSize * 1.2f);
		public float CalcHeight(GUIContent c, float width) => fontSize * 1.2f;
	}
	public class GUISkin : Object
	{
		public GUIStyle label = new GUIStyle(), box = new GUIStyle(), button = new GUIStyle(), textArea = new GUIStyle(), textField = new GUIStyle(),
			toggle = new GUIStyle(), window = new GUIStyle(), scrollView = new GUIStyle(), verticalScrollbar = new GUIStyle(), horizontalScrollbar = new GUIStyle();
	}

	/// <summary>Coordinates as Unity's: y grows down from the top of the screen. A Button is true when the mouse went down inside it that frame.</summary>
	public static class GUI
	{
		public static int depth;
		public static Color color = Color.white, backgroundColor = Color.white, contentColor = Color.white;
		public static bool enabled = true, changed;
		public static GUISkin skin = new GUISkin();
		public static string tooltip = "";
		static readonly Stack<(Vector2 offset, Rect clip)> areas = new Stack<(Vector2, Rect)>();
		internal static void BeginFrame() => areas.Clear();

		static bool Clicked(Rect r)
		{
			if (!enabled || !Input.GetMouseButtonDown(0)) return false;
			var m = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			if (areas.Count > 0)
			{
				var (o, clip) = areas.Peek();
				if (!clip.Contains(m)) return false;
				r.x += o.x; r.y += o.y;
			}
			return r.Contains(m);
		}

		public static bool Button(Rect position, string text) => Clicked(position);
		public static bool Button(Rect position, string text, GUIStyle style) => Clicked(position);
		public static bool Button(Rect position, GUIContent content) => Clicked(position);
		public static bool Button(Rect position, GUIContent content, GUIStyle style) => Clicked(position);
		public static bool Button(Rect position, Texture image) => Clicked(position);
		public static bool Button(Rect position, Texture image, GUIStyle style) => Clicked(position);
		public static bool RepeatButton(Rect position, string text) => Clicked(position);
		public static bool Toggle(Rect position, bool value, string text) => Clicked(position) ? !value : value;
		public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Clicked(position) ? !value : value;
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Box(Rect position, GUIContent content, GUIStyle style) { }
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Label(Rect position, GUIContent content, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { }
		public static string TextArea(Rect position, string text) => text;
		public static string TextArea(Rect position, string text, GUIStyle style) => text;
		public static string TextField(Rect position, string text) => text;
		public static string TextField(Rect position, string text, GUIStyle style) => text;
		public static float HorizontalSlider(Rect position, float value, float left, float right) => value;
		public static float VerticalSlider(Rect position, float value, float top, float bottom) => value;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => BeginScrollView(position, scrollPosition, viewRect, false, false);
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			var (o, _) = areas.Count > 0 ? areas.Peek() : (Vector2.zero, new Rect(0, 0, Screen.width, Screen.height));
			areas.Push((o + position.position - scrollPosition, new Rect(position.x + o.x, position.y + o.y, position.width, position.height)));
			return scrollPosition;
		}
		public static void EndScrollView() { if (areas.Count > 0) areas.Pop(); }
		public static void EndScrollView(bool handleScrollWheel) => EndScrollView();
		public static void BeginGroup(Rect position)
		{
			var (o, _) = areas.Count > 0 ? areas.Peek() : (Vector2.zero, new Rect(0, 0, Screen.width, Screen.height));
			areas.Push((o + position.position, new Rect(position.x + o.x, position.y + o.y, position.width, position.height)));
		}
		public static void EndGroup() => EndScrollView();
	}
	public enum ScaleMode { StretchToFill, ScaleAndCrop, ScaleToFit }
}

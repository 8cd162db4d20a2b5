// Stands in for Unity's engine API: immediate-mode GUI (nothing is drawn; Button answers clicks).
using System.Collections.Generic;

namespace UnityEngine
{
	public class GUIContent
	{
		public static GUIContent none => new GUIContent("");
		public GUIContent(string text) { }
	}
	public class GUIStyle { public int fontSize; }
	public class GUISkin : Object { public GUIStyle label = new GUIStyle(), box = new GUIStyle(), button = new GUIStyle(), textArea = new GUIStyle(); }

	/// <summary>Coordinates as Unity's: y grows down from the top of the screen. A Button is true when the mouse went down inside it that frame.</summary>
	public static class GUI
	{
		public static int depth;
		public static Color color = Color.white;
		public static GUISkin skin = new GUISkin();
		static readonly Stack<(Vector2 offset, Rect clip)> areas = new Stack<(Vector2, Rect)>();
		internal static void BeginFrame() => areas.Clear();

		static bool Clicked(Rect r)
		{
			if (!Input.GetMouseButtonDown(0)) return false;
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
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, GUIContent content) { }
		public static void Label(Rect position, string text) { }
		public static string TextArea(Rect position, string text) => text;
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			var (o, _) = areas.Count > 0 ? areas.Peek() : (Vector2.zero, default);
			areas.Push((o + position.position - scrollPosition, new Rect(position.x + o.x, position.y + o.y, position.width, position.height)));
			return scrollPosition;
		}
		public static void EndScrollView() { if (areas.Count > 0) areas.Pop(); }
	}
}

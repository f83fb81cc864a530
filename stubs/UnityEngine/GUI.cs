// Stand-in for Unity's IMGUI (GUI, GUIStyle, GUIStyleState, GUISkin (a ScriptableObject), GUIContent, TextAnchor): records what each OnGUI pass draws, answers queued clicks.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Only LowerCenter, valued 1; Unity's TextAnchor has nine anchors, LowerCenter being 7.
	/// </summary>
	public enum TextAnchor { LowerCenter = 1 }

	public static class GUI
	{
		internal static List<GuiItem> current = new List<GuiItem>(), last = new List<GuiItem>();
		internal static List<string> clicks = new List<string>();
		public static GUISkin skin { get; set; }

		internal static void Reset() { current = new List<GuiItem>(); last = new List<GuiItem>(); clicks.Clear(); skin = null; }
		internal static void BeginPass() { current = new List<GuiItem>(); }
		// Clicks not consumed by this pass are dropped.
		internal static void EndPass() { last = current; clicks.Clear(); }

		static bool Clicked(string text) { return clicks.Remove(text); }
		static void Add(string kind, Rect rect, string text, bool value) { current.Add(new GuiItem { Kind = kind, Rect = rect, Text = text, Value = value }); }

		public static void Label(Rect position, string text) { Add("Label", position, text, false); }
		/// <summary>
		/// The style is ignored and the record matches the unstyled Label, unlike Unity, which
		/// draws with it.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text, false); }
		public static bool Button(Rect position, string text)
		{
			bool clicked = Clicked(text);
			Add("Button", position, text, clicked);
			return clicked;
		}
		public static bool Toggle(Rect position, bool value, string text)
		{
			if (Clicked(text)) value = !value;
			Add("Toggle", position, text, value);
			return value;
		}
	}

	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public bool wordWrap { get; set; }
		public Vector2 contentOffset { get; set; }

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			normal = new GUIStyleState { textColor = other.normal.textColor };
			alignment = other.alignment;
			fontSize = other.fontSize;
			wordWrap = other.wordWrap;
			contentOffset = other.contentOffset;
		}

		// Estimate: ASCII glyphs half a font size wide, others a full one; one font size per line (size 0 means 13).
		public Vector2 CalcSize(GUIContent content)
		{
			int fs = fontSize > 0 ? fontSize : 13;
			var lines = (content.text ?? "").Split('\n');
			float w = lines.Max(l => l.Sum(ch => ch < 128 ? 0.5f : 1f)) * fs;
			return new Vector2(w, lines.Length * fs);
		}
	}

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs, unlike Unity, which also sends Awake and OnEnable.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject { return (T)System.Activator.CreateInstance(typeof(T), true); }
	}

	public class GUISkin : ScriptableObject
	{
		public Font font { get; set; }
		public GUIStyle label { get; set; } = new GUIStyle();
	}
}

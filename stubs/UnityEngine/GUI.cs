// Stand-in for the Unity engine's immediate-mode GUI (UnityEngine.dll), written for this project.
// Nothing is drawn: each frame's calls are kept as lines of text, and a click queued by label is
// consumed by the next Button, Toggle or SelectionGrid item with that text.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class GUIStyle { }

	public class GUILayoutOption { }

	public class GUISkin : Object
	{
		/// <summary>
		/// Returns a new empty style for any name, where Unity looks the name up among the skin's
		/// styles.
		/// </summary>
		public GUIStyle GetStyle(string styleName) { return new GUIStyle(); }
	}

	public class GUIContent
	{
		public string text;
		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
	}

	public static class GUI
	{
		static readonly List<string> lines = new List<string>();
		static readonly List<string> clicks = new List<string>();
		static int depth;

		public delegate void WindowFunction(int id);

		public static GUISkin skin { get; set; } = new GUISkin();

		/// <summary>The lines of the last GUI pass.</summary>
		public static IList<string> Lines { get { return lines.ToList(); } }

		/// <summary>Queues a click on the control with this label.</summary>
		public static void Click(string label) { clicks.Add(label); }

		internal static void BeginFrame() { lines.Clear(); depth = 0; }

		internal static void ResetAll() { lines.Clear(); clicks.Clear(); }

		internal static void Add(string kind, string text)
		{
			lines.Add(new string(' ', depth * 2) + "[" + kind + "] " + (text ?? "").Replace("\n", " | ").TrimEnd(' ', '|'));
		}

		internal static bool Clicked(string label)
		{
			int index = clicks.IndexOf(label);
			if (index < 0) return false;
			clicks.RemoveAt(index);
			return true;
		}

		public static Rect Window(int id, Rect clientRect, WindowFunction func, string text)
		{
			Add("window", text);
			depth++;
			func(id);
			depth--;
			return clientRect;
		}

		/// <summary>
		/// Does nothing here, so windows never move; in Unity this lets the user drag the window by
		/// its title bar.
		/// </summary>
		public static void DragWindow() { }

		public static bool Button(Rect position, string text)
		{
			Add("button", text);
			return Clicked(text);
		}
	}

	public static class GUILayout
	{
		public static Rect Window(int id, Rect screenRect, GUI.WindowFunction func, string text, params GUILayoutOption[] options)
		{
			return GUI.Window(id, screenRect, func, text);
		}

		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(string style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		/// <summary>
		/// Returns the position it was given, since nothing scrolls here; Unity returns the
		/// position after the user's scrolling.
		/// </summary>
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }

		public static void Label(string text, params GUILayoutOption[] options) { GUI.Add("label", text); }

		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.Add("label", text); }

		public static bool Button(string text, params GUILayoutOption[] options)
		{
			GUI.Add("button", text);
			return GUI.Clicked(text);
		}

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options)
		{
			GUI.Add("toggle", text + (value ? " (on)" : " (off)"));
			return GUI.Clicked(text) ? !value : value;
		}

		/// <summary>
		/// Text can't be typed into this stub, so the text comes back unchanged, unlike Unity's
		/// editable area.
		/// </summary>
		public static string TextArea(string text, params GUILayoutOption[] options)
		{
			GUI.Add("textarea", text);
			return text;
		}

		public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options)
		{
			int result = selected;
			for (int i = 0; i < contents.Length; i++)
			{
				GUI.Add("item", contents[i].text + (i == selected ? " (selected)" : ""));
				if (GUI.Clicked(contents[i].text)) result = i;
			}
			return result;
		}

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }
	}
}

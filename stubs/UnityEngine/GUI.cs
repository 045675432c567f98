// Stand-in for Unity's immediate-mode GUI: GUI, GUIStyle, GUIContent, GUISkin and TextAnchor.
// Nothing is painted: every GUI call made in OnGUI records what it draws (kind, rectangle, text, colour)
// for the frame, so that the host can print it. Text fields keep a focus: a click (a touch or mouse press)
// inside one gives it the focus, and text fed with Input.FeedText then replaces its content.
// Rectangles use GUI coordinates: origin at the top-left, y downwards.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace UnityEngine
{
	public enum TextAnchor
	{
		UpperLeft,
		UpperCenter,
		UpperRight,
		MiddleLeft,
		MiddleCenter,
		MiddleRight,
		LowerLeft,
		LowerCenter,
		LowerRight
	}

	public class GUIContent
	{
		public string text;

		public GUIContent(string text)
		{
			this.text = text;
		}
	}

	public class GUIStyle
	{
		public string name;
		public TextAnchor alignment;
		// 0 means the default size
		public int fontSize;

		public GUIStyle(string name)
		{
			this.name = name;
		}

		// Measured at a fixed glyph width of 0.5 em and a line height of 1.2 em; a rich-text <size=N>
		// tag sets the size, as it does in Unity, otherwise fontSize (or 13 when it is 0).
		public Vector2 CalcSize(GUIContent content)
		{
			string raw = content.text ?? "";
			float size = fontSize > 0 ? fontSize : 13f;
			Match m = Regex.Match(raw, "<size=([0-9.]+)>");
			if (m.Success)
			{
				size = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
			}
			string[] lines = GUI.StripTags(raw).Split('\n');
			int longest = 0;
			foreach (string l in lines)
			{
				longest = Math.Max(longest, l.Length);
			}
			return new Vector2(longest * size * 0.5f, lines.Length * size * 1.2f);
		}
	}

	public class GUISkin
	{
		public GUIStyle label = new GUIStyle("label");
		public GUIStyle textField = new GUIStyle("textfield");
		public GUIStyle textArea = new GUIStyle("textarea");

		// The skin's style of that name, whatever the case; null if there is none
		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in new GUIStyle[] { label, textField, textArea })
			{
				if (string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase))
				{
					return s;
				}
			}
			Debug.LogWarning("Unable to find style '" + styleName + "' in skin");
			return null;
		}
	}

	// One thing drawn by OnGUI (not Unity API)
	public struct GUIDraw
	{
		public string kind;
		public Rect rect;
		public string text;
		public Color color;
		public bool focused;

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0} [{1:0.#},{2:0.#} {3:0.#}x{4:0.#}] \"{5}\"{6}{7}",
				kind, rect.x, rect.y, rect.width, rect.height, text,
				color.a < 1f ? string.Format(CultureInfo.InvariantCulture, " alpha {0:0.##}", color.a) : "",
				focused ? " (focused)" : "");
		}
	}

	public static class GUI
	{
		private static readonly GUISkin sSkin = new GUISkin();
		private static List<GUIDraw> sDraws = new List<GUIDraw>();
		private static List<GUIDraw> sLast = new List<GUIDraw>();
		private static Vector2? sClick;
		private static bool sClickTaken;
		private static int sControl;
		private static int sFocus = -1;
		private static string sTyped;

		public static Color color { get; set; } = Color.white;
		public static int depth { get; set; }
		public static GUISkin skin { get { return sSkin; } }

		public static void Label(Rect position, string text, GUIStyle style)
		{
			Record("label", position, StripTags(text), false);
		}

		public static void Label(Rect position, GUIContent content, GUIStyle style)
		{
			Record("label", position, StripTags(content.text), false);
		}

		public static void DrawTexture(Rect position, Texture image)
		{
			Record("texture", position, image != null ? image.name : "", false);
		}

		public static string TextField(Rect position, string text, int maxLength)
		{
			return Field("textfield", position, text, maxLength, '\0');
		}

		public static string TextArea(Rect position, string text, int maxLength)
		{
			return Field("textarea", position, text, maxLength, '\0');
		}

		public static string PasswordField(Rect position, string password, char maskChar, int maxLength)
		{
			return Field("password", position, password, maxLength, maskChar);
		}

		// A text control: takes the focus when clicked, takes typed text when focused
		private static string Field(string kind, Rect position, string text, int maxLength, char mask)
		{
			int id = sControl++;
			if (sClick.HasValue && position.Contains(sClick.Value))
			{
				sFocus = id;
				sClickTaken = true;
			}
			if (id == sFocus && sTyped != null)
			{
				text = maxLength > 0 && sTyped.Length > maxLength ? sTyped.Substring(0, maxLength) : sTyped;
				sTyped = null;
			}
			text = text ?? "";
			Record(kind, position, mask != '\0' ? new string(mask, text.Length) : text, id == sFocus);
			return text;
		}

		private static void Record(string kind, Rect rect, string text, bool focused)
		{
			sDraws.Add(new GUIDraw { kind = kind, rect = rect, text = text, color = color, focused = focused });
		}

		// Rich-text tags (<color=..>, <size=..>, <b>, <i>) are not shown
		internal static string StripTags(string text)
		{
			return Regex.Replace(text ?? "", "</?(color|size|b|i)(=[^>]*)?>", "");
		}

		// ---- The stand-in's frame hooks (not Unity API) ----

		// The frame loop calls BeginFrame before this frame's OnGUI calls (after Input.BeginFrame)
		public static void BeginFrame()
		{
			sDraws = new List<GUIDraw>();
			sControl = 0;
			sClickTaken = false;
			sClick = null;
			if (Input.GetMouseButtonDown(0))
			{
				sClick = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			}
		}

		// ... and EndFrame after them: this frame's draws become LastFrame
		public static void EndFrame()
		{
			if (sClick.HasValue && !sClickTaken)
			{
				sFocus = -1;
			}
			sTyped = null;
			sLast = sDraws;
			color = Color.white;
			depth = 0;
		}

		// What OnGUI drew in the last whole frame, in drawing order
		public static IReadOnlyList<GUIDraw> LastFrame { get { return sLast; } }

		internal static void TypeText(string text)
		{
			sTyped = text;
		}

		// Forgets the draws, the focus and typed text (for tests)
		public static void ResetAll()
		{
			sDraws = new List<GUIDraw>();
			sLast = new List<GUIDraw>();
			sClick = null;
			sFocus = -1;
			sTyped = null;
			color = Color.white;
			depth = 0;
		}
	}
}

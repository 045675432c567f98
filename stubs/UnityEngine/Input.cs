// Stand-in for Unity's Input, Touch, TouchPhase, KeyCode, TouchScreenKeyboard and Screen.
// Nothing comes from a device: the host (or a test) feeds touches, keys, buttons, axes and typed text
// through the Feed* methods, and Input.BeginFrame(), called by the frame loop at the start of each frame,
// turns what was fed since the last frame into this frame's state.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	// Unity's numbers for the keys that are read or fed
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Return = 13,
		Escape = 27,
		Space = 32,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		// One fed change; id is "t<finger>" for touches, "k<KeyCode>" for keys, "b<name>" for buttons
		private struct Fed
		{
			public string id;
			public int finger;
			public Vector2 pos;
			public bool down;
			public bool move;
		}

		private class Finger
		{
			public Touch touch;
			public bool up;
			public float changedAt;
		}

		private static readonly List<Fed> sFed = new List<Fed>();
		private static readonly List<Finger> sFingers = new List<Finger>();
		private static readonly HashSet<string> sHeld = new HashSet<string>();
		private static readonly HashSet<string> sDown = new HashSet<string>();
		private static Touch[] sTouches = new Touch[0];
		private static Vector3 sMouse;
		private static Vector2 sLastTapPos;
		private static float sLastTapTime = -10f;
		private static int sLastTapCount;

		public static bool multiTouchEnabled { get; set; } = true;

		public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }
		public static int touchCount { get { return sTouches.Length; } }
		public static Touch GetTouch(int index) { return sTouches[index]; }

		public static bool GetKey(KeyCode key) { return sHeld.Contains("k" + key); }
		public static bool GetKeyDown(KeyCode key) { return sDown.Contains("k" + key); }
		public static bool GetButtonDown(string name) { return sDown.Contains("b" + name); }

		// No stick or mouse moves here: every axis rests at 0
		public static float GetAxis(string name) { return GetAxisRaw(name); }
		public static float GetAxisRaw(string name)
		{
			return 0f;
		}

		// As on a phone, the first touch also acts as mouse button 0; other buttons are the Mouse keys
		public static Vector3 mousePosition { get { return sMouse; } }
		public static bool GetMouseButtonDown(int button)
		{
			return GetKeyDown(KeyCode.Mouse0 + button) || (button == 0 && sTouches.Length > 0 && sTouches[0].phase == TouchPhase.Began);
		}

		// ---- The stand-in's feeding side (not Unity API). Positions use Unity's bottom-left origin. ----

		public static void FeedTouchDown(int fingerId, Vector2 position)
		{
			sFed.Add(new Fed { id = "t" + fingerId, finger = fingerId, pos = position, down = true });
		}

		public static void FeedTouchMove(int fingerId, Vector2 position)
		{
			sFed.Add(new Fed { id = "t" + fingerId, finger = fingerId, pos = position, move = true });
		}

		public static void FeedTouchUp(int fingerId, Vector2 position)
		{
			sFed.Add(new Fed { id = "t" + fingerId, finger = fingerId, pos = position });
		}

		public static void FeedKey(KeyCode key, bool down)
		{
			sFed.Add(new Fed { id = "k" + key, down = down });
		}

		public static void FeedButton(string name, bool down)
		{
			sFed.Add(new Fed { id = "b" + name, down = down });
		}

		// Typed text: it fills the open TouchScreenKeyboard and closes it as done; with no keyboard open
		// it replaces the text of the GUI text field that has the focus, at its next OnGUI.
		public static void FeedText(string text)
		{
			TouchScreenKeyboard k = TouchScreenKeyboard.sOpen;
			if (k != null && k.active)
			{
				k.text = text;
				k.Close(false);
			}
			else
			{
				GUI.TypeText(text);
			}
		}

		// Called once at the start of each frame. A touch is Began on its first frame, then Moved or
		// Stationary, Ended on the frame it is released and gone on the next. A key or button Down
		// lasts one frame. A second press or release of the same thing fed before one frame has used
		// the first waits for the next frame, so that a whole tap fed at once still spans frames.
		public static void BeginFrame()
		{
			float now = Time.realtimeSinceStartup;
			sFingers.RemoveAll(f => f.touch.phase == TouchPhase.Ended || f.touch.phase == TouchPhase.Canceled);
			sDown.Clear();
			Dictionary<Finger, Vector2> start = new Dictionary<Finger, Vector2>();
			foreach (Finger f in sFingers)
			{
				start[f] = f.touch.position;
			}
			HashSet<string> changed = new HashSet<string>();
			List<Fed> later = new List<Fed>();
			foreach (Fed e in sFed)
			{
				if (changed.Contains(e.id))
				{
					later.Add(e);
				}
				else if (e.id[0] == 't')
				{
					ApplyTouch(e, changed, now);
				}
				else if (e.down)
				{
					if (sHeld.Add(e.id))
					{
						sDown.Add(e.id);
					}
					changed.Add(e.id);
				}
				else
				{
					sHeld.Remove(e.id);
					changed.Add(e.id);
				}
			}
			sFed.Clear();
			sFed.AddRange(later);

			foreach (Finger f in sFingers)
			{
				Vector2 from;
				if (!start.TryGetValue(f, out from))
				{
					continue;
				}
				Touch t = f.touch;
				t.deltaPosition = t.position - from;
				t.phase = f.up ? TouchPhase.Ended : (t.deltaPosition != Vector2.zero ? TouchPhase.Moved : TouchPhase.Stationary);
				if (t.phase != TouchPhase.Stationary)
				{
					t.deltaTime = now - f.changedAt;
					f.changedAt = now;
				}
				f.touch = t;
				if (f.up)
				{
					sLastTapPos = t.position;
					sLastTapTime = now;
					sLastTapCount = t.tapCount;
				}
			}
			sTouches = new Touch[sFingers.Count];
			for (int i = 0; i < sTouches.Length; i++)
			{
				sTouches[i] = sFingers[i].touch;
			}
			if (sTouches.Length > 0)
			{
				sMouse = sTouches[0].position;
			}
		}

		private static void ApplyTouch(Fed e, HashSet<string> changed, float now)
		{
			Finger f = sFingers.Find(x => x.touch.fingerId == e.finger);
			if (e.down)
			{
				if (f != null || (!multiTouchEnabled && sFingers.Count > 0))
				{
					return;
				}
				// A touch close in time and place to the last release counts as the next tap
				bool again = now - sLastTapTime < 0.5f && (e.pos - sLastTapPos).magnitude < 40f;
				Touch t = new Touch { fingerId = e.finger, position = e.pos, phase = TouchPhase.Began, tapCount = again ? sLastTapCount + 1 : 1 };
				sFingers.Add(new Finger { touch = t, changedAt = now });
				changed.Add(e.id);
			}
			else if (f != null)
			{
				Touch t = f.touch;
				t.position = e.pos;
				f.touch = t;
				if (!e.move)
				{
					f.up = true;
					changed.Add(e.id);
				}
			}
		}

		// Forgets everything fed and held, and the open keyboard (for tests)
		public static void ResetAll()
		{
			sFed.Clear();
			sFingers.Clear();
			sHeld.Clear();
			sDown.Clear();
			sTouches = new Touch[0];
			sMouse = Vector3.zero;
			sLastTapTime = -10f;
			TouchScreenKeyboard.sOpen = null;
			multiTouchEnabled = true;
		}
	}

	public enum TouchScreenKeyboardType
	{
		Default
	}

	// The on-screen keyboard: its text is what the host types (Input.FeedText)
	public class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard sOpen;

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; private set; }
		public bool wasCanceled { get; private set; }

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			sOpen = new TouchScreenKeyboard { text = text, active = true };
			return sOpen;
		}

		internal void Close(bool canceled)
		{
			done = !canceled;
			wasCanceled = canceled;
			active = false;
			if (sOpen == this)
			{
				sOpen = null;
			}
		}
	}

	// The screen's size in pixels; the host may set it
	public static class Screen
	{
		public static int width { get; set; } = 1280;
		public static int height { get; set; } = 720;
	}
}

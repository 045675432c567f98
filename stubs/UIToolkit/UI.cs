// Stand-in for the project's modified UIToolkit library: UI, the root MonoBehaviour (screen size, scale
// factor, the UICamera, touch routing and the animation clock), and UIToolkit, a sprite manager on its own
// object. UI.describeScreen lists what is visible, for the host's `screen` command and the tests.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UI : MonoBehaviour
{
	public static UI instance;
	public static UIToolkit firstToolkit;
	public static float UIScaleFactor = 1f;
	public static bool InitDone;
	public static bool resolutionChanged;

	// every live sprite, text and container, in creation order, and the running animations
	internal static List<UIObject> sObjects = new List<UIObject>();
	internal static List<UIAnimation> sAnimations = new List<UIAnimation>();

	// a finger on the screen: what it pressed, the scroller under it, where it started
	class Finger
	{
		public UITouchableSprite target;
		public UIScrollableLayout scroller;
		public Vector2 start, last;
		public bool dragging, swiped;
	}
	Dictionary<int, Finger> mFingers = new Dictionary<int, Finger>();

	public static int width
	{
		get { return Screen.width; }
	}

	public static int height
	{
		get { return Screen.height; }
	}

	void Awake()
	{
		instance = this;
		InitDone = false;
		// 1 at the reference height of 720 pixels
		UIScaleFactor = Screen.height / 720f;
		GameObject cam = new GameObject("UICamera");
		cam.transform.parent = transform;
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.orthographicSize = Screen.height / 2f;
		UIToolkit toolkit = GetComponentInChildren<UIToolkit>();
		if (toolkit != null)
			firstToolkit = toolkit;
		string res = Screen.width + "x" + Screen.height;
		if (PlayerPrefs.GetString("UIToolkitResolution", res) != res)
			resolutionChanged = true;
		PlayerPrefs.SetString("UIToolkitResolution", res);
		sObjects.RemoveAll(o => !o.alive);
		sAnimations.RemoveAll(a => !a.sprite.alive);
	}

	void Start()
	{
		InitDone = true;
	}

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
		if (firstToolkit == null || firstToolkit.GetComponentInParent<UI>() == this)
			firstToolkit = null;
	}

	public static void loadUIToolkit(string aName)
	{
		GameObject go = GameObject.Find(aName);
		if (go != null)
			go.GetComponent<UIToolkit>().texturesLoaded = true;
	}

	public static void unloadUIToolkit(string aName)
	{
		GameObject go = GameObject.Find(aName);
		if (go != null)
			go.GetComponent<UIToolkit>().freeTextures();
	}

	// the root in charge (UI.instance) routes the touches and runs the animations, once a frame
	void Update()
	{
		if (instance != this)
			return;
		foreach (Touch t in Input.touches)
			handleTouch(t.fingerId, t.phase, new Vector2(t.position.x, Screen.height - t.position.y));
		float dt = Time.unscaledDeltaTime;
		foreach (UIAnimation a in sAnimations.ToArray())
			a.step(dt);
		foreach (UIObject o in sObjects.ToArray())
			o.tick(dt);
	}

	// p has its origin at the top-left
	void handleTouch(int aFinger, TouchPhase aPhase, Vector2 p)
	{
		Finger f;
		if (aPhase == TouchPhase.Began)
		{
			f = new Finger();
			f.start = f.last = p;
			mFingers[aFinger] = f;
			bool reportedDisabled = false;
			foreach (UITouchableSprite t in touchablesAt(p))
			{
				if (!t.disabled)
				{
					f.target = t;
					t.touchBegan(p);
					break;
				}
				UIButton b = t as UIButton;
				if (b != null && !reportedDisabled)
				{
					reportedDisabled = true;
					b.raiseTouchDownDisabled();
				}
			}
			f.scroller = scrollerAt(p);
			return;
		}
		if (!mFingers.TryGetValue(aFinger, out f))
			return;
		if (aPhase == TouchPhase.Moved || aPhase == TouchPhase.Stationary)
		{
			Vector2 delta = p - f.last;
			f.last = p;
			if (f.scroller != null && !f.dragging && Mathf.Abs(f.scroller.along(p - f.start)) > 10f * UIScaleFactor)
			{
				f.dragging = true;
				if (f.target != null)
					f.target.touchCancelled();
				f.target = null;
			}
			if (f.dragging)
				f.scroller.drag(f.scroller.along(delta));
			if (f.target != null)
			{
				f.target.touchMoved(p);
				UIButton b = f.target as UIButton;
				if (b != null && b.mTrackSwipe && !f.swiped && (p - f.start).magnitude >= 40f * UIScaleFactor)
				{
					f.swiped = true;
					Vector2 d = p - f.start;
					if (Mathf.Abs(d.x) >= Mathf.Abs(d.y))
						b.raiseSwipe(d.x > 0 ? SwipeDirection.Right : SwipeDirection.Left);
					else
						b.raiseSwipe(d.y > 0 ? SwipeDirection.Down : SwipeDirection.Up);
				}
			}
			return;
		}
		mFingers.Remove(aFinger);
		if (f.dragging)
			f.scroller.endDrag();
		if (f.target != null && f.target.alive)
		{
			if (aPhase == TouchPhase.Ended)
				f.target.touchEnded(p);
			else
				f.target.touchCancelled();
		}
	}

	// the enabled and disabled touchable sprites under p, the front one first (lower depth, then newer); a
	// passive sprite on a touchable one (a row's status icon, whose placeholder frame covers the row) leaves
	// the touch to it
	internal static List<UITouchableSprite> touchablesAt(Vector2 p)
	{
		List<UITouchableSprite> l = new List<UITouchableSprite>();
		foreach (UIObject o in sObjects)
		{
			UITouchableSprite t = o as UITouchableSprite;
			if (t != null && t.visible && t.screenRect.Contains(p) && !(t.passive && t.parentUIObject is UITouchableSprite))
				l.Add(t);
		}
		l.Sort(frontFirst);
		return l;
	}

	internal static int frontFirst(UIObject a, UIObject b)
	{
		return a.depth != b.depth ? a.depth.CompareTo(b.depth) : b.mId.CompareTo(a.mId);
	}

	static UIScrollableLayout scrollerAt(Vector2 p)
	{
		foreach (UIObject o in sObjects)
		{
			UIScrollableLayout s = o as UIScrollableLayout;
			if (s != null && s.alive && !s.hidden && s.screenRect.Contains(p))
				return s;
		}
		return null;
	}

	// the sprite a tap at p reaches
	public static UITouchableSprite hitTest(Vector2 p)
	{
		foreach (UITouchableSprite t in touchablesAt(p))
			if (!t.disabled)
				return t;
		return null;
	}

	// what is visible, one line each, top to bottom: kind, frame or text, rectangle (top-left origin),
	// depth, alpha, and for touchable sprites where a tap reaches them
	public static List<string> describeScreen()
	{
		List<UIObject> shown = new List<UIObject>();
		foreach (UIObject o in sObjects)
			if (o.shown && !(o is Uni2D.Layout.UIAbstractContainer))
				shown.Add(o);
		shown.Sort((a, b) =>
		{
			Rect ra = a.screenRect, rb = b.screenRect;
			return ra.y != rb.y ? ra.y.CompareTo(rb.y) : ra.x.CompareTo(rb.x);
		});
		List<string> lines = new List<string>();
		foreach (UIObject o in shown)
		{
			Rect r = o.screenRect;
			string line = FormattableString.Invariant($"{o.kind} {o.describeName} x={px(r.x)} y={px(r.y)} w={px(r.width)} h={px(r.height)} depth={o.depth} alpha={o.getAlpha():0.00}{o.describeState}");
			UITouchableSprite t = o as UITouchableSprite;
			if (t != null)
			{
				Vector2? tap = t.disabled ? null : UIToolkit.tapPoint(t);
				if (t.disabled)
					line += " disabled";
				else if (tap.HasValue)
					line += " tappable at " + px(tap.Value.x) + "," + px(tap.Value.y);
				else
					line += " covered";
			}
			lines.Add(line);
		}
		return lines;
	}

	static int px(float v)
	{
		return (int)MathF.Round(v);
	}
}

public class UIToolkit : MonoBehaviour
{
	public bool texturesLoaded = true;

	void Awake()
	{
		// the first toolkit under the root in charge
		UI ui = GetComponentInParent<UI>();
		if (ui != null && ui == UI.instance && (UI.firstToolkit == null || UI.firstToolkit.GetComponentInParent<UI>() != ui))
			UI.firstToolkit = this;
	}

	public UISprite addSprite(string aFrame, int x, int y, int aDepth = 1)
	{
		return new UISprite(this, aFrame, x, y, aDepth);
	}

	public void freeTextures()
	{
		texturesLoaded = false;
	}

	// a point inside the object where a tap reaches it (its centre when free), or null when covered
	public static Vector2? tapPoint(UIObject aObject)
	{
		Rect r = aObject.screenRect;
		float[] steps = { 0.5f, 0.25f, 0.75f, 0.1f, 0.9f };
		foreach (float fy in steps)
		{
			foreach (float fx in steps)
			{
				Vector2 p = new Vector2(MathF.Round(r.x + r.width * fx), MathF.Round(r.y + r.height * fy));
				if (UI.hitTest(p) == aObject)
					return p;
			}
		}
		return null;
	}
}

// Stand-in for the project's modified UIToolkit library: UIObject, the base of every sprite, text and
// container (position, parent, size, depth, colour and alpha, hidden state, user data, animations),
// UISprite (a frame of a toolkit: every frame is a blank placeholder of one fixed size, with frame
// animations) and the positioning helpers, which compute from the parent's or the screen's size.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIObject
{
	internal const float ALPHA_STEP = 0.15f;
	static int sNextId;
	internal int mId = ++sNextId;
	internal bool mDestroyed;
	// hidden because a scroller has moved it out of its view
	internal bool mClipped;
	protected bool mHidden;
	protected Color mColor = Color.white;
	// local position relative to the parent's origin (or the screen's top-left); y grows upward
	protected Vector3 mPosition;
	internal Vector3 mScale = Vector3.one;
	// the origin is the centre of the object instead of its top-left corner
	protected bool mCentered;
	UIObject mParent;

	public int depth;
	public UIToolkit manager;
	public GameObject client;
	public object userData;
	public object userDataExtended;
	public object userData1;

	public UIObject(UIToolkit aManager, string aName, Transform aParent)
	{
		manager = aManager;
		client = new GameObject(aName);
		if (aParent != null)
			client.transform.parent = aParent;
		UI.sObjects.Add(this);
	}

	internal bool alive
	{
		get { return !mDestroyed && manager != null && client != null; }
	}

	internal bool visible
	{
		get { return alive && !mHidden && !mClipped; }
	}

	// drawn: visible and not fully transparent
	internal bool shown
	{
		get { return visible && mColor.a > 0f; }
	}

	public virtual float width
	{
		get { return 0f; }
	}

	public virtual float height
	{
		get { return 0f; }
	}

	public virtual bool hidden
	{
		get { return mHidden; }
		set { mHidden = value; }
	}

	// where the object is on the screen (the forms read it as screen coordinates, y negated)
	public virtual Vector3 position
	{
		get { return worldPosition; }
		set { mPosition = mParent != null ? value - mParent.worldPosition : value; }
	}

	internal Vector3 worldPosition
	{
		get { return mParent != null ? mParent.worldPosition + mPosition : mPosition; }
	}

	// setting the parent keeps the object where it is on the screen
	public UIObject parentUIObject
	{
		get { return mParent; }
		set
		{
			Vector3 world = worldPosition;
			mParent = value;
			position = world;
		}
	}

	public virtual Color color
	{
		get { return mColor; }
		set { mColor = value; }
	}

	// the rectangle on the screen, top-left origin, y downward
	public Rect screenRect
	{
		get
		{
			Vector3 w = worldPosition;
			float sw = width * mScale.x, sh = height * mScale.y;
			return new Rect(w.x - (mCentered ? sw / 2f : 0f), -w.y - (mCentered ? sh / 2f : 0f), sw, sh);
		}
	}

	// puts the top-left corner x pixels right and y pixels down from the parent's top-left (or the screen's)
	internal void placeAt(float x, float y)
	{
		Rect pr = mParent != null ? mParent.screenRect : new Rect(0f, 0f, 0f, 0f);
		Vector3 pw = mParent != null ? mParent.worldPosition : Vector3.zero;
		float wx = pr.x + x + (mCentered ? width / 2f : 0f);
		float wy = -(pr.y + y + (mCentered ? height / 2f : 0f));
		mPosition = new Vector3(wx - pw.x, wy - pw.y, mPosition.z);
	}

	internal float parentWidth
	{
		get { return mParent != null ? mParent.width : UI.width; }
	}

	internal float parentHeight
	{
		get { return mParent != null ? mParent.height : UI.height; }
	}

	public void setAlpha(float aAlpha)
	{
		Color c = color;
		c.a = Mathf.Clamp01(aAlpha);
		color = c;
	}

	public float getAlpha()
	{
		return color.a;
	}

	public void increaseAlpha(float aStep = ALPHA_STEP)
	{
		setAlpha(getAlpha() + aStep);
	}

	public void decreaseAlpha(float aStep = ALPHA_STEP)
	{
		setAlpha(getAlpha() - aStep);
	}

	public virtual void destroy()
	{
		if (mDestroyed)
			return;
		mDestroyed = true;
		UI.sObjects.Remove(this);
		if (client != null)
			UnityEngine.Object.Destroy(client);
	}

	// per-frame work (frame animations)
	internal virtual void tick(float dt)
	{
	}

	// --- animations, run by UI over the engine's time

	public UIAnimation alphaTo(float aDuration, float aTarget, Func<float, float> aEase)
	{
		return alphaFromTo(aDuration, getAlpha(), aTarget, aEase);
	}

	public UIAnimation alphaFromTo(float aDuration, float aFrom, float aTo, Func<float, float> aEase)
	{
		return new UIAnimation(this, aDuration, aEase, t => setAlpha(Mathf.Lerp(aFrom, aTo, t)));
	}

	public UIAnimation colorTo(float aDuration, Color aTarget, Func<float, float> aEase)
	{
		Color from = color;
		return new UIAnimation(this, aDuration, aEase, t => color = new Color(Mathf.Lerp(from.r, aTarget.r, t), Mathf.Lerp(from.g, aTarget.g, t), Mathf.Lerp(from.b, aTarget.b, t), Mathf.Lerp(from.a, aTarget.a, t)));
	}

	public UIAnimation positionTo(float aDuration, Vector3 aTarget, Func<float, float> aEase)
	{
		return positionFromTo(aDuration, position, aTarget, aEase);
	}

	public UIAnimation positionFromTo(float aDuration, Vector3 aFrom, Vector3 aTo, Func<float, float> aEase)
	{
		return new UIAnimation(this, aDuration, aEase, t => position = Vector3.Lerp(aFrom, aTo, t));
	}

	public UIAnimation scaleFromTo(float aDuration, Vector3 aFrom, Vector3 aTo, Func<float, float> aEase)
	{
		return new UIAnimation(this, aDuration, aEase, t => mScale = Vector3.Lerp(aFrom, aTo, t));
	}

	// --- for the listing

	internal virtual string kind
	{
		get { return "object"; }
	}

	internal virtual string describeName
	{
		get { return client != null ? client.name : ""; }
	}

	internal virtual string describeState
	{
		get { return ""; }
	}
}

// A frame of a toolkit's atlas. The atlases are not here: every frame is a blank placeholder of
// FRAME_WIDTH x FRAME_HEIGHT pixels (times the scale factor) until the code sets the size, but for the
// panel frame of the forms and dialogs, which they measure and lay their rows out in.
public class UISprite : UIObject
{
	public const float FRAME_WIDTH = 128f;
	public const float FRAME_HEIGHT = 64f;
	const string PANEL_FRAME = "frame.png";
	const float PANEL_WIDTH = 960f;
	const float PANEL_HEIGHT = 540f;

	internal string mFrame;
	protected float mWidth, mHeight;

	class FrameAnimation
	{
		public float frameTime;
		public string[] frames;
	}
	Dictionary<string, FrameAnimation> mAnimations = new Dictionary<string, FrameAnimation>();
	string mPlaying;
	string mShownFrame;
	int mLoopsLeft, mAnimFrame;
	float mAnimTime;

	public UISprite(UIToolkit aManager, string aFrame, int x, int y, int aDepth)
		: base(aManager, aFrame, aManager != null ? aManager.transform : null)
	{
		mFrame = aFrame;
		mWidth = (aFrame == PANEL_FRAME ? PANEL_WIDTH : FRAME_WIDTH) * UI.UIScaleFactor;
		mHeight = (aFrame == PANEL_FRAME ? PANEL_HEIGHT : FRAME_HEIGHT) * UI.UIScaleFactor;
		depth = aDepth;
		mPosition = new Vector3(x, -y, aDepth);
	}

	// the frame shown now
	public virtual string frameName
	{
		get { return mShownFrame ?? mFrame; }
	}

	public override float width
	{
		get { return mWidth; }
	}

	public override float height
	{
		get { return mHeight; }
	}

	public virtual void setSize(float aWidth, float aHeight)
	{
		mWidth = aWidth;
		mHeight = aHeight;
	}

	// moves the origin to the centre, the sprite staying where it is
	public void centerize()
	{
		if (mCentered)
			return;
		mCentered = true;
		position += new Vector3(width / 2f, -height / 2f, 0f);
	}

	public void addSpriteAnimation(string aName, float aFrameTime, params string[] aFrames)
	{
		FrameAnimation a = new FrameAnimation();
		a.frameTime = aFrameTime;
		a.frames = aFrames;
		mAnimations[aName] = a;
	}

	// aLoops rounds of the frames; 0 or less loops for ever
	public void playSpriteAnimation(string aName, int aLoops)
	{
		mPlaying = aName;
		mLoopsLeft = aLoops;
		mAnimFrame = 0;
		mAnimTime = 0f;
		mShownFrame = mAnimations[aName].frames[0];
	}

	public void stopSpriteAnimation(string aName)
	{
		if (mPlaying == aName)
			mPlaying = null;
	}

	public void destroyAnimation(string aName)
	{
		stopSpriteAnimation(aName);
		mAnimations.Remove(aName);
	}

	internal override void tick(float dt)
	{
		if (mPlaying == null)
			return;
		FrameAnimation a = mAnimations[mPlaying];
		mAnimTime += dt;
		while (mPlaying != null && mAnimTime >= a.frameTime)
		{
			mAnimTime -= a.frameTime;
			if (++mAnimFrame >= a.frames.Length)
			{
				mAnimFrame = 0;
				if (mLoopsLeft > 0 && --mLoopsLeft == 0)
				{
					mPlaying = null;
					break;
				}
			}
			mShownFrame = a.frames[mAnimFrame];
		}
	}

	internal override string kind
	{
		get { return "sprite"; }
	}

	internal override string describeName
	{
		get { return frameName; }
	}
}

public struct UIEdgeOffsets
{
	public int top, left, bottom, right;

	public UIEdgeOffsets(int aOffset) : this(aOffset, aOffset, aOffset, aOffset)
	{
	}

	public UIEdgeOffsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

public struct UIEdgeInsets
{
	public int top, left, bottom, right;

	public UIEdgeInsets(int aTop, int aLeft, int aBottom, int aRight)
	{
		top = aTop;
		left = aLeft;
		bottom = aBottom;
		right = aRight;
	}
}

// Positioning helpers: the arguments are fractions of the parent's size (or of the screen's when the
// object has no parent), e.g. 0.1f is 10 %.
public static class UIPositionExtensions
{
	public static void positionFromTopLeft(this UIObject o, float aTop, float aLeft)
	{
		o.placeAt(aLeft * o.parentWidth, aTop * o.parentHeight);
	}

	public static void positionFromTopRight(this UIObject o, float aTop, float aRight)
	{
		o.placeAt(o.parentWidth * (1f - aRight) - o.width, aTop * o.parentHeight);
	}

	public static void positionFromBottomLeft(this UIObject o, float aBottom, float aLeft)
	{
		o.placeAt(aLeft * o.parentWidth, o.parentHeight * (1f - aBottom) - o.height);
	}

	public static void positionFromBottomRight(this UIObject o, float aBottom, float aRight)
	{
		o.placeAt(o.parentWidth * (1f - aRight) - o.width, o.parentHeight * (1f - aBottom) - o.height);
	}

	// centred, then moved by fractions of the parent's size
	public static void positionFromCenter(this UIObject o, float aTop, float aLeft)
	{
		o.placeAt((o.parentWidth - o.width) / 2f + aLeft * o.parentWidth, (o.parentHeight - o.height) / 2f + aTop * o.parentHeight);
	}

	public static void positionCenter(this UIObject o)
	{
		o.positionFromCenter(0f, 0f);
	}

	// centred horizontally (then moved by aLeft)
	public static void positionFromTop(this UIObject o, float aTop, float aLeft = 0f)
	{
		o.placeAt((o.parentWidth - o.width) / 2f + aLeft * o.parentWidth, aTop * o.parentHeight);
	}

	public static void positionFromBottom(this UIObject o, float aBottom, float aLeft = 0f)
	{
		o.placeAt((o.parentWidth - o.width) / 2f + aLeft * o.parentWidth, o.parentHeight * (1f - aBottom) - o.height);
	}

	// centred vertically
	public static void positionFromLeft(this UIObject o, float aLeft)
	{
		o.placeAt(aLeft * o.parentWidth, (o.parentHeight - o.height) / 2f);
	}

	public static void positionFromRight(this UIObject o, float aRight)
	{
		o.placeAt(o.parentWidth * (1f - aRight) - o.width, (o.parentHeight - o.height) / 2f);
	}
}

// Stand-in for the project's modified UIToolkit library: the sprites that take touches (UIButton,
// UIToggleButton, UISlider, on the common UITouchableSprite) and UIProgressBar. UI routes each touch to
// the front enabled one under the finger; these raise the events the forms subscribe to.
using System;
using UnityEngine;

/// <summary>
/// Sprites that react to the touches UI routes to them. touchBegan sets the highlight, touchMoved
/// keeps it only while the finger stays within the rectangle grown by highlightedTouchOffsets, and
/// touchEnded or touchCancelled clears it. UIButton raises its events from these calls; a real
/// touch raises onTouchUpInside only when it lifts inside that rectangle. UIToggleButton flips its
/// state, and UISlider sets its value from the finger. A button with no subscribers counts as
/// passive. kind and describeState supply the words that UI.describeScreen prints.
/// </summary>
public abstract class UITouchableSprite : UISprite
{
	// enlarges the touch area while the finger is down
	public UIEdgeOffsets highlightedTouchOffsets;
	protected bool mDisabled, mHighlighted;

	protected UITouchableSprite(UIToolkit aManager, string aFrame, int x, int y, int aDepth)
		: base(aManager, aFrame, x, y, aDepth)
	{
	}

	public bool disabled
	{
		get { return mDisabled; }
		set
		{
			mDisabled = value;
			if (value)
				mHighlighted = false;
		}
	}

	public bool highlighted
	{
		get { return mHighlighted; }
		set { mHighlighted = value; }
	}

	internal bool heldInside(Vector2 p)
	{
		Rect r = screenRect;
		UIEdgeOffsets o = highlightedTouchOffsets;
		return new Rect(r.x - o.left, r.y - o.top, r.width + o.left + o.right, r.height + o.top + o.bottom).Contains(p);
	}

	// nobody listens to its touches (a status icon, say)
	internal virtual bool passive
	{
		get { return false; }
	}

	internal virtual void touchBegan(Vector2 p)
	{
		mHighlighted = true;
	}

	internal virtual void touchMoved(Vector2 p)
	{
		mHighlighted = heldInside(p);
	}

	internal virtual void touchEnded(Vector2 p)
	{
		mHighlighted = false;
	}

	internal virtual void touchCancelled()
	{
		mHighlighted = false;
	}

	internal override string describeState
	{
		get { return mHighlighted ? " highlighted" : ""; }
	}
}

public class UIButton : UITouchableSprite
{
	string mHighlightedFrame;
	internal bool mTrackSwipe;
	public bool IgnoreSound;

	public event Action<UIButton> onTouchDown;
	public event Action<UIButton> onTouchUp;
	public event Action<UIButton> onTouchUpInside;
	public event Action<UIButton> onTouchDownDisabled;
	public event Action<UIButton, SwipeDirection> onSwipe;

	public UIButton(UIToolkit aManager, string aFrame, string aHighlightedFrame, int x, int y, int aDepth)
		: base(aManager, aFrame, x, y, aDepth)
	{
		mHighlightedFrame = aHighlightedFrame;
	}

	public static UIButton create(string aFrame, string aHighlightedFrame)
	{
		return create(UI.firstToolkit, aFrame, aHighlightedFrame, 0, 0, 1);
	}

	public static UIButton create(string aFrame, string aHighlightedFrame, int x, int y)
	{
		return create(UI.firstToolkit, aFrame, aHighlightedFrame, x, y, 1);
	}

	public static UIButton create(UIToolkit aManager, string aFrame, string aHighlightedFrame)
	{
		return create(aManager, aFrame, aHighlightedFrame, 0, 0, 1);
	}

	public static UIButton create(UIToolkit aManager, string aFrame, string aHighlightedFrame, int x, int y)
	{
		return create(aManager, aFrame, aHighlightedFrame, x, y, 1);
	}

	public static UIButton create(UIToolkit aManager, string aFrame, string aHighlightedFrame, int x, int y, int aDepth)
	{
		return new UIButton(aManager, aFrame, aHighlightedFrame, x, y, aDepth);
	}

	public override string frameName
	{
		get { return mHighlighted ? mHighlightedFrame : base.frameName; }
	}

	internal override bool passive
	{
		get { return onTouchDown == null && onTouchUp == null && onTouchUpInside == null && onTouchDownDisabled == null && onSwipe == null; }
	}

	// swipes over the button raise onSwipe
	public void trackSwipe()
	{
		mTrackSwipe = true;
	}

	// what a tap raises
	public void simulateTap()
	{
		onTouchDown?.Invoke(this);
		onTouchUp?.Invoke(this);
		onTouchUpInside?.Invoke(this);
	}

	internal void raiseTouchDownDisabled()
	{
		onTouchDownDisabled?.Invoke(this);
	}

	internal void raiseSwipe(SwipeDirection aDirection)
	{
		onSwipe?.Invoke(this, aDirection);
	}

	internal override void touchBegan(Vector2 p)
	{
		base.touchBegan(p);
		onTouchDown?.Invoke(this);
	}

	internal override void touchEnded(Vector2 p)
	{
		base.touchEnded(p);
		onTouchUp?.Invoke(this);
		if (heldInside(p))
			onTouchUpInside?.Invoke(this);
	}

	internal override void touchCancelled()
	{
		base.touchCancelled();
		onTouchUp?.Invoke(this);
	}

	internal override string kind
	{
		get { return "button"; }
	}
}

public class UIToggleButton : UITouchableSprite
{
	string mSelectedFrame, mHighlightedFrame;
	bool mSelected;

	public delegate void UIToggleButtonChanged(UIToggleButton sender, bool selected);
	public event UIToggleButtonChanged onToggle;

	public UIToggleButton(UIToolkit aManager, string aFrame, string aSelectedFrame, string aHighlightedFrame, int x, int y, int aDepth)
		: base(aManager, aFrame, x, y, aDepth)
	{
		mSelectedFrame = aSelectedFrame;
		mHighlightedFrame = aHighlightedFrame;
	}

	public static UIToggleButton create(string aFrame, string aSelectedFrame, string aHighlightedFrame, int x, int y)
	{
		return create(UI.firstToolkit, aFrame, aSelectedFrame, aHighlightedFrame, x, y, 1);
	}

	public static UIToggleButton create(UIToolkit aManager, string aFrame, string aSelectedFrame, string aHighlightedFrame, int x, int y, int aDepth)
	{
		return new UIToggleButton(aManager, aFrame, aSelectedFrame, aHighlightedFrame, x, y, aDepth);
	}

	// setting it in code raises no event
	public bool selected
	{
		get { return mSelected; }
		set { mSelected = value; }
	}

	public override string frameName
	{
		get { return mHighlighted ? mHighlightedFrame : mSelected ? mSelectedFrame : base.frameName; }
	}

	internal override void touchEnded(Vector2 p)
	{
		base.touchEnded(p);
		if (!heldInside(p))
			return;
		mSelected = !mSelected;
		onToggle?.Invoke(this, mSelected);
	}

	internal override string kind
	{
		get { return "toggle"; }
	}

	internal override string describeState
	{
		get { return (mSelected ? " selected" : "") + base.describeState; }
	}
}

public enum UISliderLayout
{
	Horizontal,
	Vertical
}

// A track with a knob; the value (0..1) follows the finger and onChange is raised when it lifts.
public class UISlider : UITouchableSprite
{
	UISprite mKnob;
	UISliderLayout mLayout;
	float mValue;

	public event Action<UISlider, float> onChange;

	public UISlider(UIToolkit aManager, string aKnobFrame, string aTrackFrame, int x, int y, UISliderLayout aLayout, int aDepth, bool aKnobInFront)
		: base(aManager, aTrackFrame, x, y, aDepth)
	{
		mLayout = aLayout;
		mKnob = new UISprite(aManager, aKnobFrame, 0, 0, aKnobInFront ? aDepth - 1 : aDepth + 1);
		mKnob.parentUIObject = this;
		updateTransform();
	}

	public static UISlider create(string aKnobFrame, string aTrackFrame, int x, int y, UISliderLayout aLayout, int aDepth = 2, bool aKnobInFront = true)
	{
		return create(UI.firstToolkit, aKnobFrame, aTrackFrame, x, y, aLayout, aDepth, aKnobInFront);
	}

	public static UISlider create(UIToolkit aManager, string aKnobFrame, string aTrackFrame, int x, int y, UISliderLayout aLayout, int aDepth = 2, bool aKnobInFront = true)
	{
		return new UISlider(aManager, aKnobFrame, aTrackFrame, x, y, aLayout, aDepth, aKnobInFront);
	}

	public float value
	{
		get { return mValue; }
		set
		{
			mValue = Mathf.Clamp01(value);
			updateTransform();
		}
	}

	// puts the knob where the value is
	public void updateTransform()
	{
		if (mLayout == UISliderLayout.Horizontal)
			mKnob.placeAt(mValue * width - mKnob.width / 2f, (height - mKnob.height) / 2f);
		else
			mKnob.placeAt((width - mKnob.width) / 2f, (1f - mValue) * height - mKnob.height / 2f);
	}

	public override void setSize(float aWidth, float aHeight)
	{
		base.setSize(aWidth, aHeight);
		updateTransform();
	}

	public override bool hidden
	{
		get { return base.hidden; }
		set
		{
			base.hidden = value;
			mKnob.hidden = value;
		}
	}

	public override Color color
	{
		get { return base.color; }
		set
		{
			base.color = value;
			mKnob.color = value;
		}
	}

	public override void destroy()
	{
		base.destroy();
		mKnob.destroy();
	}

	void follow(Vector2 p)
	{
		Rect r = screenRect;
		value = mLayout == UISliderLayout.Horizontal ? (p.x - r.x) / r.width : (r.yMax - p.y) / r.height;
	}

	internal override void touchBegan(Vector2 p)
	{
		base.touchBegan(p);
		follow(p);
	}

	internal override void touchMoved(Vector2 p)
	{
		base.touchMoved(p);
		follow(p);
	}

	internal override void touchEnded(Vector2 p)
	{
		base.touchEnded(p);
		onChange?.Invoke(this, mValue);
	}

	internal override string kind
	{
		get { return "slider"; }
	}

	internal override string describeState
	{
		get { return FormattableString.Invariant($" value={mValue:0.00}") + base.describeState; }
	}
}

// A bar filled to its value (0..1), from the left, or from the right once inversed.
public class UIProgressBar : UISprite
{
	float mValue;
	bool mRightToLeft;
	public bool resizeTextureOnChange;

	public UIProgressBar(UIToolkit aManager, string aFrame, int x, int y, bool aRightToLeft, int aDepth)
		: base(aManager, aFrame, x, y, aDepth)
	{
		mRightToLeft = aRightToLeft;
	}

	public static UIProgressBar create(UIToolkit aManager, string aFrame, int x, int y)
	{
		return create(aManager, aFrame, x, y, false, 1);
	}

	public static UIProgressBar create(UIToolkit aManager, string aFrame, int x, int y, int aDepth)
	{
		return create(aManager, aFrame, x, y, false, aDepth);
	}

	public static UIProgressBar create(UIToolkit aManager, string aFrame, int x, int y, bool aRightToLeft, int aDepth)
	{
		return new UIProgressBar(aManager, aFrame, x, y, aRightToLeft, aDepth);
	}

	public float value
	{
		get { return mValue; }
		// This only stores the clamped value, and resizeTextureOnChange is ignored. In UIToolkit,
		// setting the value also resizes the bar to show the fill; in this stub nothing is drawn
		// differently.
		set { mValue = Mathf.Clamp01(value); }
	}

	public void setInversed()
	{
		mRightToLeft = true;
	}

	internal override string kind
	{
		get { return "progress"; }
	}

	internal override string describeState
	{
		get { return FormattableString.Invariant($" value={mValue:0.00}") + (mRightToLeft ? " from-right" : ""); }
	}
}

// Stand-in for the project's modified UIToolkit library: the containers, which place their children
// (vertical and horizontal layouts, absolute layouts, the framed UIVerticalPanel) and the scrollers, which
// also move them with a drag or a scrollTo. The copy names the container base
// Uni2D.Layout.UIAbstractContainer and the forms also call it UIAbstractContainer: the global class derives
// from the namespaced one, so both names give the same UILayoutType and UIContainerAlignMode.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Uni2D.Layout
{
	public abstract class UIAbstractContainer : UIObject
	{
		public enum UILayoutType
		{
			Vertical,
			Horizontal,
			AbsoluteLayout
		}

		// across the layout: Left is also the top of a horizontal layout
		public enum UIContainerAlignMode
		{
			Left,
			Center,
			Right
		}

		protected List<UISprite> _children = new List<UISprite>();
		protected UILayoutType layoutType;
		int mSuspended;
		public int spacing;
		public UIEdgeInsets edgeInsets;
		public UIContainerAlignMode alignMode;
		// the size given by setSize; negative for the content's size
		protected float mSetWidth = -1f, mSetHeight = -1f;
		protected float mContentWidth, mContentHeight;
		// how far the children are scrolled along the layout (scrollers)
		protected float mOffset;

		// the object is named after its type, under the UI root (MyUI.destroyContainers relies on it)
		protected UIAbstractContainer(UILayoutType aType)
			: base(UI.firstToolkit, "UIAbstractContainer", UI.instance != null ? UI.instance.transform : null)
		{
			layoutType = aType;
			client.name = GetType().Name;
		}

		public override float width
		{
			get { return mSetWidth >= 0f ? mSetWidth : mContentWidth; }
		}

		public override float height
		{
			get { return mSetHeight >= 0f ? mSetHeight : mContentHeight; }
		}

		public void setSize(float aWidth, float aHeight)
		{
			mSetWidth = aWidth;
			mSetHeight = aHeight;
			layoutChildren();
		}

		public override bool hidden
		{
			get { return base.hidden; }
			set
			{
				base.hidden = value;
				foreach (UISprite c in _children)
					c.hidden = value;
			}
		}

		public void addChild(params UISprite[] aChildren)
		{
			foreach (UISprite c in aChildren)
			{
				c.parentUIObject = this;
				_children.Add(c);
			}
			layoutChildren();
		}

		public void removeChild(UISprite aChild, bool aRemoveFromManager)
		{
			_children.Remove(aChild);
			release(aChild, aRemoveFromManager);
			layoutChildren();
		}

		public void removeAllChild(bool remove)
		{
			foreach (UISprite c in _children)
				release(c, remove);
			_children.Clear();
			layoutChildren();
		}

		void release(UISprite aChild, bool aDestroy)
		{
			aChild.parentUIObject = null;
			aChild.mClipped = false;
			if (aDestroy)
				aChild.destroy();
		}

		// no layout until the matching endUpdates
		public void beginUpdates()
		{
			mSuspended++;
		}

		public void endUpdates()
		{
			if (mSuspended > 0)
				mSuspended--;
			layoutChildren();
		}

		public void matchSizeToContentSize()
		{
			mSetWidth = mSetHeight = -1f;
			layoutChildren();
		}

		// places the children one after the other (spacing and edge insets apart), aligned across
		protected void layoutChildren()
		{
			if (mSuspended > 0)
				return;
			_children.RemoveAll(c => c.mDestroyed);
			if (layoutType == UILayoutType.AbsoluteLayout)
			{
				// the children stay where they are; the content is what they cover
				Rect me = screenRect;
				mContentWidth = mContentHeight = 0f;
				foreach (UISprite c in _children)
				{
					Rect r = c.screenRect;
					mContentWidth = Mathf.Max(mContentWidth, r.xMax - me.x);
					mContentHeight = Mathf.Max(mContentHeight, r.yMax - me.y);
				}
				return;
			}
			bool vertical = layoutType == UILayoutType.Vertical;
			float cross = 0f;
			foreach (UISprite c in _children)
				cross = Mathf.Max(cross, vertical ? c.width : c.height);
			float before = vertical ? edgeInsets.left : edgeInsets.top;
			float after = vertical ? edgeInsets.right : edgeInsets.bottom;
			float set = vertical ? mSetWidth : mSetHeight;
			float span = set >= 0f ? set : before + cross + after;
			float along = vertical ? edgeInsets.top : edgeInsets.left;
			foreach (UISprite c in _children)
			{
				float size = vertical ? c.width : c.height;
				float across = alignMode == UIContainerAlignMode.Left ? before : alignMode == UIContainerAlignMode.Center ? (span - size) / 2f : span - after - size;
				if (vertical)
					c.placeAt(across, along + mOffset);
				else
					c.placeAt(along + mOffset, across);
				along += (vertical ? c.height : c.width) + spacing;
			}
			if (_children.Count > 0)
				along -= spacing;
			along += vertical ? edgeInsets.bottom : edgeInsets.right;
			mContentWidth = vertical ? span : along;
			mContentHeight = vertical ? along : span;
			afterLayout();
		}

		protected virtual void afterLayout()
		{
		}
	}
}

public abstract class UIAbstractContainer : Uni2D.Layout.UIAbstractContainer
{
	protected UIAbstractContainer(UILayoutType aType) : base(aType)
	{
	}
}

public class UIVerticalLayout : UIAbstractContainer
{
	public UIVerticalLayout(int aSpacing) : base(UILayoutType.Vertical)
	{
		spacing = aSpacing;
	}
}

public class UIHorizontalLayout : UIAbstractContainer
{
	public UIHorizontalLayout(int aSpacing) : base(UILayoutType.Horizontal)
	{
		spacing = aSpacing;
	}
}

public class UIAbsoluteLayout : UIAbstractContainer
{
	public UIAbsoluteLayout() : base(UILayoutType.AbsoluteLayout)
	{
	}
}

// A container drawn on a frame, and the size of that frame.
public class UIVerticalPanel : UIAbstractContainer
{
	UISprite mBackground;

	UIVerticalPanel(UIToolkit aManager, string aFrame, UILayoutType aType, int aDepth) : base(aType)
	{
		manager = aManager;
		depth = aDepth;
		mBackground = aManager.addSprite(aFrame, 0, 0, aDepth);
		mBackground.parentUIObject = this;
		mSetWidth = mBackground.width;
		mSetHeight = mBackground.height;
	}

	// behind the forms' widgets
	public static UIVerticalPanel create(string aFrame, UILayoutType aType)
	{
		return create(UI.firstToolkit, aFrame, aType, 20);
	}

	public static UIVerticalPanel create(UIToolkit aManager, string aFrame, UILayoutType aType, int aDepth)
	{
		return new UIVerticalPanel(aManager, aFrame, aType, aDepth);
	}

	// the alpha of the panel is its frame's
	public override Color color
	{
		get { return mBackground.color; }
		set { mBackground.color = value; }
	}

	public override bool hidden
	{
		get { return base.hidden; }
		set
		{
			base.hidden = value;
			mBackground.hidden = value;
		}
	}

	public override void destroy()
	{
		mBackground.destroy();
		base.destroy();
	}
}

// A layout seen through a window of the size given by setSize; a drag along it or scrollTo moves the
// children (offset 0 at the start, negative further on). Children out of the window are not drawn.
public abstract class UIScrollableLayout : UIAbstractContainer
{
	bool mDragging;
	UIAnimation mScroll;
	public bool pagingEnabled;
	public float pageWidth;
	// each child's userDataExtended and whether it is out of sight, whenever the children move
	public event Action<object, bool> onMove;
	// the child nearest the middle and the offset, when a drag or scrollToChild ends
	public event Action<UISprite, int> onSpriteChanged;

	protected UIScrollableLayout(UILayoutType aType, int aSpacing) : base(aType)
	{
		spacing = aSpacing;
	}

	bool vertical
	{
		get { return layoutType == UILayoutType.Vertical; }
	}

	// the part of a finger's move (top-left origin) along the scrolling
	internal float along(Vector2 aMove)
	{
		return vertical ? aMove.y : aMove.x;
	}

	float viewSize
	{
		get { return vertical ? height : width; }
	}

	float minOffset
	{
		get { return Mathf.Min(0f, viewSize - (vertical ? mContentHeight : mContentWidth)); }
	}

	void setOffset(float aOffset)
	{
		mOffset = aOffset;
		layoutChildren();
	}

	public void scrollTo(int aOffset, bool aAnimated)
	{
		float target = Mathf.Clamp(aOffset, minOffset, 0f);
		if (aAnimated)
		{
			animateTo(target, false);
			return;
		}
		stopScroll();
		setOffset(target);
	}

	// scrolls until the child is in the middle
	public void scrollToChild(UISprite aChild, bool aForward)
	{
		Rect view = screenRect, r = aChild.screenRect;
		float middle = vertical ? r.y - view.y + r.height / 2f : r.x - view.x + r.width / 2f;
		animateTo(Mathf.Clamp(mOffset - (middle - viewSize / 2f), minOffset, 0f), true);
	}

	public bool isScrollingDone()
	{
		return !mDragging && (mScroll == null || !mScroll.running);
	}

	public void refresh()
	{
		layoutChildren();
	}

	void animateTo(float aTarget, bool aReport)
	{
		stopScroll();
		float from = mOffset;
		mScroll = new UIAnimation(this, 0.3f, Easing.Quartic.easeOut, t => setOffset(Mathf.Lerp(from, aTarget, t)));
		if (aReport)
			mScroll.onComplete += a => reportMiddle();
	}

	void stopScroll()
	{
		if (mScroll != null)
			mScroll.stop();
		mScroll = null;
	}

	internal void drag(float aDelta)
	{
		stopScroll();
		mDragging = true;
		setOffset(Mathf.Clamp(mOffset + aDelta, minOffset, 0f));
	}

	internal void endDrag()
	{
		mDragging = false;
		if (pagingEnabled && pageWidth > 0f)
			animateTo(Mathf.Clamp(MathF.Round(mOffset / pageWidth) * pageWidth, minOffset, 0f), true);
		else
			reportMiddle();
	}

	void reportMiddle()
	{
		Rect view = screenRect;
		UISprite nearest = null;
		float best = float.MaxValue;
		foreach (UISprite c in _children)
		{
			Rect r = c.screenRect;
			float d = vertical ? Mathf.Abs(r.center.y - view.center.y) : Mathf.Abs(r.center.x - view.center.x);
			if (d < best)
			{
				best = d;
				nearest = c;
			}
		}
		if (nearest != null)
			onSpriteChanged?.Invoke(nearest, (int)mOffset);
	}

	// hides the children out of the window
	protected override void afterLayout()
	{
		Rect view = screenRect;
		foreach (UISprite c in _children)
		{
			Rect r = c.screenRect;
			c.mClipped = vertical ? (r.yMax <= view.y || r.y >= view.yMax) : (r.xMax <= view.x || r.x >= view.xMax);
			onMove?.Invoke(c.userDataExtended, c.mClipped || c.hidden);
		}
	}
}

public class UIScrollableVerticalLayout : UIScrollableLayout
{
	public UIScrollableVerticalLayout(int aSpacing) : base(UILayoutType.Vertical, aSpacing)
	{
	}
}

public class UIScrollableHorizontalLayout : UIScrollableLayout
{
	public UIScrollableHorizontalLayout(int aSpacing) : base(UILayoutType.Horizontal, aSpacing)
	{
	}
}

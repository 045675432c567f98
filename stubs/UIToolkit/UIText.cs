// Stand-in for the project's modified UIToolkit library: UIText (a bitmap font of a toolkit, here measured
// at a fixed glyph width and line height) and UITextInstance, a line or block of text on the screen.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum UITextAlignMode
{
	Left,
	Center,
	Right
}

public enum UITextVerticalAlignMode
{
	Top,
	Middle,
	Bottom
}

public enum UITextLineWrapMode
{
	None,
	MinimumLength
}

public class UIText
{
	// pixels per glyph and per line at text scale 1 (times UI.UIScaleFactor)
	public const float GLYPH_WIDTH = 16f;
	public const float LINE_HEIGHT = 32f;

	UIToolkit mManager;
	// settings taken by each instance added after them
	public UITextLineWrapMode wrapMode = UITextLineWrapMode.None;
	public float lineWrapWidth;

	public UIText(string aFontFile, string aTextureFrame) : this(UI.firstToolkit, aFontFile, aTextureFrame)
	{
	}

	public UIText(UIToolkit aManager, string aFontFile, string aTextureFrame)
	{
		mManager = aManager;
	}

	// a font made before its toolkit existed, or whose toolkit is gone, uses the first toolkit
	internal UIToolkit manager
	{
		get { return mManager != null ? mManager : UI.firstToolkit; }
	}

	public UITextInstance addTextInstance(string aText, float x, float y, float aScale)
	{
		return addTextInstance(aText, x, y, aScale, 1, Color.white, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
	}

	public UITextInstance addTextInstance(string aText, float x, float y, float aScale, int aDepth, Color aColor)
	{
		return addTextInstance(aText, x, y, aScale, aDepth, aColor, UITextAlignMode.Left, UITextVerticalAlignMode.Top);
	}

	public UITextInstance addTextInstance(string aText, float x, float y, float aScale, int aDepth, Color aColor, UITextAlignMode aAlign)
	{
		return addTextInstance(aText, x, y, aScale, aDepth, aColor, aAlign, UITextVerticalAlignMode.Top);
	}

	// (x, y) is the anchor, in pixels from the top-left, that the alignment refers to
	public UITextInstance addTextInstance(string aText, float x, float y, float aScale, int aDepth, Color aColor, UITextAlignMode aAlign, UITextVerticalAlignMode aVerticalAlign)
	{
		return new UITextInstance(this, aText, x, y, aScale, aDepth, aColor, aAlign, aVerticalAlign);
	}

	// the lines of a text, wrapped by words at aWrapWidth pixels when wrapping
	internal static List<string> lines(string aText, float aGlyphWidth, bool aWrap, float aWrapWidth)
	{
		List<string> result = new List<string>();
		foreach (string paragraph in (aText ?? "").Split('\n'))
		{
			if (!aWrap || aWrapWidth <= 0f)
			{
				result.Add(paragraph);
				continue;
			}
			string line = "";
			foreach (string word in paragraph.Split(' '))
			{
				string longer = line.Length == 0 ? word : line + " " + word;
				if (line.Length > 0 && longer.Length * aGlyphWidth > aWrapWidth)
				{
					result.Add(line);
					line = word;
				}
				else
				{
					line = longer;
				}
			}
			result.Add(line);
		}
		return result;
	}
}

public class UITextInstance : UIObject
{
	string mText;
	float mScale, mWidth, mHeight;
	UITextAlignMode mAlign;
	UITextVerticalAlignMode mVerticalAlign;
	bool mWrap;
	float mWrapWidth;
	List<string> mLines;

	public UITextInstance(UIText aFont, string aText, float x, float y, float aScale, int aDepth, Color aColor, UITextAlignMode aAlign, UITextVerticalAlignMode aVerticalAlign)
		: base(aFont.manager, "UITextInstance", aFont.manager != null ? aFont.manager.transform : null)
	{
		mScale = aScale;
		depth = aDepth;
		mColor = aColor;
		mAlign = aAlign;
		mVerticalAlign = aVerticalAlign;
		mWrap = aFont.wrapMode == UITextLineWrapMode.MinimumLength;
		mWrapWidth = aFont.lineWrapWidth;
		measure(aText);
		mPosition = new Vector3(x - alignOffsetX, -(y - alignOffsetY), aDepth);
	}

	// changing the text keeps the aligned edge (or centre) where it was
	public string text
	{
		get { return mText; }
		set
		{
			Vector3 p = position;
			measure(value);
			position = p;
		}
	}

	// the anchor that the alignment refers to (the right edge of right-aligned text, the middle of
	// middle-aligned text), as the forms read it to place fields beside a caption
	public override Vector3 position
	{
		get { return base.position + new Vector3(alignOffsetX, -alignOffsetY, 0f); }
		set { base.position = value - new Vector3(alignOffsetX, -alignOffsetY, 0f); }
	}

	public override float width
	{
		get { return mWidth; }
	}

	public override float height
	{
		get { return mHeight; }
	}

	float alignOffsetX
	{
		get { return mAlign == UITextAlignMode.Center ? mWidth / 2f : mAlign == UITextAlignMode.Right ? mWidth : 0f; }
	}

	float alignOffsetY
	{
		get { return mVerticalAlign == UITextVerticalAlignMode.Middle ? mHeight / 2f : mVerticalAlign == UITextVerticalAlignMode.Bottom ? mHeight : 0f; }
	}

	void measure(string aText)
	{
		mText = aText;
		float glyph = UIText.GLYPH_WIDTH * mScale * UI.UIScaleFactor;
		mLines = UIText.lines(aText, glyph, mWrap, mWrapWidth);
		int longest = 0;
		foreach (string line in mLines)
			longest = Math.Max(longest, line.Length);
		mWidth = longest * glyph;
		mHeight = mLines.Count * UIText.LINE_HEIGHT * mScale * UI.UIScaleFactor;
	}

	internal override string kind
	{
		get { return "text"; }
	}

	internal override string describeName
	{
		get { return "\"" + string.Join("\\n", mLines) + "\""; }
	}
}

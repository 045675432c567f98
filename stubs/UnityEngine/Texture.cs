// Stand-in for Unity's Texture and Texture2D: real pixel arrays (bottom row first, as Unity keeps them),
// PNG encoding and decoding through the BigGustave package; other image data fails to load as in Unity.
using System;
using BigGustave;

namespace UnityEngine
{
	public enum TextureFormat
	{
		Alpha8 = 1,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5
	}

	public class Texture : Object
	{
	}

	public class Texture2D : Texture
	{
		int mWidth, mHeight;
		Color[] mPixels;

		// A blank placeholder texture (Resources.Load of an image).
		internal Texture2D() : this(8, 8)
		{
		}

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			mWidth = width;
			mHeight = height;
			mPixels = new Color[width * height];
		}

		internal override Object ShallowCopy()
		{
			Texture2D t = (Texture2D)base.ShallowCopy();
			t.mPixels = (Color[])mPixels.Clone();
			return t;
		}

		public int width
		{
			get { return mWidth; }
		}

		public int height
		{
			get { return mHeight; }
		}

		public Color[] GetPixels()
		{
			return (Color[])mPixels.Clone();
		}

		public void SetPixels(Color[] colors)
		{
			Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length));
		}

		public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
		{
			for (int j = 0; j < blockHeight; j++)
				Array.Copy(colors, j * blockWidth, mPixels, (y + j) * mWidth + x, blockWidth);
		}

		public void Apply()
		{
		}

		// Like Unity: the size changes and the pixels are left undefined (here cleared).
		public bool Resize(int width, int height)
		{
			mWidth = width;
			mHeight = height;
			mPixels = new Color[width * height];
			return true;
		}

		// PNG through BigGustave (RGBA, 8 bits).
		public byte[] EncodeToPNG()
		{
			PngBuilder png = PngBuilder.Create(mWidth, mHeight, true);
			for (int y = 0; y < mHeight; y++)
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[(mHeight - 1 - y) * mWidth + x];
					png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, y);
				}
			return png.Save();
		}

		// A PNG image; anything else gives false and, as in Unity, an 8x8 texture.
		public bool LoadImage(byte[] data)
		{
			try
			{
				Png png = Png.Open(data);
				Resize(png.Width, png.Height);
				for (int y = 0; y < mHeight; y++)
					for (int x = 0; x < mWidth; x++)
					{
						Pixel p = png.GetPixel(x, y);
						mPixels[(mHeight - 1 - y) * mWidth + x] = new Color32(p.R, p.G, p.B, p.A);
					}
				return true;
			}
			catch (Exception)
			{
			}
			Resize(8, 8);
			for (int i = 0; i < mPixels.Length; i++)
				mPixels[i] = new Color(1f, 0f, 0f, 1f);
			return false;
		}
	}
}

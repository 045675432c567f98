// Stand-in for Unity's Texture and Texture2D: real pixel arrays (bottom row first, as Unity keeps them),
// PNG encoding and decoding (8-bit RGB/RGBA); other image data fails to load as in Unity.
using System;
using System.IO;
using System.IO.Compression;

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
		public virtual int width
		{
			get { return 0; }
			set { }
		}

		public virtual int height
		{
			get { return 0; }
			set { }
		}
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

		public override int width
		{
			get { return mWidth; }
		}

		public override int height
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

		public byte[] EncodeToPNG()
		{
			byte[] raw = new byte[mHeight * (mWidth * 4 + 1)];
			for (int y = 0; y < mHeight; y++)
			{
				int row = y * (mWidth * 4 + 1);
				for (int x = 0; x < mWidth; x++)
				{
					Color32 c = mPixels[(mHeight - 1 - y) * mWidth + x];
					raw[row + 1 + x * 4] = c.r;
					raw[row + 2 + x * 4] = c.g;
					raw[row + 3 + x * 4] = c.b;
					raw[row + 4 + x * 4] = c.a;
				}
			}
			MemoryStream z = new MemoryStream();
			using (ZLibStream zs = new ZLibStream(z, CompressionLevel.Optimal, true))
				zs.Write(raw, 0, raw.Length);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] header = new byte[13];
			BigEndian(header, 0, mWidth);
			BigEndian(header, 4, mHeight);
			header[8] = 8;
			header[9] = 6;
			Chunk(png, "IHDR", header);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// PNG (8-bit grey, RGB, grey-alpha or RGBA, not interlaced); anything else gives false and, as in Unity,
		// an 8x8 texture.
		public bool LoadImage(byte[] data)
		{
			try
			{
				return DecodePng(data);
			}
			catch (Exception)
			{
			}
			Resize(8, 8);
			for (int i = 0; i < mPixels.Length; i++)
				mPixels[i] = new Color(1f, 0f, 0f, 1f);
			return false;
		}

		bool DecodePng(byte[] data)
		{
			if (data.Length < 8 || data[0] != 137 || data[1] != 80 || data[2] != 78 || data[3] != 71)
				throw new InvalidDataException();
			int w = 0, h = 0, colorType = 0;
			MemoryStream idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = ReadBigEndian(data, p);
				string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				if (type == "IHDR")
				{
					w = ReadBigEndian(data, p + 8);
					h = ReadBigEndian(data, p + 12);
					colorType = data[p + 17];
					if (data[p + 16] != 8 || data[p + 20] != 0 || colorType == 3)
						throw new InvalidDataException();
				}
				else if (type == "IDAT")
					idat.Write(data, p + 8, len);
				else if (type == "IEND")
					break;
				p += 12 + len;
			}
			int bpp = colorType == 0 ? 1 : colorType == 2 ? 3 : colorType == 4 ? 2 : 4;
			int stride = w * bpp;
			byte[] raw = new byte[h * (stride + 1)];
			idat.Position = 0;
			using (ZLibStream zs = new ZLibStream(idat, CompressionMode.Decompress))
				zs.ReadExactly(raw, 0, raw.Length);
			byte[] prev = new byte[stride], cur = new byte[stride];
			Resize(w, h);
			for (int y = 0; y < h; y++)
			{
				int f = raw[y * (stride + 1)];
				for (int i = 0; i < stride; i++)
				{
					int x = raw[y * (stride + 1) + 1 + i];
					int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
					if (f == 1)
						x += a;
					else if (f == 2)
						x += b;
					else if (f == 3)
						x += (a + b) / 2;
					else if (f == 4)
					{
						int pa = Math.Abs(b - c), pb = Math.Abs(a - c), pc = Math.Abs(a + b - 2 * c);
						x += pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
					}
					cur[i] = (byte)x;
				}
				for (int i = 0; i < w; i++)
				{
					int o = i * bpp;
					byte r = cur[o], g = bpp >= 3 ? cur[o + 1] : r, bl = bpp >= 3 ? cur[o + 2] : r;
					byte al = bpp == 4 ? cur[o + 3] : bpp == 2 ? cur[o + 1] : (byte)255;
					mPixels[(h - 1 - y) * w + i] = new Color32(r, g, bl, al);
				}
				byte[] t = prev;
				prev = cur;
				cur = t;
			}
			return true;
		}

		static void BigEndian(byte[] b, int at, int v)
		{
			b[at] = (byte)(v >> 24);
			b[at + 1] = (byte)(v >> 16);
			b[at + 2] = (byte)(v >> 8);
			b[at + 3] = (byte)v;
		}

		static int ReadBigEndian(byte[] b, int at)
		{
			return (b[at] << 24) | (b[at + 1] << 16) | (b[at + 2] << 8) | b[at + 3];
		}

		static void Chunk(Stream s, string type, byte[] body)
		{
			byte[] head = new byte[8];
			BigEndian(head, 0, body.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(body, 0, body.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + body.Length; i++)
			{
				crc ^= i < 8 ? head[i] : body[i - 8];
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, (int)~crc);
			s.Write(tail, 0, 4);
		}
	}
}

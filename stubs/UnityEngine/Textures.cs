// Stand-in for the Unity engine: Texture, Texture2D (real RGBA32 pixels, PNG/JPG through the StbImage packages) and TextAsset.
using System;
using System.IO;
using System.Linq;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		// Row 0 is the bottom row, as in Unity.
		Color32[] pixels = Array.Empty<Color32>();
		int w, h;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		/// <summary>
		/// The format and mipmap arguments are ignored: every texture here holds 32-bit RGBA pixels
		/// with no mipmaps, where Unity allocates the format it is given.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			Allocate(width, height);
		}
		Texture2D() { }

		/// <summary>
		/// Setting width or height does nothing in this stub; Unity's Texture2D throws
		/// NotImplementedException instead.
		/// </summary>
		public override int width { get { return w; } set { } }
		public override int height { get { return h; } set { } }

		void Allocate(int width, int height)
		{
			w = Math.Max(0, width);
			h = Math.Max(0, height);
			pixels = new Color32[w * h];
		}

		int Wrap(int i, int size)
		{
			if (wrapMode == TextureWrapMode.Clamp) return Math.Clamp(i, 0, size - 1);
			i %= size;
			return i < 0 ? i + size : i;
		}

		public Color GetPixel(int x, int y)
		{
			if (w == 0 || h == 0) return Color.clear;
			return pixels[Wrap(y, h) * w + Wrap(x, w)];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= w || y >= h) return;
			pixels[y * w + x] = color;
		}

		public Color GetPixelBilinear(float u, float v)
		{
			if (w == 0 || h == 0) return Color.clear;
			float x = u * w - 0.5f, y = v * h - 0.5f;
			int x0 = (int)Math.Floor(x), y0 = (int)Math.Floor(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.LerpUnclamped(bottom, top, fy);
		}

		public Color[] GetPixels() { return pixels.Select(p => (Color)p).ToArray(); }
		public Color32[] GetPixels32() { return (Color32[])pixels.Clone(); }

		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length < pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			for (int i = 0; i < pixels.Length; i++) pixels[i] = colors[i];
		}
		public void SetPixels32(Color32[] colors)
		{
			if (colors == null || colors.Length < pixels.Length)
				throw new ArgumentException("Array size must be at least width*height");
			Array.Copy(colors, pixels, pixels.Length);
		}

		/// <summary>
		/// Does nothing here, unlike Unity, which uploads the changed pixels to the GPU; this stub
		/// reads and encodes straight from the pixel array, so nothing needs uploading.
		/// </summary>
		public void Apply() { }

		// Unity's Resize gives new, undefined contents: here a clear texture of the new size.
		public bool Resize(int width, int height) { Allocate(width, height); return true; }
		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap) { return Resize(width, height); }

		// Nothing renders here, so the screen is blank: the read area becomes clear pixels.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int j = 0; j < (int)source.height; j++)
				for (int i = 0; i < (int)source.width; i++)
					SetPixel(destX + i, destY + j, Color.clear);
		}

		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length == 0) return false;
			ImageResult image;
			try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
			catch (Exception) { return false; }
			if (image == null || image.Data == null) return false;
			Allocate(image.Width, image.Height);
			byte[] d = image.Data;
			for (int y = 0; y < h; y++)
			{
				int src = (h - 1 - y) * w * 4;
				for (int x = 0; x < w; x++, src += 4)
					pixels[y * w + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
			}
			return true;
		}

		// The pixels as top-down RGBA bytes, for the image writer.
		byte[] TopDownBytes()
		{
			var data = new byte[w * h * 4];
			int dst = 0;
			for (int y = h - 1; y >= 0; y--)
				for (int x = 0; x < w; x++)
				{
					Color32 c = pixels[y * w + x];
					data[dst++] = c.r; data[dst++] = c.g; data[dst++] = c.b; data[dst++] = c.a;
				}
			return data;
		}

		public byte[] EncodeToPNG()
		{
			if (w == 0 || h == 0) return Array.Empty<byte>();
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WritePng(TopDownBytes(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
				return stream.ToArray();
			}
		}
		public byte[] EncodeToJPG() { return EncodeToJPG(75); }
		public byte[] EncodeToJPG(int quality)
		{
			if (w == 0 || h == 0) return Array.Empty<byte>();
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(TopDownBytes(), w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream, quality);
				return stream.ToArray();
			}
		}

		internal override Object CloneAsset()
		{
			var copy = (Texture2D)base.CloneAsset();
			copy.pixels = (Color32[])pixels.Clone();
			return copy;
		}
	}

	public class TextAsset : Object
	{
		byte[] data = Array.Empty<byte>();

		internal TextAsset() { }
		internal TextAsset(byte[] bytes) { data = bytes ?? Array.Empty<byte>(); }
		internal TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }

		public byte[] bytes { get { return data; } }
		public string text
		{
			get
			{
				using (var reader = new StreamReader(new MemoryStream(data), Encoding.UTF8, true))
					return reader.ReadToEnd();
			}
		}
		public override string ToString() { return text; }
	}
}

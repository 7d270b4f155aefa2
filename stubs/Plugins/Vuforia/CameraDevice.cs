// Stand-in for the Vuforia SDK: the camera device (direction, focus, torch, frame formats) and its camera images, the pixels of a picture the host names.
using System.Collections.Generic;
using UnityEngine;

public class Image
{
	public enum PIXEL_FORMAT { UNKNOWN_FORMAT, RGB888, GRAYSCALE, RGBA8888 }

	public int Width { get; internal set; }
	public int Height { get; internal set; }
	public int BufferWidth { get; internal set; }
	public int BufferHeight { get; internal set; }
	public PIXEL_FORMAT PixelFormat { get; internal set; }
	// The rows top first, as the camera gives them.
	public byte[] Pixels { get; internal set; }
}

public class CameraDevice
{
	public enum CameraDirection { CAMERA_DEFAULT, CAMERA_BACK, CAMERA_FRONT }
	public enum FocusMode { FOCUS_MODE_NORMAL, FOCUS_MODE_TRIGGERAUTO, FOCUS_MODE_CONTINUOUSAUTO }

	public static CameraDevice Instance { get; } = new CameraDevice();

	readonly object gate = new object();
	readonly HashSet<Image.PIXEL_FORMAT> formats = new HashSet<Image.PIXEL_FORMAT>();
	bool initialized;
	bool started;
	CameraDirection direction;
	FocusMode focusMode;
	bool torch;
	// The picture in front of the camera: RGBA bytes, top row first; null when the host names none.
	byte[] picture;
	int pictureWidth, pictureHeight;

	CameraDevice() { }

	public bool Init(CameraDirection cameraDirection)
	{
		lock (gate)
		{
			if (initialized) return false;
			initialized = true;
			direction = cameraDirection;
			return true;
		}
	}

	// Stops the camera if it runs.
	public bool Deinit()
	{
		lock (gate)
		{
			if (!initialized) return false;
			initialized = started = torch = false;
			return true;
		}
	}

	public bool Start()
	{
		lock (gate)
		{
			if (!initialized) return false;
			started = true;
			return true;
		}
	}

	public CameraDirection GetCameraDirection()
	{
		return direction;
	}

	public bool SetFocusMode(FocusMode mode)
	{
		lock (gate)
		{
			if (!initialized) return false;
			focusMode = mode;
			return true;
		}
	}

	// The back camera has a torch, the front one none.
	public bool SetFlashTorchMode(bool on)
	{
		lock (gate)
		{
			if (!initialized || direction == CameraDirection.CAMERA_FRONT) return false;
			torch = on;
			return true;
		}
	}

	public bool SetFrameFormat(Image.PIXEL_FORMAT format, bool enabled)
	{
		if (format == Image.PIXEL_FORMAT.UNKNOWN_FORMAT) return false;
		lock (gate)
		{
			if (enabled) formats.Add(format); else formats.Remove(format);
			return true;
		}
	}

	// The current frame in a format enabled by SetFrameFormat; null while the camera is stopped or sees no picture.
	public Image GetCameraImage(Image.PIXEL_FORMAT format)
	{
		lock (gate)
		{
			if (!started || picture == null || !formats.Contains(format)) return null;
			int channels = format == Image.PIXEL_FORMAT.GRAYSCALE ? 1 : format == Image.PIXEL_FORMAT.RGB888 ? 3 : 4;
			int count = pictureWidth * pictureHeight;
			var pixels = new byte[count * channels];
			for (int i = 0; i < count; i++)
			{
				byte r = picture[i * 4], g = picture[i * 4 + 1], b = picture[i * 4 + 2];
				if (channels == 1)
				{
					pixels[i] = (byte)((r * 299 + g * 587 + b * 114 + 500) / 1000);
					continue;
				}
				pixels[i * channels] = r;
				pixels[i * channels + 1] = g;
				pixels[i * channels + 2] = b;
				if (channels == 4) pixels[i * 4 + 3] = picture[i * 4 + 3];
			}
			return new Image
			{
				Width = pictureWidth,
				Height = pictureHeight,
				BufferWidth = pictureWidth,
				BufferHeight = pictureHeight,
				PixelFormat = format,
				Pixels = pixels
			};
		}
	}

	// The picture the camera sees from now on (a texture, bottom row first as the engine keeps it), or none.
	internal void SetPicture(Texture2D texture)
	{
		lock (gate)
		{
			if (texture == null)
			{
				picture = null;
				return;
			}
			Color32[] colors = texture.GetPixels32();
			int w = texture.width, h = texture.height;
			var bytes = new byte[w * h * 4];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					Color32 c = colors[(h - 1 - y) * w + x];
					int i = (y * w + x) * 4;
					bytes[i] = c.r; bytes[i + 1] = c.g; bytes[i + 2] = c.b; bytes[i + 3] = c.a;
				}
			picture = bytes;
			pictureWidth = w;
			pictureHeight = h;
		}
	}
}

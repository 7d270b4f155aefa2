// Stand-in for TextureScale: bilinear resampling of a texture's pixels, resizing the texture in place.
using UnityEngine;

public static class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int width = tex.width, height = tex.height;
		if (width <= 0 || height <= 0 || newWidth <= 0 || newHeight <= 0)
		{
			tex.Resize(newWidth, newHeight);
			tex.Apply();
			return;
		}
		Color[] source = tex.GetPixels();
		var result = new Color[newWidth * newHeight];
		for (int y = 0; y < newHeight; y++)
		{
			// The centre of each new pixel, in the old pixel grid.
			float sy = Mathf.Clamp((y + 0.5f) * height / newHeight - 0.5f, 0f, height - 1);
			int y0 = (int)sy, y1 = Mathf.Min(y0 + 1, height - 1);
			float ty = sy - y0;
			for (int x = 0; x < newWidth; x++)
			{
				float sx = Mathf.Clamp((x + 0.5f) * width / newWidth - 0.5f, 0f, width - 1);
				int x0 = (int)sx, x1 = Mathf.Min(x0 + 1, width - 1);
				float tx = sx - x0;
				Color bottom = Color.LerpUnclamped(source[y0 * width + x0], source[y0 * width + x1], tx);
				Color top = Color.LerpUnclamped(source[y1 * width + x0], source[y1 * width + x1], tx);
				result[y * newWidth + x] = Color.LerpUnclamped(bottom, top, ty);
			}
		}
		tex.Resize(newWidth, newHeight);
		tex.SetPixels(result);
		tex.Apply();
	}
}

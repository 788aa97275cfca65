// Stand-in for Unity's Texture and Texture2D (UnityEngine): images with a name and size. A Texture2D holds its
// pixels, white until set, so placeholder art is `new Texture2D(w, h) { name = "..." }`.
using System;

namespace UnityEngine
{
	public enum TextureWrapMode { Repeat = 0 }

	public class Texture : Object
	{
		[SerializeField] protected int m_Width;
		[SerializeField] protected int m_Height;

		public TextureWrapMode wrapMode = TextureWrapMode.Repeat;

		public virtual int width { get { return m_Width; } }
		public virtual int height { get { return m_Height; } }
	}

	public sealed class Texture2D : Texture
	{
		Color[] pixels;

		public Texture2D(int width, int height)
		{
			m_Width = Math.Max(width, 1); m_Height = Math.Max(height, 1);
			pixels = new Color[m_Width * m_Height];
			for (int i = 0; i < pixels.Length; i++) pixels[i] = Color.white;
		}

		public Color GetPixel(int x, int y)
		{
			if (wrapMode == TextureWrapMode.Repeat) { x = Mod(x, m_Width); y = Mod(y, m_Height); }
			else { x = Mathf.Clamp(x, 0, m_Width - 1); y = Mathf.Clamp(y, 0, m_Height - 1); }
			return pixels[y * m_Width + x];
		}
		public void SetPixel(int x, int y, Color color)
		{
			if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) pixels[y * m_Width + x] = color;
		}
		// u, v in 0..1 over the whole texture, pixel centres at (i + 0.5) / size, as Unity samples.
		public Color GetPixelBilinear(float u, float v)
		{
			float x = u * m_Width - 0.5f, y = v * m_Height - 0.5f;
			int x0 = Mathf.FloorToInt(x), y0 = Mathf.FloorToInt(y);
			float fx = x - x0, fy = y - y0;
			Color bottom = Color.Lerp(GetPixel(x0, y0), GetPixel(x0 + 1, y0), fx);
			Color top = Color.Lerp(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), fx);
			return Color.Lerp(bottom, top, fy);
		}
		public void Apply() { }

		static int Mod(int a, int n) { int m = a % n; return m < 0 ? m + n : m; }
	}
}

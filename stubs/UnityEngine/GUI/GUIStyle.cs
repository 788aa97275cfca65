// Stand-in for Unity's GUI look (UnityEngine): GUIContent, GUIStyle, GUIStyleState, RectOffset and GUISkin. Styles
// hold the values the game reads and writes; nothing is drawn with them. A style named by a string is looked up in
// GUI.skin: its built-in styles (label, box, button, toggle, window; names ignore case), then its customStyles; a
// name the skin lacks gives the skin's shared error style, without a warning.
using System;

namespace UnityEngine
{
	public class GUIContent
	{
		public string text = "";
		public Texture image;

		public GUIContent() { }
		public GUIContent(string text) { this.text = text; }
		public GUIContent(Texture image) { this.image = image; }
	}

	public class RectOffset
	{
		public int left, right, top, bottom;

		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
	}

	public class GUIStyleState
	{
		public Texture2D background;
		public Color textColor = Color.black;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public RectOffset padding = new RectOffset();
		public RectOffset margin = new RectOffset();
		public float fixedWidth, fixedHeight;

		public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }
	}

	public class GUISkin : Object
	{
		public GUIStyle label = Style("label", 0, 0, 3, 3, 4, 4, 4, 4);
		public GUIStyle box = Style("box", 6, 6, 6, 6, 4, 4, 4, 4);
		public GUIStyle button = Style("button", 6, 6, 3, 3, 4, 4, 4, 4);
		public GUIStyle toggle = Style("toggle", 15, 0, 3, 0, 4, 4, 4, 4);
		public GUIStyle window = Style("window", 8, 8, 18, 8, 0, 0, 0, 0);
		public GUIStyle[] customStyles = new GUIStyle[0];
		readonly GUIStyle error = new GUIStyle { name = "StyleNotFoundError" };

		public GUISkin() { name = "GameSkin"; }

		static GUIStyle Style(string name, int padLeft, int padRight, int padTop, int padBottom, int marLeft, int marRight, int marTop, int marBottom)
		{
			return new GUIStyle
			{
				name = name,
				padding = new RectOffset(padLeft, padRight, padTop, padBottom),
				margin = new RectOffset(marLeft, marRight, marTop, marBottom),
			};
		}

		public GUIStyle GetStyle(string styleName)
		{
			foreach (GUIStyle s in new GUIStyle[] { label, box, button, toggle, window })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			return error;
		}
	}
}

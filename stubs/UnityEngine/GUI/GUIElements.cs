// Stand-in for Unity's GUIElement, GUIText and GUITexture (UnityEngine): HUD pieces placed by their transform's
// viewport position. While enabled on an active object they are on the screen's HUD lines (see GUI.cs).
// A GUITexture covers, in pixels, x = position.x * Screen.width - localScale.x * Screen.width / 2 + pixelInset.x,
// width = localScale.x * Screen.width + pixelInset.width (y and height likewise), as in Unity: HUD textures sized by
// their inset alone have a localScale of 0.
namespace UnityEngine
{
	public class GUIElement : Behaviour { }

	public class GUIText : GUIElement
	{
		public string text = "";
		public Material material;
		public int fontSize;
		public Vector2 pixelOffset;
	}

	public class GUITexture : GUIElement
	{
		public Texture texture;
		public Color color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset;

		public Rect GetScreenRect()
		{
			Vector3 p = transform.position, s = transform.localScale;
			float w = Screen.width, h = Screen.height;
			return new Rect(p.x * w - s.x * w * 0.5f + pixelInset.x, p.y * h - s.y * h * 0.5f + pixelInset.y,
				s.x * w + pixelInset.width, s.y * h + pixelInset.height);
		}
		public bool HitTest(Vector3 screenPosition) { return GetScreenRect().Contains(screenPosition); }
	}
}

// Stand-in for Unity's immediate-mode GUI (UnityEngine): GUI, GUILayout, GUILayoutOption. Nothing is drawn: each
// control a frame's OnGUI calls adds a line of text to that frame's screen, and the frame ends with the HUD.
//   GUI.screen (public static List<string>): the last finished frame's lines, replaced at each frame's end. Lines:
//     "Label: Paused", "Box: Credits:", "Area: Options" (an area's title), "Button: Continue", "Toggle: [x] Autoaiming",
//     "Slider: 0.5", "Toolbar: [Audio] | Graphics", "Texture: radarDot" (GUI.DrawTexture, by texture name), then
//     the HUD in scene order: "GUIText: Score 10" (enabled GUIText with text), "GUITexture: crosshair" (enabled
//     GUITexture with a texture and a colour alpha above 0). A control's content is its text, else its image's name
//     (else, for an empty button, its style's background or name). Controls drawn while GUI.enabled is false end in
//     " (disabled)".
//   GUI.Click(string label): queues a click for the next frame. The first enabled Button (GUI or GUILayout) whose text
//     or image name equals it returns true once; a Toggle so named returns the flipped value; a Toolbar entry so named
//     becomes the selection. A click nothing takes by the end of that frame is dropped.
//   GUI.Slide(string label, float value): the next enabled slider drawn after a Label starting with `label` returns
//     the value (clamped to its range) once, in the next frame; dropped like a click.
// GUI.enabled, color, matrix and skin go back to true, white, identity and the built-in skin at each frame's start.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
	public static class GUI
	{
		static readonly List<string> lines = new List<string>();
		static readonly List<string> clicks = new List<string>();
		static readonly List<KeyValuePair<string, float>> slides = new List<KeyValuePair<string, float>>();
		static GUISkin builtinSkin = new GUISkin();
		static GUISkin currentSkin;
		static string lastLabel;

		public static List<string> screen = new List<string>();
		public static bool enabled = true;
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;
		public static GUISkin skin { get { return currentSkin ?? builtinSkin; } set { currentSkin = value; } }

		static GUI()
		{
			Engine.OnReset += () =>
			{
				lines.Clear(); clicks.Clear(); slides.Clear();
				screen = new List<string>();
				builtinSkin = new GUISkin();
				ResetState();
			};
		}

		public static void Click(string label) { clicks.Add(label); }
		public static void Slide(string label, float value) { slides.Add(new KeyValuePair<string, float>(label, value)); }

		static void ResetState() { enabled = true; color = Color.white; matrix = Matrix4x4.identity; currentSkin = null; lastLabel = null; }

		internal static void BeginFrame()
		{
			lines.Clear();
			ResetState();
		}

		internal static void EndFrame()
		{
			foreach (Object o in Engine.FindAll(typeof(GUIElement)))
			{
				GUIText text = o as GUIText;
				GUITexture texture = o as GUITexture;
				if (text != null && text.enabled && !string.IsNullOrEmpty(text.text)) lines.Add("GUIText: " + text.text);
				if (texture != null && texture.enabled && texture.texture != null && texture.color.a > 0f) lines.Add("GUITexture: " + texture.texture.name);
			}
			screen = new List<string>(lines);
			clicks.Clear();
			slides.Clear();
		}

		// ---- what the controls share ----
		static string Text(GUIContent content)
		{
			if (content == null) return "";
			if (!string.IsNullOrEmpty(content.text)) return content.text;
			return content.image != null ? content.image.name : "";
		}
		static void Add(string kind, string text, bool interactive)
		{
			lines.Add(kind + ": " + text + (interactive && !enabled ? " (disabled)" : ""));
		}
		static bool TakeClick(string text, string imageName)
		{
			if (!enabled) return false;
			for (int i = 0; i < clicks.Count; i++)
				if ((!string.IsNullOrEmpty(text) && clicks[i] == text) || (!string.IsNullOrEmpty(imageName) && clicks[i] == imageName))
				{
					clicks.RemoveAt(i);
					return true;
				}
			return false;
		}

		internal static void DoLabel(GUIContent content, GUIStyle style)
		{
			string text = Text(content);
			if (text != "") { Add("Label", text, false); lastLabel = text; }
			else if (style != null && style.normal.background != null) Add("Texture", style.normal.background.name, false);
		}
		internal static void DoBox(GUIContent content)
		{
			string text = Text(content);
			if (text != "") Add("Box", text, false);
		}
		internal static void DoArea(string title)
		{
			if (!string.IsNullOrEmpty(title)) Add("Area", title, false);
		}
		internal static bool DoButton(GUIContent content, GUIStyle style)
		{
			string text = Text(content);
			if (text == "" && style != null) text = style.normal.background != null ? style.normal.background.name : style.name ?? "";
			Add("Button", text, true);
			return TakeClick(text, content != null && content.image != null ? content.image.name : null);
		}
		internal static bool DoToggle(bool value, GUIContent content)
		{
			string text = Text(content);
			Add("Toggle", (value ? "[x] " : "[ ] ") + text, true);
			return TakeClick(text, content != null && content.image != null ? content.image.name : null) ? !value : value;
		}
		internal static float DoSlider(float value, float left, float right)
		{
			Add("Slider", value.ToString(CultureInfo.InvariantCulture), true);
			if (!enabled || lastLabel == null) return value;
			for (int i = 0; i < slides.Count; i++)
				if (lastLabel.StartsWith(slides[i].Key, System.StringComparison.Ordinal))
				{
					float v = slides[i].Value;
					slides.RemoveAt(i);
					return Mathf.Clamp(v, Mathf.Min(left, right), Mathf.Max(left, right));
				}
			return value;
		}
		internal static int DoToolbar(int selected, string[] texts)
		{
			List<string> shown = new List<string>();
			for (int i = 0; i < texts.Length; i++) shown.Add(i == selected ? "[" + texts[i] + "]" : texts[i]);
			Add("Toolbar", string.Join(" | ", shown), true);
			for (int i = 0; i < texts.Length; i++)
				if (TakeClick(texts[i], null)) return i;
			return selected;
		}

		// ---- GUI ----
		public static void Label(Rect position, string text) { DoLabel(new GUIContent(text), skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { DoLabel(new GUIContent(text), style); }
		public static bool Button(Rect position, string text, GUIStyle style) { return DoButton(new GUIContent(text), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return DoButton(content, style); }
		public static void DrawTexture(Rect position, Texture image)
		{
			if (image != null) Add("Texture", image.name, false);
		}
	}

	// Sizes mean nothing on a text screen: an option is only something to pass.
	public sealed class GUILayoutOption
	{
		internal GUILayoutOption() { }
	}

	public static class GUILayout
	{
		public static void Label(string text, params GUILayoutOption[] options) { GUI.DoLabel(new GUIContent(text), GUI.skin.label); }
		public static void Label(Texture image, params GUILayoutOption[] options) { GUI.DoLabel(new GUIContent(image), GUI.skin.label); }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { GUI.DoLabel(new GUIContent(text), style); }

		public static void Box(string text, params GUILayoutOption[] options) { GUI.DoBox(new GUIContent(text)); }

		public static bool Button(string text, params GUILayoutOption[] options) { return GUI.DoButton(new GUIContent(text), GUI.skin.button); }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(new GUIContent(text), style); }
		public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(new GUIContent(image), style); }
		public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options) { return GUI.DoButton(content, style); }

		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return GUI.DoToggle(value, new GUIContent(text)); }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return GUI.DoSlider(value, leftValue, rightValue); }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return GUI.DoToolbar(selected, texts); }

		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, string text, GUIStyle style) { GUI.DoArea(text); }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }
		public static void FlexibleSpace() { }

		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
	}
}

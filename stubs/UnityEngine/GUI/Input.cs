// Stand-in for Unity's Input (UnityEngine): buttons, keys, axes, mouse, touches and the gyroscope, scripted by the
// host or a test. Buttons ("Fire1"), keys ("space", "escape", "return", "up", "down", "1") and mouse buttons
// ("mouse 0") share one set of names: GetButton, GetKey and GetMouseButton read the same held state.
//   Input.Press(name): down and held for the next frame, released at its end (Up the frame after).
//   Input.Hold(name): down for the next frame, then held until Input.Release(name) (Up for one frame).
//   Input.SetAxis(name, value): GetAxis reads the value until it is set again.
//   Input.SetMousePosition(Vector3), Input.SetTouches(params Touch[]), Input.gyro.attitude / rotationRateUnbiased
//   (settable).
// Touches stay: at a frame's end Began and Moved become Stationary, Ended and Canceled are removed. As on a device,
// the first touch is the mouse: its position is mousePosition, Began holds "mouse 0", Ended or Canceled releases it.
// Names nobody set read as not pressed and 0. Input.EndFrame (the core, at each frame's end) clears Down and Up.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Return = 13, UpArrow = 273, DownArrow = 274 }

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
		public int tapCount { get; set; }
	}

	public class Gyroscope
	{
		public bool enabled { get; set; }
		public Quaternion attitude { get; set; } = Quaternion.identity;
		public Vector3 rotationRateUnbiased { get; set; }
	}

	public static class Input
	{
		static readonly HashSet<string> held = new HashSet<string>();
		static readonly HashSet<string> down = new HashSet<string>();
		static readonly HashSet<string> up = new HashSet<string>();
		static readonly HashSet<string> taps = new HashSet<string>();
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static readonly List<Touch> touchList = new List<Touch>();

		public static Vector3 mousePosition { get; private set; }
		public static bool touchSupported { get { return false; } }
		public static Gyroscope gyro { get; private set; } = new Gyroscope();

		static Input()
		{
			Engine.OnReset += () =>
			{
				held.Clear(); down.Clear(); up.Clear(); taps.Clear(); axes.Clear(); touchList.Clear();
				mousePosition = Vector3.zero; gyro = new Gyroscope();
			};
		}

		// ---- scripting, for the host and tests ----
		public static void Press(string name)
		{
			if (!held.Contains(name)) { held.Add(name); down.Add(name); taps.Add(name); }
		}
		public static void Hold(string name)
		{
			if (!held.Contains(name)) { held.Add(name); down.Add(name); }
			taps.Remove(name);
		}
		public static void Release(string name)
		{
			taps.Remove(name);
			if (held.Remove(name)) up.Add(name);
		}
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetMousePosition(Vector3 position) { mousePosition = position; }
		public static void SetTouches(params Touch[] touches)
		{
			touchList.Clear();
			touchList.AddRange(touches);
			if (touches.Length == 0) return;
			mousePosition = touches[0].position;
			if (touches[0].phase == TouchPhase.Began) Hold("mouse 0");
			else if (touches[0].phase == TouchPhase.Ended || touches[0].phase == TouchPhase.Canceled) Release("mouse 0");
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
			foreach (string name in taps) { held.Remove(name); up.Add(name); }
			taps.Clear();
			touchList.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < touchList.Count; i++)
			{
				Touch t = touchList[i];
				t.phase = TouchPhase.Stationary;
				touchList[i] = t;
			}
		}

		// ---- what the game reads ----
		static string KeyName(KeyCode key)
		{
			switch (key)
			{
				case KeyCode.Return: return "return";
				case KeyCode.UpArrow: return "up";
				case KeyCode.DownArrow: return "down";
				default: return key.ToString().ToLowerInvariant();
			}
		}

		public static bool GetButton(string buttonName) { return held.Contains(buttonName); }
		public static bool GetButtonDown(string buttonName) { return down.Contains(buttonName); }
		public static bool GetKey(string name) { return held.Contains(name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(KeyName(key)); }
		public static bool GetMouseButton(int button) { return held.Contains("mouse " + button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains("mouse " + button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains("mouse " + button); }
		public static bool anyKeyDown { get { return down.Count > 0; } }

		public static float GetAxis(string axisName)
		{
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static int touchCount { get { return touchList.Count; } }
		public static Touch[] touches { get { return touchList.ToArray(); } }
		public static Touch GetTouch(int index) { return touchList[index]; }
	}
}

// Stand-in for Unity's Screen and Resolution (UnityEngine): a 1024x768 window at 96 dpi, not full screen.
// SetResolution changes width, height and fullScreen; dpi, fullScreen, lockCursor and sleepTimeout are plain
// fields a host or test may set (e.g. dpi above 204 for a tablet). Engine.Reset restores them.
namespace UnityEngine
{
	public struct Resolution
	{
		public int width, height, refreshRate;
	}

	public static class Screen
	{
		public static int width { get; private set; } = 1024;
		public static int height { get; private set; } = 768;
		public static float dpi = 96f;
		public static bool fullScreen;
		public static bool lockCursor;
		public static int sleepTimeout = -2;

		static Screen()
		{
			Engine.OnReset += () => { width = 1024; height = 768; dpi = 96f; fullScreen = false; lockCursor = false; sleepTimeout = -2; };
		}

		public static Resolution[] resolutions
		{
			get
			{
				return new Resolution[]
				{
					new Resolution { width = 800, height = 600, refreshRate = 60 },
					new Resolution { width = 1024, height = 768, refreshRate = 60 },
					new Resolution { width = 1280, height = 720, refreshRate = 60 },
					new Resolution { width = 1920, height = 1080, refreshRate = 60 },
				};
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width; Screen.height = height; fullScreen = fullscreen;
		}
	}
}

// Stand-in for Unity's RenderSettings (UnityEngine): the scene's fog and ambient light, kept as set
// (Engine.Reset restores Unity's defaults).
namespace UnityEngine
{
	public enum FogMode { ExponentialSquared = 3 }

	public static class RenderSettings
	{
		static RenderSettings() { Engine.OnReset += Defaults; Defaults(); }
		static void Defaults()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogMode = FogMode.ExponentialSquared;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		}

		public static bool fog;
		public static Color fogColor;
		public static float fogDensity;
		public static FogMode fogMode;
		public static Color ambientLight;
	}
}

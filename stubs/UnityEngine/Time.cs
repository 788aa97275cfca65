// Stand-in for Unity's Time (UnityEngine): a fixed step of 0.02 s per frame, scaled by timeScale.
namespace UnityEngine
{
	public static class Time
	{
		public const float step = 0.02f;
		// Timers count as due this much early, so that sums of 0.02 s steps meet round delays.
		internal const float epsilon = 1e-4f;
		static float levelStart;
		internal static bool inFixedStep;

		public static float timeScale = 1f;
		public static float fixedDeltaTime = step;
		public static float time { get; private set; }
		public static float deltaTime { get { return step * timeScale; } }
		public static float unscaledDeltaTime { get { return step; } }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static int frameCount { get; private set; }

		internal static void Reset() { time = 0f; realtimeSinceStartup = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = step; levelStart = 0f; }
		internal static void NextFrame() { frameCount++; time += deltaTime; realtimeSinceStartup += step; }
		internal static void LevelLoaded() { levelStart = time; }
	}
}

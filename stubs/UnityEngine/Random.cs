// Stand-in for Unity's Random (UnityEngine): over a seeded generator, so a run repeats.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random generator = new System.Random(0);

		public static void InitState(int seed) { generator = new System.Random(seed); }
		/// <summary>
		/// Stays below 1, as System.Random.NextDouble does, while Unity's value can also return
		/// exactly 1.
		/// </summary>
		public static float value { get { return (float)generator.NextDouble(); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max) { return max <= min ? min : generator.Next(min, max); }
		public static Vector3 onUnitSphere { get { return insideUnitSphere.normalized; } }
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f || v.sqrMagnitude < 1e-6f);
				return v;
			}
		}
	}
}

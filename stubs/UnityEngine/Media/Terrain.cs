// Stand-in for Unity's Terrain and TerrainData (UnityEngine): a terrain's data holder; activeTerrain is the first
// enabled Terrain on an active object (none unless a builder adds one).
namespace UnityEngine
{
	public sealed class TerrainData : Object
	{
		public Color wavingGrassTint = new Color(0.7f, 0.6f, 0.5f, 1f);
	}

	public sealed class Terrain : Behaviour
	{
		public TerrainData terrainData;

		public static Terrain activeTerrain
		{
			get
			{
				foreach (Object o in Engine.FindAll(typeof(Terrain))) if (((Terrain)o).enabled) return (Terrain)o;
				return null;
			}
		}
	}
}

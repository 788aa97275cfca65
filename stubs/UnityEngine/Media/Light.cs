// Stand-in for Unity's Light (UnityEngine): a light's settings; nothing is lit.
namespace UnityEngine
{
	public enum LightType { Directional = 1, Point = 2 }

	public sealed class Light : Behaviour
	{
		public LightType type = LightType.Point;
		public Color color = Color.white;
		public float intensity = 1f;
	}
}

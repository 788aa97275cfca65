// Stand-in for Unity's Projector (UnityEngine): a decal projector's size and material; nothing is projected.
namespace UnityEngine
{
	public sealed class Projector : Behaviour
	{
		public Material material;
		public float orthographicSize = 10f;
	}
}

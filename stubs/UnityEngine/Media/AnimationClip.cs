// Stand-in for Unity's AnimationClip (UnityEngine): a named clip of a length in seconds; it holds no curves.
namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		float clipLength;

		public WrapMode wrapMode = WrapMode.Default;
		public float length { get { return clipLength; } }

		public AnimationClip() { }
		// A named placeholder clip of the given length, as an imported asset would be.
		public AnimationClip(string name, float length) { this.name = name; clipLength = length; }
	}
}

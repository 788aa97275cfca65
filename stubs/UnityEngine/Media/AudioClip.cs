// Stand-in for Unity's AudioClip (UnityEngine): a named sound of a length; no samples are held or heard.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		float seconds;

		public float length { get { return seconds; } }

		// A blank placeholder clip, as Unity 5 makes one: it lasts lengthSamples / frequency seconds.
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			clip.seconds = frequency > 0 ? (float)lengthSamples / frequency : 0f;
			return clip;
		}
	}
}

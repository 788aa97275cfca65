// Stand-in for Unity's AudioListener (UnityEngine): the ears of the scene; its static volume and pause rule every AudioSource.
namespace UnityEngine
{
	public sealed class AudioListener : Behaviour
	{
		static AudioListener() { Engine.OnReset += () => { volume = 1f; pause = false; }; }

		public static float volume = 1f;
		public static bool pause;
	}
}

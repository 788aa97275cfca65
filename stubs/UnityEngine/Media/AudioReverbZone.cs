// Stand-in for Unity's AudioReverbZone (UnityEngine): a reverb area; only its preset is kept.
namespace UnityEngine
{
	public enum AudioReverbPreset
	{
		Off = 0, Generic = 1, Room = 3, StoneCorridor = 14, Underwater = 23
	}

	public sealed class AudioReverbZone : Behaviour
	{
		public AudioReverbPreset reverbPreset = AudioReverbPreset.Generic;
	}
}

// Stand-in for Unity's AudioSource (UnityEngine): plays a clip for its length (scaled by pitch; a loop plays on),
// one-shots for theirs, and records every clip it was asked to play. Nothing is heard. Like Unity's audio it runs in
// real time, not scaled by Time.timeScale; AudioListener.pause holds it unless ignoreListenerPause.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class AudioSource : Behaviour
	{
		// Every clip any source was asked to play (Play, PlayOneShot), in order; cleared by Engine.Reset.
		public static readonly List<AudioClip> allClipsPlayed = new List<AudioClip>();
		static AudioSource() { Engine.OnReset += () => allClipsPlayed.Clear(); }

		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool playOnAwake = true;
		public bool ignoreListenerVolume;
		public bool ignoreListenerPause;
		public float minDistance = 1f;
		public float maxDistance = 500f;

		// The clips this source was asked to play, in order.
		public readonly List<AudioClip> clipsPlayed = new List<AudioClip>();

		bool live, playing, paused;
		float position, delay;
		readonly List<float> oneShotsLeft = new List<float>();

		public bool isPlaying
		{
			get { Touch(); return (playing && !paused) || oneShotsLeft.Count > 0; }
		}
		public float time
		{
			get { Touch(); return position; }
			set { Touch(); position = Mathf.Max(0f, value); }
		}

		public void Play() { Play(0UL); }
		// Unity 4: the delay is counted in samples at 44.1 kHz.
		public void Play(ulong delay)
		{
			Touch(false);
			if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
			if (paused && playing) { paused = false; return; }
			if (clip == null) return;
			playing = true; paused = false; position = 0f;
			this.delay = delay / 44100f;
			clipsPlayed.Add(clip); allClipsPlayed.Add(clip);
		}
		public void Stop() { Touch(false); playing = false; paused = false; position = 0f; delay = 0f; oneShotsLeft.Clear(); }
		public void Pause() { Touch(); if (playing) paused = true; }

		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Touch();
			if (clip == null || !isActiveAndEnabled) return;
			clipsPlayed.Add(clip); allClipsPlayed.Add(clip);
			oneShotsLeft.Add(clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		}

		// Plays on waking (object active and source enabled, once a scene builder is done) when playOnAwake; a source
		// that goes inactive stops. Checked on every use and every frame, so code that runs after Awake sees it playing;
		// Play and Stop, which decide anyway, wake it without the automatic play.
		void Touch() { Touch(true); }
		void Touch(bool autoPlay)
		{
			if (destroyed || gameObject == null || Engine.IsBuilding) return;
			bool now = isActiveAndEnabled;
			if (now == live) return;
			live = now;
			if (now) { if (autoPlay && playOnAwake && clip != null) Play(); }
			else { playing = false; paused = false; position = 0f; oneShotsLeft.Clear(); }
		}

		internal override void EngineUpdate()
		{
			Touch();
			if (!live || (AudioListener.pause && !ignoreListenerPause)) return;
			float dt = Time.unscaledDeltaTime;
			for (int i = oneShotsLeft.Count - 1; i >= 0; i--)
			{
				oneShotsLeft[i] -= dt;
				if (oneShotsLeft[i] <= 0f) oneShotsLeft.RemoveAt(i);
			}
			if (!playing || paused) return;
			if (delay > 0f) { delay -= dt; return; }
			if (clip == null) { playing = false; return; }
			position += dt * Mathf.Abs(pitch);
			if (position < clip.length) return;
			if (loop && clip.length > 0f) position %= clip.length;
			else { playing = false; position = 0f; }
		}
	}
}

// Stand-in for Unity's legacy Animation component (UnityEngine): named AnimationStates that Play, CrossFade, Blend
// and Stop drive over frames by Time.deltaTime. A Once clip stops at its end; Loop, PingPong and ClampForever play
// on (their time keeps growing, as Unity's does). The clips themselves pose nothing.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public sealed class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[SerializeField] WrapMode m_WrapMode = WrapMode.Default;
		[SerializeField] List<AnimationClip> m_Clips = new List<AnimationClip>();
		[SerializeField] List<string> m_Names = new List<string>();

		List<AnimationState> states;
		bool live;

		public AnimationState this[string name]
		{
			get { foreach (AnimationState s in States()) if (s.name == name) return s; return null; }
		}

		public bool isPlaying
		{
			get { foreach (AnimationState s in States()) if (s.enabled) return true; return false; }
		}
		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		public bool Play() { return Play(PlayMode.StopSameLayer); }
		public bool Play(PlayMode mode) { return clip != null && Play(clip.name, mode); }
		public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
		public bool Play(string animation, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null) return false;
			foreach (AnimationState s in States())
				if (s != state && (mode == PlayMode.StopAll || s.layer == state.layer)) s.Halt();
			state.enabled = true;
			state.FadeTo(1f, 0f, false);
			return true;
		}

		public void CrossFade(string animation, float fadeLength) { CrossFade(animation, fadeLength, PlayMode.StopSameLayer); }
		public void CrossFade(string animation, float fadeLength, PlayMode mode)
		{
			AnimationState state = Find(animation);
			if (state == null) return;
			foreach (AnimationState s in States())
				if (s != state && s.enabled && (mode == PlayMode.StopAll || s.layer == state.layer)) s.FadeTo(0f, fadeLength, true);
			state.enabled = true;
			state.FadeTo(1f, fadeLength, false);
		}

		public void Blend(string animation, float targetWeight, float fadeLength)
		{
			AnimationState state = Find(animation);
			if (state == null) return;
			state.enabled = true;
			state.FadeTo(targetWeight, fadeLength, false);
		}

		public void Stop() { foreach (AnimationState s in States()) s.Halt(); }
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.Halt();
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			if (clip == null) { Debug.LogError("AddClip: the clip is null"); return; }
			int i = m_Names.IndexOf(newName);
			if (i >= 0) { m_Clips[i] = clip; } else { m_Clips.Add(clip); m_Names.Add(newName); }
			if (states == null) return;
			AnimationState old = this[newName];
			if (old != null) states.Remove(old);
			states.Add(NewState(clip, newName));
		}
		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public IEnumerator GetEnumerator() { return States().ToArray().GetEnumerator(); }

		AnimationState Find(string name)
		{
			AnimationState s = this[name];
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}
		AnimationState NewState(AnimationClip c, string name)
		{
			return new AnimationState(c, name, m_WrapMode != WrapMode.Default ? m_WrapMode : c.wrapMode);
		}

		// The states, made from the serialized clips when first needed (a clone makes its own); the default clip
		// plays when the object wakes (on first use or frame once a scene builder is done) if playAutomatically.
		List<AnimationState> States()
		{
			if (states == null)
			{
				states = new List<AnimationState>();
				for (int i = 0; i < m_Clips.Count; i++) if (m_Clips[i] != null) states.Add(NewState(m_Clips[i], m_Names[i]));
				if (clip != null && !m_Names.Contains(clip.name)) { m_Clips.Add(clip); m_Names.Add(clip.name); states.Add(NewState(clip, clip.name)); }
			}
			Touch();
			return states;
		}
		void Touch()
		{
			if (destroyed || gameObject == null || Engine.IsBuilding) return;
			bool now = gameObject.activeInHierarchy;
			if (now == live) return;
			live = now;
			if (!now) { foreach (AnimationState s in states) s.Halt(); return; }
			if (playAutomatically && clip != null) Play(clip.name);
		}

		internal override void EngineUpdate()
		{
			List<AnimationState> all = States();
			if (!enabled) return;
			float dt = Time.deltaTime;
			foreach (AnimationState s in all.ToArray()) if (s.enabled) s.Advance(dt);
		}
	}
}

// Stand-in for Unity's AnimationState (UnityEngine): one clip's playback in an Animation: time, speed, weight,
// layer, wrap mode. The Animation component drives it over frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public sealed class AnimationState
	{
		internal float targetWeight;
		internal float fadeRate;
		internal bool stopWhenFaded;
		readonly List<Transform> mixingTransforms = new List<Transform>();

		public string name;
		public AnimationClip clip;
		public bool enabled;
		public float time;
		public float speed = 1f;
		public float weight;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode = AnimationBlendMode.Blend;

		internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
		{
			this.clip = clip; this.name = name; this.wrapMode = wrapMode;
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		public void AddMixingTransform(Transform mix) { AddMixingTransform(mix, true); }
		/// <summary>
		/// The recursive argument is ignored in this stub, unlike Unity, where recursive true also
		/// mixes in every child of mix; here only mix itself is recorded, once.
		/// </summary>
		public void AddMixingTransform(Transform mix, bool recursive) { if (!mixingTransforms.Contains(mix)) mixingTransforms.Add(mix); }

		internal void Halt() { enabled = false; time = 0f; weight = 0f; fadeRate = 0f; stopWhenFaded = false; }
		internal void FadeTo(float target, float seconds, bool stopAtZero)
		{
			targetWeight = target;
			stopWhenFaded = stopAtZero;
			if (seconds <= 0f || weight == target) { weight = target; fadeRate = 0f; if (stopAtZero && target <= 0f) Halt(); }
			else fadeRate = Mathf.Abs(target - weight) / seconds;
		}

		// One frame: time by speed, the weight fade, and the end of a Once clip.
		internal void Advance(float dt)
		{
			if (fadeRate > 0f)
			{
				weight = Mathf.MoveTowards(weight, targetWeight, fadeRate * dt);
				if (weight == targetWeight)
				{
					fadeRate = 0f;
					if (stopWhenFaded && weight <= 0f) { Halt(); return; }
				}
			}
			time += dt * speed;
			WrapMode mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
			if (mode == WrapMode.Once && ((speed >= 0f && time >= length) || (speed < 0f && time <= 0f))) Halt();
		}
	}
}

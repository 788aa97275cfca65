// Stand-in for Unity's legacy ParticleEmitter (UnityEngine): its settings, and a count of live particles: while
// `emit` is on it emits the mean of min/maxEmission per second, each particle living the mean of min/maxEnergy.
using System.Collections.Generic;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public float minSize = 0.1f, maxSize = 0.1f;
		public float minEnergy = 3f, maxEnergy = 3f;
		public float minEmission = 50f, maxEmission = 50f;
		public Vector3 worldVelocity, localVelocity, rndVelocity;
		public float angularVelocity, rndAngularVelocity;

		readonly List<float> lives = new List<float>();
		float owed;

		public void Emit(int count) { for (int i = 0; i < count; i++) lives.Add((minEnergy + maxEnergy) * 0.5f); }

		internal override void EngineUpdate()
		{
			float dt = Time.deltaTime;
			for (int i = lives.Count - 1; i >= 0; i--)
			{
				lives[i] -= dt;
				if (lives[i] <= 0f) lives.RemoveAt(i);
			}
			if (!emit) { owed = 0f; return; }
			owed += (minEmission + maxEmission) * 0.5f * dt;
			int n = Mathf.FloorToInt(owed);
			owed -= n;
			Emit(n);
		}
	}
}

// Stand-in for Unity's Animator (UnityEngine): holds the parameters the game sets (a trigger stays set until
// reset); there is no state machine to read them.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Animator : Behaviour
	{
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
		readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();

		public float speed = 1f;

		public void SetFloat(string name, float value) { floats[name] = value; }
		// Damped towards the value as Unity's damper does, over dampTime seconds.
		public void SetFloat(string name, float value, float dampTime, float deltaTime)
		{
			float current = GetFloat(name);
			floats[name] = dampTime <= 0f ? value : current + (value - current) * Mathf.Clamp01(deltaTime / dampTime);
		}
		public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInteger(string name, int value) { ints[name] = value; }
		public int GetInteger(string name) { int v; return ints.TryGetValue(name, out v) ? v : 0; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		public bool GetBool(string name) { bool v; return bools.TryGetValue(name, out v) && v; }
		public void SetTrigger(string name) { bools[name] = true; }
		public void SetLayerWeight(int layerIndex, float weight) { layerWeights[layerIndex] = weight; }
	}
}

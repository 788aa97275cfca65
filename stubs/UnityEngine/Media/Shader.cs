// Stand-in for Unity's Shader (UnityEngine): a named shader (Find always finds one) and the global shader values.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, Color> globalColors = new Dictionary<string, Color>();
		static readonly Dictionary<string, float> globalFloats = new Dictionary<string, float>();
		static Shader() { Engine.OnReset += () => { globalColors.Clear(); globalFloats.Clear(); }; }

		/// <summary>
		/// A name not yet seen makes and caches a new shader, unlike Unity, whose Shader.Find gives
		/// null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader s;
			if (!shaders.TryGetValue(name, out s)) { s = new Shader(); s.name = name; shaders[name] = s; }
			return s;
		}

		public static void SetGlobalColor(string propertyName, Color color) { globalColors[propertyName] = color; }
		public static void SetGlobalFloat(string propertyName, float value) { globalFloats[propertyName] = value; }
		public static Color GetGlobalColor(string propertyName) { Color c; return globalColors.TryGetValue(propertyName, out c) ? c : Color.clear; }
		public static float GetGlobalFloat(string propertyName) { float f; return globalFloats.TryGetValue(propertyName, out f) ? f : 0f; }
	}
}

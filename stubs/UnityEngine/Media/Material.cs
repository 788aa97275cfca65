// Stand-in for Unity's Material (UnityEngine): a shader and the named colours, floats and textures set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		[SerializeField] Shader m_Shader;
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		public Material(Shader shader) { m_Shader = shader; name = shader != null ? shader.name : ""; colors["_Color"] = Color.white; }
		public Material(Material source)
		{
			m_Shader = source.m_Shader;
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			floats = new Dictionary<string, float>(source.floats);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Shader shader { get { return m_Shader; } set { m_Shader = value; } }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture
		{
			get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
		// A property exists once it is set (a material made here has "_Color").
		public bool HasProperty(string propertyName)
		{
			return colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName) || textures.ContainsKey(propertyName);
		}
	}
}

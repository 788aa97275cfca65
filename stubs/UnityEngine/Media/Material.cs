// Stand-in for Unity's Material (UnityEngine): the named colours and textures set on it.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

		/// <summary>
		/// Only the shader's name is kept, as the material's name; Unity's Material keeps the
		/// shader itself as its shader property.
		/// </summary>
		public Material(Shader shader) { name = shader != null ? shader.name : ""; colors["_Color"] = Color.white; }
		public Material(Material source)
		{
			name = source.name;
			colors = new Dictionary<string, Color>(source.colors);
			textures = new Dictionary<string, Texture>(source.textures);
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture
		{
			get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; }
			set { SetTexture("_MainTex", value); }
		}

		public Color GetColor(string propertyName) { Color c; return colors.TryGetValue(propertyName, out c) ? c : Color.clear; }
		public void SetColor(string propertyName, Color color) { colors[propertyName] = color; }
		public void SetTexture(string propertyName, Texture texture) { textures[propertyName] = texture; }
	}
}

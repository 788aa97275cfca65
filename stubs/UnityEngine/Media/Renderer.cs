// Stand-in for Unity's Renderer and MeshRenderer (UnityEngine): what would be drawn with which materials; nothing
// is drawn. `material` gives this renderer its own copies ("(Instance)") of the shared materials, as Unity does.
// As in Unity, the scripts on a renderer's object get OnBecameVisible / OnBecameInvisible (disabled ones too) when an
// enabled camera starts or stops seeing it: here, when its position enters or leaves a camera's view.
namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] Material[] m_Materials = new Material[0];
		bool instanced;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

		public Material sharedMaterial
		{
			get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
			set
			{
				if (m_Materials.Length == 0) m_Materials = new Material[1];
				m_Materials[0] = value;
			}
		}
		public Material[] sharedMaterials
		{
			get { return (Material[])m_Materials.Clone(); }
			set { m_Materials = value != null ? (Material[])value.Clone() : new Material[0]; instanced = false; }
		}
		// With no material assigned, a default one is made, so scripts can always tint their renderer.
		public Material material
		{
			get
			{
				if (m_Materials.Length == 0) { m_Materials = new Material[] { new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" } }; }
				Instance();
				return m_Materials[0];
			}
			set { sharedMaterial = value; }
		}

		bool visible;
		static int camerasFrame = -1;
		static readonly System.Collections.Generic.List<Camera> cameras = new System.Collections.Generic.List<Camera>();
		static Renderer() { Engine.OnReset += () => { camerasFrame = -1; cameras.Clear(); }; }

		internal override void EngineUpdate()
		{
			bool seen = m_Enabled && Seen();
			if (seen == visible) return;
			visible = seen;
			Engine.Send(gameObject, seen ? "OnBecameVisible" : "OnBecameInvisible", null, false);
		}

		bool Seen()
		{
			if (camerasFrame != Time.frameCount)
			{
				camerasFrame = Time.frameCount;
				cameras.Clear();
				foreach (Object o in Engine.FindAll(typeof(Camera))) if (((Camera)o).enabled) cameras.Add((Camera)o);
			}
			foreach (Camera c in cameras)
			{
				if ((c.cullingMask & (1 << gameObject.layer)) == 0) continue;
				Vector3 v = c.WorldToViewportPoint(transform.position);
				if (v.z >= c.nearClipPlane && v.z <= c.farClipPlane && v.x >= 0f && v.x <= 1f && v.y >= 0f && v.y <= 1f) return true;
			}
			return false;
		}

		void Instance()
		{
			if (instanced) return;
			instanced = true;
			for (int i = 0; i < m_Materials.Length; i++)
				if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
		}
	}

	public class MeshRenderer : Renderer { }
}

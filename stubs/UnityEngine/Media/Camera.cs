// Stand-in for Unity's Camera (UnityEngine): its settings and the perspective/orthographic maths between world,
// viewport (0..1 from the bottom left) and screen pixels. Left-handed: it looks along transform.forward, z is the
// distance along it. Nothing is rendered.
namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public int cullingMask = -1;
		public bool orthographic;
		public float orthographicSize = 5f;
		[SerializeField] Rect m_Rect = new Rect(0f, 0f, 1f, 1f);

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				foreach (Object o in Engine.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.CompareTag("MainCamera")) return c;
				}
				return null;
			}
		}

		public Rect rect { get { return m_Rect; } set { m_Rect = value; } }
		public Rect pixelRect
		{
			get
			{
				float w = Screen.width, h = Screen.height;
				return new Rect(m_Rect.x * w, m_Rect.y * h, m_Rect.width * w, m_Rect.height * h);
			}
			set
			{
				float w = Screen.width, h = Screen.height;
				m_Rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}
		public float aspect
		{
			get { Rect p = pixelRect; return p.height > 0f ? p.width / p.height : 1f; }
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = orthographic ? orthographicSize : local.z * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return new Vector3(0.5f + local.x / (2f * halfHeight * aspect), 0.5f + local.y / (2f * halfHeight), local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect p = pixelRect;
			return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z);
		}
		// A ray from the near plane through the screen point (pixels).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Rect p = pixelRect;
			float vx = (position.x - p.x) / p.width, vy = (position.y - p.y) / p.height;
			Vector3 dir, origin;
			if (orthographic)
			{
				origin = new Vector3((vx - 0.5f) * 2f * orthographicSize * aspect, (vy - 0.5f) * 2f * orthographicSize, nearClipPlane);
				dir = Vector3.forward;
			}
			else
			{
				float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				dir = new Vector3((vx - 0.5f) * 2f * h * aspect, (vy - 0.5f) * 2f * h, 1f);
				origin = dir * nearClipPlane;
			}
			Quaternion rot = transform.rotation;
			return new Ray(transform.position + rot * origin, rot * dir);
		}
	}
}

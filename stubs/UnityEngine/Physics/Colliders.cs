// Stand-in for Unity's Collider, BoxCollider, SphereCollider and CapsuleCollider (UnityEngine): plain shapes
// placed by their transform, that raycasts hit, that block rigidbodies and controllers, or that are triggers.
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		public bool isTrigger;

		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }
		public Bounds bounds
		{
			get
			{
				Shape s;
				return TryShape(out s) ? s.bounds : new Bounds(transform.position, Vector3.zero);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, position));
		}

		internal bool live { get { return !destroyed && m_Enabled && gameObject.activeInHierarchy; } }
		internal bool TryShape(out Shape shape) { shape = GetShape(); return HasShape; }
		internal virtual bool HasShape { get { return true; } }
		internal virtual Shape GetShape() { return Shape.Round(transform.position, transform.position, 0f); }

		internal static float MaxAbs(float a, float b) { return Math.Max(Math.Abs(a), Math.Abs(b)); }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;

		internal override Shape GetShape()
		{
			Vector3 half = Shape.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
			return Shape.Box(transform.TransformPoint(center), transform.rotation, half);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;

		internal override Shape GetShape()
		{
			Vector3 s = transform.lossyScale;
			Vector3 c = transform.TransformPoint(center);
			return Shape.Round(c, c, radius * MaxAbs(MaxAbs(s.x, s.y), s.z));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;

		internal override Shape GetShape()
		{
			Vector3 s = transform.lossyScale;
			Vector3 axis = Vector3.zero;
			axis[direction] = 1f;
			float r = radius * MaxAbs(s[(direction + 1) % 3], s[(direction + 2) % 3]);
			float h = Math.Max(height * Math.Abs(s[direction]), 2f * r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 up = transform.rotation * axis * (h * 0.5f - r);
			return Shape.Round(c - up, c + up, r);
		}
	}
}

// Stand-in for Unity's CharacterController, ControllerColliderHit and CollisionFlags (UnityEngine): an upright
// capsule that Move slides along solid colliders, up steps no higher than stepOffset and slopes no steeper than
// slopeLimit, standing on the ground it meets; it tells its scripts what it touched through OnControllerColliderHit.
// As Unity's (PhysX) controller, a Move goes up, then sideways, then down, and each hit carries the direction of
// the part that met it: walking into a box while pushed down onto the ground meets the box moving sideways.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		const float Piece = 0.1f;

		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;

		bool grounded;
		Vector3 moved;
		CollisionFlags flags;
		bool collide = true;

		public bool isGrounded { get { return grounded; } }
		public Vector3 velocity { get { return moved; } }
		public bool detectCollisions { get { return collide; } set { collide = value; } }

		internal override Shape GetShape()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * MaxAbs(s.x, s.z);
			float h = Math.Max(height * Math.Abs(s.y), 2f * r);
			Vector3 c = transform.TransformPoint(center);
			Vector3 up = Vector3.up * (h * 0.5f - r);
			return Shape.Round(c - up, c + up, r);
		}

		// One Move: the shape at the start, the solid colliders near the way, and the hits on the way.
		sealed class Way
		{
			internal Shape start;
			internal readonly List<Collider> obstacles = new List<Collider>();
			internal readonly List<Shape> shapes = new List<Shape>();
			internal readonly List<ControllerColliderHit> hits = new List<ControllerColliderHit>();
			internal CollisionFlags flags;
			internal float travelled;
		}

		public CollisionFlags Move(Vector3 motion)
		{
			if (!live) return CollisionFlags.None;
			Way w = new Way { start = GetShape() };
			Bounds reach = w.start.bounds;
			reach.Expand(Shape.Abs(motion) * 2f + Vector3.one * (stepOffset * 2f + 0.2f));
			foreach (Collider c in Physics.Obstacles(reach, c => c != this && !c.transform.IsChildOf(transform) && !Physics.Ignores(this, c)))
			{
				w.obstacles.Add(c);
				w.shapes.Add(c.GetShape());
			}

			// Out of what it was pushed into a little; what it is deep inside does not hold it.
			Vector3 off = Vector3.zero;
			for (int i = 0; i < w.obstacles.Count; i++)
			{
				Vector3 n, p;
				float sep = Geometry.Separation(w.start.Moved(off), w.shapes[i], out n, out p);
				if (sep < -Physics.Skin && sep > -w.start.radius) off += n * -sep;
			}
			for (int i = w.obstacles.Count - 1; i >= 0; i--)
			{
				Vector3 n, p;
				if (Geometry.Separation(w.start.Moved(off), w.shapes[i], out n, out p) < -Physics.Skin) { w.obstacles.RemoveAt(i); w.shapes.RemoveAt(i); }
			}

			bool canStep = grounded || motion.y <= 0f;
			if (motion.y > 0f) Sweep(w, ref off, new Vector3(0f, motion.y, 0f), false);
			Vector3 remaining = new Vector3(motion.x, 0f, motion.z);
			for (int i = 0; i < 3 && remaining.sqrMagnitude > 1e-12f; i++)
			{
				Vector3 before = off;
				Vector3 n;
				if (!Sweep(w, ref off, remaining, canStep, out n)) break;
				Vector3 left = remaining - (off - before);
				Vector3 nh = new Vector3(n.x, 0f, n.z);
				if (nh.sqrMagnitude < 1e-8f) break;
				nh.Normalize();
				remaining = left - nh * Vector3.Dot(left, nh);
				remaining.y = 0f;
			}
			if (motion.y <= 0f) Sweep(w, ref off, new Vector3(0f, motion.y, 0f), false);

			transform.position += off;
			moved = Time.deltaTime > 0f ? off / Time.deltaTime : Vector3.zero;
			flags = w.flags;
			grounded = (flags & CollisionFlags.Below) != 0;
			List<ControllerColliderHit> told = new List<ControllerColliderHit>();
			foreach (ControllerColliderHit hit in w.hits)
			{
				if (told.Exists(h => h.collider == hit.collider && Vector3.Dot(h.normal, hit.normal) > 0.999f)) continue;
				told.Add(hit);
				Engine.Send(gameObject, "OnControllerColliderHit", hit, true);
			}
			return flags;
		}

		bool Sweep(Way w, ref Vector3 off, Vector3 delta, bool canStep)
		{
			Vector3 n;
			return Sweep(w, ref off, delta, canStep, out n);
		}

		// Moves by delta piece by piece; at the first piece it can neither take nor step up, moves as far as it can,
		// notes the hit and gives its normal.
		bool Sweep(Way w, ref Vector3 off, Vector3 delta, bool canStep, out Vector3 normal)
		{
			normal = Vector3.zero;
			if (delta.sqrMagnitude < 1e-14f) return false;
			float length = delta.magnitude;
			int pieces = Math.Max(1, (int)Math.Ceiling(length / Math.Min(Piece, Math.Max(w.start.radius * 0.5f, 0.01f))));
			Vector3 piece = delta / pieces;
			for (int i = 0; i < pieces; i++)
			{
				if (Free(w, off + piece)) { off += piece; w.travelled += piece.magnitude; continue; }
				if (canStep && StepUp(w, ref off, piece)) { w.travelled += piece.magnitude; continue; }
				float lo = 0f, hi = 1f;
				for (int k = 0; k < 14; k++)
				{
					float mid = (lo + hi) * 0.5f;
					if (Free(w, off + piece * mid)) lo = mid; else hi = mid;
				}
				int worst = -1; float least = float.MaxValue;
				for (int k = 0; k < w.shapes.Count; k++)
				{
					Vector3 nk, pk;
					float sep = Geometry.Separation(w.start.Moved(off + piece), w.shapes[k], out nk, out pk);
					if (sep < least) { least = sep; worst = k; }
				}
				off += piece * lo;
				w.travelled += piece.magnitude * lo;
				normal = Hit(w, off, worst, delta / length);
				return true;
			}
			return false;
		}

		bool StepUp(Way w, ref Vector3 off, Vector3 piece)
		{
			if (stepOffset <= 0f) return false;
			Vector3 up = Vector3.up * stepOffset;
			if (!Free(w, off + up) || !Free(w, off + up + piece)) return false;
			Vector3 to = off + up + piece;
			int pieces = Math.Max(1, (int)Math.Ceiling(stepOffset / Piece));
			Vector3 down = -up / pieces;
			for (int i = 0; i < pieces; i++)
			{
				if (Free(w, to + down)) { to += down; continue; }
				float lo = 0f, hi = 1f;
				for (int k = 0; k < 14; k++)
				{
					float mid = (lo + hi) * 0.5f;
					if (Free(w, to + down * mid)) lo = mid; else hi = mid;
				}
				to += down * lo;
				int ground = -1; float least = float.MaxValue;
				Vector3 n = Vector3.up;
				for (int k = 0; k < w.shapes.Count; k++)
				{
					Vector3 nk, pk;
					float sep = Geometry.Separation(w.start.Moved(to), w.shapes[k], out nk, out pk);
					if (sep < least) { least = sep; ground = k; n = nk; }
				}
				if (to.y - off.y > 1e-4f && Vector3.Angle(n, Vector3.up) > slopeLimit + 0.5f) return false;
				Hit(w, to, ground, Vector3.down);
				break;
			}
			off = to;
			return true;
		}

		bool Free(Way w, Vector3 off)
		{
			Shape s = w.start.Moved(off);
			for (int i = 0; i < w.shapes.Count; i++)
			{
				Vector3 n, p;
				if (Geometry.Separation(s, w.shapes[i], out n, out p) < -Physics.Skin) return false;
			}
			return true;
		}

		// Notes a touch of obstacle k at offset off, met moving in direction: Below when it touches the lower end,
		// Above the upper, else Sides.
		Vector3 Hit(Way w, Vector3 off, int k, Vector3 direction)
		{
			if (k < 0) return Vector3.zero;
			Shape s = w.start.Moved(off);
			Vector3 n, p;
			Geometry.Separation(s, w.shapes[k], out n, out p);
			Vector3 bottom = s.a.y <= s.b.y ? s.a : s.b, top = s.a.y <= s.b.y ? s.b : s.a;
			if (p.y <= bottom.y + 1e-4f && n.y > 0.01f) w.flags |= CollisionFlags.Below;
			else if (p.y >= top.y - 1e-4f && n.y < -0.01f) w.flags |= CollisionFlags.Above;
			else w.flags |= CollisionFlags.Sides;
			w.hits.Add(new ControllerColliderHit
			{
				m_Controller = this, m_Collider = w.obstacles[k], m_Point = p, m_Normal = n,
				m_MoveDirection = direction, m_MoveLength = w.travelled
			});
			return n;
		}
	}

	public class ControllerColliderHit
	{
		internal CharacterController m_Controller;
		internal Collider m_Collider;
		internal Vector3 m_Point, m_Normal, m_MoveDirection;
		internal float m_MoveLength;

		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider.attachedRigidbody; } }
		public GameObject gameObject { get { return m_Collider.gameObject; } }
		public Vector3 normal { get { return m_Normal; } }
		public Vector3 moveDirection { get { return m_MoveDirection; } }
	}
}

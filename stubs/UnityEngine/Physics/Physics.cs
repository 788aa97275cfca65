// Stand-in for Unity's Physics and RaycastHit (UnityEngine): ray, line and sphere queries over the colliders of
// active objects, IgnoreCollision, and the physics step the frame loop runs once per frame: wheels, rigidbodies,
// then OnCollision* and OnTrigger* messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;

		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				Rigidbody r = rigidbody;
				return r != null ? r.transform : m_Collider != null ? m_Collider.transform : null;
			}
		}
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		// How far solid shapes may sink into each other before they count as blocked.
		internal const float Skin = 0.001f;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<long> ignored = new HashSet<long>();
		static readonly Dictionary<long, Pair> triggers = new Dictionary<long, Pair>();
		static readonly Dictionary<long, Pair> collisions = new Dictionary<long, Pair>();

		sealed class Pair { internal Collider a, b; internal Contact contact; }
		internal sealed class Contact
		{
			internal Collider self, other;
			internal Vector3 point, normal, relativeVelocity;
			internal Contact(Collider self, Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
			{
				this.self = self; this.other = other; this.point = point; this.normal = normal; this.relativeVelocity = relativeVelocity;
			}
		}

		static Physics() { Engine.OnReset += () => { ignored.Clear(); triggers.Clear(); collisions.Clear(); gravity = new Vector3(0f, -9.81f, 0f); }; }

		static long Key(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		// ---- queries ----
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Cast(origin, direction, distance, layerMask, out h); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(origin, direction, distance, layerMask, out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Cast(ray.origin, ray.direction, float.PositiveInfinity, DefaultRaycastLayers, out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Cast(ray.origin, ray.direction, distance, DefaultRaycastLayers, out hitInfo); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Cast(ray.origin, ray.direction, distance, layerMask, out hitInfo); }

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance) { return CastAll(origin, direction, distance, DefaultRaycastLayers).ToArray(); }
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask) { return CastAll(origin, direction, distance, layerMask).ToArray(); }

		public static bool Linecast(Vector3 start, Vector3 end) { RaycastHit h; return Linecast(start, end, out h, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { RaycastHit h; return Linecast(start, end, out h, layerMask); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) { return Linecast(start, end, out hitInfo, DefaultRaycastLayers); }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask)
		{
			Vector3 d = end - start;
			return Cast(start, d, d.magnitude, layerMask, out hitInfo);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			Shape ball = Shape.Round(position, position, radius);
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
			{
				Shape s = c.GetShape();
				if (InMask(c, layerMask) && ball.bounds.Intersects(s.bounds) && Geometry.Overlap(s, ball)) found.Add(c);
			}
			return found.ToArray();
		}

		const int AllLayersMask = ~0;

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) ignored.Add(Key(collider1, collider2));
			else ignored.Remove(Key(collider1, collider2));
		}
		internal static bool Ignores(Collider a, Collider b) { return ignored.Count > 0 && ignored.Contains(Key(a, b)); }
		internal static bool Ignores(List<Collider> own, Collider b)
		{
			if (ignored.Count == 0) return false;
			foreach (Collider a in own) if (ignored.Contains(Key(a, b))) return true;
			return false;
		}

		static bool InMask(Collider c, int layerMask) { return ((1 << c.gameObject.layer) & layerMask) != 0; }

		// Enabled colliders with a shape, on active objects, in the scene's order.
		internal static List<Collider> Colliders()
		{
			List<Collider> found = new List<Collider>();
			foreach (Object o in Engine.FindAll(typeof(Collider)))
			{
				Collider c = (Collider)o;
				if (c.live && c.HasShape) found.Add(c);
			}
			return found;
		}

		// Solid colliders within reach that the filter lets through: what a moving body or controller stops at.
		internal static List<Collider> Obstacles(Bounds reach, Predicate<Collider> accept)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders())
				if (!c.isTrigger && reach.Intersects(c.GetShape().bounds) && accept(c) && Detected(c)) found.Add(c);
			return found;
		}
		// A controller or rigidbody with detectCollisions off neither blocks nor touches triggers (raycasts still hit it).
		static bool Detected(Collider c)
		{
			if (c is CharacterController cc && !cc.detectCollisions) return false;
			Rigidbody r = c.attachedRigidbody;
			return r == null || r.detectCollisions;
		}

		static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude < 1e-12f) return hits;
			Vector3 dir = direction.normalized;
			foreach (Collider c in Colliders())
			{
				if (!InMask(c, layerMask)) continue;
				float dist; Vector3 normal;
				if (Geometry.Raycast(c.GetShape(), origin, dir, maxDistance, out dist, out normal))
					hits.Add(new RaycastHit { m_Collider = c, point = origin + dir * dist, normal = normal, distance = dist });
			}
			// Hits come back sorted nearest first, an order Unity's RaycastAll does not promise.
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}
		static bool Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, out RaycastHit hit)
		{
			List<RaycastHit> hits = CastAll(origin, direction, maxDistance, layerMask);
			hit = hits.Count > 0 ? hits[0] : new RaycastHit();
			return hits.Count > 0;
		}

		// ---- the step ----
		internal static void Simulate()
		{
			// The step runs once a frame with the frame's deltaTime, where Unity steps at
			// Time.fixedDeltaTime, as many times as the frame needs.
			float dt = Time.deltaTime;
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Object o in Engine.FindAll(typeof(Rigidbody))) bodies.Add((Rigidbody)o);
			foreach (Object o in Engine.FindAll(typeof(WheelCollider))) ((WheelCollider)o).Step(dt);
			List<Contact> contacts = new List<Contact>();
			foreach (Rigidbody r in bodies) if (!r.destroyed) r.Step(dt, contacts);
			Collide(contacts);
			Trigger();
		}

		static void Collide(List<Contact> contacts)
		{
			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			foreach (Contact c in contacts)
			{
				long key = Key(c.self, c.other);
				if (!now.ContainsKey(key)) now[key] = new Pair { a = c.self, b = c.other, contact = c };
			}
			List<KeyValuePair<string, Pair>> messages = new List<KeyValuePair<string, Pair>>();
			foreach (KeyValuePair<long, Pair> p in collisions)
				if (!now.ContainsKey(p.Key)) messages.Add(new KeyValuePair<string, Pair>("OnCollisionExit", p.Value));
			foreach (KeyValuePair<long, Pair> p in now)
				messages.Add(new KeyValuePair<string, Pair>(collisions.ContainsKey(p.Key) ? "OnCollisionStay" : "OnCollisionEnter", p.Value));
			collisions.Clear();
			foreach (KeyValuePair<long, Pair> p in now) collisions[p.Key] = p.Value;
			foreach (KeyValuePair<string, Pair> m in messages)
			{
				Contact c = m.Value.contact;
				Tell(c.self, m.Key, Report(c.other, c.point, c.normal, c.relativeVelocity));
				Tell(c.other, m.Key, Report(c.self, c.point, -c.normal, c.relativeVelocity));
			}
		}

		static Collision Report(Collider other, Vector3 point, Vector3 normal, Vector3 relativeVelocity)
		{
			ContactPoint cp = new ContactPoint { m_Point = point, m_Normal = normal };
			// Each Collision carries a single contact point, where Unity lists every point of the
			// contact.
			return new Collision { m_Collider = other, m_RelativeVelocity = relativeVelocity, m_Contacts = new ContactPoint[] { cp } };
		}

		// A message goes to the collider's object and, when that is another, to its rigidbody's object.
		static void Tell(Collider c, string message, object value)
		{
			Engine.Send(c.gameObject, message, value, true);
			Rigidbody r = c.attachedRigidbody;
			if (r != null && r.gameObject != c.gameObject) Engine.Send(r.gameObject, message, value, true);
		}

		static bool HasBody(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

		static void Trigger()
		{
			List<Collider> all = Colliders().FindAll(Detected);
			int n = all.Count;
			Shape[] shapes = new Shape[n];
			Bounds[] bounds = new Bounds[n];
			bool[] body = new bool[n];
			for (int i = 0; i < n; i++) { shapes[i] = all[i].GetShape(); bounds[i] = shapes[i].bounds; body[i] = HasBody(all[i]); }

			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++)
				{
					Collider a = all[i], b = all[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (!body[i] && !body[j]) continue;
					if (a.gameObject == b.gameObject || !bounds[i].Intersects(bounds[j]) || Ignores(a, b)) continue;
					Rigidbody ra = a.attachedRigidbody;
					if (ra != null && ra == b.attachedRigidbody) continue;
					if (Geometry.Overlap(shapes[i], shapes[j])) now[Key(a, b)] = new Pair { a = a, b = b };
				}

			List<KeyValuePair<string, Pair>> messages = new List<KeyValuePair<string, Pair>>();
			foreach (KeyValuePair<long, Pair> p in triggers)
				if (!now.ContainsKey(p.Key)) messages.Add(new KeyValuePair<string, Pair>("OnTriggerExit", p.Value));
			foreach (KeyValuePair<long, Pair> p in now)
				messages.Add(new KeyValuePair<string, Pair>(triggers.ContainsKey(p.Key) ? "OnTriggerStay" : "OnTriggerEnter", p.Value));
			triggers.Clear();
			foreach (KeyValuePair<long, Pair> p in now) triggers[p.Key] = p.Value;
			foreach (KeyValuePair<string, Pair> m in messages)
			{
				Tell(m.Value.a, m.Key, m.Value.b);
				Tell(m.Value.b, m.Key, m.Value.a);
			}
		}
	}
}

// Stand-in for Unity's Rigidbody, ForceMode, Collision and ContactPoint (UnityEngine): a body that gravity,
// drag and forces move each physics step, stopping (without bouncing) at solid colliders, and the contact
// it reports in OnCollisionEnter/Stay/Exit.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Unity's VelocityChange (2) has no member here; a value cast to it, or any other unlisted
	/// value, falls to the default branches of AddForce and AddTorque, which add it straight to the
	/// velocity as VelocityChange does.
	/// </summary>
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1 }

	public class Rigidbody : Component
	{
		const float Friction = 0.6f;

		public float mass = 1f;
		public float drag = 0f;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;

		Vector3 linear, angular, force, torque;
		Vector3 centerOfMassLocal;
		bool centerOfMassSet;
		float maxAngular = 7f;
		bool collide = true;
		// Asleep: at rest on the ground for a while, it skips its steps and keeps reporting its contacts,
		// until something moves it, it or what it rests on.
		int restSteps;
		List<Physics.Contact> rest;
		List<Vector3> restAt;

		public Vector3 velocity { get { return linear; } set { linear = value; } }
		public Vector3 angularVelocity { get { return angular; } set { angular = value; } }
		public float maxAngularVelocity { get { return maxAngular; } set { maxAngular = value; } }
		public bool detectCollisions { get { return collide; } set { collide = value; } }
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Vector3 centerOfMass
		{
			// When unset, this is the centre of the bounds around the body's colliders, not the
			// volume-weighted centre of those colliders that Unity computes.
			get { return centerOfMassSet ? centerOfMassLocal : transform.InverseTransformPoint(OwnBounds().center); }
			set { centerOfMassLocal = value; centerOfMassSet = true; }
		}
		internal Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForce(Vector3 f, ForceMode mode)
		{
			switch (mode)
			{
				case ForceMode.Force: force += f / mass; break;
				case ForceMode.Acceleration: force += f; break;
				case ForceMode.Impulse: linear += f / mass; break;
				default: linear += f; break;
			}
		}
		public void AddRelativeTorque(float x, float y, float z) { AddTorque(transform.TransformDirection(new Vector3(x, y, z)), ForceMode.Force); }
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			switch (mode)
			{
				// Torque is divided by mass rather than by an inertia tensor as in Unity, so a
				// body's shape and size don't change how fast it spins.
				case ForceMode.Force: torque += t / mass; break;
				case ForceMode.Acceleration: torque += t; break;
				case ForceMode.Impulse: angular += t / mass; break;
				default: angular += t; break;
			}
		}
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
			Vector3 d = worldCenterOfMass - from;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float scale = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			AddForce((dist > 1e-6f ? d / dist : Vector3.up) * explosionForce * scale, ForceMode.Force);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return linear + Vector3.Cross(angular, worldPoint - worldCenterOfMass); }

		Bounds OwnBounds()
		{
			List<Collider> own = OwnColliders(false);
			if (own.Count == 0) return new Bounds(transform.position, Vector3.zero);
			Bounds b = own[0].bounds;
			foreach (Collider c in own) b.Encapsulate(c.bounds);
			return b;
		}
		internal List<Collider> OwnColliders(bool solidOnly)
		{
			List<Collider> own = new List<Collider>();
			foreach (Collider c in GetComponentsInChildren<Collider>())
				if (c.live && c.HasShape && (!solidOnly || !c.isTrigger) && c.attachedRigidbody == this) own.Add(c);
			return own;
		}

		// One physics step: forces and gravity into velocity, velocity into motion that stops at solid colliders.
		internal void Step(float dt, List<Physics.Contact> contacts)
		{
			if (rest != null && Asleep())
			{
				foreach (Physics.Contact c in rest) contacts.Add(new Physics.Contact(c.self, c.other, c.point, c.normal, Vector3.zero));
				return;
			}
			rest = null;
			Vector3 f = force, tq = torque, before = linear;
			force = Vector3.zero; torque = Vector3.zero;
			if (isKinematic) return;
			if (useGravity) linear += Physics.gravity * dt;
			linear += f * dt;
			linear *= Mathf.Clamp01(1f - drag * dt);
			if (freezeRotation) angular = Vector3.zero;
			else
			{
				angular += tq * dt;
				angular *= Mathf.Clamp01(1f - angularDrag * dt);
				angular = Vector3.ClampMagnitude(angular, maxAngular);
			}

			if (linear == Vector3.zero && angular == Vector3.zero) return;
			List<Collider> own = OwnColliders(true);
			if (own.Count == 0 || !collide)
			{
				transform.position += linear * dt;
				Turn(dt, own, null);
				return;
			}
			Vector3 move = linear * dt;
			Bounds reach = OwnBounds();
			reach.Expand(Shape.Abs(move) * 2f + Vector3.one * 0.1f);
			List<Collider> obstacles = Physics.Obstacles(reach, c => c.attachedRigidbody != this && !Physics.Ignores(own, c));
			// Out of what it was pushed into a little; what it is deep inside does not hold it: it falls out of it.
			foreach (Collider o in obstacles)
				foreach (Collider c in own)
				{
					Vector3 n, p;
					float sep = Geometry.Separation(c.GetShape(), o.GetShape(), out n, out p);
					if (sep < -Physics.Skin && sep > -0.1f) transform.position += n * -sep;
				}
			obstacles.RemoveAll(o => Blocker(own, o, Vector3.zero) < -Physics.Skin);

			bool grounded = false;
			int first = contacts.Count;
			foreach (int axis in new int[] { 1, 0, 2 })
			{
				if (Math.Abs(move[axis]) < 1e-9f) continue;
				Vector3 step = Vector3.zero;
				step[axis] = move[axis];
				Collider hitOwn, hitOther;
				if (!Sweep(own, obstacles, step, out hitOwn, out hitOther)) continue;
				Vector3 n, p;
				Geometry.Separation(hitOwn.GetShape(), hitOther.GetShape(), out n, out p);
				if (axis == 1 && move.y < 0f) grounded = true;
				// A blocked world axis loses its velocity component, where Unity resolves the
				// contact along its normal.
				linear[axis] = 0f;
				Rigidbody other = hitOther.attachedRigidbody;
				contacts.Add(new Physics.Contact(hitOwn, hitOther, p, n, before - (other != null ? other.linear : Vector3.zero)));
			}
			if (grounded)
			{
				Vector3 flat = new Vector3(linear.x, 0f, linear.z);
				// Ground friction always takes 0.6 times gravity's pull off the sideways speed,
				// whatever the colliders' materials, where Unity combines their PhysicMaterial
				// frictions.
				float speed = flat.magnitude, slow = Friction * Physics.gravity.magnitude * dt;
				flat = speed <= slow ? Vector3.zero : flat * ((speed - slow) / speed);
				linear.x = flat.x; linear.z = flat.z;
			}
			// Spin comes only from torque and angularVelocity, never from contacts, and a turn
			// that would sink the body into an obstacle is undone and its spin is zeroed; in
			// Unity, contacts make bodies tumble.
			Turn(dt, own, obstacles);
			restSteps = grounded && linear == Vector3.zero && angular == Vector3.zero ? restSteps + 1 : 0;
			// The body sleeps after ten grounded steps at rest, where Unity puts it to sleep once
			// its kinetic energy stays below sleepThreshold.
			if (restSteps >= 10)
			{
				rest = contacts.GetRange(first, contacts.Count - first);
				restAt = new List<Vector3> { transform.position, transform.rotation * Vector3.forward, transform.rotation * Vector3.up };
				foreach (Physics.Contact c in rest) restAt.Add(c.other.transform.position);
			}
		}

		bool Asleep()
		{
			if (force != Vector3.zero || torque != Vector3.zero || linear != Vector3.zero || angular != Vector3.zero || isKinematic) return false;
			if (transform.position != restAt[0] || transform.rotation * Vector3.forward != restAt[1] || transform.rotation * Vector3.up != restAt[2]) return false;
			for (int i = 0; i < rest.Count; i++)
				if (!rest[i].self.live || !rest[i].other.live || rest[i].other.transform.position != restAt[3 + i]) return false;
			return true;
		}

		void Turn(float dt, List<Collider> own, List<Collider> obstacles)
		{
			if (angular.sqrMagnitude < 1e-12f) return;
			Quaternion old = transform.rotation;
			transform.rotation = Quaternion.AngleAxis(angular.magnitude * dt * Mathf.Rad2Deg, angular.normalized) * old;
			if (obstacles != null)
				foreach (Collider o in obstacles)
					if (Blocker(own, o, Vector3.zero) < -Physics.Skin) { transform.rotation = old; angular = Vector3.zero; return; }
		}

		// Moves by step in pieces no longer than a tenth of a metre; at the first blocked piece, moves as far as it
		// can and says what blocked it.
		bool Sweep(List<Collider> own, List<Collider> obstacles, Vector3 step, out Collider hitOwn, out Collider hitOther)
		{
			hitOwn = hitOther = null;
			int pieces = Math.Max(1, (int)Math.Ceiling(step.magnitude / 0.1f));
			Vector3 piece = step / pieces;
			for (int i = 0; i < pieces; i++)
			{
				if (Free(own, obstacles, piece)) { transform.position += piece; continue; }
				float lo = 0f, hi = 1f;
				for (int k = 0; k < 14; k++)
				{
					float mid = (lo + hi) * 0.5f;
					if (Free(own, obstacles, piece * mid)) lo = mid; else hi = mid;
				}
				float worst = float.MaxValue;
				foreach (Collider o in obstacles)
					foreach (Collider c in own)
					{
						Vector3 n, p;
						float sep = Geometry.Separation(c.GetShape().Moved(piece), o.GetShape(), out n, out p);
						if (sep < worst) { worst = sep; hitOwn = c; hitOther = o; }
					}
				transform.position += piece * lo;
				return true;
			}
			return false;
		}
		static bool Free(List<Collider> own, List<Collider> obstacles, Vector3 offset)
		{
			foreach (Collider o in obstacles) if (Blocker(own, o, offset) < -Physics.Skin) return false;
			return true;
		}
		static float Blocker(List<Collider> own, Collider o, Vector3 offset)
		{
			float worst = float.MaxValue;
			Shape os = o.GetShape();
			foreach (Collider c in own)
			{
				Vector3 n, p;
				worst = Math.Min(worst, Geometry.Separation(c.GetShape().Moved(offset), os, out n, out p));
			}
			return worst;
		}
	}

	public struct ContactPoint
	{
		internal Vector3 m_Point, m_Normal;

		public Vector3 point { get { return m_Point; } }
		public Vector3 normal { get { return m_Normal; } }
	}

	public class Collision
	{
		internal Collider m_Collider;
		internal Vector3 m_RelativeVelocity;
		internal ContactPoint[] m_Contacts;

		public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform { get { Rigidbody r = rigidbody; return r != null ? r.transform : m_Collider != null ? m_Collider.transform : null; } }
		public ContactPoint[] contacts { get { return m_Contacts; } }
		public Vector3 relativeVelocity { get { return m_RelativeVelocity; } }
	}
}

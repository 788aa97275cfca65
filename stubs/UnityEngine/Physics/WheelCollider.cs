// Stand-in for Unity's WheelCollider, WheelHit, JointSpring and WheelFrictionCurve (UnityEngine): a wheel that
// finds the ground with a ray down its suspension, holds its rigidbody up there, and on the ground drives it
// (motorTorque / radius), brakes it, steers it and keeps it from sliding sideways; rpm follows its speed.
using System;

namespace UnityEngine
{
	public struct JointSpring
	{
		public float spring;
		public float damper;
	}

	public struct WheelFrictionCurve
	{
		public float stiffness;
	}

	public struct WheelHit
	{
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;
	}

	public class WheelCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float suspensionDistance = 0.1f;
		public float mass = 1f;
		public JointSpring suspensionSpring = new JointSpring { spring = 1f, damper = 0f };
		public WheelFrictionCurve forwardFriction = new WheelFrictionCurve { stiffness = 1f };
		public WheelFrictionCurve sidewaysFriction = new WheelFrictionCurve { stiffness = 1f };

		public float motorTorque { get; set; }
		public float brakeTorque { get; set; }
		public float steerAngle { get; set; }
		public float rpm { get; private set; }

		internal override bool HasShape { get { return false; } }

		public bool GetGroundHit(out WheelHit hit)
		{
			RaycastHit ray;
			hit = new WheelHit();
			if (!live || !Ground(out ray)) return false;
			hit.point = ray.point; hit.normal = ray.normal; hit.collider = ray.collider;
			return true;
		}

		bool Ground(out RaycastHit ground)
		{
			Rigidbody body = attachedRigidbody;
			Vector3 from = transform.TransformPoint(center), down = -transform.up;
			foreach (RaycastHit h in Physics.RaycastAll(from, down, radius + suspensionDistance, Physics.DefaultRaycastLayers))
				if (!h.collider.isTrigger && (body == null || h.collider.attachedRigidbody != body) && !h.collider.transform.IsChildOf(transform.root))
				{
					ground = h;
					return true;
				}
			ground = new RaycastHit();
			return false;
		}

		internal void Step(float dt)
		{
			Rigidbody body = attachedRigidbody;
			Vector3 forward = transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;
			Vector3 at = transform.TransformPoint(center);
			Vector3 v = body != null ? body.GetPointVelocity(at) : Vector3.zero;
			rpm = Vector3.Dot(v, forward) / (2f * Mathf.PI * radius) * 60f;
			RaycastHit ground;
			if (body == null || body.isKinematic || !live || !Ground(out ground)) return;

			int wheels = 0;
			foreach (WheelCollider w in body.GetComponentsInChildren<WheelCollider>()) if (w.live && w.attachedRigidbody == body) wheels++;
			Vector3 up = transform.up;
			float sink = radius + suspensionDistance * 0.5f - ground.distance;
			Vector3 bv = body.velocity;
			if (Vector3.Dot(bv, up) < 0f) bv -= up * Vector3.Dot(bv, up) / wheels;
			if (sink > 0f) body.transform.position += up * (sink / wheels);
			if (body.useGravity) bv -= up * (Vector3.Dot(Physics.gravity, up) * dt / wheels);

			float speed = Vector3.Dot(bv, forward);
			bv += forward * (motorTorque / radius / body.mass * dt);
			float brake = brakeTorque / radius / body.mass * dt;
			bv -= forward * (Math.Abs(speed) <= brake ? speed : Math.Sign(speed) * brake);
			Vector3 side = Vector3.Cross(up, forward).normalized;
			bv -= side * (Vector3.Dot(bv, side) * Mathf.Clamp01(sidewaysFriction.stiffness) / wheels);
			body.velocity = bv;

			// Each wheel on the ground pulls the body's turn rate toward its own: a steered wheel's is its speed
			// across the distance to the centre of mass, an unsteered one's none; together, a bicycle's.
			float target = Vector3.Dot(bv, forward) * (float)Math.Sin(steerAngle * Mathf.Deg2Rad) / Math.Max(Vector3.Distance(at, body.worldCenterOfMass), 0.1f);
			Vector3 spin = body.angularVelocity;
			float yaw = Vector3.Dot(spin, up);
			body.angularVelocity = spin + up * ((target - yaw) / wheels);
		}
	}
}

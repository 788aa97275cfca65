// Stand-in for Unity 4/5's NavMeshAgent and NavMeshPath (UnityEngine): with no navigation mesh, every path is
// the straight line from the agent to its destination; the agent walks it at speed (unless updatePosition is
// off, when the game moves it toward steeringTarget itself) and stops within stoppingDistance.
using System;

namespace UnityEngine
{
	public sealed class NavMeshPath
	{
		internal Vector3[] points = new Vector3[0];

		public Vector3[] corners { get { return (Vector3[])points.Clone(); } }
	}

	public class NavMeshAgent : Behaviour
	{
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float stoppingDistance = 0f;

		bool moving = true, turning = true, routed;
		Vector3 goal, lastVelocity;

		public bool updatePosition { get { return moving; } set { moving = value; } }
		public bool updateRotation { get { return turning; } set { turning = value; } }
		public Vector3 destination { get { return routed ? goal : transform.position; } set { SetDestination(value); } }
		public bool hasPath { get { return routed; } }
		public bool pathPending { get { return false; } }
		public Vector3 steeringTarget { get { return routed ? goal : transform.position; } }
		public float remainingDistance { get { return routed ? Vector3.Distance(transform.position, goal) : 0f; } }
		public NavMeshPath path
		{
			get
			{
				NavMeshPath p = new NavMeshPath();
				if (routed) p.points = new Vector3[] { transform.position, goal };
				return p;
			}
		}

		public bool SetDestination(Vector3 target)
		{
			if (!isActiveAndEnabled) { Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh."); return false; }
			goal = target;
			routed = true;
			return true;
		}
		public void ResetPath() { routed = false; }

		internal override void EngineUpdate()
		{
			lastVelocity = Vector3.zero;
			if (!enabled || !routed || !moving || Time.deltaTime <= 0f) return;
			Vector3 to = goal - transform.position;
			float left = to.magnitude - stoppingDistance;
			if (left <= 0f) return;
			Vector3 step = to.normalized * Math.Min(speed * Time.deltaTime, left);
			transform.position += step;
			lastVelocity = step / Time.deltaTime;
			Vector3 flat = new Vector3(step.x, 0f, step.z);
			if (turning && flat.sqrMagnitude > 1e-10f)
				transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(flat), angularSpeed * Time.deltaTime);
		}
	}
}

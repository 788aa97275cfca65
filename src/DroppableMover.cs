using UnityEngine;

/// <summary>
/// Throws a dropped pickup (Droppable's loot) out along an impulse and lets it fall, bounce and
/// come to rest on the ground. While it moves it is busy and cannot be picked up.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Droppable Mover")]
public class DroppableMover : MonoBehaviour {

	// Moving, not yet at rest: Pickup ignores the player meanwhile.
	[System.NonSerialized]
	public bool busy;

	private Transform t;
	private Vector3 velocity;
	private float restTime;

	// Speed per unit of impulse, gravity, the part of the speed kept by a bounce, the speed
	// below which a bounce ends the motion, and the longest a drop may move.
	private const float impulseSpeed = 5.0f;
	private const float gravity = 9.81f;
	private const float bounciness = 0.4f;
	private const float restSpeed = 1.0f;
	private const float maxMoveTime = 5.0f;

	public void Awake () {
		t = transform;
	}

	public void OnEnable () {
		busy = false;
		velocity = Vector3.zero;
	}

	/// <summary>
	/// Starts the throw: a velocity of impulseSpeed per unit of the impulse.
	/// </summary>
	public void Bounce (Vector3 impulse) {
		if (t == null) {
			t = transform;
		}
		velocity = impulse * impulseSpeed;
		busy = true;
		restTime = Time.time + maxMoveTime;
	}

	public void Update () {
		if (!busy) {
			return;
		}
		float dt = Time.deltaTime;
		if (dt <= 0) {
			return;
		}
		if (Time.time >= restTime) {
			Rest();
			return;
		}

		velocity += Vector3.down * gravity * dt;
		Vector3 step = velocity * dt;
		float distance = step.magnitude;
		if (distance <= 0) {
			return;
		}

		RaycastHit hit;
		if (FindSurface(t.position, step / distance, distance, out hit)) {
			t.position = hit.point + hit.normal * 0.01f;
			// Bounce off the surface, losing most of the speed.
			velocity = Vector3.Reflect(velocity, hit.normal) * bounciness;
			if (velocity.magnitude < restSpeed || (hit.normal.y > 0.7f && velocity.y < restSpeed)) {
				Rest();
			}
		}
		else {
			t.position += step;
		}
	}

	private void Rest () {
		velocity = Vector3.zero;
		busy = false;
	}

	/// <summary>
	/// The nearest solid surface on the way, ignoring triggers and the drop's own colliders.
	/// </summary>
	private bool FindSurface (Vector3 origin, Vector3 direction, float distance, out RaycastHit nearest) {
		nearest = new RaycastHit();
		bool found = false;
		RaycastHit[] hits = Physics.RaycastAll(origin, direction, distance);
		for (int i = 0; i < hits.Length; i++) {
			Collider col = hits[i].collider;
			if (col == null || col.isTrigger || col.transform == t || col.transform.IsChildOf(t)) {
				continue;
			}
			if (!found || hits[i].distance < nearest.distance) {
				nearest = hits[i];
				found = true;
			}
		}
		return found;
	}
}

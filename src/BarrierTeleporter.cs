/*
 * Moves a character controller up and through any tagged barrier without a rigidbody that it
 * touches, with the controller off until EnableController runs 0.2 seconds later.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Barrier Teleporter")]
[System.Serializable]
public class BarrierTeleporter : MonoBehaviour {
	
	public string barrierTag = "Barrier";
	public float teleportDistance = 1.5f;
	public float teleportHeight = 1.5f;
	
	CharacterController controller;
	
	public virtual void OnControllerColliderHit(ControllerColliderHit hit) {
		if (hit.gameObject.CompareTag(barrierTag) && hit.rigidbody == null) {
			controller = GetComponent<CharacterController>();
			controller.detectCollisions = false;
			controller.enabled = false;
			// The hit normal points back toward the controller, so subtracting it moves the
			// controller through the barrier: a normal of (0,0,-1) with both values 1.5 shifts it
			// by (0,1.5,1.5).
			transform.position = transform.position + Vector3.up*teleportHeight - hit.normal*teleportDistance;
			Invoke("EnableController", 0.2f);
		}
	}
	
	public virtual void EnableController() {
		controller.enabled = true;
		controller.detectCollisions = true;
	}
	
}

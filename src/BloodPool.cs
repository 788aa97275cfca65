/*
 * Drops a blood pool projector under a rigidbody once it has come to rest, then grows the
 * projector toward finalSize while the body stays still. Update starts Drop on every slow frame
 * until a pool exists. Drop waits, raycasts down and spawns the prefab, counting it in
 * GameStatus.projectors. Any later movement of the body stops the growth for good.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/Blood Pool")]
[System.Serializable]
public class BloodPool : MonoBehaviour {
	
	public Transform bloodPoolPrefab;
	public Rigidbody bloodPoolOrigin;

	public float delay = 2f;
	public float bleedingTime = 10f;
	public float finalSize = 1f;
	public float raycastDistance = 50f;	
	
	public LayerMask raycastLayerMask;
	
	Projector projector;
	bool used;
	bool moved;

	float bVelocity;
	
	
	public virtual void Update() {
		if (bloodPoolOrigin != null) {
			if (bloodPoolOrigin.velocity.magnitude <= 0.14f) {
				if (!used) {
					StartCoroutine(Drop());
				}
				else if (projector != null && !moved) {
					// bleedingTime is the SmoothDamp smoothing time, so the size eases toward
					// finalSize over roughly that many seconds.
					projector.orthographicSize = Mathf.SmoothDamp(projector.orthographicSize, finalSize, ref bVelocity, bleedingTime);
				}
			
			}
			else if (used) {
				moved = true;
			}
		}
	}
	
	public virtual IEnumerator Drop() {
		yield return new WaitForSeconds(delay);
		// Several Drop coroutines can be waiting at once, so only the first to get past the delay
		// spawns a pool; while projectors are not allowed, used stays false and Update keeps
		// starting new ones.
		if (used || !GameStatus.projectorsAllowed) {
			yield break;
		}
		
		Vector3 dropPosition = bloodPoolOrigin.transform.position;
		Quaternion dropRotation = Quaternion.FromToRotation(Vector3.forward, -Vector3.up);
		
		Transform droppedPool = null;
		RaycastHit hit;

		if (Physics.Raycast(dropPosition, -Vector3.up, out hit, raycastDistance, raycastLayerMask.value)) {
			// The projector is aimed into the surface that was hit, so it is not limited to flat
			// ground.
			Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, -hit.normal);
			droppedPool = Spawner.Spawn(bloodPoolPrefab.gameObject, hit.point, rotation).GetComponent<Transform>();
		}
		else {
			droppedPool = Spawner.Spawn(bloodPoolPrefab.gameObject, dropPosition, dropRotation).GetComponent<Transform>();
		}

		droppedPool.Rotate(Vector3.forward, Random.Range(0, 360));		
		projector = droppedPool.gameObject.GetComponentInChildren<Projector>();
		
		GameStatus.projectors++;
		used = true;

	}
	
}

//Script that destroys prefabs with a delay
using UnityEngine;

/// <summary>
/// Timed object destructor.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Timed Object Destructor")]
public class TimedObjectDestructor : MonoBehaviour {
	public float timeOut = 60;
	public bool detachChildren = false;
	public bool isProjector = false;
	public GameObject effect;
	public Transform effectOrigin;
	public LayerMask effectLayerMask = 1;
	public bool moveEffect = false;
	public float moveDist = 2;
	public float moveSpeed = 0.6f;
	private float endPos;
	private bool moveNow;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start(){
		// timeOut is read once, here. The object lives timeOut seconds from Start.
		Invoke("DestroyNow", timeOut);
	}

	/// <summary>
	/// Destroys the now.
	/// </summary>
	public void DestroyNow(){

		//Effects
		if(effect != null && effectOrigin != null){
			RaycastHit hit = new RaycastHit();
			// The ray starts one unit above the origin and points straight down, so the effect
			// lands on the first surface in effectLayerMask. With no hit, it spawns at the origin
			// itself. Either way its yaw is random in 0-360.
			if(Physics.Raycast(effectOrigin.position + Vector3.up, -Vector3.up, out hit, Mathf.Infinity, effectLayerMask))
				Spawner.Spawn(effect, hit.point, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up));
			else
				Spawner.Spawn(effect, effectOrigin.position, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up));
		}

		//Detach
		if(detachChildren)
			transform.DetachChildren();

		//Check projectors
		if(isProjector)
			GameStatus.projectors--;

		//Destroy
		if(!moveEffect){
			// Without moveEffect the object is destroyed at once.
			Spawner.Destroy(gameObject);

		//Move thru effect
		}else{

			//Apply kinematic to all childs's rigidbodies
			Rigidbody[] allBodies = GetComponentsInChildren<Rigidbody>();
			if(allBodies.Length != 0)
				foreach(Rigidbody body in allBodies){
					// Bodies are made kinematic so physics does not fight the scripted sink.
					body.isKinematic = true;
				}

			//Move down
			endPos = transform.position.y - moveDist;
			// For example, y = 10 and moveDist 2 give endPos 8. At moveSpeed 0.6 that takes about
			// 3.3 seconds.
			moveNow = true;
		}
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void Update(){
		if(moveNow){

			// MoveTowards lands exactly on endPos, so the equality test below is reached.
			float y = Mathf.MoveTowards(transform.position.y, endPos, moveSpeed * Time.deltaTime);
			transform.position = new Vector3(transform.position.x, y, transform.position.z);

			//Move down
			if(transform.position.y == endPos){
				moveNow = false;
				Spawner.Destroy(gameObject);
			}
		}
	}
}

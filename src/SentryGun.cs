using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/SentryGun")]
public class SentryGun : MonoBehaviour
{
	// Private controlled variables
	private float burstTimer = -1.0f;		// Set inital burstTimer to -1 so on fire
	private float shootTimer = -1.0f;		// can and Reloading coroutine work from the start
	private float vOriginalAngle;
	private bool wasDetected;	// For triggering detectionSound one time
	private bool startDetonate;		// Called via message when item gets blown up. No further attack after.
	private bool busy;		// Control if Reloading and can't fire, bobby gun
	
	public float attackRange = 50;	// How far away will it attack it's target?
	public float shootAngleDistance = 5; // How close shouldthe barrel be facing towards the target before firing?
	public float inaccuracy = 10; // The larger the value, the more spread the bullets will have.	
	public float burstIntervalMin = 0.5f;  // These are the two timings of how often the Bot will burst shoot.
	public float burstIntervalMax = 2;
	public float burstTimeMin = 0.5f;  // These are the two timings of how LONG it bursts shoots for.
	public float burstTimeMax = 1.5f;
	public Transform target;	// The target of this Bot
	public Vector3 targetOffset = Vector3.zero;		// The point of where the target should be aimed at
	public Transform hRotationObject;		// Sweeping turret
	public Transform vRotationObject;		// Tilting gun
	public float minTilt = -60;		// How far down can this bot aim?
	public float maxTilt = 45;		// How far up can this bot aim?
	public float tiltSpeed = 20;	// How fast should it rotate?
	public float rotationSpeed = 20;	// How fast should it rotate?
	public Transform lookFrom;	// Destination for line of sight 
	public LayerMask lookFromLayerMask=-1;

	public AudioClip detectionSound;		// The sound that the detection will play
	public bool oneTimeDetection;	// The boolean that will control playing the sound only once
	
	public void Awake()
	{
		// The y angle of the tilt object is saved here and is what the sweep returns to when no
		// target is seen.
		vOriginalAngle = vRotationObject.localRotation.eulerAngles.y;	// Save original rotation
	}
	
	// Main function
	public void Update()
	{
		// Player dead or disabled. Find new member!
		if(FindClosest() != null)
			target = FindClosest().transform;
		
		// No target, exit
		if(target == null || !target.gameObject.activeInHierarchy)
			return;
		
		// See if target is in range and visible!
		if(!startDetonate)
		{
			// Once a detonation flag is set the turret stops aiming and firing for good.
			if(CanSeeTarget(target, attackRange))
			{
				if(detectionSound != null && !wasDetected)
				{
					GetComponent<AudioSource>().clip = detectionSound;
					GetComponent<AudioSource>().Play();
					// Play on
					wasDetected = true;
				}
				
				// Sweep and burst fire
				// Return to default position follow target
				// Add point offset for target
				var targetPos = target.position + targetOffset;	
				
				// Get horizontal direction to target
				var direction = targetPos - hRotationObject.position;
				
				// Find out how far away from our objects forward the target is. This is how much we want to turn it by. We make it negative so it turns the correct way.
				var difference = Mathf.Abs(90 - Vector3.Angle(direction, hRotationObject.right));
				
				// The step is at most rotationSpeed times the frame time toward the side given by
				// the cross product, clamped by how far off the target is.
				hRotationObject.localRotation = Quaternion.Euler(new Vector3(0, hRotationObject.localRotation.eulerAngles.y + Mathf.Clamp(rotationSpeed * Time.deltaTime * Mathf.Sign(Vector3.Dot(Vector3.Cross(hRotationObject.forward, direction), hRotationObject.up)), -difference, difference), 0));
				
				// Get vertical direction to target
				direction = targetPos - vRotationObject.position;
				difference = Mathf.Abs(90 - Vector3.Angle(direction, vRotationObject.up));
				vRotationObject.localRotation = Quaternion.Euler(new Vector3(vRotationObject.localRotation.eulerAngles.x + Mathf.Clamp(tiltSpeed * Time.deltaTime * Mathf.Sign(Vector3.Dot(Vector3.Cross(vRotationObject.forward, direction), vRotationObject.right)), -difference, difference), 0, 0));
				
				// Limit vertical rotation
				if(vRotationObject.localRotation.eulerAngles.x > 180 && vRotationObject.localRotation.eulerAngles.x < Mathf.Repeat(minTilt, 360))
					vRotationObject.localRotation = Quaternion.Euler(new Vector3(minTilt, 0, 0));
				if(vRotationObject.localRotation.eulerAngles.x < 180 && vRotationObject.localRotation.eulerAngles.x > Mathf.Repeat(maxTilt, 360))
					vRotationObject.localRotation = Quaternion.Euler(new Vector3(maxTilt, 0, 0));
				
				// Should it start firing?
				var forward = vRotationObject.TransformDirection (Vector3.forward);
				// Firing needs the barrel within shootAngleDistance degrees of the target and the
				// gun not reloading or empty.
				if(Vector3.Angle(forward, direction) < shootAngleDistance && !busy)
				{
					// Execute shoot command									
					if(burstTimer > Time.time)
					{
						// Inaccurancy
						var angles = vRotationObject.localRotation.eulerAngles;
						// Each shot shakes the aim by up to 0.2 times inaccuracy degrees; for
						// example, inaccuracy 10 gives up to 2 degrees each way.
						angles.x = angles.x + Random.Range(-0.2f, 0.2f) * (inaccuracy);
						angles.y = angles.y + Random.Range(-0.2f, 0.2f) * (inaccuracy);
						vRotationObject.localRotation = Quaternion.Euler(angles);
						
						// Shoot command
						BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
						
					}
					else if(shootTimer < Time.time)
					{
						// Set new shoot timings for next 
						// burst fire.
						burstTimer = Time.time + Random.Range(burstTimeMin, burstTimeMax);
						// The pause until the next burst is counted from the end of this burst,
						// not its start.
						shootTimer = burstTimer + Random.Range(burstIntervalMin, burstIntervalMax);
					}				
				}
			}
			// Player not in area, return to default rotation
			else
			{
				
				// Horizontal
				var horizontalTargetAngle= Mathf.LerpAngle(vRotationObject.localRotation.eulerAngles.y, vOriginalAngle, Time.deltaTime * tiltSpeed); // Find the target angle.
				var currentAngles = vRotationObject.localRotation.eulerAngles;
				currentAngles.y = horizontalTargetAngle; // Set the yMuzzle angle
				vRotationObject.localRotation = Quaternion.Euler(currentAngles);
				
				// Reset wasDetected, so next detection sound can play.
				if(!oneTimeDetection)
					wasDetected = false;
			}
		}
	}
	
	// Let AI know that it has to Reload and 
	// cool down with coroutine.
	public IEnumerator Reloading(float reloadTime)
	{
		busy = true;
		yield return new WaitForSeconds(reloadTime);
		busy = false;
	}
	
	public void GunIsEmpty()
	{
		// Nothing in this class clears busy after the gun runs empty; only Reloading sets it back
		// to false.
		busy = true;
	}
	public void Disable()
	{
		startDetonate = true;
	}
	public void DelayedDetonate()
	{
		// Activate the flag
		startDetonate = true;

	}
	
	// Find closest enemy?
	public GameObject FindClosest()
	{
		// Put the player gameobject also into the list if not null.
		List<GameObject> targets = new List<GameObject>();
		if(LevelStatus.player != null)
		{
			targets.Add(LevelStatus.player.playerObject);
		}
		
		// Add some friends too.
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		foreach(GameObject friend in friends)
		{
			targets.Add(friend);
		}
		
		// Find out the closest target in the list
		GameObject closest = null;
		float distance = Mathf.Infinity;
		Vector3 position = transform.position;
		for (int i = 0; i < targets.Count; i++) 
		{
		    // Squared distances are enough to find the nearest target and skip square roots; range
		    // is checked in CanSeeTarget.
		    Vector3 diff = targets[i].transform.position - position;
		    float curDistance = diff.sqrMagnitude;
		    if (curDistance < distance && CanSeeTarget(targets[i].transform, attackRange)) 
			{
		        closest = targets[i];
		        distance = curDistance;
		    }
		}
		
		// Return the closest target or null if target is not in attacking distance.
		return closest;
	}
	
	// Line of sight variation without LevelStatus.enemyLookFromLayerMask.
	public bool CanSeeTarget(Transform target, float distanceToTarget)
	{
		
		// If target object is not valid
		if(target == null || !target.gameObject.activeInHierarchy)
			return false;
		
		// Direction to the player, plus offset
		var pos = target.position + targetOffset;
		
		// If target is out of range return false
		if(Vector3.Distance(vRotationObject.position, pos) > distanceToTarget)
			return false;
		
		var hit = new RaycastHit();
		
		// Boolean is true when there is Line of Sight and targeting should start.
		return Physics.Linecast (lookFrom.position, pos, out hit, lookFromLayerMask.value) && hit.transform == target;
	}
}

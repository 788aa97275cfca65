using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/LaserTrap")]
[RequireComponent(typeof(LineRenderer))]
public class LaserTrap : MonoBehaviour {

	public float height = 2.0f; // The height that the laser will travel
	public float speed = 3.0f; // The speed at which it moves.
	/// <summary>
	/// The laser is cast and drawn over this many units along the forward axis.
	/// </summary>
	public float laserWidth = 10.0f; // How far the laser will travel before hitting.
	public float timingOffset = 0.0f; // Change this if you wish to offset the movement of the lasers so they are not in sync.
	public AudioClip workingSound; // This sound is played all the time the laser is working.
	public GameObject hitEffect;  // The effect that will be applied to the player.
	public float damage = 150; // The damage that is applied to the player on hit.
	public LayerMask damageLayerMask = new LayerMask();  // Layers that take damage.
	
	private Transform t; // Our reference to the lasers transform. Increases performance.
	private Vector3 originalPosition; // The original posision of the laser.
	private RaycastHit hit; // Raycasthit call to find out what the laser hit.
	private float lastHitTime; // Used to see if the next hit is ready to be applied.
	
	public void Start () 
	{
		t = transform;
		originalPosition = t.position;
		
		// Set the width
		GetComponent<LineRenderer>().SetPosition(1, Vector3.forward * laserWidth);
		
		// Play Sound
		if(workingSound)
		{
			GetComponent<AudioSource>().loop = true;
			GetComponent<AudioSource>().clip = workingSound;
			GetComponent<AudioSource>().Play();
		}
	}
	
	// Main Function
	public void Update () 
	{
		// Add a sine effect to the lasers height and movement to give it a extremely smooth effect.
		float offset = (1.0f + Mathf.Sin(Time.time * speed + timingOffset)) * height * 0.5f;
		// The sine term keeps the offset between 0 and height above the start position;
		// timingOffset shifts the phase.
		t.position = originalPosition + new Vector3(0, offset, 0);
		
		// If last hit was long ago.
		if(Time.time > lastHitTime)
		{
			// Raycast forward with out width from the transforms position with out layermask.
			if (Physics.Raycast(t.position, t.forward, out hit, laserWidth, damageLayerMask.value)) 
			{
				// Spawn the hit effect in for a more intense atmosphere.
				Spawner.Spawn(hitEffect, hit.point, Quaternion.identity);
				
				// Send a message to the player for a massive amount of damage.
				hit.collider.SendMessageUpwards("ApplyDamage", new DamageInfo(damage, t.position - originalPosition, DamageType.Strike, false), SendMessageOptions.DontRequireReceiver);
				
				// Add half a second to the damage.
				lastHitTime = Time.time + 0.5f;
			}
		}	
	}
}

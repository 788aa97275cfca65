/*
 * Runs a bomb that the player arms or disarms by pressing Action or by walking into its trigger.
 * An ActivateBomb starts hidden, and the Deactivate coroutine runs the player's MovePlayer toward
 * it, waits, arms it and turns it into a DeactivateBomb. An armed bomb sends DelayedDetonate
 * upwards when its timer runs out or, if untimed, when its forward raycast hits
 * detonatorLayerMask. busy allows one coroutine at a time and marks that the head-look target is
 * parked in currTarget.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Enemy/Bomb")]
[RequireComponent(typeof(DamageReceiver))]
public class Bomb : MonoBehaviour
{
	public BombType bombType = BombType.DeactivateBomb;
	public Material[] ghostMaterial;
	public float ghostDistance = 4;
	public float actionDistance = 1.5f;
	public float activateTime = 2;
	public AudioClip activatedSound;
	public float deactivateTime = 5;
	public float detonatorLength = 10;
	public LayerMask detonatorLayerMask;
	public bool isTimedBomb = false;
	public float timeToDetonate = 15;
	public AudioClip counterSound;
	public bool oneTimeUse = true;
	
	private Transform t;
	private MeshRenderer r;
	private LineRenderer lr;
	private Transform currTarget;
	private Material[] originalMat;
	private RaycastHit hit;
	private bool busy = false;
	private bool activated = false;
	private float detonateTimer;
	
	void Start()
	{
		t = transform;
		r = GetComponentInChildren<MeshRenderer>();
		lr = GetComponentInChildren<LineRenderer>();
		
		// Copied before any ghost swap so that arming can put the real materials back.
		originalMat = r.sharedMaterials;
			
		// The laser end point sits detonatorLength along local forward, matching the raycast in
		// Update.
		if(lr != null)
			lr.SetPosition(1, Vector3.forward * detonatorLength);
		
		if(bombType == BombType.ActivateBomb)
		{
			if(ghostMaterial.Length > 0)
				r.sharedMaterials = ghostMaterial;
			
			r.enabled = false;
			
			if(lr != null)
				lr.enabled = false;
		}
		else
		{
			// A bomb placed already armed starts its countdown here; for example, Time.time 2 plus
			// the default 15 sets detonation at 17 s when the bomb is timed.
			activated = true;
			detonateTimer = Time.time + timeToDetonate;
		}
	}

	void Update()
	{
		// Any press starts Deactivate, which exits at once without setting busy when the player is
		// out of range or out of sight.
		if(Input.GetButtonDown("Action") || LevelStatus.player.action)
			if(!busy)
				StartCoroutine(Deactivate());
		
		if(bombType == BombType.ActivateBomb)
		{
			// While idle, the ghost shows only when the player can see it; with no ghost materials
			// the bomb stays hidden until it is armed.
			if(!busy && ghostMaterial.Length > 0)
			{
				if(CanSeeTarget())
					r.enabled = true;
				else
					r.enabled = false;
			}
		}
		else if(activated && isTimedBomb)
		{
			// Shows the seconds left to two decimals, so 3.14159 remaining becomes 3.14.
			if(LevelStatus.player != null)
				LevelStatus.player.InfoText("Time to detonate: " + (detonateTimer-Time.time).ToString("f2"));
			
			if(Time.time >= detonateTimer)
			{
				if(lr != null)
					lr.enabled = false;
				
				if(LevelStatus.player != null)
				{
					LevelStatus.player.InfoText(string.Empty);
				
					// Hands the head-look target back if detonation interrupts a running
					// Deactivate.
					if(busy && LevelStatus.player.headLookControl != null)
						LevelStatus.player.headLookControl.targetTransform = currTarget;
				}
				
				SendMessageUpwards("DelayedDetonate");
				// Cleared so that DelayedDetonate is sent only once.
				activated = false;
			}
		}
		else if(activated && !isTimedBomb)
		{
			if(Physics.Raycast(t.position, t.forward, out hit, detonatorLength, detonatorLayerMask.value))
			{
				if(lr != null)
					lr.enabled = false;

				if(busy && LevelStatus.player != null && LevelStatus.player.headLookControl != null)
					LevelStatus.player.headLookControl.targetTransform = currTarget;
				
				SendMessageUpwards("DelayedDetonate");
				activated = false;
			}
		}

	}
	
	void OnTriggerEnter(Collider col)
	{
		Player pl = col.GetComponent<Player>();
		
		if(busy || pl == null)
			return;
		
		StartCoroutine(Deactivate());
	}
	
	IEnumerator Deactivate()
	{
		if(!CanSeeTarget())
			yield break;

		busy = true;

		if(LevelStatus.player != null)
		{		
			if(LevelStatus.player.headLookControl != null)
			{
				currTarget = LevelStatus.player.headLookControl.targetTransform;
				LevelStatus.player.headLookControl.targetTransform = t;
			}
			
			if(LevelStatus.player.fpsAnim != null)
				yield return StartCoroutine(LevelStatus.player.fpsAnim.MovePlayer(t.position, actionDistance));
			else
				yield return StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(t.position, actionDistance));
			
			if(bombType == BombType.ActivateBomb)
			{
				LevelStatus.player.SendMessage("DeactivateBomb", activateTime);
				LevelStatus.player.InfoText("Activating bomb...");
			}
			else
			{
				LevelStatus.player.SendMessage("DeactivateBomb", deactivateTime);
				LevelStatus.player.InfoText("Deactivating bomb...");
			}
		}
		
		// Runs even with no player, waiting deactivateTime for an armed bomb and activateTime for
		// an inactive one.
		yield return new WaitForSeconds((bombType != BombType.ActivateBomb)? deactivateTime : activateTime);
		
		if(LevelStatus.player != null && LevelStatus.player.headLookControl != null)
			LevelStatus.player.headLookControl.targetTransform = currTarget;
		
		if(bombType == BombType.ActivateBomb)
		{
			if(GetComponent<AudioSource>() && activatedSound)
				GetComponent<AudioSource>().PlayOneShot(activatedSound, GetComponent<AudioSource>().volume);
			
			r.sharedMaterials = originalMat;
			r.enabled = true;
			
			if(LevelStatus.player != null)
				LevelStatus.player.InfoText("Bomb activated");
			
			if(isTimedBomb)
			{
				if(GetComponent<AudioSource>() && counterSound)
				{
					GetComponent<AudioSource>().clip = counterSound;
					GetComponent<AudioSource>().loop = true;
					GetComponent<AudioSource>().Play();
				}
				
				detonateTimer = Time.time + timeToDetonate;
			}
			else
				yield return new WaitForSeconds(1.5f);
			
			// A non-timed bomb has waited an extra 1.5 s by this point, so its laser and raycast
			// start late.
			if(lr != null)
				lr.enabled = true;
			
			activated = true;
			// Switching the type makes the next interaction disarm the bomb.
			bombType = BombType.DeactivateBomb;
		}
		else
		{
			if(GetComponent<AudioSource>())
				GetComponent<AudioSource>().Stop();
			
			activated = false;

			if(LevelStatus.player != null)
				LevelStatus.player.InfoText("Bomb deactivated");

			
			// One-time bombs are removed through Spawner; reusable ones go back to the hidden
			// ghost state as an ActivateBomb.
			if(oneTimeUse)
				Spawner.Destroy(gameObject);
			else
			{
				if(ghostMaterial.Length > 0)
					r.sharedMaterials = ghostMaterial;
				
				r.enabled = false;
				
				if(lr != null)
					lr.enabled = false;
				
				bombType = BombType.ActivateBomb;
			}
		}
		
		busy = false;
	}
	
	public bool CanSeeTarget()
	{
		// Returns true only within ghostDistance and only when the first collider on the line is
		// the player's own transform; with ghostDistance 4 and the player 5 m away it returns
		// false without a linecast.
		if(Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) > ghostDistance)
			return false;

		RaycastHit hit;
		
		if(Physics.Linecast(t.position, LevelStatus.player.playerTransform.position, out hit))
		{
			if(hit.transform == LevelStatus.player.playerTransform)
				return true;
		}
		
		return false;
	}
	
	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.red;
		
		Vector3 direction = transform.TransformDirection(Vector3.forward) * detonatorLength;
		Gizmos.DrawRay(transform.position, direction);
	}
}

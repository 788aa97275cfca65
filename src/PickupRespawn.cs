using UnityEngine;
using UnityScript.Lang;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Pickup Respawn")]
public class PickupRespawn : MonoBehaviour
{
	public float spawnRange = 30.0f;

	// How often does this script check for player range
	public float updateInterval = 1.5f;

	// Name of the gizmo icon shown in the Editor
	public string gizmoName;

	// Prefabs that will be spawned (each prefab is a different version of the object)
	public GameObject[] enemyPrefab;

	// Respawn effect
	public GameObject respawnEffect;

	// Spawn sound
	public AudioClip respawnSound;

	// Spawn sound volume
	public float respawnVolume = 1.0f;

	// Position where new pickup will be placed (set position above ground so that effect won't set off over collider)
	public GameObject respawnPoint;

	// Time required to respawn again
	public float respawnDelay = 120.0f;

	// Local transform
	private Transform t;

	// This pickup copy
	private GameObject spawnedCopy;
	private float pickedUpTime;
	private bool wasOutside = true;

	public virtual void OnEnable()
	{
		if (t != null)
		{
			RunAgain();
		}
	}


	public virtual void Start()
	{
		t = transform;
		RunAgain();
	}

	/// <summary>
	/// The first check starts at a random point within one interval so that many spawners do not
	/// all run on the same frame. Backdating pickedUpTime lets the first respawn happen with no
	/// wait.
	/// </summary>
	public virtual void RunAgain()
	{
		pickedUpTime = Time.time - respawnDelay;
	
		var delay = UnityEngine.Random.Range(0, updateInterval);
		InvokeRepeating("CheckEnemies", delay, updateInterval);
	}

	/// <summary>
	/// wasOutside is false while a spawned copy exists. Once the copy is gone, the delay timer
	/// starts at the first check that notices it.
	/// </summary>
	public virtual void CheckEnemies()
	{
		var distance = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);

	
		// Spawn
		if (wasOutside && distance < spawnRange)
		{
			if (Time.time - pickedUpTime > respawnDelay)
			{
				this.Respawn();
			}
		}


		if (spawnedCopy != null)
		{
			// The copy is shown or hidden by its distance to the camera, not to the player, and
			// only while it still exists.
			var cameraDistance = Vector3.Distance(spawnedCopy.transform.position, LevelStatus.currCamera.position);
			if (cameraDistance > spawnRange && spawnedCopy.activeSelf)
			{
				spawnedCopy.SetActive(false);
			}
			else if (cameraDistance < spawnRange && !spawnedCopy.activeSelf)
			{
				spawnedCopy.SetActive(true);
			}

		}
		else if (!wasOutside)
		{
			pickedUpTime = Time.time;
			wasOutside = true;
		}
	}

	public virtual void Respawn()
	{
		spawnedCopy = Spawner.Spawn(enemyPrefab[UnityEngine.Random.Range(0, enemyPrefab.Length)], respawnPoint.transform.position, respawnPoint.transform.rotation);

		// Spawn effect
		if (respawnEffect != null)
		{
			Spawner.Spawn(respawnEffect, respawnPoint.transform.position, respawnPoint.transform.rotation);
		}

		// Spawn sound
		if (respawnSound != null && !Physics.Linecast(respawnPoint.transform.position + Vector3.up, LevelStatus.currCamera.position))
		{
			LevelStatus.PlayAudioClip(respawnSound, 1.0f, UnityEngine.Random.Range(0.9f, 1.1f), respawnPoint.transform.position, respawnVolume);
		}
		
		wasOutside = false;
	}

	/// <summary>
	/// Stops the checks and removes the current copy, so enabling the component again respawns the
	/// pickup at once.
	/// </summary>
	public virtual void OnDisable()
	{
		CancelInvoke();
		
		wasOutside = true;
		if (spawnedCopy != null)
		{
			Spawner.Destroy(spawnedCopy);
		}
	}

	public virtual void RestartRespawn()
	{
		// t is set only in Start, so calls made before Start do nothing.
		if (t != null)
		{
			OnDisable();
			RunAgain();
		}
	}

	public virtual void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 1, 1, 1);
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
	}

	public virtual void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0, 1, 1);
		Gizmos.DrawWireSphere(transform.position, spawnRange);

		if (respawnPoint != null)
		{
			Gizmos.color = Color.yellow;
			Gizmos.DrawRay(respawnPoint.transform.position, Vector3.up * 2);
		
			Gizmos.color = Color.blue;
			Gizmos.DrawRay(respawnPoint.transform.position, respawnPoint.transform.forward);
		}
	}
}

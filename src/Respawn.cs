using System.Collections;
using UnityEngine;

/// <summary>
/// A checkpoint. The one the player last walked into (its trigger collider) is currentRespawn:
/// the player, and characters that respawn, come back to life there. Until the player reaches one,
/// the level's start point (levelStart, or else the first Respawn awake in the level) is used.
/// It also holds the state of its area that Player restores on respawn: the additional level
/// loaded there, in a house or in caves, and the AI zone.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Respawn")]
public class Respawn : MonoBehaviour {

	[System.NonSerialized]
	public static Respawn currentRespawn;

	// The checkpoint where the level starts; it becomes currentRespawn when the level loads.
	public bool levelStart = false;

	// Area state restored on respawn.
	public string additionalLevel = "";
	public bool inHouse;
	public bool caves;
	public int aiZone = 1;

	// Played at the checkpoint by FireEffect when someone respawns here.
	public GameObject respawnEffect;
	public AudioClip respawnSound;
	public float respawnVolume = 1.0f;
	public float effectTime = 2.0f;

	public void Awake () {
		if (additionalLevel == null) {
			additionalLevel = "";
		}
		// A checkpoint left over from an unloaded level reads as null.
		if (levelStart || currentRespawn == null) {
			currentRespawn = this;
		}
	}

	public void OnDestroy () {
		if (currentRespawn == this) {
			currentRespawn = null;
		}
	}

	public void OnTriggerEnter (Collider other) {
		if (currentRespawn == this || !IsPlayer(other)) {
			return;
		}
		currentRespawn = this;
	}

	/// <summary>
	/// Shows the respawn effect and sound at the checkpoint for effectTime seconds.
	/// </summary>
	public IEnumerator FireEffect () {
		GameObject effect = null;
		if (respawnEffect != null) {
			effect = Spawner.Spawn(respawnEffect, transform.position, transform.rotation);
		}
		if (respawnSound != null) {
			LevelStatus.PlayAudioClip(respawnSound, 1f, 1f, transform.position, respawnVolume);
		}
		if (effect != null) {
			yield return new WaitForSeconds(effectTime);
			if (effect != null) {
				Spawner.Destroy(effect);
			}
		}
	}

	private static bool IsPlayer (Collider other) {
		return other != null && (other.GetComponent<Player>() != null || other.transform.root.GetComponent<Player>() != null);
	}
}

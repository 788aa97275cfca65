/*
 * Spawns one randomly chosen drop prefab just above this object, after a delay and with the given
 * probability, and bounces it upward. Ragdolls drop as soon as they are enabled, other objects
 * when Detonate is called.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

[AddComponentMenu("Shooter Engine/Level/Droppable")]
[Serializable]
public class Droppable : MonoBehaviour {

	public bool isRagdoll = true;
	
	public DroppableMover[] dropPrefab;
	
	public float probability = 1.0f;
	public float initialOffsetY = 1.5f;
	public float delay = 3.0f;

	public void OnEnable() {
		if(isRagdoll) {
			StartCoroutine(Drop());
		}
	}
	
	public void Detonate () {
		StartCoroutine(Drop());
	}
	
	public IEnumerator Drop() {
		// Random.value lies in [0,1], so a probability of 0.3 lets about three calls in ten
		// through; values above 1 are clamped to 1.
		if(dropPrefab.Length > 0 &&
			Random.value <= Mathf.Clamp01(probability)) {
			if(delay > 0)
				yield return new WaitForSeconds(delay);
			
			Vector3 spawnDir = Random.onUnitSphere;
			
			// Mirrors the random direction into the upper hemisphere so the drop is never thrown
			// downward.
			if(spawnDir.y < 0)
				spawnDir.y = -spawnDir.y;
			
			Vector3 spawnPos = transform.TransformPoint(Vector3.up * initialOffsetY) + spawnDir * 0.5f;
			
			DroppableMover spawnedDrop = null;
			
			spawnedDrop = Spawner.Spawn(dropPrefab[Random.Range(0,
					dropPrefab.Length)].gameObject, spawnPos,
					Quaternion.identity).GetComponent<DroppableMover>();
			
			// The vector passed to Bounce has a length between 0.2 and 1.2.
			spawnedDrop.Bounce(spawnDir * (Random.value + 0.2f));
		}
	}
}

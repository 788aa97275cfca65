/*
 * When a collider with a Player component enters this trigger, runs that player's level state
 * machine coroutine to load levelToLoad.
 */
using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Additional Level Loader")]
[Serializable]
public class AdditionalLevel : MonoBehaviour {
	public string levelToLoad = string.Empty;	

	public void OnTriggerEnter(Collider col) {
		Player player = col.GetComponent<Player>();
		if (!player) return;
		
		StartCoroutine(player.levelStateMachine.LoadAdditionalLevel(levelToLoad));
	}
}

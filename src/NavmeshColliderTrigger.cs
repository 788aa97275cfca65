/*
 * Marks whether the player is inside this trigger volume and shows or hides the player's navmesh
 * collider object to match, on entering and leaving.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Audio/Navmesh Collider Trigger")]
public class NavmeshColliderTrigger : MonoBehaviour
{
	public virtual void OnTriggerEnter(Collider col)
	{
		// Colliders without a Player component return early, so other bodies never change the
		// flag.
		if ((Player)col.GetComponent(typeof(Player)) == null)
		{
			return;
		}

		LevelStatus.isPlayerInsideGroundTrigger = true;
		if (LevelStatus.player.levelStateMachine.navmeshCollider != null)
		{
			LevelStatus.player.levelStateMachine.navmeshCollider.SetActive(true);
		}
	}

	public virtual void OnTriggerExit(Collider col)
	{
		if ((Player)col.GetComponent(typeof(Player)) == null)
		{
			return;
		}

		// The flag is updated even when no navmesh collider is assigned.
		LevelStatus.isPlayerInsideGroundTrigger = false;
		if (LevelStatus.player.levelStateMachine.navmeshCollider != null)
		{
			LevelStatus.player.levelStateMachine.navmeshCollider.SetActive(false);
		}
	}
}

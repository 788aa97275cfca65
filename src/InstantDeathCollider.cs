//Script that destroys things falling under level
using UnityEngine;
using System.Collections;

/// <summary>
/// Instant death collider.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Instant Death Collider")]
public class InstantDeathCollider : MonoBehaviour {

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="col">Col.</param>
	public IEnumerator OnTriggerEnter(Collider col){

		//If player
		Player player = col.transform.root.GetComponent<Player>();
		// All lookups use the collider's root, so a hit on a child collider counts for the whole
		// object. The branch order sets priority: player, then character, then mech, then timed
		// destructors.
		CharacterDamage character = col.transform.root.GetComponent<CharacterDamage>();
		DamageReceiver mech = col.transform.root.GetComponent<DamageReceiver>();
		TimedObjectDestructor destructed = col.transform.root.GetComponent<TimedObjectDestructor>();
		if(player != null){

			// The player gets Die one frame after entering the trigger. The other branches act in
			// the same frame.
			yield return null;
			player.SendMessage("Die", new DamageInfo(0, Vector3.zero, DamageType.Fall, true));
			yield break;

		}else if(character != null){

			character.SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Fall, true));

		}else if(mech != null){

			mech.SendMessage("Detonate");

		}else if(destructed != null){

			//If has timeDestructors attached
			TimedObjectDestructor[] destructors = destructed.gameObject.GetComponentsInChildren<TimedObjectDestructor>();
			foreach(TimedObjectDestructor script in destructors){
				// Every destructor under that root destroys its object 3 seconds from now, not
				// just the root's own.
				script.CancelInvoke("DestroyNow");
				script.Invoke("DestroyNow", 3f);
			}

		}else if(col.transform.root == col.transform){

			// This only runs when no branch above matched. Only objects with no parent are
			// destroyed here, so a stray child collider is left alone.
			Spawner.Destroy(col.gameObject);

		}
	}

	/// <summary>
	/// Reset this instance.
	/// </summary>
	public void Reset(){

		// Reset runs when the component is added in the editor. It makes sure the object has a
		// collider and that the collider is a trigger.
		if(GetComponent<Collider>() == null)
			gameObject.AddComponent<BoxCollider>();
		GetComponent<Collider>().isTrigger = true;
	
	}
}

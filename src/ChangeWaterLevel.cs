/*
 * Sets the shared underwater script's water level to newWaterLevel whenever an object with a
 * Player component enters this trigger.
 */
using UnityEngine;


[AddComponentMenu("Shooter Engine/Misc/Change Water Level")]
[System.Serializable]
public class ChangeWaterLevel : MonoBehaviour {
	
	public float newWaterLevel;
	
	public virtual void OnTriggerEnter(Collider col) {
		Player p = col.GetComponent<Player>();
		if (p == null) {
			return;
		}
		
		LevelStatus.underwaterScript.waterLevel = newWaterLevel;
	}
	
}

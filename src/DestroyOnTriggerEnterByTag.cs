/*
 * Removes, through Spawner.Destroy, any object with tag tagToDestroy that enters this trigger.
 * Reset makes the required rigidbody kinematic when the component is added or reset in the editor.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Destroy On Trigger Enter by Tag")]
[RequireComponent(typeof(Rigidbody))]
[System.Serializable]
public class DestroyOnTriggerEnterByTag : MonoBehaviour {

	public string tagToDestroy = "Thing";
	
	public virtual void OnTriggerEnter(Collider col) {
		if (col.CompareTag(tagToDestroy)) {
			Spawner.Destroy(col.gameObject);
		}
	}
	
	public virtual void Reset () {
		if (GetComponent<Rigidbody>() != null) {
			GetComponent<Rigidbody>().isKinematic = true;
		}
	}			

}

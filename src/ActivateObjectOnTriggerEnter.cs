/*
 * Turns objectToActivate on once, the first time a Player enters this trigger while holding the
 * weapon at bagsWeaponIndex with GameStatus.itemsFound above zero.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Misc/Bags Activate Object On Trigger Enter")]
[System.Serializable]
public class ActivateObjectOnTriggerEnter : MonoBehaviour {
	
	public int bagsWeaponIndex = 7;
	public GameObject objectToActivate;

	private bool used;
	
	public virtual void OnTriggerEnter(Collider col) {
		Player p = col.GetComponent<Player>();
		if (used || p == null) {
			return;
		}
		
		if (p.currentWeapon == bagsWeaponIndex && GameStatus.itemsFound > 0) {
			objectToActivate.SetActive(true);
			used = true;
		}
	}
	
}

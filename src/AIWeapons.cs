/*
 * Picks one object from weapons, either the given index or a random index drawn once and then
 * reused, and shows it while hiding or destroying the others. Awake caches each weapon's
 * UniversalGun so SelectWeapon can point the first ArmIK arm at the chosen gun's leftArmPos.
 * SelectWeapon then broadcasts SetWeapon from the root, where CharacterDamage.SetWeapon stores the
 * index.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Weapons")]
public class AIWeapons : MonoBehaviour
{
	public GameObject[] weapons;
	public bool detachWeapon;
	public bool selectWeaponOnStart;
	public int weaponIndex;
	public bool selectRandomWeapon;
	[HideInInspector]
	public UniversalGun[] universalWeapons;

	/// <summary>
	/// -1 means no random pick yet; after the first draw, every later SelectWeapon call reuses the
	/// same index and ignores its argument.
	/// </summary>
	private int randomIndex = -1;
	private ArmIK armIK;

	public virtual void Awake()
	{
		armIK = GetComponent<ArmIK>();
		universalWeapons = new UniversalGun[weapons.Length];
		for (int i = 0; i < weapons.Length; i++)
		{
			if (weapons[i].GetComponentInChildren<UniversalGun>() != null)
			{
				universalWeapons[i] = weapons[i].GetComponentInChildren<UniversalGun>();
			}
		}
		if (selectWeaponOnStart)
		{
			SelectWeapon(weaponIndex);
		}
	}

	public virtual void SelectWeapon(int index)
	{
		if (selectRandomWeapon)
		{
			if (randomIndex == -1)
			{
				randomIndex = UnityEngine.Random.Range(0, weapons.Length);
			}
			weaponIndex = randomIndex;
		}
		else
		{
			weaponIndex = index;
		}
		for (int i = 0; i < weapons.Length; i++)
		{
			if (i == weaponIndex)
			{
				// With detachWeapon, the chosen weapon is unparented and every other weapon is
				// destroyed, so a later call cannot bring them back.
				if (detachWeapon)
				{
					weapons[i].transform.parent = null;
				}
				else
				{
					weapons[i].SetActive(true);
				}
				continue;
			}
			if (detachWeapon)
			{
				Object.DestroyObject(weapons[i]);
			}
			else
			{
				weapons[i].SetActive(false);
			}
		}
		if (armIK != null && universalWeapons[weaponIndex] != null && universalWeapons[weaponIndex].leftArmPos != null)
		{
			armIK.arms[0].aimWeapon = universalWeapons[weaponIndex].leftArmPos;
		}
		transform.root.BroadcastMessage("SetWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Main()
	{
	}
}

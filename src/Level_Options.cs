/*
 * Holds serializable GUI settings for a shop and an in-game menu, filled with default sizes and
 * style names. Also switches a player between two weapon objects, each tied to an index in the
 * root Player's weapon list. Selecting one weapon deactivates the other, activates it, updates
 * Player.currentWeapon and primary, and sends WeaponChanged.
 */
using UnityEngine;
using Boo.Lang;
using System;

[System.Serializable]
public class ShopGuiStyles
{
	public float shopWidth;
	public float shopHeight;
	public float buttonWidth;
	public float buttonHeight;
	public string areaGuiStyle;
	public string buttonGuiStyle;
	public string labelGuiStyle;
	public string emptySellGuiStyle;
	public Color markedLabelColor;
	
	public AudioClip purchaseSound;

	public ShopGuiStyles() 
	{
		shopWidth = 520;
		shopHeight = 480;
		buttonWidth = 50;
		buttonHeight = 50;
		areaGuiStyle = "box";
		buttonGuiStyle = "button";
		labelGuiStyle = "box";
		emptySellGuiStyle = "box";
		markedLabelColor = Color.red;
	}
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Switch Weapons")]
public class SwitchWeapons : MonoBehaviour
{
	
	public GameObject primaryWeapon;
	public int primaryIndex;
	public GameObject secondaryWeapon;
	public int secondaryIndex;
	
	private Player player;

	public virtual void Awake()
	{
		// Expects a Player on the root of this object's hierarchy.
		player = (Player)transform.root.GetComponent(typeof(Player));
	}
	
	public virtual void PrimarySecondary()
	{
		// Does nothing unless one of the two managed weapons is current.
		if(player.currentWeapon != primaryIndex && player.currentWeapon != secondaryIndex)
		{
			return;
		}
		SwitchWeapon();
	}
	
	public virtual void SwitchWeapon()
	{
		// Starting from any weapon other than the primary, this selects the primary; from the
		// primary, it selects the secondary.
		if(player.currentWeapon != primaryIndex)
		{
			SelectPrimary();
		}
		else if(player.currentWeapon != secondaryIndex)
		{
			SelectSecondary();
		}
	}
	
	public virtual void SwitchCurrentWeapon()
	{
		// Selects the current weapon again, which can reactivate it after HideCurrentWeapon.
		if(player.currentWeapon == primaryIndex)
		{
			SelectPrimary();
		}
		else if(player.currentWeapon == secondaryIndex)
		{
			SelectSecondary();
		}
	}
	
	public virtual void SelectPrimary()
	{
		// Leaves everything unchanged when there is no object or the player does not own this
		// weapon.
		if(primaryWeapon == null || !player.weapons[primaryIndex].hasWeapon)
		{
			return;
		}
		if(secondaryWeapon != null)
		{
			secondaryWeapon.SetActive(false);
		}
        primaryWeapon.SetActive(true);
		player.currentWeapon = primaryIndex;
		player.primary = true;
		// Within the first 0.1 s of a level, only the weapon itself receives WeaponChanged; after
		// that the whole player hierarchy does.
		if(Time.timeSinceLevelLoad > 0.1f)
		{
			transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			primaryWeapon.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void SelectSecondary()
	{
		// Mirrors SelectPrimary for the secondary slot.
		if(secondaryWeapon == null || !player.weapons[secondaryIndex].hasWeapon)
		{
			return;
		}
		if(primaryWeapon != null)
		{
			primaryWeapon.SetActive(false);
		}
        secondaryWeapon.SetActive(true);
		player.currentWeapon = secondaryIndex;
		player.primary = false;
		if(Time.timeSinceLevelLoad > 0.1f)
		{
			transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			secondaryWeapon.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public virtual void HideWeapons()
	{
		// Deactivates whichever managed weapons are not current.
		if(primaryWeapon != null && player.currentWeapon != primaryIndex)
		{
			primaryWeapon.SetActive(false);
		}
		if(secondaryWeapon != null && player.currentWeapon != secondaryIndex)
		{
			secondaryWeapon.SetActive(false);
		}
	}
	
	public virtual void HideCurrentWeapon()
	{
		// Deactivates the current weapon only, leaving currentWeapon unchanged.
		if(primaryWeapon != null && player.currentWeapon == primaryIndex)
		{
			primaryWeapon.SetActive(false);
		}
		if(secondaryWeapon != null && player.currentWeapon == secondaryIndex)
		{
			secondaryWeapon.SetActive(false);
		}
	}
}

[System.Serializable]
public class IngameMenu
{
	public float ingameWidth;
	public float ingameHeight;
	public string buttonsGuiStyle;
	public string backGuiStyle;
	public Texture fpsView;
	public Texture tpsView;
	public Texture inSight;
	public Texture outOfSight;
	public Texture crouched;
	public Texture standing;
	public Texture singleFireMode;
	public Texture burstFireMode;
	public Texture autoFireMode;
	public Texture primaryMode;
	public Texture secondaryMode;
	public Texture previousWeapon;
	public Texture nextWeapon;
	public Texture dropWeapon;
	public Texture pauseMenu;
	
	public IngameMenu() 
	{
		ingameWidth = 360;
		ingameHeight = 120;
		buttonsGuiStyle = "ingameMenu";
		backGuiStyle = "background";
	}
}

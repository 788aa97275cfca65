using UnityEngine;
using System;
using System.Collections;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Pickup")]
public class Pickup : MonoBehaviour
{
	public PickupType pickupType = PickupType.Health; // The inventory type of this pickup
	public int index; // The index of the inventory when adding this pickup
	public int amountMin = 10; // The minimum number of things player gets when he picks this up
	public int amountMax = 30; // The maximum number of things player gets when he picks this up
	public int score; // The number of points player gets when he picks up this pickup
	public AudioClip sound; // The sound that plays when picking the item up
	public float pickupVolume = 1.0f; // The volume of the pickup sound
	public bool deleteAfterUse; // Check this to delete this gameObject after player has activated it
	public bool saveState; // Check this to save the state of this pickup so that when player visits this level again and picks this object up, it will be absent
	public bool deleteIfPlayerHasIt; // For example: object is a badge, which player can only have once. Check this option if you don't want player to get duplicates

	private int amount; // The actual amount between amountMin and amountMax
	private int currScore; // The actual score between 0 and the score variable
	private bool used; // If player already used it (to prevent multiple uses caused by the physics/Player mismatch)

	private string objectName; // For saving the state

	// For droppable weapons
	private DroppableMover mover;

	/// <summary>
	/// Rolls the amount once per instance, so every application of the same pickup gives the same
	/// number until PickupAmmo zeroes it.
	/// </summary>
	public virtual void Start()
	{
		mover = (DroppableMover)GetComponent(typeof(DroppableMover));
		// Random.Range with int arguments excludes the upper bound, so the +1 makes amountMax
		// reachable. With 10 and 30 the amount lies in 10..30.
		amount = UnityEngine.Random.Range(amountMin, amountMax + 1);
		currScore = score;
		used = false;

		if (pickupType == PickupType.Weapon)
		{
			// A weapon pickup decides its own removal in PickupAmmo: it is deleted only when taken
			// as a new weapon, and it stays while it just hands out ammo.
			deleteAfterUse = false;
		}

		if (saveState)
		{
			StartCoroutine(CheckState());
		}
	}

	/// <summary>
	/// Called every physics step while the player stays inside the trigger. Each branch that
	/// returns early leaves used false, so the pickup is tried again on the next step.
	/// </summary>
	public virtual void ApplyPickup(Player player) // Applies the powerup to the player
	{
		switch (pickupType)
		{
			case PickupType.Ammo:
				PickupAmmo(player, index);
				break;
			case PickupType.Weapon: // Use weapon when you want to have a pickup similar to ammo. It will be added as a weapon if player doesn't have it yet, or as ammo if player already has it.
				PickupAmmo(player, index);
				break;
			case PickupType.FirstKey:
				// Any key is granted only once. A second key pickup is left in place untouched.
				if (player.hasFirstKey)
				{
					return;
				}
				player.hasFirstKey = true;
				var firstKeyEnumerator = player.inventory.GetEnumerator();
				while(firstKeyEnumerator.MoveNext())
				{
					var firstKeySlot = (Inventory)firstKeyEnumerator.Current;
					if (firstKeySlot.inventoryType == PickupType.FirstKey)
					{
						player.InfoText("You've got " + firstKeySlot.inventoryName);
						firstKeySlot.amount++;
						// If the selected inventory slot is empty, selection moves to this
						// pickup's index rather than to the slot found in the loop.
						if (player.inventory[player.currentInventory].amount <= 0)
						{
							player.currentInventory = index;
						}
					}
				}
				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.SecondKey:
				if (player.hasSecondKey)
				{
					return;
				}
				player.hasSecondKey = true;
				var secondKeyEnumerator = player.inventory.GetEnumerator();
				while(secondKeyEnumerator.MoveNext())
				{
					var secondKeySlot = (Inventory)secondKeyEnumerator.Current;
					if (secondKeySlot.inventoryType == PickupType.SecondKey)
					{
						player.InfoText("You've got " + secondKeySlot.inventoryName);
						secondKeySlot.amount++;
						if (player.inventory[player.currentInventory].amount <= 0)
						{
							player.currentInventory = index;
						}
					}
				}
				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.ThirdKey:
				if (player.hasThirdKey)
				{
					return;
				}
				player.hasThirdKey = true;
				var thirdKeyEnumerator = player.inventory.GetEnumerator();
				while(thirdKeyEnumerator.MoveNext())
				{
					var thirdKeySlot = (Inventory)thirdKeyEnumerator.Current;
					if (thirdKeySlot.inventoryType == PickupType.ThirdKey)
					{
						player.InfoText("You've got " + thirdKeySlot.inventoryName);
						thirdKeySlot.amount++;
						if (player.inventory[player.currentInventory].amount <= 0)
						{
							player.currentInventory = index;
						}
					}
				}
				used = true;
				StartCoroutine(PickupActions());
				break;

			case PickupType.Score:
				// A score pickup with no fixed score awards the rolled amount. Setting currScore
				// here makes PickupActions award it.
				if (score == 0)
				{
					score = amount;
					currScore = score;
				}

				used = true;

				StartCoroutine(PickupActions());
				break;

			case PickupType.Life:
				player.InfoText("Lives + " + amount);
				// The GetLife message is sent only when the player is on the last life or fewer,
				// and it goes out before the lives are added.
				if (player.playerHealth.lives <= 1)
				{
					player.transform.SendMessage("GetLife", SendMessageOptions.DontRequireReceiver);
				}
				player.playerHealth.lives = player.playerHealth.lives + amount;
				player.playerHealth.hitPoints = player.playerHealth.maximumHitPoints;
				player.playerHealth.armor = player.playerHealth.maxArmor;
				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.Health:
				if (player.playerHealth.hitPoints >= player.playerHealth.maximumHitPoints)
				{
					return;
				}

				// A player with no oxygen or no food gains no health but still uses up the pickup.
				float realHealth = (!(player.playerHealth.oxigenAmount <= 0) && player.playerHealth.foodAmount > 0) ? amount : 0;

				// The text shows the gain capped by the missing health. With 100 maximum, 80
				// current and an amount of 30, it shows 20.
				player.InfoText("Health + " + UnityEngine.Mathf.Min(realHealth, UnityEngine.Mathf.Round (player.playerHealth.maximumHitPoints - player.playerHealth.hitPoints)));
				// GetHealth is sent only when at least half the health is missing and the heal is
				// at least a tenth of the maximum. With 100 maximum, that means 50 missing and a
				// heal of 10 or more.
				if (player.playerHealth.maximumHitPoints - player.playerHealth.hitPoints >= player.playerHealth.maximumHitPoints * 0.5f && realHealth >= player.playerHealth.maximumHitPoints * 0.1f)
				{
					player.transform.SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver);
				}
				player.playerHealth.hitPoints = player.playerHealth.hitPoints + realHealth;
				player.playerHealth.hitPoints = UnityEngine.Mathf.Min(player.playerHealth.hitPoints, player.playerHealth.maximumHitPoints);

				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.HealthBag:
				// Once the carry limit is reached, the pickup stays in the world so it can be
				// taken later.
				if (player.GetInventoryCount(PickupType.HealthBag) >= player.maxCarriedHealthBags)
				{
					player.InfoText("Can't carry one more " + player.inventory [index].inventoryName);
					return;
				}
				if (player.inventory.Length >= index)
				{
					player.InfoText(player.inventory[index].inventoryName + " found");
					player.inventory[index].amount += amount; 
					if (player.inventory[player.currentInventory].amount <= 0)
					{
						player.currentInventory = index;
					}
				}
				
				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.Food:
				if (player.GetInventoryCount(PickupType.Food) >= player.maxCarriedFood)
				{
					player.InfoText("Can't carry one more " + player.inventory[index].inventoryName);
					return;
				}
				if (player.inventory.Length >= index)
				{
					player.InfoText(player.inventory[index].inventoryName + " found");
					player.inventory[index].amount += amount; 
					if (player.inventory[player.currentInventory].amount <= 0)
					{
						player.currentInventory = index;
					}
				}
				
				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.Item:
				player.FoundItem(index, amount);
				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.Drugs:
				if (player.inventory.Length >= index)
				{
					player.InfoText(player.inventory[index].inventoryName + " found");
					player.inventory[index].amount += amount; 
					if (player.inventory[player.currentInventory].amount <= 0)
					{
						player.currentInventory = index;
					}
				}

				used = true;
				StartCoroutine(PickupActions());
				break;
			case PickupType.Armor:
				// Armour is refused only when the player already wears it at full strength.
				// Otherwise it is always restored to maxArmor.
				if (player.playerHealth.hasArmor && player.playerHealth.armor >= player.playerHealth.maxArmor)
				{
					return;
				}
				player.InfoText("Armor found");
				player.playerHealth.hasArmor = true;
				if (player.playerHealth.armorObject != null)
				{
					player.playerHealth.armorObject.SetActive(true);
				}
				player.playerHealth.armor = player.playerHealth.maxArmor;
				used = true;
				StartCoroutine(PickupActions());
				break;
		}
	}

	/// <summary>
	/// Gives a weapon, ammo, or both. replaceWeapon means a one-slot loadout where picking up a new
	/// weapon drops the held one. ammoAmount is only what fits below weaponMaxClips and is used for
	/// display.
	/// </summary>
	public virtual void PickupAmmo(Player player, int index) // Gives ammo to player
	{
		var replaceWeapon = player.maxCarriedWeapons == 1 && GameStatus.autoselectWeapon;
		var weaponsFull = player.GetWeaponsCount() >= player.maxCarriedWeapons;
		var weaponHasFullCase = false;
		int ammoAmount = 0;
		if (player.weapons[index].weapon != null)
		{
			// With 5 maximum clips, 3 held and an amount of 4, the display shows 2.
			ammoAmount = Mathf.Min(amount, player.weapons[index].weaponMaxClips - player.weapons[index].weapon.clips);
			weaponHasFullCase = player.weapons[index].weapon.clips >= player.weapons[index].weaponMaxClips || ammoAmount == 0;
		}
	
		if (player.weapons[index].weapon == null)
		{
			// The player lacks this weapon and there is no room for it, so nothing is given and
			// the pickup stays.
			if (replaceWeapon ? player.weapons[index].hasWeapon : weaponsFull)
			{
				if (pickupType == PickupType.Weapon && !player.weapons[index].hasWeapon)
				{
					player.InfoText("Can't carry more weapons");
				}
				return;
			}
		}

		// For the Weapon type this returns only when the weapon could not be added and there is no
		// room for ammo either. Ammo pickups return whenever the clips are full.
		if (player.weapons[index].weapon != null && (pickupType == PickupType.Weapon ? (replaceWeapon ? player.weapons[index].hasWeapon && weaponHasFullCase : (weaponsFull && weaponHasFullCase)) : weaponHasFullCase))
		{
			if (pickupType == PickupType.Weapon && !player.weapons[index].hasWeapon)
			{
				player.InfoText("Can't carry more weapons");
			}
			return;
		}

		if (pickupType == PickupType.Weapon && (replaceWeapon ? !player.weapons[index].hasWeapon : (!weaponsFull && !player.weapons[index].hasWeapon)))
		{
			if (player.weapons[index].weapon == null || ammoAmount == 0)
			{
				// The score is awarded only when a weapon arrives together with ammo. A bare
				// weapon gives no points.
				currScore = 0;
				player.InfoText(player.weapons[index].weaponName);
			}
			else
			{
				player.InfoText(player.weapons[index].weaponName + " and " + ammoAmount + " " + player.weapons[index].ammoName);
			}

			if (replaceWeapon && weaponsFull)
			{
				// If the current slot holds nothing droppable, the lowest-index owned weapon above
				// slot 0 is dropped. Slot 0 is never chosen, and the last slot is the fallback.
				if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].droppableWeapon == null)
				{
					var toReplace = player.weapons.Length - 1;
					for (var i = player.weapons.Length - 1; i >= 1; i--)
					{
						if (player.weapons[i].hasWeapon)
						{
							toReplace = i;
						}
					}
					player.Drop(toReplace, false);
				}
				else
				{
					player.Drop(player.currentWeapon, false);
				}
			}

			player.ActivateWeapon(index, true, false);

			if (GameStatus.autoselectWeapon)
			{
				player.currentWeapon = player.FindPrimary(index);
				player.BroadcastMessage("SelectCurrentWeapon", player.currentWeapon);
			}
			// Forces removal of this object because the weapon itself was taken.
			deleteAfterUse = true;
			StartCoroutine(PickupActions());
		}
		else if (player.weapons[index].weapon != null && !weaponHasFullCase)
		{
			player.InfoText(ammoAmount + " " + player.weapons[index].ammoName);
			// A Weapon pickup that only gave ammo stays usable. Its amount is zeroed below, so
			// later touches give no more clips.
			if (pickupType != PickupType.Weapon)
			{
				used = true;
			}
			StartCoroutine(PickupActions());
		}

		if (player.weapons[index].weapon != null && !weaponHasFullCase)
		{
			// The amount is added and then clamped to weaponMaxClips, so the clips never pass the
			// maximum.
			player.weapons[index].weapon.clips = player.weapons[index].weapon.clips + amount;
			player.weapons[index].weapon.clips = Mathf.Min(player.weapons[index].weapon.clips, player.weapons[index].weaponMaxClips);
			amount = 0;
		}
	}

	/// <summary>
	/// Takes effect only before Start, since the amount is rolled there.
	/// </summary>
	public virtual void SetAmount(int newAmount)
	{
		amountMin = newAmount;
		amountMax = newAmount;
	}

	public virtual void OnTriggerStay(Collider col)
	{
		// A droppable weapon cannot be picked up while its mover is still busy.
		if (mover && mover.busy)
		{
			return;
		}

		var player = (Player)col.GetComponent(typeof(Player));
		if (used || player == null)
		{
			return;
		}

		ApplyPickup(player);
	}

	public virtual IEnumerator PickupActions()
	{
		// The test is on currScore, but the value awarded is score.
		if (currScore != 0) // If you also need to score something, this object will award points
		{
			var ls = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
			ls.LevelScore(score, pickupType == PickupType.Score);
		}

		if (sound)
		{
			LevelStatus.PlayAudioClip(sound, 1.0f, 1.0f, transform.position, pickupVolume);
		}
		
		// When an animation clip exists, removal and saving wait for the clip to finish.
		if (GetComponent<Animation>() && GetComponent<Animation>().clip) // While getting a powerup, this object may play an animation
		{
			GetComponent<Animation>().Play();
			yield return new WaitForSeconds(GetComponent<Animation>().clip.length);
		}

		if (deleteAfterUse) // Destroy the object when it finished playing the animation
		{
			Spawner.Destroy(gameObject);

			// The save is recorded after Destroy is called. It works because Destroy does not
			// interrupt this coroutine before it ends.
			if (saveState) // This appends this object to be restored on the next level visit
			{
				SaveState();
			}
		}
	}

	/// <summary>
	/// Runs only when saveState is set. It removes this pickup if it was already taken in the
	/// current game.
	/// </summary>
	public virtual IEnumerator CheckState()
	{
		yield return Time.timeSinceLevelLoad > 0; // Delay so the gameStatus load won't override this method

		// Outside arcade mode the key is prefixed with the level index, so objects with the same
		// name on different levels keep separate states. ResetState relies on this form.
		objectName = (!LevelStatus.gameStatus.arcadeMode) ? GameStatus.currLevelIndex + name : name;

		LevelStatus.gameStatus.pickups.Add(name);
		
		if (deleteIfPlayerHasIt && pickupType == PickupType.Weapon)
		{
			if (LevelStatus.player.weapons[index].hasWeapon)
			{
				Spawner.Destroy(gameObject);
				yield break;
			}
		}
		else if (PlayerPrefs.HasKey(objectName) && PlayerPrefs.GetInt("counter" + objectName) == LevelStatus.gameStatus.newGameCounter)  // Restore the state of this object
		{
			if ((!LevelStatus.gameStatus.arcadeMode) ? PlayerPrefs.GetInt(objectName) <= LevelStatus.gameStatus.completedQuestsCounter : PlayerPrefs.GetInt(objectName) < GameStatus.currLevelIndex)
			{
				Spawner.Destroy(gameObject);
				yield break;
			}
		}
	}

	public virtual void SaveState()
	{
		LevelStatus.gameStatus.counterStates.Add("counter" + objectName);
		LevelStatus.gameStatus.saveStates.Add(objectName);
	}
	
	/// <summary>
	/// Deletes both key forms: the bare name in arcade mode, or the name with each level index
	/// otherwise.
	/// </summary>
	public virtual void ResetState() // Run this method to forget the state of this component and respawn it as new
	{
		if (LevelStatus.gameStatus.arcadeMode)
		{
			if (PlayerPrefs.HasKey("counter" + name))
			{
				PlayerPrefs.DeleteKey("counter" + name);
			}
			if (PlayerPrefs.HasKey(name))
			{		
				PlayerPrefs.DeleteKey(name);
			}
		}
		else
		{
			for (var i = 0; i < LevelStatus.gameStatus.levels.Length; i++)
			{
				if (PlayerPrefs.HasKey("counter" + i + name))
				{
					PlayerPrefs.DeleteKey("counter" + i + name);
				}
				if (PlayerPrefs.HasKey(i + name))
				{		
					PlayerPrefs.DeleteKey(i + name);
				}
			}
		}
	}
	
	public Pickup()
	{
		pickupType = PickupType.Health;
		amountMin = 10;
		amountMax = 30;
		pickupVolume = 1f;
	}
}

// The pickups of a level, as the inspector holds them: a row 4 m south of the start, eastward, of one pickup of
// each kind (health that comes back after its time, armor, a life, money, food, painkillers, a medkit, rifle clips,
// a pistol: the rifle and pistol are the player's weapon slots 0 and 1), a purse west of it, and the player's
// inventory slots they fill. A pickup is a trigger with Pickup, its sound and amount; the slots are added to the
// player's inventory (an existing slot of the same name is reused).
using UnityEngine;

public static class PickupsBuilder
{
	public static void Build(string level)
	{
		GameObject health = Pickup(null, "HealthPack", PickupType.Health, 0, Vector3.zero, 25, "HealthPickup");
		health.SetActive(false);
		PickupRespawn respawn = new GameObject("HealthPackRespawn").AddComponent<PickupRespawn>();
		respawn.transform.position = new Vector3(4, 0, -4);
		respawn.enemyPrefab = new[] { Engine.MakePrefab(health) };
		respawn.respawnPoint = respawn.gameObject;
		respawn.respawnSound = Designer.Clip("PickupRespawn", 0.5f);
		respawn.respawnDelay = 10f;

		Pickup(null, "Armor", PickupType.Armor, 0, new Vector3(7, 0, -4), 1, "ArmorPickup");
		Pickup(null, "ExtraLife", PickupType.Life, 0, new Vector3(10, 0, -4), 1, "LifePickup");
		// Once taken and saved, the money stays taken in a loaded game (SaveLoadState).
		Pickup(null, "Money", PickupType.Score, 0, new Vector3(13, 0, -4), 50, "Coins").AddComponent<SaveLoadState>();
		Pickup(null, "Purse", PickupType.Score, 0, new Vector3(-4, 0, -4), 30, "Coins");
		Pickup(null, "CannedFood", PickupType.Food, Slot("Canned food", PickupType.Food, 30, 20), new Vector3(16, 0, -4), 1, "ItemFound");
		Pickup(null, "Painkillers", PickupType.Drugs, Slot("Painkillers", PickupType.Drugs, 40, 40), new Vector3(19, 0, -4), 1, "ItemFound");
		Pickup(null, "Medkit", PickupType.HealthBag, Slot("Medkit", PickupType.HealthBag, 50, 60), new Vector3(22, 0, -4), 1, "ItemFound");
		Pickup(null, "RifleClips", PickupType.Ammo, 0, new Vector3(25, 0, -4), 2, "AmmoPickup");
		Pickup(null, "Pistol", PickupType.Weapon, 1, new Vector3(28, 0, -4), 1, "WeaponPickup");
		Slot("Radio parts", PickupType.Item, 0, 0);
	}

	/// <summary>A pickup (under parent, or a root) giving amount of its kind, taken away once used.</summary>
	public static GameObject Pickup(GameObject parent, string name, PickupType type, int index, Vector3 position, int amount, string sound)
	{
		GameObject go = DoorsBuilder.Zone(name, position, Vector3.one);
		if (parent != null) go.transform.parent = parent.transform;
		Pickup pickup = go.AddComponent<Pickup>();
		pickup.pickupType = type;
		pickup.index = index;
		pickup.amountMin = pickup.amountMax = amount;
		pickup.sound = Designer.Clip(sound, 0.5f);
		pickup.deleteAfterUse = true;
		return go;
	}

	/// <summary>The index of the player's inventory slot of this name; the slot is added when the player has none.</summary>
	public static int Slot(string name, PickupType type, int points, int price)
	{
		Player player = GameObject.FindWithTag("Player").GetComponentInParent<Player>();
		for (int i = 0; i < player.inventory.Length; i++)
			if (player.inventory[i].inventoryName == name)
			{
				if (player.inventory[i].price == 0) player.inventory[i].price = price;
				return i;
			}
		Inventory[] inventory = new Inventory[player.inventory.Length + 1];
		player.inventory.CopyTo(inventory, 0);
		inventory[player.inventory.Length] = new Inventory { inventoryType = type, points = points, price = price, inventoryName = name, inventoryTexture = Designer.Texture(name.Replace(' ', '_') + "Icon") };
		player.inventory = inventory;
		return inventory.Length - 1;
	}
}

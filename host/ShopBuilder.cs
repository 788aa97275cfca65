// The trader west of the start, as the inspector holds him: walking into his stall (or pressing Action at his
// counter) opens the shop (Shop), which sells a pistol, clips for the rifle and pistol, armor, lives, medkits and
// food for the player's money and buys the player's goods back at its commission. The prices are the player's:
// weapons and clips in his Weapons slots, armor and lives in PlayerHealth, the rest in his inventory slots.
using UnityEngine;

public static class ShopBuilder
{
	public static void Build()
	{
		Player player = GameObject.FindWithTag("Player").GetComponentInParent<Player>();
		player.playerHealth.armorPrice = 150;
		player.playerHealth.lifePrice = 300;
		player.weapons[0].weaponPrice = 800;
		player.weapons[0].ammoPrice = 40;
		player.weapons[1].weaponPrice = 300;
		player.weapons[1].ammoPrice = 20;

		GameObject stall = DoorsBuilder.Zone("TraderStall", new Vector3(-10, 0, 0), new Vector3(2, 2, 3));
		stall.AddComponent<AudioSource>().playOnAwake = false;
		Shop shop = stall.AddComponent<Shop>();
		shop.goods = new Goods[]
		{
			Goods(PickupType.Weapon, 1, 1),
			Goods(PickupType.Ammo, 0, 10),
			Goods(PickupType.Ammo, 1, 10),
			Goods(PickupType.Armor, 0, 2),
			Goods(PickupType.Life, 0, 3),
			Goods(PickupType.HealthBag, PickupsBuilder.Slot("Medkit", PickupType.HealthBag, 50, 60), 5),
			Goods(PickupType.Food, PickupsBuilder.Slot("Canned food", PickupType.Food, 30, 20), 5),
		};
		GameObject counter = Designer.Child(stall, "Counter", new Vector3(-1.5f, 0.5f, 0));
		counter.AddComponent<BoxCollider>().size = new Vector3(1, 1, 3);
		shop.touchObject = counter;
	}

	static Goods Goods(PickupType type, int index, int amount)
	{
		return new Goods(type, index, amount, 0, 0, 0, null, null);
	}
}

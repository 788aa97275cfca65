/*
 * Serializable record of one inventory slot, defaulting to the HealthBag pickup type; maxPoints is
 * kept out of serialization.
 */
using UnityEngine;

[System.Serializable]
public class Inventory
{
	public PickupType inventoryType;
	public int amount;
	public int points;
	public int price;
	public string inventoryName;
	public Texture inventoryTexture;
	[System.NonSerialized]
	public float maxPoints;

	public Inventory()
	{
		this.inventoryType = PickupType.HealthBag;
	}
}

/*
 * A serializable shop or pickup entry in which only the type, index and amount are persisted,
 * while the display and pricing data are filled in at runtime.
 */
using UnityEngine;

[System.Serializable]
public class Goods
{
	public PickupType goodsType = PickupType.Weapon;
	public int index;
	public int amount;
	
	/// <summary>
	/// The NonSerialized fields are excluded from serialization, so they keep whatever the
	/// constructor or later code assigns.
	/// </summary>
	[System.NonSerialized]
	public int price;
	[System.NonSerialized]
	public int points;
	[System.NonSerialized]
	public float maxPoints;
	[System.NonSerialized]
	public string name;
	[System.NonSerialized]
	public Texture texture;
	
	public Goods(PickupType goodsType, int index, int amount, int price, int points, float maxPoints, string name, Texture texture)
	{
		this.goodsType = goodsType;
		this.index = index;
		this.amount = amount;
		this.price = price;
		this.points = points;
		this.maxPoints = maxPoints;
		this.name = name;
		this.texture = texture;
	}
}

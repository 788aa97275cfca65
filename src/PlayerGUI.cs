/*
 * Groups the player's HUD text and texture references for assignment in the inspector.
 * ButtonController.SwitchWeaponInventory shows either the weapon entries or the inventory entries.
 * The NonSerialized fields hold values set while running, not saved settings.
 */
using UnityEngine;

[System.Serializable]
public class PlayerGUI
{
	public GUIText enemiesGUI;
	public GUIText bossesGUI;
	public GUIText itemsGUI;
	public GUIText scoreGUI;
	public GUITexture healthGUI;
	public GUITexture oxigenGUI;
	public GUITexture foodGUI;
	public GUITexture armorGUI;
	public GUIText livesGUI;
	public GUIText burstModeGUI;
	public GUIText bulletsLeftGUI;
	public GUIText clipsGUI;
	public GUITexture weaponGUI;
	public GUITexture crosshairGUI;
	public GUITexture scopeGUI;
	public GUITexture inventoryGUI;
	public GUIText invNameGUI;
	public GUIText invAmountGUI;
	public GUIText invPointsGUI;
	public GUIText infoTextGUI;
	[System.NonSerialized]
	public FadeGUITexture oxigenFadeGUI;
	[System.NonSerialized]
	public FadeGUITexture foodFadeGUI;
	[System.NonSerialized]
	public float scopeAspect;
	[System.NonSerialized]
	public Vector3 scopePosition;
}

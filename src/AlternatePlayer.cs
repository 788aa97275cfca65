/*
 * Serializable settings for an alternate player: whether it is used, which weapon slot it starts
 * with, where it stands, and an extra level name.
 */
using UnityEngine;

[System.Serializable]
public class AlternatePlayer
{
	public bool useAlternatePlayer;
	public int currentWeapon = 1;
	public Transform position;
	public string additionalLevel = "";
}

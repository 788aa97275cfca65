using UnityEngine;

/// <summary>
/// One arm of an ArmIK: its three bones and where the hand should go. aimWeapon is the weapon's
/// left-arm position, set by the weapon scripts; adjustment weighs the pull (0 off, 1 fully on it).
/// </summary>
[System.Serializable]
public class ArmChain {

	public Transform upperArm;
	public Transform forearm;
	public Transform hand;
	
	public Transform aimWeapon;
	public float adjustment;
}

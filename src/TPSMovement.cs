/*
 * Holds third-person movement settings: joystick references, rotation speed, speed multipliers and
 * run/rest times, with defaults set in the constructor, e.g. walking at 0.5 and aiming or
 * crouching at 0.8. The NonSerialized fields carry runtime state; canAim starts true.
 */
using UnityEngine;

[System.Serializable]
public class TPSMovement
{
	public Joystick movementJoystick;
	public Joystick jumpJoystick;
	public Joystick aimJoystick;
	public Joystick fireJoystick;
	public int fireTapCount;
	public float maxRotationSpeed;
	public float aimMultiplier;
	public float crouchMultiplier;
	public float walkMultiplier;
	public bool defaultIsWalk;
	public float waterMultiplier;
	public float depthToReduceSpeed;
	public float minHealthMultiplier;
	public float maxRunTime;
	public float minRestTime;
	public AudioClip restSound;
	[System.NonSerialized]
	public bool canAim;
	[System.NonSerialized]
	public float currWalkMultiplier;
	[System.NonSerialized]
	public float lastRunTime;
	[System.NonSerialized]
	public float lastRestTime;

	public TPSMovement()
	{
		this.fireTapCount = 2;
		this.maxRotationSpeed = 540f;
		this.aimMultiplier = 0.8f;
		this.crouchMultiplier = 0.8f;
		this.walkMultiplier = 0.5f;
		this.waterMultiplier = 0.6f;
		this.depthToReduceSpeed = 0.6f;
		this.minHealthMultiplier = 0.4f;
		this.maxRunTime = 90f;
		this.minRestTime = 1f;
		this.canAim = true;
	}
}

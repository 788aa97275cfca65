/*
 * Serialized first-person movement settings: four joysticks, a fire tap count, a rotation speed
 * cap, crouch, walk, water and minimum-health multipliers, and a water depth value.
 */
using System;
using UnityEngine;

[Serializable]
public class FPSMovement
{
    public Joystick movementJoystick;
    public Joystick jumpJoystick;
    public Joystick aimJoystick;
    public Joystick fireJoystick;
    public int fireTapCount = 2;
    public float maxRotationSpeed = 540f;
    public float crouchMultiplier = 0.8f;
    public float walkMultiplier = 0.5f;
    public bool defaultIsWalk;
    public float waterMultiplier = 0.6f;
    public float depthToReduceSpeed = 0.6f;
    public float minHealthMultiplier = 0.4f;
    /// <summary>
    /// Runtime-only, and starts true in every new instance.
    /// </summary>
    [NonSerialized]
    public bool canAim = true;
}

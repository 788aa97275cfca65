/*
 * Three serialized left-hand flags: always snap to the weapon, including jump, including idle.
 */
using System;
using UnityEngine;

[Serializable]
public class FPSLeftHand
{
    public bool alwaysSnapHandToWeapon;
    public bool includingJump;
    public bool includingIdle;
}

/*
 * Holds serialized sliding settings: an on/off flag, the sliding speed, and the amounts of
 * sideways and speed control.
 */
using System;
using UnityEngine;

[Serializable]
public class CharacterMotorSliding
{
    public bool enabled = true;
    public float slidingSpeed = 15;
    public float sidewaysControl = 1f;
    public float speedControl = 0.4f;
}

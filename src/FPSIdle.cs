/*
 * Idle sounds and a time threshold; the NonSerialized fields hold runtime state that Unity neither
 * saves nor shows.
 */
using System;
using UnityEngine;

[Serializable]
public class FPSIdle
{
    public AudioClip[] idleSounds;
    public float idleTimeThreshold = 5.0f;
    [NonSerialized]
    public bool doWaiting;
    [NonSerialized]
    public float idleTimer;
    [NonSerialized]
    public string waitingAnimation;
}

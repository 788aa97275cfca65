/*
 * Third-person idle clips, their spine Transform, idle sounds and a threshold, plus NonSerialized
 * runtime state. UnarmedTPSPlayerCorrections replaces idleAnimations at runtime.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSIdle
{
    public AnimationClip[] idleAnimations;
    public Transform idleAnimSpine;
    public AudioClip[] idleSounds;
    public float idleTimeThreshold = 5.0f;
    [NonSerialized]
    public bool doWaiting;
    [NonSerialized]
    public float idleTimer;
    [NonSerialized]
    public string waitingAnimation;
}

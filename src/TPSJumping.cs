/*
 * Holds third-person jump and fall settings (clip, start time, sounds, landing crouch amount, fall
 * threshold, falling damage, injured and dead heights) beside NonSerialized runtime state.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSJumping
{
    public AnimationClip jumpingAnimation;
    public float jumpTimeStart;
    public AudioClip jumpingSound;
    public AudioClip landingSound;
    /// <summary>
    /// UnarmedTPSPlayerCorrections overwrites this while unarmed and later restores the value it
    /// captured in Awake.
    /// </summary>
    public float jumpLandCrouchAmount;
    public float fallTimeThreshold;
    public bool fallingDamage;
    public float injuredHeight;
    public float deadHeight;
    [NonSerialized]
    public bool doJumping;
    [NonSerialized]
    public bool jump;
    [NonSerialized]
    public bool superJump;
    [NonSerialized]
    public bool canJump = true;
    [NonSerialized]
    public bool doJump;
    [NonSerialized]
    public float currJumpHeight;
    [NonSerialized]
    public float fallingTimer;
    [NonSerialized]
    public float startingHeight;

    /// <summary>
    /// Defaults are set here, not in field initializers; on a serialized instance, the saved
    /// inspector values then replace them.
    /// </summary>
    public TPSJumping()
    {
        jumpLandCrouchAmount = 1.4f;
        fallTimeThreshold = 0.2f;
        fallingDamage = true;
        injuredHeight = 4f;
        deadHeight = 8f;
    }
}

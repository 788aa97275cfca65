/*
 * Holds first-person jump and fall settings (sounds, landing crouch time, fall threshold, falling
 * damage, injured and dead heights) next to NonSerialized runtime state.
 */
using System;
using UnityEngine;

[Serializable]
public class FPSJumping
{
    public AudioClip jumpingSound;
    public AudioClip landingSound;
    public float jumpLandCrouchTime;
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
    public FPSJumping()
    {
        jumpLandCrouchTime = 0.5f;
        fallTimeThreshold = 0.2f;
        fallingDamage = true;
        injuredHeight = 4f;
        deadHeight = 8f;
    }
}

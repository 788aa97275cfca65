/*
 * Serialized third-person animation setup for each weapon slot: reload and weapon-change clips for
 * standing and crouching, a setTimeForChange flag with a 0.3 default time, group names for normal
 * and crouched states (plain, aim and fire), matching noLocomotion clips, and a hand-snap flag.
 */
using System;
using UnityEngine;

[Serializable]
public class TPSAnims
{
    public AnimationClip reloadAnim;
    public AnimationClip crouchReloadAnim;
    public AnimationClip changeWeaponAnim;
    public AnimationClip crouchChangeWeapon;
    public bool setTimeForChange;
    public float timeForChangeWeapon = 0.3f;
    public string normalGroup;
    public string normalAimGroup;
    public string normalFireGroup;
    public string crouchGroup;
    public string crouchAimGroup;
    public string crouchFireGroup;
    /// <summary>
    /// UnarmedTPSPlayerCorrections compares the current slot's noLocomotionStand with its own clip
    /// to decide whether the player counts as unarmed.
    /// </summary>
    public AnimationClip noLocomotionStand;
    public AnimationClip noLocomotionStandAim;
    public AnimationClip noLocomotionStandFire;
    public AnimationClip noLocomotionCrouch;
    public AnimationClip noLocomotionCrouchAim;
    public AnimationClip noLocomotionCrouchFire;
    public bool alwaysSnapHandToWeapon;
}

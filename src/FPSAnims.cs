/*
 * Groups the first-person animation setup for serialization: the Animation component that plays
 * the clips; stand, walk and run clips, each in plain, aim and shoot forms; reload, weapon-change,
 * deactivate, jump and idle clips; and a weapon-change timing flag and time.
 */
using System;
using UnityEngine;

[Serializable]
public class FPSAnims
{
    public Animation animatedMesh;//mesh object with animation
    public AnimationClip standAnim;
    public AnimationClip standAimAnim;
    public AnimationClip standShootAnim;
    public AnimationClip walkAnim;
    public AnimationClip walkAimAnim;
    public AnimationClip walkShootAnim;
    public AnimationClip runAnim;
    public AnimationClip runAimAnim;
    public AnimationClip runShootAnim;
    public AnimationClip reloadAnim;
    public AnimationClip changeWeaponAnim;
    public bool setTimeForChange;
    public float timeForChangeWeapon = 0.3f;
    public AnimationClip deactivateAnimation;
    public AnimationClip jumpingAnimation;
    public AnimationClip[] idleAnimations;
}

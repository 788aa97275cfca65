/*
 * Switches the third-person player between two sets of values, depending on whether the current
 * weapon slot counts as unarmed. It counts as unarmed when there is no weapon object, hasWeapon is
 * false, or its noLocomotionStand equals this component's clip. Awake captures the original motor
 * speeds, walk multiplier, landing crouch amount and idle clips. Update applies this component's
 * values on the first unarmed frame and restores the captured ones on the first armed frame. The
 * unarmed flag decides which branch is due, and checkAgain forces the current branch to run once
 * more.
 */
using Boo.Lang.Runtime;
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Unarmed TPSPlayer Corrections")]
public class UnarmedTPSPlayerCorrections : MonoBehaviour {

    public AnimationClip noLocomotionStand;
    public float maxForwardSpeed = 4;
    public float maxSidewaysSpeed = 4;
    public float maxBackwardsSpeed = 4;
    public float walkMultiplier = 0.5f;
    public float jumpLandCrouchAmount;
    public int idleAnimsSize = 1;

    /// <summary>
    /// Setting checkAgain from outside reapplies the current state's values on the next Update,
    /// even without a state change; each branch clears it.
    /// </summary>
    [HideInInspector]
    public bool checkAgain;

    CharacterMotor cm;
    Player player;
    TPSAnimation tpsAnim;
    float currForwardSpeed;
    float currSidewaysSpeed;
    float currBackwardsSpeed;
    float currWalkMultiplier;
    float currLandCrouchAmount;
    /// <summary>
    /// True after Awake finds the slot unarmed or after the restore branch runs; false after the
    /// unarmed values are applied. This toggling makes each branch run once per change.
    /// </summary>
    bool unarmed = true;
    /// <summary>
    /// A copy of the inspector's idle clips taken in Awake; both branches rebuild
    /// tpsIdle.idleAnimations from it.
    /// </summary>
    UnityScript.Lang.Array idleAnimations;

    public virtual void Awake()
    {
        cm = GetComponent<CharacterMotor>();
        player = GetComponent<Player>();
        tpsAnim = GetComponent<TPSAnimation>();
        currForwardSpeed = cm.movement.maxForwardSpeed;
        currSidewaysSpeed = cm.movement.maxSidewaysSpeed;
        currBackwardsSpeed = cm.movement.maxBackwardsSpeed;
        // Captured from tpsMovement.walkMultiplier, but written back later to
        // tpsMovement.currWalkMultiplier.
        currWalkMultiplier = tpsAnim.tpsMovement.walkMultiplier;
        currLandCrouchAmount = tpsAnim.tpsJumping.jumpLandCrouchAmount;
        // Starts true if the slot is already unarmed, so the first Update applies the corrections.
        // Otherwise the first Update restores the captured values, which leaves them unchanged.
        unarmed = player.weapons[player.currentWeapon].weapon == null || !player.weapons[player.currentWeapon].hasWeapon || tpsAnim.tpsAnims[player.currentWeapon].noLocomotionStand == noLocomotionStand;
        idleAnimations = new UnityScript.Lang.Array(tpsAnim.tpsIdle.idleAnimations);
    }

    public virtual void Update()
    {
        //if the local player does not have a weapon or uses the unarmed stand animation, then we use corrections
        if (player.weapons[player.currentWeapon].weapon == null || !player.weapons[player.currentWeapon].hasWeapon
            || tpsAnim.tpsAnims[player.currentWeapon].noLocomotionStand == noLocomotionStand)
        {
            if (checkAgain || unarmed)
            {
                // Trims the idle list to the first idleAnimsSize clips of the saved copy, and only
                // when its length differs. Example: three original clips and idleAnimsSize 1 leave
                // just the first clip.
                if (tpsAnim.tpsIdle.idleAnimations.Length != idleAnimsSize)
                {
                    tpsAnim.tpsIdle.idleAnimations = new AnimationClip[idleAnimsSize];
                    for (int i = 0; i < tpsAnim.tpsIdle.idleAnimations.Length; i++)
                    {
                        // RuntimeServices.Coerce converts the untyped UnityScript Array element to
                        // AnimationClip.
                        tpsAnim.tpsIdle.idleAnimations[i] = (AnimationClip)RuntimeServices.Coerce(idleAnimations[i], typeof(AnimationClip));
                    }
                }
                cm.movement.maxForwardSpeed = maxForwardSpeed;
                cm.movement.maxSidewaysSpeed = maxSidewaysSpeed;
                cm.movement.maxBackwardsSpeed = maxBackwardsSpeed;
                tpsAnim.tpsMovement.currWalkMultiplier = walkMultiplier;
                tpsAnim.tpsJumping.jumpLandCrouchAmount = jumpLandCrouchAmount;
                checkAgain = false;
                unarmed = false;
            }
        }
        //otherwise if the local player has a weapon slot with some weapon or another animations, then
        else if (checkAgain || !unarmed)
        {
            // A length equal to idleAnimsSize marks the list as trimmed, so the full saved list is
            // rebuilt. If the original already had idleAnimsSize clips, the list is simply copied
            // back.
            if (tpsAnim.tpsIdle.idleAnimations.Length == idleAnimsSize)
            {
                tpsAnim.tpsIdle.idleAnimations = new AnimationClip[idleAnimations.length];
                for (int i = 0; i < tpsAnim.tpsIdle.idleAnimations.Length; i++)
                {
                    tpsAnim.tpsIdle.idleAnimations[i] = (AnimationClip)RuntimeServices.Coerce(idleAnimations[i], typeof(AnimationClip));
                }
            }
            cm.movement.maxForwardSpeed = currForwardSpeed;
            cm.movement.maxSidewaysSpeed = currSidewaysSpeed;
            cm.movement.maxBackwardsSpeed = currBackwardsSpeed;
            tpsAnim.tpsMovement.currWalkMultiplier = currWalkMultiplier;
            tpsAnim.tpsJumping.jumpLandCrouchAmount = currLandCrouchAmount;
            checkAgain = false;
            unarmed = true;
        }
    }
}

/*
 * Drives an enemy character's animation through either a legacy Animation component (when a is
 * set) or an Animator (when a is null), choosing the path per call by that null check. Start turns
 * the assigned clips into looping or clamped states on chosen layers. Each Update then turns the
 * body toward facingDirection, tracks jumps and falls with falling damage, plays random idle
 * variations after a period of stillness, sets the arm IK weight, and, for in-place characters,
 * picks stand, walk or run clips and emits footsteps. The public steering methods write
 * facingDirection and the motor's move input and speed. Reloading and PlayDamageAnim are
 * coroutines that hold the shared busy and noRepeat flags, and IsDead clears all of this state
 * whenever the component is enabled.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Animation")]
public class AIAnimation : MonoBehaviour
{
    /// <summary>
    /// When false, Start sets cd.weaponIndex to -1 and creates no aiming, shoot or reload states,
    /// and the Animator path never writes the "fire" or "backwards" parameters.
    /// </summary>
    public bool hasWeapon = true;

    public AnimalMovement aiMovement = new AnimalMovement();

    public AnimalNoLocomotion aiNoLocomotion = new AnimalNoLocomotion();

    public Transform spine;

    /// <summary>
    /// One entry per weapon, but only the entry at weaponIndex is ever read.
    /// </summary>
    public AIAnims[] aiAnims = new AIAnims[1];

    /// <summary>
    /// Only used on the Animator path, where layer 1's weight is blended toward 1 while crouch is
    /// set.
    /// </summary>
    public bool useCrouchLayer = false;

    public float crouchedControllerHeight = 0.9f;

    public float crouchedLookFromY = 0.8f;

    public AnimalDamage aiDamage = new AnimalDamage();

    public TPSJumping aiJumping = new TPSJumping();

    public AnimalIdle aiIdle = new AnimalIdle();

    public FPSLeftHand aiLeftHand = new FPSLeftHand();

    [HideInInspector]
    public Animation a;

    [HideInInspector]
    public Animator avatar;

    [HideInInspector]
    public CharacterDamage cd;

    [HideInInspector]
    public CharacterController controller;

    /// <summary>
    /// Chosen once in Start and used to build and look up the per-weapon state names such as
    /// "reload1".
    /// </summary>
    [HideInInspector]
    public int weaponIndex = 0;

    [HideInInspector]
    public float currControllerHeight;

    /// <summary>
    /// Target direction for turning, kept at length 1 or less; UpdateFacingDirection ignores it
    /// when its squared length is 0.01 or less.
    /// </summary>
    [HideInInspector]
    public Vector3 facingDirection;

    [HideInInspector]
    public bool aim;

    /// <summary>
    /// Set while a reload or damage animation runs; when the left hand always snaps to the weapon,
    /// arm IK is applied only while this is false.
    /// </summary>
    [HideInInspector]
    public bool busy;

    /// <summary>
    /// True while an idle variation is playing; the idle timer restarts whenever StopIdle clears
    /// it.
    /// </summary>
    [HideInInspector]
    public bool waiting;

    /// <summary>
    /// While true, every Update calls StopIdle, so no idle variation can start.
    /// </summary>
    [HideInInspector]
    public bool stopWaiting;

    [HideInInspector]
    public bool crouch;

    private Transform t;

    private CharacterMotor cm;

    private AIWeapons aiWeapons;

    private LegAnimator la;

    private ArmIK armIK;

    private Vector3 localVelocity;

    private float velocityMagnitude;

    /// <summary>
    /// Damping time for the Animator "waiting" parameter, so it glides toward the new idle index
    /// rather than jumping to it.
    /// </summary>
    private float speedDampTime = 0.2f;

    /// <summary>
    /// Index of the last chosen idle variation, fed to the Animator as a float.
    /// </summary>
    private float idleIndex;

    /// <summary>
    /// Smoothed crouch layer weight between 0 and 1.
    /// </summary>
    private float crouchValue;

    /// <summary>
    /// Separate from the motor's own grounded flag so that Update can detect the frame on which the
    /// two differ, which is when a take-off or a landing happens.
    /// </summary>
    private bool grounded = true;

    /// <summary>
    /// Volume captured at Start; landing and idle sounds use it, and playing an idle sound resets
    /// the source's volume to it.
    /// </summary>
    private float vol;

    public virtual void Start()
    {
        // Start reads aiWeapons, controller, cd and the AudioSource directly with no null checks,
        // so those components must be on this object.
        t = transform;
        a = GetComponent<Animation>();
        avatar = GetComponent<Animator>();
        controller = GetComponent<CharacterController>();
        cm = GetComponent<CharacterMotor>();
        cd = GetComponent<CharacterDamage>();
        aiWeapons = GetComponent<AIWeapons>();
        armIK = GetComponent<ArmIK>();
        // In-place characters have no LegAnimator to place feet, so footprints come from the two
        // feet set here, with the alternative mode switched off.
        if (aiNoLocomotion.hasNoLocomotion && cd.footprintsScript != null)
        {
            cd.footprintsScript.leftFoot = aiNoLocomotion.leftFoot;
            cd.footprintsScript.rightFoot = aiNoLocomotion.rightFoot;
            cd.footprintsScript.alternative = false;
        }
        // Example: 3 anim sets and 3 weapons with aiWeapons.weaponIndex 2 gives 2; 1 anim set and
        // 3 weapons gives 0.
        weaponIndex = (aiAnims.Length == aiWeapons.weapons.Length) ? aiWeapons.weaponIndex : 0;
        if (!hasWeapon)
        {
            cd.weaponIndex = -1;
        }
        currControllerHeight = controller.height;
        vol = GetComponent<AudioSource>().volume;
        // A category counts as present only when all four directions have clips. Emptying the
        // front array marks it as absent, because later code tests only the front length. Example:
        // impactLeft empty, so impactFront becomes empty, and light hits play nothing.
        if (aiDamage.impactBack.Length == 0 || aiDamage.impactLeft.Length == 0 || aiDamage.impactRight.Length == 0)
        {
            aiDamage.impactFront = new AnimationClip[0];
        }
        if (aiDamage.impactHeavyBack.Length == 0 || aiDamage.impactHeavyLeft.Length == 0 || aiDamage.impactHeavyRight.Length == 0)
        {
            aiDamage.impactHeavyFront = new AnimationClip[0];
        }
        if (aiDamage.deathBack.Length == 0 || aiDamage.deathLeft.Length == 0 || aiDamage.deathRight.Length == 0)
        {
            aiDamage.deathFront = new AnimationClip[0];
        }
        int i = 0;
        // Damage clips are looked up by their own names rather than added, so they must already be
        // states of the Animation component.
        if (a != null)
        {
            if (aiDamage.impactFront.Length != 0)
            {
                SetupAnimations(aiDamage.impactFront, false);
                SetupAnimations(aiDamage.impactBack, false);
                SetupAnimations(aiDamage.impactLeft, false);
                SetupAnimations(aiDamage.impactRight, false);
            }
            if (aiDamage.impactHeavyFront.Length != 0)
            {
                SetupAnimations(aiDamage.impactHeavyFront, false);
                SetupAnimations(aiDamage.impactHeavyBack, false);
                SetupAnimations(aiDamage.impactHeavyLeft, false);
                SetupAnimations(aiDamage.impactHeavyRight, false);
            }
            if (aiDamage.deathFront.Length != 0)
            {
                SetupAnimations(aiDamage.deathFront, false);
                SetupAnimations(aiDamage.deathBack, false);
                SetupAnimations(aiDamage.deathLeft, false);
                SetupAnimations(aiDamage.deathRight, false);
            }
            // Only the current weapon's set is added, named by index (for example "aiming0",
            // "shoot0", "reload0"), on layers 2, 3 and 4 and masked to the spine so that the legs
            // keep playing locomotion.
            if (a != null && hasWeapon)
            {
                for (i = 0; i < aiAnims.Length; i++)
                {
                    if (i == weaponIndex)
                    {
                        SetupAnimation(aiAnims[i].aimingAnim, "aiming" + i, 2, spine);
                        SetupAnimation(aiAnims[i].shootAnim, "shoot" + i, 3, spine);
                        SetupAnimation(aiAnims[i].reloadAnim, "reload" + i, 4, spine);
                    }
                }
            }
        }
        // Jumping is enabled only when a clip is assigned. ClampForever holds the last frame while
        // airborne, and starting with grounded false lets the first Update that sees the motor
        // grounded sync the flag through the landing branch.
        if (aiJumping.jumpingAnimation != null)
        {
            if (a != null)
            {
                a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
                if (aiNoLocomotion.hasNoLocomotion)
                {
                    a[aiJumping.jumpingAnimation.name].layer = 1;
                }
            }
            aiJumping.doJumping = true;
            grounded = false;
        }
        // With idleAnimSpine set, each idle clip gets a renamed copy on layer 2 masked to that
        // bone. Otherwise, in-place characters play the clip under its own name on layer 1.
        if (aiIdle.idleAnim.Length != 0)
        {
            if (a != null)
            {
                for (i = 0; i < aiIdle.idleAnim.Length; i++)
                {
                    if (aiIdle.idleAnim[i] != null)
                    {
                        if (aiIdle.idleAnimSpine != null)
                        {
                            SetupAnimation(aiIdle.idleAnim[i], "idleAnimation" + i, 2, aiIdle.idleAnimSpine);
                        }
                        else if (aiNoLocomotion.hasNoLocomotion)
                        {
                            a[aiIdle.idleAnim[i].name].layer = 1;
                        }
                    }
                }
            }
            // doWaiting is turned on even when a is null, so Animator-driven characters also get
            // idle variations.
            aiIdle.doWaiting = true;
        }
        if (a != null)
        {
            // Nothing plays until Update or IsDead picks a clip.
            a.playAutomatically = false;
            // In-place characters loop the current weapon's stand, walk and run clips; other
            // characters hand leg motion to LegAnimator, started here.
            if (aiNoLocomotion.hasNoLocomotion)
            {
                for (i = 0; i < aiAnims.Length; i++)
                {
                    if (i == weaponIndex)
                    {
                        if (aiAnims[i].noLocomotionStand != null)
                        {
                            a[aiAnims[i].noLocomotionStand.name].wrapMode = WrapMode.Loop;
                        }
                        if (aiAnims[i].noLocomotionWalk != null)
                        {
                            a[aiAnims[i].noLocomotionWalk.name].wrapMode = WrapMode.Loop;
                        }
                        if (aiAnims[i].noLocomotionRun != null)
                        {
                            a[aiAnims[i].noLocomotionRun.name].wrapMode = WrapMode.Loop;
                        }
                    }
                }
            }
            else
            {
                la = GetComponent<LegAnimator>();
                la.startAutomatically = true;
            }
        }
    }

    /// <summary>
    /// Adds the clip as a new state under newName, so the same clip can be used under several
    /// names. A mixing transform limits the state to the bones under animSpine. A null clip is
    /// silently skipped.
    /// </summary>
    public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer, Transform animSpine)
    {
        if (animationClip != null)
        {
            a.AddClip(animationClip, newName);
            if (animSpine != null)
            {
                a[newName].AddMixingTransform(animSpine);
            }
            a[newName].wrapMode = WrapMode.Loop;
            a[newName].layer = animLayer;
        }
    }

    /// <summary>
    /// ClampForever keeps the final frame, so a death pose stays put. In-place characters move
    /// these states to layer 100, above every other layer used here, so a hit or death overrides
    /// stand, walk and run.
    /// </summary>
    public virtual void SetupAnimations(AnimationClip[] damageAnimations, bool additive)
    {
        for (int i = 0; i < damageAnimations.Length; i++)
        {
            a[damageAnimations[i].name].wrapMode = WrapMode.ClampForever;
            if (additive)
            {
                a[damageAnimations[i].name].blendMode = AnimationBlendMode.Additive;
            }
            if (aiNoLocomotion.hasNoLocomotion)
            {
                a[damageAnimations[i].name].layer = 100;
            }
        }
    }

    /// <summary>
    /// Enabling the component again, for example after a respawn, runs the full state reset in
    /// IsDead.
    /// </summary>
    public virtual void OnEnable()
    {
        IsDead();
    }

    public virtual void Update()
    {
        // Turning happens every frame, even while jumping, but UpdateFacingDirection itself skips
        // it while hit, dead or without control.
        UpdateFacingDirection();
        velocityMagnitude = controller.velocity.magnitude;
        // The branches are ordered: a requested jump first, then take-off, then landing, then
        // counting fall time, then tracking the highest point.
        if (aiJumping.doJumping)
        {
            // The jump request is consumed here, so one request plays the jump clip once, starting
            // at jumpTimeStart.
            if (cm.inputJump)
            {
                cm.inputJump = false;
                grounded = false;
                aiJumping.jump = true;
                aiJumping.startingHeight = t.position.y;
                if (a != null)
                {
                    a.CrossFade(aiJumping.jumpingAnimation.name, 0.1f);
                    a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
                    a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
                }
                else
                {
                    avatar.SetBool("jump", true);
                }
            }
            else if (grounded && !cm.grounded)
            {
                aiJumping.startingHeight = t.position.y;
                grounded = false;
            }
            else if (!grounded && cm.grounded)
            {
                if (aiJumping.fallingTimer > aiJumping.fallTimeThreshold)
                {
                    if (aiJumping.landingSound != null && !cd.inWater && !cd.underWater)
                    {
                        GetComponent<AudioSource>().PlayOneShot(aiJumping.landingSound, vol);
                    }
                    if (aiJumping.fallingDamage && !cd.underWater)
                    {
                        if (Mathf.Abs(aiJumping.startingHeight - t.position.y) >= aiJumping.deadHeight)
                        {
                            this.BroadcastMessage("ApplyDamage", new DamageInfo(150, Vector3.zero, DamageType.Fall, false));
                        }
                        else if (Mathf.Abs(aiJumping.startingHeight - t.position.y) >= aiJumping.injuredHeight)
                        {
                            this.BroadcastMessage("ApplyDamage", new DamageInfo(50, controller.velocity, DamageType.Fall, false));
                        }
                    }
                }
                // Equal to jump or a long fall, which are exactly the cases where the jump clip
                // was started, so only those return to locomotion or stop the clip.
                if (aiJumping.jump || (!aiJumping.jump && aiJumping.fallingTimer > aiJumping.fallTimeThreshold))
                {
                    if (a != null)
                    {
                        if (!aiNoLocomotion.hasNoLocomotion)
                        {
                            a.CrossFade(aiAnims[weaponIndex].locomotionAnim, 0.1f);
                        }
                        else
                        {
                            a.Stop(aiJumping.jumpingAnimation.name);
                        }
                    }
                    else
                    {
                        avatar.SetBool("jump", false);
                    }
                }
                aiJumping.fallingTimer = 0;
                aiJumping.jump = false;
                grounded = true;
            }
            else if (!grounded && aiJumping.fallingTimer < aiJumping.fallTimeThreshold)
            {
                aiJumping.fallingTimer += Time.deltaTime;
                if (aiJumping.fallingTimer >= aiJumping.fallTimeThreshold && !aiJumping.jump)
                {
                    if (a != null)
                    {
                        a.CrossFade(aiJumping.jumpingAnimation.name, 0.2f);
                        a[aiJumping.jumpingAnimation.name].time = aiJumping.jumpTimeStart;
                        a[aiJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
                    }
                    else
                    {
                        avatar.SetBool("jump", true);
                    }
                }
            }
            else if (!grounded)
            {
                Vector3 position = t.position;
                if (position.y > aiJumping.startingHeight)
                {
                    aiJumping.startingHeight = t.position.y;
                }
            }
        }
        if (aiIdle.doWaiting)
        {
            // Because StopIdle also resets idleTimer, calling it each frame while moving means an
            // idle starts only after idleTimeThreshold seconds of continuous stillness on the
            // ground.
            if (velocityMagnitude > 0.01f || !grounded || stopWaiting || crouch)
            {
                StopIdle();
            }
            // A new variation starts either when the wait has elapsed with none playing, or when
            // the current one has finished. Example: still since time 10 with a threshold of 5
            // gives the first variation just after 15.
            if (!waiting && Time.time > aiIdle.idleTimer + aiIdle.idleTimeThreshold || (waiting && ((a != null) ? (a[aiIdle.waitingAnimation.name].time >= aiIdle.waitingAnimation.length) : (Time.time >= aiIdle.idleLengthTimer))))
            {
                // The same index selects the clip and its sound; a clip past the end of idleSounds
                // plays none.
                int index = UnityEngine.Random.Range(0, aiIdle.idleAnim.Length);
                idleIndex = index;
                // With spine copies, the clip is fetched from the renamed "idleAnimation" state,
                // so the name used below refers to the masked copy.
                if (a != null && aiIdle.idleAnimSpine != null)
                {
                    aiIdle.waitingAnimation = a["idleAnimation" + index].clip;
                }
                else
                {
                    aiIdle.waitingAnimation = aiIdle.idleAnim[index];
                }
                if (a != null)
                {
                    // Rewinding and clamping lets the state time reach the clip length, which is
                    // what the finish test above checks.
                    a[aiIdle.waitingAnimation.name].time = 0;
                    a[aiIdle.waitingAnimation.name].wrapMode = WrapMode.ClampForever;
                    a.CrossFade(aiIdle.waitingAnimation.name, 0.3f);
                }
                else
                {
                    // The Animator path has no state time to read, so the end is tracked as a
                    // clock time instead.
                    aiIdle.idleLengthTimer = Time.time + aiIdle.waitingAnimation.length;
                    avatar.SetBool("idle", true);
                }
                if (index < aiIdle.idleSounds.Length && aiIdle.idleSounds[index] != null)
                {
                    GetComponent<AudioSource>().clip = aiIdle.idleSounds[index];
                    GetComponent<AudioSource>().volume = vol;
                    GetComponent<AudioSource>().Play();
                }
                else
                {
                    GetComponent<AudioSource>().Stop();
                }
                waiting = true;
            }
        }
        // Weight 1 needs an aim weapon, the hand condition (aim, or not busy when always
        // snapping), and a situation: grounded and not idling, airborne with includingJump, or
        // idling with includingIdle. Every other case gets 0.
        if (armIK != null && armIK.arms[0].aimWeapon != null && ((!aiLeftHand.alwaysSnapHandToWeapon) ? aim : (!busy)) && ((grounded ? !waiting : aiLeftHand.includingJump) || (aiLeftHand.includingIdle && waiting)))
        {
            armIK.arms[0].adjustment = 1;
        }
        else if (armIK != null)
        {
            armIK.arms[0].adjustment = 0;
        }
        // For in-place characters, the actual speed picks stand (0.3 or less), and the motor's max
        // forward speed decides between walk and run.
        if (aiNoLocomotion.hasNoLocomotion)
        {
            localVelocity = t.InverseTransformDirection(controller.velocity);
            if (velocityMagnitude <= 0.3f)
            {
                if (a != null)
                {
                    a.CrossFade(aiAnims[weaponIndex].noLocomotionStand.name, 0.3f);
                }
                else
                {
                    avatar.speed = 1f;
                    avatar.SetFloat("speed", 0f);
                }
            }
            else if (cm.movement.maxForwardSpeed <= aiMovement.walkSpeed)
            {
                if (a != null)
                {
                    a.CrossFade(aiAnims[weaponIndex].noLocomotionWalk.name, 0.3f);
                    // Playback speed follows actual speed relative to walkSpeed, clamped to 0.5 to
                    // 2, and runs in reverse when moving backward. Example: walkSpeed 2 and
                    // velocity 1.5 give 0.75; velocity 0.6 gives 0.3, clamped to 0.5.
                    a[aiAnims[weaponIndex].noLocomotionWalk.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2f) * Mathf.Sign(localVelocity.z);
                }
                else
                {
                    avatar.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.walkSpeed, 0.5f, 2f);
                    avatar.SetFloat("speed", 0.5f);
                }
                // Feet alternate through swapFoot; if leftFoot is null, every step uses the right
                // foot.
                if (grounded && Time.time > aiNoLocomotion.footstepTimer)
                {
                    if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
                    {
                        this.BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
                        aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                    }
                    else if (aiNoLocomotion.rightFoot != null)
                    {
                        this.BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
                        aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                    }
                    this.BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                    if (a != null)
                    {
                        // Two steps per clip cycle at the current playback speed. Example: a clip
                        // of length 1.2 at speed 0.75 gives the next step 0.8 seconds later.
                        aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[weaponIndex].noLocomotionWalk.name].length / Mathf.Abs(a[aiAnims[weaponIndex].noLocomotionWalk.name].speed);
                    }
                    else
                    {
                        aiNoLocomotion.footstepTimer = Time.time + 0.5f * aiAnims[weaponIndex].noLocomotionWalk.length / Mathf.Abs(avatar.speed);
                    }
                }
            }
            else if (cm.movement.maxForwardSpeed > aiMovement.walkSpeed)
            {
                if (a != null)
                {
                    a.CrossFade(aiAnims[weaponIndex].noLocomotionRun.name, 0.3f);
                    // Same scaling as walking, but relative to runSpeed.
                    a[aiAnims[weaponIndex].noLocomotionRun.name].speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2f) * Mathf.Sign(localVelocity.z);
                }
                else
                {
                    avatar.speed = aiNoLocomotion.speedMultiplier * Mathf.Clamp(velocityMagnitude / aiMovement.runSpeed, 0.5f, 2f);
                    avatar.SetFloat("speed", 1f);
                }
                if (grounded && Time.time > aiNoLocomotion.footstepTimer)
                {
                    if (aiNoLocomotion.leftFoot != null && aiNoLocomotion.swapFoot)
                    {
                        this.BroadcastMessage("FootPrint", aiNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
                        aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                    }
                    else if (aiNoLocomotion.rightFoot != null)
                    {
                        this.BroadcastMessage("FootPrint", aiNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
                        aiNoLocomotion.swapFoot = !aiNoLocomotion.swapFoot;
                    }
                    this.BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                    if (a != null)
                    {
                        aiNoLocomotion.footstepTimer = Time.time + 0.5f * a[aiAnims[weaponIndex].noLocomotionRun.name].length / Mathf.Abs(a[aiAnims[weaponIndex].noLocomotionRun.name].speed);
                    }
                    else
                    {
                        aiNoLocomotion.footstepTimer = Time.time + 0.5f * aiAnims[weaponIndex].noLocomotionRun.length / Mathf.Abs(avatar.speed);
                    }
                }
            }
        }
        // Only on the Animator path are the controller parameters written each frame.
        if (a == null)
        {
            if (hasWeapon)
            {
                if (aiNoLocomotion.hasNoLocomotion)
                {
                    avatar.SetFloat("backwards", (localVelocity.z >= 0f) ? 0f : 1f);
                }
                // "fire" is 0 when not aiming, 0.5 when aiming, and 1 when the current universal
                // weapon reports shooting.
                avatar.SetFloat("fire", (!aim) ? 0f : ((aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null && aiWeapons.universalWeapons[aiWeapons.weaponIndex].shoot) ? 1f : 0.5f));
            }
            avatar.SetFloat("waiting", idleIndex, speedDampTime, Time.deltaTime);
            if (useCrouchLayer)
            {
                // The blend factor 20 times deltaTime is about 0.33 at 60 frames per second, so
                // crouching settles within a few frames.
                crouchValue = Mathf.SmoothStep(crouchValue, crouch ? 1f : 0f, 20f * Time.deltaTime);
                avatar.SetLayerWeight(1, crouchValue);
            }
        }
    }

    /// <summary>
    /// No turning while control is off, a damage animation is running, or the character is dead.
    /// </summary>
    public virtual void UpdateFacingDirection()
    {
        if (!cm.canControl || aiDamage.noRepeat || cd.isDead)
        {
            return;
        }
        if (facingDirection.sqrMagnitude > 0.01f)
        {
            // In the air, turning slows by the ratio of air to ground acceleration. Example: 360
            // with accelerations of 20 and 40 gives 180.
            float rotationSpeed = ((!cm.grounded) ? (aiMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration) : aiMovement.maxRotationSpeed);
            Vector3 newForward = ConstantSlerp(t.forward, facingDirection, rotationSpeed * Time.deltaTime);
            // Projecting onto the plane of t.up removes any pitch, so the body only turns about
            // its up axis.
            newForward = ProjectOntoPlane(newForward, t.up);
            t.rotation = Quaternion.LookRotation(newForward, t.up);
        }
    }

    /// <summary>
    /// Subtracts the part of v along normal, leaving the part that lies in the plane.
    /// </summary>
    public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
    {
        return v - Vector3.Project(v, normal);
    }

    /// <summary>
    /// Turns by at most angle degrees toward to. Example: 90 degrees apart with a step of 6 gives t
    /// of about 0.067, so 6 degrees. If the vectors already match and the step is positive, the
    /// division gives infinity and t becomes 1.
    /// </summary>
    public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
    {
        float t = Mathf.Min(1f, angle / Vector3.Angle(from, to));
        return Vector3.Slerp(from, to, t);
    }

    /// <summary>
    /// A layered idle (spine-masked or in-place) is simply stopped so the lower layers show
    /// through. A full-body idle cross-fades back to locomotion only on the ground and leaves
    /// airborne clips to the jump logic.
    /// </summary>
    public virtual void StopIdle()
    {
        if (waiting)
        {
            if (a != null)
            {
                if (aiIdle.idleAnimSpine != null || aiNoLocomotion.hasNoLocomotion)
                {
                    a.Stop(aiIdle.waitingAnimation.name);
                }
                else if (grounded)
                {
                    a.CrossFade(aiAnims[weaponIndex].locomotionAnim, 0.3f);
                }
            }
            else if (avatar != null)
            {
                avatar.SetBool("idle", false);
            }
            if (aiIdle.idleSounds.Length != 0)
            {
                GetComponent<AudioSource>().Stop();
            }
        }
        // Always restarts the idle countdown, even when no idle was playing.
        aiIdle.idleTimer = Time.time;
        waiting = false;
    }

    /// <summary>
    /// Speeds at or below minMovementSpeed clear the move input and leave maxForwardSpeed
    /// unchanged. Otherwise, deep water or being underwater scales the speed. Example: 4 with
    /// waterMultiplier 0.5 gives 2.
    /// </summary>
    public virtual void SetSpeed(float speed)
    {
        if (!(cm == null))
        {
            if (!(speed <= aiMovement.minMovementSpeed))
            {
                cm.movement.maxForwardSpeed = (((cd.waterScript != null && cd.waterScript.waterDepth > aiMovement.depthToReduceSpeed) || cd.underWater) ? (speed * aiMovement.waterMultiplier) : speed);
            }
            else
            {
                cm.inputMoveDirection = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Only changes the facing target. Lengths above 1 are normalized, shorter ones are kept, so a
    /// very short vector produces no turn.
    /// </summary>
    public virtual void RotateTowards(Vector3 direction)
    {
        facingDirection = direction;
        if (facingDirection.magnitude > 1f)
        {
            facingDirection = facingDirection.normalized;
        }
    }

    /// <summary>
    /// Ignored during a damage animation or after death.
    /// </summary>
    public virtual void MoveTowards(Vector3 direction)
    {
        if (!aiDamage.noRepeat && !cd.isDead)
        {
            facingDirection = direction;
            if (facingDirection.magnitude > 1f)
            {
                facingDirection = facingDirection.normalized;
            }
            // Scales maxForwardSpeed by the clamped cosine to the target, so the character slows
            // while turning and stops when facing away. Example: 60 degrees off turns 4 into 2,
            // and anything 90 degrees or more gives 0. The factor multiplies the current value, so
            // it compounds across calls unless SetSpeed rewrites the speed in between.
            if (!(aiMovement.minMovementSpeed <= 0f))
            {
                Vector3 forward = t.TransformDirection(Vector3.forward);
                float dot = Vector3.Dot(forward, direction.normalized);
                dot = Mathf.Clamp01(dot);
                cm.movement.maxForwardSpeed *= dot;
            }
            // The input is always local forward: the body moves the way it faces, and the
            // direction only steers through facingDirection.
            Vector3 moveDirection = Vector3.forward;
            if (moveDirection.magnitude > 1f)
            {
                moveDirection = moveDirection.normalized;
            }
            // Once the scaled speed falls below the minimum, the input is cleared, so the
            // character turns in place first.
            if (cm.movement.maxForwardSpeed < aiMovement.minMovementSpeed)
            {
                cm.inputMoveDirection = Vector3.zero;
            }
            else
            {
                cm.inputMoveDirection = t.TransformDirection(moveDirection);
            }
        }
    }

    /// <summary>
    /// Pushes the motor along local backward and leaves facingDirection unchanged, so the character
    /// backs away while keeping its heading.
    /// </summary>
    public virtual void MoveBackwards(Vector3 direction)
    {
        if (!aiDamage.noRepeat && !cd.isDead)
        {
            Vector3 moveDirection = -Vector3.forward;
            if (moveDirection.magnitude > 1f)
            {
                moveDirection = moveDirection.normalized;
            }
            cm.inputMoveDirection = t.TransformDirection(moveDirection);
        }
    }

    /// <summary>
    /// Holds busy for reloadTime seconds. The legacy path plays the weapon's reload state only if
    /// Start created it, and the Animator path toggles the "reload" bool around the wait.
    /// </summary>
    public virtual IEnumerator Reloading(float reloadTime)
    {
        busy = true;
        if (a != null)
        {
            if (a["reload" + weaponIndex] != null)
            {
                a.CrossFade("reload" + weaponIndex, 0.3f);
            }
        }
        else
        {
            avatar.SetBool("reload", true);
        }
        yield return new WaitForSeconds(reloadTime);
        if (a != null)
        {
            if (a["reload" + weaponIndex] != null)
            {
                a.Stop("reload" + weaponIndex);
            }
        }
        else
        {
            avatar.SetBool("reload", false);
        }
        busy = false;
    }

    /// <summary>
    /// Exits early when cd is missing, when still alive and a hit animation is already running, or
    /// when the needed category has no clips. A killing hit still goes through while noRepeat is
    /// set.
    /// </summary>
    public virtual IEnumerator PlayDamageAnim(DamageInfo damageInfo)
    {
        AnimationState state;
        if (cd == null)
        {
            yield break;
        }
        if (cd.hitPoints > 0 && aiDamage.noRepeat)
        {
            yield break;
        }
        bool noAnimations;
        if (cd.hitPoints > 0)
        {
            noAnimations = aiDamage.impactFront.Length == 0 && aiDamage.impactHeavyFront.Length == 0;
        }
        else
        {
            noAnimations = aiDamage.deathFront.Length == 0;
        }
        if (noAnimations)
        {
            yield break;
        }
        // Heavy clips are used for a heavy hit when they exist, or for any hit when only heavy
        // clips exist.
        bool heavyDamageAnimations = (damageInfo.heavyDamage && aiDamage.impactHeavyFront.Length != 0) || (aiDamage.impactFront.Length == 0 && aiDamage.impactHeavyFront.Length != 0);
        // noRepeat blocks further hit animations and the steering methods until the clip finishes.
        aiDamage.noRepeat = true;
        busy = true;
        StopIdle();
        // The push moves the controller along damageInfo.direction, flattened to the ground plane,
        // by impactForce. The direction is then converted to local space to pick a side.
        Vector3 direction = -damageInfo.direction;
        direction.y = 0f;
        direction = direction.normalized;
        controller.Move(controller.velocity * Time.deltaTime - direction * aiDamage.impactForce);
        direction = t.InverseTransformDirection(direction);
        if (cd.hitPoints <= 0 || aiDamage.stopOnImpact)
        {
            cm.canControl = false;
        }
        // The larger local axis picks the side: z above 0 is front, otherwise back; if x
        // dominates, negative is left and the rest is right. Example: local (0.3, 0, -0.9) gives
        // back. The Animator gets 0 to 3 in the same order.
        if (Mathf.Abs(direction.z) >= Mathf.Abs(direction.x))
        {
            if (direction.z > 0f)
            {
                if (a == null)
                {
                    avatar.SetFloat("damage", 0f);
                }
                if (cd.hitPoints > 0)
                {
                    aiDamage.damageAnimation = (heavyDamageAnimations ? aiDamage.impactHeavyFront[UnityEngine.Random.Range(0, aiDamage.impactHeavyFront.Length)] : aiDamage.impactFront[UnityEngine.Random.Range(0, aiDamage.impactFront.Length)]);
                }
                else if (aiDamage.deathFront.Length != 0)
                {
                    aiDamage.damageAnimation = aiDamage.deathFront[UnityEngine.Random.Range(0, aiDamage.deathFront.Length)];
                }
            }
            else
            {
                if (a == null)
                {
                    avatar.SetFloat("damage", 1f);
                }
                if (cd.hitPoints > 0)
                {
                    aiDamage.damageAnimation = (heavyDamageAnimations ? aiDamage.impactHeavyBack[UnityEngine.Random.Range(0, aiDamage.impactHeavyBack.Length)] : aiDamage.impactBack[UnityEngine.Random.Range(0, aiDamage.impactBack.Length)]);
                }
                else if (aiDamage.deathFront.Length != 0)
                {
                    aiDamage.damageAnimation = aiDamage.deathBack[UnityEngine.Random.Range(0, aiDamage.deathBack.Length)];
                }
            }
        }
        else if (direction.x < 0f)
        {
            if (a == null)
            {
                avatar.SetFloat("damage", 2f);
            }
            if (cd.hitPoints > 0)
            {
                aiDamage.damageAnimation = (heavyDamageAnimations ? aiDamage.impactHeavyLeft[UnityEngine.Random.Range(0, aiDamage.impactHeavyLeft.Length)] : aiDamage.impactLeft[UnityEngine.Random.Range(0, aiDamage.impactLeft.Length)]);
            }
            else if (aiDamage.deathFront.Length != 0)
            {
                aiDamage.damageAnimation = aiDamage.deathLeft[UnityEngine.Random.Range(0, aiDamage.deathLeft.Length)];
            }
        }
        else
        {
            if (a == null)
            {
                avatar.SetFloat("damage", 3f);
            }
            if (cd.hitPoints > 0)
            {
                aiDamage.damageAnimation = (heavyDamageAnimations ? aiDamage.impactHeavyRight[UnityEngine.Random.Range(0, aiDamage.impactHeavyRight.Length)] : aiDamage.impactRight[UnityEngine.Random.Range(0, aiDamage.impactRight.Length)]);
            }
            else if (aiDamage.deathFront.Length != 0)
            {
                aiDamage.damageAnimation = aiDamage.deathRight[UnityEngine.Random.Range(0, aiDamage.deathRight.Length)];
            }
        }
        // deathTime becomes the death clip's length on a fatal hit and 0 otherwise.
        cd.deathTime = ((cd.hitPoints > 0) ? 0 : aiDamage.damageAnimation.length);
        if (a != null)
        {
            state = a[aiDamage.damageAnimation.name];
            state.time = 0f;
            state.wrapMode = WrapMode.ClampForever;
            a.CrossFade(aiDamage.damageAnimation.name, 0.1f);
        }
        else if (cd.hitPoints > 0)
        {
            avatar.SetTrigger((!heavyDamageAnimations) ? "medDamageTrigger" : "heavyDamageTrigger");
        }
        else
        {
            avatar.SetBool("death", true);
        }
        // After the clip, a living character gets back locomotion, control if stopOnImpact took
        // it, and the ability to be hit again. A dead one keeps its clamped pose.
        yield return new WaitForSeconds(aiDamage.damageAnimation.length);
        if (!(cd.hitPoints <= 0))
        {
            if (a != null)
            {
                if (aiNoLocomotion.hasNoLocomotion)
                {
                    a.Stop(aiDamage.damageAnimation.name);
                }
                else if (grounded)
                {
                    a.CrossFade(aiAnims[weaponIndex].locomotionAnim, 0.1f);
                }
            }
            if (aiDamage.stopOnImpact)
            {
                cm.canControl = true;
            }
            // busy stays set while a reload is still playing, leaving Reloading to clear it.
            bool notReloading = (a != null) ? !a.IsPlaying("reload" + weaponIndex) : (!hasWeapon || !avatar.GetBool("reload"));
            if (notReloading)
            {
                busy = false;
            }
            aiDamage.noRepeat = false;
        }
    }

    /// <summary>
    /// Resets every flag, re-enables control, stops the weapon, damage and idle clips, and restarts
    /// locomotion. The cm, a and avatar checks let it run even before Start has cached the
    /// components.
    /// </summary>
    public virtual void IsDead()
    {
        aim = false;
        busy = false;
        crouch = false;
        aiDamage.noRepeat = false;
        if (aiJumping.doJumping)
        {
            // With jumping enabled, grounded is cleared so the next grounded Update resyncs
            // through the landing branch.
            grounded = false;
        }
        StopIdle();
        if (cm != null)
        {
            cm.canControl = true;
            this.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
        }
        if (a != null)
        {
            if (hasWeapon)
            {
                a.Stop("aiming" + weaponIndex);
                a.Stop("shoot" + weaponIndex);
                a.Stop("reload" + weaponIndex);
            }
            if (aiDamage.damageAnimation != null)
            {
                a.Stop(aiDamage.damageAnimation.name);
            }
            if (!aiNoLocomotion.hasNoLocomotion)
            {
                a.Play(aiAnims[weaponIndex].locomotionAnim);
            }
        }
        else if (avatar != null)
        {
            avatar.SetBool("jump", false);
            avatar.SetBool("death", false);
        }
    }
}

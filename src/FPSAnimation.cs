/*
 * Drives a first-person player each frame. It reads keyboard, gamepad or touch-joystick input into
 * a shaped move direction for the CharacterMotor, and tracks take-off, falling and landing,
 * applying fall damage on landing. It plays idle, stand, walk, run, aim and shoot clips on the
 * current weapon's animated mesh, and switches aiming, firing and crouching. Start registers every
 * weapon's clips under names that end in the weapon index (for example "walkAim0"), and Update
 * then looks them up with player.currentWeapon, so fpsAnims must line up with player.weapons.
 * Coroutines for reloading, weapon changing, bomb deactivation and scripted movement set the
 * reloading, weaponChanged, deactivate and moved flags that Update reads and folds into the static
 * busy flag.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Animation")]
public class FPSAnimation : MonoBehaviour
{
    /// <summary>
    /// Holds the touch joysticks, the walk, crouch, water and health speed multipliers, and the
    /// walk/run default that Update and LateUpdate read.
    /// </summary>
    public FPSMovement fpsMovement = new FPSMovement();
    public float aimTime = 2.0f;          // time to reload aiming if the player doesn't shoot (AimWeapons script must attached under the weapon)
    public bool onlyWhenRun = true;    // allows automatic change to aiming after the aim time, but only when running

    /// <summary>
    /// When true, the AimWeapons components are switched off while busy even though aim stays set.
    /// </summary>
    public bool noAimWhenBusy = false;

    /// <summary>
    /// One entry per weapon slot, read with player.currentWeapon as the index; an entry whose
    /// animatedMesh is null gets no clips registered in Start.
    /// </summary>
    public FPSAnims[] fpsAnims = new FPSAnims[1];

    /// <summary>
    /// Playback speed given to the stand and standAim clips; the standShoot clip keeps speed 1.
    /// </summary>
    public float standAnimsSpeed = 1.0f;
    /// <summary>
    /// Sets the walk clip speed, and also multiplies the head bob speed and shortens the footstep
    /// interval while walking.
    /// </summary>
    public float walkAnimsSpeed = 1.0f;
    /// <summary>
    /// Scales the half-clip period used for both the walking head bob and the footstep interval; a
    /// larger value gives slower bobbing and fewer steps.
    /// </summary>
    public float walkHeadBobMultiplier = 1.0f;
    public float runAnimsSpeed = 1.0f;
    /// <summary>
    /// Same role as walkHeadBobMultiplier, but applied while running and measured against the
    /// runAim clip.
    /// </summary>
    public float runHeadBobMultiplier = 1.0f;

    public FPSJumping fpsJumping = new FPSJumping();
    public FPSIdle fpsIdle = new FPSIdle();
    public FPSLeftHand fpsLeftHand = new FPSLeftHand();

    /// <summary>
    /// Passed to the footprints script in Start, and sent in turn with rightFoot as the argument of
    /// FootPrint messages while the player moves.
    /// </summary>
    public Transform leftFoot;
    public Transform rightFoot;

    /// <summary>
    /// Child transform whose local Y is smoothed each frame toward playerObjectPos, which lowers
    /// the view when crouching and around landings.
    /// </summary>
    public Transform playerObject;
    /// <summary>
    /// The crouched controller height, center and view height are applied by Crouch; the standing
    /// values are captured from the scene in Start.
    /// </summary>
    public float crouchedControllerHeight = 0.9f;
    public float crouchedControllerCenterY = 0.47f;
    public float crouchedPlayerObjectY = 0.8f;

    /// <summary>
    /// Static, so every instance shares it. Update sets it while climbing a ladder, reloading,
    /// changing weapon, deactivating or while the pause menu hides the GUI, and it blocks firing,
    /// the start of a reload and idle clips.
    /// </summary>
    [NonSerialized]
    public static bool busy = false;

    /// <summary>
    /// Shaped input direction in local space; Update rotates it by the body rotation before handing
    /// it to the motor.
    /// </summary>
    [HideInInspector]
    public Vector3 directionVector;

    /// <summary>
    /// While true, Update reads no movement input, so MovePlayer and DeactivateBomb can steer the
    /// motor themselves.
    /// </summary>
    [HideInInspector]
    public bool moved;

    [HideInInspector]
    public bool run;
    [HideInInspector]
    public bool crouch;
    /// <summary>
    /// This script's own grounded flag; it is compared with cm.grounded each frame to detect the
    /// frame of take-off and the frame of landing.
    /// </summary>
    [HideInInspector]
    public bool grounded = true;
    [HideInInspector]
    public bool aim;
    [HideInInspector]
    public bool shoot;

    [HideInInspector]
    public bool reloading;
    [HideInInspector]
    public bool weaponChanged;

    [HideInInspector]
    public bool gunIsEmpty;

    /// <summary>
    /// When another script sets this, idle clips are stopped on every frame and the idle timer
    /// keeps restarting.
    /// </summary>
    [HideInInspector]
    public bool stopWaiting;

    /// <summary>
    /// Target local Y for playerObject; Crouch, landing and the fall threshold change it, and
    /// Update eases toward it.
    /// </summary>
    [HideInInspector]
    public float playerObjectPos;

    private Transform t;
    private CharacterController controller;
    private CharacterMotor cm;
    private Player player;
    private FPSCamera fpsCam;
    private FadeGUITexture crosshair;
    /// <summary>
    /// Collected with inactive children included, so weapons that are disabled at start still
    /// follow the aim flag.
    /// </summary>
    private AimWeapons[] aimWeapons;

    /// <summary>
    /// Optional; only arms[0] is driven, to snap the left hand onto the weapon's leftArmPos.
    /// </summary>
    private ArmIK armIK;

    private float velocityMagnitude;

    /// <summary>
    /// The TopLadder trigger last entered; OffLadder sends ToggleTop to it a second time.
    /// </summary>
    private GameObject ladderTop;
    /// <summary>
    /// True when the player is off a ladder. It lets OnTriggerStay attach to a ladder, and it keeps
    /// OnTriggerEnter from reacting to the top trigger more than once per climb.
    /// </summary>
    private bool offLadder = true;

    /// <summary>
    /// True while an idle clip plays; standing clips are not crossfaded in while it is set.
    /// </summary>
    private bool waiting;

    private bool deactivate;
    /// <summary>
    /// Separates the press that raises aim from presses that fire: the first Fire1 press only
    /// starts aiming, and holding Fire1 fires only after a later press made while already aiming.
    /// </summary>
    private bool readyToFire;
    /// <summary>
    /// Time of the last shot or of the moment aiming started, used by the automatic un-aim after
    /// aimTime.
    /// </summary>
    private float lastFireTime;
    /// <summary>
    /// Time.time after which the next footstep may be sent.
    /// </summary>
    private float footstepTimer = 0;
    /// <summary>
    /// Alternates the FootPrint argument between the left and right foot.
    /// </summary>
    private bool swapFoot;

    /// <summary>
    /// Standing controller height and center Y captured in Start, restored when Crouch stands back
    /// up.
    /// </summary>
    private float currControllerHeight;
    private float currControllerCenterY;

    private float currPlayerObjectY;
    /// <summary>
    /// Velocity state owned by Mathf.SmoothDamp for the playerObject height; it must persist
    /// between frames.
    /// </summary>
    private float playerObjectVelocity;

    /// <summary>
    /// AudioSource volume at start, reused for one-shot sounds and restored before each idle sound.
    /// </summary>
    private float vol;

    /// <summary>
    /// Caches components, hands the feet to the footprints script, seeds the camera angles from the
    /// body rotation, records the standing sizes and registers every weapon's clips. Update depends
    /// on all of this, since it reads the clips by their renamed names.
    /// </summary>
    public virtual void Start()
    {
        t = transform;
        controller = GetComponent<CharacterController>();
        cm = GetComponent<CharacterMotor>();
        fpsCam = GetComponentInChildren<FPSCamera>();
        player = GetComponent<Player>();
        // The crosshair is optional; Update fades it only when it was found here.
        if (player.playerGUI.crosshairGUI != null)
        {
            crosshair = player.playerGUI.crosshairGUI.GetComponent<FadeGUITexture>();
        }
        aimWeapons = GetComponentsInChildren<AimWeapons>(true);
        armIK = GetComponent<ArmIK>();

        if (player.footprintsScript != null)
        {
            player.footprintsScript.leftFoot = leftFoot;
            player.footprintsScript.rightFoot = rightFoot;
            player.footprintsScript.alternative = false;
        }

        // Starting the camera yaw and pitch from the body's current rotation keeps the view from
        // snapping on the first frame.
        fpsCam.x = t.localRotation.eulerAngles.y;
        fpsCam.y = t.localRotation.eulerAngles.x;

        // The motor's base jump height is saved so landing can restore it, which limits a
        // SuperJump height to a single jump.
        fpsJumping.currJumpHeight = cm.jumping.baseHeight;
        currControllerHeight = controller.height;
        currControllerCenterY = controller.center.y;

        currPlayerObjectY = playerObject.localPosition.y;
        playerObjectPos = currPlayerObjectY;

        vol = GetComponent<AudioSource>().volume;

        // A slot that has hasWeapon set but no weapon object starts out aiming, the same rule
        // WeaponChanged applies after a switch.
        if (player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].hasWeapon)
        {
            aim = true;
        }

        // Layer 2 holds the stand, walk, run and idle clips, layer 3 the jumping clip, and layer 4
        // the shoot, reload, change-weapon and deactivate clips, so the higher layers take
        // precedence over movement clips when they play.
        for (int i = 0; i < fpsAnims.Length; i++)
        {
            if (fpsAnims[i].animatedMesh != null)
            {
                // Stand animations
                SetupAnimation(i, fpsAnims[i].standAnim, "stand" + i, 2, standAnimsSpeed);
                SetupAnimation(i, fpsAnims[i].standAimAnim, "standAim" + i, 2, standAnimsSpeed);
                SetupAnimation(i, fpsAnims[i].standShootAnim, "standShoot" + i, 4, 1.0f);

                // Walk animations
                SetupAnimation(i, fpsAnims[i].walkAnim, "walk" + i, 2, walkAnimsSpeed);
                SetupAnimation(i, fpsAnims[i].walkAimAnim, "walkAim" + i, 2, walkAnimsSpeed);
                SetupAnimation(i, fpsAnims[i].walkShootAnim, "walkShoot" + i, 4, 1.0f);

                // Run animations
                SetupAnimation(i, fpsAnims[i].runAnim, "run" + i, 2, runAnimsSpeed);
                SetupAnimation(i, fpsAnims[i].runAimAnim, "runAim" + i, 2, runAnimsSpeed);
                SetupAnimation(i, fpsAnims[i].runShootAnim, "runShoot" + i, 4, 1.0f);

                // Reload, changeWeapon animations
                SetupAnimation(i, fpsAnims[i].reloadAnim, "reload" + i, 4, 1.0f);
                SetupAnimation(i, fpsAnims[i].changeWeaponAnim, "changeWeapon" + i, 4, 1.0f);
                // The deactivate and jumping clips are set up under their own clip names instead
                // of a renamed copy, and the code later plays them by clip.name.
                if (fpsAnims[i].deactivateAnimation != null)
                {
                    fpsAnims[i].animatedMesh[fpsAnims[i].deactivateAnimation.name].wrapMode = WrapMode.Clamp;
                    fpsAnims[i].animatedMesh[fpsAnims[i].deactivateAnimation.name].layer = 4;
                }

                // Jumping animation
                if (fpsAnims[i].jumpingAnimation != null)
                {
                    fpsAnims[i].animatedMesh[fpsAnims[i].jumpingAnimation.name].wrapMode = WrapMode.PingPong;
                    fpsAnims[i].animatedMesh[fpsAnims[i].jumpingAnimation.name].layer = 3;
                    // Jumping logic in Update is turned on when any weapon entry has a jumping
                    // clip.
                    fpsJumping.doJumping = true;
                }

                // Idle animations
                if (fpsAnims[i].idleAnimations.Length != 0)
                {
                    for (int j = 0; j < fpsAnims[i].idleAnimations.Length; j++)
                    {
                        fpsAnims[i].animatedMesh[fpsAnims[i].idleAnimations[j].name].wrapMode = WrapMode.PingPong;
                        fpsAnims[i].animatedMesh[fpsAnims[i].idleAnimations[j].name].layer = 2;
                    }
                    // Seeds the idle clip name from the first idle clip of the weapon entry
                    // processed last in the loop; Update replaces it with a random pick before
                    // playing.
                    fpsIdle.waitingAnimation = fpsAnims[i].idleAnimations[0].name;
                    fpsIdle.doWaiting = true;
                }

                // With automatic play off, nothing plays until Update crossfades a clip.
                fpsAnims[i].animatedMesh.playAutomatically = false;
            }
        }
        // Starts the idle timer at start time, so the first idle clip waits a full
        // idleTimeThreshold.
        StopIdle();
    }

    /// <summary>
    /// Registers a copy of a clip on weapon index's mesh under newName, with Clamp wrap so it holds
    /// its last frame, plus the given layer and speed. For example, weapon 1's walk clip becomes
    /// "walk1". A null clip adds nothing, and Update checks the matching clip field for null before
    /// it plays most of these names.
    /// </summary>
    public virtual void SetupAnimation(int index, AnimationClip animationClip, string newName, int animLayer, float speed)
    {
        if(animationClip != null)
        {
            fpsAnims[index].animatedMesh.AddClip(animationClip, newName);
            fpsAnims[index].animatedMesh[newName].wrapMode = WrapMode.Clamp;
            fpsAnims[index].animatedMesh[newName].layer = animLayer;
            fpsAnims[index].animatedMesh[newName].speed = speed;
        }
    }

    public virtual void Update()
    {
        // Returning while time is stopped also keeps the later division by Time.timeScale from
        // running with zero.
        if (Time.deltaTime == 0 || Time.timeScale == 0)
        {
            return;
        }

        velocityMagnitude = controller.velocity.magnitude;
        // The motor stops taking control input while the pause menu hides the GUI.
        cm.canControl = !LevelStatus.pauseMenu.hideGUI;
        busy = cm.ladderClimbing || reloading || weaponChanged || deactivate || LevelStatus.pauseMenu.hideGUI;

        // Get directions from input
        if (!moved)
        {
            // With no touches, two sets of axes are summed; on a ladder only the vertical axes are
            // used and they map to world up instead of forward.
            if (Input.touchCount == 0)
            {
                directionVector = cm.ladderClimbing ? new Vector3(0, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2"), 0) : new Vector3(Input.GetAxis("Horizontal") + Input.GetAxis("Horizontal2"), 0, Input.GetAxis("Vertical") + Input.GetAxis("Vertical2"));
            }
            else if (fpsMovement.movementJoystick != null)
            {
                directionVector = cm.ladderClimbing ? new Vector3(0, fpsMovement.movementJoystick.position.y, 0) : new Vector3(fpsMovement.movementJoystick.position.x, 0, fpsMovement.movementJoystick.position.y);
            }
            // Shaping example: a diagonal input of (1,0,1) has length 1.414, which clamps to 1 and
            // squares to full speed, while a stick pushed halfway (length 0.5) squares to 0.25.
            if (directionVector != Vector3.zero)
            {
                // Get the length of the direction vector and then normalize it
                float directionLength = directionVector.magnitude;
                directionVector = directionVector / directionLength;

                // Make sure the length is no bigger than 1
                directionLength = Mathf.Min(1, directionLength);

                // Make the input vector more sensitive towards the extremes and less sensitive in the middle
                directionLength = directionLength * directionLength;

                // Multiply the normalized direction vector by the modified length
                directionVector = directionVector * directionLength;
            }

            // Shift flips the default: with defaultIsWalk false, holding shift walks; with it
            // true, holding shift runs. Aiming down sights always walks.
            if (FPSCamera.downSight || (Input.GetKey("left shift") || Input.GetKey("right shift")) != fpsMovement.defaultIsWalk)
            {
                directionVector = directionVector * fpsMovement.walkMultiplier;
                run = false;
            }
            else
            {
                run = true;
            }
            // Down-sight aiming applies both the walk and the crouch multiplier, so the two stack.
            if (crouch || FPSCamera.downSight)
            {
                directionVector = directionVector * fpsMovement.crouchMultiplier;
            }
            // Because && binds tighter than ||, being under water slows the player even when the
            // deep-water check on waterScript does not apply.
            if (player.waterScript != null && player.waterScript.waterDepth > fpsMovement.depthToReduceSpeed || player.underWater)
            {
                directionVector = directionVector * fpsMovement.waterMultiplier;
            }
            if (player.playerHealth.healthAffectsSpeed)
            {
                // The health factor is twice the health fraction, clamped between
                // minHealthMultiplier and 1. At 30% health it is 0.6, and at 50% or more speed is
                // not reduced.
                directionVector = directionVector * Mathf.Clamp(player.playerHealth.healthFraction * 2, fpsMovement.minHealthMultiplier, 1);
            }
            // At a timeScale of 0.5 the input vector is doubled.
            if (Time.timeScale != 1)
            {
                directionVector = directionVector / Time.timeScale;
            }
            // Apply the direction to the CharacterMotor
            cm.inputMoveDirection = t.rotation * directionVector;
        }

        // Jumping animations
        if (fpsJumping.doJumping)
        {
            // On the touch jump joystick, a double tap released while aiming turns aim off, and a
            // double tap held while not aiming jumps. canJump is re-armed only when the tap count
            // returns to zero with the finger up, so holding the tap jumps once.
            if (fpsMovement.jumpJoystick != null)
            {
                if (aim && fpsMovement.jumpJoystick.tapCount >= 2 && !fpsMovement.jumpJoystick.IsFingerDown())
                {
                    aim = false;
                }
                else if (!aim && fpsJumping.canJump && fpsMovement.jumpJoystick.tapCount >= 2 && fpsMovement.jumpJoystick.IsFingerDown())
                {
                    Jump();
                    fpsJumping.canJump = false;
                }
                if (fpsMovement.jumpJoystick.tapCount == 0 && !fpsMovement.jumpJoystick.IsFingerDown())
                {
                    fpsJumping.canJump = true;
                }
            }
            // The motor sees jump as held while the button is down or while a queued doJump has
            // not yet been consumed.
            cm.inputJump = Input.GetButton("Jump") || fpsJumping.doJump;

            // Take-off branch: it consumes the queued jump, leaves any ladder and records the
            // height that fall damage will measure from.
            if (grounded && (Input.GetButtonDown("Jump") || fpsJumping.doJump))
            {
                fpsJumping.doJump = false;
                cm.ladderClimbing = false;
                grounded = false;
                fpsJumping.jump = true;
                // Save the starting height
                fpsJumping.startingHeight = t.position.y;
                // Play jump sounds
                if (fpsJumping.jumpingSound != null)
                {
                    GetComponent<AudioSource>().PlayOneShot(fpsJumping.jumpingSound, vol);
                }
                // Play jumping animation
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].jumpingAnimation.name, 0.1f);
                fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].time = 0;
                fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].wrapMode = WrapMode.PingPong;
            }
            else if (grounded && !cm.grounded)
            {
                // Save the starting height
                fpsJumping.startingHeight = t.position.y;
                grounded = false;
            }
            else if (!grounded && cm.grounded)
            {
                // Stop jumping animation
                if (fpsJumping.jump || !fpsJumping.jump && fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold)
                {
                    fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].jumpingAnimation.name);
                }
                // Marking the player off the ladder on landing lets OnTriggerStay attach to a
                // ladder again.
                if (!cm.ladderClimbing)
                {
                    offLadder = true;
                }
                // The landing sound and fall damage apply only after the airtime passes
                // fallTimeThreshold. startingHeight is the highest point reached, so with
                // deadHeight 10 and injuredHeight 5, a peak at 10 and a landing at 2 (a drop of 8)
                // deals half the maximum hit points. A drop of 10 or more deals twice the maximum.
                // Super jumps and landings under water take no fall damage.
                if (fpsJumping.fallingTimer > fpsJumping.fallTimeThreshold)
                {
                    // Play landing sound
                    if (fpsJumping.landingSound != null && !player.inWater && !player.underWater)
                    {
                        GetComponent<AudioSource>().PlayOneShot(fpsJumping.landingSound, vol);
                    }
                    if (fpsJumping.fallingDamage && !fpsJumping.superJump && !player.underWater)
                    {
                        if (Mathf.Abs(fpsJumping.startingHeight - t.position.y) >= fpsJumping.deadHeight)
                        {
                            BroadcastMessage("ApplyDamage", new DamageInfo(2f * player.playerHealth.maximumHitPoints, Vector3.zero, DamageType.Fall, false));
                        }
                        else if (Mathf.Abs(fpsJumping.startingHeight - t.position.y) >= fpsJumping.injuredHeight)
                        {
                            BroadcastMessage("ApplyDamage", new DamageInfo(0.5f * player.playerHealth.maximumHitPoints, controller.velocity, DamageType.Fall, false));
                        }
                    }
                }

                // Resets the fall state and restores the saved jump height, which ends any super
                // jump, then eases the view back to the standing or crouched height.
                fpsJumping.fallingTimer = 0;
                fpsJumping.jump = false;
                fpsJumping.superJump = false;
                cm.jumping.baseHeight = fpsJumping.currJumpHeight;
                playerObjectPos = !crouch ? currPlayerObjectY : crouchedPlayerObjectY;

                grounded = true;
            }
            else if (!grounded && fpsJumping.fallingTimer < fpsJumping.fallTimeThreshold)
            {
                // Save the falling time
                fpsJumping.fallingTimer += Time.deltaTime;
                // Start falling animation
                if (fpsJumping.fallingTimer >= fpsJumping.fallTimeThreshold)
                {
                    playerObjectPos = !crouch ? crouchedPlayerObjectY : crouchedPlayerObjectY - 0.2f;
                    if (!fpsJumping.jump)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].jumpingAnimation.name, 0.2f);
                        fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].time = 0;
                        fpsAnims[player.currentWeapon].animatedMesh[fpsAnims[player.currentWeapon].jumpingAnimation.name].wrapMode = WrapMode.PingPong;
                    }
                }
            }
            else if (!grounded)
            {
                // Save the highest position in case of fall
                Vector3 pos = t.position;
                if (pos.y > fpsJumping.startingHeight)
                {
                    fpsJumping.startingHeight = t.position.y;
                }
            }
        }

        // Idle animations
        if (fpsIdle.doWaiting)
        {
            if (velocityMagnitude > 0.01f || aim || busy || !grounded || crouch || stopWaiting || cm.ladderClimbing)
            {
                StopIdle();
            }
            if ((!waiting && (LevelStatus.introIsPlaying || Time.time > fpsIdle.idleTimer + fpsIdle.idleTimeThreshold)) || (waiting && fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].time >= fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].length))
            {
                // The integer Random.Range excludes its upper bound, so i is always a valid index
                // into idleAnimations.
                int i = UnityEngine.Random.Range(0, fpsAnims[player.currentWeapon].idleAnimations.Length);
                fpsIdle.waitingAnimation = fpsAnims[player.currentWeapon].idleAnimations[i].name;
                fpsAnims[player.currentWeapon].animatedMesh[fpsIdle.waitingAnimation].time = 0;
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsIdle.waitingAnimation, 0.3f);

                // Idle sounds are indexed with the same random index as the idle clips; a clip past
                // the end of idleSounds plays none.
                if (i < fpsIdle.idleSounds.Length && fpsIdle.idleSounds[i] != null && !LevelStatus.introIsPlaying)
                {
                    GetComponent<AudioSource>().clip = fpsIdle.idleSounds[i];
                    GetComponent<AudioSource>().volume = vol;
                    GetComponent<AudioSource>().Play();
                }
                else
                {
                    // The audio source is stopped when the picked clip has no matching sound or
                    // the intro is playing, so the sound of the previous idle clip does not carry
                    // over.
                    GetComponent<AudioSource>().Stop();
                }
                waiting = true;
            }
        }

        // Checks weapons
        if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
        {
            // Drop current weapon
            if (Input.GetButtonDown("DropWeapon"))
            {
                player.Drop(player.currentWeapon, true);
            }

            // Aiming
            if (Input.GetButtonDown("DownSight") && !aim)
            {
                lastFireTime = Time.time;
                aim = true;
            }
            else if ((player.weapons[player.currentWeapon].weapon == null && (Input.GetButtonDown("DownSight") || (Input.touchCount == 0) && Input.GetButtonDown("Fire2"))) || (player.weapons[player.currentWeapon].weapon != null && Input.GetButtonDown("DownSight") && !FPSCamera.downSight && aim))
            {
                aim = false;
            }

            // Manage shooting
            bool touching = false;
            if (Input.touchCount == 0)
            {
                touching = Input.GetButton("Fire1");
            }
            if (!touching && fpsMovement.fireJoystick != null)
            {
                if (fpsMovement.fireJoystick.tapCount >= fpsMovement.fireTapCount)
                {
                    touching = fpsMovement.fireJoystick.IsFingerDown();
                }
            }

            // When not aiming, the first fire press or release of the joystick tap only raises aim
            // and clears readyToFire, so that press never fires.
            if (aim == false)
            {
                if (Input.touchCount == 0 && Input.GetButtonDown("Fire1") || fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= fpsMovement.fireTapCount && !fpsMovement.fireJoystick.IsFingerDown())
                {
                    lastFireTime = Time.time;
                    readyToFire = false;
                    aim = true;
                }
            }
            else if (aim == true)
            {
                // Make sure weapon is visible and ready to be used and not faded out
                if (player.weapons[player.currentWeapon].weapon == null || !CameraAimTargets.tooClose)
                {
                    // for joystick
                    if (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.tapCount >= fpsMovement.fireTapCount && fpsMovement.fireJoystick.IsFingerDown() && !busy)
                    {
                        BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
                        lastFireTime = Time.time;
                        readyToFire = true;
                    }
                    // Held Fire1 broadcasts Fire every frame, but only once readyToFire is set.
                    // That flag is set by a press made while already aiming, and the line that
                    // sets it runs after this one, so firing begins on the frame after that press.
                    if (readyToFire && Input.touchCount == 0 && Input.GetButton("Fire1") && !busy)
                    {
                        BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
                        lastFireTime = Time.time;
                    }
                }

                if (Input.touchCount == 0 && Input.GetButtonDown("Fire1"))
                {
                    readyToFire = true;
                }
            }

            // Tell the FPSAnimation script that we want to shoot
            shoot = player.weapons[player.currentWeapon].weapon == null ? (readyToFire && !busy && touching) : player.weapons[player.currentWeapon].weapon.shoot;

            if (shoot)
            {
                // Is player walk - walkShoot animation
                if (velocityMagnitude > 0.6f && !run && fpsAnims[player.currentWeapon].walkShootAnim != null)
                {
                    if (fpsAnims[player.currentWeapon].animatedMesh["walkShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh["walkShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].time;
                    }
                    if (player.weapons[player.currentWeapon].weapon == null)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0.2f);
                    }
                    else
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0);
                    }
                }
                // Is player run - runShoot
                else if (velocityMagnitude > 0.6f && run && fpsAnims[player.currentWeapon].runShootAnim != null)
                {
                    if (fpsAnims[player.currentWeapon].animatedMesh["runShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh["runShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].time;
                    }
                    if (player.weapons[player.currentWeapon].weapon == null)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0.2f);
                    }
                    else
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0);
                    }
                }
                // Is player standing - standShoot
                else if (fpsAnims[player.currentWeapon].standShootAnim != null)
                {
                    if (fpsAnims[player.currentWeapon].animatedMesh["standShoot" + player.currentWeapon].length == fpsAnims[player.currentWeapon].animatedMesh["standAim" + player.currentWeapon].length)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh["standShoot" + player.currentWeapon].time = fpsAnims[player.currentWeapon].animatedMesh["standAim" + player.currentWeapon].time;
                    }
                    if (player.weapons[player.currentWeapon].weapon == null)
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0.2f);
                    }
                    else
                    {
                        fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0);
                    }
                }
            }
            else if (fpsAnims[player.currentWeapon].walkShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("walkShoot" + player.currentWeapon))
            {
                fpsAnims[player.currentWeapon].animatedMesh.Stop("walkShoot" + player.currentWeapon);
            }
            else if (fpsAnims[player.currentWeapon].runShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("runShoot" + player.currentWeapon))
            {
                fpsAnims[player.currentWeapon].animatedMesh.Stop("runShoot" + player.currentWeapon);
            }
            else if (fpsAnims[player.currentWeapon].standShootAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("standShoot" + player.currentWeapon))
            {
                fpsAnims[player.currentWeapon].animatedMesh.Stop("standShoot" + player.currentWeapon);
            }

            if (aim)
            {
                // The down-sight view is dropped whenever CameraAimTargets reports no aimed
                // target.
                if (!CameraAimTargets.aimed)
                {
                    FPSCamera.downSight = false;
                }
                // Automatic un-aim example: with aimTime 2 and a shot at t=10, moving faster than
                // 0.6 at t=12.1 turns aim off. With onlyWhenRun set, this happens only while
                // running.
                if (player.weapons[player.currentWeapon].weapon != null && aimTime > 0 && Time.time - lastFireTime > aimTime && velocityMagnitude > 0.6f)
                {
                    if (!onlyWhenRun || (onlyWhenRun && run))
                    {
                        aim = false;
                    }
                }
            }
            else
            {
                // Clearing readyToFire when not aiming makes the next press go through the
                // aim-first path again.
                readyToFire = false;
            }

            foreach (AimWeapons aw in aimWeapons)
            {
                // With noAimWhenBusy set, the AimWeapons components follow aim but are switched
                // off while busy.
                aw.on = (noAimWhenBusy) ? aim && !busy : aim;
            }

            // Down-sight view forces aim and keeps refreshing lastFireTime, so the automatic
            // un-aim cannot fire while sighting.
            if (FPSCamera.downSight)
            {
                aim = true;
                lastFireTime = Time.time;
            }

            if (crosshair != null)
            {
                // The crosshair shows only while aiming, not busy, with an aimed target, and
                // outside the down-sight view.
                crosshair.Fade(aim && !busy && CameraAimTargets.aimed && !FPSCamera.downSight);
            }

            // Check if left hand needs to be snapped to weapon
            if (armIK != null && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.leftArmPos != null &&
                (fpsLeftHand.alwaysSnapHandToWeapon ? !busy : aim) &&
                ((grounded ? !waiting : fpsLeftHand.includingJump) || (fpsLeftHand.includingIdle && waiting)))
            {
                armIK.arms[0].aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
                armIK.arms[0].adjustment = 1;
            }
            else if (armIK != null)
            {
                armIK.arms[0].adjustment = 0;
            }
        }
        else
        {
            aim = false;
            shoot = false;
        }

        // Is player on walk - walk or walkAim
        if (velocityMagnitude > 0.6f && !run)
        {
            if (!aim && fpsAnims[player.currentWeapon].walkAnim != null)
            {
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walk" + player.currentWeapon, 0.2f);
            }
            else if (fpsAnims[player.currentWeapon].walkAimAnim != null)
            {
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade("walkAim" + player.currentWeapon, 0.2f);
            }
            // The head bob period is half the walkAim clip length whichever walk clip plays. With
            // length 1, multiplier 1 and speed 1, the speed is π / 0.5 ≈ 6.28.
            fpsCam.headBobSpeed = walkAnimsSpeed * Mathf.PI / (0.5f * walkHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length);

            // Checks foot prints
            if (grounded && Time.time > footstepTimer)
            {
                if (leftFoot != null && swapFoot)
                {
                    if (!cm.ladderClimbing)
                    {
                        BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
                    }
                    swapFoot = !swapFoot;
                }
                else if (rightFoot != null)
                {
                    if (!cm.ladderClimbing)
                    {
                        BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
                    }
                    swapFoot = !swapFoot;
                }
                BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                // Example: a walkAim length of 1.2 s with multiplier 1 and speed 1 sends a step
                // every 0.6 s, two per clip cycle, matching the head bob period.
                footstepTimer = Time.time + 0.5f * walkHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["walkAim" + player.currentWeapon].length / walkAnimsSpeed;
            }
        }
        // Is player on run - run or runAim
        else if (velocityMagnitude > 0.6f && run)
        {
            if (!aim && fpsAnims[player.currentWeapon].runAnim != null)
            {
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade("run" + player.currentWeapon, 0.2f);
            }
            else if (fpsAnims[player.currentWeapon].runAimAnim != null)
            {
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade("runAim" + player.currentWeapon, 0.2f);
            }
            // Same head bob rule as walking, measured against the runAim clip and the run
            // settings.
            fpsCam.headBobSpeed = runAnimsSpeed * Mathf.PI / (0.5f * runHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length);

            // Checks foot prints
            if (grounded && Time.time > footstepTimer)
            {
                if (leftFoot != null && swapFoot)
                {
                    if (!cm.ladderClimbing)
                    {
                        BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
                    }
                    swapFoot = !swapFoot;
                }
                else if (rightFoot != null)
                {
                    if (!cm.ladderClimbing)
                    {
                        BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
                    }
                    swapFoot = !swapFoot;
                }
                BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
                // Run footsteps use half the runAim length scaled by the run multiplier and
                // divided by the run speed.
                footstepTimer = Time.time + 0.5f * runHeadBobMultiplier * fpsAnims[player.currentWeapon].animatedMesh["runAim" + player.currentWeapon].length / runAnimsSpeed;
            }
        }
        // Is player standing - stand or standAim
        // If waiting animation is not playing
        else if (!waiting)
        {
            if (!aim && fpsAnims[player.currentWeapon].standAnim != null)
            {
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade("stand" + player.currentWeapon, 0.2f);
            }
            else if (fpsAnims[player.currentWeapon].standAimAnim != null)
            {
                fpsAnims[player.currentWeapon].animatedMesh.CrossFade("standAim" + player.currentWeapon, 0.2f);
            }
        }

        // Playing animation changes
        float newPlayerObjectY = (Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, grounded ? 0.2f : fpsJumping.jumpLandCrouchTime));
        playerObject.localPosition = new Vector3(playerObject.localPosition.x, newPlayerObjectY, playerObject.localPosition.z);

        // Crouching
        if (Input.GetButtonDown("Crouch"))
        {
            Crouch();
        }
    }

    // Late update is called at the end of every update
    public virtual void LateUpdate()
    {
        // On touch devices, a double tap on the aim joystick toggles aim. canAim is re-armed only
        // when the tap count returns to zero, so one double tap toggles once, and holding the fire
        // joystick disarms it altogether.
        if (fpsMovement.aimJoystick != null)
        {
            if (player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon)
            {
                // Joystick
                if (fpsMovement.fireJoystick != null && fpsMovement.fireJoystick.IsFingerDown())
                {
                    fpsMovement.canAim = false;
                }
                else
                {
                    // Aiming with the aim joystick
                    if (aim && fpsMovement.canAim && fpsMovement.aimJoystick.tapCount >= 2)
                    {
                        aim = false;
                        fpsMovement.canAim = false;
                    }
                    else if (!aim && fpsMovement.canAim && fpsMovement.aimJoystick.tapCount >= 2)
                    {
                        aim = true;
                        lastFireTime = Time.time;
                        fpsMovement.canAim = false;
                    }
                    if (fpsMovement.aimJoystick.tapCount == 0)
                    {
                        fpsMovement.canAim = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Toggles crouching by swapping the controller height and center and the view target. It is
    /// refused while airborne (when jumping is enabled) or on a ladder. The center is copied,
    /// edited and assigned back because the property returns a struct copy.
    /// </summary>
    public virtual void Crouch()
    {
        if ((fpsJumping.doJumping && !grounded) || cm.ladderClimbing)
        {
            return;
        }

        if (!crouch)
        {
            controller.height = crouchedControllerHeight;
            Vector3 center = controller.center; center.y = crouchedControllerCenterY; controller.center = center;
            playerObjectPos = crouchedPlayerObjectY;
            crouch = true;
        }
        else
        {
            controller.height = currControllerHeight;
            Vector3 center = controller.center; center.y = currControllerCenterY; controller.center = center;
            playerObjectPos = currPlayerObjectY;
            crouch = false;
        }
    }

    /// <summary>
    /// Toggles aim; turning it on refreshes lastFireTime so the automatic un-aim timer starts from
    /// now.
    /// </summary>
    public virtual void Aim()
    {
        aim = !aim;
        if (aim)
        {
            lastFireTime = Time.time;
        }
    }

    /// <summary>
    /// Stops the playing idle clip, and its sound when idle sounds exist, then restarts the idle
    /// timer. Update calls it on every frame the player is active, which is what delays the next
    /// idle clip.
    /// </summary>
    public virtual void StopIdle()
    {
        if (waiting)
        {
            fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsIdle.waitingAnimation);
            if (fpsIdle.idleSounds.Length != 0)
            {
                GetComponent<AudioSource>().Stop();
            }
        }
        fpsIdle.idleTimer = Time.time;
        waiting = false;
    }

    /// <summary>
    /// Coroutine that walks the player to a point: each frame it turns toward the horizontal
    /// direction and pushes forward while farther than minDistance. It ends once within 5 degrees
    /// and within minDistance, and until then it keeps running. moved stays true when a
    /// deactivation is running, so DeactivateBomb keeps input blocked.
    /// </summary>
    public virtual IEnumerator MovePlayer(Vector3 position, float minDistance)
    {
        // Make sure the input is not used while moving automatically
        moved = true;

        while (true)
        {
            Vector3 direction = position - t.position;
            direction.y = 0;
            // Find out if we need to rotate at all
            float rotationAngle = Vector3.Angle(t.forward, direction);
            // Also find out where we will be when we are at target
            float distance = Vector3.Distance(t.position, position);

            // If we are at target position and facing the right direction we have finished
            if (rotationAngle < 5 && distance <= minDistance)
            {
                // Apply the direction to the CharacterMotor
                cm.inputMoveDirection = Vector3.zero;
                // The player can use the input
                if (!deactivate)
                {
                    moved = false;
                }
                yield break;
            }

            // The facing direction is limited to length 1 before turning.
            Vector3 facingDirection = direction;
            if (facingDirection.magnitude > 1)
            {
                facingDirection = facingDirection.normalized;
            }
            UpdateFacingDirection(facingDirection);

            Vector3 directionVector = Vector3.forward;
            if (directionVector.magnitude > 1)
            {
                directionVector = directionVector.normalized;
            }

            // Inside minDistance but not yet facing the point, the player stands still and keeps
            // turning.
            if (distance > minDistance)
            {
                // Apply the direction to the CharacterMotor
                cm.inputMoveDirection = t.TransformDirection(directionVector);
            }
            else
            {
                cm.inputMoveDirection = Vector3.zero;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Turns the body toward facingDirection by at most maxRotationSpeed degrees per second, and
    /// ignores directions of length 0.1 or less. In the air the rate is scaled by the air-to-ground
    /// acceleration ratio: 360 °/s with a ratio of 0.5 gives 180 °/s. Projecting onto the up plane
    /// keeps the body upright.
    /// </summary>
    public virtual void UpdateFacingDirection(Vector3 facingDirection)
    {
        if (facingDirection.sqrMagnitude > 0.01f)
        {
            // Calculate the rotation of the character
            Vector3 newForward = ConstantSlerp(t.forward, facingDirection, !cm.grounded ? fpsMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration * Time.deltaTime : fpsMovement.maxRotationSpeed * Time.deltaTime);
            newForward = ProjectOntoPlane(newForward, t.up);
            // Apply rotation
            t.rotation = Quaternion.LookRotation(newForward, t.up);
        }
    }

    /// <summary>
    /// Removes the part of v along normal; for example (1,1,0) with an up normal gives (1,0,0).
    /// </summary>
    public virtual Vector3 ProjectOntoPlane(Vector3 v, Vector3 normal)
    {
        return v - Vector3.Project(v, normal);
    }

    /// <summary>
    /// Rotates from toward to by at most angle degrees: the slerp fraction is angle divided by the
    /// angle between them, capped at 1. Vectors 90° apart with a step of 9° give a fraction of 0.1.
    /// </summary>
    public virtual Vector3 ConstantSlerp(Vector3 from, Vector3 to, float angle)
    {
        float value = Mathf.Min(1, angle / Vector3.Angle(from, to));
        return Vector3.Slerp(from, to, value);
    }

    /// <summary>
    /// Refuses to start while busy. Otherwise it sets reloading, which makes busy true on the next
    /// Update, and plays the reload clip. It counts reloadTime down each frame and ends early if
    /// the weapon slot changes. Either way it stops the current slot's reload clip and clears
    /// gunIsEmpty.
    /// </summary>
    public virtual IEnumerator Reloading(float reloadTime)
    {
        // Don't start reloading when doing other things
        if (busy)
        {
            yield break;
        }

        reloading = true;
        // Save the current weapon
        int currWeapon = player.currentWeapon;

        // Play reload animation
        if (fpsAnims[player.currentWeapon].reloadAnim != null)
        {
            fpsAnims[player.currentWeapon].animatedMesh.CrossFade("reload" + player.currentWeapon, 0.2f);
        }

        while (true)
        {
            reloadTime -= Time.deltaTime;

            if (reloadTime <= 0 || currWeapon != player.currentWeapon)
            {
                // Stop reload animation
                if (fpsAnims[player.currentWeapon].reloadAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("reload" + player.currentWeapon))
                {
                    fpsAnims[player.currentWeapon].animatedMesh.Stop("reload" + player.currentWeapon);
                }
                gunIsEmpty = false;

                reloading = false;
                yield break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// Holds weaponChanged true for the change. The wait is timeForChangeWeapon when
    /// setTimeForChange is set, and otherwise the length of the registered changeWeapon clip for
    /// the slot. Afterwards, unless a deactivation is running, a slot without a weapon object
    /// starts aiming and gunIsEmpty is cleared.
    /// </summary>
    public virtual IEnumerator WeaponChanged()
    {
        weaponChanged = true;

        // Play weapon changing animation
        if (fpsAnims[player.currentWeapon].changeWeaponAnim != null)
        {
            fpsAnims[player.currentWeapon].animatedMesh.CrossFade("changeWeapon" + player.currentWeapon, 0.2f);
        }

        // Wait for the animation to finish
        if (fpsAnims[player.currentWeapon].setTimeForChange)
        {
            yield return new WaitForSeconds(fpsAnims[player.currentWeapon].timeForChangeWeapon);
        }
        else
        {
            yield return new WaitForSeconds(fpsAnims[player.currentWeapon].animatedMesh["changeWeapon" + player.currentWeapon].length);
        }

        // Stop changing weapon animation
        if (fpsAnims[player.currentWeapon].changeWeaponAnim != null && fpsAnims[player.currentWeapon].animatedMesh.IsPlaying("changeWeapon" + player.currentWeapon))
        {
            fpsAnims[player.currentWeapon].animatedMesh.Stop("changeWeapon" + player.currentWeapon);
        }

        // Count as aiming for no animation change after new weapon is chosen
        if (!deactivate)
        {
            if (player.weapons[player.currentWeapon].weapon == null)
            {
                aim = true;
            }
            gunIsEmpty = false;
        }

        weaponChanged = false;
    }

    /// <summary>
    /// Blocks input, crouches if standing, then runs the weapon-change wait, hides the weapon and
    /// plays the deactivate clip. The remaining wait is deactivateTime minus the change wait: 5 s
    /// total with a 1 s change gives 4 s. It then reselects the weapon, stands up only if it
    /// crouched here, and clears the flags.
    /// </summary>
    public virtual IEnumerator DeactivateBomb(float deactivateTime)
    {
        deactivate = true;
        moved = true;

        // Check crouching
        bool wasCrouch = false;
        if (!crouch)
        {
            Crouch();
        }
        else
        {
            wasCrouch = true;
        }

        // Perform weapon change behaviour
        yield return StartCoroutine(WeaponChanged());
        // And hide the current weapon
        BroadcastMessage("HideCurrentWeapon", SendMessageOptions.DontRequireReceiver);

        // Perform deactivation animation
        fpsAnims[player.currentWeapon].animatedMesh.CrossFade(fpsAnims[player.currentWeapon].deactivateAnimation.name, 0f);

        // Wait for the animation to finish
        if (fpsAnims[player.currentWeapon].setTimeForChange)
        {
            yield return new WaitForSeconds(deactivateTime - fpsAnims[player.currentWeapon].timeForChangeWeapon);
        }
        else
        {
            yield return new WaitForSeconds(deactivateTime - fpsAnims[player.currentWeapon].animatedMesh["changeWeapon" + player.currentWeapon].length);
        }

        // Stop deactivation animation
        fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].deactivateAnimation.name);

        // Select current weapon again
        BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);

        // Uncrouch if was crouching before deactivation
        if (!wasCrouch)
        {
            Crouch();
        }

        moved = false;
        deactivate = false;
    }

    /// <summary>
    /// Message receiver; the flag is cleared again by Reloading and by WeaponChanged.
    /// </summary>
    public virtual void GunIsEmpty()
    {
        gunIsEmpty = true;
    }

    /// <summary>
    /// Flips the default gait, which also inverts what holding shift does in Update.
    /// </summary>
    public virtual void Run()
    {
        fpsMovement.defaultIsWalk = !fpsMovement.defaultIsWalk;
    }

    /// <summary>
    /// Queues a jump that Update consumes on the next grounded frame; it is ignored while a jump is
    /// in progress.
    /// </summary>
    public virtual void Jump()
    {
        if (!fpsJumping.doJumping || fpsJumping.jump)
        {
            return;
        }
        fpsJumping.doJump = true;
    }

    /// <summary>
    /// Raises the motor's jump height for one jump; landing restores the saved height. The
    /// superJump flag also blocks fall damage on that landing.
    /// </summary>
    public virtual void SuperJump(float superHeight)
    {
        if (!fpsJumping.doJumping || fpsJumping.superJump)
        {
            return;
        }
        cm.jumping.baseHeight = superHeight;
        fpsJumping.superJump = true;
        fpsJumping.doJump = true;
    }

    /// <summary>
    /// Called one second after reaching a ladder top. It lets OnTriggerStay attach to ladders again
    /// and sends ToggleTop to the same top object.
    /// </summary>
    public virtual void OffLadder()
    {
        offLadder = true;
        ladderTop.SendMessage("ToggleTop");
    }

    /// <summary>
    /// Entering the TopLadder trigger while climbing stops the climb and schedules OffLadder.
    /// offLadder stays false until then, so OnTriggerStay cannot reattach during that second.
    /// </summary>
    public virtual void OnTriggerEnter(Collider col)
    {
        if (!offLadder && col.tag == "TopLadder")
        {
            ladderTop = col.gameObject;
            ladderTop.SendMessage("ToggleTop");
            // Disable ladder climbing
            cm.ladderClimbing = false;
            Invoke("OffLadder", 1);
            Debug.Log("OffLadder!");
        }
    }

    /// <summary>
    /// Staying in a Ladder trigger while off a ladder starts climbing once. Update then maps
    /// vertical input to up and down movement.
    /// </summary>
    public virtual void OnTriggerStay(Collider col)
    {
        if (col.transform.tag == "Ladder" && offLadder)
        {
            // Enable ladder climbing
            cm.ladderClimbing = true;
            Debug.Log("Ladder!");
            offLadder = false;
        }
    }

    /// <summary>
    /// Resets the player on death: it resyncs the camera angles to the body, stops fall timing and
    /// the jumping clip, clears the action flags, stops idle, stands up and leaves any ladder.
    /// </summary>
    public virtual void IsDead()
    {
        fpsCam.x = t.localRotation.eulerAngles.y;
        fpsCam.y = t.localRotation.eulerAngles.x;
        fpsCam.inertialX = fpsCam.x;
        fpsCam.inertialY = fpsCam.y;

        // Stop saving falling time when the player is dead
        if (fpsJumping.doJumping)
        {
            fpsJumping.fallingTimer = 0;
            fpsAnims[player.currentWeapon].animatedMesh.Stop(fpsAnims[player.currentWeapon].jumpingAnimation.name);
        }
        aim = false;
        shoot = false;
        // busy is static, so this clears it for every instance until the next Update recomputes
        // it.
        busy = false;
        reloading = false;
        weaponChanged = false;
        deactivate = false;

        StopIdle();

        // Uncrouch if crouching
        if (crouch)
        {
            Crouch();
        }

        // Disable ladder climbing
        if (cm.ladderClimbing)
        {
            offLadder = true;
            cm.ladderClimbing = false;
        }
    }

    public virtual void Main()
    {

    }
}

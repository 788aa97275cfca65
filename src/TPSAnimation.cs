/*
 * Drives a third-person player each frame. It reads mouse, gamepad, touch-joystick and gyroscope
 * input into a look rotation, turns movement input into a motor direction with speed penalties,
 * and blends Legacy Animation layers for stance, aiming, firing, jumping, idling, ladders, sliding
 * and damage. Start caches the components that Player exposes, registers per-weapon and damage
 * clips, then runs the shared reset in IsDead. Update works in a fixed order: control and busy
 * flags, look angles, camRotation, movement, a broadcast "Update2", then clip weights, fire and
 * aim input, head-look and arm IK. Coroutines for reloading, weapon change, bomb deactivation,
 * damage and scripted moves set the flags that Update reads. The static busy flag is shared by
 * every instance.
 */
using System;
using UnityEngine;
using System.Collections;
using Boo.Lang;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu (@"Shooter Engine/Player/TPS Animation")]
public class TPSAnimation : MonoBehaviour
{
/// <summary>
/// Speed settings and runtime speed state. Update rewrites walkMultiplier every frame from the run
/// and rest logic, and Start keeps the inspector walk value in currWalkMultiplier.
/// </summary>
public TPSMovement tpsMovement = new TPSMovement() ;

/// <summary>
/// Seconds after the last fire or aim start after which moving faster than 0.3 units per second
/// drops aim for a held weapon object. Zero or less turns this timeout off.
/// </summary>
public float aimTime = 0f;

public bool lookAtFriends = false;

public bool lookAtEnemies = true;

/// <summary>
/// Bone passed as the mixing transform for reload, weapon-change and deactivate clips, so those
/// clips drive only this bone and its children. When it is null the clips affect the whole body.
/// </summary>
public Transform spine;

/// <summary>
/// Indexed by weapon slot. Update reads tpsAnims[i] for every i below player.weapons.Length, so
/// this array needs at least as many entries as there are weapons.
/// </summary>
public TPSAnims[] tpsAnims = new TPSAnims[1];

/// <summary>
/// When true, the "LocomotionSystem" state is weighted down by the summed weights of the current
/// weapon's noLocomotion clips, so those six clips must be set for every weapon in use.
/// </summary>
public bool noLocomotionOnStops = false;

public AnimationClip deactivateAnimation;

public AnimationClip ladderClimbAnimation;

public AnimationClip slidingAnimation;

/// <summary>
/// Directional hit and death clip sets. Start empties a set's Front array when any of its Back,
/// Left or Right arrays is empty, and later code treats an empty Front array as that whole set
/// being absent.
/// </summary>
public AnimalDamage tpsDamage = new AnimalDamage() ;

public TPSJumping tpsJumping = new TPSJumping() ;

public TPSIdle tpsIdle = new TPSIdle() ;

public TPSLeftHand tpsLeftHand = new TPSLeftHand() ;

/// <summary>
/// Crouch applies these three values. The standing values are captured from the scene in Start.
/// </summary>
public float crouchedControllerHeight = 0.9f;

public float crouchedControllerCenterY = 0.47f;

public float crouchedPlayerObjectY = 0.8f;

/// <summary>
/// Recomputed at the top of every Update. It is true while climbing, sliding, reloading, changing
/// weapon, deactivating, playing a damage clip, showing the destination, or with the GUI hidden
/// outside a scripted move. It blocks aim blending, firing and reload start.
/// </summary>
[NonSerialized]
public static bool busy = false;

/// <summary>
/// Accumulated yaw in degrees. It follows desuredX each frame, and the gyro adds to it when the
/// gyro is enabled.
/// </summary>
[HideInInspector]
public float inputX = 0f;

/// <summary>
/// Accumulated pitch in degrees. It is clamped to the camera's yMinLimit..yMaxLimit except in full
/// VR or headset mode.
/// </summary>
[HideInInspector]
public float inputY = 0f;

/// <summary>
/// Extra pitch and yaw offsets in degrees that are added to the look rotation. Update eases them
/// back toward zero, faster when maxInertialSpeed is higher.
/// </summary>
[HideInInspector]
public float x = 0f;

[HideInInspector]
public float y = 0f;

/// <summary>
/// Yaw built from look input alone. inputX copies it, and auto-aim subtracts enemy tracking
/// increments from it first.
/// </summary>
[HideInInspector]
public float desuredX = 0f;

/// <summary>
/// The three enemy fields track how far the yaw toward the auto-aim target has drifted since it was
/// first targeted. enemyIncrement is the drift added in the current frame.
/// </summary>
[HideInInspector]
public float enemyOld = 0f;

[HideInInspector]
public float enemyInputX = 0f;

[HideInInspector]
public float enemyIncrement = 0f;

[HideInInspector]
public Gyroscope gyro;

/// <summary>
/// Yaw-only base rotation captured when the gyro is attached. Plain gyro VR mode multiplies the
/// device attitude onto it.
/// </summary>
[HideInInspector]
public Quaternion cameraBase = Quaternion.identity;

/// <summary>
/// Inverse of baseOrientation times the inverse of calibration. It is premultiplied onto every
/// filtered gyro attitude.
/// </summary>
[HideInInspector]
public Quaternion referenceRotation = Quaternion.identity;

[HideInInspector]
public Quaternion gyroRotation = Quaternion.identity;

/// <summary>
/// Final look rotation. It orients movement in combined third-person mode and is the yaw target for
/// the body in strafe mode.
/// </summary>
[HideInInspector]
public Quaternion camRotation = Quaternion.identity;

[HideInInspector]
public bool run = false;

[HideInInspector]
public bool crouch = false;

[HideInInspector]
public bool aim = false;

[HideInInspector]
public bool shoot = false;

[HideInInspector]
public bool gunIsEmpty = false;

/// <summary>
/// While true, Update stops any idle clip every frame and keeps the idle countdown from starting.
/// </summary>
[HideInInspector]
public bool stopWaiting = false;

[HideInInspector]
public bool waiting = false;

[HideInInspector]
public bool reloading = false;

[HideInInspector]
public bool weaponChanged = false;

[HideInInspector]
public bool deactivate = false;

/// <summary>
/// Set during damage clips that stop on impact and on death. It removes control from the motor.
/// </summary>
[HideInInspector]
public bool cantControl = false;

Transform t;

Animation a;

AudioSource au;

CharacterController controller;

CharacterMotor cm;

Player player;

TPSCamera tpsCam;

FadeGUITexture crosshair;

AimWeapons[] aimWeapons;

LegAnimator la;

ArmIK armIK;

HeadLook headLook;

HeadLookController headLookControl;

float headLookRotation;

/// <summary>
/// Extra fire-button states read next to Fire1 (held and pressed this frame).
/// </summary>
bool iCadeFire = false;

bool iCadeFireDown = false;

GameObject ladderTop;

/// <summary>
/// 1 when fully on the ground. It fades to 0 during jumps, long falls, ladders, slides and damage
/// clips, and multiplies every weapon group weight. Crouch is refused unless it is exactly 1.
/// </summary>
float groundedWeight = 1f;

float crouchWeight = 0f;

float aimWeight = 0f;

/// <summary>
/// fireWeight never exceeds aimWeight. Both start at 0, fireWeight rises only in the branch where
/// aimWeight rises at the same rate, and it always falls at least as fast, so aimWeight minus
/// fireWeight stays in 0..1.
/// </summary>
float fireWeight = 0f;

/// <summary>
/// True while MovePlayer or DeactivateBomb runs. It skips player movement input and keeps control
/// alive while the GUI is hidden.
/// </summary>
bool moved = false;

bool grounded = true;

bool sliding = false;

/// <summary>
/// Gate for ladder entry. OnTriggerStay starts climbing only when this is true, the top-ladder
/// trigger clears it, and landing or OffLadder re-arms it.
/// </summary>
bool offLadder = true;

/// <summary>
/// Remembers that down-sight view was left because the aim target was lost or aiming ended, so
/// down-sight is restored when a target is acquired again.
/// </summary>
bool inSight = false;

/// <summary>
/// Set by a Fire1 press while already aiming, so the press that starts aiming does not also fire.
/// </summary>
bool readyToFire = false;

float lastFireTime = 0f;

/// <summary>
/// Standing controller height, centre y and model local y, captured in Start and restored when
/// standing up.
/// </summary>
float currControllerHeight = 0f;

float currControllerCenterY = 0f;

float currPlayerObjectY = 0f;

/// <summary>
/// Target local y of the player model. Update smooths the model toward it.
/// </summary>
float playerObjectPos = 0f;

float playerObjectVelocity = 0f;

float vol = 0f;

Quaternion calibration = Quaternion.identity;

/// <summary>
/// Fixed 90 degree pitch offset. Its inverse is part of referenceRotation.
/// </summary>
Quaternion baseOrientation = Quaternion.Euler ( 90, 0, 0 ) ;

Quaternion gyroFiltered = Quaternion.identity;

public virtual void Start (  )
{
t = transform;
a = GetComponent<Animation> ( ) ;
player = GetComponent<Player> ( ) ;
// Player must already hold its audio source, motor, camera, controller and head-look references
// when this Start runs, since they are copied here.
au = player.au;
cm = player.cm;
tpsCam = player.tpsCam;
controller = player.controller;
headLookControl = player.headLookControl;
// Passing true also collects AimWeapons on inactive children.
aimWeapons =  GetComponentsInChildren<AimWeapons>(true) ;
la = GetComponent<LegAnimator> ( ) ;
armIK = GetComponent<ArmIK> ( ) ;
headLook = GetComponent<HeadLook> ( ) ;
if ( headLook != null )
{
    headLookRotation = headLook.rotationMultiplier;
}
	if ( player.playerGUI.crosshairGUI != null )
	{
	    crosshair =  player.playerGUI.crosshairGUI.gameObject.GetComponent<FadeGUITexture>() ;
	}
// Seed the look angles from the current facing so the camera starts behind the character instead
// of snapping.
inputX = t.localRotation.eulerAngles.y;
inputY = t.localRotation.eulerAngles.x;
desuredX = inputX;
// When walking is not the default, the player starts in run mode and walkMultiplier 1 means full
// speed. The inspector walk value stays in currWalkMultiplier for when shift is held.
run = !tpsMovement.defaultIsWalk;
tpsMovement.currWalkMultiplier = tpsMovement.walkMultiplier;
	if ( tpsMovement.defaultIsWalk == false )
	{
	    tpsMovement.walkMultiplier = 1;
	}
// Saved so that landing can restore the motor's base jump height after a SuperJump.
tpsJumping.currJumpHeight = cm.jumping.baseHeight;
currControllerHeight = controller.height;
currControllerCenterY = controller.center.y;
currPlayerObjectY = player.playerTransform.localPosition.y;
playerObjectPos = currPlayerObjectY;
vol = au.volume;
	if ( GameStatus.useGyro || GameStatus.headsetMode )
	{
	    AttachGyro(true) ;
	}
	// A slot marked as having a weapon but with no weapon object starts in the aim state.
	if ( player.weapons[player.currentWeapon].weapon == null && player.weapons[player.currentWeapon].hasWeapon == true )
	{
	    aim = true;
	}
// Each weapon index gets four renamed clip copies on layer 3, masked to spine. For example, slot
// 2's reload clip becomes "reload2" and its crouched one "creload2". Reloading and WeaponChanged
// look the clips up by these names.
int i;
i = 0;
while ( i < tpsAnims.Length )
{
    SetupAnimation(tpsAnims[i].reloadAnim, "reload" + i, 3, spine) ;
    SetupAnimation ( tpsAnims [ i ] . crouchReloadAnim, "creload" + i , 3, spine ) ;
    SetupAnimation ( tpsAnims [ i ] . changeWeaponAnim, "changeWeapon" + i , 3, spine ) ;
    SetupAnimation ( tpsAnims [ i ] . crouchChangeWeapon, "cchangeWeapon" + i , 3, spine ) ;
    i++;
}
SetupAnimation ( deactivateAnimation, "deactivateUpperBody", 2, spine ) ;
	if ( ladderClimbAnimation != null )
	{
	// These clips are not added here, so they must already be in the Animation component's clip
	// list. The name lookup yields no state otherwise.
	a [ ladderClimbAnimation.name ].wrapMode = WrapMode.Loop;
	a [ ladderClimbAnimation.name ].layer =  1 ;
	}
	if ( slidingAnimation != null )
	{
	a [ slidingAnimation.name ].wrapMode = WrapMode.Loop;
	a [ slidingAnimation.name ].layer =  1 ;
	}
	// A directional set is used only as a whole. If, for example, impactLeft is empty, impactFront
	// is cleared, and PlayDamageAnim then never picks that normal-hit set.
	if ( tpsDamage.impactBack.Length == 0 || tpsDamage.impactLeft.Length == 0 || tpsDamage.impactRight.Length == 0 )
	{
	    tpsDamage.impactFront = new AnimationClip[  0  ];
	}
	if ( tpsDamage.impactHeavyBack.Length == 0 || tpsDamage.impactHeavyLeft.Length == 0 || tpsDamage.impactHeavyRight.Length == 0 )
	{
	    tpsDamage.impactHeavyFront = new AnimationClip[  0  ];
	}
	if ( tpsDamage.deathBack.Length == 0 || tpsDamage.deathLeft.Length == 0 || tpsDamage.deathRight.Length == 0 )
	{
	    tpsDamage.deathFront = new AnimationClip[  0  ];
	}
	// Damage clips clamp on their last frame on layer 100, so they hold the pose and override
	// every weapon and locomotion layer.
	if ( tpsDamage.impactFront.Length != 0 )
	{
	    SetupAnimations ( tpsDamage.impactFront, false ) ;
	    SetupAnimations ( tpsDamage.impactBack, false ) ;
	    SetupAnimations ( tpsDamage.impactLeft, false ) ;
	    SetupAnimations ( tpsDamage.impactRight, false ) ;
	}
	if ( tpsDamage.impactHeavyFront.Length != 0 )
	{
	    SetupAnimations ( tpsDamage.impactHeavyFront, false ) ;
	    SetupAnimations ( tpsDamage.impactHeavyBack, false ) ;
	    SetupAnimations ( tpsDamage.impactHeavyLeft, false ) ;
	    SetupAnimations ( tpsDamage.impactHeavyRight, false ) ;
	}
	if ( tpsDamage.deathFront.Length != 0 )
	{
	    SetupAnimations ( tpsDamage.deathFront, false ) ;
	    SetupAnimations ( tpsDamage.deathBack, false ) ;
	    SetupAnimations ( tpsDamage.deathLeft, false ) ;
	    SetupAnimations ( tpsDamage.deathRight, false ) ;
	}
	// Assigning a jumping clip is what enables all jump handling in Update. Without one, doJumping
	// stays false and Jump and SuperJump do nothing.
	if ( tpsJumping.jumpingAnimation != null )
	{
	a [ tpsJumping.jumpingAnimation.name ].wrapMode = WrapMode.ClampForever;
	a [ tpsJumping.jumpingAnimation.name ].layer =  1 ;
	    tpsJumping.doJumping = true;
	}
	if ( tpsIdle.idleAnimations.Length != 0 )
	{
	for (i = 0; i < tpsIdle.idleAnimations.Length ; i++)
	{
		// With an idle spine, copies named "idleAnimationN" go on layer 2 masked to that bone.
		// Otherwise the original clips play on layer 1 for the whole body.
		if ( tpsIdle.idleAnimSpine != null )
		{
		    SetupAnimation ( tpsIdle.idleAnimations [ i ], "idleAnimation" + i, 2, tpsIdle.idleAnimSpine) ;
		}
		else
		{
		a [ tpsIdle.idleAnimations [ i ] . name ].layer =  1 ;
		}
	}
	    tpsIdle.doWaiting = true;
	}
// Shared reset of look angles and action flags, also used by OnEnable.
IsDead ( ) ;
a.playAutomatically = false;
la.startAutomatically = true;
}

/// <summary>
/// Adds a renamed copy of the clip, masks it to animSpine when one is given, loops it and puts it
/// on animLayer. A null clip adds nothing, so the name lookups made later for it find no state.
/// </summary>
public virtual void SetupAnimation ( AnimationClip animationClip, string newName, int animLayer, Transform animSpine )
{
	if ( animationClip != null )
	{
	    a.AddClip ( animationClip, newName) ;
		if ( animSpine != null )
		{
		a [ newName ].AddMixingTransform (  animSpine ) ;
		}
	a [ newName ].wrapMode = WrapMode.Loop;
	a [ newName ].layer =  animLayer ;
	}
}

/// <summary>
/// Sets clamp-on-last-frame and layer 100 for each clip's existing state, found by the clip's own
/// name. Start always passes additive as false.
/// </summary>
public virtual void SetupAnimations ( AnimationClip[] damageAnimations, bool additive )
{
int i = 0;
while ( i < damageAnimations.Length )
{
	a [ damageAnimations [ i ] . name ].wrapMode = WrapMode.ClampForever;
	if ( additive )
	{
	a [ damageAnimations [ i ] . name ].blendMode = AnimationBlendMode.Additive;
	}
	a [ damageAnimations [ i ] . name ].layer =  100 ;
	i++;
}
}

/// <summary>
/// t is still null on the first enable, before Start runs, so the reset is skipped there because
/// Start calls IsDead itself. Later enables reset the state. Any idle clip is stopped either way.
/// </summary>
public virtual void OnEnable (  )
{
	if ( t != null )
	{
	    IsDead ( ) ;
	}
    StopIdle ( ) ;
}

public virtual void Update (  )
{
	// Paused or zero-length frames do nothing. This also keeps the later division of movement by
	// Time.timeScale from dividing by zero.
	if ( Time.deltaTime == 0 || Time.timeScale == 0 )
	{
		return;
	}
// Control needs hit points above 0, no lock, and a visible GUI unless a scripted move is running.
cm.canControl = player.playerHealth.hitPoints > 0 && cantControl == false && (LevelStatus.pauseMenu.hideGUI == false || moved == true);
// && binds tighter than ||, so the GUI term reads as "GUI hidden and no scripted move".
busy = cm.ladderClimbing == true || sliding == true || reloading == true || weaponChanged == true || deactivate == true || tpsDamage.noRepeat == true || LevelStatus.pauseMenu.hideGUI == true && moved == false || LevelStatus.pauseMenu.showDestination == true;
// Both vectors stay zero in this method, so they add nothing to the axis sums below.
Vector2 moveInput = Vector2.zero;
Vector2 lookInput = Vector2.zero;
	if ( LevelStatus.pauseMenu.hideGUI == false )
	{
	    // With any touch active, only the camera joystick is read, giving 0 if there is none.
	    // Otherwise mouse and two extra axis pairs are summed, then scaled by field-of-view and
	    // sensitivity. Pitch is subtracted so that pushing up looks up.
	    desuredX += ( Input.touchCount != 0 ? tpsCam.cameraJoystick != null ? tpsCam.cameraJoystick.position.x : 0 : Input.GetAxis ( "Mouse X" ) + Input.GetAxis ( "Horizontal3" ) + Input.GetAxis ( "Horizontal4" ) + lookInput.x ) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityX;
	    inputY -= ( Input.touchCount != 0 ? tpsCam.cameraJoystick != null ? tpsCam.cameraJoystick.position.y : 0 : Input.GetAxis ( "Mouse Y" ) + Input.GetAxis ( "Vertical3" ) + Input.GetAxis ( "Vertical4" ) + lookInput.y ) * tpsCam.fovMultiplier * GameStatus.mouseSensitivityY;
	}
	// Auto-aim tracking. When a new enemy appears, the flat direction to it becomes the reference
	// and the tracking resets. Each frame, enemyInputX is the reference yaw minus the current yaw
	// toward the enemy. For example, a reference of 30, a current yaw of 20 and a previous drift
	// of 6 give a drift of 10 and an increment of 4, so desuredX drops by 4 and the camera follows
	// the enemy.
	if ( GameStatus.fightCamera == true && PlayerSpeech.autoAim == true )
	{
		if ( PlayerSpeech.enemy != null )
		{
			if ( PlayerSpeech.enemy != PlayerSpeech.currEnemy )
			{
			    PlayerSpeech.currEnemy = PlayerSpeech.enemy;
			    PlayerSpeech.fightCamDir = PlayerSpeech.enemy.root.position - player.camTransform.position;
			    PlayerSpeech.fightCamDir.y = 0;
			    PlayerSpeech.fightCamRot = Quaternion.LookRotation ( PlayerSpeech.fightCamDir, Vector3.up ) ;
			    enemyOld = 0;
			    enemyInputX = 0;
			}
			if ( PlayerSpeech.currEnemy == PlayerSpeech.enemy )
			{
			    PlayerSpeech.fightCamNewDir = PlayerSpeech.enemy.root.position - player.camTransform.position;
			    PlayerSpeech.fightCamNewDir.y = 0;
			    PlayerSpeech.fightCamNewRot = Quaternion.LookRotation ( PlayerSpeech.fightCamNewDir, Vector3.up ) ;
			    enemyOld = enemyInputX;
			    enemyInputX = PlayerSpeech.fightCamRot.eulerAngles.y - PlayerSpeech.fightCamNewRot.eulerAngles.y;
			    enemyIncrement = enemyInputX - enemyOld;
			    desuredX -= enemyIncrement;
			    inputX = desuredX;
			}
		}
		else
		{
		    PlayerSpeech.currEnemy = null;
		    inputX = desuredX;
		    enemyOld = 0;
		    enemyInputX = 0;
		}
	}
	else
	{
	    // Without auto-aim, inputX follows the look input directly and the tracking state is
	    // cleared.
	    PlayerSpeech.currEnemy = null;
	    inputX = desuredX;
	    enemyOld = 0;
	    enemyInputX = 0;
	}
	// Reads as (gyro and full VR) or headset mode. These modes build the rotation from the device
	// attitude instead of the clamped angles.
	if ( GameStatus.useGyro == true && GameStatus.fullVR == true || GameStatus.headsetMode == true )
	{
	Quaternion qInputY = Quaternion.Euler ( inputY, 0, 0 ) ;
	Quaternion qInputX = Quaternion.Euler ( 0, inputX, 0 ) ;
	// A gyroSmoothing of exactly 1 uses the raw attitude. Smaller values slerp the filtered
	// attitude toward it by that fraction each frame.
	gyroFiltered = GameStatus.gyroSmoothing != 1 ? Quaternion.Slerp ( gyroFiltered, gyro.attitude, GameStatus.gyroSmoothing ) : gyro.attitude;
		if ( GameStatus.headsetMode == true )
		{
	    // Headset mode adds only input yaw before the device attitude. Finger-rotation mode also
	    // adds input pitch after it. The plain VR mode ignores input and starts from cameraBase.
	    gyroRotation = qInputX * ConvertRotation ( referenceRotation * gyroFiltered ) ;
		}
		else if ( GameStatus.fingerRotation == true )
		{
	    gyroRotation = qInputX * ConvertRotation ( referenceRotation * gyroFiltered ) * qInputY;
		}
		else
		{
	    gyroRotation = cameraBase * ConvertRotation ( referenceRotation * gyroFiltered ) ;
		}
	}
	else
	{
		if ( GameStatus.useGyro == true )
		{
	    // Outside full VR, gyro rotation rates are added to the look angles as per-frame deltas
	    // scaled by gyroSensitivity.
	    inputX -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
	    inputY -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
		}
	inputY = ClampAngle ( inputY, tpsCam.yMinLimit, tpsCam.yMaxLimit ) ;
	gyroRotation = Quaternion.Euler ( inputY, inputX, 0 ) ;
	}
// Exponential decay toward zero at a rate of deltaTime × maxInertialSpeed × 0.25 per frame.
x = Mathf.Lerp ( x, 0, Time.deltaTime * tpsCam.maxInertialSpeed * 0.25f ) ;
y = Mathf.Lerp ( y, 0, Time.deltaTime * tpsCam.maxInertialSpeed * 0.25f ) ;
	// With inertia, camRotation slerps toward the target each frame. Without it, camRotation snaps
	// to the target.
	if ( tpsCam.inertia == true )
	{
	    gyroRotation *= Quaternion.Euler ( y, x, 0 ) ;
	    camRotation = Quaternion.Slerp ( camRotation, gyroRotation, Time.deltaTime * tpsCam.maxInertialSpeed ) ;
	}
	else
	{
	    camRotation = gyroRotation * Quaternion.Euler ( y, x, 0 ) ;
	}
	// Player-driven movement runs only when no scripted move and no damage clip is active.
	if ( moved == false && tpsDamage.noRepeat == false )
	{
	Vector3 moveDirection = Vector3.zero;
		// Strafe mode, where input is relative to the character. In auto-aim it applies in first
		// person or down-sight. Otherwise it applies when combined controls are off, when aiming
		// while not busy, in first person, or in down-sight. x is strafe and z is forward. On a
		// ladder the vertical axis goes to y instead.
		if ( PlayerSpeech.autoAim == true ? tpsCam.startThirdPerson == false || TPSCamera.downSight == true : GameStatus.combinedControls == false || (aim == true && busy == false) || tpsCam.startThirdPerson == false || TPSCamera.downSight == true )
		{
			if ( Input.touchCount == 0 )
			{
			moveDirection = cm.ladderClimbing == true ? new Vector3 ( 0, Input.GetAxis ( "Vertical" ) + Input.GetAxis ( "Vertical2" ) + moveInput.y, 0 ) : new Vector3 ( Input.GetAxis ( "Horizontal" ) + Input.GetAxis ( "Horizontal2" ) + moveInput.x, 0, Input.GetAxis ( "Vertical" ) + Input.GetAxis ( "Vertical2" ) + moveInput.y ) ;
			}
			else
			{
			moveDirection = tpsMovement.movementJoystick != null ? cm.ladderClimbing == true ? new Vector3 ( 0, tpsMovement.movementJoystick.position.y, 0 ) : new Vector3 ( tpsMovement.movementJoystick.position.x, 0, tpsMovement.movementJoystick.position.y ) : moveDirection;
			}
		}
		else if ( GameStatus.combinedControls == true || (PlayerSpeech.autoAim == true && tpsCam.startThirdPerson == true && TPSCamera.downSight == false) )
		{
			// Combined third-person mode puts the stick in the camera's XY plane, with forward
			// stick on y. The rotation step below tips that plane onto the ground. On a ladder the
			// input goes to -z, which becomes the character's up after that rotation.
			if ( Input.touchCount == 0 )
			{
			moveDirection = cm.ladderClimbing == true ? new Vector3 ( 0, 0, -(Input.GetAxis ( "Vertical" ) + Input.GetAxis ( "Vertical2" ) + moveInput.y) ) : new Vector3 ( Input.GetAxis ( "Horizontal" ) + Input.GetAxis ( "Horizontal2" ) + moveInput.x, Input.GetAxis ( "Vertical" ) + Input.GetAxis ( "Vertical2" ) + moveInput.y, 0 ) ;
			}
			else
			{
			moveDirection = tpsMovement.movementJoystick != null ? cm.ladderClimbing == true ? new Vector3 ( 0, 0, -tpsMovement.movementJoystick.position.y ) : new Vector3 ( tpsMovement.movementJoystick.position.x, tpsMovement.movementJoystick.position.y, 0 ) : moveDirection;
			}
		}
		// Normalizes the input, then scales it by the square of its length clamped to 1. A
		// half-pushed stick (0.5) gives 0.25 speed, and a diagonal key press of length 1.41 clamps
		// to 1.
		if ( moveDirection != Vector3.zero )
		{
		float directionLength = moveDirection.magnitude;
		moveDirection /= directionLength;
		directionLength = Mathf.Min ( 1, directionLength ) ;
		directionLength *= directionLength;
		moveDirection *= directionLength;
		}
		// Same mode test as the combined branch above. It rotates the input by the camera or enemy
		// rotation, then maps the camera's back vector onto the character's up so that "up on the
		// stick" means "away from the camera".
		if ( PlayerSpeech.autoAim == true ? tpsCam.startThirdPerson == true && TPSCamera.downSight == false : GameStatus.combinedControls == true && (aim == true && busy == false) == false && tpsCam.startThirdPerson == true && TPSCamera.downSight == false )
		{
	    moveDirection = (GameStatus.fightCamera == false || PlayerSpeech.autoAim == false ? camRotation : PlayerSpeech.enemyRotation) * moveDirection;
	    Quaternion rotationFromGravityDown = Quaternion.FromToRotation ( (GameStatus.fightCamera == false || PlayerSpeech.autoAim == false ? camRotation : PlayerSpeech.enemyRotation) * -Vector3.forward, t.up ) ;
	    moveDirection = rotationFromGravityDown * moveDirection;
		}
		// Holding shift or having run toggled off asks for walking. For example, with
		// defaultIsWalk false, holding shift makes walkInput differ from the default, so walk
		// speed applies. Otherwise the hunger logic below decides the speed.
		bool walkInput = Input.GetKey ( "left shift" ) == true || Input.GetKey ( "right shift" ) == true || run == false;
		if ( walkInput != tpsMovement.defaultIsWalk )
		{
		    tpsMovement.walkMultiplier = tpsMovement.currWalkMultiplier;
		}
		else if ( player.playerHealth.hungerDamage == false )
		{
		    // Without hunger damage, running is always at full speed.
		    tpsMovement.walkMultiplier = 1;
		}
		else if ( tpsMovement.walkMultiplier == tpsMovement.currWalkMultiplier || moveDirection == Vector3.zero )
		{
			// Resting, meaning walking at walk speed or standing still. Full speed returns after
			// minRestTime / clamp(foodFraction, 0.25, 1) seconds. For example, with minRestTime 4,
			// foodFraction 0.5 gives 8 seconds, and foodFraction 0.1 clamps to 0.25 and gives 16
			// seconds.
			if ( !(Time.time - tpsMovement.lastRestTime <= tpsMovement.minRestTime / Mathf.Clamp ( player.playerHealth.foodFraction, 0.25f, 1 ) ) )
			{
			    tpsMovement.lastRunTime = Time.time;
			    tpsMovement.walkMultiplier = 1;
			}
			// The rest sound plays while its clip is loaded and food remains. It pauses in third
			// person outside down-sight, during speech or underwater. It is stopped and unloaded
			// once rest ends or food runs out.
			if ( tpsMovement.restSound != null && au.clip == tpsMovement.restSound )
			{
				if ( Time.time != tpsMovement.lastRunTime && player.playerHealth.foodAmount > 0 )
				{
					if ( tpsCam.startThirdPerson == true && TPSCamera.downSight == false || PlayerSpeech.playing == true || player.underWater == true )
					{
					au.Pause (  ) ;
					}
					else if ( au.isPlaying == false && PlayerSpeech.playing == false && player.underWater == false )
					{
					au.volume = vol;
					au.Play (  ) ;
					}
				}
				else if ( au.isPlaying == true )
				{
				au.clip = null;
				au.volume = vol;
				au.Stop (  ) ;
				}
			}
		}
		else if ( player.playerHealth.foodFraction < 0.9f && Time.time - tpsMovement.lastRunTime > player.playerHealth.foodFraction * tpsMovement.maxRunTime )
		{
		    // When running with less than 90% food, the player is forced to walk after
		    // foodFraction × maxRunTime seconds, and rest begins. For example, maxRunTime 20 at
		    // half food gives 10 seconds.
		    tpsMovement.lastRestTime = Time.time;
		    tpsMovement.walkMultiplier = tpsMovement.currWalkMultiplier;
			if ( tpsMovement.restSound != null && au.isPlaying == false && player.playerHealth.foodAmount > 0 )
			{
			au.clip = tpsMovement.restSound;
			}
		}
	    // The multipliers compound: walk, then crouch or (aim, reload or weapon change), then
	    // water, then health.
	    moveDirection *= tpsMovement.walkMultiplier;
		if ( crouch == true )
		{
	    moveDirection *= tpsMovement.crouchMultiplier;
		}
		else if ( aim == true || reloading == true || weaponChanged == true )
		{
	    moveDirection *= tpsMovement.aimMultiplier;
		}
		if ( player.waterScript != null && player.waterScript.waterDepth > tpsMovement.depthToReduceSpeed || player.underWater == true )
		{
	    moveDirection *= tpsMovement.waterMultiplier;
		}
		if ( player.playerHealth.healthAffectsSpeed == true )
		{
	    // The health factor is healthFraction × 2 clamped to [minHealthMultiplier, 1]. There is no
	    // slowdown above half health, and at 25% health speed halves if the minimum allows it.
	    moveDirection *= Mathf.Clamp ( player.playerHealth.healthFraction * 2, tpsMovement.minHealthMultiplier, 1f ) ;
		}
		if ( Time.timeScale != 1 )
		{
	    // Scales motor input by 1 / timeScale, so input doubles at a timeScale of 0.5.
	    moveDirection /= Time.timeScale;
		}
		// In strafe mode, the auto-aim third-person input is already in world space, and other
		// input is rotated from character space. The body yaw then eases toward the camera or
		// enemy yaw, at 0.25 of the inertial speed while aiming and 0.75 otherwise.
		if ( GameStatus.combinedControls == false || (aim == true && busy == false) || tpsCam.startThirdPerson == false || TPSCamera.downSight == true )
		{
			if ( PlayerSpeech.autoAim == true && tpsCam.startThirdPerson == true && TPSCamera.downSight == false )
			{
		    cm.inputMoveDirection = moveDirection;
			}
			else
			{
		    cm.inputMoveDirection = t.rotation * moveDirection;
			}
		float localHInput = Mathf.LerpAngle ( t.localRotation.eulerAngles.y, PlayerSpeech.autoAim == true && tpsCam.startThirdPerson == true && TPSCamera.downSight == false ? PlayerSpeech.enemyRotation.eulerAngles.y : camRotation.eulerAngles.y, aim == true && busy == false ? Time.deltaTime * tpsCam.maxInertialSpeed * 0.25f : Time.deltaTime * tpsCam.maxInertialSpeed * 0.75f ) ;
		Vector3 localAngles = t.localRotation.eulerAngles;
		localAngles.y = localHInput;
		t.localRotation = Quaternion.Euler ( localAngles ) ;
		}
		else
		{
		// In combined mode the direction is already in world space, and the body turns toward it,
		// except on a ladder.
		cm.inputMoveDirection = moveDirection;
			if ( cm.ladderClimbing == false )
			{
		    UpdateFacingDirection ( moveDirection ) ;
			}
		}
	}
// Sent to this object and its children after movement and look are set and before the animation
// weights are computed.
BroadcastMessage ( "Update2", SendMessageOptions.DontRequireReceiver ) ;
int i = 0;
	// The climb speed follows the controller's vertical velocity clamped to -1..1. The clip plays
	// backwards when descending and freezes when the character is still.
	if ( ladderClimbAnimation != null && cm.ladderClimbing == true )
	{
	a.CrossFade ( ladderClimbAnimation.name, 0.2f ) ; 
	a [ ladderClimbAnimation.name ].speed = Mathf.Clamp ( controller.velocity.y, -1, 1 ) ;
	}
	else if ( ladderClimbAnimation != null )
	{
	a.Stop ( ladderClimbAnimation.name ) ;
	}
	// Sliding starts and ends only while grounded. Starting it zeroes every head-look segment.
	if ( slidingAnimation != null && cm.IsSliding (  ) && sliding == false && grounded == true )
	{
	a.CrossFade ( slidingAnimation.name, 0.2f ) ; 
		for ( i = 0; i < headLookControl.segments.Length; i++ )
		{
		headLookControl.segments [ i ] . effect =  0 ;
		}
    sliding = true;
	}
	else if ( slidingAnimation != null && !(cm.IsSliding (  ) ) && sliding == true && grounded == true )
	{
	a.Stop ( slidingAnimation.name ) ;
    sliding = false;
	}
	if ( tpsJumping.doJumping == true )
	{
		// Jump joystick: a released double tap while aiming cancels aim and remembers down-sight.
		// A held double tap while not aiming jumps. canJump re-arms only after the taps reset with
		// the finger up, so one double tap gives one jump.
		if ( tpsMovement.jumpJoystick != null )
		{
			if ( aim == true && tpsMovement.jumpJoystick.tapCount == 2 && !(tpsMovement.jumpJoystick.IsFingerDown (  ) ) )
			{
				if ( TPSCamera.downSight )
				{
			    TPSCamera.downSight = false;
			    inSight = true;
				}
		    aim = false;
			}
			else if ( aim == false && (tpsJumping.canJump == true && tpsMovement.jumpJoystick.tapCount == 2 && tpsMovement.jumpJoystick.IsFingerDown (  )) )
			{
		    Jump (  ) ;
		    tpsJumping.canJump = false;
			}
			if ( tpsMovement.jumpJoystick.tapCount == 0 && !(tpsMovement.jumpJoystick.IsFingerDown (  ) ) )
			{
			    tpsJumping.canJump = true;
			}
		}
	cm.inputJump = Input.GetButton ( "Jump" ) || tpsJumping.doJump;
		// Jump start consumes the queued jump and records the take-off height for fall damage.
		if ( grounded == true && (Input.GetButtonDown ( "Jump" ) || tpsJumping.doJump == true) )
		{
	    tpsJumping.doJump = false;
	    cm.ladderClimbing = false;
	    grounded = false;
	    tpsJumping.jump = true;
	    tpsJumping.startingHeight = t.position.y;
			if ( tpsJumping.jumpingSound != null && player.underWater == false )
			{
			au.PlayOneShot ( tpsJumping.jumpingSound, vol ) ;
			}
	    a.CrossFade ( tpsJumping.jumpingAnimation.name, 0.1f ) ;
	    a [ tpsJumping.jumpingAnimation.name ].time = tpsJumping.jumpTimeStart;
	    a [ tpsJumping.jumpingAnimation.name ].wrapMode = WrapMode.ClampForever;
		}
		else if ( grounded == true && cm.grounded == false )
		{
		    // Walking off an edge leaves the ground without the jump flag. The jump clip appears
		    // only once fallTimeThreshold has passed.
		    tpsJumping.startingHeight = t.position.y;
		    grounded = false;
		}
		else if ( grounded == false && cm.grounded == true )
		{
			// Landing. A fall longer than the threshold plays the landing sound and may deal fall
			// damage based on the drop from startingHeight. A drop of at least deadHeight deals
			// twice the maximum hit points, and at least injuredHeight deals half. Super jumps and
			// underwater landings deal no damage.
			if ( tpsJumping.jump == true || (tpsJumping.jump == false && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold) )
			{
			a.Stop ( tpsJumping.jumpingAnimation.name ) ;
			}
			if ( cm.ladderClimbing == false )
			{
			    offLadder = true;
			}
			if ( tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold )
			{
				if ( tpsJumping.landingSound != null && player.inWater == false && player.underWater == false )
				{
				au.PlayOneShot ( tpsJumping.landingSound, vol ) ;
				}
				if ( tpsJumping.fallingDamage == true && tpsJumping.superJump == false && player.underWater == false )
				{
					if ( Mathf.Abs ( tpsJumping.startingHeight - t.position.y ) >= tpsJumping.deadHeight )
					{
					this.BroadcastMessage ( "ApplyDamage", new DamageInfo ( player.playerHealth.maximumHitPoints * 2, controller.velocity, DamageType.Fall, false ) ) ;
					}
					else if ( Mathf.Abs ( tpsJumping.startingHeight - t.position.y ) >= tpsJumping.injuredHeight )
					{
					this.BroadcastMessage ( "ApplyDamage", new DamageInfo ( player.playerHealth.maximumHitPoints * 0.5f, controller.velocity, DamageType.Fall, false ) ) ;
					}
				}
			}
	    tpsJumping.fallingTimer = 0;
	    tpsJumping.jump = false;
	    tpsJumping.superJump = false;
	    // Restores the normal jump height after a SuperJump.
	    cm.jumping.baseHeight = tpsJumping.currJumpHeight;
	    grounded = true;
		}
		else if ( grounded == false && tpsJumping.fallingTimer < tpsJumping.fallTimeThreshold )
		{
	    // The falling timer stops growing once it reaches the threshold. A fall without a jump
	    // then shows the jump clip from jumpTimeStart as the falling pose.
	    tpsJumping.fallingTimer += Time.deltaTime;
			if ( tpsJumping.fallingTimer >= tpsJumping.fallTimeThreshold && tpsJumping.jump == false )
			{
			a.CrossFade ( tpsJumping.jumpingAnimation.name, 0.2f ) ;
			a [ tpsJumping.jumpingAnimation.name ].time = tpsJumping.jumpTimeStart;
			a [ tpsJumping.jumpingAnimation.name ].wrapMode = WrapMode.ClampForever;
			}
		}
		else if ( grounded == false )
		{
				// Past the threshold, startingHeight tracks the highest point reached, so damage
				// uses the peak-to-landing drop.
				if ( t.position.y > tpsJumping.startingHeight )
				{
			    tpsJumping.startingHeight = t.position.y;
				}
		}
	}
	if ( tpsIdle.doWaiting == true )
	{
		// Any interruption, such as aiming, crouching, moving over 0.01, leaving the ground, being
		// busy outside the intro, or stopWaiting, calls StopIdle. StopIdle resets idleTimer, so
		// the idle countdown restarts from the interruption.
		if ( !((LevelStatus.introIsPlaying == true || busy == false) && aim == false && crouch == false && controller.velocity.magnitude <= 0.01f && groundedWeight == 1 && stopWaiting == false) )
		{
		StopIdle (  ) ;
		}
		// A new idle starts immediately during the intro, after idleTimeThreshold seconds of rest,
		// or when the current idle clip reaches its end.
		if ( waiting == false && ( LevelStatus.introIsPlaying == true && moved == false && stopWaiting == false || Time.time > tpsIdle.idleTimer + tpsIdle.idleTimeThreshold ) || waiting == true && a [ tpsIdle.waitingAnimation ] . time >= a [ tpsIdle.waitingAnimation ] . length )
		{
	// The integer Range excludes its maximum, so the index is 0..Length-1. idleSounds, when not
	// empty, is indexed the same way and needs at least as many entries.
	int randomAnim = UnityEngine.Random.Range ( 0, tpsIdle.idleAnimations.Length ) ;
			if ( tpsIdle.idleAnimSpine != null )
			{
			tpsIdle.waitingAnimation = a [ "idleAnimation" + randomAnim ].name;
			}
			else
			{
			tpsIdle.waitingAnimation = tpsIdle.idleAnimations [ randomAnim ].name;
			}
	    a [ tpsIdle.waitingAnimation ].time = 0;
	    a [ tpsIdle.waitingAnimation ].wrapMode = WrapMode.ClampForever;
	    a.CrossFade ( tpsIdle.waitingAnimation, 0.3f ) ;
			if ( tpsIdle.idleSounds.Length != 0 && tpsIdle.idleSounds [ randomAnim ] != null && LevelStatus.introIsPlaying == false )
			{
		    au.clip = tpsIdle.idleSounds [ randomAnim ] ;
		    au.volume = vol;
		    au.Play (  ) ;
			}
			else
			{
			au.Stop (  ) ;
			}
	    waiting = true;
		}
	}
	// Crouching fades in over 0.3 seconds. In the air, jumpLandCrouchAmount sets the fade time to
	// 1/amount, so 2 gives 0.5 seconds. Standing fades back over 0.35 seconds.
	if ( crouch == true )
	{
	    crouchWeight = CrossFadeUp ( crouchWeight, 0.3f ) ;
	}
	else if ( grounded == false && tpsJumping.jumpLandCrouchAmount > 0 )
	{
	    crouchWeight = CrossFadeUp ( crouchWeight, 1 / tpsJumping.jumpLandCrouchAmount ) ;
	}
	else
	{
	    crouchWeight = CrossFadeDown ( crouchWeight, 0.35f ) ;
	}
float standWeight = 1 - crouchWeight;
	if ( shoot == true )
	{
	    aimWeight = CrossFadeUp ( aimWeight, 0.1f ) ;
	    fireWeight = CrossFadeUp ( fireWeight, 0.1f ) ;
	}
	else if ( aim == true && busy == false && CameraAimTargets.tooClose == false && LevelStatus.pauseMenu.hideGUI == false )
	{
	    aimWeight = CrossFadeUp ( aimWeight, 0.15f ) ;
	    fireWeight = CrossFadeDown ( fireWeight, 0.1f ) ;
	}
	else
	{
	    aimWeight = CrossFadeDown ( aimWeight, 0.3f ) ;
	    fireWeight = CrossFadeDown ( fireWeight, 0.1f ) ;
	}
float normalWeight = 1 - aimWeight;
float aimNormalWeight = aimWeight - fireWeight;
	// && binds tighter than ||, so the falling-timer test needs no jump, while ladder, slide and
	// damage each lower the grounded weight on their own.
	if ( tpsJumping.jump == true || (tpsJumping.jump == false && tpsJumping.fallingTimer > tpsJumping.fallTimeThreshold || cm.ladderClimbing == true || sliding == true || tpsDamage.noRepeat == true) )
	{
	    groundedWeight = CrossFadeDown ( groundedWeight, 0.2f ) ;
	}
	else
	{
	    groundedWeight = CrossFadeUp ( groundedWeight, 0.1f ) ;
	}
// Each group weight is the stance weight × the normal, aim or fire share × groundedWeight. For
// example, crouchWeight 0.4, aimWeight 1, fireWeight 0.25 and grounded 1 give crouchAim 0.3,
// crouchFire 0.1, normalAim 0.45 and normalFire 0.15, with the normal groups at 0.
float locomotionWeight = 1;
		for ( i = 0; i < player.weapons.Length; i++ )
		{
			if ( i == player.currentWeapon )
			{
			a [ tpsAnims [ i ] . normalGroup ].weight = standWeight * normalWeight * groundedWeight;
				if ( tpsAnims [ i ] . crouchGroup != String.Empty )
				{
			    a [ tpsAnims [ i ] . crouchGroup ].weight = crouchWeight * normalWeight * groundedWeight;
				}
				if ( player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon == true )
				{
					if ( tpsAnims [ i ] . normalAimGroup != String.Empty )
					{
				    a [ tpsAnims [ i ] . normalAimGroup ].weight = standWeight * aimNormalWeight * groundedWeight;
					}
					if ( tpsAnims [ i ] . crouchAimGroup != String.Empty )
					{
				    a [ tpsAnims [ i ] . crouchAimGroup ].weight = crouchWeight * aimNormalWeight * groundedWeight;
					}
					if ( tpsAnims [ i ] . normalFireGroup != String.Empty )
					{
				    a [ tpsAnims [ i ] . normalFireGroup ].weight = standWeight * fireWeight * groundedWeight;
					}
					if ( tpsAnims [ i ] . crouchFireGroup != String.Empty )
					{
				    a [ tpsAnims [ i ] . crouchFireGroup ].weight = crouchWeight * fireWeight * groundedWeight;
					}
				}
				if ( noLocomotionOnStops == true )
				{
					if ( crouch == false )
					{
				    // For example, noLocomotion weights summing to 0.6 leave LocomotionSystem at
				    // 0.4.
				    locomotionWeight *= 1 - (a [ tpsAnims [ i ] . noLocomotionStand.name ].weight + a [ tpsAnims [ i ] . noLocomotionStandAim.name ].weight + a [ tpsAnims [ i ] . noLocomotionStandFire.name ].weight);
					}
					else
					{
				    locomotionWeight *= 1 - (a [ tpsAnims [ i ] . noLocomotionCrouch.name ].weight + a [ tpsAnims [ i ] . noLocomotionCrouchAim.name ].weight + a [ tpsAnims [ i ] . noLocomotionCrouchFire.name ].weight);
					}
				}
			}
			else if ( player.weapons.Length > 1 )
			{
				// Other weapons' groups are zeroed unless they share a state name with the current
				// weapon's group, which keeps its weight.
				if ( tpsAnims [ i ] . normalGroup != String.Empty && tpsAnims [ i ] . normalGroup != tpsAnims [ player.currentWeapon ] . normalGroup )
				{
			    a [ tpsAnims [ i ] . normalGroup ].weight = 0;
				}
				if ( tpsAnims [ i ] . crouchGroup != String.Empty && tpsAnims [ i ] . crouchGroup != tpsAnims [ player.currentWeapon ] . crouchGroup )
				{
			    a [ tpsAnims [ i ] . crouchGroup ].weight = 0;
				}
				if ( player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon == true )
				{
					if ( tpsAnims [ i ] . normalAimGroup != String.Empty && tpsAnims [ i ] . normalAimGroup != tpsAnims [ player.currentWeapon ] . normalAimGroup )
					{
				    a [ tpsAnims [ i ] . normalAimGroup ].weight = 0;
					}
					if ( tpsAnims [ i ] . crouchAimGroup != String.Empty && tpsAnims [ i ] . crouchAimGroup != tpsAnims [ player.currentWeapon ] . crouchAimGroup )
					{
				    a [ tpsAnims [ i ] . crouchAimGroup ].weight = 0;
					}
					if ( tpsAnims [ i ] . normalFireGroup != String.Empty && tpsAnims [ i ] . normalFireGroup != tpsAnims [ player.currentWeapon ] . normalFireGroup )
					{
				    a [ tpsAnims [ i ] . normalFireGroup ].weight = 0;
					}
					if ( tpsAnims [ i ] . crouchFireGroup != String.Empty && tpsAnims [ i ] . crouchFireGroup != tpsAnims [ player.currentWeapon ] . crouchFireGroup )
					{
				    a [ tpsAnims [ i ] . crouchFireGroup ].weight = 0;
					}
				}
			}
		}
		if ( noLocomotionOnStops == true )
		{
		a [ "LocomotionSystem" ].weight = locomotionWeight;
		}
		if ( player.weapons[player.currentWeapon].weapon != null || player.weapons[player.currentWeapon].hasWeapon == true )
		{
			if ( Input.GetButtonDown ( "DropWeapon" ) )
			{
		    player.Drop ( player.currentWeapon, true ) ;
			}
		// Held fire: Fire1 or the extra button when there are no touches, or the fire joystick
		// held after at least fireTapCount taps.
		bool touchFire1 = Input.touchCount == 0 && (Input.GetButton ( "Fire1" ) || iCadeFire) || tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= tpsMovement.fireTapCount && tpsMovement.fireJoystick.IsFingerDown (  ) ;
			// The first press while not aiming only raises aim and clears readyToFire. Shots need
			// a later press, which sets readyToFire below.
			if ( aim == false && (Input.touchCount == 0 && (Input.GetButtonDown ( "Fire1" ) || iCadeFireDown) || (tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= tpsMovement.fireTapCount && !(tpsMovement.fireJoystick.IsFingerDown (  )))) )
			{
		    lastFireTime = Time.time;
		    readyToFire = false;
		    aim = true;
			}
			else if ( aim == true )
			{
				if ( busy == false )
				{
					// With a weapon object, firing needs an aim target that is not too close. A
					// slot without a weapon object ignores that test.
					if ( player.weapons[player.currentWeapon].weapon == null ? true : CameraAimTargets.tooClose == false )
					{
						if ( tpsMovement.fireJoystick != null && tpsMovement.fireJoystick.tapCount >= tpsMovement.fireTapCount && tpsMovement.fireJoystick.IsFingerDown (  ) )
						{
						this.BroadcastMessage ( "Fire", SendMessageOptions.DontRequireReceiver ) ;
						lastFireTime = Time.time;
						readyToFire = true;
						}
						if ( readyToFire == true && Input.touchCount == 0 )
						{
							if ( Input.GetButton ( "Fire1" ) || iCadeFire )
							{
							this.BroadcastMessage ( "Fire", SendMessageOptions.DontRequireReceiver ) ;
							lastFireTime = Time.time;
							}
						}
					}
				}
				if ( Input.touchCount == 0 )
				{
					if ( Input.GetButtonDown ( "Fire1" ) || iCadeFireDown )
					{
				    readyToFire = true;
					}
				}
			}
	    // A slot without a weapon object derives shoot from input. Otherwise shoot mirrors the
	    // weapon's own flag.
	    shoot = player.weapons[player.currentWeapon].weapon == null ? readyToFire && busy == false && touchFire1 : player.weapons[player.currentWeapon].weapon.shoot;
			if ( TPSCamera.downSight )
			{
		    aim = true;
			}
			if ( Input.touchCount == 0 )
			{
				// Reads as (not aiming and Fire2 pressed) or Zoom held. Holding Zoom forces aim
				// every frame, and Fire2 toggles aim otherwise.
				if ( aim == false && Input.GetButtonDown ( "Fire2" ) || Input.GetButton ( "Zoom" ) )
				{
				lastFireTime = Time.time;
				aim = true;
				}
				else if ( aim == true && Input.GetButtonDown ( "Fire2" ) && !(Input.GetButton ( "Zoom" )) )
				{
				aim = false;
				}
			}
			if ( tpsMovement.aimJoystick != null )
			{
				// The aim joystick double tap toggles aim the same way the jump joystick does. It
				// is ignored while the fire joystick has taps.
				if ( tpsMovement.fireJoystick == null || tpsMovement.fireJoystick.tapCount == 0 )
				{
					if ( aim == true && tpsMovement.canAim == true && tpsMovement.aimJoystick.tapCount == 2 && !(tpsMovement.aimJoystick.IsFingerDown (  ) ) )
					{
				    aim = false;
				    tpsMovement.canAim = false;
					}
					else if ( aim == false && (tpsMovement.canAim == true && tpsMovement.aimJoystick.tapCount == 2 && tpsMovement.aimJoystick.IsFingerDown (  )) )
					{
				    aim = true;
				    lastFireTime = Time.time;
				    tpsMovement.canAim = false;
					}
					if ( tpsMovement.aimJoystick.tapCount == 0 && !(tpsMovement.aimJoystick.IsFingerDown (  ) ) )
					{
				    tpsMovement.canAim = true;
					}
				}
			}
			if ( headLook != null )
			{
			// Head-look rotation is restored only in first person when not shooting and not busy.
			// Otherwise it is 0.
			headLook.rotationMultiplier = shoot == false && busy == false && tpsCam.startThirdPerson == false ? headLookRotation : 0;
			}
			// Down-sight state: a lost target drops down-sight and remembers it. An acquired
			// target shows the crosshair and re-enters a remembered down-sight. Being in
			// down-sight hides the crosshair, clears the memory and refreshes lastFireTime, so the
			// aimTime timeout cannot end aim there.
			if ( aim == true && busy == false && groundedWeight > 0 )
			{
				if ( player.weapons[player.currentWeapon].weapon != null )
				{
					if ( CameraAimTargets.aimed == false )
					{
						if ( crosshair != null )
						{
					    crosshair.Fade ( false ) ;
						}
						if ( TPSCamera.downSight )
						{
					    TPSCamera.downSight = false;
					    inSight = true;
						}
					}
					else if ( TPSCamera.downSight == false )
					{
						if ( crosshair != null )
						{
					    crosshair.Fade ( true ) ;
						}
						if ( inSight == true )
						{
					    TPSCamera.downSight = true;
						}
					}
					else if ( TPSCamera.downSight == true )
					{
						if ( crosshair != null )
						{
					    crosshair.Fade ( false ) ;
						}
				    inSight = false;
				    lastFireTime = Time.time;
					}
					if ( aimWeapons.Length != 0 && aimWeight > 0 )
					{
						for ( i = 0; i < aimWeapons.Length; i++ )
						{
						aimWeapons [ i ] . on = true;
						}
					}
				}
					// With a weapon object, aiming segments follow aimWeight and the others follow
					// normalWeight. A slot without a weapon object swaps them.
					for ( i = 0; i < headLookControl.segments.Length; i++ )
					{
						if ( headLookControl.segments [ i ] . useForAiming )
						{
						headLookControl.segments [ i ] . effect = player.weapons[player.currentWeapon].weapon == null ? normalWeight : aimWeight;
						}
						else
						{
						headLookControl.segments [ i ] . effect = player.weapons[player.currentWeapon].weapon == null ? aimWeight : normalWeight;
						}
					}
			}
			else
			{
		    readyToFire = false;
				if ( crosshair != null )
				{
			    crosshair.Fade ( false ) ;
				}
				if ( TPSCamera.downSight )
				{
			    TPSCamera.downSight = false;
			    inSight = true;
				}
				if ( aimWeapons.Length != 0 )
				{
					for ( i = 0; i < aimWeapons.Length; i++ )
					{
					aimWeapons [ i ] . on = false;
					}
				}
				// When busy, airborne or idling, head-look effects ease toward 0. During
				// deactivation they keep the values DeactivateBomb set.
				if ( busy == false && groundedWeight > 0 && waiting == false && deactivate == false )
				{
					for ( i = 0; i < headLookControl.segments.Length; i++ )
					{
						if ( headLookControl.segments [ i ] . useForAiming )
						{
						headLookControl.segments [ i ] . effect = aimWeight;
						}
						else
						{
						headLookControl.segments [ i ] . effect = normalWeight;
						}
					}
				}
				else if ( deactivate == false )
				{
					for ( i = 0; i < headLookControl.segments.Length; i++ )
					{
					headLookControl.segments [ i ] . effect = Mathf.Lerp ( headLookControl.segments [ i ] . effect, 0, Time.deltaTime * 3 ) ;
					}
				}
			}
			// Drops aim only while moving and holding a weapon object, once aimTime has passed
			// since the last fire or aim start.
			if ( aim == true && aimTime > 0 && Time.time - lastFireTime > aimTime )
			{
				if ( controller.velocity.magnitude > 0.3f && player.weapons[player.currentWeapon].weapon != null )
				{
				    aim = false;
				}
			}
			if ( armIK != null && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.leftArmPos != null )
			{
				// The left hand snaps to the weapon's leftArmPos when not busy, and either always
				// or only while aiming. When fully airborne it needs includingJump. When idling it
				// needs includingIdle.
				if ( tpsAnims [ player.currentWeapon ] . alwaysSnapHandToWeapon == true ? busy == false : aim == true && busy == false )
				{
					if ( (groundedWeight <= 0 ? tpsLeftHand.includingJump : waiting == false) || tpsLeftHand.includingIdle == true && waiting == true )
					{
					armIK.arms [ 0 ] . aimWeapon = player.weapons[player.currentWeapon].weapon.leftArmPos;
					armIK.arms [ 0 ] . adjustment =  1 ;
					}
					else
					{
					armIK.arms [ 0 ] . adjustment =  0 ;
					}
				}
				else
				{
				armIK.arms [ 0 ] . adjustment =  0 ;
				}
			}
			else if ( armIK != null )
			{
			armIK.arms [ 0 ] . adjustment =  0 ;
			}
		}
		else
		{
	    // An empty slot cannot aim or shoot. Head-look falls back to the unarmed weights.
	    aim = false;
	    shoot = false;
			if ( busy == false && groundedWeight > 0 && waiting == false && deactivate == false )
			{
				for ( i = 0; i < headLookControl.segments.Length; i++ )
				{
					if ( headLookControl.segments [ i ] . useForAiming )
					{
					headLookControl.segments [ i ] . effect = aimWeight;
					}
					else
					{
					headLookControl.segments [ i ] . effect = normalWeight;
					}
				}
			}
			else if ( deactivate == false )
			{
				for ( i = 0; i < headLookControl.segments.Length; i++ )
				{
				headLookControl.segments [ i ] . effect = Mathf.Lerp ( headLookControl.segments [ i ] . effect, 0, Time.deltaTime * 3 ) ;
				}
			}
		}
// SmoothDamp moves the model's local y toward its target in about 0.1 seconds, so a crouch changes
// the controller at once and lowers the model smoothly.
float adjustY = Mathf.SmoothDamp ( player.playerTransform.localPosition.y, playerObjectPos, ref playerObjectVelocity, 0.1f ) ;
Vector3 playerObjectLocalPos = player.playerTransform.localPosition;
playerObjectLocalPos.y = adjustY;
player.playerTransform.localPosition = playerObjectLocalPos;
	// Read last, so a crouch toggle affects the weights and movement from the next frame on.
	if ( Input.GetButtonDown ( "Crouch" ) )
	{
	Crouch (  ) ;
	}
}

/// <summary>
/// Turns the body toward the direction at up to maxRotationSpeed degrees per second. In the air
/// this is scaled by air over ground acceleration, so 360 with 5 over 30 gives 60. Directions with
/// a length of 0.1 or less are ignored, and the result is flattened against t.up so the body stays
/// upright.
/// </summary>
public virtual void UpdateFacingDirection ( Vector3 facingDirection )
{
	if ( cm.canControl == false )
	{
		return;
	}
	if ( facingDirection.sqrMagnitude > 0.01f )
	{
	float angle = cm.grounded == false ? tpsMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration : tpsMovement.maxRotationSpeed;
	Vector3 newForward = ConstantSlerp ( t.forward, facingDirection, angle * Time.deltaTime ) ;
    newForward = ProjectOntoPlane ( newForward, t.up ) ;
    t.rotation = Quaternion.LookRotation ( newForward, t.up ) ;
	}
}

/// <summary>
/// Subtracts the component along the normal, leaving the part that lies in the plane.
/// </summary>
public virtual Vector3 ProjectOntoPlane ( Vector3 v, Vector3 normal )
{
return v - Vector3.Project ( v, normal ) ;
}

/// <summary>
/// Turns by a fixed number of degrees rather than a fraction. For example, vectors 90 apart with a
/// step of 6 give a fraction of 1/15. Vectors that already match give an infinite ratio, which Min
/// clamps to 1.
/// </summary>
public virtual Vector3 ConstantSlerp ( Vector3 from, Vector3 to, float angle )
{
float value = Mathf.Min ( 1, angle / Vector3.Angle ( from, to ) ) ;
return Vector3.Slerp ( from, to, value ) ;
}

/// <summary>
/// Linear ramp that covers the full 0..1 range in fadeTime seconds. With 0.3, each frame at 60
/// frames per second adds about 0.056.
/// </summary>
public virtual float CrossFadeUp ( float weight, float fadeTime )
{
return Mathf.Clamp01 ( weight + Time.deltaTime / fadeTime ) ;
}

public virtual float CrossFadeDown ( float weight, float fadeTime )
{
return Mathf.Clamp01 ( weight - Time.deltaTime / fadeTime ) ;
}

/// <summary>
/// Lerps walkMultiplier linearly to goalValue over fadeLength seconds, one step per frame, then
/// sets the exact goal. It returns at once if the value is already there.
/// </summary>
public virtual IEnumerator CrossFadeMaxSpeed ( float goalValue, float fadeLength )
{
	if ( tpsMovement.walkMultiplier == goalValue )
	{
		yield break;
	}
float startTime = Time.time;
float startValue = tpsMovement.walkMultiplier;
	while ( Time.time < startTime + fadeLength )
	{
	    tpsMovement.walkMultiplier = Mathf.Lerp ( startValue, goalValue, Mathf.InverseLerp ( startTime, startTime + fadeLength, Time.time ) ) ;
		yield return null;
	}
	    tpsMovement.walkMultiplier = goalValue;
}

/// <summary>
/// Toggles crouch only when fully grounded and when the current weapon has a crouch group. The
/// controller height and centre change immediately, and Update smooths only the model offset.
/// </summary>
public virtual void Crouch (  )
{
	if ( groundedWeight != 1 || tpsAnims [ player.currentWeapon ] . crouchGroup == String.Empty )
	{
		return;
	}
	if ( crouch == false )
	{
	controller.height = crouchedControllerHeight;
	Vector3 crouchedCenter = controller.center;
	crouchedCenter.y = crouchedControllerCenterY;
	controller.center = crouchedCenter;
	playerObjectPos = crouchedPlayerObjectY;
	    crouch = true;
	}
	else
	{
	controller.height = currControllerHeight;
	Vector3 standingCenter = controller.center;
	standingCenter.y = currControllerCenterY;
	controller.center = standingCenter;
	playerObjectPos = currPlayerObjectY;
	    crouch = false;
	}
}

/// <summary>
/// Toggles aim. Starting to aim refreshes lastFireTime, so the aimTime timeout counts from now.
/// </summary>
public virtual void Aim (  )
{
	    aim = !aim;
	if ( aim == true )
	{
	    lastFireTime = Time.time;
	}
}

/// <summary>
/// Stops the current idle clip and its sound if one is playing, and restarts the idle countdown
/// from now.
/// </summary>
public virtual void StopIdle (  )
{
	if ( waiting == true )
	{
	    a.Stop ( tpsIdle.waitingAnimation ) ;
		if ( tpsIdle.idleSounds.Length != 0 )
		{
		    au.Stop (  ) ;
		}
	}
	    tpsIdle.idleTimer = Time.time;
	    waiting = false;
}

/// <summary>
/// Walks the character to a point under script control. moved blocks player input for the whole
/// move. The move ends only when within minDistance and facing within 5 degrees. Inside minDistance
/// the character stands and turns. During a deactivation, moved is left for DeactivateBomb to
/// clear.
/// </summary>
public virtual IEnumerator MovePlayer ( Vector3 position, float minDistance )
{
moved = true;
Vector3 direction;
float angle;
float distance;
Vector3 facingDirection;
Vector3 directionVector;
	while ( true )
	{
	    direction = position - t.position;
	    direction.y = 0;
	    angle = Vector3.Angle ( t.forward, direction ) ;
	    distance = Vector3.Distance ( t.position, position ) ;
		if ( angle < 5 && distance <= minDistance )
		{
		    cm.inputMoveDirection = Vector3.zero;
			if ( deactivate == false )
			{
			    moved = false;
			}
			yield break;
		}
	    facingDirection = direction;
		if ( facingDirection.magnitude > 1 )
		{
		    facingDirection = facingDirection.normalized;
		}
	    UpdateFacingDirection ( facingDirection ) ;
	    directionVector = Vector3.forward;
		if ( directionVector.magnitude > 1 )
		{
		    directionVector = directionVector.normalized;
		}
		if ( distance > minDistance )
		{
		    cm.inputMoveDirection = t.TransformDirection ( directionVector ) ;
		}
		else
		{
		    cm.inputMoveDirection = Vector3.zero;
		}
		yield return null;
	}
}

/// <summary>
/// Refused when busy. Otherwise it sets reloading, which makes busy true and slows movement, until
/// the time runs out.
/// </summary>
public virtual IEnumerator Reloading ( float reloadTime )
{
	if ( busy == true )
	{
		yield break;
	}
    reloading = true;
int currWeapon = player.currentWeapon;
	// The standing or crouched reload clip is chosen by stance. Reload ends early if the weapon
	// changes, and it stops the clips of the weapon it started with.
	if ( crouch == false && (a [ "reload" + player.currentWeapon ]) != null )
	{
	    a.CrossFade ( "reload" + player.currentWeapon, 0.3f ) ;
	}
	else if ( (a [ "creload" + player.currentWeapon ]) != null )
	{
	    a.CrossFade ( "creload" + player.currentWeapon, 0.3f ) ;
	}
	// Counts reloadTime down by frame time, so the reload lasts that many seconds.
	while ( true )
	{
	    reloadTime -= Time.deltaTime;
		if ( reloadTime <= 0 || currWeapon != player.currentWeapon )
		{
			if ( (a [ "reload" + currWeapon ]) != null && a.IsPlaying ( "reload" + currWeapon ) )
			{
			    a.Stop ( "reload" + currWeapon ) ;
			}
			else if ( (a [ "creload" + currWeapon ]) != null )
			{
			    a.Stop ( "creload" + currWeapon ) ;
			}
		    gunIsEmpty = false;
		    reloading = false;
			yield break;
		}
		yield return null;
	}
}

/// <summary>
/// Plays the change clip for the current slot, crouched or standing. It waits either the fixed
/// timeForChangeWeapon or the clip length, then stops the clip. gunIsEmpty is cleared except during
/// deactivation.
/// </summary>
public virtual IEnumerator WeaponChanged (  )
{
	if ( a == null )
	{
		yield break;
	}
    weaponChanged = true;
	if ( crouch == false )
	{
	    a.CrossFade ( "changeWeapon" + player.currentWeapon, 0.3f ) ;
	}
	else
	{
	    a.CrossFade ( "cchangeWeapon" + player.currentWeapon, 0.3f ) ;
	}
	if ( tpsAnims [ player.currentWeapon ] . setTimeForChange == true )
	{
	yield return new WaitForSeconds ( tpsAnims [ player.currentWeapon ] . timeForChangeWeapon ) ;
	}
	else if ( crouch == false )
	{
	yield return new WaitForSeconds ( a [ "changeWeapon" + player.currentWeapon ].length ) ;
	}
	else if ( crouch == true )
	{
	yield return new WaitForSeconds ( a [ "cchangeWeapon" + player.currentWeapon ].length ) ;
	}
	if ( a.IsPlaying ( "changeWeapon" + player.currentWeapon ) )
	{
	    a.Stop ( "changeWeapon" + player.currentWeapon ) ;
	}
	else
	{
	    a.Stop ( "cchangeWeapon" + player.currentWeapon ) ;
	}
	    gunIsEmpty = deactivate == false ? false : gunIsEmpty;
	    weaponChanged = false;
}

/// <summary>
/// Crouches when possible, plays the weapon-change clip, hides the weapon and plays
/// "deactivateUpperBody" with the non-aiming head-look segments at full effect. It then waits the
/// rest of deactivateTime, for example 5 minus 1 gives 4 seconds, re-selects the weapon and stands
/// up if it crouched here.
/// </summary>
public virtual IEnumerator DeactivateBomb ( float deactivateTime )
{
    deactivate = true;
    moved = true;
    aim = false;
// True means "do not stand up afterwards", because the character was already crouched or the
// weapon has no crouch group.
bool wasCrouch = crouch == false && tpsAnims [ player.currentWeapon ] . crouchGroup != String.Empty ? false : true;
	if ( crouch == false && tpsAnims [ player.currentWeapon ] . crouchGroup != String.Empty )
	{
	    Crouch (  ) ;
	}
	else
	{
	wasCrouch = true;
	}
yield return StartCoroutine ( WeaponChanged (  ) ) ;
this.BroadcastMessage ( "HideCurrentWeapon", SendMessageOptions.DontRequireReceiver ) ;
a.CrossFade ( "deactivateUpperBody", 0 ) ;
int i = 0;
	while ( i < headLookControl.segments.Length )
	{
	headLookControl.segments [ i ] . effect = headLookControl.segments [ i ] . useForAiming == false ? 1f : 0;
	i++;
	}
	if ( tpsAnims [ player.currentWeapon ] . setTimeForChange == true )
	{
	yield return new WaitForSeconds ( deactivateTime - tpsAnims [ player.currentWeapon ] . timeForChangeWeapon ) ;
	}
	else
	{
	// This subtracts the length of the change clip just waited for, crouched or standing.
	yield return new WaitForSeconds ( deactivateTime - a [ ( crouch == false ? "changeWeapon" : "cchangeWeapon" ) + player.currentWeapon ].length ) ;
	}
a.Stop ( "deactivateUpperBody" ) ;
this.BroadcastMessage ( "SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver ) ;
	if ( wasCrouch == false )
	{
	    Crouch (  ) ;
	}
    moved = false;
    deactivate = false;
}

/// <summary>
/// Runs when dead, or when alive and no damage clip is already running. The clip side comes from
/// the negated, flattened damage direction in local space. When |z| is at least |x|, z above 0
/// picks front and otherwise back. Otherwise x below 0 picks left and otherwise right.
/// </summary>
public virtual IEnumerator PlayDamageAnim ( DamageInfo damageInfo )
{
	if ( player.playerHealth.hitPoints <= 0 || tpsDamage.noRepeat == false )
	{
		if ( player.playerHealth.hitPoints > 0 ? UnityScript.Lang.Extensions.get_length((tpsDamage.impactFront)) != 0 || UnityScript.Lang.Extensions.get_length((tpsDamage.impactHeavyFront)) != 0 : UnityScript.Lang.Extensions.get_length((tpsDamage.deathFront)) != 0 )
		{
		// Heavy clips are used when the hit is heavy and a heavy set exists, or when only the
		// heavy set exists.
		bool heavyDamage = damageInfo.heavyDamage && UnityScript.Lang.Extensions.get_length((tpsDamage.impactHeavyFront)) != 0 || UnityScript.Lang.Extensions.get_length((tpsDamage.impactFront)) == 0 && UnityScript.Lang.Extensions.get_length((tpsDamage.impactHeavyFront)) != 0;
	    tpsDamage.noRepeat = true;
	    StopIdle (  ) ;
		var direction = -damageInfo.direction;
	    direction.y = 0;
	    direction = direction.normalized;
	    // Pushes the controller along the damage direction by impactForce on top of one frame of
	    // its current velocity.
	    controller.Move ( (controller.velocity * Time.deltaTime) - direction * tpsDamage.impactForce ) ;
	    direction = t.InverseTransformDirection ( direction ) ;
		if ( player.playerHealth.hitPoints <= 0 || tpsDamage.stopOnImpact == true )
		{
		    cantControl = true;
		}
		if ( Mathf.Abs ( direction.z ) >= Mathf.Abs ( direction.x ) )
		{
			if ( direction.z > 0 )
			{
				if ( player.playerHealth.hitPoints > 0 )
				{
			    tpsDamage.damageAnimation = heavyDamage == false ? tpsDamage.impactFront [ UnityEngine.Random.Range ( 0, tpsDamage.impactFront.Length ) ] : tpsDamage.impactHeavyFront [ UnityEngine.Random.Range ( 0, tpsDamage.impactHeavyFront.Length ) ] ;
				}
				else if ( UnityScript.Lang.Extensions.get_length((tpsDamage.deathFront)) != 0 )
				{
			    tpsDamage.damageAnimation = tpsDamage.deathFront [ UnityEngine.Random.Range ( 0, tpsDamage.deathFront.Length ) ] ;
				}
			}
			else if ( player.playerHealth.hitPoints > 0 )
			{
			    tpsDamage.damageAnimation = heavyDamage == false ? tpsDamage.impactBack [ UnityEngine.Random.Range ( 0, tpsDamage.impactBack.Length ) ] : tpsDamage.impactHeavyBack [ UnityEngine.Random.Range ( 0, tpsDamage.impactHeavyBack.Length ) ] ;
			}
			else if ( UnityScript.Lang.Extensions.get_length((tpsDamage.deathFront)) != 0 )
			{
			    tpsDamage.damageAnimation = tpsDamage.deathBack [ UnityEngine.Random.Range ( 0, tpsDamage.deathBack.Length ) ] ;
			}
		}
		else if ( direction.x < 0 )
		{
			if ( player.playerHealth.hitPoints > 0 )
			{
			    tpsDamage.damageAnimation = heavyDamage == false ? tpsDamage.impactLeft [ UnityEngine.Random.Range ( 0, tpsDamage.impactLeft.Length ) ] : tpsDamage.impactHeavyLeft [ UnityEngine.Random.Range ( 0, tpsDamage.impactHeavyLeft.Length ) ] ;
			}
			else if ( UnityScript.Lang.Extensions.get_length((tpsDamage.deathFront)) != 0 )
			{
			    tpsDamage.damageAnimation = tpsDamage.deathLeft [ UnityEngine.Random.Range ( 0, tpsDamage.deathLeft.Length ) ] ;
			}
		}
		else if ( player.playerHealth.hitPoints > 0 )
		{
		    tpsDamage.damageAnimation = heavyDamage == false ? tpsDamage.impactRight [ UnityEngine.Random.Range ( 0, tpsDamage.impactRight.Length ) ] : tpsDamage.impactHeavyRight [ UnityEngine.Random.Range ( 0, tpsDamage.impactHeavyRight.Length ) ] ;
		}
		else if ( UnityScript.Lang.Extensions.get_length((tpsDamage.deathFront)) != 0 )
		{
		    tpsDamage.damageAnimation = tpsDamage.deathRight [ UnityEngine.Random.Range ( 0, tpsDamage.deathRight.Length ) ] ;
		}
		AnimationState tpsDamageAnim = a [ tpsDamage.damageAnimation.name ];
		    // On death, the clip length is handed to Player as deathTime.
		    player.deathTime = player.playerHealth.hitPoints <= 0 ? tpsDamageAnim.length : 0;
			tpsDamageAnim.time = 0;
			tpsDamageAnim.wrapMode = WrapMode.ClampForever;
		    a.CrossFade ( tpsDamage.damageAnimation.name, 0.1f ) ;
		yield return new WaitForSeconds ( tpsDamageAnim.length ) ;
			// Only a living player gets control back and can take a new damage clip. On death the
			// clip holds its last frame and noRepeat stays set.
			if ( player.playerHealth.hitPoints <= 0 == false )
			{
				a.Stop ( tpsDamage.damageAnimation.name ) ;
				if ( tpsDamage.stopOnImpact == true )
				{
				    cantControl = false;
				}
			    tpsDamage.noRepeat = false;
			}
	}
	}
}

/// <summary>
/// The flag is cleared when a reload or weapon change finishes.
/// </summary>
public virtual void GunIsEmpty (  )
{
    gunIsEmpty = true;
}

public virtual void Run (  )
{
	    run = !run;
}

/// <summary>
/// Queues a jump only if jumping is set up and no jump is in progress. Update consumes it once
/// grounded.
/// </summary>
public virtual void Jump (  )
{
	if ( !(tpsJumping.doJumping == true && tpsJumping.jump == false ) )
	{
		return;
	}
	    tpsJumping.doJump = true;
}

/// <summary>
/// Raises the motor's jump height for one jump. Landing restores currJumpHeight and skips fall
/// damage.
/// </summary>
public virtual void SuperJump ( float superHeight )
{
	if ( !(tpsJumping.doJumping == true && tpsJumping.superJump == false ) )
	{
		return;
	}
	    cm.jumping.baseHeight = superHeight;
	    tpsJumping.superJump = true;
	    tpsJumping.doJump = true;
}

/// <summary>
/// Invoked one second after the top-ladder trigger. It re-arms ladder entry and sends ToggleTop to
/// the same top object again.
/// </summary>
public virtual void OffLadder (  )
{
    offLadder = true;
ladderTop.SendMessage ( "ToggleTop" ) ;
}

/// <summary>
/// Reaching the top trigger while climbing ends the climb and schedules OffLadder.
/// </summary>
public virtual void OnTriggerEnter ( Collider col )
{
	if ( offLadder == false && col.tag == "TopLadder" )
	{
	ladderTop = col.gameObject;
	ladderTop.SendMessage ( "ToggleTop" ) ;
	    cm.ladderClimbing = false;
	Invoke ( "OffLadder", 1 ) ;
	Debug.Log ( "OffLadder!" ) ;
	}
}

/// <summary>
/// Inside a ladder trigger, climbing starts once per entry. In third person the body turns each
/// frame to face against the ladder's forward.
/// </summary>
public virtual void OnTriggerStay ( Collider col )
{
	if ( col.transform.tag == "Ladder" )
	{
		if ( offLadder == true )
		{
	    cm.ladderClimbing = true;
	    Debug.Log ( "Ladder!" ) ;
	    offLadder = false;
		}
		if ( tpsCam.startThirdPerson == true )
		{
	    UpdateFacingDirection ( -col.transform.forward ) ;
		}
	}
}

/// <summary>
/// Enabling captures the calibration and camera base first, then derives referenceRotation from
/// them, so this order matters.
/// </summary>
public virtual void AttachGyro ( bool attach )
{
    gyro = Input.gyro;
    gyro.enabled = attach;
	if ( attach == true )
	{
		UpdateCalibration ( true ) ;
		UpdateCameraBaseRotation ( true ) ;
	    RecalculateReferenceRotation (  ) ;
	}
}

/// <summary>
/// In horizontal mode, cameraBase takes the character's yaw, or identity when the camera looks
/// straight up or down. Otherwise it copies the full camera rotation.
/// </summary>
public virtual void UpdateCameraBaseRotation ( bool onlyHorizontal )
{
	if ( onlyHorizontal )
	{
	var forward = tpsCam.transform.forward;
	    forward.y = 0;
		if ( forward == Vector3.zero )
		{
		    cameraBase = Quaternion.identity;
		}
		else
		{
		    cameraBase = Quaternion.Euler ( 0, t.localRotation.eulerAngles.y, 0 ) ;
		}
	}
	else
	{
	    cameraBase = tpsCam.transform.rotation;
	}
}

/// <summary>
/// In horizontal mode, calibration is the tilt from world up to the device's back axis projected
/// into the XY plane, or identity when that projection is zero. Otherwise it is the full attitude.
/// </summary>
public virtual void UpdateCalibration ( bool onlyHorizontal )
{
	if ( onlyHorizontal )
	{
	var fixedUp = gyro.attitude * -Vector3.forward;
	    fixedUp.z = 0;
		if ( fixedUp == Vector3.zero )
		{
		    calibration = Quaternion.identity;
		}
		else
		{
		    calibration = Quaternion.FromToRotation ( Vector3.up, fixedUp ) ;
		}
	}
	else
	{
	    calibration = gyro.attitude;
	}
}

public virtual void RecalculateReferenceRotation (  )
{
    referenceRotation = Quaternion.Inverse ( baseOrientation ) * Quaternion.Inverse ( calibration ) ;
}

/// <summary>
/// Returns (x, y, -z, -w), which is the same rotation as (-x, -y, z, w). This mirrors the rotation
/// across the XY plane, switching handedness about the z axis.
/// </summary>
public static Quaternion ConvertRotation ( Quaternion q )
{
return new Quaternion ( q.x, q.y, -q.z, -q.w ) ;
}

/// <summary>
/// Wraps once by 360, so 370 becomes 10, then clamps to the limits.
/// </summary>
public static float ClampAngle ( float angle, float min, float max )
{
	if ( angle < -360 )
	{
	    angle += 360;
	}
	if ( angle > 360 )
	{
	    angle -= 360;
	}
return Mathf.Clamp ( angle, min, max ) ;
}

/// <summary>
/// Full state reset: look angles from the current facing, action flags cleared, standing up,
/// leaving the ladder and slide, stopping jump and damage clips, and restoring full run speed.
/// </summary>
public virtual void IsDead (  )
{
inputX = t.localRotation.eulerAngles.y;
inputY = t.localRotation.eulerAngles.x;
x = 0;
y = 0;
	if ( tpsJumping.doJumping == true )
	{
	    tpsJumping.fallingTimer = 0;
	a.Stop ( tpsJumping.jumpingAnimation.name ) ;
	}
aim = false;
shoot = false;
busy = false;
reloading = false;
weaponChanged = false;
deactivate = false;
cantControl = false;
	tpsDamage.noRepeat = false;
	TPSCamera.downSight = false;
	if ( crouch == true )
	{
	Crouch (  ) ;
	}
	if ( cm.ladderClimbing == true )
	{
		if ( ladderClimbAnimation != null )
		{
		a.Stop ( ladderClimbAnimation.name ) ;
		}
	    offLadder = true;
	    cm.ladderClimbing = false;
	}
	if ( sliding == true )
	{
	a.Stop ( slidingAnimation.name ) ;
    sliding = false;
	}
	if ( tpsDamage.damageAnimation != null )
	{
	a.Stop ( tpsDamage.damageAnimation.name ) ;
	}
	    tpsMovement.lastRunTime = Time.time;
	    tpsMovement.walkMultiplier = 1;
}
}

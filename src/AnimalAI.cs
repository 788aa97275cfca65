/*
 * Drives an animal character on a CharacterController through a set of coroutines: OnEnable starts
 * FindPlayer, which starts Patrol. Patrol yields into Idle, StopAttack (flee), AttackPlayer,
 * GoTogether (follow the player) and SearchPlayer, and those yield into Shoot and Retreat. These
 * states pick a target with FindClosest and CanSeeTarget, set a speed with SetSpeed and steer with
 * FindPath or MoveTowards, which write facingDirection and the CharacterMotor input. Update then
 * turns the motor's state into rotation, jump and fall handling, idle animations and locomotion
 * animations, through either a legacy Animation or an Animator. The states share the flags danger,
 * wasReceived, wasDetected, attack, busy and playing; PlayDamageAnim sets busy and noRepeat so
 * movement and attacks stop until the hit animation ends.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Animal AI")]
[RequireComponent(typeof(CharacterController))]

public class AnimalAI : MonoBehaviour
{
	/// <summary>
	/// Speed and turning settings read by SetSpeed, MoveTowards, UpdateFacingDirection and the
	/// walk/run choice in Update.
	/// </summary>
	public AnimalMovement animalMovement = new AnimalMovement ();
	/// <summary>
	/// State name cross-faded back to after jumps, idles and hit reactions when the legacy
	/// Animation is used without animalNoLocomotion.
	/// </summary>
	public string locomotionAnim = "locomotion";
	/// <summary>
	/// When hasNoLocomotion is set, Update picks the standing, walk or run clip from the speed and
	/// emits footprints itself; otherwise Start hands locomotion to LegAnimator.
	/// </summary>
	public AnimalNoLocomotion animalNoLocomotion = new AnimalNoLocomotion ();
	public bool useAttackAnim = false;
	/// <summary>
	/// Shoot picks one of these at random; with attackAnimSpine set, Start adds an "UpperBody" copy
	/// of each that plays only from that transform down.
	/// </summary>
	public AnimationClip[] attackAnim;
	public Transform attackAnimSpine;
	/// <summary>
	/// When set, inside jumpRange the animal only turns toward the target (RotateTowards stops it)
	/// instead of running into it.
	/// </summary>
	public bool stopWhenAttack = false;
	/// <summary>
	/// When set, Shoot raises cm.inputJump, and Update's jumping section turns that into a jump
	/// animation.
	/// </summary>
	public bool jumpWhenAttack = true;
	public AnimalJumping animalJumping = new AnimalJumping();
	/// <summary>
	/// Range for seeing targets in FindClosest and CanSeeTarget, and the radius SendEnemy uses to
	/// share a target.
	/// </summary>
	public float sightRange = 40.0f;
	public bool canOpenDoors = false;
	public bool receiveEnemies = false;
	/// <summary>
	/// Clamped to 0..1 and rolled each pass of Patrol that sees a target; 0.25 flees about one time
	/// in four and attacks otherwise.
	/// </summary>
	public float fleeProbability = 0.0f;
	/// <summary>
	/// Scaled by a random 0.75..1.25 in StopAttack, so 15 gives a flee of 11.25 to 18.75 seconds
	/// before it checks whether to stop.
	/// </summary>
	public float minFleeTime = 15.0f;
	/// <summary>
	/// Beyond this distance AttackPlayer walks and may growl; inside it the animal runs.
	/// </summary>
	public float attackRange = 20.0f;
	/// <summary>
	/// Degrees between the body's forward and the flattened direction to the target below which
	/// AttackPlayer may call Shoot.
	/// </summary>
	public float attackAngle = 10.0f;
	/// <summary>
	/// Inside this distance AttackPlayer stops pathing and attacks or retreats.
	/// </summary>
	public float jumpRange = 2.5f;
	public float retreatProbability = 0.0f;
	/// <summary>
	/// When set, Retreat backs away while still facing the target and AttackPlayer ends after one
	/// retreat; otherwise Retreat paths to the retreat point.
	/// </summary>
	public bool retreatBackwards = true;
	public float retreatDistance = 3.0f;
	/// <summary>
	/// When set, AttackPlayer never attacks inside jumpRange; it always retreats there and calls
	/// Shoot from further away, paced by the bark timer.
	/// </summary>
	public bool onlyRetreat = false;
	/// <summary>
	/// SearchPlayer draws its search time for the current target between these two values, in
	/// seconds.
	/// </summary>
	public float searchTimeMin = 30.0f;
	public float searchTimeMax = 60.0f;
	public string waypointsGroupName = "Shared";
	/// <summary>
	/// Distance at which a waypoint counts as reached, in Patrol and StopAttack.
	/// </summary>
	public float pickNextWaypointDistance = 2.0f;
	/// <summary>
	/// GoTogether stops once the player is closer than this and moves again only after the player
	/// is further than maxDistanceToPlayer.
	/// </summary>
	public float minDistanceToPlayer = 5.0f;
	public float maxDistanceToPlayer = 15.0f;
	/// <summary>
	/// GoTogether and SearchPlayer give up on the player beyond this distance, and Patrol and Idle
	/// use it as the range for seeing the player.
	/// </summary>
	public float playerLostDistance = 50.0f;
	/// <summary>
	/// Eye transform: its tag decides friendly in Start, it is the start of every visibility line
	/// cast, and PlayDamageAnim retags it "Flesh" on death.
	/// </summary>
	public Transform lookFrom;
	/// <summary>
	/// -1 sets every bit, so by default the sight line cast hits all layers.
	/// </summary>
	public LayerMask lookFromLayerMask = -1;
	public AnimalIdle animalIdle = new AnimalIdle();
	public AnimalDamage animalDamage = new AnimalDamage();
	public AudioClip [] walkSounds;
	public AudioClip [] runSounds;
	public AudioClip [] playerDetectionSound;
	public AudioClip [] panicSound;
	public float panicInterval = 6.0f;
	/// <summary>
	/// Minimum time between flee re-plans in StopAttack, scaled by a random 0.75..1.25 like the
	/// other intervals here.
	/// </summary>
	public float panicRepathInterval = 1.0f;
	public AudioClip [] barkSound;
	public float barkInterval = 3.0f;
	public AudioClip [] growlSound;
	public float growlInterval = 6.0f;
	public AudioClip [] attackSound;
	public float attackInterval = 1.0f;
	/// <summary>
	/// Layers GridProjection casts down against.
	/// </summary>
	public LayerMask gridProjectionMask;
	/// <summary>
	/// Selects how FindPath moves: NavMeshAgent steering, an external path script reporting through
	/// CurrentWaypoint, or a straight line.
	/// </summary>
	public AnimalPathType usePathfinding = AnimalPathType.None;
	/// <summary>
	/// Minimum time between NavMeshAgent destination updates, scaled by a random 0.75..1.25 in
	/// FindPath.
	/// </summary>
	public float internalRepathRate = 0.5f;
	/// <summary>
	/// Set while a target is seen or searched; it also stops idle animations.
	/// </summary>
	[HideInInspector] public bool wasDetected = false;
	/// <summary>
	/// Set while a friendly animal is following the player.
	/// </summary>
	[HideInInspector] public bool playerDetected = false;
	/// <summary>
	/// Set during an attack; AttackPlayer clears it outside jumpRange, and the Animator reads it as
	/// "fire".
	/// </summary>
	[HideInInspector] public bool attack = false;
	/// <summary>
	/// Raised by Danger; it pulls Patrol, Idle, AttackPlayer, GoTogether and SearchPlayer into or
	/// out of their loops, and StopAttack clears it when the flee ends.
	/// </summary>
	[HideInInspector] public bool danger = false;
	/// <summary>
	/// Set by PlayDamageAnim while a hit animation plays; Shoot does not start, or aborts, while it
	/// is set.
	/// </summary>
	[HideInInspector] public bool busy = false;
	/// <summary>
	/// Direction UpdateFacingDirection turns toward each frame; its length is at most 1.
	/// </summary>
	[HideInInspector] public Vector3 facingDirection;
	
	private Transform t;
	private Animation a;
	private Animator avatar;
	private Transform target;
	private CharacterController controller;
	private CharacterMotor cm;
	private CharacterDamage cd;
	private UnityEngine.NavMeshAgent agent;
	private HeadLookController headLookControl;
	private LegAnimator la;
	private Transform dangerEnemy;
	private AutoWayPoint curWayPoint;
	private Vector3 initialPosition;
	private Vector3 currentWaypoint;
	private Vector3 localVelocity;
	private float velocityMagnitude;
	private float speedDampTime = 0.2f;
	private float randomJumping;
	private float randomAttack;
	private float randomWaiting;
	/// <summary>
	/// Randomised by Idle and overwritten from each waypoint's pauseTime in Patrol, so 10 only
	/// applies until a waypoint is used.
	/// </summary>
	private float patrolPauseTime = 10.0f;
	/// <summary>
	/// Seconds, scaled by 0.8..1.25, at the start of a search during which SearchPlayer keeps
	/// following the target's live position.
	/// </summary>
	private float intuitiveSearchTime = 4.0f;
	/// <summary>
	/// The timers start at -1 so the first comparison with Time.time passes at once.
	/// </summary>
	private float internalRepathTimer = -1.0f;
	private float panicTimer = -1.0f;
	private float panicRepathTimer = -1.0f;
	private float barkTimer = -1.0f;
	private float growlTimer = -1.0f;
	private float attackTimer = -1.0f;
	/// <summary>
	/// Marks that the player-detection sound has played, so GoTogether plays it once per follow.
	/// </summary>
	private bool playerDetection = false;
	/// <summary>
	/// Set when another animal handed over the target through SetEnemy or ForceEnemy; Patrol and
	/// AttackPlayer then act without needing sight.
	/// </summary>
	private bool wasReceived = false;
	private bool friendly = false;
	/// <summary>
	/// This component's view of being on the ground; it lags cm.grounded by a frame so Update can
	/// spot take-off and landing.
	/// </summary>
	private bool grounded = true;
	private bool waiting = false;
	private bool reached = false;
	private bool retreat = false;
	/// <summary>
	/// True while PlaySounds or an idle sound plays; barks, growls and panic sounds wait for it to
	/// clear.
	/// </summary>
	private bool playing = false;
	private AnimationClip attackAnimation;
	/// <summary>
	/// Holds lookFrom's starting tag so IsDead can restore it after death set it to "Flesh".
	/// </summary>
	private string lookFromTag = "Enemy";
	/// <summary>
	/// Base volume read from the AudioSource in Start; step sounds use half of it.
	/// </summary>
	private float vol;

	//When enabled
	
	public virtual void Start ()
	{
		// Caches the transform; the coroutines started in OnEnable rely on t, and FindPlayer waits
		// a frame so this runs first.
		t = transform;
		initialPosition = t.position;
		
		#region Set Detection & Friend
		
		// Neither tag leaves friendly false, so the animal behaves as an enemy.
		if (lookFrom.CompareTag ("Enemy"))
		{
			friendly = false;
		}
		else if (lookFrom.CompareTag ("Friend"))
		{
			friendly = true;
		}
		
		lookFromTag = lookFrom.tag;
		
		#endregion
		
		#region Get Animation & Components
		
		a = GetComponentInChildren<Animation> ();
		avatar = GetComponentInChildren<Animator> ();
		controller = GetComponent<CharacterController> ();
		cm = GetComponent<CharacterMotor> ();
		cd = GetComponent<CharacterDamage> ();
		agent = GetComponent<UnityEngine.NavMeshAgent> ();
		
		// The agent only plans the path; the CharacterMotor moves and turns the body, so the agent
		// must not move or rotate the transform itself.
		if (agent != null)
		{
			agent.updatePosition = false;
			agent.updateRotation = false;
		}
		
		headLookControl = GetComponent<HeadLookController>();
		
		// Footprints for these animals come from Update's own left/right foot alternation.
		if (animalNoLocomotion.hasNoLocomotion && cd.footprintsScript != null)
		{
			cd.footprintsScript.leftFoot = animalNoLocomotion.leftFoot;
			cd.footprintsScript.rightFoot = animalNoLocomotion.rightFoot;
			cd.footprintsScript.alternative = false;
		}
		
		// One AudioSource is shared by step, idle and one-shot sounds, so it must not loop.
		GetComponent<AudioSource>().loop = false;
		vol = GetComponent<AudioSource>().volume;
		
		#endregion
		
		#region Player Detection
		
		// A friendly animal that already sees the player nearby counts as having greeted it, so
		// GoTogether skips the detection sound.
		if (friendly && CanSeeTarget (LevelStatus.player.playerTransform, minDistanceToPlayer))
		{
			playerDetection = true;
		}
			
		#endregion
		
		#region Setup Animations
		
		// Attack clips are set up only for the legacy Animation path and only when they will be
		// used.
		if (a != null && attackAnim.Length != 0 && useAttackAnim)
		{
			foreach (AnimationClip animation in attackAnim)
			{
				if (attackAnimSpine != null)
				{
					// The copy is named clip name plus "UpperBody" and limited to attackAnimSpine,
					// so the legs keep their locomotion; Shoot looks clips up under the same name.
					a.AddClip (a [animation.name].clip, animation.name + "UpperBody");
					a [animation.name + "UpperBody"].AddMixingTransform (attackAnimSpine);
				}
				
				a [attackAnimSpine == null ? animation.name : animation.name + "UpperBody"].wrapMode = WrapMode.Once;
				
				if (animalNoLocomotion.hasNoLocomotion)
				{
					// Layer 2 puts the attack above the layer-0 standing/walk/run loops and the
					// layer-1 jump and idle clips.
					a [attackAnimSpine == null ? animation.name : animation.name + "UpperBody"].layer = 2;
				}
			}
		}
		
		if (animalJumping.jumpAnim.Length != 0)
		{
			if (a != null)
			{
				foreach (AnimationClip animation in animalJumping.jumpAnim)
				{
					// ClampForever holds the last frame of a jump until landing stops it or
					// cross-fades away.
					a[animation.name].wrapMode = WrapMode.ClampForever;
					
					if (animalNoLocomotion.hasNoLocomotion)
					{
						a[animation.name].layer = 1;
					}
				}
			}
			// Jump handling only runs when jump clips exist; grounded starts false so the first
			// frame on the ground runs the landing branch and syncs it.
			animalJumping.doJumping = true;
			grounded = false;
		}
		
		if (animalIdle.idleAnim.Length != 0)
		{
			if (a != null)
			{
				for (int i = 0; i < animalIdle.idleAnim.Length; ++i)
				{
					if (animalIdle.idleAnim[i] != null)
					{
						if (animalIdle.idleAnimSpine != null)
						{
							// An idle with a spine mask is added under "idleAnimation" plus its
							// index, which Update reads back when choosing an idle.
							a.AddClip (animalIdle.idleAnim[i], "idleAnimation" + i);
							a ["idleAnimation" + i].AddMixingTransform (animalIdle.idleAnimSpine);
							a ["idleAnimation" + i].layer = 2;
						}
						else if (animalNoLocomotion.hasNoLocomotion)
						{
							a [animalIdle.idleAnim[i].name].layer = 1;
						}
					}
				}
			}
			
			animalIdle.doWaiting = true;
		}
		
		// A direction set with a missing side is turned off by emptying its Front array;
		// PlayDamageAnim checks only the Front lengths, so a non-empty Front means all four sides
		// exist.
		if (animalDamage.impactBack.Length == 0 || animalDamage.impactLeft.Length == 0 || animalDamage.impactRight.Length == 0)
		{
			animalDamage.impactFront = new AnimationClip[0];
		}
		
		if (animalDamage.impactHeavyBack.Length == 0 || animalDamage.impactHeavyLeft.Length == 0 || animalDamage.impactHeavyRight.Length == 0)
		{
			animalDamage.impactHeavyFront = new AnimationClip[0];
		}
		
		if (animalDamage.deathBack.Length == 0 || animalDamage.deathLeft.Length == 0 || animalDamage.deathRight.Length == 0)
		{
			animalDamage.deathFront = new AnimationClip[0];
		}
		
		// Damage and death clips are set up only for the legacy Animation path.
		if (a != null)
		{
			if (animalDamage.impactFront.Length != 0)
			{
				SetupAnimations (animalDamage.impactFront, false);
				SetupAnimations (animalDamage.impactBack, false);
				SetupAnimations (animalDamage.impactLeft, false);
				SetupAnimations (animalDamage.impactRight, false);
			}
			
			if (animalDamage.impactHeavyFront.Length != 0)
			{
				SetupAnimations (animalDamage.impactHeavyFront, false);
				SetupAnimations (animalDamage.impactHeavyBack, false);
				SetupAnimations (animalDamage.impactHeavyLeft, false);
				SetupAnimations (animalDamage.impactHeavyRight, false);
			}
			
			if (animalDamage.deathFront.Length != 0)
			{
				SetupAnimations (animalDamage.deathFront, false);
				SetupAnimations (animalDamage.deathBack, false);
				SetupAnimations (animalDamage.deathLeft, false);
				SetupAnimations (animalDamage.deathRight, false);
			}
			
			// Stops the default clip from playing on its own, so only the animations chosen in
			// this script play.
			a.playAutomatically = false;
			
			if (animalNoLocomotion.hasNoLocomotion)
			{
				if (animalNoLocomotion.standingAnim != null)
				{
					a [animalNoLocomotion.standingAnim.name].wrapMode = WrapMode.Loop;
				}
				
				if (animalNoLocomotion.walkAnim != null)
				{
					a [animalNoLocomotion.walkAnim.name].wrapMode = WrapMode.Loop;
				}
				
				if (animalNoLocomotion.runAnim != null)
				{
					a [animalNoLocomotion.runAnim.name].wrapMode = WrapMode.Loop;
				}
			}
			else
			{
				// Locomotion without animalNoLocomotion is driven by LegAnimator, which this
				// requires on the same object.
				la = GetComponent <LegAnimator>();
				la.startAutomatically = true;
			}
		}
			
		#endregion
	}
	
	/// <summary>
	/// Makes every clip hold its last frame; with animalNoLocomotion it puts them on layer 100,
	/// above all the other layers used here. Every call shown passes additive as false.
	/// </summary>
	public virtual void SetupAnimations (AnimationClip [] damageAnimations, bool additive)
	{
		foreach (AnimationClip animation in damageAnimations)
		{
			a[animation.name].wrapMode = WrapMode.ClampForever;
			
			if (additive)
			{
				a[animation.name].blendMode = AnimationBlendMode.Additive;
			}
			
			if (animalNoLocomotion.hasNoLocomotion)
			{
				a[animation.name].layer = 100;
			}
		}
	}
	
	/// <summary>
	/// Unity calls OnEnable before the first Start, so on that first call most cached components
	/// are still null. IsDead resets the state flags so a re-enabled animal starts clean.
	/// </summary>
	public virtual void OnEnable ()
	{
		IsDead ();
		StartCoroutine (FindPlayer ());
	}
	
	/// <summary>
	/// Stops every state coroutine and sound coroutine together; OnEnable starts them again from
	/// FindPlayer.
	/// </summary>
	public virtual void OnDisable ()
	{
		StopAllCoroutines ();
		wasDetected = false;
	}
	
	/// <summary>
	/// On the first enable Start has not run yet, so controller is null and this waits one frame
	/// before starting Patrol, which needs the cached transform and motor.
	/// </summary>
	public virtual IEnumerator FindPlayer ()
	{
		if (!controller)
		{
			yield return controller != null;
		}
		
		StartCoroutine (Patrol ());
		
		// Step sounds start only when both walk and run clips exist, because PlayStepSounds may
		// pick from either array.
		if (walkSounds.Length != 0 && runSounds.Length != 0)
		{
			StartCoroutine (PlayStepSounds ());
		}
	}
	
	//Every frame
	
	public virtual void Update ()
	{
		#region Rotate
		
		// Applies the facingDirection set by the coroutines before velocity is read for this
		// frame's animation choices.
		UpdateFacingDirection ();
		velocityMagnitude = controller.velocity.magnitude;
		
		#endregion
		
		#region Debug
		
		// Debug lines: blue toward the path waypoint, red toward the current target.
		if (usePathfinding == AnimalPathType.AStar)
		{
			Debug.DrawLine (t.position, currentWaypoint, Color.blue);
		}
		
		if (target != null && target.gameObject.activeInHierarchy)
		{
			Debug.DrawLine (t.position, target.position, Color.red);
			
			Debug.DrawRay (target.position, Vector3.up * 10, Color.red);
		}
		
		#endregion
		
		#region Jumping
		
		// Jump and fall handling. Each branch moves grounded toward cm.grounded, records the
		// height the fall started from and picks a jump clip or the Animator "jump" flag.
		if (animalJumping.doJumping)
		{
			// Shoot raises inputJump; it is cleared here at once so each request starts one jump.
			if (cm.inputJump)
			{
				cm.inputJump = false;
				grounded = false;
				animalJumping.jump = true;
				
				animalJumping.startingHeight = t.position.y;
				
				// The same index is passed to the Animator as "jumping" so both paths pick a
				// matching variant.
				var randomJump = Random.Range (0, animalJumping.jumpAnim.Length);
				
				if (a != null)
				{
					animalJumping.jumpingAnimation = animalJumping.jumpAnim [randomJump];
					
					a.CrossFade (animalJumping.jumpingAnimation.name, 0.1f);
					a [animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
					a [animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
				}
				else
				{
					randomJumping = randomJump;
					
					avatar.SetBool ("jump", true);
				}
			}
			else if (grounded && !cm.grounded)
			{
				animalJumping.startingHeight = t.position.y;
				grounded = false;
			}
			else if (!grounded && cm.grounded)
			{
				// Landing sound and fall damage apply only after a fall longer than
				// fallTimeThreshold, so small steps down do nothing.
				if (animalJumping.fallingTimer > animalJumping.fallTimeThreshold)
				{
					if (animalJumping.landingSound != null  && !cd.inWater && !cd.underWater)
					{
						GetComponent<AudioSource>().PlayOneShot (animalJumping.landingSound, vol);
					}
					
					if (animalJumping.fallingDamage && !cd.underWater)
					{
						// Height fallen is the start height minus the landing height; starting at
						// 10 and landing at 2 gives 8, compared first with deadHeight (150 damage)
						// and then injuredHeight (50).
						if (Mathf.Abs (animalJumping.startingHeight - t.position.y) >= animalJumping.deadHeight)
						{
							BroadcastMessage ("ApplyDamage", new DamageInfo (150, Vector3.zero, DamageType.Fall, false));
						}
						else if (Mathf.Abs (animalJumping.startingHeight - t.position.y) >= animalJumping.injuredHeight)
						{
							BroadcastMessage ("ApplyDamage", new DamageInfo (50, controller.velocity, DamageType.Fall, false));
						}
					}
				}
				
				// True for a real jump, or for a fall long enough to have started a fall
				// animation; short drops had no animation to end.
				if (animalJumping.jump || (!animalJumping.jump && animalJumping.fallingTimer > animalJumping.fallTimeThreshold))
				{
					if (a != null)
					{
						if (!animalNoLocomotion.hasNoLocomotion)
						{
							a.CrossFade (locomotionAnim, 0.1f);
						}
						else
						{
							a.Stop (animalJumping.jumpingAnimation.name);
						}
					}
					else
					{
						avatar.SetBool ("jump", false);
					}
				}
		
				// Landing always resets the fall state, whatever branch ran above.
				animalJumping.fallingTimer = 0;
				animalJumping.jump = false;
				grounded = true;
			}
			else if (!grounded && animalJumping.fallingTimer < animalJumping.fallTimeThreshold)
			{
				animalJumping.fallingTimer += Time.deltaTime;
				
				if (animalJumping.fallingTimer >= animalJumping.fallTimeThreshold && !animalJumping.jump)
				{
					var randomJump = Random.Range (0, animalJumping.jumpAnim.Length);
			
					if (a != null)
					{
						animalJumping.jumpingAnimation = animalJumping.jumpAnim [randomJump];
						
						a.CrossFade (animalJumping.jumpingAnimation.name, 0.2f);
						a [animalJumping.jumpingAnimation.name].time = animalJumping.jumpTimeStart;
						a [animalJumping.jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
					}
					else
					{
						randomJumping = randomJump;

						avatar.SetBool ("jump", true);
					}
				}
			}
			else if (!grounded)
			{
				if (t.position.y > animalJumping.startingHeight)
				{
					animalJumping.startingHeight = t.position.y;
				}
			}
		}
		
		#endregion
		
		#region Waiting
				
		// Idle animations run only when idle clips exist.
		if (animalIdle.doWaiting)
		{
			// Movement, being airborne, having a target or being in danger cancels the current
			// idle and restarts its timer.
			if (velocityMagnitude > 0.01f || !grounded || wasDetected || wasReceived || danger)
			{
				StopIdle ();
			}
			
			// A new idle starts when the animal has been still for idleTimeThreshold, or when the
			// current idle clip has finished playing (legacy) or its length has passed (Animator).
			if (!waiting && Time.time > animalIdle.idleTimer + animalIdle.idleTimeThreshold || waiting && (a != null ? a [animalIdle.waitingAnimation.name].time >= animalIdle.waitingAnimation.length : Time.time >= animalIdle.idleLengthTimer))
			{		
				var randomWaiting = Random.Range (0, animalIdle.idleAnim.Length);
				
				// An empty slot in idleAnim cancels waiting instead of playing.
				if (animalIdle.idleAnim [randomWaiting] != null)
				{
					this.randomWaiting = randomWaiting;
					
					// Spine-masked idles were added under their own names in Start, so the clip
					// comes from that state.
					if (a != null && animalIdle.idleAnimSpine != null)
					{
						animalIdle.waitingAnimation = a ["idleAnimation" + randomWaiting].clip;
					}
					else
					{
						animalIdle.waitingAnimation = animalIdle.idleAnim [randomWaiting];
					}
					
					if  (a != null)
					{
						a [animalIdle.waitingAnimation.name].time = 0;
						a [animalIdle.waitingAnimation.name].wrapMode = WrapMode.ClampForever;
						a.CrossFade (animalIdle.waitingAnimation.name, 0.3f);
					}
					else
					{
						// The Animator path cannot read clip time, so the end of the idle is
						// stored as a timestamp.
						animalIdle.idleLengthTimer = Time.time + animalIdle.waitingAnimation.length;
						avatar.SetBool ("idle", true);
					}
					
					// idleSounds is indexed with the same index as idleAnim, so the two arrays are
					// paired by position; a clip past the end of idleSounds plays none.
					if (randomWaiting < animalIdle.idleSounds.Length && animalIdle.idleSounds[randomWaiting] != null)
					{
						GetComponent<AudioSource>().clip = animalIdle.idleSounds [randomWaiting];
						GetComponent<AudioSource>().volume = vol;
						GetComponent<AudioSource>().Play ();
						playing = true;
					}
					else
					{
						GetComponent<AudioSource>().Stop ();
						playing = false;
					}
					
					// Marks an idle as running so the next pass waits for its end and StopIdle
					// knows to stop it.
					waiting = true;
				}
				else
				{
					StopIdle ();
				}
			}
		}
		
		#endregion
		
		#region Animations
			
		// Locomotion for animals without LegAnimator: the clip is chosen from the speed and the
		// clip speed follows the real velocity.
		if (animalNoLocomotion.hasNoLocomotion)
		{
			// Local velocity gives the forward sign, so moving backwards plays the walk or run
			// clip in reverse.
			localVelocity = t.InverseTransformDirection (controller.velocity);
			
			// At or below 0.3 units per second the standing clip plays.
			if (velocityMagnitude <= 0.3f)
			{
				if (a != null)
				{
					a.CrossFade (animalNoLocomotion.standingAnim.name, 0.3f);
				}
				else
				{
					avatar.speed = 1.0f;
					avatar.SetFloat ("speed", 0.0f);
				}
			}
			else if (cm.movement.maxForwardSpeed <= animalMovement.walkSpeed)
			{
				if (a != null)
				{
					a.CrossFade (animalNoLocomotion.walkAnim.name, 0.3f);
					// Playback rate is the velocity over walkSpeed clamped to 0.5..2; with
					// walkSpeed 2 and velocity 3 the ratio is 1.5, times speedMultiplier, negative
					// when moving backwards.
					a [animalNoLocomotion.walkAnim.name].speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp ((velocityMagnitude / animalMovement.walkSpeed), 0.5f, 2.0f) * Mathf.Sign (localVelocity.z);
				}
				else
				{
					avatar.speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp ((velocityMagnitude / animalMovement.walkSpeed), 0.5f, 2.0f);
					avatar.SetFloat ("speed", 0.5f);
				}
				
				//Foot Prints
				
				if (grounded && Time.time > animalNoLocomotion.footstepTimer)
				{
					if (animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot)
					{
						BroadcastMessage ("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					else if (animalNoLocomotion.rightFoot != null)
					{
						BroadcastMessage ("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					
					BroadcastMessage ("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					
					if (a != null)
					{
						// The next footstep is half the clip length later divided by playback
						// speed; a 1 second clip at speed 2 gives a step every 0.25 seconds.
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * a [animalNoLocomotion.walkAnim.name].length / Mathf.Abs (a [animalNoLocomotion.walkAnim.name].speed);
					}
					else
					{
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * animalNoLocomotion.walkAnim.length / Mathf.Abs (avatar.speed);
					}
				}
			}
			else if (cm.movement.maxForwardSpeed > animalMovement.walkSpeed)
			{
				if (a != null)
				{
					a.CrossFade (animalNoLocomotion.runAnim.name, 0.3f);
					a [animalNoLocomotion.runAnim.name].speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp ((velocityMagnitude / animalMovement.runSpeed), 0.5f, 2.0f) * Mathf.Sign (localVelocity.z);
				}
				else
				{
					avatar.speed = animalNoLocomotion.speedMultiplier * Mathf.Clamp ((velocityMagnitude / animalMovement.runSpeed), 0.5f, 2.0f);
					avatar.SetFloat ("speed", 1.0f);
				}
				
				if (grounded && Time.time > animalNoLocomotion.footstepTimer)
				{
					if (animalNoLocomotion.leftFoot != null && animalNoLocomotion.swapFoot)
					{
						BroadcastMessage ("FootPrint", animalNoLocomotion.leftFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					else if (animalNoLocomotion.rightFoot != null)
					{
						BroadcastMessage ("FootPrint", animalNoLocomotion.rightFoot, SendMessageOptions.DontRequireReceiver);
						animalNoLocomotion.swapFoot = !animalNoLocomotion.swapFoot;
					}
					
					BroadcastMessage ("OnFootStrike", SendMessageOptions.DontRequireReceiver);
					
					if (a != null)
					{
						// Same step timing as walking, based on the run clip.
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * a [animalNoLocomotion.runAnim.name].length / Mathf.Abs (a [animalNoLocomotion.runAnim.name].speed);
					}
					else
					{
						animalNoLocomotion.footstepTimer = Time.time + 0.5f * animalNoLocomotion.runAnim.length / Mathf.Abs (avatar.speed);
					}
				}
			}
		}
		
		// Animator parameters are set each frame from the values the coroutines store: jump
		// variant, attack variant, attack flag and the damped idle variant.
		if (a == null)
		{
			if (animalNoLocomotion.hasNoLocomotion)
			{
				avatar.SetFloat ("backwards", localVelocity.z >= 0 ? 0 : 1);
			}
			
			avatar.SetFloat ("jumping", randomJumping);
			avatar.SetFloat ("firing", randomAttack);
			avatar.SetFloat ("fire", !attack ? 0 : 1);
			// Damped over speedDampTime so the idle blend moves between variants instead of
			// jumping.
			avatar.SetFloat ("waiting", randomWaiting, speedDampTime, Time.deltaTime);
		}
		
		#endregion
	}
	
	//Set speed (caster has to set it to 0 or below to reset it)
	
	public virtual void SetSpeed (float speed)
	{		
		if (cm == null)
		{
			return;
		}
	
		if (speed <= animalMovement.minMovementSpeed)
		{
			cm.inputMoveDirection = Vector3.zero;
		}
		else
		{	
			cm.movement.maxForwardSpeed = (cd.waterScript != null && cd.waterScript.waterDepth > animalMovement.depthToReduceSpeed) || cd.underWater ? speed * animalMovement.waterMultiplier : speed;
		}
	}
	
	//Use the waypoints to find a path
	
	public virtual void FindPath (Vector3 destination)
	{	
		if (!enabled)
		{
			return;
		}
		
		if (usePathfinding == AnimalPathType.Internal)
		{		
			// The destination is resent only after a randomised interval; 0.5 gives 0.375 to 0.625
			// seconds, limiting replanning cost.
			if (Time.time > internalRepathTimer)
			{
				agent.destination = destination;
				internalRepathTimer = Time.time + Random.Range (0.75f, 1.25f) * internalRepathRate;
			}
			
			foreach (Vector3 corner in agent.path.corners)
			{
				Debug.DrawRay (corner, Vector3.up * 2, Color.yellow);
			}
		
			// The agent's steering target is its next path corner, so the animal walks the planned
			// path corner by corner.
			MoveTowards (agent.steeringTarget);
		}
		else if (usePathfinding == AnimalPathType.AStar)
		{
			// The path script is expected to answer by calling CurrentWaypoint, which updates the
			// point steered to below.
			SendMessage ("TargetPosition", destination, SendMessageOptions.DontRequireReceiver); //This makes the AIPath script find the next waypoint
			MoveTowards (currentWaypoint);
		}
		else
		{
			MoveTowards (destination);
		}
	}
	
	//Get the current path waypoint
	
	public virtual void CurrentWaypoint (Vector3 position)
	{
		// Receives the next point of the external path; Update draws it and FindPath steers toward
		// it.
		currentWaypoint = position;
	}
	
	//Get the next path waypoint (no path)
	
	public virtual void NextWaypoint ()
	{
		// Jumps to the waypoint after the closest one in the group, chosen by PickNextWaypoint.
		curWayPoint = LevelStatus.FindClosest (t.position, waypointsGroupName);
		
		if (curWayPoint != null)
		{
			curWayPoint = PickNextWaypoint (curWayPoint);
		}
	}
	
	//Patrol
	
	public virtual IEnumerator Patrol ()
	{
		curWayPoint = LevelStatus.FindClosest (t.position, waypointsGroupName);
		
		while (true)
		{
			// A lost or disabled target clears the attack flags so the next pass starts from a
			// calm state.
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				attack = false;
				wasDetected = false;
				wasReceived = false;
			}
			
			if (FindClosest () != null)
			{
				target = FindClosest ().transform;
			}
			
			// Danger set by Danger() always sends the animal fleeing, whatever it sees.
			if (danger)
			{
				yield return StartCoroutine ("StopAttack");
			}
			else if (CanSeeTarget (target, sightRange) || wasReceived)
			{
				//Play bark
				
				if (barkSound.Length != 0 && Time.time > barkTimer && !playing)
				{
					StartCoroutine (PlaySounds (barkSound [Random.Range (0, barkSound.Length)], vol));
					barkTimer = Time.time + Random.Range (0.75f, 1.25f) * barkInterval;
					SendEnemy ();
				}
				
				wasDetected = true;
				
				// A roll above the clamped flee probability attacks; a probability of 0 always
				// attacks and 1 always flees.
				if (!(Random.value <= Mathf.Clamp01 (fleeProbability)))
				{
					yield return StartCoroutine ("AttackPlayer");
				}
				else
				{
					yield return StartCoroutine ("StopAttack");
				}
			}
			else if (friendly && !wasReceived && (playerDetected || CanSeeTarget (LevelStatus.player.playerTransform, playerLostDistance)))
			{
				playerDetected = true;
				yield return StartCoroutine ("GoTogether");
			}
			
			SetHeadLookEffect (target, 0, 0, 3);
			
			var waypoint = new Vector3 ();
			
			// With no waypoint in the group the animal goes back to where it started.
			if (curWayPoint == null)
			{
				waypoint = initialPosition;
			}
			else
			{
				waypoint = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;
			}
			
			// On reaching a waypoint the next one is chosen first, so walking resumes toward it
			// after the pause.
			if (Vector3.Distance (waypoint, t.position) < pickNextWaypointDistance)
			{
				if (curWayPoint != null)
				{
					curWayPoint = PickNextWaypoint (curWayPoint);
				}
				
				yield return StartCoroutine ("Idle");
			}
			
			// Set every pass because other states leave run speed or zero speed behind.
			SetSpeed (animalMovement.walkSpeed);
			FindPath (waypoint);
			
			yield return null;
		}
	}
	
	//Idling
	
	public virtual IEnumerator Idle ()
	{
		wasDetected = false;
		
		var timeout = Random.Range (0.75f, 1.25f) * patrolPauseTime;
		
		while (timeout > 0.0f)
		{
			if (FindClosest () != null)
			{
				target = FindClosest ().transform;
			}
			
			if (danger || wasReceived || CanSeeTarget (target, sightRange) || CanSeeTarget (LevelStatus.player.playerTransform, playerLostDistance))
			{
				yield break;
			}
			
			SetHeadLookEffect (target, 0, 0, 3);
			SetSpeed (0);
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Ends any running idle: stops the clip or cross-fades to locomotion, clears the Animator flag
	/// and silences idle sound. It always resets idleTimer, so the next idle waits the full
	/// threshold.
	/// </summary>
	public virtual void StopIdle ()
	{
		if (waiting)
		{
			if (a != null)
			{
				// Masked or layered idles are stopped outright; a full-body idle with LegAnimator
				// is cross-faded away only when on the ground so a jump clip is not replaced.
				if (animalIdle.idleAnimSpine != null || animalNoLocomotion.hasNoLocomotion)
				{
					a.Stop (animalIdle.waitingAnimation.name);
				}
				else if (grounded)
				{
					a.CrossFade (locomotionAnim, 0.3f);
				}
			}
			else if (avatar != null)
			{
				avatar.SetBool ("idle", false);
			}
			
			if (animalIdle.idleSounds.Length != 0)
			{
				GetComponent<AudioSource>().Stop ();
				playing = false;
			}
		}
		
		animalIdle.idleTimer = Time.time;
		waiting = false;
	}
	
	//Flee from current enemy
	
	public virtual IEnumerator StopAttack ()
	{
		// dangerEnemy makes PickNextWaypoint consider every level waypoint and prefer those away
		// from this enemy.
		dangerEnemy = target;
		curWayPoint = PickNextWaypoint (curWayPoint);
		
		var fleeTime = Time.time + Random.Range (0.75f, 1.25f) * minFleeTime;
		
		while (true)
		{
			if (FindClosest () != null)
			{
				target = FindClosest ().transform;
			}
			
			//Play panic if not underwater
			
			if (!cd.underWater && panicSound.Length != 0 && Time.time > panicTimer && !playing)
			{
				StartCoroutine (PlaySounds (panicSound [Random.Range (0, panicSound.Length)], vol));
				panicTimer = Time.time + Random.Range (0.75f, 1.25f) * panicInterval;
			}
			
			// After the flee time, a still-visible target restarts the timer; otherwise every
			// threat flag is cleared and the patrol route is picked up from the nearest waypoint.
			if (Time.time > fleeTime)
			{
				if (CanSeeTarget (target, sightRange) && !danger)
				{
					fleeTime = Time.time + Random.Range (0.75f, 1.25f) * minFleeTime;
				}
				else
				{
					danger = false;
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;
					
					curWayPoint = LevelStatus.FindClosest (t.position, waypointsGroupName);

					if (curWayPoint != null)
					{
						curWayPoint = PickNextWaypoint (curWayPoint);
					}
					
					yield break;
				}
			}
			
			SetHeadLookEffect (target, 0, 0, 3);
			
			// Re-plans on the repath timer, when a different enemy becomes the target outside
			// danger, or when the current waypoint is reached.
			if (Time.time > panicRepathTimer || (!danger && dangerEnemy != target) || (curWayPoint != null && Vector3.Distance (curWayPoint.transform.position, t.position) < pickNextWaypointDistance))
			{
				dangerEnemy = target;
				
				if (curWayPoint != null)
				{
					curWayPoint = PickNextWaypoint (curWayPoint);
				}
				
				panicRepathTimer = Time.time + Random.Range (0.75f, 1.25f) * panicRepathInterval;
			}
			
			// With no waypoint the animal stops moving and only keeps looking and checking the
			// timer.
			if (curWayPoint != null)
			{
				SetSpeed (animalMovement.runSpeed);
				FindPath (curWayPoint.transform.position);
			}
			
			yield return null;
		}
	}
	
	/// <summary>
	/// Follow behaviour for friendly animals. It runs while the player is alive and within
	/// playerLostDistance, and leaves for attacks, danger or a lost player.
	/// </summary>
	public virtual IEnumerator GoTogether ()
	{
		reached = false;
		
		while (true)
		{
			// Clearing playerDetection lets the greeting sound play again next time the player is
			// found.
			if (LevelStatus.player == null || !LevelStatus.player.playerObject.activeInHierarchy || danger)
			{
				playerDetection = false;
				playerDetected = false;
				yield break;
			}
			
			if (FindClosest () != null)
			{
				target = FindClosest ().transform;
			}
			
			// An enemy inside attackRange or a handed-over target ends following so Patrol can
			// attack.
			if (CanSeeTarget (target, attackRange) || wasReceived)
			{
				yield break;
			}
			
			//If the player is too far, stop
			
			var distance = Vector3.Distance (t.position, LevelStatus.player.playerTransform.position);
			
			if (distance > playerLostDistance)
			{
				playerDetected = false;
				yield break;
			}
			
			//Look at the player
			
			SetHeadLookEffect (LevelStatus.player.playerTransform, 0, waiting ? 0 : 1, 3);
			
			//Walk slow if the player is close, in any other case run
			
			SetSpeed (distance <= (minDistanceToPlayer + maxDistanceToPlayer) * 0.5f ? animalMovement.walkSpeed : animalMovement.runSpeed);
	
			//If the player is close...
			
			if (CanSeeTarget (LevelStatus.player.playerTransform, playerLostDistance))
			{
				//If the player is near enough, stop
				
				if (distance < minDistanceToPlayer)
				{
					// reached gives hysteresis: once within minDistanceToPlayer the animal stays
					// put until the player is beyond maxDistanceToPlayer, so it does not stop and
					// start at one edge.
					reached = true;
					SetSpeed (0);
					
					if (playerDetectionSound.Length != 0 && !playerDetection)
					{
						// The greeting sound is not played during a fight, but it is still marked
						// as done.
						if (!LevelStatus.fight)
						{
							StartCoroutine (PlaySounds (playerDetectionSound [Random.Range (0, playerDetectionSound.Length)], vol));
						}
						
						playerDetection = true;
					}
				}
				
				if (reached ? distance > maxDistanceToPlayer : distance > minDistanceToPlayer)
				{
					FindPath (LevelStatus.player.playerTransform.root.position);
					
					if (distance > maxDistanceToPlayer)
					{
						reached = false;
					}
				}
			}
			else
			{
				// Player out of sight but within range: search toward the player's position, then
				// approach again from scratch.
				yield return StartCoroutine ("SearchPlayer", LevelStatus.player.playerTransform);
				reached = false;
			}
			
			yield return null;
		}
	}
	
	//Shoot current enemy
	
	public virtual IEnumerator Shoot ()
	{
		if (!busy)
		{
			attack = true;
			
			// Index range comes from attackAnim, or from attackSound when there are no clips.
			var attackIndex = Random.Range (0, attackAnim.Length == 0 ? attackSound.Length : attackAnim.Length);
			
			if (attackSound.Length != 0)
			{
				// When the sound and clip arrays are the same length they are paired by index;
				// otherwise the sound is picked at random.
				StartCoroutine (PlaySounds (attackSound [attackSound.Length != attackAnim.Length ? Random.Range (0, attackSound.Length) : attackIndex], vol));
			}
			
			if (jumpWhenAttack)
			{
				if (cm.upsidedown)
				{
					// For an upside-down motor the jump height is scaled by the distance to the
					// target.
					cm.jumping.baseHeight = Vector3.Distance (t.position, target.position) * cm.jumping.extraHeight; //Take the gravity modifier into account
				}
				
				cm.inputJump = true;
			}
			
			if (attackAnim.Length != 0 && useAttackAnim)
			{
				randomAttack = attackIndex;
				
				// Takes the "UpperBody" copy when a spine mask exists, the plain legacy state
				// otherwise, or the raw clip for the Animator.
				attackAnimation = (a != null ? (attackAnimSpine != null ? a [attackAnim [attackIndex].name + "UpperBody"].clip : a [attackAnim [attackIndex].name].clip) : attackAnim [attackIndex]);
				
				if (a != null)
				{
					a.CrossFade (attackAnimation.name, 0.2f);
				}
				
				float timer = attackAnimation.length;
				
				while (timer > 0.0f)
				{
					// A hit reaction sets busy, which cuts the attack short; the Animator path
					// clears attack here because it has no clip to stop.
					if (busy)
					{
						if (a != null)
						{
							a.Stop (attackAnimation.name);
						}
						else
						{
							attack = false;
						}
						
						yield break;
					}
					
					SetHeadLookEffect (target, 1, 0, 15);
					
					if (target != null)
					{
						// During an onlyRetreat attack the animal keeps turning toward or chasing
						// the target while the clip plays.
						if (onlyRetreat)
						{
							if (stopWhenAttack)
							{
								RotateTowards (target.position);
							}
							else
							{
								FindPath (target.root.position);
							}
						}
					}
					
					timer -= Time.deltaTime;
					
					yield return null;
				}
				
				// A dead animal keeps its death pose instead of going back to locomotion.
				if (a != null && !animalNoLocomotion.hasNoLocomotion && cd.hitPoints > 0)
				{
					a.CrossFade (locomotionAnim, 0.1f);
				}
				
				// After a leap attack stays set; AttackPlayer clears it once the target is outside
				// jumpRange.
				if (!jumpWhenAttack)
				{
					attack = false;
				}
			}
		}
	}
	
	//Attack current enemy
	
	public virtual IEnumerator AttackPlayer ()
	{
		retreat = false;
		
		while (true)
		{
			if (danger)
			{
				yield break;
			}
			
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				yield break;
			}
			
			if (FindClosest () != null)
			{
				target = FindClosest ().transform;
			}
			
			//Ground distance
		
			var distance = 0.0f;
			var distanceToGround = 0.0f;
			
			// Target position at the animal's height, giving a flat distance.
			var groundProjectionTarget = target.position;
			groundProjectionTarget.y = t.position.y;
			
			distanceToGround = Vector3.Distance (t.position, groundProjectionTarget);
			// An upside-down motor uses the flat distance, so height differences do not block
			// attacks.
			distance = !cm.upsidedown ? Vector3.Distance (t.position, target.position) : distanceToGround;
			
			// A handed-over target keeps the attack going even beyond sightRange.
			if (distance > sightRange && !wasReceived)
			{
				yield break;
			}
			
			if (CanSeeTarget (target, sightRange))
			{
				wasDetected = true;
						
				//Rotation
				
				var forward = t.TransformDirection (Vector3.forward);
				
				var targetDir = target.position - t.position;
				targetDir.y = 0;
	
				// A local angle hiding the attackAngle field; it is compared with the field
				// through this.attackAngle.
				var attackAngle = Vector3.Angle (targetDir, forward);
				
				//Walk to the target if too far and run if close
				
				if (distance > attackRange)
				{
					SetSpeed (animalMovement.walkSpeed);
					
					//Growl sounds
			
					if (growlSound.Length != 0 && Time.time > growlTimer && !playing)
					{
						StartCoroutine (PlaySounds (growlSound [Random.Range (0, growlSound.Length)], vol));
						growlTimer = Time.time + Random.Range (0.75f, 1.25f) * growlInterval;
					}
				}
				else
				{
					SetSpeed (animalMovement.runSpeed);
				}
				
				if (distance > jumpRange)
				{
					attack = false;
					retreat = false;
					
					SetHeadLookEffect (target, 0, 1, 3);
					
					FindPath (target.root.position);
					
					// The bark timer also paces onlyRetreat attacks at range, one per
					// barkInterval.
					if (Time.time > barkTimer)
					{
						if (onlyRetreat)
						{
							yield return StartCoroutine ("Shoot");
							SendEnemy ();
						}
						else if (barkSound.Length != 0 && !playing)
						{
							//Play bark
							
							StartCoroutine (PlaySounds (barkSound [Random.Range (0, barkSound.Length)], vol));
						}
						
						barkTimer = Time.time + Random.Range (0.75f, 1.25f) * barkInterval;
					}
				}
				else
				{
					SetHeadLookEffect (target, 0, 1, 3);
					
					if (stopWhenAttack)
					{
						RotateTowards (target.position);
					}
					else
					{
						MoveTowards (target.position);
					}
					
					// Attacks are spaced by a randomised attackInterval; 1 gives 0.75 to 1.25
					// seconds.
					if (attackAngle < this.attackAngle && !onlyRetreat)
					{
						if (Time.time > attackTimer)
						{
							yield return StartCoroutine ("Shoot");
							SendEnemy ();
							
							attackTimer = Time.time + Random.Range (0.75f, 1.25f) * attackInterval;
						}
					}
					else if (!retreat)
					{
						retreat = true;
						
						if ((Random.value <= Mathf.Clamp01 (retreatProbability) || onlyRetreat))
						{	
							// targetDir is not normalised, so the point lies along the line away
							// from the target: 2 units from the target with retreatDistance 3
							// gives a point 2 units behind.
							yield return StartCoroutine ("Retreat", t.position - targetDir * (retreatDistance - distance));
							
							if (retreatBackwards)
							{
								wasReceived = false;
								yield break;
							}
						}
					}
				}
			}
			else
			{
				// Sight lost: attack and handover are cleared and the last target is searched for;
				// if it is still unseen afterwards the attack ends.
				attack = false;
				wasReceived = false;
				
				yield return StartCoroutine ("SearchPlayer", target);
				
				if (!CanSeeTarget (target, sightRange))
				{
					yield break;
				}
			}
			
			yield return null;
		}
	}
	
	//Retreat from current position in a closest direction back from enemy
	
	public virtual IEnumerator Retreat (Vector3 position)
	{
		float timeout = retreatDistance / animalMovement.runSpeed;
		
		while (timeout > 0.0f)
		{
			SetHeadLookEffect (target, 0, 1, 3);
			SetSpeed (animalMovement.runSpeed);
			
			if (retreatBackwards)
			{
				MoveBackwards (position);
			}
			else
			{	
				FindPath (position);
			}
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
		
		// Clearing retreat lets AttackPlayer consider another retreat.
		retreat = false;
	}
	
	//Search object (last seen position) or player (player position)
	
	public virtual IEnumerator SearchPlayer (Transform @object)
	{
		float timeout = @object == target ? Random.Range (searchTimeMin, searchTimeMax) : Random.Range (60, 120);
		// For the first few seconds the live target position is followed; for timeout 40 and about
		// 4 seconds of intuition that lasts until timeout drops to about 36.
		float intuitiveTimeout = timeout - Random.Range (0.8f, 1.25f) * intuitiveSearchTime;
		Vector3 position = new Vector3 ();
	
		while (timeout > 0.0f)
		{
			if (@object == null || !@object.gameObject.activeInHierarchy || danger)
			{
				yield break;
			}
			
			//In case of following the player, stop if it's visible or too far
			
			if (friendly && @object == LevelStatus.player.playerTransform && (CanSeeTarget (LevelStatus.player.playerTransform, playerLostDistance) || Vector3.Distance (t.position, LevelStatus.player.playerTransform.position) > playerLostDistance))
			{
				yield break;
			}
			
			if (FindClosest () != null)
			{
				target = FindClosest ().transform;
			}
			
			//If the target is visible, stop
			
			if (CanSeeTarget (target, sightRange))
			{
				yield break;
			}
			
			//Get a new position
			
			if (@object == target)
			{
				if (timeout > intuitiveTimeout)
				{			
					// Past the intuitive window position is no longer updated, so the animal heads
					// to the last position it knew.
					position = target.root.position;
				}
			}
			else
			{
				position = LevelStatus.player.playerTransform.root.position;
			}
			
			SetHeadLookEffect (@object, 0, 0, 3);
			
			//Bark sounds
	
			if (@object == target && barkSound.Length != 0 && Time.time > barkTimer && !attack && !playing)
			{
				StartCoroutine (PlaySounds (barkSound [Random.Range (0, barkSound.Length)], vol));
				barkTimer = Time.time + Random.Range (0.75f, 1.25f) * barkInterval;
			}
			
			SetSpeed (animalMovement.runSpeed);
			FindPath (position);
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	//Playing steps
	
	public virtual IEnumerator PlayStepSounds ()
	{
		if (!controller)
		{
			yield return controller != null;
		}
		
		while (true)
		{
			if (controller.isGrounded && velocityMagnitude > 0.3f)
			{
				GetComponent<AudioSource>().clip = cm.movement.maxForwardSpeed > animalMovement.walkSpeed ? runSounds [Random.Range (0, runSounds.Length)] : walkSounds [Random.Range (0, walkSounds.Length)];
				GetComponent<AudioSource>().volume = vol * 0.5f;
				GetComponent<AudioSource>().Play ();
				// Starting at a random point in the first half of the clip varies consecutive
				// steps; the wait is shortened by the same offset.
				var startTime = Random.Range (0.0f, GetComponent<AudioSource>().clip.length * 0.5f);
				GetComponent<AudioSource>().time = startTime;
				yield return new WaitForSeconds (GetComponent<AudioSource>().clip.length - startTime);
			}
			else
			{
				yield return null;
			}
		}
	}
	
	//Playing sound
	
	public virtual IEnumerator PlaySounds (AudioClip sound, float soundVolume)
	{
		if (sound == null || cd.isDead)
		{
			yield break;
		}
		
		playing = true;
		
		GetComponent<AudioSource>().PlayOneShot (sound, soundVolume);
		
		yield return new WaitForSeconds (sound.length);
		
		playing = false;
	}
	
	//Set head look effect
	
	public virtual void SetHeadLookEffect (Transform targetTransform, float aimed, float notAimed, float speed)
	{
		if (headLookControl == null)
		{
			return;
		}
		
		if (cd.isDead && !cd.isRagdoll)
		{
			aimed = 0;
			notAimed = 0;
		}
		
		headLookControl.targetTransform = targetTransform;
		
		for (int i = 0; i < headLookControl.segments.Length; ++i)
		{
			headLookControl.segments [i].effect = Mathf.Lerp (headLookControl.segments [i].effect, headLookControl.segments [i].useForAiming ? aimed : notAimed, Time.deltaTime * speed);
		}
	}
		
	//Rotate towards position
	
	public virtual void RotateTowards (Vector3 position)
	{
		SetSpeed (0);
		
		var direction = position - t.position;
		direction.y = 0;
		
		Debug.DrawRay (t.position, direction * direction.magnitude, Color.magenta);
		
		facingDirection = direction;
		
		// Clamped to length 1; shorter vectors are kept, and one under 0.1 long does not turn the
		// body in UpdateFacingDirection.
		facingDirection = facingDirection.magnitude > 1 ? facingDirection.normalized : facingDirection;
	}
	
	//Set the direction to face towads target
	
	public virtual void MoveTowards (Vector3 position)
	{
		if (animalDamage.noRepeat || cd.isDead)
		{
			return;
		}
		
		var direction = position - t.position;
		direction.y = 0;
		
		Debug.DrawRay (t.position, direction * direction.magnitude, Color.green);
		
		facingDirection = direction;
		
		facingDirection = facingDirection.magnitude > 1 ? facingDirection.normalized : facingDirection;
		
		// With a positive minMovementSpeed the forward speed is scaled by the cosine of the angle
		// to the target: 60 degrees off halves it, and 90 or more gives 0. The scaling compounds
		// unless SetSpeed resets the speed first.
		if (animalMovement.minMovementSpeed > 0)
		{
			var forward = t.TransformDirection (Vector3.forward);
			
			var targetAngle = Vector3.Dot (forward, direction.normalized);
			targetAngle = Mathf.Clamp01 (targetAngle);
			
			cm.movement.maxForwardSpeed = cm.movement.maxForwardSpeed * targetAngle;
		}
		
		var newDirection = Vector3.forward;
		
		newDirection = newDirection.magnitude > 1 ? newDirection.normalized : newDirection;
		
		// A speed scaled below minMovementSpeed stops the animal, so it turns on the spot until it
		// faces close enough.
		if (cm.movement.maxForwardSpeed < animalMovement.minMovementSpeed)
		{
			cm.inputMoveDirection = Vector3.zero;
		}
		else
		{
			cm.inputMoveDirection = t.TransformDirection (newDirection);
		}
	}
	
	//Move backwards, keeping the current facing direction
	
	public virtual void MoveBackwards (Vector3 position)
	{
		if (animalDamage.noRepeat || cd.isDead)
		{
			return;
		}
		
		var newDirection = -Vector3.forward;
		
		newDirection = newDirection.magnitude > 1 ? newDirection.normalized : newDirection;
		
		cm.inputMoveDirection = t.TransformDirection (newDirection);
	}
	
	//Rotate
	
	public virtual void UpdateFacingDirection ()
	{
		if (!cm.canControl || animalDamage.noRepeat || cd.isDead)
		{
			return;
		}
		
		if (facingDirection.sqrMagnitude > 0.01f)
		{
			var controlModifier = !cm.grounded ? animalMovement.maxRotationSpeed * cm.movement.maxAirAcceleration / cm.movement.maxGroundAcceleration : animalMovement.maxRotationSpeed;
			
			var newForward = ConstantSlerp (t.forward, facingDirection, controlModifier * Time.deltaTime);
			// Removes the component along the body's up so the rotation stays about its own up
			// axis, including for an upside-down motor.
			newForward = ProjectOntoPlane(newForward, t.up);
			t.rotation = Quaternion.LookRotation (newForward, t.up);
		}
	}
	
	//Project a vector onto a plane defined by a normal orthogonal to the plane
	
	public virtual Vector3 ProjectOntoPlane (Vector3 v, Vector3 normal)
	{
		return v - Vector3.Project (v, normal);
	}
	
	//Rotate from one direction towards another by at most the given angle
	
	public virtual Vector3 ConstantSlerp (Vector3 from, Vector3 to, float angle)
	{
		float value = Mathf.Min (1, angle / Vector3.Angle (from, to));
		return Vector3.Slerp (from, to, value);
	}
	
	//Pick next waypoint
	
	public virtual AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint)
	{
		var dangerDirection = danger || dangerEnemy == null ? t.TransformDirection (Vector3.forward) : t.position - dangerEnemy.position;
		var desiredWaypoint = currentWaypoint;
		
		var minDistance = 1000000.0f;
		var cos = -10.0f;
		
		for (int i = 0; i < (!danger && dangerEnemy == null ? currentWaypoint.connected.Count : LevelStatus.waypoints.Count); ++i)
		{
			var potentialWaypoint = !danger && dangerEnemy == null ? currentWaypoint.connected [i] : LevelStatus.waypoints [i];
			
			if (potentialWaypoint != null)
			{
				var position = potentialWaypoint.transform.position;
				
				if (potentialWaypoint != currentWaypoint)
				{
					if (danger && position.y <= LevelStatus.underwaterScript.waterLevel)
					{
						continue;
					}
					
					if (danger && dangerEnemy == null)
					{
						var distance = Vector3.Distance (position, t.position);
						
						if (distance < minDistance)
						{
							minDistance = distance;
							desiredWaypoint = potentialWaypoint;
						}
					}
					else
					{
						var directionToNext = Vector3.Normalize (position - t.position);
						
						// The enemy direction is not normalised, but that only scales every dot
						// product alike, so the best choice stays the same.
						var cosDirection = Vector3.Dot (directionToNext, dangerDirection);
						
						if (cosDirection > cos)
						{
							cos = cosDirection;
							desiredWaypoint = potentialWaypoint;
						}
					}
				}
			}
		}
		
		return desiredWaypoint;
	}

	//Find the closest visible target that is not noted as friendly
	
	public virtual GameObject FindClosest ()
	{
		var tagged = new System.Collections.Generic.List<GameObject>();
		
		if (!friendly)
		{
			if (LevelStatus.player != null)
			{
				tagged.Add (LevelStatus.player.playerObject);
			}
			
			foreach (var friend in GameObject.FindGameObjectsWithTag ("Friend"))
			{
				tagged.Add (friend);
			}
		}
		else
		{
			foreach (var enemy in GameObject.FindGameObjectsWithTag ("Enemy"))
			{
				tagged.Add (enemy);
			}
		}
		
		var closest = (GameObject) null;
		var distance = Mathf.Infinity;
		var position = t.position;
		
		for (int i = 0; i < tagged.Count; ++i)
		{
			var difference = tagged [i].transform.position - position;
			var square = difference.sqrMagnitude;
			
			if (square < distance && CanSeeTarget (tagged [i].transform, sightRange))
			{
				closest = tagged [i];
				distance = square;
			}
		}
		
		return closest;
	}
	
	//Check target visibility
	
	public virtual bool CanSeeTarget (Transform target, float distanceToTarget)
	{
		if (target == null || !target.gameObject.activeInHierarchy)
		{
			return false;
		}
		
		if (Vector3.Distance (t.position, target.position) > distanceToTarget)
		{
			return false;
		}
		
		var hit = new RaycastHit ();
		
		if (Physics.Linecast (lookFrom.position, target.position, out hit, lookFromLayerMask.value))
		{
			if (hit.transform == target)
			{
				return true;
			}
		}
		
		return false;
	}
	
	//Send targets to friendly partners, experimental for now
	
	public virtual void Danger ()
	{
		danger = true;
	}
	
	/// <summary>
	/// Tells nearby same-side animals about the current target by sending SetEnemy to the root of
	/// each matching collider within sightRange, skipping this animal's own eye collider.
	/// </summary>
	public virtual void SendEnemy ()
	{		
		var sent = Physics.OverlapSphere (t.position, sightRange, lookFromLayerMask);
		
		foreach (Collider enemy in sent)
		{
			if (enemy.CompareTag (!friendly ? "Enemy" : "Friend") && enemy.transform != lookFrom)
			{
				enemy.transform.root.SendMessage ("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public virtual IEnumerator SetEnemy (Transform enemy)
	{
		//Delay is being used for an extra 1 second to get the total of number of friends and their distances to the current enemy
		
		yield return new WaitForSeconds (1);
		
		// A handed-over enemy is taken only by animals that accept them and have no live target of
		// their own.
		if (receiveEnemies && enemy != null)
		{
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				target = enemy;
				wasReceived = true;
			}
		}
	}
	
	/// <summary>
	/// Same as SetEnemy but always replaces the target, whatever the animal was doing.
	/// </summary>
	public virtual IEnumerator ForceEnemy (Transform enemy)
	{
		//Delay is being used for an extra 1 second to get the total of number of friends and their distances to the current enemy
		
		yield return new WaitForSeconds (1);

		target = enemy;
		wasReceived = true;
	}
	
	//Grid projection
	
	public virtual Vector3 GridProjection (Vector3 target, float gridProjectionDist)
	{
		var hit = new RaycastHit();
		Vector3 result;
		
		if (Physics.Raycast (target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value))
		{
			Debug.DrawRay (target, -Vector3.up * hit.distance, Color.cyan);
			result = hit.point;
		}
		else
		{
			result = target;
		}
		
		return result;
	}
	
	//Play damage animation
	
	public virtual IEnumerator PlayDamageAnim (DamageInfo damageInfo)
	{
		// Skips living animals that are attacking, already reacting or have no impact clips, and
		// dead ones with no death set.
		if (cd == null || cd.hitPoints > 0 && (attack || animalDamage.noRepeat || (animalDamage.impactFront.Length == 0 && animalDamage.impactHeavyFront.Length == 0)) || cd.hitPoints <= 0 && animalDamage.deathFront.Length == 0)
		{
			yield break;
		}
	
		// Heavy damage uses the heavy set when it exists; if only the heavy set exists every hit
		// uses it.
		var heavyImpact = damageInfo.heavyDamage && animalDamage.impactHeavyFront.Length != 0 || (animalDamage.impactFront.Length == 0 && animalDamage.impactHeavyFront.Length != 0);
		
		animalDamage.noRepeat = true;
		busy = true;
		
		StopIdle();
		
		// Reversed and flattened, so the knock-back below pushes the body along the hit direction
		// by impactForce.
		var vectorDir = -damageInfo.direction;
		vectorDir.y = 0;
		vectorDir = vectorDir.normalized;
		
		controller.Move (controller.velocity * Time.deltaTime - vectorDir * animalDamage.impactForce);
		vectorDir = t.InverseTransformDirection (vectorDir);
		
		if (cd.hitPoints <= 0 || animalDamage.stopOnImpact)
		{
			cm.canControl = false;
		}
		
		if (cd.isDead)
		{
			lookFrom.tag = "Flesh";
		}
		
		//Front & back
		
		if (Mathf.Abs (vectorDir.z) >= Mathf.Abs (vectorDir.x))
		{
			if (vectorDir.z > 0)
			{
				if (a == null)
				{
					avatar.SetFloat ("damage", 0.0f);
				}
				
				if (cd.hitPoints > 0)
				{
					animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactFront [Random.Range (0, animalDamage.impactFront.Length)] : animalDamage.impactHeavyFront [Random.Range (0, animalDamage.impactHeavyFront.Length)];
				}
				else if (animalDamage.deathFront.Length != 0)
				{	
					animalDamage.damageAnimation = animalDamage.deathFront [Random.Range (0, animalDamage.deathFront.Length)];
				}
			}
			else
			{
				if (a == null)
				{
					avatar.SetFloat ("damage", 1.0f);
				}
				
				if (cd.hitPoints > 0)
				{
					animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactBack [Random.Range (0, animalDamage.impactBack.Length)] : animalDamage.impactHeavyBack [Random.Range (0, animalDamage.impactHeavyBack.Length)];
				}
				else if (animalDamage.deathFront.Length != 0)
				{	
					animalDamage.damageAnimation = animalDamage.deathBack [Random.Range (0, animalDamage.deathBack.Length)];
				}
			}
		}
		else
		{
			//Left & right
			
			if (vectorDir.x < 0)
			{
				if (a == null)
				{
					avatar.SetFloat ("damage", 2.0f);
				}
				
				if (cd.hitPoints > 0)
				{
					animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactLeft [Random.Range (0, animalDamage.impactLeft.Length)] : animalDamage.impactHeavyLeft [Random.Range (0, animalDamage.impactHeavyLeft.Length)];
				}
				else if (animalDamage.deathFront.Length != 0)
				{	
					animalDamage.damageAnimation = animalDamage.deathLeft [Random.Range (0, animalDamage.deathLeft.Length)];
				}
			}
			else
			{
				if (a == null)
				{
					avatar.SetFloat ("damage", 3.0f);
				}
				
				if (cd.hitPoints > 0)
				{
					animalDamage.damageAnimation = !heavyImpact ? animalDamage.impactRight [Random.Range (0, animalDamage.impactRight.Length)] : animalDamage.impactHeavyRight [Random.Range (0, animalDamage.impactHeavyRight.Length)];
				}
				else if (animalDamage.deathFront.Length != 0)
				{	
					animalDamage.damageAnimation = animalDamage.deathRight [Random.Range (0, animalDamage.deathRight.Length)];
				}
			}
		}
		
		// CharacterDamage is given the death clip length so it can wait for the animation; for a
		// living animal it is 0.
		cd.deathTime = cd.hitPoints <= 0 ? animalDamage.damageAnimation.length : 0;
		
		if (a != null)
		{
			var animationState = a [animalDamage.damageAnimation.name];
			animationState.time = 0;
			animationState.wrapMode = WrapMode.ClampForever;
			
			a.CrossFade (animalDamage.damageAnimation.name, 0.1f);
		}
		else
		{
			if (cd.hitPoints <= 0)
			{
				avatar.SetBool ("death", true);
			}
			else
			{
				avatar.SetTrigger (!heavyImpact ? "medDamageTrigger" : "heavyDamageTrigger");
			}
		}
		
		// Waits the clip length, so the reaction blocks for the whole animation.
		yield return new WaitForSeconds (animalDamage.damageAnimation.length);
		
		// Only a living animal recovers; a dead one stays busy and blocked until IsDead runs on
		// the next enable.
		if (cd.hitPoints > 0)
		{
			if (a != null)
			{
				if (animalNoLocomotion.hasNoLocomotion)
				{
					a.Stop (animalDamage.damageAnimation.name);
				}
				else if (grounded)
				{
					a.CrossFade (locomotionAnim, 0.1f);
				}
			}
			
			if (animalDamage.stopOnImpact)
			{
				cm.canControl = true;
			}
	
			busy = false;
			animalDamage.noRepeat = false;
		}
	}
	
	//Die
	
	public virtual void IsDead ()
	{
		currentWaypoint = transform.position;
		
		playerDetected = false;
		busy = false;
		attack = false;
		danger = false;
		playing = false;
		animalDamage.noRepeat = false;
		
		if (lookFrom.CompareTag ("Flesh"))
		{
			lookFrom.tag = lookFromTag;
		}
		
		// Jumping animals start airborne so the first grounded frame runs the landing branch and
		// syncs the state.
		if (animalJumping.doJumping)
		{
			grounded = false;
		}
		
		StopIdle ();
		
		if (cm != null)
		{
			cm.canControl = true;
		}
		
		if (a != null)
		{
			if (attackAnimation != null)
			{
				a.Stop (attackAnimation.name);
			}
			
			if (animalDamage.damageAnimation != null)
			{
				a.Stop (animalDamage.damageAnimation.name);
			}
			
			if (a != null && !animalNoLocomotion.hasNoLocomotion)
			{
				a.Play (locomotionAnim);
			}
		}
		else if (avatar != null)
		{
			avatar.SetBool ("jump", false);
			avatar.SetBool ("death", false);
		}
	}
}

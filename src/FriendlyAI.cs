using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// An allied soldier or citizen. It works like EnemyAI with the sides swapped: it fights
/// Enemy-tagged targets and never the player or Friend-tagged allies. Between fights it follows
/// the player while it sees him (between minDistanceToPlayer and maxDistanceToPlayer, lost past
/// playerLostDistance) and otherwise patrols its waypoint group. Recruits (isRecruit) keep their
/// formation slot (offsetFromPlayer turned by the player's facing) and take the squad orders sent
/// by the pause menu: CommandMove, CommandReturn, CommandCeaseFire, CommandFireAtWill, Dismiss.
/// Without a weapon (aiAnim.hasWeapon false) it is a citizen or hostage: it never shoots, and
/// follows the player until a SaveCitizen trigger reroutes it.
/// </summary>
[Serializable]
[AddComponentMenu("Shooter Engine/Friend/Friendly AI")]
public class FriendlyAI : MonoBehaviour
{
	public float attackRange = 50.0F;
	public float fleeProbability = 0F;
	public float minFleeTime = 15.0F;
	public float shootRange = 30.0F;
	public float shootDistStep = 5.0F;
	public float shootTimeStep = 5.0F;
	public float shootAngle = 4.0F;
	public float dontComeCloserRange = 5.0F;
	public bool receiveEnemies;
	public bool shootEnemies = true;
	public bool moveTowardsEnemies = true;
	public bool searchForEnemies = true;
	public float moveOnRange = 10.0F;
	public float searchTimeMin = 15.0F;
	public float searchTimeMax = 30.0F;
	public float burstIntervalMin = 0.5F;
	public float burstIntervalMax = 1.0F;
	public float burstTimeMin = 0.05F;
	public float burstTimeMax = 0.3F;
	public float minDistanceToPlayer = 5.0F;
	public float maxDistanceToPlayer = 15.0F;
	public float playerLostDistance = 50.0F;
	public Vector3 offsetFromPlayer = new Vector3(1.5F, 0F, -1.5F);
	public Texture2D avatar;
	public Texture2D deactivatedAvatar;
	public string waypointsGroupName = "Shared";
	public float pickNextWaypointDistance = 2.0F;
	public AudioClip[] detectionSound = new AudioClip[0];
	public float detectionInterval = 10.0F;
	public AudioClip[] playerDetectionSound = new AudioClip[0];
	public AudioClip[] panicSound = new AudioClip[0];
	public float panicInterval = 6.0F;
	public float panicRepathInterval = 1.0F;
	public AudioClip[] beforeShootSound = new AudioClip[0];
	public float beforeShootInterval = 10.0F;
	public AudioClip[] searchSound = new AudioClip[0];
	public float searchInterval = 30.0F;
	public AudioClip[] enemyDeadSound = new AudioClip[0];
	public float enemyDeadInterval = 10.0F;
	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;
	public FriendlyPathType usePathfinding = FriendlyPathType.None;
	public float internalRepathRate = 0.5F;
	[HideInInspector]
	public bool wasDetected;
	[HideInInspector]
	public bool danger;
	[HideInInspector]
	public bool playerDetected;
	[HideInInspector]
	public bool playerDetection;
	[HideInInspector]
	public bool isRecruit;
	[HideInInspector]
	public bool commandMove;
	[HideInInspector]
	public bool commandMoveReached;
	[HideInInspector]
	public bool commandCease;
	[HideInInspector]
	public bool idle;
	[NonSerialized]
	public AIAnimation aiAnim;
	Transform t;
	Transform target;
	float currDistance;
	HeadLookController headLookControl;
	AIWeapons aiWeapons;
	AimWeapons[] aimWeapons = new AimWeapons[0];
	AimOffscreen aimOffscreen;
	NavMeshAgent agent;
	AudioSource au;
	Transform dangerEnemy;
	AutoWayPoint curWayPoint;
	Vector3 currentWaypoint;
	Vector3 initialPosition;
	Vector3 commandPosition;
	float patrolPauseTime = 10.0F;
	float intuitiveSearchTime = 4.0F;
	float internalRepathTimer = -1.0F;
	float detectionTimer = -1.0F;
	float panicTimer = -1.0F;
	float panicRepathTimer = -1.0F;
	float shootTimer = -1.0F;
	float beforeShootTimer = -1.0F;
	float searchTimer = -1.0F;
	float enemyDeadTimer = -1.0F;
	float randomValue = 0.5F;
	bool wasReceived;
	bool reached;
	bool returning;
	bool playing;
	bool started;
	string lookFromTag = "Friend";
	float vol = 1.0F;
	
	public virtual void Awake ()
	{
		// Looked up here, not in Start: RecruitFriend and SaveCitizen read aiAnim.hasWeapon as soon
		// as the player meets this character.
		t = transform;
		aiAnim = (AIAnimation) GetComponent(typeof(AIAnimation));
		headLookControl = (HeadLookController) GetComponent(typeof(HeadLookController));
		aiWeapons = (AIWeapons) GetComponent(typeof(AIWeapons));
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		aimOffscreen = (AimOffscreen) GetComponentInChildren(typeof(AimOffscreen));
		agent = (NavMeshAgent) GetComponent(typeof(NavMeshAgent));
		au = GetComponent<AudioSource>();
	}
	
	public virtual void Start ()
	{
		initialPosition = t.position;
		
		// The agent only plans paths; movement and turning are left to the animation component,
		// which follows steeringTarget.
		if (agent != null)
		{
			agent.updatePosition = false;
			agent.updateRotation = false;
		}
		
		if (lookFrom == null)
		{
			lookFrom = t;
		}
		
		lookFromTag = lookFrom.CompareTag("Flesh")? "Friend": lookFrom.tag;
		
		if (au != null)
		{
			vol = au.volume;
		}
		
		started = true;
	}
	
	public virtual void OnEnable ()
	{
		currentWaypoint = transform.position;
		currDistance = shootRange;
		danger = false;
		playing = false;
		idle = false;
		
		// The eye point is retagged "Flesh" on death in PlayDamageAnim; re-enabling restores its
		// tag so enemies target it again.
		if (lookFrom != null && lookFrom.CompareTag("Flesh"))
		{
			lookFrom.tag = lookFromTag;
		}
		
		StartCoroutine(FindPlayer());
	}
	
	public virtual void OnDisable ()
	{
		StopAllCoroutines();
		wasDetected = false;
		idle = false;
	}
	
	public virtual IEnumerator FindPlayer ()
	{
		// One frame passes so every Start on this character (AIAnimation fills in its
		// CharacterDamage there) has run before the first order is given.
		yield return null;
		
		while (!started || aiAnim == null)
		{
			yield return null;
		}
		
		if (aimWeapons.GetLength(0) != 0)
		{
			foreach (AimWeapons weapon in aimWeapons)
			{
				weapon.on = false;
			}
		}
		
		StartCoroutine(Patrol());
	}
	
	public virtual void Update ()
	{
		if (aiAnim == null)
		{
			return;
		}
		
		// Any alert state or an order on its way cuts short the animation's waiting behaviour.
		aiAnim.stopWaiting = danger || wasDetected || wasReceived || returning || (commandMove && !commandMoveReached);
		
		if (usePathfinding == FriendlyPathType.AStar)
		{
			Debug.DrawLine(t.position, currentWaypoint, Color.blue);
		}
	}
	
	// ---------------------------------------------------------------- squad orders
	
	/// <summary>
	/// Go to the given point and hold it, shooting at enemies in range from there.
	/// </summary>
	public virtual void CommandMove (Vector3 position)
	{
		commandPosition = position;
		commandMove = true;
		commandMoveReached = false;
		returning = false;
		reached = false;
		idle = false;
	}
	
	/// <summary>
	/// Leave any held position and go back to the formation slot next to the player.
	/// </summary>
	public virtual void CommandReturn ()
	{
		commandMove = false;
		commandMoveReached = false;
		returning = true;
		reached = false;
		idle = false;
		// The way back is known even when the player is out of sight.
		playerDetected = true;
	}
	
	public virtual void CommandCeaseFire ()
	{
		commandCease = true;
	}
	
	public virtual void CommandFireAtWill ()
	{
		commandCease = false;
	}
	
	/// <summary>
	/// Leaves the squad: all orders are dropped and the character goes back to its waypoints. The
	/// caller sets the follow distances back to the recruit distance.
	/// </summary>
	public virtual void Dismiss ()
	{
		isRecruit = false;
		commandMove = false;
		commandMoveReached = false;
		commandCease = false;
		returning = false;
		reached = false;
		idle = false;
		playerDetected = false;
		NextWaypoint();
	}
	
	public virtual Vector3 SlotPosition ()
	{
		Transform player = LevelStatus.player.playerTransform;
		// The offset turns with the player's facing only (yaw), so the slot stays on the ground.
		return player.position + Quaternion.Euler(0, player.eulerAngles.y, 0) * offsetFromPlayer;
	}
	
	public virtual bool WillFight ()
	{
		return aiAnim.hasWeapon && shootEnemies && !commandCease;
	}
	
	// ---------------------------------------------------------------- movement
	
	public virtual void FindPath (Vector3 destination)
	{
		if (!enabled)
		{
			return;
		}
		
		if (usePathfinding == FriendlyPathType.Internal && agent != null && agent.enabled)
		{
			if (Time.time > internalRepathTimer)
			{
				agent.destination = destination;
				// Repath timers are jittered by ±25% throughout so friends spawned together do not
				// all act on the same frame.
				internalRepathTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * internalRepathRate;
			}
			
			MoveTowards(agent.steeringTarget);
		}
		else if (usePathfinding == FriendlyPathType.AStar)
		{
			SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
			// In A* mode currentWaypoint is filled in by the CurrentWaypoint message.
			MoveTowards(currentWaypoint);
		}
		else
		{
			MoveTowards(destination);
		}
	}
	
	public virtual void CurrentWaypoint (Vector3 position)
	{
		currentWaypoint = position;
	}
	
	public virtual void NextWaypoint ()
	{
		if (t == null)
		{
			t = transform;
		}
		
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		
		if (curWayPoint != null)
		{
			curWayPoint = PickNextWaypoint(curWayPoint);
		}
	}
	
	// ---------------------------------------------------------------- behaviour
	
	public virtual IEnumerator Patrol ()
	{
		Coroutine crt;
		
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		
		while (true)
		{
			// A lost or inactive target ends both detection and any alert relayed from allies.
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				wasDetected = false;
				wasReceived = false;
			}
			
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			if (danger)
			{
				crt = StartCoroutine("StopAttack");
				yield return crt;
			}
			else if (isRecruit && commandMove)
			{
				crt = StartCoroutine("HoldPosition");
				yield return crt;
			}
			else if (aiAnim.hasWeapon && (CanSeeTarget(target, attackRange) || wasReceived))
			{
				wasDetected = true;
				
				// Each time the friend sees a target or gets an alert, a flee roll is made;
				// fleeProbability is clamped to 0..1, so 0 never flees and 1 always does.
				if (UnityEngine.Random.value <= Mathf.Clamp01(fleeProbability))
				{
					crt = StartCoroutine("StopAttack");
					yield return crt;
				}
				else
				{
					if (Time.time > detectionTimer)
					{
						if (detectionSound.GetLength(0) != 0)
						{
							StartCoroutine(MaySpeak(detectionSound, 0.3F));
						}
						
						detectionTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * detectionInterval;
						// Nearby friends are alerted at the detection rate, voice line or not.
						SendEnemy();
					}
					
					if (shootEnemies && !commandCease)
					{
						crt = StartCoroutine("AttackEnemy");
						yield return crt;
					}
					else
					{
						// Not allowed to shoot: a relayed enemy is not kept, so following goes on.
						wasReceived = false;
					}
				}
			}
			else if (!aiAnim.hasWeapon)
			{
				// A citizen only watches out: seeing an enemy counts as a fight, and the flee roll is
				// made once when the enemy comes into view.
				bool seen = CanSeeTarget(target, attackRange);
				
				if (seen && !wasDetected && UnityEngine.Random.value <= Mathf.Clamp01(fleeProbability))
				{
					wasDetected = true;
					dangerEnemy = target;
					crt = StartCoroutine("StopAttack");
					yield return crt;
				}
				
				wasDetected = seen;
			}
			
			// Follow the player while he is seen within playerLostDistance (or was seen and is not
			// lost yet). A held position or a relayed enemy comes first.
			if (!danger && !(isRecruit && commandMove) && !wasReceived && LevelStatus.player != null && LevelStatus.player.playerObject != null && LevelStatus.player.playerObject.activeInHierarchy)
			{
				if (playerDetected || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance))
				{
					playerDetected = true;
					crt = StartCoroutine("GoTogether");
					yield return crt;
				}
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			
			Vector3 destination = new Vector3();
			
			if (curWayPoint == null)
			{
				destination = initialPosition;
			}
			else
			{
				destination = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;
			}
			
			// Arriving within pickNextWaypointDistance moves on to the next waypoint and pauses
			// for about its pauseTime. With no waypoints the friend returns to its start position
			// and idles there.
			if (Vector3.Distance(destination, t.position) < pickNextWaypointDistance)
			{
				if (curWayPoint != null)
				{
					curWayPoint = PickNextWaypoint(curWayPoint);
				}
				
				crt = StartCoroutine("Idle");
				yield return crt;
			}
			else
			{
				aiAnim.SetSpeed(aiAnim.aiMovement.walkSpeed);
				FindPath(destination);
			}
			
			yield return null;
		}
	}
	
	public virtual IEnumerator Idle ()
	{
		wasDetected = false;
		idle = true;
		
		float timeout = UnityEngine.Random.Range(0.75F, 1.25F) * patrolPauseTime;
		
		while (timeout > 0)
		{
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			if (danger || wasReceived || (isRecruit && commandMove) || (aiAnim.hasWeapon && CanSeeTarget(target, attackRange)))
			{
				break;
			}
			
			if (LevelStatus.player != null && (playerDetected || CanSeeTarget(LevelStatus.player.playerTransform, playerLostDistance)))
			{
				break;
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			aiAnim.SetSpeed(0);
			timeout -= Time.deltaTime;
			
			yield return null;
		}
		
		idle = false;
	}
	
	/// <summary>
	/// Follows the player: a recruit heads for its formation slot, any other friend for the player
	/// himself. Once within minDistanceToPlayer it stands until the player is farther than
	/// maxDistanceToPlayer; past playerLostDistance the player is lost.
	/// </summary>
	public virtual IEnumerator GoTogether ()
	{
		Coroutine crt;
		reached = false;
		
		while (true)
		{
			if (LevelStatus.player == null || LevelStatus.player.playerObject == null || !LevelStatus.player.playerObject.activeInHierarchy || danger)
			{
				playerDetected = false;
				returning = false;
				break;
			}
			
			if (isRecruit && commandMove)
			{
				break;
			}
			
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			// A visible enemy (when allowed to fight) or a relayed one ends following, so Patrol can
			// switch to attacking. Seen while not fighting, it still counts as a fight.
			bool seen = CanSeeTarget(target, attackRange);
			
			if ((WillFight() && seen) || wasReceived)
			{
				break;
			}
			
			wasDetected = seen;
			
			Transform player = LevelStatus.player.playerTransform;
			float distance = Vector3.Distance(t.position, player.position);
			
			if (distance > playerLostDistance)
			{
				playerDetected = false;
				returning = false;
				break;
			}
			
			SetHeadLookEffect(player, 0, idle? 0: 1, 3);
			
			// Walk when the player is close, run otherwise.
			float speed = distance <= (minDistanceToPlayer + maxDistanceToPlayer) * 0.5F? aiAnim.aiMovement.walkSpeed: aiAnim.aiMovement.runSpeed;
			
			if (returning || CanSeeTarget(player, playerLostDistance))
			{
				Vector3 destination = player.root.position;
				bool move;
				
				if (isRecruit)
				{
					destination = SlotPosition();
					Vector3 toSlot = destination - t.position;
					toSlot.y = 0;
					float slotDistance = toSlot.magnitude;
					
					if (returning)
					{
						// Ordered back: goes all the way to the slot, running when far.
						if (slotDistance < pickNextWaypointDistance)
						{
							returning = false;
							reached = true;
						}
						else if (slotDistance > maxDistanceToPlayer)
						{
							speed = aiAnim.aiMovement.runSpeed;
						}
					}
					else if (!reached && (distance < minDistanceToPlayer || slotDistance < pickNextWaypointDistance))
					{
						reached = true;
						Greet();
					}
					else if (reached && distance > maxDistanceToPlayer)
					{
						reached = false;
					}
					
					move = returning || !reached;
				}
				else
				{
					if (distance < minDistanceToPlayer)
					{
						reached = true;
						Greet();
					}
					
					// Hysteresis: once the player has been reached, the friend stays put until the
					// player is beyond maxDistanceToPlayer, so it does not stutter at the minimum.
					move = reached? distance > maxDistanceToPlayer: distance > minDistanceToPlayer;
					
					if (distance > maxDistanceToPlayer)
					{
						reached = false;
					}
				}
				
				if (move)
				{
					idle = false;
					aiAnim.SetSpeed(speed);
					FindPath(destination);
				}
				else
				{
					idle = true;
					aiAnim.SetSpeed(0);
				}
			}
			else
			{
				idle = false;
				crt = StartCoroutine("SearchPlayer");
				yield return crt;
				reached = false;
			}
			
			yield return null;
		}
		
		idle = false;
	}
	
	public virtual void Greet ()
	{
		if (playerDetectionSound.GetLength(0) != 0 && !playerDetection)
		{
			// The greeting is muted during a fight but still counts as said.
			if (!LevelStatus.fight)
			{
				StartCoroutine(MaySpeak(playerDetectionSound, 0.3F));
			}
			
			playerDetection = true;
		}
	}
	
	/// <summary>
	/// Runs on towards the player's position while he is out of sight, for 60 to 120 s.
	/// </summary>
	public virtual IEnumerator SearchPlayer ()
	{
		float timeout = UnityEngine.Random.Range(60.0F, 120.0F);
		
		while (timeout > 0)
		{
			if (LevelStatus.player == null || LevelStatus.player.playerObject == null || !LevelStatus.player.playerObject.activeInHierarchy || danger || (isRecruit && commandMove))
			{
				break;
			}
			
			Transform player = LevelStatus.player.playerTransform;
			
			if (CanSeeTarget(player, playerLostDistance) || Vector3.Distance(t.position, player.position) > playerLostDistance)
			{
				break;
			}
			
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			if (WillFight() && CanSeeTarget(target, attackRange))
			{
				break;
			}
			
			SetHeadLookEffect(player, 0, 0, 3);
			aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
			FindPath(isRecruit? SlotPosition(): player.root.position);
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	/// <summary>
	/// A recruit ordered to a point goes there and holds it. From there it shoots at enemies in
	/// shootRange (unless ordered to cease fire) without chasing them; pushed away from the point,
	/// it walks back.
	/// </summary>
	public virtual IEnumerator HoldPosition ()
	{
		Coroutine crt;
		idle = false;
		
		while (isRecruit && commandMove)
		{
			if (danger)
			{
				break;
			}
			
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			Vector3 toPoint = commandPosition - t.position;
			toPoint.y = 0;
			float distance = toPoint.magnitude;
			
			if (commandMoveReached && WillFight() && CanSeeTarget(target, shootRange) && !aiAnim.busy)
			{
				wasDetected = true;
				idle = false;
				
				Vector3 targetDir = target.position - t.position;
				targetDir.y = 0;
				float angle = Vector3.Angle(targetDir, t.TransformDirection(Vector3.forward));
				
				RotateTowards(target.position);
				
				if (angle < shootAngle)
				{
					crt = StartCoroutine("Shoot");
					yield return crt;
					StopAim();
				}
			}
			else
			{
				if (aiAnim.aim)
				{
					StopAim();
				}
				
				if (target == null || !CanSeeTarget(target, attackRange))
				{
					wasDetected = false;
				}
				
				if (commandMoveReached && distance > pickNextWaypointDistance * 2)
				{
					commandMoveReached = false;
				}
				else if (!commandMoveReached && distance < pickNextWaypointDistance)
				{
					commandMoveReached = true;
				}
				
				if (commandMoveReached)
				{
					idle = true;
					aiAnim.SetSpeed(0);
					SetHeadLookEffect(target, 0, 0, 3);
				}
				else
				{
					idle = false;
					aiAnim.SetSpeed(distance > pickNextWaypointDistance * 4? aiAnim.aiMovement.runSpeed: aiAnim.aiMovement.walkSpeed);
					FindPath(commandPosition);
					SetHeadLookEffect(target, 0, 0, 3);
				}
			}
			
			yield return null;
		}
		
		idle = false;
	}
	
	public virtual IEnumerator StopAttack ()
	{
		dangerEnemy = target;
		
		if (curWayPoint == null)
		{
			curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		}
		
		// Without any waypoint there is nowhere to flee to.
		if (curWayPoint == null)
		{
			danger = false;
			dangerEnemy = null;
			yield break;
		}
		
		curWayPoint = PickNextWaypoint(curWayPoint);
		float fleeUntil = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * minFleeTime;
		
		while (true)
		{
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			if (aiAnim.cd != null && !aiAnim.cd.underWater && panicSound.GetLength(0) != 0 && Time.time > panicTimer && !playing)
			{
				StartCoroutine(MaySpeak(panicSound, 0.3F));
				panicTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * panicInterval;
			}
			
			// Fleeing lasts at least minFleeTime scaled by 0.75 to 1.25; while the target is still
			// visible and danger is clear, the deadline is pushed out again.
			if (Time.time > fleeUntil)
			{
				if (CanSeeTarget(target, attackRange) && !danger)
				{
					fleeUntil = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * minFleeTime;
				}
				else
				{
					danger = false;
					wasDetected = false;
					wasReceived = false;
					dangerEnemy = null;
					
					curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
					
					if (curWayPoint != null)
					{
						curWayPoint = PickNextWaypoint(curWayPoint);
					}
					
					break;
				}
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			
			if (Time.time > panicRepathTimer || (!danger && dangerEnemy != target) || (curWayPoint != null && Vector3.Distance(curWayPoint.transform.position, t.position) < pickNextWaypointDistance))
			{
				dangerEnemy = target;
				
				if (curWayPoint != null)
				{
					curWayPoint = PickNextWaypoint(curWayPoint);
				}
				
				panicRepathTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * panicRepathInterval;
			}
			
			if (curWayPoint != null)
			{
				aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
				FindPath(curWayPoint.transform.position);
			}
			
			yield return null;
		}
	}
	
	public virtual IEnumerator AttackEnemy ()
	{
		if (target == null)
		{
			yield break;
		}
		
		Vector3 targetPosition = target.root.position;
		Coroutine crt;
		
		while (true)
		{
			StopAim();
			
			if (danger || commandCease || (isRecruit && commandMove))
			{
				break;
			}
			else if (target == null || !target.gameObject.activeInHierarchy || target.CompareTag("Flesh"))
			{
				if (enemyDeadSound.GetLength(0) != 0 && Time.time > enemyDeadTimer)
				{
					StartCoroutine(MaySpeak(enemyDeadSound, 0.3F));
					enemyDeadTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * enemyDeadInterval;
				}
				
				wasReceived = false;
				break;
			}
			
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			float distance = Vector3.Distance(t.position, target.position);
			
			if (distance <= attackRange || wasReceived)
			{
				if (CanSeeTarget(target, attackRange))
				{
					wasDetected = true;
					
					targetPosition = target.root.position;
					Vector3 forward = t.TransformDirection(Vector3.forward);
					Vector3 targetDir = targetPosition - t.position;
					targetDir.y = 0;
					float angle = Vector3.Angle(targetDir, forward);
					
					if (distance < moveOnRange)
					{
						// A target inside moveOnRange turns chasing and searching on, as for
						// enemies.
						if (!moveTowardsEnemies || !searchForEnemies)
						{
							moveTowardsEnemies = true;
							searchForEnemies = true;
						}
					}
					
					if (distance > shootRange)
					{
						currDistance = shootRange;
					}
					
					// Under 2 m the friend first steps back for half a second instead of shooting.
					if (distance < 2.0F)
					{
						aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
						crt = StartCoroutine("MoveBackwards");
						yield return crt;
					}
					else if (distance < shootRange && (distance <= dontComeCloserRange || Mathf.Abs(distance - currDistance) > shootDistStep || Time.time > shootTimer))
					{
						if (beforeShootSound.GetLength(0) != 0 && Time.time > beforeShootTimer)
						{
							StartCoroutine(MaySpeak(beforeShootSound, 0.1F));
							beforeShootTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * beforeShootInterval;
						}
						
						RotateTowards(targetPosition);
						
						if (angle < shootAngle && !aiAnim.busy)
						{
							crt = StartCoroutine("Shoot");
							yield return crt;
							SendEnemy();
							currDistance = distance <= dontComeCloserRange? dontComeCloserRange: distance;
							shootTimer = distance <= dontComeCloserRange? Time.time: Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * shootTimeStep;
						}
					}
					else if (moveTowardsEnemies && distance > dontComeCloserRange)
					{
						aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
						FindPath(targetPosition);
					}
					else if (!moveTowardsEnemies)
					{
						break;
					}
					else
					{
						aiAnim.SetSpeed(0);
					}
				}
				else
				{
					currDistance = shootRange;
					wasReceived = false;
					
					if (searchForEnemies)
					{
						crt = StartCoroutine("SearchEnemy", targetPosition);
						yield return crt;
					}
					
					if (!CanSeeTarget(target, attackRange))
					{
						break;
					}
				}
			}
			else
			{
				break;
			}
			
			yield return null;
		}
	}
	
	public virtual IEnumerator SearchEnemy (Vector3 position)
	{
		float searchingFor = UnityEngine.Random.Range(searchTimeMin, searchTimeMax);
		// For the first seconds of the search the destination keeps following the target's real
		// position; after that the friend heads for the last position it copied.
		float intuitiveSearchUntil = searchingFor - UnityEngine.Random.Range(0.8F, 1.25F) * intuitiveSearchTime;
		
		while (searchingFor > 0)
		{
			if (target == null || !target.gameObject.activeInHierarchy || danger || commandCease || (isRecruit && commandMove))
			{
				break;
			}
			
			GameObject closest = FindClosest();
			
			if (closest != null)
			{
				target = closest.transform;
			}
			
			if (CanSeeTarget(target, attackRange))
			{
				break;
			}
			
			// A recruit does not search so far that it loses the player.
			if (isRecruit && LevelStatus.player != null && Vector3.Distance(t.position, LevelStatus.player.playerTransform.position) > playerLostDistance)
			{
				break;
			}
			
			if (searchingFor > intuitiveSearchUntil)
			{
				position = target.root.position;
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			
			if (searchSound.GetLength(0) != 0 && Time.time > searchTimer)
			{
				StartCoroutine(MaySpeak(searchSound, 0.5F));
				searchTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * searchInterval;
			}
			
			aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
			FindPath(position);
			searchingFor -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	public virtual IEnumerator Shoot ()
	{
		if (aiAnim.busy || !aiAnim.hasWeapon || target == null)
		{
			yield break;
		}
		
		GameObject closest = FindClosest();
		
		if (closest != null)
		{
			target = closest.transform;
		}
		
		aiAnim.aim = true;
		
		if (aimWeapons.GetLength(0) != 0)
		{
			foreach (AimWeapons aW in aimWeapons)
			{
				aW.customTargetSettings.customTarget = target;
				aW.on = true;
			}
		}
		
		if (aimOffscreen != null)
		{
			aimOffscreen.target = target;
		}
		
		if (aiAnim.a != null)
		{
			aiAnim.a.CrossFade("aiming" + aiAnim.weaponIndex, 0.1F);
		}
		
		// Aim-settle phase: the friend turns toward the target before any shot.
		float timeout = UnityEngine.Random.Range(burstIntervalMin, burstIntervalMax);
		
		while (timeout > 0)
		{
			if (target == null || !target.gameObject.activeInHierarchy || aiAnim.busy || commandCease)
			{
				yield break;
			}
			
			SetHeadLookEffect(target, 1, 0, 3);
			RotateTowards(target.position);
			timeout -= Time.deltaTime;
			yield return null;
		}
		
		// Rolled once per burst so every frame of one burst makes the same blocked-shot decision.
		randomValue = UnityEngine.Random.value;
		
		// Fire phase: "Fire" is broadcast every frame of the burst.
		timeout = UnityEngine.Random.Range(burstTimeMin, burstTimeMax);
		
		while (timeout > 0)
		{
			if (!CanSeeAimed() || commandCease)
			{
				if (aiAnim.a != null)
				{
					aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);
				}
				
				yield break;
			}
			
			UniversalGun gun = CurrentGun();
			
			if (aiAnim.a != null && gun != null)
			{
				if (gun.shoot)
				{
					aiAnim.a.CrossFade("shoot" + aiAnim.weaponIndex, 0);
				}
				else
				{
					aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);
				}
			}
			
			SetHeadLookEffect(target, 1, 0, 3);
			RotateTowards(target.position);
			BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
			timeout -= Time.deltaTime;
			yield return null;
		}
		
		if (aiAnim.a != null)
		{
			aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);
		}
	}
	
	public virtual UniversalGun CurrentGun ()
	{
		if (aiWeapons == null || aiWeapons.universalWeapons == null || aiWeapons.weaponIndex < 0 || aiWeapons.weaponIndex >= aiWeapons.universalWeapons.Length)
		{
			return null;
		}
		
		return aiWeapons.universalWeapons[aiWeapons.weaponIndex];
	}
	
	public virtual bool IsAlly (Transform other)
	{
		if (other == null)
		{
			return false;
		}
		
		if (other.root == t.root || other.CompareTag("Friend") || other.CompareTag("Player"))
		{
			return true;
		}
		
		return LevelStatus.player != null && LevelStatus.player.playerTransform != null && other.root == LevelStatus.player.playerTransform.root;
	}
	
	public virtual bool CanSeeAimed ()
	{
		if (target == null || !target.gameObject.activeInHierarchy || aiAnim.busy)
		{
			return false;
		}
		
		UniversalGun gun = CurrentGun();
		
		if (gun != null)
		{
			RaycastHit hit = new RaycastHit();
			Transform shootFrom = gun.transform;
			Vector3 direction = target.position - shootFrom.position;
			
			// A linecast from the eyes and then a ray from the gun are both checked; the player or
			// another friend on either line stops the burst so allies are not shot.
			if (Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value))
			{
				if (hit.transform != lookFrom && IsAlly(hit.transform) && hit.transform.root != t.root)
				{
					return false;
				}
				else if (hit.transform != target && randomValue < 0.5F)
				{
					return true;
				}
			}
			
			if (Physics.Raycast(shootFrom.position, direction, out hit, attackRange, lookFromLayerMask.value))
			{
				if (IsAlly(hit.transform) && hit.transform.root != t.root)
				{
					return false;
				}
				else if (hit.transform != target && randomValue < 0.5F)
				{
					return true;
				}
			}
		}
		
		return true;
	}
	
	public virtual void StopAim ()
	{
		aiAnim.aim = false;
		
		if (aimWeapons.GetLength(0) != 0)
		{
			foreach (AimWeapons weapon in aimWeapons)
			{
				weapon.on = false;
			}
		}
		
		SetHeadLookEffect(target, 0, 1, 3);
		
		if (aiAnim.a != null)
		{
			aiAnim.a.Stop("aiming" + aiAnim.weaponIndex);
		}
	}
	
	public virtual IEnumerator MoveBackwards ()
	{
		Vector3 direction = new Vector3();
		float timeout = 0.5F;
		
		while (timeout > 0)
		{
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				break;
			}
			
			direction = target.position - t.position;
			direction.y = 0;
			
			aiAnim.RotateTowards(direction);
			aiAnim.MoveBackwards(direction);
			
			timeout -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	// ---------------------------------------------------------------- sight and targets
	
	public virtual bool CanSeeTarget (Transform target, float distanceToTarget)
	{
		// Distance is measured from this friend's root position, not from lookFrom.
		if (target == null || !target.gameObject.activeInHierarchy || (Vector3.Distance(t.position, target.position) > distanceToTarget))
		{
			return false;
		}
		
		RaycastHit hit = new RaycastHit();
		// Seen only when the first thing the line from lookFrom hits is the target's own transform.
		return (Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && (hit.transform == target));
	}
	
	/// <summary>
	/// The closest Enemy-tagged object in attack range and in sight, or null.
	/// </summary>
	public virtual GameObject FindClosest ()
	{
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		GameObject result = null;
		float maxDistance = Mathf.Infinity;
		Vector3 position = t.position;
		
		for (int i = 0; i < enemies.Length; i++)
		{
			if (enemies[i].transform.root == t.root)
			{
				continue;
			}
			
			float distance = (enemies[i].transform.position - position).sqrMagnitude;
			
			if (distance < maxDistance && CanSeeTarget(enemies[i].transform, attackRange))
			{
				result = enemies[i];
				maxDistance = distance;
			}
		}
		
		return result;
	}
	
	public virtual void Danger ()
	{
		danger = true;
	}
	
	public virtual void SendEnemy ()
	{
		if (target == null)
		{
			return;
		}
		
		Collider[] objectsInRange = Physics.OverlapSphere(t.position, attackRange, (int) lookFromLayerMask);
		
		foreach (Collider col in objectsInRange)
		{
			// Skips this friend's own eye collider; other friends get the message on their root
			// after a 1 s delay in SetEnemy.
			if (col.CompareTag("Friend") && col.transform != lookFrom && col.transform.root != t.root)
			{
				col.transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public virtual IEnumerator SetEnemy (Transform enemy)
	{
		yield return new WaitForSeconds(1.0F);
		
		// A relayed target is only taken when this friend has no live target of its own and
		// receiveEnemies is set; ForceEnemy skips both checks.
		if (receiveEnemies && enemy != null && !IsAlly(enemy) && aiAnim.hasWeapon)
		{
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				target = enemy;
				wasReceived = true;
			}
		}
	}
	
	public virtual IEnumerator ForceEnemy (Transform enemy)
	{
		yield return new WaitForSeconds(1.0F);
		
		// Respawners and triggers force their target on everyone they spawned; a friend never
		// takes the player or an ally as its enemy.
		if (enemy != null && !IsAlly(enemy) && aiAnim.hasWeapon)
		{
			target = enemy;
			wasReceived = true;
		}
	}
	
	public virtual void SetHeadLookEffect (Transform targetTransform, float aimed, float notAimed, float speed)
	{
		if (headLookControl == null)
		{
			return;
		}
		
		if (aiAnim.cd != null && aiAnim.cd.isDead && !aiAnim.cd.isRagdoll)
		{
			aimed = 0;
			notAimed = 0;
		}
		
		headLookControl.targetTransform = targetTransform;
		
		for (int i = 0; i < headLookControl.segments.Length; i++)
		{
			headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming? aimed: notAimed, Time.deltaTime * speed);
		}
	}
	
	public virtual void RotateTowards (Vector3 position)
	{
		aiAnim.SetSpeed(0);
		Vector3 direction = position - t.position;
		direction.y = 0;
		aiAnim.RotateTowards(direction);
	}
	
	public virtual void MoveTowards (Vector3 position)
	{
		Vector3 direction = position - t.position;
		direction.y = 0;
		aiAnim.MoveTowards(direction);
	}
	
	public virtual AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint)
	{
		if (currentWaypoint == null)
		{
			return null;
		}
		
		// Outside danger with a remembered attacker, "forward" points away from that attacker;
		// otherwise it is the facing direction.
		Vector3 forward = danger || dangerEnemy == null? t.TransformDirection(Vector3.forward): t.position - dangerEnemy.position;
		AutoWayPoint outThis = currentWaypoint;
		float minDistance = 1000000;
		float maxDot = -10;
		bool wide = danger || dangerEnemy != null;
		int count = wide? LevelStatus.waypoints.Count: currentWaypoint.connected.Count;
		
		for (int i = 0; i < count; i++)
		{
			AutoWayPoint waypoint = wide? LevelStatus.waypoints[i]: currentWaypoint.connected[i];
			
			if (waypoint == null || waypoint == currentWaypoint)
			{
				continue;
			}
			
			Vector3 waypointPosition = waypoint.transform.position;
			
			if (danger && LevelStatus.underwaterScript != null && waypointPosition.y <= LevelStatus.underwaterScript.waterLevel)
			{
				// Underwater waypoints are skipped while in danger
			}
			else if (danger && dangerEnemy == null)
			{
				float distance = Vector3.Distance(waypointPosition, t.position);
				
				if (distance < minDistance)
				{
					minDistance = distance;
					outThis = waypoint;
				}
			}
			else
			{
				Vector3 normalized_direction = Vector3.Normalize(waypointPosition - t.position);
				float dot = Vector3.Dot(normalized_direction, forward);
				
				if (dot > maxDot)
				{
					maxDot = dot;
					outThis = waypoint;
				}
			}
		}
		
		return outThis;
	}
	
	// ---------------------------------------------------------------- voice, damage
	
	public virtual IEnumerator MaySpeak (AudioClip[] sound, float delay)
	{
		if (sound == null || sound.GetLength(0) == 0 || au == null)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(delay);
		
		// A line is dropped rather than queued if another is already playing or the friend has
		// died during the delay.
		if (!playing && (aiAnim == null || aiAnim.cd == null || !aiAnim.cd.isDead))
		{
			AudioClip clip = sound[UnityEngine.Random.Range(0, sound.GetLength(0))];
			
			if (clip == null)
			{
				yield break;
			}
			
			playing = true;
			au.clip = clip;
			au.volume = vol;
			au.Play();
			yield return new WaitForSeconds(clip.length);
			playing = false;
		}
	}
	
	public virtual void PlayDamageAnim (DamageInfo damageInfo)
	{
		if (aiAnim != null && aiAnim.cd != null && aiAnim.cd.isDead)
		{
			lookFrom.tag = "Flesh";
			idle = false;
		}
	}
	
	/// <summary>
	/// Sent by CharacterDamage when a killed friend comes back: it is alive and calm again.
	/// </summary>
	public virtual void IsDead ()
	{
		danger = false;
		wasDetected = false;
		wasReceived = false;
		playing = false;
		currentWaypoint = transform.position;
		
		if (lookFrom != null && lookFrom.CompareTag("Flesh"))
		{
			lookFrom.tag = lookFromTag;
		}
	}
	
	public virtual void Main () {}
}

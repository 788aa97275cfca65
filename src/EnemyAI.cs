/*
 * Runs an enemy character's behaviour as Unity coroutines that hand control to one another. Patrol
 * loops forever and yields on StopAttack (flee), AttackPlayer or Idle; AttackPlayer in turn yields
 * on Shoot, MoveBackwards or SearchPlayer. Each loop picks a target again through FindClosest and
 * checks line of sight with linecasts from lookFrom. Movement goes through FindPath, which picks a
 * route by usePathfinding and passes a flattened direction to the AIAnimation component. The flags
 * danger, wasDetected and wasReceived are shared by the coroutines and are set from outside
 * through Danger, SetEnemy and ForceEnemy; OnEnable starts the chain again and OnDisable stops
 * every coroutine.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System.Collections;
using System.Collections.Generic;

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Enemy AI")]
public class EnemyAI : MonoBehaviour
{
	/// <summary>
	/// Farthest distance at which CanSeeTarget succeeds; also the radius SendEnemy uses to alert
	/// allies and the length of the weapon raycast in CanSeeAimed.
	/// </summary>
	public float attackRange = 50.0F;
	/// <summary>
	/// Clamped to 0..1 and compared with Random.value each time Patrol spots a target; if the roll
	/// passes, the enemy flees through StopAttack instead of attacking.
	/// </summary>
	public float fleeProbability = 0F;
	/// <summary>
	/// Base flee time, scaled by a random 0.75–1.25 factor; 15 gives between 11.25 and 18.75
	/// seconds before StopAttack checks again whether it may stop fleeing.
	/// </summary>
	public float minFleeTime = 15.0F;
	public float shootRange = 30.0F;
	/// <summary>
	/// AttackPlayer starts a new burst once the distance has changed by more than this since the
	/// last burst, or once the shootTimer set from shootTimeStep has expired.
	/// </summary>
	public float shootDistStep = 5.0F;
	public float shootTimeStep = 5.0F;
	/// <summary>
	/// Largest horizontal angle, in degrees, between facing and the target at which Shoot may
	/// start.
	/// </summary>
	public float shootAngle = 4.0F;
	/// <summary>
	/// At or below this distance the enemy stops chasing, and the next burst follows at once
	/// without waiting for shootTimer.
	/// </summary>
	public float dontComeCloserRange = 5.0F;
	public bool receiveEnemies;
	public bool shootEnemies = true;
	public bool moveTowardsEnemies = true;
	public bool searchForEnemies = true;
	/// <summary>
	/// A visible target closer than this switches moveTowardsEnemies and searchForEnemies back on,
	/// even if they were turned off.
	/// </summary>
	public float moveOnRange = 10.0F;
	public float searchTimeMin = 15.0F;
	public float searchTimeMax = 30.0F;
	/// <summary>
	/// Shoot aims for a random time in the burstInterval range before firing, then fires every
	/// frame for a random time in the burstTime range.
	/// </summary>
	public float burstIntervalMin = 0.5F;
	public float burstIntervalMax = 1.0F;
	public float burstTimeMin = 0.05F;
	public float burstTimeMax = 0.3F;
	public string waypointsGroupName = "Shared";
	public float pickNextWaypointDistance = 2.0F;
	/// <summary>
	/// Each clip array has an interval; after a clip plays, the next one waits that interval times
	/// a random 0.75–1.25 factor, and an empty array stays silent.
	/// </summary>
	public AudioClip[] detectionSound;
	public float detectionInterval = 10.0F;
	public AudioClip[] panicSound;
	public float panicInterval = 6.0F;
	public float panicRepathInterval = 1.0F;
	public AudioClip[] beforeShootSound;
	public float beforeShootInterval = 10.0F;
	public AudioClip[] searchSound;
	public float searchInterval = 30.0F;
	public AudioClip[] playerDeadSound;
	public float playerDeadInterval = 10.0F;
	public Transform lookFrom;
	/// <summary>
	/// -1 sets every bit, so sight checks hit all layers unless the inspector narrows the mask.
	/// </summary>
	public LayerMask lookFromLayerMask = -1;
	public LayerMask gridProjectionMask;
	public EnemyPathType usePathfinding = EnemyPathType.None;
	public float internalRepathRate = 0.5F;
	[HideInInspector]
	public bool wasDetected;
	[HideInInspector]
	public bool danger;
	/// <summary>
	/// Transform cached in Start, so it is null until Start has run.
	/// </summary>
	Transform t;
	Transform target;
	/// <summary>
	/// Distance at which the last burst was fired. It is reset to shootRange when the target is out
	/// of shoot range or lost.
	/// </summary>
	float currDistance;
	AIAnimation aiAnim;
	HeadLookController headLookControl;
	AIWeapons aiWeapons;
	AimWeapons[] aimWeapons;
	AimOffscreen aimOffscreen;
	NavMeshAgent agent;
	Transform dangerEnemy;
	AutoWayPoint curWayPoint;
	/// <summary>
	/// Steering point for AStar mode; it changes only when CurrentWaypoint is called.
	/// </summary>
	Vector3 currentWaypoint;
	Vector3 initialPosition;
	/// <summary>
	/// Base time Idle waits at a waypoint, replaced by each waypoint's pauseTime as Patrol reaches
	/// it.
	/// </summary>
	float patrolPauseTime = 10.0F;
	float intuitiveSearchTime = 4.0F;
	/// <summary>
	/// Timers start at -1 so that the first "Time.time &gt; timer" check passes at once.
	/// </summary>
	float internalRepathTimer = -1.0F;
	float detectionTimer = -1.0F;
	float panicTimer = -1.0F;
	float panicRepathTimer = -1.0F;
	float shootTimer = -1.0F;
	float beforeShootTimer = -1.0F;
	float searchTimer = -1.0F;
	float playerDeadTimer = -1.0F;
	/// <summary>
	/// Rolled once per burst in Shoot; below 0.5 it lets CanSeeAimed allow fire when the eye line
	/// hits something that is neither the target nor an Enemy.
	/// </summary>
	float randomValue = 0.5F;
	bool wasReceived;
	/// <summary>
	/// Set while MaySpeak plays a clip, so only one voice line plays at a time.
	/// </summary>
	bool playing;
	/// <summary>
	/// Saved in Start so OnEnable can restore lookFrom's tag after PlayDamageAnim has changed it to
	/// "Flesh".
	/// </summary>
	string lookFromTag = "Enemy";
	float vol;
	
	public virtual void Start ()
	{
		t = transform;
		initialPosition = t.position;
		aiAnim = (AIAnimation) GetComponent(typeof(AIAnimation));
		headLookControl = (HeadLookController) GetComponent(typeof(HeadLookController));
		aiWeapons = (AIWeapons) GetComponent(typeof(AIWeapons));
		aimWeapons = GetComponentsInChildren<AimWeapons>(true);
		aimOffscreen = (AimOffscreen) GetComponentInChildren(typeof(AimOffscreen));
		agent = (NavMeshAgent) GetComponent(typeof(NavMeshAgent));
		
		if (agent != null)
		{
			// The agent only plans the path; aiAnim moves and turns the body, using
			// agent.steeringTarget in FindPath.
			agent.updatePosition = false;
			agent.updateRotation = false;
		}
		
		// lookFrom and an AudioSource on this object are required; both are read here without a
		// null check.
		lookFromTag = lookFrom.tag;
		vol = GetComponent<AudioSource>().volume;
	}
	
	public virtual void OnEnable ()
	{
		// Unity calls OnEnable before the first Start, so on the first enable the cached fields
		// are still unset when FindPlayer begins.
		currentWaypoint = transform.position;
		currDistance = shootRange;
		danger = false;
		playing = false;
		
		// A body tagged "Flesh" at death gets its saved tag back, so other enemies count it as an
		// ally again after it is reused.
		if (lookFrom.CompareTag("Flesh"))
		{
			lookFrom.tag = lookFromTag;
		}
		
		StartCoroutine(FindPlayer());
	}
	
	public virtual void OnDisable ()
	{
		// This also ends any nested Shoot, Idle or search coroutine, so OnEnable can start cleanly
		// with a single new Patrol.
		StopAllCoroutines();
		wasDetected = false;
	}
	
	public virtual IEnumerator FindPlayer ()
	{
		// On the first enable Start has not yet cached aiAnim; yielding once defers the rest by a
		// frame, and by then Start has run.
		if (aiAnim == null)
		{
			yield return aiAnim != null;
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
		// Any alert state tells the animation component to stop waiting.
		aiAnim.stopWaiting = danger || wasDetected || wasReceived;
		
		if (usePathfinding == EnemyPathType.AStar)
		{
			Debug.DrawLine(t.position, currentWaypoint, Color.blue);
		}
	}
	
	public virtual void FindPath (Vector3 destination)
	{
		// Calls made while the component is disabled do not move the character.
		if (!enabled)
		{
			return;
		}
		
		if (usePathfinding == EnemyPathType.Internal)
		{
			// Destinations are sent to the agent only once per repath interval; 0.5 gives a random
			// gap of 0.375–0.625 seconds, while steering still updates every frame.
			if (Time.time > internalRepathTimer)
			{
				agent.destination = destination;
				internalRepathTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * internalRepathRate;
			}
			
			int i = 0;
			Vector3[] corners = agent.path.corners;
			
			for (int l = corners.Length; i < l; i++)
			{
				Debug.DrawRay(corners[i], Vector3.up * 2, Color.yellow);
			}
			
			MoveTowards(agent.steeringTarget);
		}
		else if (usePathfinding == EnemyPathType.AStar)
		{
			// Asks any component on this GameObject with a TargetPosition method for a route;
			// movement then follows currentWaypoint, which only CurrentWaypoint updates.
			SendMessage("TargetPosition", destination, SendMessageOptions.DontRequireReceiver);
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
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		
		if (curWayPoint != null)
		{
			curWayPoint = PickNextWaypoint(curWayPoint);
		}
	}
	
	public virtual IEnumerator Patrol ()
	{
		Coroutine crt;
		
		curWayPoint = LevelStatus.FindClosest(t.position, waypointsGroupName);
		
		while (true)
		{
			// A target that is gone or inactive clears both alert flags, so a stale detection does
			// not restart an attack.
			if (target == null || !target.gameObject.activeInHierarchy)
			{
				wasDetected = false;
				wasReceived = false;
			}
			
			if (FindClosest() != null)
			{
				target = FindClosest().transform;
			}
			
			// Checked before sight, so a danger signal always makes the enemy flee, even while a
			// target is visible.
			if (danger)
			{
				crt = StartCoroutine("StopAttack");
				yield return crt;
			}
			else if (CanSeeTarget(target, attackRange) || wasReceived)
			{
				wasDetected = true;
				
				if (UnityEngine.Random.value <= Mathf.Clamp01(fleeProbability))
				{
					crt = StartCoroutine("StopAttack");
					yield return crt;
				}
				else
				{
					// Allies are alerted through SendEnemy only here, so an enemy with no
					// detection clips never alerts others from Patrol.
					if (detectionSound.GetLength(0) != 0)
					{
						if (Time.time > detectionTimer)
						{
							StartCoroutine(MaySpeak(detectionSound, 0.3F));
							detectionTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * detectionInterval;
							SendEnemy();
						}
					}
					
					if (shootEnemies)
					{
						crt = StartCoroutine("AttackPlayer");
						yield return crt;
					}
				}
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			
			Vector3 destination = new Vector3();
			
			// With no waypoint in the group, the enemy walks back to where it was first placed.
			if (curWayPoint == null)
			{
				destination = initialPosition;
			}
			else
			{
				destination = curWayPoint.transform.position;
				patrolPauseTime = curWayPoint.pauseTime;
			}
			
			// On arrival the next waypoint is chosen before Idle runs, so walking resumes toward
			// the new waypoint afterwards.
			if (Vector3.Distance(destination, t.position) < pickNextWaypointDistance)
			{
				if (curWayPoint != null)
				{
					curWayPoint = PickNextWaypoint(curWayPoint);
				}
				
				crt = StartCoroutine("Idle");
				yield return crt;
			}
			
			aiAnim.SetSpeed(aiAnim.aiMovement.walkSpeed);
			FindPath(destination);
			
			// Patrol moves one frame per pass and never ends, so disabling the component is the
			// only way to stop it.
			yield return null;
		}
	}
	
	public virtual IEnumerator Idle ()
	{
		wasDetected = false;
		
		// pauseTime 10 gives an idle of 7.5 to 12.5 seconds, cut short as soon as danger, a
		// received enemy or a visible target appears.
		float timeout = UnityEngine.Random.Range(0.75F, 1.25F) * patrolPauseTime;
		
		while (timeout > 0)
		{
			if (FindClosest() != null)
			{
				target = FindClosest().transform;
			}
			
			if (danger || wasReceived || CanSeeTarget(target, attackRange))
			{
				break;
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			aiAnim.SetSpeed(0);
			timeout -= Time.deltaTime;
			
			yield return null;
		}
		
		yield break;
	}
	
	/// <summary>
	/// Flees along waypoints, preferring ones away from the remembered threat, and exits only after
	/// the flee time has passed while the target is not visible or danger is set.
	/// </summary>
	public virtual IEnumerator StopAttack ()
	{
		dangerEnemy = target;
		// dangerEnemy is set first, so PickNextWaypoint searches every level waypoint, not only
		// the connected ones.
		curWayPoint = PickNextWaypoint(curWayPoint);
		float fleeUntil = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * minFleeTime;
		
		while (true)
		{
			if (FindClosest() != null)
			{
				target = FindClosest().transform;
			}
			
			if (!aiAnim.cd.underWater)
			{
				if (panicSound.GetLength(0) != 0)
				{
					if (Time.time > panicTimer && !playing)
					{
						StartCoroutine(MaySpeak(panicSound, 0.3F));
						panicTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * panicInterval;
					}
				}
			}
			
			if (Time.time > fleeUntil)
			{
				// A target still in view without a danger signal keeps the enemy fleeing for
				// another random flee period.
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
			
			// A new flee waypoint is chosen when the repath timer expires, when the closest target
			// changes outside danger, or when the current waypoint is reached.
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
	
	/// <summary>
	/// The first collider on the linecast from lookFrom must be the target's own transform;
	/// anything on the mask in between blocks sight, including the target's child colliders.
	/// </summary>
	public virtual bool CanSeeTarget (Transform target, float distanceToTarget)
	{
		if (target == null || !target.gameObject.activeInHierarchy || (Vector3.Distance(t.position, target.position) > distanceToTarget))
		{
			return false;
		}
		
		RaycastHit hit = new RaycastHit();
		return (Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && (hit.transform == target));
	}
	
	/// <summary>
	/// Returns false only when the target is lost, the animation is busy, or an Enemy-tagged
	/// collider is hit first by the eye linecast or the weapon raycast. If the eye line hits some
	/// other object and randomValue is below 0.5, it returns true without the weapon check.
	/// </summary>
	public virtual bool CanSeeAimed ()
	{
		if (target == null || !target.gameObject.activeInHierarchy || aiAnim.busy)
		{
			return false;
		}
		
		// With no weapon in the current slot, both ray checks are skipped and firing is always
		// allowed.
		if (aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null)
		{
			RaycastHit hit = new RaycastHit();
			Transform shootFrom = aiWeapons.universalWeapons[aiWeapons.weaponIndex].transform;
			Vector3 direction = target.position - shootFrom.position;
			
			if (Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value))
			{
				if (hit.transform.CompareTag("Enemy"))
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
				if (hit.transform.CompareTag("Enemy"))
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
	
	public virtual void Danger ()
	{
		danger = true;
	}
	
	public virtual void SendEnemy ()
	{
		// Every Enemy-tagged collider within attackRange, except this enemy's own lookFrom, gets
		// SetEnemy sent to its root object with the current target.
		Collider[] objectsInRange = Physics.OverlapSphere(t.position, attackRange, (int) lookFromLayerMask);
		
		foreach (Collider col in objectsInRange)
		{
			if (col.CompareTag("Enemy") && col.transform != lookFrom)
			{
				col.transform.root.SendMessage("SetEnemy", target, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Waits a second, then takes the sent enemy only if receiveEnemies is on and this enemy has no
	/// live target; ForceEnemy below does the same regardless of either.
	/// </summary>
	public virtual IEnumerator SetEnemy (Transform enemy)
	{
		yield return new WaitForSeconds(1.0F);
		
		if (receiveEnemies && enemy != null)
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
		
		target = enemy;
		wasReceived = true;
	}
	
	public virtual IEnumerator Shoot ()
	{
		if (aiAnim.busy)
		{
			yield break;
		}
		
		if (FindClosest() != null)
		{
			target = FindClosest().transform;
		}
		
		// Phase one: aim at the target for a random burstInterval while turning in place. It is
		// cut short if the target disappears or the animation becomes busy.
		aiAnim.aim = true;
		
		if (aimWeapons.GetLength(0) != 0)
		{
			foreach (AimWeapons weapon in aimWeapons)
			{
				weapon.customTargetSettings.customTarget = target;
				weapon.on = true;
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
		
		float timeout = UnityEngine.Random.Range(burstIntervalMin, burstIntervalMax);
		
		while (timeout > 0)
		{
			if (target == null || !target.gameObject.activeInHierarchy || aiAnim.busy)
			{
				yield break;
			}
			
			SetHeadLookEffect(target, 1, 0, 3);
			RotateTowards(target.position);
			timeout -= Time.deltaTime;
			yield return null;
		}
		
		// Phase two: for burstTime, send Fire to this object and its children every frame. The
		// burst stops early once CanSeeAimed fails.
		randomValue = UnityEngine.Random.value;
		
		timeout = UnityEngine.Random.Range(burstTimeMin, burstTimeMax);
		
		while (timeout > 0)
		{
			if (!CanSeeAimed())
			{
				if (aiAnim.a != null)
				{
					aiAnim.a.Stop("shoot" + aiAnim.weaponIndex);
				}
				
				yield break;
			}
			
			if (aiAnim.a != null && aiWeapons.universalWeapons[aiWeapons.weaponIndex] != null)
			{
				if (aiWeapons.universalWeapons[aiWeapons.weaponIndex].shoot)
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
	
	/// <summary>
	/// Called at the top of each AttackPlayer pass, so aiming lasts only while Shoot runs and is
	/// relaxed between bursts.
	/// </summary>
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
	
	public virtual IEnumerator Reloading (float reloadTime)
	{
		yield return new WaitForSeconds(reloadTime);
	}
	
	public virtual IEnumerator AttackPlayer ()
	{
		// Reads target at once; Patrol starts this only after seeing a target or receiving one
		// through SetEnemy, which rejects null.
		Vector3 targetPosition = target.root.position;
		Coroutine crt;
		
		while (true)
		{
			StopAim();
			
			if (danger)
			{
				break;
			}
			else if (target == null || !target.gameObject.activeInHierarchy)
			{
				if (playerDeadSound.GetLength(0) != 0)
				{
					if (Time.time > playerDeadTimer)
					{
						StartCoroutine(MaySpeak(playerDeadSound, 0.3F));
						playerDeadTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * playerDeadInterval;
					}
				}
				
				break;
			}
			
			if (FindClosest() != null)
			{
				target = FindClosest().transform;
			}
			
			float distance = Vector3.Distance(t.position, target.position);
			
			// A received enemy keeps the attack going even beyond attackRange, but only while
			// CanSeeTarget, which still checks attackRange, succeeds.
			if (distance <= attackRange || wasReceived)
			{
				if (CanSeeTarget(target, attackRange))
				{
					wasDetected = true;
					
					targetPosition = target.root.position;
					Vector3 forward = t.TransformDirection(Vector3.forward);
					Vector3 targetDir = targetPosition - t.position;
					// y is zeroed so the aiming angle ignores height differences.
					targetDir.y = 0;
					float angle = Vector3.Angle(targetDir, forward);
					
					if (distance < moveOnRange)
					{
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
					
					// Under 2 units the enemy backs off for half a second instead of shooting.
					if (distance < 2.0F)
					{
						aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
						crt = StartCoroutine("MoveBackwards");
						yield return crt;
					}
					else if (distance < shootRange && (distance <= dontComeCloserRange || Mathf.Abs(distance - currDistance) > shootDistStep || Time.time > shootTimer))
					{
						if (beforeShootSound.GetLength(0) != 0)
						{
							if (Time.time > beforeShootTimer)
							{
								StartCoroutine(MaySpeak(beforeShootSound, 0.1F));
								beforeShootTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * beforeShootInterval;
							}
						}
						
						RotateTowards(targetPosition);
						
						// While the angle is still too wide, only the turn runs this frame; the
						// burst starts on a later pass once facing is within shootAngle.
						if (angle < shootAngle && !aiAnim.busy)
						{
							crt = StartCoroutine("Shoot");
							yield return crt;
							SendEnemy();
							// At close range the timer is set to now, so the next pass may fire
							// again at once.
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
				}
				else
				{
					currDistance = shootRange;
					wasReceived = false;
					
					if (searchForEnemies)
					{
						crt = StartCoroutine("SearchPlayer", targetPosition);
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
	
	public virtual IEnumerator SearchPlayer (Vector3 position)
	{
		float searchingFor = UnityEngine.Random.Range(searchTimeMin, searchTimeMax);
		// Example: searching 20 s with intuitiveSearchTime 4 makes the cutoff 15–16.8 s; for the
		// first 3.2–5 s the enemy follows the target's real position, then it keeps running to the
		// last one.
		float intuitiveSearchUntil = searchingFor - UnityEngine.Random.Range(0.8F, 1.25F) * intuitiveSearchTime;
		
		while (searchingFor > 0)
		{
			if (target == null || !target.gameObject.activeInHierarchy || danger)
			{
				break;
			}
			
			if (FindClosest() != null)
			{
				target = FindClosest().transform;
			}
			
			if (CanSeeTarget(target, attackRange))
			{
				break;
			}
			
			if (searchingFor > intuitiveSearchUntil)
			{
				position = target.root.position;
			}
			
			SetHeadLookEffect(target, 0, 0, 3);
			
			if (searchSound.GetLength(0) != 0)
			{
				if (Time.time > searchTimer)
				{
					StartCoroutine(MaySpeak(searchSound, 0.5F));
					searchTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * searchInterval;
				}
			}
			
			aiAnim.SetSpeed(aiAnim.aiMovement.runSpeed);
			FindPath(position);
			searchingFor -= Time.deltaTime;
			
			yield return null;
		}
	}
	
	public virtual void SetHeadLookEffect (Transform targetTransform, float aimed, float notAimed, float speed)
	{
		if (headLookControl == null)
		{
			return;
		}
		
		if (aiAnim.cd.isDead && !aiAnim.cd.isRagdoll)
		{
			aimed = 0;
			notAimed = 0;
		}
		
		headLookControl.targetTransform = targetTransform;
		
		for (int i = 0; i < headLookControl.segments.Length; i++)
		{
			// Each head-look segment moves toward the aimed or not-aimed weight by its
			// useForAiming flag, eased by deltaTime × speed, so weights change over several
			// frames.
			headLookControl.segments[i].effect = Mathf.Lerp(headLookControl.segments[i].effect, headLookControl.segments[i].useForAiming? aimed: notAimed, Time.deltaTime * speed);
		}
	}
	
	/// <summary>
	/// Zeroing the speed first makes this a turn in place; callers that also move set the speed
	/// again afterwards.
	/// </summary>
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
	
	public virtual IEnumerator MoveBackwards ()
	{
		Vector3 direction = new Vector3();
		// Backs away for a fixed half second while still facing the target.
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
		
		yield break;
	}
	
	/// <summary>
	/// Four cases: calm picks the connected waypoint most straight ahead; fleeing outside danger
	/// picks from all waypoints the one most away from dangerEnemy; danger with no threat picks the
	/// nearest dry waypoint; danger with a threat picks the dry waypoint most ahead. If none
	/// qualifies, currentWaypoint is returned.
	/// </summary>
	public virtual AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint)
	{
		Vector3 forward = danger || dangerEnemy == null? t.TransformDirection(Vector3.forward): t.position - dangerEnemy.position;
		AutoWayPoint outThis = currentWaypoint;
		float minDistance = 1000000;
		float maxDot = -10;
		int i = 0;
		
		// In the calm case the connected list is read, so currentWaypoint must not be null then.
		while (i < (!danger && dangerEnemy == null? currentWaypoint.connected.Count: LevelStatus.waypoints.Count))
		{
			AutoWayPoint waypoint = !danger && dangerEnemy == null? currentWaypoint.connected[i]: LevelStatus.waypoints[i];
			
			if (waypoint != null)
			{
				Vector3 waypointPosition = waypoint.transform.position;
				
				if (waypoint != currentWaypoint)
				{
					if (danger && waypointPosition.y <= LevelStatus.underwaterScript.waterLevel)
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
						// The away vector is not normalized, so dot values scale with the distance
						// to the threat, while the ranking between waypoints stays the same.
						Vector3 normalized_direction = Vector3.Normalize(waypointPosition - t.position);
						float dot = Vector3.Dot(normalized_direction, forward);
						
						if (dot > maxDot)
						{
							maxDot = dot;
							outThis = waypoint;
						}
					}
				}
			}
			
			i++;
		}
		
		return outThis;
	}
	
	/// <summary>
	/// Candidates are the player object and every "Friend"-tagged object. The nearest one that
	/// CanSeeTarget accepts is returned, or null if none; squared distances are compared, which
	/// keeps the same order without a square root.
	/// </summary>
	public virtual GameObject FindClosest ()
	{
		List<GameObject> objectsWithTargetTag = new List<GameObject>();
		
		if (LevelStatus.player != null)
		{
			objectsWithTargetTag.Add(LevelStatus.player.playerObject);
		}
		
		GameObject[] targetObjectsTag = GameObject.FindGameObjectsWithTag("Friend");
		
		foreach (GameObject friend in targetObjectsTag)
		{
			objectsWithTargetTag.Add(friend);
		}
		
		GameObject result = null;
		float maxDistance = Mathf.Infinity;
		Vector3 position = t.position;
		
		for (int i = 0; i < objectsWithTargetTag.Count; i++)
		{
			Vector3 diff = objectsWithTargetTag[i].transform.position - position;
			float distance = diff.sqrMagnitude;
			
			if (distance < maxDistance && CanSeeTarget(objectsWithTargetTag[i].transform, attackRange))
			{
				result = objectsWithTargetTag[i];
				maxDistance = distance;
			}
		}
		
		return result;
	}
	
	/// <summary>
	/// After the delay, plays one random clip unless a clip is already playing or the character is
	/// dead; such requests are dropped, not queued. playing stays set for the clip's length.
	/// </summary>
	public virtual IEnumerator MaySpeak (AudioClip[] sound, float delay)
	{
		if (sound.GetLength(0) == 0)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(delay);
		
		if (!playing && !aiAnim.cd.isDead)
		{
			playing = true;
			GetComponent<AudioSource>().clip = sound[UnityEngine.Random.Range(0, sound.GetLength(0))];
			GetComponent<AudioSource>().volume = vol;
			GetComponent<AudioSource>().Play();
			yield return new WaitForSeconds(GetComponent<AudioSource>().clip.length);
			playing = false;
		}
		
		yield break;
	}
	
	/// <summary>
	/// Drops a point straight down onto the first gridProjectionMask surface within
	/// gridProjectionDist, returning the point unchanged if nothing is hit.
	/// </summary>
	public virtual Vector3 GridProjection (Vector3 target, float gridProjectionDist)
	{
		RaycastHit hit = new RaycastHit();
		
		if (Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value))
		{
			Debug.DrawRay(target, -Vector3.up * hit.distance, Color.cyan);
			return hit.point;
		}
		
		return target;
	}
	
	public virtual void PlayDamageAnim (DamageInfo damageInfo)
	{
		// On death lookFrom is retagged "Flesh", so the Enemy-tag checks in CanSeeAimed and
		// SendEnemy stop treating the body as an ally; OnEnable restores the tag.
		if (aiAnim.cd.isDead)
		{
			lookFrom.tag = "Flesh";
		}
	}
	
	public virtual void Main () {}
}

/*
 * Spawns groups of enemy or friendly prefabs near this object when the player comes within range,
 * and keeps them active only while they are near the camera. Start checks the prefab set and fixes
 * the side in the sign of counter, then RunAgain schedules CheckEnemies at a fixed interval.
 * CheckEnemies hides, shows, destroys and prunes objects already spawned, re-arms the group, and
 * starts Respawn coroutines that each spawn at most one object at a chosen point. The static
 * LevelStatus counters for bosses, enemies and friends are shared with the rest of the game; they
 * rise on spawn, show and AddEnemy, and fall on hide, RemoveEnemy and OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Enemy Mass Respawn")]
public class EnemyMassRespawn : MonoBehaviour
{
	/// <summary>
	/// Selects the game condition CheckEnemies requires before it starts a Respawn; foundItemNumber
	/// is read only for ItemFound, and timeFrom and timeTo only for SpecificTime.
	/// </summary>
	public SpawnIf		respawnType					= SpawnIf.AllCases;
	public int			foundItemNumber 			= 1;
	/// <summary>
	/// Sky time window for SpecificTime; when timeFrom is not below timeTo the window wraps past
	/// midnight, so 20 to 6 is open at 22 and at 3.
	/// </summary>
	public float		timeFrom;
	public float		timeTo 						= 1.0f;
	/// <summary>
	/// With oneTimeRespawn off, a finished group re-arms once the player leaves spawnRange; with it
	/// on, only oneTimeEveryDay re-arms it, on a new sky day or, for SpecificTime, on leaving the
	/// time window.
	/// </summary>
	public bool			oneTimeRespawn 				= true;
	public bool			oneTimeEveryDay 			= true;
	public bool			checkPlayerOnStart;
	public bool			doNotSpawnIfBossAlive;
	/// <summary>
	/// Street traffic mode hides objects behind the camera at enableMinRange instead of
	/// disableRange, and never spawns at points behind the camera.
	/// </summary>
	public bool			streetTrafficMode;
	/// <summary>
	/// onStartProbability is clamped and rolled once per RunAgain; inRangeProbability is rolled
	/// once per arming of the group.
	/// </summary>
	public float		onStartProbability 			= 1.0f;
	public float		inRangeProbability 			= 1.0f;
	/// <summary>
	/// spawnRange is measured from this object to the player, and minSpawnRange from a normal point
	/// to the player; disableRange and enableMinRange are measured to the camera, and
	/// invisibleMinRange is the minimum used instead for points behind the camera.
	/// </summary>
	public float		spawnRange 					= 50.0f;
	public float		minSpawnRange 				= 2.0f;
	public float		disableRange 				= 200.0f;
	public float		enableMinRange 				= 50.0f;
	public float		invisibleMinRange 			= 5.0f;
	public float		updateInterval 				= 1.0f;
	public string		gizmoName;

	/// <summary>
	/// Auto inspects the prefabs' damage scripts to find the side; Enemy and Friend set the side
	/// directly.
	/// </summary>
	public Recognition	prefabRecognition			= Recognition.Auto;
	public RandomMassEnemy				[]	randomEnemy	= new RandomMassEnemy[1];

// Enemy Stats
	public int			aiZone;
	public bool			disableInCaves;
	public bool			disablePathfinding;
	/// <summary>
	/// Each set flag below makes SetParams copy its paired value; a value whose flag is clear
	/// leaves the prefab's own setting.
	/// </summary>
	public bool			selectEnemyWeapon 			= true;
	public int			weaponIndex;
	public bool			setSightRange;
	public float		sightRange 					= 40.0f;
	public bool			setAttackRange;
	public float		attackRange					= 50.0f;
	public bool			setFlee;
	public float		fleeProbability 			= 0.1f;
	public bool			setRetreat;
	public float		retreatProbability 			= 0.2f;
	public bool			setShootRange;
	public float		shootRange 					= 30.0f;
	public bool			setCloserRange;
	public float		dontComeCloserRange 		= 5.0f;
	public bool			setBurstIntervalMin;
	public float		burstIntervalMin 			= 0.5f;
	public bool			setBurstIntervalMax;
	public float		burstIntervalMax 			= 1.0f;
	public bool			setBurstTimeMin;
	public float		burstTimeMin 				= 0.05f;
	public bool			setBurstTimeMax;
	public float		burstTimeMax 				= 0.3f;
	public bool			setMinDistToPlayer;
	public float		minDistanceToPlayer 		= 3.0f;
	public bool			setMaxDistToPlayer;
	public float		maxDistanceToPlayer 		= 6.0f;
	public bool			setPlayerLostDist;
	public float		playerLostDistance 			= 50.0f;
	public bool			setWaypointDistance;
	public float		pickNextWaypointDistance 	= 1.0f;
	public bool			setShoot;
	public bool			shootEnemies				= true;
	public bool			setMove;
	public bool			moveTowardsEnemies 			= true;
	public bool			setSearch;
	public bool			searchForEnemies 			= true;

	// Group Stats
	[HideInInspector]
	public int			numberOfEnemies;
	[HideInInspector]
	public int			respawnedEnemies;
	[HideInInspector]
	public bool			wasOutside					= true;
	[HideInInspector]
	public List <GameObject>	arr 				= new List <GameObject>();

	[HideInInspector]
	public Transform	currEnemy;

	/// <summary>
	/// Cached transform that stays null until Start succeeds, so OnEnable and RestartRespawn use it
	/// to tell whether setup has run.
	/// </summary>
	private Transform	t;
	/// <summary>
	/// allow lets the in-range roll run once per arming; probability keeps that roll's result.
	/// </summary>
	private bool		allow						= true;
	private bool		probability;
	/// <summary>
	/// doRespawn is false while a Respawn waits out its rate delay, and respawnDelay is true during
	/// the first-spawn delay; either one makes later Respawn coroutines exit, so only one spawns at
	/// a time.
	/// </summary>
	private bool		doRespawn					= true;
	/// <summary>
	/// Stays true unless respawnType is SpecificTime, so in other modes the destroy step in
	/// CheckEnemies never runs.
	/// </summary>
	private bool		timeToRespawn				= true;
	private bool		respawnDelay;
	/// <summary>
	/// Sky day of the last group end or re-arm, compared with the current day for oneTimeEveryDay.
	/// </summary>
	private int			day							= 1;
	/// <summary>
	/// The sign gives the side: positive for enemies, negative for friends, zero for prefabs
	/// without damage scripts, which never touch the LevelStatus enemy or friend counters.
	/// </summary>
	private int			counter;
	private int			enemyIndex;
	/// <summary>
	/// Waypoint group drawn for each spawn; SetParams reads it, so it must be set before that call.
	/// </summary>
	private int			waypointsGroupIndex;

	void OnEnable()
	{
		// t is null before the first Start, so only a re-enable restarts the checks here; Start
		// starts them the first time.
		if (t != null)
		{
			RunAgain();
		}
	}

	void Start()
	{
		// With no groups there is nothing to spawn, so the component turns itself off.
		if (randomEnemy.Length == 0)
		{
			Debug.LogError("Enemy Prefab was not assigned!", transform);
			enabled = false;
		}
		else
		{
			if (prefabRecognition == Recognition.Auto)
			{
				// arrayCount counts assigned prefabs and totalCount those with CharacterDamage or
				// DamageReceiver; counter gains 1 for each enemy or boss and loses 1 for each
				// other prefab, with CharacterDamage checked before DamageReceiver.
				int arrayCount = 0;
				int totalCount = 0;
				for (int k = 0; k < randomEnemy.Length; k++)
				{
					if (randomEnemy[k].enemyPrefab.Length != 0)
					{
						for (int j = 0; j < randomEnemy[k].enemyPrefab.Length; j++)
						{
							if (randomEnemy[k].enemyPrefab[j] != null)
							{
								arrayCount++;
								CharacterDamage cd = randomEnemy[k].enemyPrefab[j].GetComponent<CharacterDamage>();
								DamageReceiver dr = randomEnemy[k].enemyPrefab[j].GetComponent<DamageReceiver>();
								if (cd != null)
								{
									totalCount++;
									if (cd.isEnemy || cd.isBoss)
									{
										counter++;
									}
									else
									{
										counter--;
									}
								}
								else if (dr != null)
								{
									totalCount++;
									if (dr.isEnemy || dr.isBoss)
									{
										counter++;
									}
									else
									{
										counter--;
									}
								}
							}
							else
							{
								// An unassigned slot, or a group with an empty prefab array,
								// disables the component.
								Debug.LogError("Enemy Prefab was not assigned!", transform);
								enabled = false;
								return;
							}
						}
					}
					else
					{
						Debug.LogError("Enemy Prefab was not assigned!", transform);
						enabled = false;
						return;
					}
				}
				// Accepts only sets that are all enemies, all friends, or all without damage
				// scripts. Three enemy prefabs give counter 3, equal to arrayCount, and pass; two
				// enemies and one friend give counter 1 against arrayCount 3, and one enemy with
				// one friend gives counter 0 with totalCount 2, so both fail.
				if ((counter == 0 && totalCount != 0) || (counter != 0 && Mathf.Abs(counter) != arrayCount))
				{
					Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
					enabled = false;
					return;
				}
			}
			else if (prefabRecognition == Recognition.Enemy)
			{
				// Only the sign of counter is read later; the group count just makes it positive
				// or negative.
				counter = randomEnemy.Length;
			}
			else if (prefabRecognition == Recognition.Friend)
			{
				counter = -randomEnemy.Length;
			}

			t = transform;

			// Keeps the show distance below the hide distance; disableRange 200 with
			// enableMinRange 250 makes enableMinRange 150.
			if (enableMinRange >= disableRange)
			{
				enableMinRange = disableRange * 0.75f;
			}

			// Chooses a group and its size before the first check, so Respawn has enemyIndex and
			// numberOfEnemies ready.
			SetRandom();

			RunAgain();
		}
	}

	void RunAgain()
	{
		// Start respawn with probability based on Start Probability variable
		if (Random.value <= Mathf.Clamp01(onStartProbability))
		{
			// if player's camera in range, start respawn with probable delay
			if (checkPlayerOnStart)
			{
				// One check runs at once, so the group can begin without waiting for the first
				// repeat.
				CheckEnemies();
			}

			// The first repeated call lands at a random time within the interval, which spreads
			// the checks of several spawners; later calls come every updateInterval.
			float updateDelay = Random.Range(0, updateInterval);
			InvokeRepeating("CheckEnemies", updateDelay, updateInterval);
		}
	}

	void SetRandom()
	{
		// Integer Random.Range excludes its upper bound, hence the +1: min 2 and max 4 give 2, 3
		// or 4 enemies.
		enemyIndex = Random.Range(0, randomEnemy.Length);
		numberOfEnemies = Random.Range(randomEnemy[enemyIndex].minNumberOfEnemies, randomEnemy[enemyIndex].maxNumberOfEnemies + 1);
	}

	void CheckEnemies()
	{
		// go is always true, so each key case below needs the player's flag to be true.
		bool go = true;

		// Skips the pass during a screen fade, unless checkPlayerOnStart is set, and while a level
		// loads.
		if ((!checkPlayerOnStart && GameStatus.fade) || Application.isLoadingLevel == true)
		{
			return;
		}

		// The spawner-to-player distance decides arming and spawning; the per-object checks below
		// measure to the camera instead.
		float distance = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);

		// Set flag for timer, if timer is set up to true/false
		if (respawnType == SpawnIf.SpecificTime)
		{
			if (timeFrom < timeTo)
			{
				// Open strictly between the two times, so 8 to 18 is open at 12 but not at 8.
				timeToRespawn = (LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo);
			}
			// Turn on from current time until end of day, and from the start of the day until current time.
			else
			{
				timeToRespawn = (LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo);
			}
		}
		// Iterating list
		if (arr.Count > 0)
		{
			for (int i = 0; i < arr.Count; i++)
			{
				// Enemy object has not been destroyed.
				if (arr[i] != null)
				{
					// Enemy object distance check
					float currDistance = Vector3.Distance(arr[i].transform.position, LevelStatus.currCamera.position);

					// outScreen is true when the object is more than 90 degrees from the camera's
					// forward, that is behind it; at or beyond disableRange it stays false.
					bool outScreen = false;
					if (currDistance < disableRange)
					{
						outScreen = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), arr[i].transform.position - LevelStatus.currCamera.position) > 90;
					}

					CharacterDamage cd = arr[i].GetComponent<CharacterDamage>();
					DamageReceiver dr = arr[i].GetComponent<DamageReceiver>();
					// Either damage script can mark the object as a boss.
					bool boss = (cd != null && cd.isBoss) || (dr != null && dr.isBoss);

					// Check Level Status if maximum number of enemies alive
					bool enemyCheck = true;
					// enemyCheck allows a re-show only with no boss block, the LevelStatus enemy
					// cap not reached (a cap of 0 means none), and the object not within
					// invisibleMinRange behind the camera or within enableMinRange in view.
					if (counter > 0)
					{
						enemyCheck = !(doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0)  &&
							!(LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount >= LevelStatus.maxEnemies) && !(currDistance <= (outScreen ? invisibleMinRange : enableMinRange));
					}
					else if (counter < 0)
					{
						// Friends use the friend cap instead, and a recruit ignores the minimum
						// distance.
						enemyCheck = !(doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0) &&
							!(LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount >= LevelStatus.maxFriends) && !(currDistance <= (outScreen ? invisibleMinRange : enableMinRange) && !IsRecruit(arr[i]));
					}

					///////////////////////
					// DISABLE
					///////////////////////
					if ((arr[i].activeSelf == true) &&
						(currDistance > ((streetTrafficMode && outScreen) ? enableMinRange : disableRange) ||
						((aiZone != 0  && aiZone != LevelStatus.aiZone) || (disableInCaves == true && LevelStatus.skySystem.caves == true && !IsRecruit(arr[i])))))
					{
						// Hides an active object that is beyond the hide distance, in the wrong AI
						// zone, or in caves with disableInCaves set and not a recruit, and lowers
						// its counters so it no longer counts against the caps.
						arr[i].SetActive(false);
						if (boss)
						{
							LevelStatus.bossAliveCount--;
						}
						if (counter > 0)
						{
							LevelStatus.enemyAliveCount--;
						}
						else if (counter < 0)
						{
							LevelStatus.friendAliveCount--;
						}
					}
					///////////////////////
					// ENABLE
					///////////////////////
					else if (arr[i].activeSelf == false &&
						!(currDistance >= ((streetTrafficMode && outScreen) ? enableMinRange : disableRange)) &&
						(aiZone == 0 || (aiZone != 0  && aiZone == LevelStatus.aiZone)) &&
						!(disableInCaves == true && LevelStatus.skySystem.caves == true && !IsRecruit(arr[i])))
					{
						// Showing mirrors the hide test; objects with damage scripts also need
						// enemyCheck and are counted again, while objects without them are shown
						// without counting.
						if (cd != null || dr != null)
						{
							if (enemyCheck == true)
							{
								arr[i].SetActive(true);
								if (selectEnemyWeapon)
								{
									// The chosen weapon is sent again on every re-show.
									arr[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
								}
								if (boss)
								{
									LevelStatus.bossAliveCount++;
								}
								if (counter > 0)
								{
									LevelStatus.enemyAliveCount++;
								}
								else if (counter < 0)
								{
									LevelStatus.friendAliveCount++;
								}
							}
						}
						else
						{
							arr[i].SetActive(true);
						}
					}
					///////////////////////
					// DESTROY
					///////////////////////
					if (currDistance > disableRange &&
						!timeToRespawn &&
						!IsRecruit(arr[i]))
					{
						// Runs only in SpecificTime mode outside the window, for non-recruits
						// beyond disableRange.
						Spawner.Destroy(arr[i]);
					}
					// If enemy is dead - destroyed
					if ((cd != null && cd.hitPoints <= 0) ||
						(dr != null && !(dr.hitPoints > 0)))
					{
						// Dead objects leave the list here, but they are not hidden or destroyed
						// and their counters are not changed.
						arr.RemoveAt(i);
					}
				}
				else
				{
					// Enemy object was destroyed - reinstating item position in the array list
					arr.RemoveAt(i);
				}
			}
		}
		// Group respawn initiating criteria check
		else if (wasOutside == false)
		{
			// Re-arm rule, checked only once the list is empty: with oneTimeRespawn off the player
			// must be beyond spawnRange; with it on, oneTimeEveryDay needs a new sky day, or for
			// SpecificTime a time outside the window, and with oneTimeEveryDay off the rule is
			// never met.
			bool outside = oneTimeRespawn == false ? distance > spawnRange : oneTimeEveryDay && (respawnType != SpawnIf.SpecificTime ? day != LevelStatus.skySystem.day : !timeToRespawn);
			// A failed in-range roll also re-arms once the player steps beyond spawnRange, so the
			// roll is taken again on the next approach.
			if (outside || (!probability && !(distance <= spawnRange)))
			{
				day = LevelStatus.skySystem.day;
				wasOutside = true;
				allow = true;
			}
		}
		// In Range probability check
		if ((allow == true && wasOutside == true) && !(distance >= spawnRange))
		{
			// Rolled once per arming; a failure disarms the group, so nothing spawns until it
			// re-arms.
			probability = Random.value <= inRangeProbability;
			if (probability == false)
			{
				wasOutside = false;
			}
			allow = false;
		}
		// Start timer - give it time to load level before respawning
		if ((probability == true && wasOutside == true) && !(distance >= spawnRange))
		{
			// This runs on every pass while armed and in range, so several Respawn coroutines can
			// start; respawnDelay and doRespawn let only one of them spawn at a time.
			switch (respawnType)
			{
				case SpawnIf.AllCases:
					StartCoroutine(Respawn());
					break;
				case SpawnIf.PlayerHasFirstKey:
					if (LevelStatus.player.hasFirstKey == go)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.PlayerUsedFirstKey:
					if (LevelStatus.player.firstKeyUsed == go)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.PlayerHasSecondKey:
					if (LevelStatus.player.hasSecondKey == go)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.PlayerUsedSecondKey:
					if (LevelStatus.player.secondKeyUsed == go)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.PlayerHasThirdKey:
					if (LevelStatus.player.hasThirdKey == go)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.PlayerUsedThirdKey:
					if (LevelStatus.player.thirdKeyUsed == go)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.ItemFound:
					// ItemFound needs an exact match, so spawning stops once more items than
					// foundItemNumber have been found.
					if (GameStatus.itemsFound == foundItemNumber)
					{
						StartCoroutine(Respawn());
					}
					break;
				case SpawnIf.SpecificTime:
					if (timeToRespawn)
					{
						StartCoroutine(Respawn());
					}
					break;
			}
		}
	}

	IEnumerator Respawn()
	{
		// A coroutine started while the first-spawn delay runs ends at once.
		if (!respawnDelay)
		{
			// Global respawn delay from the first spawn
			if (respawnedEnemies == 0 && !respawnDelay)
			{
				respawnDelay = true;
				// Float Random.Range includes both ends; this pause comes before the first member
				// of each group.
				yield return new WaitForSeconds(Random.Range(randomEnemy[enemyIndex].respawnDelayMin, randomEnemy[enemyIndex].respawnDelayMax));
				respawnDelay = false;
			}

			// Enemy count check
			bool enemyCheck = false;
			// Here enemyCheck is true when the side's cap is reached, the opposite sense of the
			// same name in CheckEnemies; a cap of 0 means no limit.
			if (counter > 0)
			{
				enemyCheck = LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount >= LevelStatus.maxEnemies;
			}
			else if (counter < 0)
			{
				enemyCheck =  LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount >= LevelStatus.maxFriends;
			}

			// Spawns only while armed, with no other coroutine in its rate wait, the cap not
			// reached, the AI zone matching and caves not blocking.
			if ((wasOutside == true && doRespawn == true && !enemyCheck) &&
			    (
					(aiZone == 0 || (aiZone != 0  && aiZone == LevelStatus.aiZone)) &&
				 	!(disableInCaves == true && LevelStatus.skySystem.caves == true)
				))
			{
				if (numberOfEnemies > respawnedEnemies)
				{
					// Find all spawn points with distance from player less than spawn range
					List <GameObject> spawnPoints = new List <GameObject>();
					bool outScreen = false;

					// Respawn Points
					float distance = 0;
					foreach (GameObject sp in randomEnemy[enemyIndex].respawnPoint)
					{
						outScreen = false;
						// The behind-camera test runs only when street traffic mode or a smaller
						// invisibleMinRange can change the result.
						if (streetTrafficMode || invisibleMinRange < minSpawnRange)
						{
							outScreen = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), sp.transform.position - LevelStatus.currCamera.position) > 90;
						}
						// A normal point in view is measured from the player's root, one behind
						// the camera from the camera. With minSpawnRange 2 and invisibleMinRange
						// 5, a point in view 3 units from the player passes, but a point behind
						// the camera 3 units from it fails.
						distance = Vector3.Distance(sp.transform.position, outScreen ? LevelStatus.currCamera.position : LevelStatus.player.playerTransform.root.position);
						// Every kept point must also lie within disableRange of the camera.
						if (!(streetTrafficMode && outScreen))
						{
							if (!(distance <= ((outScreen == true) ? invisibleMinRange : minSpawnRange)) &&
								!(Vector3.Distance(sp.transform.position, LevelStatus.currCamera.position) >= disableRange))
							{
								spawnPoints.Add(sp);
							}
						}
					}
					// Invisible Spawn Points
					foreach (GameObject sp in randomEnemy[enemyIndex].invSpawnPoint)
					{
						outScreen = false;
						if (streetTrafficMode || invisibleMinRange < enableMinRange)
						{
							outScreen = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), sp.transform.position - LevelStatus.currCamera.position) > 90;
						}
						// Points in invSpawnPoint are always measured from the camera, with
						// enableMinRange as the minimum when in view.
						distance = Vector3.Distance(sp.transform.position, LevelStatus.currCamera.position);
						if (!(streetTrafficMode && outScreen))
						{
							if (!(distance <= ((outScreen == true) ? invisibleMinRange : enableMinRange)) &&
								!(Vector3.Distance(sp.transform.position, LevelStatus.currCamera.position) >= disableRange))
							{
								spawnPoints.Add(sp);
							}
						}
					}
					
					// No respawn points
					if (spawnPoints.Count == 0)
					{
						// Allow respawn again - has to wait for another group respawn initiating criteria check
						yield break;
					}

					// A prefab of the current group is picked at random for each spawn.
					GameObject prefab = randomEnemy[enemyIndex].enemyPrefab[Random.Range(0, randomEnemy[enemyIndex].enemyPrefab.Length)];

					// Boss prefabs Respawn
					if (IsBoss(prefab))
					{
						// The boss counter rises before the spawn, and bosses ignore
						// doNotSpawnIfBossAlive; a blocked non-boss ends this coroutine without
						// using a group slot.
						LevelStatus.bossAliveCount++;
					}
					// Do not respawn boss prefabs if boss, or bosses are alive
					else if (doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0)
					{
						yield break;
					}

					GameObject point = spawnPoints[Random.Range(0, spawnPoints.Count)];

					// Respawn enemy
					GameObject currentEnemy = Spawner.Spawn(prefab, point.transform.position, point.transform.rotation);
					// Spawned objects are tracked in arr for CheckEnemies, RemoveEnemy and
					// OnDisable.
					arr.Add (currentEnemy);

					// Respawn Stats + Increment respawn index
					respawnedEnemies++;
					if (counter > 0)
					{
						LevelStatus.enemyAliveCount++;
					}
					else if (counter < 0)
					{
						LevelStatus.friendAliveCount++;
					}

					// Drawn before SetParams reads it; for AI components waypointsGroupName must
					// not be empty, since index 0 is read even then.
					waypointsGroupIndex = Random.Range(0, randomEnemy[enemyIndex].waypointsGroupName.Length);

					// Setting parameters
					SetParams(currentEnemy);

					// Respawn effect
					if (randomEnemy[enemyIndex].respawnEffect != null || randomEnemy[enemyIndex].respawnSound != null)
					{
						// Effect and sound need a clear line on the camera's aim mask from 1 unit
						// above the point to the camera; without a player, every layer (-1)
						// blocks.
						if (!Physics.Linecast(point.transform.position + Vector3.up, LevelStatus.currCamera.position, LevelStatus.player != null ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : -1))
						{
							// Points from invSpawnPoint never show the effect or play the sound.
							bool showFx = true;
							if (randomEnemy[enemyIndex].invSpawnPoint.Length != 0)
							{
								foreach (GameObject ip in randomEnemy[enemyIndex].invSpawnPoint)
								{
									if (ip == point)
									{
										showFx = false;
									}
								}
							}
							if (showFx)
							{
								if (randomEnemy[enemyIndex].respawnEffect != null)
								{
									Spawner.Spawn(randomEnemy[enemyIndex].respawnEffect, point.transform.position, point.transform.rotation);
								}
								if (randomEnemy[enemyIndex].respawnSound != null)
								{
									LevelStatus.PlayAudioClip(randomEnemy[enemyIndex].respawnSound, 1.0f, Random.Range(0.9f, 1.1f), point.transform.position, randomEnemy[enemyIndex].respawnVolume);
								}
							}
						}
					}

					// While false, other Respawn coroutines exit until this wait ends.
					doRespawn = false;
					// The wait shortens until startRateEnemies is reached: respawnRate 2 and
					// startRateEnemies 4 give 6 s after the first spawn, 4 s after the second,
					// then 2 s from the third on.
					if (respawnedEnemies < randomEnemy[enemyIndex].startRateEnemies)
					{
						yield return new WaitForSeconds(randomEnemy[enemyIndex].respawnRate * (randomEnemy[enemyIndex].startRateEnemies - respawnedEnemies));
					}
					else
					{
						yield return new WaitForSeconds(randomEnemy[enemyIndex].respawnRate);
					}

					doRespawn = true;
				}

				// Group respawn limit reached. Starting another group respawn initiating criteria check, reset respawned enemies index
				if (numberOfEnemies <= respawnedEnemies)
				{
					// With oneTimeRespawn on and oneTimeEveryDay off, the count is left at its
					// limit, so no more members spawn until OnDisable resets it; otherwise a new
					// group and size are drawn.
					if (!oneTimeRespawn || oneTimeEveryDay)
					{
						respawnedEnemies = 0;
						SetRandom();
					}
					day = LevelStatus.skySystem.day;
					currEnemy = null;
					// Disarming hands control back to the re-arm check in CheckEnemies, which runs
					// only once arr is empty.
					wasOutside = false;
				}
			}
		}
	}

	void SetParams(GameObject enemy)
	{
		// Group respawn
		enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);

		// After SetRespawn with this game object and the weapon and ForceEnemy messages, overrides
		// go to the first AI component found, in the order FriendlyAI, EnemyAI, AnimalAI,
		// VehicleAI, SentryGun.
		if (selectEnemyWeapon)
		{
			enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		}

		if (currEnemy != null)
		{
			enemy.BroadcastMessage("ForceEnemy", currEnemy, SendMessageOptions.DontRequireReceiver);
		}

		FriendlyAI fai = enemy.GetComponent<FriendlyAI>();
		EnemyAI eai = enemy.GetComponent<EnemyAI>();
		AnimalAI aai = enemy.GetComponent<AnimalAI>();
		VehicleAI vai = enemy.GetComponent<VehicleAI>();
		SentryGun sg = enemy.GetComponent<SentryGun>();

		if (fai != null)
		{
			if (disablePathfinding)
			{
				fai.usePathfinding = FriendlyPathType.None;
			}
			if (setFlee)
			{
				fai.fleeProbability = fleeProbability;
			}
			if (setAttackRange)
			{
				fai.attackRange = attackRange;
			}
			if (setShootRange)
			{
				fai.shootRange = shootRange;
			}
			if (setCloserRange)
			{
				fai.dontComeCloserRange = dontComeCloserRange;
			}
			if (setBurstIntervalMin)
			{
				fai.burstIntervalMin = burstIntervalMin;
			}
			if (setBurstIntervalMax)
			{
				fai.burstIntervalMax = burstIntervalMax;
			}
			if (setBurstTimeMin)
			{
				fai.burstTimeMin = burstTimeMin;
			}
			if (setBurstTimeMax)
			{
				fai.burstTimeMax = burstTimeMax;
			}
			if (setMinDistToPlayer)
			{
				fai.minDistanceToPlayer = minDistanceToPlayer;
			}
			if (setMaxDistToPlayer)
			{
				fai.maxDistanceToPlayer = maxDistanceToPlayer;
			}
			if (setPlayerLostDist)
			{
				fai.playerLostDistance = playerLostDistance;
			}
			if (setShoot)
			{
				fai.shootEnemies = shootEnemies;
			}
			if (setMove)
			{
				fai.moveTowardsEnemies = moveTowardsEnemies;
			}
			if (setSearch)
			{
				fai.searchForEnemies = searchForEnemies;
			}
			if (setWaypointDistance)
			{
				fai.pickNextWaypointDistance = pickNextWaypointDistance;
			}
			// The waypoint group name comes from the current group at the index last drawn in
			// Respawn; AddEnemy reuses that last index.
			fai.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointsGroupIndex];
		}
		else if (eai != null)
		{
			if (disablePathfinding)
			{
				eai.usePathfinding = EnemyPathType.None;
			}
			if (setFlee)
			{
				eai.fleeProbability = fleeProbability;
			}
			if (setAttackRange)
			{
				eai.attackRange = attackRange;
			}
			if (setShootRange)
			{
				eai.shootRange = shootRange;
			}
			if (setCloserRange)
			{
				eai.dontComeCloserRange = dontComeCloserRange;
			}
			if (setBurstIntervalMin)
			{
				eai.burstIntervalMin = burstIntervalMin;
			}
			if (setBurstIntervalMax)
			{
				eai.burstIntervalMax = burstIntervalMax;
			}
			if (setBurstTimeMin)
			{
				eai.burstTimeMin = burstTimeMin;
			}
			if (setBurstTimeMax)
			{
				eai.burstTimeMax = burstTimeMax;
			}
			if (setShoot)
			{
				eai.shootEnemies = shootEnemies;
			}
			if (setMove)
			{
				eai.moveTowardsEnemies = moveTowardsEnemies;
			}
			if (setSearch)
			{
				eai.searchForEnemies = searchForEnemies;
			}
			if (setWaypointDistance)
			{
				eai.pickNextWaypointDistance = pickNextWaypointDistance;
			}
			eai.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointsGroupIndex];
		}
		else if (aai != null)
		{
			// AnimalAI alone takes sightRange and retreatProbability, and gets no shoot, burst or
			// move overrides.
			if (disablePathfinding)
			{
				aai.usePathfinding = AnimalPathType.None;
			}
			if (setFlee)
			{
				aai.fleeProbability = fleeProbability;
			}
			if (setSightRange)
			{
				aai.sightRange = sightRange;
			}
			if (setAttackRange)
			{
				aai.attackRange = attackRange;
			}
			if (setRetreat)
			{
				aai.retreatProbability = retreatProbability;
			}
			if (setWaypointDistance)
			{
				aai.pickNextWaypointDistance = pickNextWaypointDistance;
			}
			aai.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointsGroupIndex];
		}
		else if (vai != null)
		{
			if (disablePathfinding)
			{
				vai.usePathfinding = VehiclePathType.None;
			}
			if (setFlee)
			{
				vai.fleeProbability = fleeProbability;
			}
			if (setAttackRange)
			{
				vai.attackRange = attackRange;
			}
			if (setShootRange)
			{
				vai.shootRange = shootRange;
			}
			if (setCloserRange)
			{
				vai.dontComeCloserRange = dontComeCloserRange;
			}
			if (setShoot)
			{
				vai.shootEnemies = shootEnemies;
			}
			if (setMove)
			{
				vai.moveTowardsEnemies = moveTowardsEnemies;
			}
			if (setSearch)
			{
				vai.searchForEnemies = searchForEnemies;
			}
			if (setWaypointDistance)
			{
				vai.pickNextWaypointDistance = pickNextWaypointDistance;
			}
			vai.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointsGroupIndex];
		}
		else if (sg != null)
		{
			// SentryGun gets only attack range and burst timing, and no waypoint group.
			if (setAttackRange)
			{
				sg.attackRange = attackRange;
			}
			if (setBurstIntervalMin)
			{
				sg.burstIntervalMin = burstIntervalMin;
			}
			if (setBurstIntervalMax)
			{
				sg.burstIntervalMax = burstIntervalMax;
			}
			if (setBurstTimeMin)
			{
				sg.burstTimeMin = burstTimeMin;
			}
			if (setBurstTimeMax)
			{
				sg.burstTimeMax = burstTimeMax;
			}
		}
	}
	
	// Check if friendly
	bool IsRecruit(GameObject enemy)
	{
		FriendlyAI fai = enemy.GetComponent<FriendlyAI>();
		// True only for an object with FriendlyAI and isRecruit set; recruits escape the destroy
		// step, the cave rule and the friend minimum distance.
		return fai != null && fai.isRecruit ? true : false;
	}
	// Check if boss
	bool IsBoss(GameObject enemy)
	{
		CharacterDamage cd = enemy.GetComponent<CharacterDamage>();
		DamageReceiver dr = enemy.GetComponent<DamageReceiver>();
		return (cd != null && cd.isBoss) || (dr != null && dr.isBoss) ? true : false;
	}
	// Add enemy when he is respawned, add No.Of enemies - used in sentry and other static friendlies, and add bosses
	public void AddEnemy(GameObject enemy)
	{
		// Registers an object spawned elsewhere: it is counted like a spawn and given the
		// overrides, but respawnedEnemies is unchanged, so it does not use up the group size.
		arr.Add(enemy);
		if (IsBoss(enemy)) LevelStatus.bossAliveCount++;
		if (counter > 0) LevelStatus.enemyAliveCount++;
		else if (counter < 0) LevelStatus.friendAliveCount++;
		SetParams(enemy);
	}
	// Remove enemy when he is dead, remove No.Of enemies - used in sentry and other static friendlies, and remove bosses
	public void RemoveEnemy(GameObject enemy)
	{
		// Removes every matching entry and lowers the boss count for each one; the enemy or friend
		// count drops by one per call, whether or not the object was in arr.
		for (int i = 0; i < arr.Count; i++)
		{
			if (enemy == arr[i])
			{
				if (IsBoss(arr[i])) LevelStatus.bossAliveCount--;
				arr.RemoveAt(i);
			}
		}
		// Has to be outside the loop, doesn't find right object
		if (counter > 0) LevelStatus.enemyAliveCount--;
		else if (counter < 0) LevelStatus.friendAliveCount--;
	}

    void OnDisable()
	{
		// Stops the repeated CheckEnemies and restores the armed, empty group state, so a later
		// RunAgain starts fresh.
		CancelInvoke();
		day = 1;
		currEnemy = null;
		wasOutside = true;
		respawnedEnemies = 0;
		respawnDelay = false;
		doRespawn = true;
		if (arr.Count > 0)
		{
			for (int i = 0; i < arr.Count; i++)
			{
				if (arr[i] != null)
				{
					// Only active objects lose their counters, because hiding in CheckEnemies
					// already lowered the counters of inactive ones.
					if (arr[i].activeSelf == true)
					{
						if (IsBoss(arr[i])) LevelStatus.bossAliveCount--;
						if (counter > 0) LevelStatus.enemyAliveCount--;
						else if (counter < 0) LevelStatus.friendAliveCount--;
					}
					// Every tracked object is destroyed, active or not.
					Spawner.Destroy(arr[i]);
				}
			}
			arr.Clear();
		}
	}

	// To override by RespawnOnReach
	public void RestartRespawn()
	{
		// Does nothing before Start has run.
		if (t != null)
		{
			// Check if there is recruit member in the respawned list. If yes, disable normal respawn and leave it alone.
			if (arr.Count > 0)
			{
				for (int i = 0; i < arr.Count; i++)
				{
					// A live recruit in the list keeps the whole group as it is.
					if (arr[i] != null && IsRecruit(arr[i]))
					{
						return;
					}
				}
			}
			// Calls OnDisable directly to reset and destroy the group without disabling the
			// component, then schedules checks again.
			OnDisable();
			RunAgain();
		}
	}

	// Gizmos
	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1,1,1,1);
		// Unity loads the icon by file name from the project's Gizmos folder.
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");
	}

	void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(0.0f, 1.0f, 1.0f);
		// When selected, a cyan sphere shows spawnRange, and each point of each group gets a
		// 2-unit green up ray and a blue ray along its forward.
		Gizmos.DrawWireSphere(transform.position, spawnRange);

		if (randomEnemy.Length != 0)
		{
			foreach (RandomMassEnemy random in randomEnemy)
			{
				if (random.respawnPoint.Length != 0)
				{
					foreach (GameObject sp in random.respawnPoint)
					{
						if (sp != null)
						{
							Gizmos.color = Color.green;
							Gizmos.DrawRay(sp.transform.position, Vector3.up * 2);
							Gizmos.color = Color.blue;
							Gizmos.DrawRay(sp.transform.position, sp.transform.forward);
						}
					}
				}

				if (random.invSpawnPoint.Length != 0)
				{
					foreach (GameObject ip in random.invSpawnPoint)
					{
						if (ip != null)
						{
							Gizmos.color = Color.green;
							Gizmos.DrawRay(ip.transform.position, Vector3.up * 2);
							Gizmos.color = Color.blue;
							Gizmos.DrawRay(ip.transform.position, ip.transform.forward);
						}
					}
				}
			}
		}
	}

}

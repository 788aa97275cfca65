using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Enemy Respawn")]
public class EnemyRespawn : MonoBehaviour
{
	/// <summary>
	/// Selects which condition in CheckEnemies must hold, in addition to range and probability,
	/// before Respawn starts.
	/// </summary>
	public RespawnIf respawnType = RespawnIf.AllCases;						// if we can respawn - always, if player has first or second key, if player used items, target boss, is around, after specific time
	public int foundItemNumber = 1;											// how many items player needs to find to respawn enemies
	public float timeFrom;													// time to start respawn
	public float timeTo = 1;												// time to stop respawn
	public bool oneTimeRespawn = true;										// spawn only once between specific times
	public bool oneTimeEveryDay = true;										// in specific times in timeFrom - timeTo respawn can occur every day
	public bool checkPlayerOnStart;											// should we check if player is in spawn range once respawner is initialized
	public bool doNotSpawnIfBossAlive;										// should we spawn if boss is alive
	public bool streetTrafficMode;											// makes the "car based street traffic mode", when cars respawning and deleting behind the camera view, based on camera view angle and walking with enableMinRange
	public float onStartProbability = 1.0f;									// probability of respawn, when we use checkPlayerOnStart
	public float inRangeProbability = 1.0f;									// probability of respawn, when player is in spawn range
	public float spawnRange = 50f;											// range, when enemies are going to respawn
	public float minSpawnRange = 5f;										// minimal range for enemies (to prevent hit and disappear bug)
	public float disableRange = 200f;										// when player goes out of this range we'll delete enemies or disable their gameobject
	public float enableMinRange = 150f;										// in this range we can enable enemies - should be some lower then disableRange
	public float invisibleMinRange = 5f;									// minimal range to spawn and enable enemies when in the field of view
	public float updateInterval = 1f;										// check if player's position compared to the enemies every sec
	public string gizmoName;
	public PrefabRecognition prefabRecognition = PrefabRecognition.Auto;	// if "Auto" then we use CharacterDamage or DamageReceiver script to recognise - is it enemy or not. You can assign "Enemies" or "Friends" to be sure
	public RandomEnemy[] randomEnemy = new RandomEnemy[1];					// to randomize grid and other params of enemies
	public int aiZone;														// allow respawn enemies with current value of LevelStatus.aiZone (LevelTrigger/AIZone)
	public bool disableInCaves;												// disable respawn in caves, but if we fiind some enemies inside, they will not be destroyed
	public bool disablePathfinding;											// disable pathfinding for all enemies from this respawner (it is better always set this to TRUE for new systems of enemy movement using Rigidbodies and Colliders ! ! ! )
	public bool selectEnemyWeapon = true;									// call a SetWeapon function to start with a random weapon (all or current)
	public int weaponIndex;													// index of a starting weapon - if WeaponCut is set "1", WeaponCone is set as "2" starting weapon
	public bool setSightRange;												// set these 5 params for all enemies (if unchecked - default values from EnemyAI or AnimalAI scripts are transmitted to them)
		public float sightRange = 40.0f;									// how far enemies can see
	public bool setAttackRange;
		public float attackRange = 50.0f;									// enable shooting if player is closer than this range
		public bool setFlee;												// if checked cahheck fleeProbability
			public float fleeProbability = 0.1f;
		public bool setRetreat;												// if checked cahheck retreatProbability
			public float retreatProbability = 0.2f;
	public bool setShootRange;												// set these params for all enemies (if unchecked - default values from ...EnemyAI scripts are transmitted to them)
		public float shootRange = 30.0f;									// range in which enemy can shoot at player
	public bool setCloserRange;
		public float dontComeCloserRange = 5.0f;							// range closer which enemy will not want to approach
		public bool setBurstIntervalMin;
			public float burstIntervalMin = 0.5f;
		public bool setBurstIntervalMax;
			public float burstIntervalMax = 1.0f;
		public bool setBurstTimeMin;
			public float burstTimeMin = 0.05f;
		public bool setBurstTimeMax;
			public float burstTimeMax = 0.3f;
	public bool setMinDistToPlayer;											// set these params for all enemies (if unchecked - default values from EnemyAI script are transmitted to them)
		public float minDistanceToPlayer = 3.0f;							// enemy is going to stand at least this distance away from player
		public bool setMaxDistToPlayer;
		public float maxDistanceToPlayer = 6.0f;							// enemy is going to stand at these max distance away from player. it's smooth transition from goin up to standing
	public bool setPlayerLostDist;
		public float playerLostDistance = 50.0f;							// enemie will lost player, when player is further than this range
	public bool setWaypointDistance;
		public float pickNextWaypointDistance = 1.0f;						// distance between enemy and waypoint, at which it picks the next waypoint (only for FriendlyAI and EnemyAI)
	public bool setShoot;													// allow enemies to shoot or not
		public bool shootEnemies = true;
	public bool setMove;
		public bool moveTowardsEnemies = true;
	public bool setSearch;
		public bool searchForEnemies = true;
	
	[HideInInspector] public int numberOfEnemies;
	[HideInInspector] public bool wasOutside = true;						// check if player's not inside spawner - to prevent instant respawn of enemies when crossing respawn range 
	[HideInInspector] public List<GameObject> arr = new List<GameObject>();
	[HideInInspector] public Transform currEnemy;
	private Transform t;
	private bool allow = true;												// another check on "wasOutside" var, that prevent skipping the respawn, if we walked so fast that we miss the respawn areas (Like the Flash! OU-OU-OU-OU-OU-OU!)
	private bool probability;
	private bool timeToRespawn = true;										// if we can respawn someone based on time params
	private bool respawnDelay;
	private int day = 1;
	/// <summary>
	/// Sign tells the group kind: above zero means enemies, below zero friends, zero means prefabs
	/// without CharacterDamage or DamageReceiver. Alive counters in LevelStatus are only changed
	/// for nonzero values.
	/// </summary>
	private int counter;													// number of enemies in the current respawn (grid or ordinary)
	private int enemyIndex;													// number of RandomEnemy components in the random enemies array
	private int waypointGroupIndex;											// number of random waypoints groups

	public void OnEnable ()
	{
		// Before Start, t is still null, so the first enable leaves scheduling to Start and avoids
		// a second InvokeRepeating.
		if (t != null)
		{
			RunAgain();
		}
	}

	public void Start ()
	{	
		if (randomEnemy.Length == 0)
		{
			Debug.LogError("Enemy Prefab was not assigned!", transform);
			enabled = false;
		}
		else
		{	
		//-----------------------------------------------------------------------------------------
			if (prefabRecognition == PrefabRecognition.Auto)											// counting number of enemies / friends and not-CharacterDamage / DamageReceiver if we run out of them - null was assigned
			{
				var prefabCount = 0;
				var damageScriptCount = 0;
				
				for (var i = 0; i < randomEnemy.Length; i++)
				{
					if (randomEnemy[i].enemyPrefab.Length != 0)
					{
						for (var k = 0; k < randomEnemy[i].enemyPrefab.Length; k++)
						{
							if (randomEnemy[i].enemyPrefab[k] != null)
							{
								prefabCount++;

								var enemyDamageTrans = randomEnemy[i].enemyPrefab[k].GetComponent<CharacterDamage>();
								var enemyDamageRec = randomEnemy[i].enemyPrefab[k].GetComponent<DamageReceiver>();

								if (enemyDamageTrans != null)
								{
									damageScriptCount++;

									if (enemyDamageTrans.isEnemy || enemyDamageTrans.isBoss)
									{
										counter++;
									}
									else
									{
										counter--;
									}
								}
								else if (enemyDamageRec != null)
								{
									damageScriptCount++;

									if (enemyDamageRec.isEnemy || enemyDamageRec.isBoss)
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

				// The group is valid only if all prefabs are one kind: |counter| equals prefabCount (for
				// example 3 enemy prefabs give counter 3, prefabCount 3). A mix such as 2 enemies and 1
				// friend gives counter 1, prefabCount 3, and is rejected. Counter 0 is accepted only when
				// no prefab has a damage script.
				if ((counter == 0 && damageScriptCount != 0) || (counter != 0 && Mathf.Abs(counter) != prefabCount))
				{
					Debug.LogError("Use only one of three variants of prefabs - enemies, friends, or without CharacterDamage or DamageReciever scripts", transform);
					enabled = false;
					return;
				}
			}
			else if (prefabRecognition == PrefabRecognition.Enemy)		// if we need only enemy check
			{
				// Only the sign matters later, so the array length is enough to mark the group as
				// enemies.
				counter = randomEnemy.Length;
			}
			else if (prefabRecognition == PrefabRecognition.Friend)		// if we need only friendly check
			{
				// A negative value marks the group as friends for all alive counting.
				counter = -randomEnemy.Length;
			}
		//-----------------------------------------------------------------------------------------
	
			t = transform;

			// Enabling must happen inside the disable range, or units would toggle every check.
			// For example, disableRange 200 forces enableMinRange to 150.
			if (enableMinRange >= disableRange)
			{
				enableMinRange = disableRange * 0.75f;
			}
	
			SetRandom();

			RunAgain();
		}
	}

	/// <summary>
	/// Schedules the periodic check. When the start roll fails, nothing is scheduled and this
	/// respawner stays idle until RunAgain is called again.
	/// </summary>
	public void RunAgain ()
	{
		if (Random.value <= Mathf.Clamp01(onStartProbability))
		{
			if (checkPlayerOnStart)
			{
				CheckEnemies();
			}
	
			// A random first delay spreads the checks of many respawners over the interval instead
			// of running them in one frame.
			var offset = Random.Range(0f, updateInterval);
			InvokeRepeating("CheckEnemies", offset, updateInterval);
		}
	}

	/// <summary>
	/// Picks one RandomEnemy entry for the next wave. Outside a grid each prefab is spawned once,
	/// so the count is the prefab count; in a grid it is gridX * gridY, for example 3 x 2 gives 6.
	/// </summary>
	public void SetRandom ()
	{
		enemyIndex = Random.Range(0, randomEnemy.Length);									// if there more then one RandomEnemy components, pick one of them

		numberOfEnemies = (randomEnemy[enemyIndex].spawnInGrid == false)
			? randomEnemy[enemyIndex].enemyPrefab.Length									// number of different prefabs
			: randomEnemy[enemyIndex].gridX * randomEnemy[enemyIndex].gridY;				// number of respawn points
	}

	/// <summary>
	/// Runs every updateInterval. It first manages units already spawned, then decides whether a
	/// new wave may start.
	/// </summary>
	public void CheckEnemies ()
	{
		// Always true; the key cases compare against it.
		var go = true;
		
		if ((checkPlayerOnStart == false && GameStatus.fade == true)
			|| Application.isLoadingLevel == true) 											// to prevent spawn on level loading
		{
			return;
		}

		// Player distance is taken once per check and used by every later spawn decision in this
		// pass.
		var distance = Vector3.Distance(t.position, LevelStatus.player.playerTransform.position);

		if (respawnType == RespawnIf.SpecificTime)
		{
			// When timeFrom is below timeTo the window is one span. Otherwise it wraps over the
			// end of the day, so with timeFrom 22 and timeTo 4 both 23 and 2 count as inside.
			timeToRespawn = (timeFrom < timeTo)
				? LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo
				: LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo;
		}

		// While any spawned unit is still tracked, no new wave is considered in the else branch,
		// because wasOutside cannot be reset there.
		if (arr.Count > 0)
		{
			for (var i = 0; i < arr.Count; i++)
			{
				if (arr[i] != null)
				{
					var distInCamViewOrBehind = Vector3.Distance(arr[i].transform.position, LevelStatus.currCamera.position);
					var IsInCamViewAngle = false;

					if (distInCamViewOrBehind < disableRange)
					{
						// True when the unit lies more than 90 degrees off the camera's forward
						// direction, that is, behind the camera. Beyond disableRange it stays
						// false.
						IsInCamViewAngle = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), arr[i].transform.position - LevelStatus.currCamera.position) > 90;
					}

					var enemyDamageTrans = arr[i].GetComponent<CharacterDamage>();
					var enemyDamageRec = arr[i].GetComponent<DamageReceiver>();

					var isBoss = (enemyDamageTrans != null && enemyDamageTrans.isBoss) || (enemyDamageRec != null && enemyDamageRec.isBoss);
					// Units without a damage script keep this true and skip all alive limits.
					var allowSpawn = true;           								// when invisible from camera this range lower

					if (counter > 0)
					{
						// Enemies may be re-enabled only under the boss and maxEnemies limits, and
						// only if farther than enableMinRange, or farther than invisibleMinRange
						// when behind the camera. A maxEnemies of 0 or less means no limit.
						allowSpawn = ((doNotSpawnIfBossAlive == false || LevelStatus.bossAliveCount <= 0)
							&& (LevelStatus.maxEnemies <= 0 || LevelStatus.enemyAliveCount < LevelStatus.maxEnemies))
							&& distInCamViewOrBehind > (!IsInCamViewAngle ? enableMinRange : invisibleMinRange);
					}
					else if (counter < 0)
					{
						// Same rule for friends, except that recruits are re-enabled at any
						// distance so they keep following the player.
						allowSpawn = ((doNotSpawnIfBossAlive == false || LevelStatus.bossAliveCount <= 0)
							&& (LevelStatus.maxFriends <= 0 || LevelStatus.friendAliveCount < LevelStatus.maxFriends))
							&& (distInCamViewOrBehind > (!IsInCamViewAngle ? enableMinRange : invisibleMinRange) || IsRecruit(arr[i]));
					}

					if (arr[i].activeSelf)
					{
						// In street traffic mode, units behind the camera are hidden already at
						// enableMinRange instead of disableRange. Units are also hidden outside
						// their AI zone and in caves when disableInCaves is set. Recruits are
						// never hidden for caves.
						if (distInCamViewOrBehind > ((!streetTrafficMode || !IsInCamViewAngle) ? disableRange : enableMinRange)
							|| (aiZone != 0 && aiZone != LevelStatus.aiZone)
							|| (disableInCaves && LevelStatus.skySystem.caves && !IsRecruit(arr[i])))						// disable enemies if they are not in select Zone
						{
							arr[i].SetActive(false);
							
							// Counters are decremented on hide so that hidden units do not count
							// toward maxEnemies or maxFriends; OnDisable relies on this.
							if (isBoss)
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
					}
					
					if (arr[i].activeSelf == false)
					{
	                    // Mirror of the hide test, so a unit hidden here is shown again when the
	                    // same conditions clear.
	                    if (distInCamViewOrBehind < ((!streetTrafficMode || !IsInCamViewAngle) ? disableRange : enableMinRange) // enable or disable enemies based on distance
	                    	&& ((aiZone == 0 || aiZone == LevelStatus.aiZone)															// how much levels have this component (they are used to optimise different sections)
	                    	&&  !(disableInCaves && LevelStatus.skySystem.caves && !IsRecruit(arr[i]))))								// if they are unusable in caves
                        {
							// Only units with a damage script go through allowSpawn and the alive
							// counters; others are shown without limits.
							if (enemyDamageTrans != null || enemyDamageRec != null)
							{
								if (allowSpawn)
								{
		                            arr[i].SetActive(true);
		
									// The weapon is selected again on each re-enable so the hand
									// model shows only when a weapon is wanted.
									if (selectEnemyWeapon == true)							        // to prevent weapon hand appearance if not needed
				                    {
				                    	arr[i].BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
				                    }
									
									if (isBoss)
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
                    }

					// Far units are destroyed only outside the time window, so during it hidden
					// units are kept for reuse.
					if (distInCamViewOrBehind > disableRange && !timeToRespawn && !IsRecruit(arr[i]))							// destroy enemy only if it's not a recruit
					{
						Spawner.Destroy(arr[i]);
					}

					// Dead units are dropped from tracking. Once the list is empty a new wave can
					// be armed.
					if ((enemyDamageTrans != null && enemyDamageTrans.hitPoints <= 0)										// remove index of this enemy from the table if this enemy is dead
						|| (enemyDamageRec != null && enemyDamageRec.hitPoints <= 0))
					{
						arr.RemoveAt(i);
					}
				}
				else
				{
					arr.RemoveAt(i);													// remove index of this enemy from the table if this enemy has been destroyed in the other place
				}
			}
		}
		else if (!wasOutside)
		{
			
			// With oneTimeRespawn off, the player must leave spawnRange to re-arm. With it on,
			// re-arming happens only with oneTimeEveryDay, either when the time window has closed
			// or, for other types, when the sky day changed.
			var canRearm = (!oneTimeRespawn)
				? distance > spawnRange							// respawns if we leave and return to the area (if oneTimeRespawn is false). if we are always in the respawn area we will not be respawned
				: (oneTimeEveryDay && ((respawnType == RespawnIf.SpecificTime) ? !timeToRespawn : day != LevelStatus.skySystem.day));	// respawns only if spawned time differs from the current day. if he in the spawn range
				
			// A failed probability roll also re-arms as soon as the player leaves the range, so
			// the roll is repeated on the next entry.
			if (canRearm || (probability == false && distance > spawnRange))
			{
				// The current day is stored so the daily test above waits for the next day change.
				day = LevelStatus.skySystem.day;
				
				wasOutside = true;
				allow = true;
			}
		}
		
		// The probability roll happens once per entry into range; allow blocks rerolling on every
		// check while inside.
		if (allow == true && wasOutside == true && distance < spawnRange)
		{
			probability = (Random.value <= inRangeProbability);
			
			// After a failed roll, nothing spawns until the re-arm test above passes.
			if (probability == false)
			{
				wasOutside = false;
			}

			allow = false;
		}
		
		// All cases below also need wasOutside and range; Respawn checks wasOutside again after
		// its delay.
		if (probability == true && wasOutside == true && distance < spawnRange)
		{	
			switch (respawnType)
			{
				case RespawnIf.AllCases:
					StartCoroutine(Respawn());
					break;
				case RespawnIf.PlayerHasFirstKey:
					if (LevelStatus.player.hasFirstKey == go)				// if the player has got first key, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.PlayerUsedFirstKey:
					if (LevelStatus.player.firstKeyUsed == go)				// if the player has used first key, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.PlayerHasSecondKey:
					if (LevelStatus.player.hasSecondKey == go)				// if the player has got second key, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.PlayerUsedSecondKey:
					if (LevelStatus.player.secondKeyUsed == go)				// if the player has used second key, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.PlayerHasThirdKey:
					if (LevelStatus.player.hasThirdKey == go)				// if the player has got third key, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.PlayerUsedThirdKey:
					if (LevelStatus.player.thirdKeyUsed == go)				// if the player has used third key, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.ItemFound:
					// Needs an exact match, so finding more items than foundItemNumber no longer
					// triggers this case.
					if (GameStatus.itemsFound == foundItemNumber)			// if the player has found enough items, enemies will respawn
					{
						StartCoroutine(Respawn());
					}
					break;
				case RespawnIf.SpecificTime:
					if (timeToRespawn == true)								// if the time is suitable for respawn
					{
						StartCoroutine(Respawn());
					}
					break;
			}
		}
	}

	/// <summary>
	/// Waits a random delay, then spawns one wave of the chosen RandomEnemy entry at one picked
	/// point.
	/// </summary>
	public IEnumerator Respawn ()
	{
		// CheckEnemies can start this every interval while conditions hold; the flag drops the
		// extra starts during the delay.
		if (respawnDelay == true)
		{
			yield break;
		}
		else
		{
			respawnDelay = true;
			yield return new WaitForSeconds(Random.Range(randomEnemy[enemyIndex].respawnDelayMin, randomEnemy[enemyIndex].respawnDelayMax));
			// The flag is cleared before the checks below, so a wave that is then refused does not
			// block later attempts.
			respawnDelay = false;
		}
		
		var isMaxCount = false;
		
		if (counter > 0)
		{
			// The whole wave must fit. For example, 8 alive, a wave of 4 and maxEnemies 10 blocks
			// the wave; a limit of 0 or less means no limit.
			isMaxCount = LevelStatus.maxEnemies > 0 && LevelStatus.enemyAliveCount + numberOfEnemies > LevelStatus.maxEnemies;
		}
		else if (counter < 0)
		{
			isMaxCount = LevelStatus.maxFriends > 0 && LevelStatus.friendAliveCount + numberOfEnemies > LevelStatus.maxFriends;
		}
		
		// wasOutside is read after the delay, so a wave already spawned by another coroutine in
		// the meantime stops this one.
		if (wasOutside == true && isMaxCount == false
			&& (aiZone == 0 || aiZone == LevelStatus.aiZone)									// how much levels have this component (they are used to optimise different sections)
			&&  !(disableInCaves && LevelStatus.skySystem.caves))								// if they are unusable in caves
		{
			var respawnPointsArray = new List<GameObject>();									// points at which player can't see
			
			bool isInCamView;
			float pointDistance;
	
			for (var i = 0; i < randomEnemy[enemyIndex].respawnPoint.Length; i++)				// first of all, prepare array of points for respawn
			{
				isInCamView = false;

				// Points behind the camera are only tested when street traffic mode is on or
				// invisibleMinRange is below minSpawnRange; otherwise every point is treated as in
				// view.
				if (streetTrafficMode || invisibleMinRange < minSpawnRange)					// allow to respawn in cam view
				{
					isInCamView = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), randomEnemy[enemyIndex].respawnPoint[i].transform.position - LevelStatus.currCamera.position) > 90;
				}

				// Visible-side points are measured from the player root, points behind the camera
				// from the camera.
				pointDistance = Vector3.Distance(randomEnemy[enemyIndex].respawnPoint[i].transform.position, !isInCamView ? LevelStatus.player.playerTransform.root.position : LevelStatus.currCamera.position);
				
				// Street traffic never spawns behind the camera.
				if (streetTrafficMode && isInCamView)
				{
					continue;
				}
				
				// A point must be farther than the minimum range for its side, and closer than
				// disableRange to the camera, or the new units would be hidden on the next check.
				if (pointDistance > (!isInCamView ? minSpawnRange : invisibleMinRange)				// make sure player cant see point where enemies are respawned so they come out of "nowhere". If in cam view and alow to see they, then apear at the min range
				&& (Vector3.Distance(randomEnemy[enemyIndex].respawnPoint[i].transform.position, LevelStatus.currCamera.position) < disableRange))	// and not spawn them if they are too far away from player (crossing respawn ranges bug)
				{																							
					respawnPointsArray.Add(randomEnemy[enemyIndex].respawnPoint[i]);	
				}
			}
			
			// These points use enableMinRange as the minimum, always measured from the camera, and
			// never show the spawn effect.
			for (var j = 0; j < randomEnemy[enemyIndex].invSpawnPoint.Length; j++)				// adding invisible spawn points
			{
				isInCamView = false;

				if (streetTrafficMode || invisibleMinRange < enableMinRange)					// allow to respawn in cam view
				{
					isInCamView = Vector3.Angle(LevelStatus.currCamera.TransformDirection(Vector3.forward), randomEnemy[enemyIndex].invSpawnPoint[j].transform.position - LevelStatus.currCamera.position) > 90;
				}

				pointDistance = Vector3.Distance(randomEnemy[enemyIndex].invSpawnPoint[j].transform.position, LevelStatus.currCamera.position);

				if (streetTrafficMode && isInCamView)
				{
					continue;
				}

				if (pointDistance > (!isInCamView ? enableMinRange : invisibleMinRange)				// make sure player cant see point where enemies are respawned so they come out of "nowhere". If in cam view and alow to see they, then apear at the min range
				&& (Vector3.Distance(randomEnemy[enemyIndex].invSpawnPoint[j].transform.position, LevelStatus.currCamera.position) < disableRange))	// and not spawn them if they are too far away from player (crossing respawn ranges bug)
				{																							
					respawnPointsArray.Add(randomEnemy[enemyIndex].invSpawnPoint[j]);	
				}
			}
			
			// No usable point means no wave; wasOutside stays true so a later check can try again.
			if (respawnPointsArray.Count == 0)
			{
				yield break;
			}

			var originalPoint = respawnPointsArray[Random.Range(0, respawnPointsArray.Count)];	// pick spawn point
			bool RespawnEffectAlow = true;

			if (randomEnemy[enemyIndex].spawnInGrid == false)									// spawn in circle
			{
				// Units are placed evenly on a circle. For example, 4 units are at 0, 90, 180 and
				// 270 degrees, radius units from the point.
				for (var b = 0; b < numberOfEnemies; b++) 										// put them in a circle around a respawn point.
				{
					var ang = b * Mathf.PI * 2 / numberOfEnemies;    	
					var newPos = new Vector3(Mathf.Cos(ang), 0, Mathf.Sin(ang)) * randomEnemy[enemyIndex].radius;
					var pos = newPos + originalPoint.transform.position;               

					// Index b runs to numberOfEnemies, which equals the prefab count here, so each
					// prefab is used exactly once.
					GameObject enemy = randomEnemy[enemyIndex].enemyPrefab[b];
					
					// A boss is counted before spawning. With doNotSpawnIfBossAlive, a boss
					// counted here stops the remaining non-boss units of the same wave.
					if (IsBoss(enemy))
					{
						LevelStatus.bossAliveCount++;
					}
					else if (doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0)
					{
						// Leaving here ends the wave partway, so wasOutside stays true and the
						// units spawned so far remain tracked.
						yield break;
					}
					
					GameObject ourEnemy = Spawner.Spawn(enemy, pos, originalPoint.transform.rotation);
					arr.Add(ourEnemy);

					if (counter > 0)
					{
						LevelStatus.enemyAliveCount++;
					}
					else if (counter < 0)
					{
						LevelStatus.friendAliveCount++;
					}

					// Chosen before SetParams, which reads it to pick the waypoint group for this
					// unit.
					waypointGroupIndex = Random.Range(0, randomEnemy[enemyIndex].waypointsGroupName.Length);
					SetParams(ourEnemy);

					if (randomEnemy[enemyIndex].respawnEffect != null || randomEnemy[enemyIndex].respawnSound != null)
					{
						// Linecast returns true on a hit, so the effect and sound play only with a
						// clear line from one unit above the spawn to the camera. Without a
						// player, -1 tests all layers.
						if (!Physics.Linecast(pos + Vector3.up, LevelStatus.currCamera.position, ((LevelStatus.player != null) ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : -1)))
						{
							// Spawning at an invisible point suppresses the effect. The flag is
							// never reset in the loop, but the point is the same for the whole
							// wave.
							if (randomEnemy[enemyIndex].invSpawnPoint.Length != 0)
							{
								for (var ri = 0; ri < randomEnemy[enemyIndex].invSpawnPoint.Length; ri++)
								{
									if (randomEnemy[enemyIndex].invSpawnPoint[ri] == originalPoint)
									{
										RespawnEffectAlow = false;
									}
								}
							}
							
							if (RespawnEffectAlow)
							{
								if (randomEnemy[enemyIndex].respawnEffect != null)
								{
									Spawner.Spawn(randomEnemy[enemyIndex].respawnEffect, pos, originalPoint.transform.rotation);
								}
	
								if (randomEnemy[enemyIndex].respawnSound != null)
								{
									LevelStatus.PlayAudioClip(randomEnemy[enemyIndex].respawnSound, 1f, Random.Range(0.9f, 1.1f), pos, randomEnemy[enemyIndex].respawnVolume);
								}
							}
						}
					}
				}
			}
			else 																				// spawning enemies in grid 
			{
				for (var n = 0; n < randomEnemy[enemyIndex].gridY; n++) 
				{
					for (var m = 0; m < randomEnemy[enemyIndex].gridX; m++) 
					{
						// Grid cells are spacing apart along x and z from the point; for example
						// with spacing 2 the cell m 1, n 2 is at (2, 0, 4).
						var newPos = new Vector3(m, 0, n) * randomEnemy[enemyIndex].spacing;
						var pos = newPos + originalPoint.transform.position;               

						// Unlike the circle, each cell takes a random prefab, so one prefab may
						// repeat.
						GameObject enemy = randomEnemy[enemyIndex].enemyPrefab[Random.Range(0, randomEnemy[enemyIndex].enemyPrefab.Length)];
						
						if (IsBoss(enemy))
						{
							LevelStatus.bossAliveCount++;
						}
						else if (doNotSpawnIfBossAlive && LevelStatus.bossAliveCount > 0)
						{
							yield break;
						}
						
						// Grid units face a random direction instead of the point's rotation.
						GameObject ourEnemy = Spawner.Spawn(enemy, pos, Quaternion.AngleAxis(Random.Range(0, 360), Vector3.up));
						arr.Add(ourEnemy);

						if (counter > 0)
						{
							LevelStatus.enemyAliveCount++;
						}
						else if (counter < 0)
						{
							LevelStatus.friendAliveCount++;
						}

						waypointGroupIndex = Random.Range(0, randomEnemy[enemyIndex].waypointsGroupName.Length);
						SetParams(ourEnemy);

						if (randomEnemy[enemyIndex].respawnEffect != null || randomEnemy[enemyIndex].respawnSound != null)
						{
							if (!Physics.Linecast(pos + Vector3.up, LevelStatus.currCamera.position, ((LevelStatus.player != null) ? LevelStatus.player.camTransform.GetComponent<CameraAimTargets>().aimRaycastMask.value : -1)))
							{
								if (randomEnemy[enemyIndex].invSpawnPoint.Length != 0)
								{
									for (var ri = 0; ri < randomEnemy[enemyIndex].invSpawnPoint.Length; ri++)
									{
										if (randomEnemy[enemyIndex].invSpawnPoint[ri] == originalPoint)
										{
											RespawnEffectAlow = false;
										}
									}
								}
								
								if (RespawnEffectAlow)
								{
									if (randomEnemy[enemyIndex].respawnEffect != null)
									{
										Spawner.Spawn(randomEnemy[enemyIndex].respawnEffect, pos, originalPoint.transform.rotation);
									}
		
									if (randomEnemy[enemyIndex].respawnSound != null)
									{
										LevelStatus.PlayAudioClip(randomEnemy[enemyIndex].respawnSound, 1f, Random.Range(0.9f, 1.1f), pos, randomEnemy[enemyIndex].respawnVolume);
									}
								}
							}
						}
					}
				}
			}
			
			// A fresh entry, and with it a fresh wave size, is picked only when respawns can occur
			// again.
			if (oneTimeRespawn == false || oneTimeEveryDay == true)
			{
				SetRandom();
			}

			day = LevelStatus.skySystem.day;
			currEnemy = null;
			// Blocks new waves until the tracked list empties and the re-arm test in CheckEnemies
			// passes.
			wasOutside = false;

			yield return null;
		}
	}
	
	/// <summary>
	/// Links the unit to this respawner and copies each enabled override onto whichever AI
	/// component it has; only the first match in this order is set.
	/// </summary>
	public void SetParams (GameObject enemy)
	{
//-------------------------------------------------------------------------------------------------------------------
		enemy.SendMessage("SetRespawn", gameObject, SendMessageOptions.DontRequireReceiver);

		if (selectEnemyWeapon == true)		// to prevent weapon hand appearance if not needed
		{
			enemy.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
		}

		// currEnemy, when set, is passed to every new unit as a forced target; Respawn clears it
		// after the wave.
		if (currEnemy != null)															// single target
		{
			enemy.BroadcastMessage("ForceEnemy", currEnemy, SendMessageOptions.DontRequireReceiver);
		}
//-------------------------------------------------------------------------------------------------------------------
		var friendlyAI = enemy.GetComponent<FriendlyAI>();
		var enemyAI = enemy.GetComponent<EnemyAI>();
		var animalAI = enemy.GetComponent<AnimalAI>();
		var vehicleAI = enemy.GetComponent<VehicleAI>();
		var sentryGun = enemy.GetComponent<SentryGun>();

		if (friendlyAI != null)
		{
	        if (disablePathfinding)
	        {
	            friendlyAI.usePathfinding = FriendlyPathType.None;
	        }
	            
	        if (setFlee)
	        {
	            friendlyAI.fleeProbability = fleeProbability;
	        }
	            
	        if (setAttackRange)
	        {
	            friendlyAI.attackRange = attackRange;
	        }

	        if (setShootRange)
	        {
	            friendlyAI.shootRange = shootRange;
	        }
	        
	        if (setCloserRange)
	        {
	            friendlyAI.dontComeCloserRange = dontComeCloserRange;
	        }
	        
	        if (setBurstIntervalMin)
	        {
	            friendlyAI.burstIntervalMin = burstIntervalMin;
	        }

	        if (setBurstIntervalMax)
	        {
	            friendlyAI.burstIntervalMax = burstIntervalMax;
	        }

	        if (setBurstTimeMin)
	        {
	            friendlyAI.burstTimeMin = burstTimeMin;
	        }

	        if (setBurstTimeMax)
	        {
	            friendlyAI.burstTimeMax = burstTimeMax;
	        }
	        
	        if (setMinDistToPlayer)
	        {
	            friendlyAI.minDistanceToPlayer = minDistanceToPlayer;
	        }

	        if (setMaxDistToPlayer)
	        {
	            friendlyAI.maxDistanceToPlayer = maxDistanceToPlayer;
	        }

	        if (setPlayerLostDist)
	        {
	            friendlyAI.playerLostDistance = playerLostDistance;
	        }
	        
	        if (setShoot)
	        {
	            friendlyAI.shootEnemies = shootEnemies;
	        }

	        if (setMove)
	        {
	            friendlyAI.moveTowardsEnemies = moveTowardsEnemies;
	        }

	        if (setSearch)
	        {
	            friendlyAI.searchForEnemies = searchForEnemies;
	        }
	        
	        if (setWaypointDistance)
	        {
	        	friendlyAI.pickNextWaypointDistance = pickNextWaypointDistance;
	        }

			// waypointGroupIndex must have been set by the caller before this; AddEnemy does not set it
			// and uses the last value.
			friendlyAI.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointGroupIndex];
		}
//-------------------------------------------------------------------------------------------------------------------
		else if (enemyAI != null)
		{
	        if (disablePathfinding)
	        {
	            enemyAI.usePathfinding = EnemyPathType.None;
	        }
	            
	        if (setFlee)
	        {
	            enemyAI.fleeProbability = fleeProbability;
	        }

	        if (setAttackRange)
	        {
	            enemyAI.attackRange = attackRange;
	        }

	        if (setShootRange)
	        {
	            enemyAI.shootRange = shootRange;
	        }
	        
	        if (setCloserRange)
	        {
	            enemyAI.dontComeCloserRange = dontComeCloserRange;
	        }
	        
	        if (setBurstIntervalMin)
	        {
	            enemyAI.burstIntervalMin = burstIntervalMin;
	        }

	        if (setBurstIntervalMax)
	        {
	            enemyAI.burstIntervalMax = burstIntervalMax;
	        }

	        if (setBurstTimeMin)
	        {
	            enemyAI.burstTimeMin = burstTimeMin;
	        }

	        if (setBurstTimeMax)
	        {
	            enemyAI.burstTimeMax = burstTimeMax;
	        }
	        
	        if (setShoot)
	        {
	            enemyAI.shootEnemies = shootEnemies;
	        }

	        if (setMove)
	        {
	            enemyAI.moveTowardsEnemies = moveTowardsEnemies;
	        }

	        if (setSearch)
	        {
	            enemyAI.searchForEnemies = searchForEnemies;
	        }
	        
	        if (setWaypointDistance)
	        {
	        	enemyAI.pickNextWaypointDistance = pickNextWaypointDistance;
	        }

			enemyAI.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointGroupIndex];
		}
//-------------------------------------------------------------------------------------------------------------------
		else if (animalAI != null)
		{
	        if (disablePathfinding)
	        {
	            animalAI.usePathfinding = AnimalPathType.None;
	        }
	            
	        if (setFlee)
	        {
	            animalAI.fleeProbability = fleeProbability;
	        }
	
	        if (setSightRange)
	        {
	            animalAI.sightRange = sightRange;
	        }

	        if (setAttackRange)
	        {
	            animalAI.attackRange = attackRange;
	        }

	        if (setRetreat)
	        {
	            animalAI.retreatProbability = retreatProbability;
	        }

	        if (setWaypointDistance)
	        {
	        	animalAI.pickNextWaypointDistance = pickNextWaypointDistance;
	        }

			animalAI.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointGroupIndex];
		}
//-------------------------------------------------------------------------------------------------------------------
		else if (vehicleAI != null)
		{
            if (disablePathfinding)
            {
                vehicleAI.usePathfinding = VehiclePathType.None;
            }
                
            if (setFlee)
            {
                vehicleAI.fleeProbability = fleeProbability;
            }

            if (setAttackRange)
            {
                vehicleAI.attackRange = attackRange;
            }

            if (setShootRange)
            {
                vehicleAI.shootRange = shootRange;
            }
	        
	        if (setCloserRange)
	        {
	            vehicleAI.dontComeCloserRange = dontComeCloserRange;
	        }
                    
            if (setShoot)
            {
                vehicleAI.shootEnemies = shootEnemies;
            }
    
            if (setMove)
            {
                vehicleAI.moveTowardsEnemies = moveTowardsEnemies;
            }
    
            if (setSearch)
            {
                vehicleAI.searchForEnemies = searchForEnemies;
            }
	        
	        if (setWaypointDistance)
	        {
	        	vehicleAI.pickNextWaypointDistance = pickNextWaypointDistance;
	        }
	
			vehicleAI.waypointsGroupName = randomEnemy[enemyIndex].waypointsGroupName[waypointGroupIndex];
		}
//-------------------------------------------------------------------------------------------------------------------
		else if (sentryGun != null)
		{
	        if (setAttackRange)
	        {
	            sentryGun.attackRange = attackRange;
	        }

	        if (setBurstIntervalMin)
	        {
	            sentryGun.burstIntervalMin = burstIntervalMin;
	        }

	        if (setBurstIntervalMax)
	        {
	            sentryGun.burstIntervalMax = burstIntervalMax;
	        }

	        if (setBurstTimeMin)
	        {
	            sentryGun.burstTimeMin = burstTimeMin;
	        }

	        if (setBurstTimeMax)
	        {
	            sentryGun.burstTimeMax = burstTimeMax;
	        }

		}
	}

	/// <summary>
	/// A recruit is a FriendlyAI with isRecruit set; recruits are never hidden in caves or
	/// destroyed for distance here.
	/// </summary>
	public bool IsRecruit (GameObject enemy)
	{
		var friendlyAI = enemy.GetComponent<FriendlyAI>();
		
		return friendlyAI != null && friendlyAI.isRecruit == true;
	}
	
	public bool IsBoss (GameObject enemy)
	{
		var enemyDamageTrans = enemy.GetComponent<CharacterDamage>();
		var enemyDamageRec = enemy.GetComponent<DamageReceiver>();
		
		return (enemyDamageTrans != null && enemyDamageTrans.isBoss ) || (enemyDamageRec != null && enemyDamageRec.isBoss);
	}

	/// <summary>
	/// Registers a unit created elsewhere, counting it like a spawned one.
	/// </summary>
	public void AddEnemy (GameObject enemy)
	{
		arr.Add(enemy);

		if (IsBoss(enemy))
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
		
		SetParams(enemy);
	}

	/// <summary>
	/// Removes a unit and lowers the alive counter for this group's kind.
	/// </summary>
	public void RemoveEnemy (GameObject enemy)
	{
		for (var i = 0; i < arr.Count; i++)
		{
			if (enemy == arr[i])
			{
				if (IsBoss(arr[i]))
				{
					LevelStatus.bossAliveCount--;
				}

				arr.RemoveAt(i);
			}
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

	/// <summary>
	/// Stops checks and resets the spawn state, then destroys all tracked units.
	/// </summary>
	public void OnDisable ()
	{
		CancelInvoke();
		
		day = 1;
		currEnemy = null;
		wasOutside = true;
		respawnDelay = false;
		
		if (arr.Count > 0)
		{
			for (var i = 0; i < arr.Count; i++)
			{
				if (arr[i] != null)
				{
					// Only active units are subtracted, because hidden ones were already
					// subtracted when they were hidden.
					if (arr[i].activeSelf)																// if enabled (to exclude taking far away objects from Enemies General Scripts)
					{
						if (IsBoss(arr[i]))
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
                    
					Spawner.Destroy(arr[i]);
				}
			}
			
			arr.Clear();
		}
	}

	/// <summary>
	/// Clears and restarts this respawner, but does nothing while any tracked unit is a recruit, so
	/// recruits are never destroyed by a restart.
	/// </summary>
	public void RestartRespawn ()
	{
		if (t != null) {
			if (arr.Count > 0)
			{
				for (var i = 0; i < arr.Count; i++)
				{
					if (arr[i] != null && IsRecruit(arr[i]))
					{
						return;
					}
				}
			}
			OnDisable();
			RunAgain();
		}
	}

	public void OnDrawGizmos ()
	{
		Gizmos.color = new Color(1f, 1f, 1f, 1f);
		
		// Icon file name is gizmoName with a .psd extension.
		Gizmos.DrawIcon(transform.position, gizmoName + ".psd");	
	}

	public void OnDrawGizmosSelected ()
	{
		Gizmos.color = new Color(0f, 0.75f, 1f);
		// The sphere shows spawnRange, the distance that arms a wave.
		Gizmos.DrawWireSphere (transform.position, spawnRange);

		if (randomEnemy.Length != 0)
		{
			for (var j = 0; j < randomEnemy.Length; j++)
			{
				if (randomEnemy[j].respawnPoint.Length != 0)
				{
					for (var i = 0; i < randomEnemy[j].respawnPoint.Length; i++)
					{
						if (randomEnemy[j].respawnPoint[i] != null)
						{
							// Yellow marks visible respawn points and green marks invisible ones;
							// blue shows each point's forward direction.
							Gizmos.color = Color.yellow;
							Gizmos.DrawRay (randomEnemy[j].respawnPoint[i].transform.position, Vector3.up * 2f);
	
							Gizmos.color = Color.blue;
							Gizmos.DrawRay(randomEnemy[j].respawnPoint[i].transform.position, randomEnemy[j].respawnPoint[i].transform.forward);
						}
					}
				}
				
				if (randomEnemy[j].invSpawnPoint.Length != 0)
				{
					for (var i = 0; i < randomEnemy[j].invSpawnPoint.Length; i++)
					{
						if (randomEnemy[j].invSpawnPoint[i] != null)
						{
							Gizmos.color = Color.green;
							Gizmos.DrawRay (randomEnemy[j].invSpawnPoint[i].transform.position, Vector3.up * 2f);
	
							Gizmos.color = Color.blue;
							Gizmos.DrawRay(randomEnemy[j].invSpawnPoint[i].transform.position, randomEnemy[j].invSpawnPoint[i].transform.forward);
						}
					}
				}
			}
		}
	}
}

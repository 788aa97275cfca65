using UnityEngine;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// Turns spare respawns into hostage and hunter points once a quest index is passed, then into
/// zombie points later, and removes all of them after the last quest.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Hostages-Hunters-Zombies")]

public class HostagesHuntersZombies : MonoBehaviour {

	//List of respawns which were active at min quest index and from which hostages and hunters arrays will be created
	public EnemyMassRespawn[] respawnsToReuse;
	//Gameobject under which are respawns for new quest
	public GameObject respawnsRoot;
	//Min quest index
	public int minQuestIndex = 1;
	//How many hostages will be select from respawnsToReuse array
	public int hostagesNumber = 2;
	//How many hunters will be select from respawnsToReuse array
	public int huntersNumber = 2;
	//Hunters prefabs 
	public GameObject[] hunterPrefabs;

	//Which respawns will sppaw zombies at persecifira quest
	public bool makeZombies = true;
	//Min quest index when will be able to spawn zombies
	public int minZombiesQuestIndex = 2;
	//Min zombies per respawn spawn
	public int minZombiesPerRespawn = 1;
	//Max zombies per respawn spawn
	public int maxZombiesPerRespawn = 3;
	//Zombies prefabs
	public GameObject[] zombiesPrefabs;
	
	//After quest index has been passed script is destroyed
	public int maxQuestIndex = 16;
	
	List<EnemyMassRespawn> hostages = new List<EnemyMassRespawn>();
	List<EnemyMassRespawn> hunters = new List<EnemyMassRespawn>();
	
	//Script has been used
	bool used;
	//Script is busy
	bool busy;
	//The gameobject under which every respawn will be childs
	GameObject newRoot;
	
	/* MonoBehaviour overrides */
	
	// Update is called once per frame
	public virtual void Update () {
		//If last quest is done then destroy script
		if(GameStatus.currQuestIndex >= maxQuestIndex && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[maxQuestIndex].questState == QuestState.Done) {
			// Only destroys itself once the new respawns exist; if they were never made, the check
			// repeats every frame.
			if(newRoot != null) {
				GameObject.Destroy(newRoot);
				GameObject.Destroy(this);
			}
		} else {
			//If script is not used then reuse 
			if(!used && GameStatus.currQuestIndex > minQuestIndex && !respawnsRoot.activeSelf) {
				used = true;
				StartCoroutine_Auto(Reuse());
			}
			
			//If we can spawn zombies then spawn zombies
			if(makeZombies && !busy && newRoot != null && GameStatus.currQuestIndex > minZombiesQuestIndex && !respawnsRoot.activeSelf) {
				busy = true;
				MakeZombies();
			}
		}
	}
	
	/// <summary>
	/// When player has reach persecifica quest index select respawns for spawning hostages and hunters
	/// </summary>
	public virtual IEnumerator Reuse () {
		// Each pick needs a distinct respawn, so fewer entries than hostages plus hunters would
		// make SelectRespawns loop forever.
		if(respawnsToReuse.Length < (hostagesNumber + huntersNumber)) {
			Debug.LogError(
				"respawnsToReuse length is less than hostages and hunters amount!", transform
			);
		} else {
			// Every copy has to exist before the setup loops below read the lists.
			yield return StartCoroutine(SelectRespawns());
			//Create 'main' parent gameobject
			newRoot = new GameObject("HostagesHuntersRespawns");
			//Every hostage respawns setup, so they will spawn always and will spawn more
			for(int i = 0; i < hostages.Count; i++) {
				// Copies are set to one enemy each, with no fixed spawn points, and are kept
				// within the hostage distance band around the player.
				hostages[i].timeTo = 0.95f;
				hostages[i].streetTrafficMode = false;
				hostages[i].setMinDistToPlayer = true;
				hostages[i].minDistanceToPlayer = LevelStatus.player.levelStateMachine.hostages.hostagesMinDistToPlayer;
				hostages[i].setMaxDistToPlayer = true;
				hostages[i].maxDistanceToPlayer = LevelStatus.player.levelStateMachine.hostages.hostagesMaxDistToPlayer;
				hostages[i].setPlayerLostDist = true;
				hostages[i].playerLostDistance = LevelStatus.player.levelStateMachine.hostages.hostagesPlayerLostDist;
				for (int j = 0; j < hostages[i].randomEnemy.Length; j++) {
					hostages[i].randomEnemy[j].minNumberOfEnemies = 1;
					hostages[i].randomEnemy[j].maxNumberOfEnemies = 1;
					hostages[i].randomEnemy[j].respawnPoint = new GameObject[0]; // Clear respawn points
				}
				hostages[i].disableInCaves = true;
				hostages[i].transform.parent = newRoot.transform;
			}

			//Same thing we do with hunters respawns
			for(int i = 0; i < hunters.Count; i++) {
				hunters[i].timeTo = 0.95f;
				hunters[i].streetTrafficMode = false;
				for (int j = 0; j < hunters[i].randomEnemy.Length; j++) {
					hunters[i].randomEnemy[j].minNumberOfEnemies = 1;
					hunters[i].randomEnemy[j].maxNumberOfEnemies = 1;
					hunters[i].randomEnemy[j].respawnPoint = new GameObject[0];
					// Each entry's prefab list is replaced with a new array of hunterPrefabs in
					// the same order.
					hunters[i].randomEnemy[j].enemyPrefab = new GameObject[hunterPrefabs.Length];
					for (int k = 0; k < hunters[i].randomEnemy[j].enemyPrefab.Length; k++) {
						hunters[i].randomEnemy[j].enemyPrefab[k] = hunterPrefabs[k];
					}
				}
				hunters[i].disableInCaves = true;
				hunters[i].selectEnemyWeapon = true;
				hunters[i].transform.parent = newRoot.transform;
			}
			yield return null;
		}
	}
	
	/// <summary>
	/// If enemy mass respawn can spawn zombies then find (if some zombies are alive) and spawn every zombie
	/// </summary>
	public virtual void MakeZombies () {
		int l;
		for (int i = 0; i < respawnsToReuse.Length; i++) {
			// Changes the original respawns in place instead of copies, then moves them under
			// newRoot so they are destroyed with it.
			respawnsToReuse[i].timeTo = 0.25f;
			respawnsToReuse[i].doNotSpawnIfBossAlive = true;
			respawnsToReuse[i].streetTrafficMode = false;
			respawnsToReuse[i].inRangeProbability = 0.65f;
			respawnsToReuse[i].prefabRecognition = Recognition.Enemy;
			for (int j = 0; j < respawnsToReuse[i].randomEnemy.Length; j++) {
				respawnsToReuse[i].randomEnemy[j].respawnDelayMin = 30;
				respawnsToReuse[i].randomEnemy[j].respawnDelayMax = 120;
				respawnsToReuse[i].randomEnemy[j].minNumberOfEnemies = minZombiesPerRespawn;
				respawnsToReuse[i].randomEnemy[j].maxNumberOfEnemies = maxZombiesPerRespawn;
				respawnsToReuse[i].randomEnemy[j].respawnRate = 180;
				// Every entry spawns between minZombiesPerRespawn and maxZombiesPerRespawn
				// zombies, with prefabs taken from zombiesPrefabs.
				respawnsToReuse[i].randomEnemy[j].enemyPrefab = new GameObject[zombiesPrefabs.Length];
				for (l = 0; l < respawnsToReuse[i].randomEnemy[j].enemyPrefab.Length;l++) {
					respawnsToReuse[i].randomEnemy[j].enemyPrefab[l] = zombiesPrefabs[l];
				}
			}
			respawnsToReuse[i].aiZone = 1;
			respawnsToReuse[i].transform.parent = newRoot.transform;
		}
	}
	
	/// <summary>
	/// Select randomly selects hostage respawns and hunter respawns to which reuse
	/// </summary>
	public virtual IEnumerator SelectRespawns () {
		// Makes at most one pick per frame; a pick that clashes is dropped and retried on the next
		// frame, so filling the lists can take several frames.
		while (true) {
			int k;
			int randomIndex;
			bool alreadyUsed;
			// Whether the randomly picked respawn is already in use
			alreadyUsed = false;
			GameObject newRespawn = null;
			if(hostages.Count < hostagesNumber) {
				// The first hostage needs no uniqueness check.
				if(hostages.Count == 0) {
					// Add the new respawn if no hostages exist yet
					randomIndex = Random.Range(0, respawnsToReuse.Length);
					newRespawn = Spawner.Spawn(
						respawnsToReuse[randomIndex].gameObject,
						respawnsToReuse[randomIndex].transform.position, 
						respawnsToReuse[randomIndex].transform.rotation
					);
					newRespawn.name = respawnsToReuse[randomIndex].gameObject.name;
					newRespawn.transform.parent = respawnsRoot.transform;
					hostages.Add(newRespawn.GetComponent<EnemyMassRespawn>());
				} else {
					// Find a unique respawn if any hostages exist already
					alreadyUsed = false;
					randomIndex = Random.Range(0, respawnsToReuse.Length);
					for(k = 0; k < hostages.Count; k++) {
						// Uniqueness is checked by name, so two source respawns with the same name
						// count as one and can never both be picked.
						if(hostages[k].gameObject.name == respawnsToReuse[randomIndex].gameObject.name) {
							alreadyUsed = true;
						}
					}
					if(!alreadyUsed) {
						// Add the new respawn if its name doesn't already exist
						newRespawn = Spawner.Spawn(
							respawnsToReuse[randomIndex].gameObject,
							respawnsToReuse[randomIndex].transform.position, 
							respawnsToReuse[randomIndex].transform.rotation
						);
						newRespawn.name = respawnsToReuse[randomIndex].gameObject.name;
						newRespawn.transform.parent = respawnsRoot.transform;
						hostages.Add(newRespawn.GetComponent<EnemyMassRespawn>());	
					}
				}
				
			} else if(hunters.Count < huntersNumber) {
				// Hunters use the same principle, but with the added constraint that they must be unqiue from hostages
				if(hunters.Count == 0) {
					// The first hunter only needs to differ from the hostages.
					alreadyUsed = false;
					randomIndex = Random.Range(0, respawnsToReuse.Length);
					for(k = 0; k < hostages.Count; k++) {
						if(hostages[k].gameObject.name == respawnsToReuse[randomIndex].gameObject.name) {
							alreadyUsed = true;
						}
					}
					if(!alreadyUsed) {
						newRespawn = Spawner.Spawn(
							respawnsToReuse[randomIndex].gameObject,
							respawnsToReuse[randomIndex].transform.position, 
							respawnsToReuse[randomIndex].transform.rotation
						);
						newRespawn.name = respawnsToReuse[randomIndex].gameObject.name;
						newRespawn.transform.parent = respawnsRoot.transform;
						hunters.Add(newRespawn.GetComponent<EnemyMassRespawn>());
					}
				} else {
					alreadyUsed = false;
					randomIndex = Random.Range(0, respawnsToReuse.Length);
					for(k = 0; k < hostages.Count; k++) {
						if(hostages[k].gameObject.name == respawnsToReuse[randomIndex].gameObject.name) {
							alreadyUsed = true;
						}
					}
					if(!alreadyUsed) {
						for(k = 0; k < hunters.Count; k++) {
							if(hunters[k].gameObject.name == respawnsToReuse[randomIndex].gameObject.name) {
								alreadyUsed = true;
							}
						}
						if(!alreadyUsed) {
							newRespawn = Spawner.Spawn(
								respawnsToReuse[randomIndex].gameObject,
								respawnsToReuse[randomIndex].transform.position, 
								respawnsToReuse[randomIndex].transform.rotation
							);
							newRespawn.name = respawnsToReuse[randomIndex].gameObject.name;
							newRespawn.transform.parent = respawnsRoot.transform;
							hunters.Add(newRespawn.GetComponent<EnemyMassRespawn>());
						}
					}
				}
				
			} else {
				// Exit
				break;
			}
			yield return null;
		}
	}
}

// The level's spawners as the inspector holds them: EnemyRespawn sends a whole wave at once (RandomEnemy: its
// prefabs on a circle or a grid around one of its points), EnemyMassRespawn sends a group one by one
// (RandomMassEnemy: a random count of random prefabs); both spawn only where the player can't see it happen, keep
// within the level's limits of living enemies and friends, hide and show what they spawned by distance and count
// the living. Their prefabs are the other builders' characters, made inactive. In the level: a wolf pack in the
// north-west woods, reinforcements for the player's side at the beach camp (each in one of its headgears, picked by
// RandomActivator; they join the player when he comes near, and the news comes when one of them reaches the camp:
// DesuredAITrigger), the village east of the start whose people come out during the first quest and, from the second
// on, turn into hostages to save, the hunters after them and zombies (HostagesHuntersZombies), and the level's
// limits.
using UnityEngine;

public static class SpawnersBuilder
{
	public static void Build()
	{
		LevelStatus level = Object.FindObjectOfType<LevelStatus>();
		level.maxEnemiesOnLevel = 12;
		level.maxFriendsOnLevel = 4;
		UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;

		GameObject wolf = Prefab(AnimalsBuilder.Wolf(Vector3.zero).gameObject);
		EnemyMassRespawn wolves = Pack("WolfPack", new Vector3(-90, 0, 90), new GameObject[] { wolf }, 2, 4, new Vector3(-100, 0, 95), new Vector3(-85, 0, 105));
		// A night's sleep in the bed (SleepBuilder) starts the wolf pack over.
		GoSleep bed = Object.FindObjectOfType<GoSleep>();
		if (bed != null) bed.respawnsToRestart = wolves.gameObject;
		GameObject soldier = Prefab(Headgear(AlliesBuilder.Soldier("Reinforcement", Vector3.zero, 0, rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody()).gameObject));
		EnemyRespawn reinforcements = Waves("Reinforcements", new Vector3(-40, 0, -40), new GameObject[] { soldier, soldier }, new Vector3(-50, 0, -50), new Vector3(-30, 0, -55));
		reinforcements.setPlayerLostDist = true;
		reinforcements.playerLostDistance = 25;
		// They march to the camp on their own, where the news comes as the first of them arrives.
		reinforcements.randomEnemy[0].waypointsGroupName = new string[] { "ToTheCamp" };
		EnemyBuilder.Waypoints("ToTheCamp", 10, new Vector3(-32, 0, -26));
		Arrival(new Vector3(-32, 0, -26), "Reinforcements", "Reinforcements have reached the camp");

		Transform dead = EnemyBuilder.DeadBody();
		GameObject villager = Prefab(AlliesBuilder.Citizen("Villager", Vector3.zero, 0).gameObject);
		GameObject hunter = Prefab(EnemyBuilder.Soldier("Hunter", Vector3.zero, 0, "Shared", rifle.bullet[0], rifle.emptyHull, dead).gameObject);
		GameObject zombie = Prefab(EnemyBuilder.Soldier("Zombie", Vector3.zero, 0, "Shared", rifle.bullet[0], rifle.emptyHull, dead).gameObject);
		Rescue(new Vector3(70, 0, 10), villager, hunter, zombie, new Vector3(85, 0, 0), new Vector3(85, 0, 25), new Vector3(55, 0, 30));
	}

	// The late-game rescue: four village respawns (each sends one of its people out at a hiding place while the first
	// quest runs; their root is switched off from the second quest on by its QuestsAndLevelObjects). Then
	// HostagesHuntersZombies copies two of them into hostage respawns (kept at the Hostages distances, for a
	// SaveCitizen to take in) and two into hunter respawns, turns the four into zombie respawns, and takes it all away
	// once the last quest is done.
	public static HostagesHuntersZombies Rescue(Vector3 village, GameObject villager, GameObject hunter, GameObject zombie, params Vector3[] hidingPlaces)
	{
		GameObject root = new GameObject("VillageRespawns");
		EnemyMassRespawn[] respawns = new EnemyMassRespawn[4];
		for (int i = 0; i < respawns.Length; i++)
		{
			respawns[i] = Pack("Village" + i, village + Quaternion.Euler(0, 90 * i, 0) * new Vector3(6, 0, 0), new GameObject[] { villager }, 1, 1);
			respawns[i].transform.parent = root.transform;
			respawns[i].randomEnemy[0].invSpawnPoint = Points(respawns[i].gameObject, hidingPlaces);
		}
		QuestsAndLevelObjects quests = new GameObject("VillageQuestObjects").AddComponent<QuestsAndLevelObjects>();
		quests.questObjects = new QuestObjects[]
		{
			new QuestObjects { objectsToActivate = new[] { root }, objectsToDeactivate = new GameObject[0] },
			new QuestObjects { objectsToActivate = new GameObject[0], objectsToDeactivate = new[] { root } },
		};
		Designer.Serialized(quests);

		HostagesHuntersZombies rescue = new GameObject("HostagesHuntersZombies").AddComponent<HostagesHuntersZombies>();
		rescue.respawnsToReuse = respawns;
		rescue.respawnsRoot = root;
		rescue.minQuestIndex = 0;
		rescue.hunterPrefabs = new GameObject[] { hunter };
		rescue.minZombiesQuestIndex = 0;
		rescue.zombiesPrefabs = new GameObject[] { zombie };
		rescue.maxQuestIndex = 1;
		return rescue;
	}

	// A soldier's headgear: helmet, cap or beret on his head, one of them shown (RandomActivator, picked anew each
	// time a copy wakes).
	public static GameObject Headgear(GameObject soldier)
	{
		Transform head = soldier.transform.Find("Hips/Spine/Neck/Head");
		RandomActivator pick = head.gameObject.AddComponent<RandomActivator>();
		pick.objects = new GameObject[3];
		string[] names = { "Helmet", "Cap", "Beret" };
		for (int i = 0; i < names.Length; i++)
		{
			pick.objects[i] = Designer.Child(head.gameObject, names[i], new Vector3(0, 0.1f, 0));
			pick.objects[i].AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = names[i] };
		}
		return soldier;
	}

	// A place that allies from the named spawner may reach (DesuredAITrigger): the first to come sends Action to a
	// Trigger that shows the news.
	public static DesuredAITrigger Arrival(Vector3 position, string respawnPath, string news)
	{
		// Knee-high, so it does not stand in the way of anyone's line of sight.
		GameObject spot = DoorsBuilder.Zone("Arrival", position, new Vector3(6, 1, 6));
		Trigger trigger = Designer.Child(spot, "News", Vector3.zero).AddComponent<Trigger>();
		trigger.triggerType = TriggerType.OnDetonate;
		trigger.actionType = ActionType.InfoText;
		trigger.infoText = news;
		trigger.oneTimeUse = true;
		DesuredAITrigger arrival = spot.AddComponent<DesuredAITrigger>();
		arrival.respawnPath = respawnPath;
		arrival.actionObject = trigger.gameObject;
		return arrival;
	}

	// A character made into a prefab: inactive, so only its spawned copies wake.
	public static GameObject Prefab(GameObject character)
	{
		character.SetActive(false);
		return Engine.MakePrefab(character);
	}

	// A wave respawner: each of the prefabs once, on a circle around one of the points.
	public static EnemyRespawn Waves(string name, Vector3 position, GameObject[] prefabs, params Vector3[] points)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		EnemyRespawn respawn = go.AddComponent<EnemyRespawn>();
		respawn.oneTimeRespawn = false;
		respawn.spawnRange = 40;
		respawn.randomEnemy = new RandomEnemy[] { new RandomEnemy { enemyPrefab = prefabs, respawnPoint = Points(go, points), respawnDelayMin = 1, respawnDelayMax = 2, radius = 2, respawnSound = Designer.Clip("Reinforcements", 1f) } };
		Designer.Serialized(respawn);
		return respawn;
	}

	// A mass respawner: min to max of the prefabs, one at a time, at random points.
	public static EnemyMassRespawn Pack(string name, Vector3 position, GameObject[] prefabs, int min, int max, params Vector3[] points)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		EnemyMassRespawn respawn = go.AddComponent<EnemyMassRespawn>();
		respawn.oneTimeRespawn = false;
		respawn.spawnRange = 60;
		respawn.randomEnemy = new RandomMassEnemy[] { new RandomMassEnemy { enemyPrefab = prefabs, respawnPoint = Points(go, points), minNumberOfEnemies = min, maxNumberOfEnemies = max, startRateEnemies = 1, respawnRate = 2, respawnSound = Designer.Clip("WolfHowl", 2f) } };
		Designer.Serialized(respawn);
		return respawn;
	}

	static GameObject[] Points(GameObject spawner, Vector3[] points)
	{
		GameObject[] result = new GameObject[points.Length];
		for (int i = 0; i < points.Length; i++)
		{
			result[i] = Designer.Child(spawner, "SpawnPoint" + i, Vector3.zero);
			result[i].transform.position = points[i];
		}
		return result;
	}
}

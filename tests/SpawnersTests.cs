using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Enemy spawners in a level with the player: waves and groups spawned out of the player's sight, within the
// level's limits of living enemies and friends, counted while they live, and started over; what they spawn and where
// it goes (RandomActivator, DesuredAITrigger), and the late-game rescue that reuses them (HostagesHuntersZombies).
public class SpawnersTests
{
	public SpawnersTests()
	{
		Engine.Reset();
		LevelStatus.waypoints.Clear();
	}

	[Fact]
	public void WaveOfFriendsComesBehindTheCameraIsCountedAndComesAgainOnRestart()
	{
		EnemyRespawn respawn = null;
		TestLevel.Load(() =>
		{
			WorldBuilder.Build();
			Object.FindObjectOfType<LevelStatus>().maxFriendsOnLevel = 3;
			UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
			GameObject soldier = SpawnersBuilder.Prefab(AlliesBuilder.Soldier("Reinforcement", Vector3.zero, 0, rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody()).gameObject);
			// One point in sight but too near the player, one close but behind the camera.
			respawn = SpawnersBuilder.Waves("Reinforcements", new Vector3(0, 0, 5), new GameObject[] { soldier, soldier, soldier }, new Vector3(0, 0, 3), new Vector3(0, 0, -9));
		});

		Engine.RunFrames(250);
		Assert.Equal(3, respawn.arr.Count);
		Assert.Equal(3, LevelStatus.friendAliveCount);
		foreach (GameObject friend in respawn.arr)
			Assert.True(Vector3.Distance(friend.transform.position, new Vector3(0, 0, -9)) < 2.5f);
		Assert.Contains(respawn.randomEnemy[0].respawnSound, AudioSource.allClipsPlayed);

		GameObject first = respawn.arr[0];
		first.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(150);
		Assert.Equal(2, LevelStatus.friendAliveCount);
		Assert.Equal(2, respawn.arr.Count);

		// Started over: the living are taken away and a new wave comes.
		GameObject second = respawn.arr[0];
		respawn.SendMessage("RestartRespawn");
		Engine.RunFrames(200);
		Assert.True(second == null);
		Assert.Equal(3, respawn.arr.Count);
		Assert.Equal(3, LevelStatus.friendAliveCount);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GroupSpawnsOneByOneUpToTheEnemyLimitAndReplacesTheDead()
	{
		EnemyMassRespawn pack = null;
		TestLevel.Load(() =>
		{
			WorldBuilder.Build();
			Object.FindObjectOfType<LevelStatus>().maxEnemiesOnLevel = 2;
			GameObject wolf = SpawnersBuilder.Prefab(AnimalsBuilder.Wolf(Vector3.zero).gameObject);
			pack = SpawnersBuilder.Pack("WolfPack", new Vector3(0, 0, 40), new GameObject[] { wolf }, 4, 4, new Vector3(10, 0, 45), new Vector3(-10, 0, 45));
			pack.randomEnemy[0].respawnRate = 0.5f;
		});

		Engine.RunFrames(300);
		Assert.Equal(2, pack.arr.Count);
		Assert.Equal(2, LevelStatus.enemyAliveCount);

		pack.arr[0].SendMessage("ApplyDamage", new DamageInfo(500, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(300);
		Assert.Equal(3, pack.respawnedEnemies);
		Assert.Equal(2, LevelStatus.enemyAliveCount);
		Assert.Equal(2, pack.arr.Count);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AnAllyOfTheWaveWearsOneHeadgearAndReachingThePlaceBringsTheNews()
	{
		// The level's spawners, the player on his way to the beach camp.
		Player player = TestLevel.Load(() =>
		{
			WorldBuilder.Build();
			SpawnersBuilder.Build();
		}, () => PlayerBuilder.Build(new Vector3(-20, 0, -12), 0));
		EnemyRespawn respawn = GameObject.Find("Reinforcements").GetComponent<EnemyRespawn>();

		for (int i = 0; i < 150 && respawn.arr.Count == 0; i++) Engine.RunFrames(1);
		Assert.Equal(2, respawn.arr.Count);
		Transform head = respawn.arr[0].transform.Find("Hips/Spine/Neck/Head");
		Assert.Single(new[] { "Helmet", "Cap", "Beret" }, gear => head.Find(gear).gameObject.activeSelf);
		Assert.NotEqual("Reinforcements have reached the camp", player.playerGUI.infoTextGUI.text);
		// They march to the camp out of the player's sight.
		Engine.RunFrames(600);
		Assert.Equal("Reinforcements have reached the camp", player.playerGUI.infoTextGUI.text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FromTheSecondQuestTheVillageSendsHostagesAndTheirHuntersThenZombiesUntilTheLastQuestIsDone()
	{
		HostagesHuntersZombies rescue = null;
		GameObject villager = null, hunter = null, zombie = null;
		try
		{
			TestLevel.Load(() =>
			{
				WorldBuilder.Build();
				// A game saved during the second quest.
				GameStatus.currQuestIndex = 1;
				UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
				Transform dead = EnemyBuilder.DeadBody();
				villager = SpawnersBuilder.Prefab(AlliesBuilder.Citizen("Villager", Vector3.zero, 0).gameObject);
				hunter = SpawnersBuilder.Prefab(EnemyBuilder.Soldier("Hunter", Vector3.zero, 0, "Shared", rifle.bullet[0], rifle.emptyHull, dead).gameObject);
				zombie = SpawnersBuilder.Prefab(EnemyBuilder.Soldier("Zombie", Vector3.zero, 0, "Shared", rifle.bullet[0], rifle.emptyHull, dead).gameObject);
				rescue = SpawnersBuilder.Rescue(new Vector3(0, 0, 20), villager, hunter, zombie, new Vector3(-8, 0, -10), new Vector3(8, 0, -10));
			});
			Hostages hostages = LevelStatus.player.levelStateMachine.hostages;
			Engine.RunFrames(20);

			// Four different village respawns copied: two send hostages, two hunters; the village's own send zombies.
			GameObject root = GameObject.Find("HostagesHuntersRespawns");
			List<EnemyMassRespawn> copies = new List<EnemyMassRespawn>(root.GetComponentsInChildren<EnemyMassRespawn>());
			copies.RemoveAll(r => System.Array.IndexOf(rescue.respawnsToReuse, r) >= 0);
			Assert.Equal(4, copies.Count);
			Assert.Equal(4, copies.ConvertAll(r => r.name).Distinct().Count());
			Assert.Equal(2, copies.Count(r => r.setPlayerLostDist && r.playerLostDistance == hostages.hostagesPlayerLostDist && r.randomEnemy[0].enemyPrefab[0] == villager));
			Assert.Equal(2, copies.Count(r => r.randomEnemy[0].enemyPrefab[0] == hunter));
			Assert.All(rescue.respawnsToReuse, r => Assert.True(r.transform.parent == root.transform && r.randomEnemy[0].enemyPrefab[0] == zombie));

			// Out come two hostages, held at the hostage distances, and two hunters (who shoot at them).
			System.Func<bool> hostagesAndHunters = () => Object.FindObjectsOfType<FriendlyAI>().Count(f => f.playerLostDistance == hostages.hostagesPlayerLostDist) == 2
				&& Object.FindObjectsOfType<EnemyAI>().Count(e => e.name == "Hunter(Clone)") == 2;
			for (int i = 0; i < 300 && !hostagesAndHunters(); i++) Engine.RunFrames(1);
			Assert.True(hostagesAndHunters());

			LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[1].questState = QuestState.Done;
			Engine.RunFrames(2);
			Assert.True(root == null && rescue == null);
			Assert.Empty(Engine.exceptions);
		}
		finally { GameStatus.currQuestIndex = -1; }
	}
}

/*
 * Tests the friendly soldier AI in a test level: each test builds one sergeant armed from the
 * player's rifle, runs frames, and measures distances on the ground only. The first test checks
 * that he follows the player and shoots a tagged enemy, and the second sends a recruit away and
 * back to his slot.
 */
using UnityEngine;
using Xunit;

// Allies and recruits: the host's friendly soldier next to the player in a level.
public class FriendlyAITests
{
	public FriendlyAITests()
	{
		// Each test starts from a fresh engine, and the shared waypoint list is emptied so none
		// carries over.
		Engine.Reset();
		LevelStatus.waypoints.Clear();
	}

	static FriendlyAI Sergeant(Vector3 position)
	{
		FriendlyAI soldier = null;
		TestLevel.Load(() =>
		{
			UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
			soldier = AlliesBuilder.Soldier("Sergeant", position, 0, rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody());
		});
		return soldier;
	}

	static float FlatDistance(Vector3 a, Vector3 b)
	{
		// Vector3 is passed by value, so zeroing the heights here leaves the callers' positions
		// unchanged.
		a.y = 0; b.y = 0;
		return Vector3.Distance(a, b);
	}

	[Fact]
	public void FriendFollowsThePlayerAndShootsAnEnemyInRange()
	{
		FriendlyAI ai = Sergeant(new Vector3(0, 0, -20));
		UniversalGun gun = ai.GetComponentInChildren<UniversalGun>();
		ai.minDistanceToPlayer = 3;
		ai.maxDistanceToPlayer = 6;
		ai.playerLostDistance = 50;

		Engine.RunFrames(300);
		Assert.True(ai.playerDetected);
		Assert.True(FlatDistance(ai.transform.position, LevelStatus.player.playerTransform.position) < 6f);
		// A full clip shows he held fire while no enemy was near.
		Assert.Equal(gun.bulletsPerClip, gun.bulletsLeft);

		Vector3 at = ai.transform.position;
		GameObject enemy = new GameObject("Enemy");
		enemy.tag = "Enemy";
		// The enemy stands 10 units to his side at about chest height.
		enemy.transform.position = new Vector3(at.x + 10, 1.5f, at.z);
		enemy.AddComponent<SphereCollider>().radius = 0.4f;
		Engine.RunFrames(200);
		Assert.True(ai.wasDetected);
		Assert.True(gun.bulletsLeft < gun.bulletsPerClip);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RecruitSentAwayReturnsToItsSlotOnTheOrder()
	{
		FriendlyAI ai = Sergeant(new Vector3(3, 0, -3));
		ai.isRecruit = true;
		ai.minDistanceToPlayer = 4;
		ai.maxDistanceToPlayer = 10;
		ai.playerLostDistance = 60;
		ai.SendMessage("CommandMove", new Vector3(10, 0, 10));
		Engine.RunFrames(300);

		ai.SendMessage("CommandReturn");
		Engine.RunFrames(400);
		Assert.False(ai.commandMove);
		Vector3 slot = LevelStatus.player.playerTransform.position + ai.offsetFromPlayer;
		Assert.True(FlatDistance(ai.transform.position, slot) < 2f);
		Assert.Empty(Engine.exceptions);
	}
}

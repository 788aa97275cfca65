using System;
using System.Reflection;
using UnityEngine;
using Xunit;

// A gun stand-in on the friend's weapon: counts the "Fire" broadcasts of its bursts.
public class FriendlyAITestGun : MonoBehaviour
{
	public int fired;
	public void Fire() { fired++; }
}

// Allies and recruits: a FriendlyAI soldier built as a scene holds it (controller, motor, damage, weapons,
// animation, AI), next to a player, on flat ground.
public class FriendlyAITests
{
	public FriendlyAITests()
	{
		Engine.Reset();
		LevelStatus.underwaterScript = null;
		LevelStatus.fight = false;
	}

	// Unity's serializer gives a scene object's unset arrays as empty ones; code-built objects get null.
	static void EmptyArrays(object o, int depth = 0)
	{
		if (o == null || depth > 3) return;
		foreach (FieldInfo f in o.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
		{
			if (f.IsInitOnly) continue;
			object v = f.GetValue(o);
			if (f.FieldType.IsArray && v == null) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
			else if (v != null && !f.FieldType.IsArray && f.FieldType.IsClass && f.FieldType != typeof(string)
				&& !typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && f.FieldType.IsDefined(typeof(SerializableAttribute), false))
				EmptyArrays(v, depth + 1);
		}
	}

	static GameObject Scene(out GameObject playerBody)
	{
		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);

		playerBody = new GameObject("Player");
		playerBody.tag = "Player";
		playerBody.transform.position = new Vector3(0, 1, 0);
		playerBody.AddComponent<CharacterController>();
		// The Player script itself stays asleep here; only the parts of it that allies read are set.
		GameObject holder = new GameObject("PlayerScript");
		holder.SetActive(false);
		Player player = holder.AddComponent<Player>();
		player.playerObject = playerBody;
		player.playerTransform = playerBody.transform;
		LevelStatus.player = player;
		return ground;
	}

	static FriendlyAI Soldier(Vector3 position, out FriendlyAITestGun gun)
	{
		GameObject go = new GameObject("Soldier");
		go.transform.position = position;
		go.AddComponent<CharacterController>();
		go.AddComponent<CharacterMotor>();
		go.AddComponent<AudioSource>();
		go.AddComponent<Animator>();
		CharacterDamage cd = go.AddComponent<CharacterDamage>();
		cd.isEnemy = false;

		GameObject eye = new GameObject("Eye");
		eye.tag = "Friend";
		eye.transform.parent = go.transform;
		eye.transform.localPosition = new Vector3(0, 1.2f, 0);

		GameObject weapon = new GameObject("Rifle");
		weapon.transform.parent = go.transform;
		gun = weapon.AddComponent<FriendlyAITestGun>();
		AIWeapons weapons = go.AddComponent<AIWeapons>();
		weapons.weapons = new GameObject[] { weapon };
		AIAnimation anim = go.AddComponent<AIAnimation>();
		anim.aiAnims[0] = new AIAnims();

		FriendlyAI ai = go.AddComponent<FriendlyAI>();
		ai.lookFrom = eye.transform;
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>()) EmptyArrays(mb);
		return ai;
	}

	static GameObject Enemy(Vector3 position)
	{
		GameObject enemy = new GameObject("Enemy");
		enemy.tag = "Enemy";
		enemy.transform.position = position;
		enemy.AddComponent<SphereCollider>().radius = 0.4f;
		return enemy;
	}

	static float FlatDistance(Vector3 a, Vector3 b)
	{
		a.y = 0; b.y = 0;
		return Vector3.Distance(a, b);
	}

	[Fact]
	public void FriendFollowsThePlayerAndShootsAnEnemyInRange()
	{
		GameObject playerBody = null;
		FriendlyAI ai = null;
		FriendlyAITestGun gun = null;
		Engine.Build(() =>
		{
			Scene(out playerBody);
			ai = Soldier(new Vector3(0, 1, -20), out gun);
			ai.minDistanceToPlayer = 3;
			ai.maxDistanceToPlayer = 6;
			ai.playerLostDistance = 50;
		});

		Engine.RunFrames(300);
		Assert.True(ai.playerDetected);
		Assert.True(Vector3.Distance(ai.transform.position, playerBody.transform.position) < 6f);
		Assert.Equal(0, gun.fired);

		Vector3 at = ai.transform.position;
		Enemy(new Vector3(at.x + 10, 2.2f, at.z));
		Engine.RunFrames(200);
		Assert.True(gun.fired > 0);
		Assert.True(ai.wasDetected);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RecruitMovesWhereOrderedAndReturnsToItsSlot()
	{
		GameObject playerBody = null;
		FriendlyAI ai = null;
		FriendlyAITestGun gun;
		Engine.Build(() =>
		{
			Scene(out playerBody);
			ai = Soldier(new Vector3(3, 1, -3), out gun);
			ai.isRecruit = true;
			ai.offsetFromPlayer = new Vector3(1.5f, 0, -1.5f);
			ai.minDistanceToPlayer = 4;
			ai.maxDistanceToPlayer = 10;
			ai.playerLostDistance = 60;
		});
		Engine.RunFrames(10);

		Vector3 point = new Vector3(10, 0, 10);
		ai.SendMessage("CommandMove", point);
		Engine.RunFrames(400);
		Assert.True(ai.commandMove);
		Assert.True(ai.commandMoveReached);
		Assert.True(FlatDistance(ai.transform.position, point) < 2f);

		ai.SendMessage("CommandReturn");
		Engine.RunFrames(400);
		Assert.False(ai.commandMove);
		Vector3 slot = playerBody.transform.position + new Vector3(1.5f, 0, -1.5f);
		Assert.True(FlatDistance(ai.transform.position, slot) < 2f);
		Assert.Empty(Engine.exceptions);
	}
}

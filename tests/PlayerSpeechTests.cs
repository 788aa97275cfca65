using UnityEngine;
using Xunit;

// The player's voice and auto-aim: PlayerSpeech on the player object as a level holds it.
public class PlayerSpeechTests
{
	public PlayerSpeechTests()
	{
		Engine.Reset();
		PlayerSpeech.ClearStatics();
		LevelStatus.player = null;
		LevelStatus.gameStatus = null;
		LevelStatus.underwaterScript = null;
	}

	static PlayerSpeech PlayerWithSpeech()
	{
		GameObject body = new GameObject("Player");
		body.tag = "Player";
		body.transform.position = new Vector3(0, 1, 0);
		body.AddComponent<CharacterController>();
		body.AddComponent<AudioSource>();
		GameObject eye = new GameObject("Eye");
		eye.transform.parent = body.transform;
		eye.transform.localPosition = new Vector3(0, 1.3f, 0);
		PlayerSpeech speech = body.AddComponent<PlayerSpeech>();
		speech.lookFrom = eye.transform;
		return speech;
	}

	// An enemy soldier: its damage script on the root, the Enemy-tagged head that is aimed at.
	static Transform EnemySoldier(string name, Vector3 position)
	{
		GameObject root = new GameObject(name);
		root.transform.position = position;
		root.AddComponent<AudioSource>();
		root.AddComponent<CharacterDamage>().dieSound = new AudioClip[0];
		GameObject head = new GameObject(name + "Head");
		head.tag = "Enemy";
		head.transform.parent = root.transform;
		head.transform.localPosition = new Vector3(0, 1.3f, 0);
		head.AddComponent<SphereCollider>().radius = 0.3f;
		return head.transform;
	}

	[Fact]
	public void AutoAimPicksTheEnemyNearestTheAimAndDropsItWhenItDies()
	{
		Transform near = null, far = null;
		Engine.Build(() =>
		{
			GameObject status = new GameObject("GameStatus");
			status.SetActive(false);
			GameStatus gameStatus = status.AddComponent<GameStatus>();
			gameStatus.autoAim.autoAiming = true;
			LevelStatus.gameStatus = gameStatus;
			PlayerWithSpeech();
			far = EnemySoldier("Left", new Vector3(-6, 1, 8));
			near = EnemySoldier("Ahead", new Vector3(2, 1, 10));
		});

		Engine.RunFrames(3);
		Assert.True(PlayerSpeech.autoAim);
		Assert.True(PlayerSpeech.enemy == near);
		Assert.True(Vector3.Dot(PlayerSpeech.targetDir, (near.position - new Vector3(0, 1, 0)).normalized) > 0.999f);

		near.root.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.zero, DamageType.Bullet, false));
		Engine.RunFrames(2);
		Assert.True(PlayerSpeech.enemy == far);

		far.root.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.zero, DamageType.Bullet, false));
		Engine.RunFrames(2);
		Assert.True(PlayerSpeech.enemy == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void HealthPickupMessageSaysAVoiceLine()
	{
		PlayerSpeech speech = null;
		AudioClip line = AudioClip.Create("feelingBetter", 44100, 1, 44100, false);
		Engine.Build(() =>
		{
			speech = PlayerWithSpeech();
			speech.healthSound = new AudioClip[] { line };
		});
		Engine.RunFrames(2);

		speech.SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver);
		Engine.RunFrames(20);
		Assert.Contains(line, speech.GetComponent<AudioSource>().clipsPlayed);
		Assert.True(PlayerSpeech.playing);
		Engine.RunFrames(60);
		Assert.False(PlayerSpeech.playing);
		Assert.Empty(Engine.exceptions);
	}
}

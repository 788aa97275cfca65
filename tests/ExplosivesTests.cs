/*
 * Tests props that break and explode, blasts and traps. Each test either builds a level through
 * DoorsAndTriggersTests.Level with ExplosivesBuilder, or builds bare objects inside Engine.Build.
 * It then advances time with Engine.RunFrames and checks hit points, sounds, GUI lines and spawned
 * clones. Every test ends by asserting that no exception was caught in any frame.
 */
using UnityEngine;
using Xunit;

// Explosives and destructibles: props that break and blow up, blasts and traps, as a level holds them.
public class ExplosivesTests
{
	/// <summary>
	/// xUnit makes a new instance for each test, so this runs before every test. The tank test
	/// counts on enemiesKilled starting at 0, so that a single kill reads as 1.
	/// </summary>
	public ExplosivesTests()
	{
		Engine.Reset();
		LevelStatus.player = null;
		GameStatus.enemiesKilled = 0;
	}

	/// <summary>
	/// Engine.MakePrefab turns the object into a prefab, so what the game spawns from it is found
	/// by name plus "(Clone)".
	/// </summary>
	static GameObject Prefab(string name, params System.Type[] components)
	{
		GameObject go = new GameObject(name, components);
		return Engine.MakePrefab(go);
	}

	/// <summary>
	/// Builds a bare damageable box at the given position, starting at full health with hit points
	/// equal to its maximum.
	/// </summary>
	static DamageReceiver Prop(string name, Vector3 position, float hitPoints)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>();
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.maximumHitPoints = receiver.hitPoints = hitPoints;
		receiver.brokenPoints = 0;
		return receiver;
	}

	[Fact]
	public void ShotTankBreaksLetsItsCrewOutThenBlowsUpSparingWhatTheSandbagsShelter()
	{
		DoorsAndTriggersTests.Level(() => ExplosivesBuilder.Build());
		DamageReceiver tank = GameObject.Find("Tank").GetComponent<DamageReceiver>();
		DamageReceiver open = GameObject.Find("AmmoCrate").GetComponent<DamageReceiver>();
		DamageReceiver hidden = GameObject.Find("ShelteredCrate").GetComponent<DamageReceiver>();

		// 80 bullet damage breaks the tank without destroying it. The 52 frames give its crewman
		// time to spawn and reach his spot.
		tank.SendMessage("ApplyDamage", new DamageInfo(80, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(52);
		Assert.True(tank.broken);
		Assert.Contains(tank.brokenSound, tank.GetComponent<AudioSource>().clipsPlayed);
		Assert.True(Vector3.Distance(new Vector3(-115, 0, -16), GameObject.Find("Tankman(Clone)").transform.position) < 0.1f);

		// Another 30 damage destroys the tank, counts one kill and leaves its TankBlast behind.
		tank.SendMessage("ApplyDamage", new DamageInfo(30, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(2);
		Assert.True(tank == null);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.NotNull(GameObject.Find("TankBlast(Clone)"));
		// Its loot bounces out, not to be picked up while it moves, and comes to rest on the ground.
		DroppableMover drop = (DroppableMover)Object.FindObjectOfType(typeof(DroppableMover));
		Assert.True(drop.busy && drop.transform.position.y > 0.5f);
		// Both crates start at 200. The open one is expected to lose half of 250 (ending at 75),
		// and the sandbagged one half of 15 (ending at 192.5).
		Assert.Equal(200 - 0.5f * 250, open.hitPoints, 2);
		Assert.Equal(200 - 0.5f * 15, hidden.hitPoints, 2);
		float push = -open.GetComponent<Rigidbody>().velocity.x;
		Assert.True(push > 0);
		// The sheltered crate's x velocity is the open crate's push scaled by 350/3500, a tenth of
		// it.
		Assert.Equal(push * 350 / 3500, hidden.GetComponent<Rigidbody>().velocity.x, 3);
		Engine.RunFrames(260);
		Assert.False(drop.busy);
		Assert.Equal(0f, drop.transform.position.y, 1);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void LaserTrapAndSwingingLogHurtWhatTheyTouch()
	{
		DamageReceiver guard = null, barrel = null;
		// The laser's mask of -1 takes every layer. The log is a trigger sphere moving at 5 per
		// second along +z, from z -2 toward the barrel at z 0.
		Engine.Build(() =>
		{
			guard = Prop("Guard", new Vector3(0, 1, 5), 1000);
			guard.GetComponent<BoxCollider>().size = new Vector3(1, 4, 1);
			LaserTrap laser = new GameObject("Laser", typeof(LineRenderer)).AddComponent<LaserTrap>();
			laser.damageLayerMask = -1;
			laser.hitEffect = Prefab("Sparks");

			barrel = Prop("Barrel", new Vector3(10, 0, 0), 100);
			GameObject log = new GameObject("Log");
			log.transform.position = new Vector3(10, 0, -2);
			log.AddComponent<SphereCollider>().isTrigger = true;
			Rigidbody body = log.AddComponent<Rigidbody>();
			body.useGravity = false;
			body.velocity = new Vector3(0, 0, 5);
			MeleeStrike strike = log.AddComponent<MeleeStrike>();
			strike.isCharacter = false; strike.damage = 40; strike.considerSpeed = true; strike.damageLayers = -1;
		});
		Engine.RunFrames(20);

		// After 20 frames the guard has lost 150 and the barrel 40, the log's damage. Ten frames
		// later the guard has lost another 150, from 850 to 700.
		Assert.Equal(850f, guard.hitPoints);
		Assert.Equal(60f, barrel.hitPoints);
		Assert.NotNull(GameObject.Find("Sparks(Clone)"));
		Engine.RunFrames(10);
		Assert.Equal(700f, guard.hitPoints);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PlayerArmsTheChargeAndDefusesItWhileAnotherTimedChargeBlows()
	{
		Player player = DoorsAndTriggersTests.Level(() => ExplosivesBuilder.Build());
		Bomb charge = GameObject.Find("Charge").GetComponent<Bomb>();
		MeshRenderer mesh = charge.GetComponentInChildren<MeshRenderer>();
		// The charge's mesh stays hidden until the player stands near it at (-95, 0, 7); then it
		// shows the Ghost material.
		Assert.False(mesh.enabled);
		player.transform.position = new Vector3(-95, 0, 7);
		Engine.RunFrames(2);
		Assert.True(mesh.enabled);
		Assert.Equal("Ghost", mesh.sharedMaterial.name);

		// The first Action press starts arming. By 130 frames the charge is armed: it plays its
		// sound, turns to C4 and starts counting down from 9.
		Input.Press("Action");
		Engine.RunFrames(60);
		Assert.Contains("GUIText: Activating bomb...", GUI.screen);
		Engine.RunFrames(70);
		Assert.Contains(charge.activatedSound, charge.GetComponent<AudioSource>().clipsPlayed);
		Assert.Equal("C4", mesh.sharedMaterial.name);
		Assert.Contains(GUI.screen, line => line.StartsWith("GUIText: Time to detonate: 9."));

		// A second Action press defuses it; the charge is destroyed and no Explosion spawns.
		Input.Press("Action");
		Engine.RunFrames(310);
		Assert.Contains("GUIText: Bomb deactivated", GUI.screen);
		Assert.True(charge == null);
		Assert.Null(GameObject.Find("Explosion(Clone)"));

		Bomb timeBomb = null;
		// A charge armed by the builder, with 3 passed, explodes on its own within 160 frames, at
		// its own position.
		Engine.Build(() => timeBomb = ExplosivesBuilder.Charge("TimeBomb", new Vector3(-120, 0, 10), BombType.DeactivateBomb, 3, ExplosivesBuilder.Blast()));
		Engine.RunFrames(160);
		Assert.True(timeBomb == null);
		Assert.Equal(new Vector3(-120, 0, 10), GameObject.Find("Explosion(Clone)").transform.position);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AGunWithNoCrouchedMovesArmsTheChargeStandingAndFreesThePlayerAfter()
	{
		Player player = DoorsAndTriggersTests.Level(() =>
		{
			ExplosivesBuilder.Build();
			// Blanking crouchGroup and crouchChangeWeapon in every TPSAnims leaves the gun with no
			// crouched moves. Arming must still finish, and afterwards neither crouch nor
			// deactivate may stay set.
			foreach (TPSAnims anims in Object.FindObjectOfType<TPSAnimation>().tpsAnims)
			{
				anims.crouchGroup = "";
				anims.crouchChangeWeapon = null;
			}
		});
		TPSAnimation tps = player.GetComponentInChildren<TPSAnimation>();
		player.transform.position = new Vector3(-95, 0, 7);
		Engine.RunFrames(2);
		Input.Press("Action");
		Engine.RunFrames(130);
		Assert.Contains(GUI.screen, line => line.StartsWith("GUIText: Time to detonate: 9."));
		Assert.False(tps.crouch || tps.deactivate);
		Assert.Empty(Engine.exceptions);
	}
}

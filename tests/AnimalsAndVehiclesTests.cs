/*
 * Runs level scenes with a sentry gun, a wolf, a dog and a jeep for a number of frames, then
 * checks what each did to or near the player: turning, firing, biting, following, chasing,
 * breaking and dying. Each test places its actors in the callback given to TestLevel.Load and
 * keeps the references captured there. It then advances time with Engine.RunFrames and asserts on
 * fields, played clips and static game counters. Every test ends by requiring Engine.exceptions to
 * be empty, so a script error during the frames fails the test even when the behaviour looked
 * right.
 */
using UnityEngine;
using Xunit;

// Sentry guns, animals and vehicles in a level with the player.
public class AnimalsAndVehiclesTests
{
	/// <summary>
	/// xUnit creates a new instance for every test, so this reset runs before each one; with
	/// parallel runs switched off by the assembly attribute, no two tests share the engine state at
	/// once.
	/// </summary>
	public AnimalsAndVehiclesTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void SentryTurnsToThePlayerFiresReloadsAndStopsWhenEmpty()
	{
		SentryGun sentry = null;
		// The sentry variable is only filled when Load runs the callback, so it stays null until
		// this call returns.
		TestLevel.Load(() => sentry = SentryBuilder.Build(new Vector3(0, 0, 15), 90, null));
		UniversalGun gun = sentry.GetComponentInChildren<UniversalGun>();
		// Five rounds loaded plus one spare clip of five gives the ten SentryShot sounds counted
		// below.
		gun.bulletsPerClip = gun.bulletsLeft = 5;
		gun.clips = 1;
		gun.reloadTime = 1;

		Engine.RunFrames(150);
		Vector3 toPlayer = LevelStatus.player.playerTransform.position - sentry.hRotationObject.position;
		// Height is dropped so only the horizontal turn of hRotationObject is compared with the
		// player's direction, within 5 degrees.
		toPlayer.y = 0;
		Assert.True(Vector3.Angle(sentry.hRotationObject.forward, toPlayer) < 5);
		Assert.Contains(sentry.detectionSound, sentry.GetComponent<AudioSource>().clipsPlayed);
		// A reload may already have refilled the clip to five, which is why clips == 0 also
		// passes.
		Assert.True(gun.bulletsLeft < 5 || gun.clips == 0);

		// The second clip is fired after the reload; then the gun reports it is empty and the sentry stops.
		Engine.RunFrames(1500);
		Assert.Equal(0, gun.clips);
		Assert.Equal(0, gun.bulletsLeft);
		Assert.Equal(10, gun.GetComponent<AudioSource>().clipsPlayed.FindAll(c => c.name.StartsWith("SentryShot")).Count);
		// No shot for more than five seconds shows the sentry stopped once both counts reached
		// zero.
		Assert.True(gun.lastFireTime < Time.time - 5);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WolfSeesBarksLeapsAndBitesThePlayerAndDiesWhenShot()
	{
		AnimalAI wolf = null;
		FriendlyAI hostage = null;
		Player player = TestLevel.Load(() =>
		{
			wolf = AnimalsBuilder.Wolf(new Vector3(0, 0, 12));
			hostage = AlliesBuilder.Citizen("Hostage", new Vector3(10, 0, 25), 180);
		});
		GameStatus.enemiesKilled = 0;

		// A landing is counted on each frame where animalJumping.jump goes from true to false, so
		// the frames run one at a time to see every change.
		int landings = 0;
		bool wasJumping = false;
		for (int i = 0; i < 400; i++)
		{
			Engine.RunFrames(1);
			if (wasJumping && !wolf.animalJumping.jump) landings++;
			wasJumping = wolf.animalJumping.jump;
		}
		Assert.Equal("WolfBark", wolf.GetComponent<AudioSource>().clipsPlayed[0].name);
		Assert.Contains(wolf.attackSound[0], wolf.GetComponent<AudioSource>().clipsPlayed);
		Assert.True(player.playerHealth.hitPoints < player.playerHealth.maximumHitPoints);
		// Each attack is a leap: the wolf lands and leaps again.
		Assert.True(landings >= 2);

		// With the player gone, it goes for the hostage, whose eyes are far above its own, and bites him too.
		player.transform.position = new Vector3(0, 0, -40);
		Engine.RunFrames(300);
		Assert.True(hostage.GetComponent<CharacterDamage>().hitPoints < 100);

		// After 100 frames the wolf's object is destroyed, and Unity's overloaded == then compares
		// it equal to null; the kill counter set to 0 before the fight must read exactly 1.
		wolf.SendMessage("ApplyDamage", new DamageInfo(100, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(100);
		Assert.True(wolf == null);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DogFollowsThePlayerAndGreetsHim()
	{
		AnimalAI dog = null;
		Player player = TestLevel.Load(() => dog = AnimalsBuilder.Dog(new Vector3(12, 0, -10)));
		// Walking forward for 200 frames and then standing for 300 gives the dog time to catch up
		// and settle within maxDistanceToPlayer.
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(200);
		Input.SetAxis("Vertical", 0);
		Engine.RunFrames(300);

		Assert.True(player.transform.position.z > 5);
		Assert.True(dog.playerDetected);
		Assert.True(Vector3.Distance(dog.transform.position, player.transform.position) < dog.maxDistanceToPlayer);
		Assert.Contains(dog.playerDetectionSound[0], dog.GetComponent<AudioSource>().clipsPlayed);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void JeepDrivesItsRouteChasesThePlayerAndExplodesWhenBroken()
	{
		VehicleAI jeep = null;
		Player player = TestLevel.Load(() =>
		{
			EnemyBuilder.Waypoints("Road", 2, new Vector3(0, 0, 70), new Vector3(0, 0, 30));
			jeep = VehiclesBuilder.Jeep("Jeep", new Vector3(0, 0, 80), 180, "Enemy", "Road");
		});
		DamageReceiver damage = jeep.GetComponent<DamageReceiver>();
		AudioSource au = jeep.GetComponent<AudioSource>();
		// Read before the fight so that only the 300 points for the jeep's destruction are counted
		// below.
		int score = GameStatus.levelScore;

		Engine.RunFrames(800);
		Assert.True(jeep.wasDetected);
		Assert.Contains(jeep.detectionSound[0], au.clipsPlayed);
		Assert.True(Vector3.Distance(jeep.transform.position, player.transform.position) < 15);

		// Broken: it smokes and its crash sound plays; a few seconds later it blows up into a wreck.
		jeep.SendMessage("ApplyDamage", new DamageInfo(250, Vector3.forward, DamageType.Bullet, false));
		// Ten frames are enough to see the broken state; the 250 after that cover the delay before
		// the explosion replaces the jeep with its wreck.
		Engine.RunFrames(10);
		Assert.True(damage.broken && damage.brokenParticleEffect.GetComponent<ParticleEmitter>().emit);
		Assert.Contains(damage.brokenSound, au.clipsPlayed);
		Engine.RunFrames(250);
		Assert.True(jeep == null);
		Assert.NotNull(GameObject.Find("JeepWreck(Clone)"));
		Assert.NotNull(GameObject.Find("JeepExplosion(Clone)"));
		Assert.Equal(score + 300, GameStatus.levelScore);
		Assert.Empty(Engine.exceptions);
	}
}

using UnityEngine;
using Xunit;

// Doors, keys, gates, portals, ladders, jump pads, barriers, level triggers, streamed level parts, sleep and the finale.
public class DoorsAndTriggersTests
{
	public DoorsAndTriggersTests()
	{
		Engine.Reset();
		LevelStatus.player = null;
		LevelStatus.underwaterScript = null;
	}

	static Rigidbody Ball(string name, Vector3 position, Vector3 velocity)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<SphereCollider>().radius = 0.25f;
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		body.velocity = velocity;
		return body;
	}

	// A kinematic body with a solid box and a wider trigger in front of it, as the collision filters sit in a level.
	static GameObject Zone(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 4, 4);
		BoxCollider trigger = go.AddComponent<BoxCollider>();
		trigger.size = new Vector3(3, 4, 4);
		trigger.isTrigger = true;
		return go;
	}

	[Fact]
	public void CollisionFiltersLetThroughOrDestroyWhatTheyName()
	{
		Rigidbody thing = null, ghost = null, stone = null, leaf = null, junk = null, rock = null;
		Engine.Build(() =>
		{
			GameObject fence = Zone("Fence", new Vector3(5, 0, 0));
			fence.AddComponent<IgnoreCollisionByTag>();
			fence.AddComponent<IgnoreCollisionByLayer>().layersToIgnore = 1 << 9;
			thing = Ball("Box", new Vector3(0, 0, 0), new Vector3(4, 0, 0));
			thing.tag = "Thing";
			ghost = Ball("Ghost", new Vector3(0, 0, 1), new Vector3(4, 0, 0));
			ghost.gameObject.layer = 9;
			stone = Ball("Stone", new Vector3(0, 0, -1), new Vector3(4, 0, 0));

			GameObject pit = Zone("Pit", new Vector3(5, 0, 20));
			pit.AddComponent<DestroyObjectByName>().nameToDestroy = "Leaf";
			pit.AddComponent<DestroyOnTriggerEnterByTag>();
			leaf = Ball("Leaf", new Vector3(0, 0, 20), new Vector3(4, 0, 0));
			junk = Ball("Can", new Vector3(0, 0, 21), new Vector3(4, 0, 0));
			junk.tag = "Thing";
			rock = Ball("Rock", new Vector3(0, 0, 19), new Vector3(4, 0, 0));
		});
		Engine.RunFrames(150);

		Assert.True(thing.position.x > 6 && ghost.position.x > 6);
		Assert.True(stone.position.x < 5);
		Assert.True(leaf == null && junk == null);
		Assert.True(rock != null && rock.position.x < 5);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void InstantDeathColliderKillsOrRemovesWhatFallsIn()
	{
		Rigidbody crate = null, wreck = null, tank = null;
		CharacterDamage character = null;
		Engine.Build(() =>
		{
			GameObject pit = new GameObject("Pit");
			pit.transform.position = new Vector3(0, -20, 0);
			BoxCollider box = pit.AddComponent<BoxCollider>();
			box.size = new Vector3(100, 2, 100);
			box.isTrigger = true;
			pit.AddComponent<InstantDeathCollider>();
			crate = Ball("Crate", new Vector3(0, -17, 0), Vector3.down * 5);
			wreck = Ball("Wreck", new Vector3(3, -17, 0), Vector3.down * 5);
			wreck.gameObject.AddComponent<TimedObjectDestructor>();
			tank = Ball("Tank", new Vector3(6, -17, 0), Vector3.down * 5);
			tank.gameObject.AddComponent<DamageReceiver>().crewPrefabs = new Transform[0];
			GameObject soldier = new GameObject("Soldier");
			soldier.transform.position = new Vector3(9, -17, 0);
			soldier.AddComponent<CharacterController>();
			soldier.AddComponent<CharacterMotor>();
			soldier.AddComponent<AudioSource>();
			character = soldier.AddComponent<CharacterDamage>();
			character.dieSound = new AudioClip[0];
		});
		Engine.RunFrames(40);
		Assert.True(crate == null && tank == null);
		Assert.True(character.isDead);
		Assert.True(wreck != null);
		Engine.RunFrames(150);
		Assert.True(wreck == null && character == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DoorsSwingOpenForThePlayerAndTheArmoryLockWantsTheBlueCard()
	{
		Player player = Level();
		AudioClip noKey = Designer.Clip("NeedAKey", 1f);
		player.playerSpeech.noKeySound = new AudioClip[] { noKey };
		Doors bunker = GameObject.Find("BunkerDoor").GetComponent<Doors>();
		Doors armory = GameObject.Find("ArmoryDoor").GetComponent<Doors>();

		Walk(player, new Vector3(-40, 0, 2), 40);
		Engine.RunFrames(60);
		Assert.Equal(120f, bunker.doorL.localEulerAngles.z, 1);
		Assert.Equal(240f, bunker.doorR.localEulerAngles.z, 1);
		Assert.Contains(bunker.openSound, bunker.GetComponent<AudioSource>().clipsPlayed);
		Walk(player, player.transform.position, 60);
		Engine.RunFrames(60);
		Assert.Equal(0f, bunker.doorL.localEulerAngles.z, 1);
		Assert.Contains(bunker.closeSound, bunker.GetComponent<AudioSource>().clipsPlayed);

		KeyOpensDoor reader = armory.GetComponentInChildren<KeyOpensDoor>();
		Walk(player, new Vector3(-50, 0, 3), 40);
		Assert.Contains("GUIText: Blue access card required", GUI.screen);
		Assert.Contains(reader.lockedSound, reader.GetComponent<AudioSource>().clipsPlayed);
		Assert.Contains(noKey, player.GetComponent<AudioSource>().clipsPlayed);
		Assert.True(player.transform.position.z < 8);
		Assert.Equal(0f, armory.doorL.localEulerAngles.z, 1);

		Walk(player, new Vector3(-45, 0, -8), 30);
		Assert.True(player.hasFirstKey);
		Walk(player, new Vector3(-50, 0, 3), 40);
		Assert.Contains("GUIText: Blue access card used", GUI.screen);
		Assert.True(player.firstKeyUsed);
		Engine.RunFrames(80);
		Assert.Equal(120f, armory.doorL.localEulerAngles.z, 1);

		// The store door wants the crowbar from the inventory.
		Doors store = GameObject.Find("StoreDoor").GetComponent<Doors>();
		Walk(player, new Vector3(-30, 0, 3), 40);
		Assert.Contains("GUIText: Crowbar required", GUI.screen);
		Walk(player, new Vector3(-35, 0, -8), 30);
		Walk(player, new Vector3(-30, 0, 3), 40);
		Assert.Contains("GUIText: Crowbar used", GUI.screen);
		Engine.RunFrames(80);
		Assert.Equal(120f, store.doorL.localEulerAngles.z, 1);

		// A guard on patrol through a door far from the others opens it too.
		Doors gate = null;
		Engine.Build(() =>
		{
			UniversalGun rifle = player.weapons[0].weapon;
			gate = DoorsBuilder.Door("OutpostDoor", new Vector3(150, 0, 158), true);
			EnemyBuilder.Waypoints("Outpost", 0, new Vector3(150, 0, 152), new Vector3(150, 0, 166));
			EnemyBuilder.Soldier("Guard", new Vector3(150, 0, 152), 0, "Outpost", rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody());
		});
		Engine.RunFrames(120);
		Assert.Equal(120f, gate.doorL.localEulerAngles.z, 1);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void JumpPadThrowsThePlayerUpAndTheLadderTakesItOntoTheRoof()
	{
		Player player = Level();
		AudioSource pad = GameObject.Find("JumpPad").GetComponent<AudioSource>();
		Walk(player, new Vector3(-60, 0, -2), 20);
		float top = 0;
		for (int i = 0; i < 40; i++) { Engine.RunFrames(1); top = Mathf.Max(top, player.transform.position.y); }
		Assert.True(top > 5.5f);
		Assert.Contains(pad.clip, pad.clipsPlayed);
		Walk(player, player.transform.position, 90);
		Assert.Equal(0f, player.transform.position.y, 2);

		Walk(player, new Vector3(-70, 0, 6), 100);
		Engine.RunFrames(30);
		Assert.Equal(4f, player.transform.position.y, 2);
		Assert.True(player.transform.position.z > 10);
		Assert.False(player.cm.ladderClimbing);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PlayerVaultsTheBarrierWakesTheNavmeshColliderAndDiesInTheLava()
	{
		Player player = Level();
		GameObject navmesh = null;
		Engine.Build(() =>
		{
			player.gameObject.AddComponent<BarrierTeleporter>();
			EnemyBuilder.Block("Fence", new Vector3(-80, 0.5f, 8), new Vector3(4, 1, 0.2f), "Wood").tag = "Barrier";
			navmesh = new GameObject("NavmeshCollider");
			navmesh.SetActive(false);
			player.levelStateMachine.navmeshCollider = navmesh;
			Zone("Yard", new Vector3(-80, 0, 14), new Vector3(4, 2, 4)).AddComponent<NavmeshColliderTrigger>();
			Zone("Lava", new Vector3(-80, 0, 24), new Vector3(4, 2, 2)).AddComponent<InstantDeathCollider>();
		});
		Walk(player, new Vector3(-80, 0, 6), 55);
		Assert.True(player.transform.position.z > 12);
		Assert.True(navmesh.activeSelf && LevelStatus.isPlayerInsideGroundTrigger);
		Walk(player, player.transform.position, 90);
		Assert.False(navmesh.activeSelf);
		Assert.True(player.isDead);
		Assert.Empty(Engine.exceptions);
	}

	static GameObject Zone(string name, Vector3 position, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, size.y * 0.5f, 0);
		box.size = size;
		return go;
	}

	// Puts the player at a spot and walks it north (forward) for some frames.
	static void Walk(Player player, Vector3 from, int frames)
	{
		player.transform.position = from;
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(frames);
		Input.SetAxis("Vertical", 0);
	}

	static Player Level()
	{
		Scenes.Register();
		Engine.LoadScene("StartMenu", false);
		Engine.RunFrames(1);
		Engine.LoadScene("Island_1", false);
		Engine.RunFrames(2);
		return LevelStatus.player;
	}
}

/*
 * Builds an island level with doors, triggers and streamed level parts, moves the player by
 * setting its position and the Vertical axis, and sends messages such as ApplyDamage and Detonate.
 * It then checks door angles, played clips, screen text, cameras and static level state. Level
 * registers the start menu and the Island_1 scene, adds the doors part and an optional callback,
 * loads both scenes and returns the player. Walk, Ball, Wired, Order and Carry are shared helpers.
 * The two large trigger tests build one Trigger for each trigger type or action type and check
 * each visible result in turn.
 */
using UnityEngine;
using Xunit;

// Doors, keys, gates, portals, ladders, jump pads, barriers, level triggers, streamed level parts and sleep.
public class DoorsAndTriggersTests
{
	/// <summary>
	/// xUnit creates a new instance for every test, so the shared engine state is reset before each
	/// one.
	/// </summary>
	public DoorsAndTriggersTests()
	{
		Engine.Reset();
	}

	/// <summary>
	/// A bare sphere of radius 0.25 that moves in a straight line at a fixed velocity, with gravity
	/// off, until something in the level stops it, lets it pass or removes it.
	/// </summary>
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

	[Fact]
	public void CollisionFiltersLetThroughOrDestroyWhatTheyName()
	{
		Rigidbody ghost = null, stone = null, rock = null;
		Level(() =>
		{
			// Ghost and Stone start one unit apart and differ in name and layer; the ghost must
			// get past x -119 while the stone stays below -120, and Rock, twenty units further on,
			// must be held back but still exist.
			ghost = Ball("Ghost", new Vector3(-125, 2, 40), new Vector3(4, 0, 0));
			ghost.gameObject.layer = AnimalsBuilder.layer;
			stone = Ball("Stone", new Vector3(-125, 2, 41), new Vector3(4, 0, 0));
			rock = Ball("Rock", new Vector3(-125, 2, 61), new Vector3(4, 0, 0));
		});
		GameObject crate = GameObject.Find("FenceCrate");
		Engine.RunFrames(150);

		// The level's crate falls through the fence to the ground; the chute takes its scrap and crate.
		Assert.True(crate.transform.position.y < 1);
		Assert.True(GameObject.Find("Scrap") == null && GameObject.Find("ChuteCrate") == null);
		Assert.True(ghost.position.x > -119);
		Assert.True(stone.position.x < -120);
		Assert.True(rock != null && rock.position.x < -120);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void InstantDeathColliderKillsOrRemovesWhatFallsIn()
	{
		Rigidbody crate = null, wreck = null, tank = null;
		CharacterDamage character = null;
		Level(() =>
		{
			// Four bodies fall side by side into the same spot: a plain one, one with a
			// TimedObjectDestructor, one with a DamageReceiver, and a character with
			// CharacterDamage.
			crate = Ball("Crate", new Vector3(-81.5f, 3, 24), Vector3.down * 5);
			wreck = Ball("Wreck", new Vector3(-80.5f, 3, 24), Vector3.down * 5);
			wreck.gameObject.AddComponent<TimedObjectDestructor>();
			tank = Ball("Tank", new Vector3(-79.5f, 3, 24), Vector3.down * 5);
			tank.gameObject.AddComponent<DamageReceiver>().crewPrefabs = new Transform[0];
			GameObject soldier = new GameObject("Soldier");
			soldier.transform.position = new Vector3(-78.5f, 3, 24);
			soldier.AddComponent<CharacterController>();
			soldier.AddComponent<CharacterMotor>();
			soldier.AddComponent<AudioSource>();
			character = soldier.AddComponent<CharacterDamage>();
			character.dieSound = new AudioClip[0];
		});
		// After 40 frames the plain body and the tank are gone and the soldier is dead, while the
		// wreck still exists; 150 more frames must remove both the wreck and the dead soldier.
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
		Doors bunker = GameObject.Find("BunkerDoor").GetComponent<Doors>();
		Doors armory = GameObject.Find("ArmoryDoor").GetComponent<Doors>();

		Walk(player, new Vector3(-40, 0, 2), 40);
		Engine.RunFrames(60);
		// The leaves turn about their local z axis. The right leaf at 240 is -120 in Unity's 0 to
		// 360 euler range, so the two leaves open in opposite directions. The precision argument 1
		// compares the values to one decimal place.
		Assert.Equal(120f, bunker.doorL.localEulerAngles.z, 1);
		Assert.Equal(240f, bunker.doorR.localEulerAngles.z, 1);
		Assert.Contains(bunker.openSound, bunker.GetComponent<AudioSource>().clipsPlayed);
		// Walking on from where he stands takes him through and past the door, which then closes
		// behind him.
		Walk(player, player.transform.position, 60);
		Engine.RunFrames(60);
		Assert.Equal(0f, bunker.doorL.localEulerAngles.z, 1);
		Assert.Contains(bunker.closeSound, bunker.GetComponent<AudioSource>().clipsPlayed);
		// Shut in behind it he hears the indoor sound; back out, the outdoor one.
		DayNightSounds sounds = LevelStatus.skySystem.soundsScript;
		Assert.True(sounds.inHouse && !sounds.otherSounds.activeSelf);
		Island.WalkTo(-40, 2);
		Engine.RunFrames(60);
		Assert.True(!sounds.inHouse && sounds.otherSounds.activeSelf);

		KeyOpensDoor reader = armory.GetComponentInChildren<KeyOpensDoor>();
		// Without the card he walks into the armory door. A z still below 8 shows the shut door
		// held him back.
		Walk(player, new Vector3(-50, 0, 3), 40);
		Assert.Contains("GUIText: Blue access card required", GUI.screen);
		Assert.Contains(reader.lockedSound, reader.GetComponent<AudioSource>().clipsPlayed);
		Assert.Contains(player.GetComponent<AudioSource>().clipsPlayed, c => c.name == "NeedAKey");
		Assert.True(player.transform.position.z < 8);
		Assert.Equal(0f, armory.doorL.localEulerAngles.z, 1);

		// Thirty frames of walking from this spot pick up the blue card, and the walk back to the
		// door then uses it.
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
		// The crowbar lies south of the store door; picking it up puts it in the inventory, and
		// the next walk to the door uses it.
		Walk(player, new Vector3(-35, 0, -8), 30);
		Walk(player, new Vector3(-30, 0, 3), 40);
		Assert.Contains("GUIText: Crowbar used", GUI.screen);
		Engine.RunFrames(80);
		Assert.Equal(120f, store.doorL.localEulerAngles.z, 1);

		// A guard on patrol through a door far from the others opens it too.
		Doors gate = null;
		// Built into the running level after it has loaded. The guard uses the player's rifle
		// bullet and shell, so no separate weapon setup is needed. The door at z 158 lies between
		// the waypoints at z 152 and z 166, so the patrol must pass through it.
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
		// The peak of the throw is passed within these frames, so the highest y of the 40 frames
		// is kept, not the y at the end.
		Walk(player, new Vector3(-60, 0, -2), 20);
		float top = 0;
		for (int i = 0; i < 40; i++) { Engine.RunFrames(1); top = Mathf.Max(top, player.transform.position.y); }
		Assert.True(top > 5.5f);
		Assert.Contains(pad.clip, pad.clipsPlayed);
		// Ninety more frames let him fall back, and a y of 0 to two decimals shows he is on the
		// ground again.
		Walk(player, player.transform.position, 90);
		Assert.Equal(0f, player.transform.position.y, 2);

		// A hundred frames of walking into the ladder are enough for the third-person player to
		// climb it and step off onto the roof at height 4, past z 10, with ladderClimbing cleared
		// again.
		Walk(player, new Vector3(-70, 0, 6), 100);
		Engine.RunFrames(30);
		Assert.Equal(4f, player.transform.position.y, 2);
		Assert.True(player.transform.position.z > 10);
		Assert.False(player.cm.ladderClimbing);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FirstPersonPlayerClimbsTheLadderOntoTheRoof()
	{
		// The second argument builds the first-person player instead of the third-person player
		// and its HUD.
		Player player = Level(null, true);
		Walk(player, new Vector3(-70, 0, 6), 40);
		Assert.True(player.cm.ladderClimbing);
		// The climb is checked part way up first; 55 more frames and a short wait take him over
		// the top.
		Walk(player, player.transform.position, 55);
		Engine.RunFrames(30);
		Assert.Equal(4f, player.transform.position.y, 2);
		Assert.True(player.transform.position.z > 10);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PlayerVaultsTheBarrierWakesTheNavmeshColliderAndDiesInTheLava()
	{
		Player player = Level();
		GameObject navmesh = player.levelStateMachine.navmeshCollider;
		// Walking from z 6 for 55 frames takes him over the barrier into the yard, past z 12,
		// where the navmesh collider is switched on and he counts as inside the ground trigger.
		Walk(player, new Vector3(-80, 0, 6), 55);
		Assert.True(player.transform.position.z > 12);
		Assert.True(navmesh.activeSelf && LevelStatus.isPlayerInsideGroundTrigger);
		// Ninety more frames carry him out of the yard into the lava.
		Walk(player, player.transform.position, 90);
		// Out of the yard and dead in the lava: the view is on his body's camera, which has the navmesh collider on.
		Assert.True(player.isDead && !LevelStatus.isPlayerInsideGroundTrigger);
		Assert.True(navmesh.activeSelf && LevelStatus.currCamera.name == "RagdollCamera");
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DepotGateOpensWithItsCutSceneOnceTheBarrelsBlow()
	{
		Island.NewGame();
		Player player = LevelStatus.player;
		Gate gate = player.levelStateMachine.gate;
		Assert.False(gate.gateCamera.gameObject.activeSelf);
		// Two hundred damage to the first entry of objectsToDestroy blows it up; after 10 frames
		// the gate object is hidden and the gate camera has taken over with the GUI hidden.
		player.levelStateMachine.objectsToDestroy[0].SendMessage("ApplyDamage", new DamageInfo(200, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(10);
		Assert.False(gate.gateObject.activeSelf);
		Assert.Equal("Gate Opened", player.playerGUI.infoTextGUI.text);
		Assert.True(Island.Played("GateOpens"));
		Assert.True(LevelStatus.currCamera == gate.gateCamera && LevelStatus.pauseMenu.hideGUI);
		// A hundred more frames end the cut scene: the view returns to the player's camera and the
		// GUI shows again.
		Engine.RunFrames(100);
		Assert.True(LevelStatus.currCamera == player.camTransform && !LevelStatus.pauseMenu.hideGUI);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void CaveMouthTakesThePlayerAndHisRecruitInsideAndWakesItsPaths()
	{
		FriendlyAI sergeant = null;
		Player player = Level(() =>
		{
			AlliesBuilder.Recruiting(Object.FindObjectOfType<Player>());
			UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
			sergeant = AlliesBuilder.Soldier("Sergeant", new Vector3(-84, 0, -14), 180, rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody());
		});
		GameStatus.levelScore = 800;
		// He stands two units from the sergeant. Action and then the Ok click recruit him, with
		// two frames after each step for the input to take effect.
		player.transform.position = new Vector3(-84.5f, 0, -16);
		Engine.RunFrames(2);
		Input.Press("Action");
		Engine.RunFrames(2);
		GUI.Click("Ok");
		Engine.RunFrames(2);
		Assert.True(sergeant.isRecruit);
		GameObject paths = GameObject.Find("Cave").transform.Find("CavePaths").gameObject;
		Portal mouth = GameObject.Find("CaveMouth").GetComponent<Portal>();

		// Walking into the cave mouth moves him about 41 units south to near (-85, 0, -60). It
		// also switches on the cave paths, the cave sky and the indoor sound, and sets AI zone 2.
		Walk(player, new Vector3(-85, 0, -19), 100);
		Assert.True(Vector3.Distance(player.transform.position, new Vector3(-85, 0, -60)) < 1);
		Assert.True(paths.activeSelf && LevelStatus.skySystem.caves && LevelStatus.skySystem.soundsScript.inHouse);
		Assert.Equal(2, LevelStatus.aiZone);
		Assert.Contains(mouth.teleportSound, AudioSource.allClipsPlayed);
		// Two hundred frames let the recruit follow him through to within 8 units of the cave
		// spot.
		Engine.RunFrames(200);
		Assert.True(Vector3.Distance(sergeant.transform.position, new Vector3(-85, 0, -60)) < 8);

		// Walking north from inside for 50 frames brings him out past z -6, and the cave paths are
		// switched off again.
		Walk(player, player.transform.position, 50);
		Assert.True(player.transform.position.z > -6);
		Assert.False(paths.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RadioCracklesOnceAsOneFirstWalksPast()
	{
		Player player = Level();
		TriggeredSound radio = GameObject.Find("BunkerRadio").GetComponent<TriggeredSound>();
		// The same stretch is walked twice, and Assert.Single requires exactly one play of the
		// radio's sound.
		Walk(player, new Vector3(-40, 0, 1), 20);
		Walk(player, new Vector3(-40, 0, 1), 20);
		Assert.Single(radio.GetComponent<AudioSource>().clipsPlayed, radio.sound);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BunkerInsideStreamsInBehindItsDoorAndMakesWayForTheNextPart()
	{
		// A stair zone with AdditionalLevel names the cellar scene, which is registered next as a
		// scene that holds only the cellar interior.
		Player player = Level(() => DoorsBuilder.Zone("CellarStairs", new Vector3(-40, 0, 20), new Vector3(3, 2.4f, 1)).AddComponent<AdditionalLevel>().levelToLoad = "Island_1_Cellar");
		Engine.RegisterScene("Island_1_Cellar", () => DoorsBuilder.Interior("CellarInside", new Vector3(-40, -4, 22), "The cellar"));
		// Walking through the bunker door loads the bunker part: its name goes into
		// GameStatus.addLevel and its root becomes the object to destroy when the next part loads.
		Walk(player, new Vector3(-40, 0, 11), 30);
		GameObject inside = GameObject.Find("BunkerInside");
		Assert.NotNull(inside);
		Assert.Equal("Island_1_Bunker", GameStatus.addLevel);
		Assert.True(LevelStatus.addLevelToDestroy == inside);
		Engine.RunFrames(60);
		Assert.Contains("Label: The bunker", GUI.screen);

		// Walking on reaches the stair zone: the bunker part is destroyed and the cellar part
		// takes its place, and its name becomes the current level name.
		Walk(player, player.transform.position, 60);
		Assert.True(inside == null);
		Assert.NotNull(GameObject.Find("CellarInside"));
		Assert.Equal("The cellar", GameStatus.currentLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void BedSkipsToMorningHealsSavesAndStartsTheWolfPackOver()
	{
		// A story game whose first quest is done: the bed may save.
		Island.NewGame(true);
		Island.WalkTo(0, -20);
		Island.WalkTo(6, -20);
		Island.WalkTo(18, -20);
		Player player = LevelStatus.player;
		// Near their woods the wolves come out.
		EnemyMassRespawn wolves = GameObject.Find("WolfPack").GetComponent<EnemyMassRespawn>();
		player.transform.position = new Vector3(-60, 0, 60);
		Assert.True(Island.Until(() => wolves.arr.Count > 0));
		GameObject wolf = wolves.arr[0];

		// An evening, hurt, a step from the bed: he walks in once no fight is on.
		GoSleep bed = Object.FindObjectOfType<GoSleep>();
		player.transform.position = new Vector3(-44, 0, 6);
		// A sky time of 0.8 is evening; the 40 damage hurts him, and the wait that follows lets
		// any fight end before he steps onto the bed.
		LevelStatus.skySystem.time = 0.8f;
		player.SendMessage("ApplyDamage", new DamageInfo(40, Vector3.zero, DamageType.Bullet, false));
		Assert.True(Island.Until(() => !LevelStatus.fight));
		int day = LevelStatus.skySystem.day;
		// Moving onto the bed at z 10.6 starts the sleep.
		player.transform.position = new Vector3(-44, 0, 10.6f);
		Engine.RunFrames(2);
		Assert.True(Island.Until(() => LevelStatus.skySystem.day == day + 1));
		Assert.True(wolf == null);
		// Morning falls at a sky time of about 0.333, a third of the day, which is 8 of 24 hours
		// and matches the 08:00 text checked next.
		Assert.InRange(LevelStatus.skySystem.time, 0.333f, 0.34f);
		Assert.True(Island.Until(() => player.playerGUI.infoTextGUI.text == "08:00"));
		Assert.True(Island.Until(() => bed.GetComponent<AudioSource>().clipsPlayed.Contains(bed.playerUnhideSound)));
		Assert.Equal(player.playerHealth.maximumHitPoints, player.playerHealth.hitPoints);
		// The full health and the morning time are also written to the resume keys in PlayerPrefs,
		// which is the save.
		Assert.Equal(player.playerHealth.maximumHitPoints, PlayerPrefs.GetFloat("resumehitPoints"));
		Assert.InRange(PlayerPrefs.GetFloat("resumetime"), 0.333f, 0.34f);
		Assert.Empty(Engine.exceptions);
	}

	// A Trigger of the given type that switches on its own flag (an inactive object named after the type).
	static Trigger Wired(TriggerType type, Vector3 position, GameObject relay = null)
	{
		GameObject go = new GameObject(type + "Trigger");
		go.transform.position = position;
		Trigger trigger = go.AddComponent<Trigger>();
		trigger.triggerType = type;
		trigger.actionType = ActionType.SetActive;
		// A given relay is used as it is; otherwise a new flag object named after the type is
		// created and switched off at once, so its turning active is the sign that the trigger
		// fired.
		trigger.actionObject = relay ?? new GameObject(type + "Flag");
		if (relay == null) trigger.actionObject.SetActive(false);
		return trigger;
	}

	// A Trigger fired by a Detonate message (or an Action message) that carries out the given action.
	static Trigger Order(ActionType action, GameObject target, float number = 0, string text = "MISSION FAILED")
	{
		Trigger trigger = new GameObject(action + "Order").AddComponent<Trigger>();
		trigger.triggerType = TriggerType.OnDetonate;
		trigger.actionType = action;
		trigger.actionObject = target;
		// The number goes into audioNewVolume for every action, not only volume changes: the tests
		// pass a time of day (0.2, 0.6), a score (50), a count or an AI zone (5) through it.
		trigger.audioNewVolume = number;
		// The text carries more than on-screen text; for BroadcastMessage it is the message name,
		// such as ToggleTop.
		trigger.infoText = text;
		return trigger;
	}

	[Fact]
	public void TriggerFiresOnEachConditionItsCodeChecks()
	{
		Trigger[] triggers = null;
		Trigger activateQuest = null, completeQuest = null, nextDay = null;
		EnemyRespawn wave = null;
		GameObject[] fires = new GameObject[2];
		Player player = Level(() =>
		{
			// The yellow and red cards and their doors, west of the blue ones.
			for (int i = 1; i <= 2; i++)
			{
				// Card 1 lies at (-55, 0, -6) and locks Door1 at (-60, 0, 30); card 2 lies at
				// (-65, 0, -6) and locks Door2 at (-70, 0, 30). The walk stops below use these
				// same spots.
				PickupType card = i == 1 ? PickupType.SecondKey : PickupType.ThirdKey;
				PickupsBuilder.Pickup(null, "Card" + i, card, PickupsBuilder.Slot("Card " + i, card, 0, 0), new Vector3(-45 - 10 * i, 0, -6), 1, "CardPickup");
				DoorsBuilder.Lock(DoorsBuilder.Door("Door" + i, new Vector3(-50 - 10 * i, 0, 30), false), (KeyType)i);
			}
			// Two objects tagged Damage; destroying the first one later is the fire being put out.
			for (int i = 0; i < 2; i++) (fires[i] = new GameObject("Fire" + i)).tag = "Damage";
			GameObject relay = Order(ActionType.SetActive, new GameObject("OnDisableFlag")).gameObject;
			relay.GetComponent<Trigger>().actionObject.SetActive(false);
			// One trigger for each TriggerType from 0 to 21, placed 4 units apart along z from
			// (10, 1, 10). The casts and the indexing by (int)t assume the enum has exactly these
			// 22 contiguous values, because the checks below walk every value that Enum.GetValues
			// returns.
			triggers = new Trigger[22];
			for (int t = 0; t < 22; t++)
				triggers[t] = Wired((TriggerType)t, new Vector3(10, 1, 10 + t * 4), (TriggerType)t == TriggerType.OnDisable ? relay : null);
			BoxCollider tripwire = triggers[(int)TriggerType.OnCollide].gameObject.AddComponent<BoxCollider>();
			tripwire.isTrigger = true;
			tripwire.size = new Vector3(2, 2, 2);
			// A one-second delay lets FromStart fire during the first 250 frames, and it is the
			// only type allowed to do so.
			triggers[(int)TriggerType.FromStart].fromStartDelay = 1;
			triggers[(int)TriggerType.OnQuestActivate].foundItemNumber = 0;
			triggers[(int)TriggerType.OnQuestComplete].foundItemNumber = 0;
			triggers[(int)TriggerType.OnStartQuestNumber].foundItemNumber = 0;
			// Both start inactive, so switching them on later is the condition they wait for.
			triggers[(int)TriggerType.OnStartQuestNumber].gameObject.SetActive(false);
			triggers[(int)TriggerType.OnSetActive].gameObject.SetActive(false);
			activateQuest = Order(ActionType.ActivateQuest, null, 0);
			completeQuest = Order(ActionType.CompleteQuest, null, 0);
			nextDay = Order(ActionType.SetTime, null, 0.2f);
			// A wave of one soldier behind the start; once it is all dead, its trigger switches the spawner off.
			Object.FindObjectOfType<LevelStatus>().maxFriendsOnLevel = 3;
			UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
			GameObject soldier = SpawnersBuilder.Prefab(AlliesBuilder.Soldier("Reinforcement", Vector3.zero, 0, rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody()).gameObject);
			wave = SpawnersBuilder.Waves("Wave", new Vector3(0, 0, 5), new GameObject[] { soldier }, new Vector3(0, 0, -9));
			// This one switches its object off, so for it "fired" means the wave spawner has gone
			// inactive.
			triggers[(int)TriggerType.AllSpawnEnemiesKilled].actionObject = wave.gameObject;
			triggers[(int)TriggerType.AllSpawnEnemiesKilled].actionType = ActionType.SetInactive;
		});
		// For OnDisable the check reads the flag behind the relay's own Trigger; every other type
		// reads its own action object. The != with the AllSpawnEnemiesKilled test reverses the
		// meaning for that one type: fired means active for the others and inactive for it.
		System.Func<TriggerType, bool> fired = t => (t == TriggerType.OnDisable ? triggers[(int)t].actionObject.GetComponent<Trigger>() : triggers[(int)t]).actionObject.activeSelf != (t == TriggerType.AllSpawnEnemiesKilled);
		Engine.RunFrames(250);
		// After 250 frames FromStart must be the only type that has fired; any other type that
		// fired early would appear in the array and fail the check.
		Assert.Equal(new[] { TriggerType.FromStart }, System.Array.FindAll((TriggerType[])System.Enum.GetValues(typeof(TriggerType)), t => fired(t)));
		// Killing the wave's only soldier leaves the spawner with all its enemies dead.
		wave.arr[0].SendMessage("ApplyDamage", new DamageInfo(1000, Vector3.forward, DamageType.Bullet, false));

		// Action next to the switch, a step into the tripwire, a fire put out, a blast, a breaker off, a
		// trigger switched on, the crowbar and the cards taken and used, a quest started and done, a new
		// day, a pause, an enemy in sight and the player's death.
		player.transform.position = new Vector3(10, 0, 9);
		Input.Press("Action");
		Engine.RunFrames(2);
		Assert.True(fired(TriggerType.ActionKey));
		// The tripwire box spans y 0 to 2 around its centre at height 1, so standing on the ground
		// under its centre puts the player inside it.
		player.transform.position = triggers[(int)TriggerType.OnCollide].transform.position + Vector3.down;
		Engine.RunFrames(2);
		Assert.True(fired(TriggerType.OnCollide));
		Object.Destroy(fires[0]);
		triggers[(int)TriggerType.OnDetonate].SendMessage("Detonate");
		triggers[(int)TriggerType.OnDisable].gameObject.SetActive(false);
		triggers[(int)TriggerType.OnSetActive].gameObject.SetActive(true);
		// Three frames at each stop. The first stops pick up the crowbar and cards along z -6; the
		// stops at z 6.5 and z 28.5 reach the armory lock and the two new doors that use them.
		foreach (Vector3 spot in new[] { new Vector3(-35, 0, -6), new Vector3(-45, 0, -6), new Vector3(-55, 0, -6), new Vector3(-65, 0, -6),
			new Vector3(-50, 0, 6.5f), new Vector3(-60, 0, 28.5f), new Vector3(-70, 0, 28.5f) })
		{
			player.transform.position = spot;
			Engine.RunFrames(3);
		}
		// Five frames after the quest starts, the OnStartQuestNumber trigger is switched on so
		// that it finds quest 0 already started.
		activateQuest.SendMessage("Detonate");
		Engine.RunFrames(5);
		triggers[(int)TriggerType.OnStartQuestNumber].gameObject.SetActive(true);
		completeQuest.SendMessage("Detonate");
		nextDay.SendMessage("Detonate");
		Engine.RunFrames(60);
		// Escape pauses the game and the second escape resumes it, three frames each.
		Input.Press("escape");
		Engine.RunFrames(3);
		Input.Press("escape");
		Engine.RunFrames(3);

		// The Sentinel stands 15 units north of the player with an empty waypoint name, in sight
		// of him for 30 frames before the 1000 damage kills the player.
		Engine.Build(() => EnemyBuilder.Soldier("Sentinel", player.transform.position + new Vector3(0, 0, 15), 0, "", player.weapons[0].weapon.bullet[0], player.weapons[0].weapon.emptyHull, EnemyBuilder.DeadBody()));
		Engine.RunFrames(30);
		player.SendMessage("ApplyDamage", new DamageInfo(1000, Vector3.zero, DamageType.Bullet, false));
		Engine.RunFrames(5);
		// By now every trigger type must have fired.
		Assert.Empty(System.Array.FindAll((TriggerType[])System.Enum.GetValues(typeof(TriggerType)), t => !fired(t)));
		Assert.Empty(Engine.exceptions);
	}

	// Fires each order with a Detonate message: what it does must not be so before, and must be so after the frames.
	static void Carry(params (Trigger order, System.Func<bool> done, int frames)[] steps)
	{
		foreach ((Trigger order, System.Func<bool> done, int frames) in steps)
		{
			// The check before the Detonate catches an order whose effect already held and would
			// pass without doing anything. Steps run in the given order on shared objects, so a
			// step may depend on the ones before it.
			Assert.False(done(), order.name + " before");
			order.SendMessage("Detonate");
			Engine.RunFrames(frames);
			Assert.True(done(), order.name);
		}
	}

	static AudioSource Speaker(string name, bool playing)
	{
		AudioSource au = new GameObject(name).AddComponent<AudioSource>();
		// Every speaker has a 3-second clip; a playing speaker loops and starts on awake, the
		// others start silent.
		au.clip = Designer.Clip(name, 3f);
		au.loop = au.playOnAwake = playing;
		return au;
	}

	static Animation Animated(string name, bool playing)
	{
		// One looping clip named after the object; playAutomatically decides whether it starts
		// spinning.
		Animation animation = new GameObject(name).AddComponent<Animation>();
		animation.AddClip(new AnimationClip(name + "Spin", 1f), name + "Spin");
		animation.clip = animation.GetClip(name + "Spin");
		animation.clip.wrapMode = WrapMode.Loop;
		animation.playAutomatically = playing;
		return animation;
	}

	[Fact]
	public void TriggerActionsWorkSoundsAnimationsObjectsDoorsAndCameras()
	{
		AudioSource[] radios = new AudioSource[5];
		Animation[] fans = new Animation[3];
		GameObject[] lamps = new GameObject[3];
		GameObject crate = null, flyby = null;
		Doors hangar = null, gate = null;
		System.Collections.Generic.Dictionary<ActionType, Trigger> orders = new System.Collections.Generic.Dictionary<ActionType, Trigger>();
		Player player = Level(() =>
		{
			ActionType[] sounds = { ActionType.PlayAudio, ActionType.StopAudio, ActionType.AudioPlayStopTrigger, ActionType.AudioPlayPauseTrigger, ActionType.AudioChangeVolTrigger };
			// Radios 1, 3 and 4 start playing, so Stop, PlayPause and the volume change act on
			// running sound; radios 0 and 2 start silent for Play and the PlayStop toggle. Every
			// order carries 0.3, and the volume check reads it back.
			for (int i = 0; i < 5; i++) orders[sounds[i]] = Order(sounds[i], (radios[i] = Speaker("Radio" + i, i % 2 == 1 || i == 4)).gameObject, 0.3f);
			ActionType[] spins = { ActionType.PlayAnimation, ActionType.StopAnimation, ActionType.AnimationPlayStopTrigger };
			// Only fan 1 starts spinning, for StopAnimation; fans 0 and 2 start still.
			for (int i = 0; i < 3; i++) orders[spins[i]] = Order(spins[i], (fans[i] = Animated("Fan" + i, i == 1)).gameObject);
			ActionType[] switches = { ActionType.SetActive, ActionType.SetInactive, ActionType.ActiveInactiveTrigger };
			// Lamp 0 starts off for SetActive; lamps 1 and 2 start on for SetInactive and the
			// toggle.
			for (int i = 0; i < 3; i++) (lamps[i] = (orders[switches[i]] = Order(switches[i], new GameObject("Lamp" + i))).actionObject).SetActive(i > 0);
			orders[ActionType.BroadcastMsgDetonate] = Order(ActionType.BroadcastMsgDetonate, (hangar = DoorsBuilder.Door("HangarDoor", new Vector3(30, 0, 30), false)).gameObject);
			orders[ActionType.DestroyObject] = Order(ActionType.DestroyObject, crate = new GameObject("Crate"));
			orders[ActionType.InfoText] = Order(ActionType.InfoText, null, 0, "Radio check");
			// The order's text, ToggleTop, is sent as a message to the ladder's top, whose
			// ladderTop object must then be active.
			orders[ActionType.BroadcastMessage] = Order(ActionType.BroadcastMessage, GameObject.Find("LadderTop"), 0, "ToggleTop");
			gate = DoorsBuilder.Door("YardGate", new Vector3(40, 0, 30), false);
			// All three door orders act on the same gate, so CloseDoors works on the gate that
			// OpenDoors has just swung open.
			foreach (ActionType a in new[] { ActionType.OpenDoors, ActionType.CloseDoors, ActionType.DoorsUseTrigger })
				(orders[a] = Order(a, gate.gameObject)).animCameraHidesPlayer = true;
			// The flyby object gets an Animation that does not start by itself and a Camera for
			// the view to switch to.
			flyby = Animated("FlybyCamera", false).gameObject;
			flyby.AddComponent<Camera>();
			orders[ActionType.AnimatedCamera] = Order(ActionType.AnimatedCamera, flyby);
			orders[ActionType.GameOver] = Order(ActionType.GameOver, null, 0, "Mission failed");
		});
		Ladder ladder = GameObject.Find("LadderTop").GetComponent<Ladder>();
		// GameOver comes last because it sets Time.timeScale to 0, and the 160 frames after it are
		// also long enough for the flyby to hand the view back to the player's camera.
		Carry(
			(orders[ActionType.PlayAudio], () => radios[0].isPlaying, 1),
			(orders[ActionType.StopAudio], () => !radios[1].isPlaying, 1),
			(orders[ActionType.AudioPlayStopTrigger], () => radios[2].isPlaying, 1),
			(orders[ActionType.AudioPlayPauseTrigger], () => !radios[3].isPlaying, 1),
			(orders[ActionType.AudioChangeVolTrigger], () => radios[4].volume == 0.3f, 1),
			(orders[ActionType.PlayAnimation], () => fans[0].isPlaying, 1),
			(orders[ActionType.StopAnimation], () => !fans[1].isPlaying, 1),
			(orders[ActionType.AnimationPlayStopTrigger], () => fans[2].isPlaying, 1),
			(orders[ActionType.SetActive], () => lamps[0].activeSelf, 1),
			(orders[ActionType.SetInactive], () => !lamps[1].activeSelf, 1),
			(orders[ActionType.ActiveInactiveTrigger], () => !lamps[2].activeSelf, 1),
			(orders[ActionType.BroadcastMsgDetonate], () => hangar.doorL.localEulerAngles.z == 120, 60),
			(orders[ActionType.DestroyObject], () => crate == null, 1),
			(orders[ActionType.InfoText], () => player.playerGUI.infoTextGUI.text == "Radio check", 1),
			(orders[ActionType.BroadcastMessage], () => ladder.ladderTop.activeSelf, 1),
			(orders[ActionType.OpenDoors], () => gate.doorL.localEulerAngles.z == 120, 60),
			(orders[ActionType.CloseDoors], () => gate.doorL.localEulerAngles.z == 0, 60),
			(orders[ActionType.DoorsUseTrigger], () => gate.useTrigger, 1),
			(orders[ActionType.AnimatedCamera], () => LevelStatus.currCamera == flyby.transform && LevelStatus.pauseMenu.hideGUI, 2),
			(orders[ActionType.GameOver], () => LevelStatus.pauseMenu.gameOver && Time.timeScale == 0, 160));
		Assert.True(LevelStatus.currCamera == player.camTransform);
		Assert.Equal("Mission failed", player.playerGUI.infoTextGUI.text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TriggerActionsWorkTheLevelQuestsWorldAndSpawners()
	{
		GameObject barrier = null, beacon = null, rocks = null, introCamera = null;
		EnemyRespawn wave = null;
		System.Collections.Generic.Dictionary<ActionType, Trigger> orders = new System.Collections.Generic.Dictionary<ActionType, Trigger>();
		Player player = Level(() =>
		{
			LevelStatus status = Object.FindObjectOfType<LevelStatus>();
			status.gate.gateObject = barrier = new GameObject("Barrier");
			// An intro time of 1 second keeps the intro camera short enough that the view is back
			// on the player within the next step's 60 frames.
			status.intro.introCamera = (introCamera = new GameObject("IntroCamera", typeof(Camera))).transform;
			status.intro.introTime = 1;
			status.maxFriendsOnLevel = 3;
			Player p = Object.FindObjectOfType<Player>();
			AlliesBuilder.Recruiting(p);
			GameObject soldier = SpawnersBuilder.Prefab(AlliesBuilder.Soldier("Reinforcement", Vector3.zero, 0, p.weapons[0].weapon.bullet[0], p.weapons[0].weapon.emptyHull, EnemyBuilder.DeadBody()).gameObject);
			wave = SpawnersBuilder.Waves("Wave", new Vector3(0, 0, 5), new GameObject[] { soldier }, new Vector3(0, 0, -9));
			orders[ActionType.OpenLevelStatusGate] = Order(ActionType.OpenLevelStatusGate, null);
			orders[ActionType.PlayIntroCamera] = Order(ActionType.PlayIntroCamera, null);
			orders[ActionType.PlayIntroMovie] = Order(ActionType.PlayIntroMovie, null);
			orders[ActionType.SetNewRadarTarget] = Order(ActionType.SetNewRadarTarget, beacon = new GameObject("Beacon"));
			foreach (ActionType a in new[] { ActionType.QuestCompletedMusic, ActionType.ActivateQuest, ActionType.CompleteQuest, ActionType.PlayerHungerOn, ActionType.PlayerHungerOff,
				ActionType.SetRecruitNumber, ActionType.SetMaxLevelFriends, ActionType.SetMaxLevelEnemies, ActionType.SetDefaultTask, ActionType.InHouseOn, ActionType.InHouseOff, ActionType.SetAIZone, ActionType.SetTime })
				orders[a] = Order(a, null, a == ActionType.SetTime ? 0.6f : a < ActionType.SetRecruitNumber ? 0 : 5);
			orders[ActionType.AddLevelScore] = Order(ActionType.AddLevelScore, null, 50, "");
			orders[ActionType.NewLevelTask] = Order(ActionType.NewLevelTask, null, 0, "Find the radio");
			rocks = new GameObject("CaveRocks");
			orders[ActionType.CavesOn] = Order(ActionType.CavesOn, rocks);
			orders[ActionType.CavesOff] = Order(ActionType.CavesOff, rocks);
			orders[ActionType.SetPlayerAsEnemyForRespawn] = Order(ActionType.SetPlayerAsEnemyForRespawn, wave.gameObject);
			orders[ActionType.RestartRespawn] = Order(ActionType.RestartRespawn, wave.gameObject);
			orders[ActionType.LevelCompleted] = Order(ActionType.LevelCompleted, null);
		});
		// LevelCompleted loads this Score scene, which the last step detects through
		// Application.loadedLevelName.
		Engine.RegisterScene("Score", () => new GameObject("ScoreScreen"));
		// Enough frames for the wave to spawn its first soldier, kept in first so that
		// RestartRespawn can be seen to replace it.
		Engine.RunFrames(250);
		GameObject first = wave.arr[0];
		GameStatus gameStatus = LevelStatus.gameStatus;
		Quests quest = gameStatus.levels[0].quests[0];
		int score = GameStatus.levelScore;
		// A desktop player shows no full-screen movie: the intro movie ends at once.
		orders[ActionType.PlayIntroMovie].SendMessage("Detonate");
		// RestartRespawn must remove the first soldier and leave exactly one new one within 200
		// frames.
		Carry(
			(orders[ActionType.AddLevelScore], () => GameStatus.levelScore == score + 50, 1),
			(orders[ActionType.OpenLevelStatusGate], () => !barrier.activeSelf, 1),
			(orders[ActionType.PlayIntroCamera], () => LevelStatus.currCamera == introCamera.transform && LevelStatus.pauseMenu.hideGUI, 2),
			(orders[ActionType.SetNewRadarTarget], () => LevelStatus.currCamera == player.camTransform && Object.FindObjectOfType<Radar>().target == beacon.transform, 60),
			(orders[ActionType.QuestCompletedMusic], () => AudioSource.allClipsPlayed.Contains(gameStatus.questCompletedSound), 60),
			(orders[ActionType.ActivateQuest], () => quest.questState == QuestState.Activated, 2),
			(orders[ActionType.CompleteQuest], () => quest.questState == QuestState.Done, 2),
			(orders[ActionType.PlayerHungerOn], () => player.playerHealth.hungerDamage, 1),
			(orders[ActionType.PlayerHungerOff], () => !player.playerHealth.hungerDamage, 1),
			(orders[ActionType.SetRecruitNumber], () => player.recruitFriend.recruits == 5, 1),
			(orders[ActionType.SetMaxLevelFriends], () => LevelStatus.maxFriends == 5, 1),
			(orders[ActionType.SetMaxLevelEnemies], () => LevelStatus.maxEnemies == 5, 1),
			(orders[ActionType.NewLevelTask], () => GameStatus.currLevelTask == "Find the radio", 2),
			(orders[ActionType.SetDefaultTask], () => GameStatus.currLevelTask == gameStatus.levels[0].levelTask, 2),
			(orders[ActionType.CavesOn], () => LevelStatus.skySystem.caves && !rocks.activeSelf, 1),
			(orders[ActionType.CavesOff], () => !LevelStatus.skySystem.caves && rocks.activeSelf, 1),
			(orders[ActionType.InHouseOn], () => LevelStatus.skySystem.soundsScript.inHouse, 1),
			(orders[ActionType.InHouseOff], () => !LevelStatus.skySystem.soundsScript.inHouse, 1),
			(orders[ActionType.SetAIZone], () => LevelStatus.aiZone == 5, 1),
			(orders[ActionType.SetTime], () => Mathf.Abs(LevelStatus.skySystem.time - 0.6f) < 0.01f, 1),
			(orders[ActionType.SetPlayerAsEnemyForRespawn], () => wave.currEnemy == player.playerTransform, 1),
			(orders[ActionType.RestartRespawn], () => first == null && wave.arr.Count == 1, 200),
			(orders[ActionType.LevelCompleted], () => Application.loadedLevelName == "Score", 200));
		// A hundred frames after the Score scene has loaded, the fade must be over.
		Engine.RunFrames(100);
		Assert.False(GameStatus.fade);
		Assert.Empty(Engine.exceptions);
	}

	// Puts the player at a spot and walks it north (forward) for some frames.
	static void Walk(Player player, Vector3 from, int frames)
	{
		player.transform.position = from;
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(frames);
		// The axis is set back to 0 before returning, so the next step starts with the player
		// standing still.
		Input.SetAxis("Vertical", 0);
	}

	// A level as a fresh game loads it (the main menu's GameStatus kept over the load): the ground, LevelStatus, the pause menu, the host's player and HUD, the sky with its
	// sounds and slow motion, the doors part and what a test adds.
	internal static Player Level(System.Action parts = null, bool firstPerson = false)
	{
		Engine.RegisterScene("StartMenu", () => StartMenuScene.Build(false));
		DoorsBuilder.Register();
		// The parts callback and the firstPerson flag are captured here and used only when
		// LoadScene builds Island_1 below.
		Engine.RegisterScene("Island_1", () =>
		{
			LevelScene.Ground("Island_1");
			LevelScene.Level("Island_1");
			LevelScene.Start(Vector3.zero, 0);
			if (firstPerson) FirstPersonPlayerBuilder.Build(Vector3.zero, 0);
			else
			{
				PlayerBuilder.Build(Vector3.zero, 0);
				HudBuilder.Build();
			}
			WorldBuilder.Water(-2f);
			WorldBuilder.Sky();
			WorldBuilder.Sounds();
			WorldBuilder.Music();
			DoorsBuilder.Build();
			if (parts != null) parts();
		});
		// The start menu is loaded first, then the level; two frames then let the level's start-up
		// code run so that LevelStatus.player is set when it is returned.
		Engine.LoadScene("StartMenu", false);
		Engine.LoadScene("Island_1", false);
		Engine.RunFrames(2);
		return LevelStatus.player;
	}
}

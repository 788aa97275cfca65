/*
 * Checks a level's world systems: the sky clock and its lights, sound effects, ambient beds and
 * music, water and fog, footsteps and wet prints, camp raids and the quest-driven tide. The
 * constructor resets the engine before each test. Most tests build Island_1 through Level, which
 * loads the main menu first and then a level holding the ground, LevelStatus, the player,
 * WorldBuilder's world and whatever the test's callback adds; the sound test starts through
 * Island.NewGame instead. Each test drives frames and input, asserts on components and render
 * settings, and ends by requiring that no exception was recorded.
 */
using UnityEngine;
using Xunit;

// The world of a level: day and night, its sounds and music, water and fog, footprints, base raids.
public class WorldTests
{
	public WorldTests()
	{
		Engine.Reset();
		// Stored after the reset and before any scene loads, so any code reading this preference
		// during a test's load sees 1.
		PlayerPrefs.SetInt("enableLights", 1);
	}

	// A level as the host builds it, entered from the main menu (which holds GameStatus): the ground, LevelStatus
	// and the pause menu, the player, the world; and what a test adds.
	static Player Level(System.Action more = null)
	{
		Scenes.Register();
		Engine.LoadScene("StartMenu", false);
		// Assigned inside the Island_1 builder, so it holds the player only once that scene has
		// been built by the load below.
		Player player = null;
		Engine.RegisterScene("Island_1", () =>
		{
			LevelScene.Ground("Island_1");
			LevelScene.Level("Island_1");
			player = PlayerBuilder.Build(Vector3.zero, 0);
			WorldBuilder.Build();
			// Runs after the world is built, so a test's additions are placed into a finished
			// level.
			if (more != null) more();
		});
		Engine.LoadScene("Island_1", false);
		return player;
	}

	[Fact]
	public void SkyMovesTimeOnTurnsDayToNightAndLightsTheLamps()
	{
		Level();
		MobileSkySystem sky = LevelStatus.skySystem;
		Light sun = sky.sunDirectLight.GetComponent<Light>(), moon = sky.moonDirectLight.GetComponent<Light>();
		Light lamp = sky.nightLightsRoot.GetComponentInChildren<Light>(true);
		// Time is a fraction of a day: 0.5 reads as "12:00", and 0.9 gives 0.9 × 24 = 21.6 hours,
		// the "21:36" checked below.
		sky.SetTime(0.5f);
		Engine.RunFrames(2);
		Assert.Equal("12:00", sky.GetTime(-1, false));
		Assert.True(sun.enabled && !moon.enabled && !sky.nightLightsRoot.activeSelf);
		Color noon = RenderSettings.ambientLight;

		sky.SetTime(0.9f);
		Engine.RunFrames(50);
		// Fifty frames move the clock by 1/1800 of a day, that is 1/90000 of a day per frame.
		Assert.Equal(0.9f + 1f / 1800, sky.time, 4);
		Assert.Equal("21:36", sky.GetTime(-1, false));
		Assert.True(!sun.enabled && moon.enabled && sky.nightLightsRoot.activeSelf && lamp.enabled);
		// Night ambient must be less than half as bright, in grayscale, as the noon colour saved
		// above.
		Assert.True(RenderSettings.ambientLight.grayscale < noon.grayscale / 2);
		Assert.Equal(RenderSettings.fogColor, sky.currentFogColor);
		Assert.Empty(Engine.exceptions);
	}

	static AudioSource Source(string name) { return GameObject.Find(name).GetComponent<AudioSource>(); }

	[Fact]
	public void SoundEffectsPlayByTimeDistanceAndHitsAndFollowSlowMotion()
	{
		Island.NewGame(true);
		AudioSource gulls = Source("Gulls"), thunder = Source("Thunder"), crate = Source("Crate"), bottle = Source("Bottle"), surf = Source("Surf");
		Engine.RunFrames(60);
		Assert.Equal("ThunderFar", thunder.clipsPlayed[0].name);
		Assert.StartsWith("Gull", gulls.clipsPlayed[0].name);
		Assert.Equal("CrateHit", crate.clipsPlayed[0].name);
		Assert.Equal("BottleHit", bottle.clipsPlayed[0].name);
		// The source is looked up again after one frame and must read 500 again, so the 20 set
		// here does not last past that frame.
		surf.maxDistance = 20f;
		Engine.RunFrames(1);
		surf = Source("Surf");
		Assert.True(surf.isPlaying && surf.loop && surf.maxDistance == 500f && surf.clip.name == "Surf");

		// Out of the bunker past its outdoor step, the sounds come back with the thunder near.
		Island.WalkTo(-40, 2);
		Island.WalkTo(-40, 14);
		Engine.RunFrames(60);
		Island.WalkTo(-40, 2);
		// Far thunder first, then near thunder once outside, and no other clip in between.
		Assert.Equal(new[] { "ThunderFar", "ThunderNear" }, thunder.clipsPlayed.ConvertAll(c => c.name));
		Input.Press("[-]");
		Engine.RunFrames(400);
		Assert.Equal(0.5f, Time.timeScale, 2);
		Assert.Equal(0.5f, surf.pitch, 2);
		// Toggling the object resets its pitch to 1 at once, even though time is still at half
		// speed.
		surf.gameObject.SetActive(false);
		surf.gameObject.SetActive(true);
		Assert.Equal(1f, surf.pitch);
		Input.Press("[+]");
		Engine.RunFrames(400);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, thunder.pitch);
		Assert.Empty(Engine.exceptions);
	}

	// An enemy soldier: its damage script on the root, the Enemy-tagged head the player sees.
	static Transform Enemy(Vector3 position)
	{
		GameObject root = new GameObject("Raider");
		root.transform.position = position;
		root.AddComponent<AudioSource>();
		root.AddComponent<CharacterController>();
		// Given an empty clip array instead of leaving the field unset.
		root.AddComponent<CharacterDamage>().dieSound = new AudioClip[0];
		GameObject head = Designer.Child(root, "RaiderHead", new Vector3(0, 1.6f, 0));
		head.tag = "Enemy";
		head.AddComponent<SphereCollider>().radius = 0.3f;
		return root.transform;
	}

	[Fact]
	public void BedsFollowTheHourAndMusicTurnsToFightWhileAnEnemyIsSeenAndPausesWithTheGame()
	{
		Transform enemy = null;
		// Placed 300 m north of the player at the origin, where he cannot see it.
		Level(() => enemy = Enemy(new Vector3(0, 0, 300)));
		DayNightSounds beds = LevelStatus.skySystem.soundsScript;
		BackgroundMusic music = Object.FindObjectOfType<BackgroundMusic>();
		Engine.RunFrames(100);
		Assert.True(beds.daySoundsSource.isPlaying && beds.daySoundsSource.volume > 0.9f && beds.nightSoundsSource.volume == 0);
		Assert.Equal("ExploreTheme", music.backMusicSource.clipsPlayed[0].name);
		Assert.True(music.backMusicSource.isPlaying && music.fightMusicSource.volume == 0);

		// Moved 15 m in front of the player; 250 frames leave time for the fight theme to take
		// over from the explore theme.
		enemy.position = new Vector3(0, 0, 15);
		Engine.RunFrames(250);
		Assert.True(LevelStatus.fight && music.fightMusicSource.isPlaying && music.backMusicSource.volume < 0.1f);
		Assert.Equal("FightTheme", music.fightMusicSource.clip.name);
		// Pausing stops the fight theme; Continue is clicked without running a frame before the
		// kill.
		Input.Press("escape");
		Engine.RunFrames(2);
		Assert.False(music.fightMusicSource.isPlaying);
		GUI.Click("Continue");
		// Damage of 500 is enough that after 300 frames the level has left its fight state and the
		// music has gone back.
		enemy.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.zero, DamageType.Bullet, false));
		Engine.RunFrames(300);
		Assert.False(LevelStatus.fight);
		Assert.True(music.backMusicSource.volume > 0.4f && music.fightMusicSource.volume < 0.1f);

		// At 21:36 the night bed takes over and the day bed fades to almost nothing.
		LevelStatus.skySystem.SetTime(0.9f);
		Engine.RunFrames(2);
		Assert.True(beds.nightSoundsSource.volume > 0.9f && beds.daySoundsSource.volume < 0.01f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FloodGateRaisesTheWaterOverThePlayerAndTheCameraGoesUnderTillTheSluiceLetsItDown()
	{
		Player player = Level();
		UnderwaterEffects water = LevelStatus.underwaterScript;
		WaterInteractions wet = player.GetComponentInChildren<WaterInteractions>();
		DayNightSounds beds = LevelStatus.skySystem.soundsScript;
		Engine.RunFrames(10);
		Assert.True(!water.belowWater && water.waterSurface.enabled && !water.underwaterSurface.enabled && water.aAudioObject.activeSelf);
		Assert.True(!wet.inWater && beds.daySoundsSource.isPlaying && beds.otherSounds.activeSelf);
		Assert.Equal(0.01f, RenderSettings.fogDensity);
		// Over these frames the fog density rises from 0.01 to 0.12.
		Engine.RunFrames(865);
		Assert.Equal(0.12f, RenderSettings.fogDensity, 2);
		// Knee-deep, ripples show round him.
		water.waterLevel = 1f;
		Engine.RunFrames(2);
		Assert.True(wet.waterEffect.activeSelf);

		// Reaching this point raises the water to 5; the player's depth is then 5 minus his
		// height.
		Island.WalkTo(25, -52);
		Engine.RunFrames(5);
		Assert.Equal(5f, water.waterLevel);
		Assert.Equal("FloodAlarm", Source("FloodGate").clipsPlayed[0].name);
		Assert.True(wet.inWater && wet.underWater && player.underWater && !wet.waterEffect.activeSelf);
		Assert.Equal(5f - player.transform.position.y, wet.waterDepth, 3);
		Assert.True(water.belowWater && !water.waterSurface.enabled && water.underwaterSurface.enabled && !water.aAudioObject.activeSelf);
		Assert.True(RenderSettings.fogDensity == water.uDensity && RenderSettings.fogMode == FogMode.ExponentialSquared);
		AudioSource heard = LevelStatus.currCamera.GetComponent<AudioSource>();
		Assert.True(heard.isPlaying && heard.clip == water.uAudio);
		Assert.True(!beds.daySoundsSource.isPlaying && !beds.otherSounds.activeSelf);
		// Reaching this point lowers the water to -2, which ends the underwater effects and the
		// player's wet state.
		Island.WalkTo(25, -40);
		Engine.RunFrames(5);
		Assert.True(water.waterLevel == -2f && !water.belowWater && water.aAudioObject.activeSelf && !wet.inWater);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void FootstepsSoundByTheGroundAndLeaveWetPrintsAfterThePuddle()
	{
		Player player = Level(() =>
		{
			// The bunker's inside (a streamed part of the level) with its concrete floor, north of the start.
			DoorsBuilder.Interior("BunkerInside", new Vector3(0, 0, -1), "The bunker");
			// The puddle sits 9 m north of the start, on the player's path past the bunker floor.
			WorldBuilder.Puddle(new Vector3(0, 0, 9));
		});
		AudioSource steps = player.GetComponent<FootPrints>().footAudioSource;
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(60);
		// Seven concrete footsteps sound in the first 60 frames of walking north.
		Assert.Equal(7, steps.clipsPlayed.FindAll(c => c.name == "StepConcrete").Count);
		Engine.RunFrames(100);
		Assert.StartsWith("StepDirt", steps.clipsPlayed[steps.clipsPlayed.Count - 1].name);
		Transform[] prints = System.Array.FindAll(Object.FindObjectsOfType<Transform>(), t => t.name.StartsWith("WetPrint"));
		// Twelve prints in all; the six left ones lie west of x = 0 and past z = 10, just beyond
		// the puddle at z = 9.
		Assert.Equal(12, prints.Length);
		Assert.Equal(6, System.Array.FindAll(prints, t => t.name.StartsWith("WetPrintLeft") && t.position.x < 0 && t.position.z > 10).Length);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RaidersComeToTheCampAtTheirHourWhileThePlayerIsNear()
	{
		BaseSeige camp = null;
		// The camp stands 60 m north of the player.
		Player player = Level(() => camp = WorldBuilder.Base(new Vector3(0, 0, 60)));
		Engine.RunFrames(50);
		Assert.True(!camp.@object.activeSelf && LevelStatus.skySystem.time < camp.time);
		Engine.RunFrames(950);
		// By its hour the camp is active, the AI zone is 2 and exactly one of its random raider
		// groups is shown.
		Assert.True(camp.@object.activeSelf && LevelStatus.aiZone == 2);
		Assert.Single(camp.randomObjects, raiders => raiders.activeSelf);

		// Walking south for 200 frames takes the player beyond the camp's active distance, which
		// returns the AI zone to 1.
		Input.SetAxis("Vertical", -1);
		Engine.RunFrames(200);
		Assert.True(Vector3.Distance(player.transform.position, camp.transform.position) > camp.activeDistance);
		Assert.Equal(1, LevelStatus.aiZone);
		// Its two raiders came; once both are beaten the raid is over.
		EnemyAI[] raiders = System.Array.FindAll(Object.FindObjectsOfType<EnemyAI>(), ai => ai.name.StartsWith("Raiders"));
		Assert.Equal(2, raiders.Length);
		// Damage of 500 to each raider; after 200 frames the camp and both raider groups are
		// inactive again.
		foreach (EnemyAI raider in raiders) raider.SendMessage("ApplyDamage", new DamageInfo(500, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(200);
		Assert.True(!camp.@object.activeSelf && !camp.randomObjects[0].activeSelf && !camp.randomObjects[1].activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TideFloodsTheShoreWhileTheRadioQuestRunsAndEbbsWhenItIsDone()
	{
		Player player = Level(() =>
		{
			HudBuilder.Build();
			QuestsBuilder.Build("Island_1");
		});
		WaterLevel tide = Object.FindObjectOfType<WaterLevel>();
		WaterInteractions wet = player.GetComponentInChildren<WaterInteractions>();
		// At this shore point the water has risen to about 1, so he is wet but not under.
		Island.WalkTo(26, -20);
		Engine.RunFrames(100);
		Assert.True(LevelStatus.underwaterScript.waterLevel > 0.9f && tide.underwaterSurf.position.y > 0.9f);
		Assert.True(wet.inWater && !wet.underWater && wet.waterDepth > 0.9f);
		Assert.True(tide.waterSurfToMove.gameObject.activeSelf && !tide.waterSurfNormal.gameObject.activeSelf);
		// The battery, then the mast.
		Island.WalkTo(26, -26);
		Island.WalkTo(32, -20);
		Engine.RunFrames(100);
		// The level's second quest is done, and the water has dropped to about -2, clear of the
		// player.
		Assert.Equal(QuestState.Done, LevelStatus.gameStatus.levels[0].quests[1].questState);
		Assert.True(LevelStatus.underwaterScript.waterLevel < -1.98f && !wet.inWater);
		Assert.True(!tide.waterSurfToMove.gameObject.activeSelf && tide.waterSurfNormal.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}
}

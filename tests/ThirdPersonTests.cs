using System;
using UnityEngine;
using Xunit;

// Playing the first level in third person, from New Game, with scripted input: moving, shooting and weapons, the
// enemy soldiers of the compound north of the start, the player's damage and death, the pause menu and the HUD.
public class ThirdPersonTests
{
	readonly Player player;
	readonly Transform t;

	public ThirdPersonTests()
	{
		Engine.Reset();
		Scenes.Register(true); // arcade mode, as the start's arcade argument sets it
		Engine.LoadScene(Scenes.first, false);
		Engine.RunFrames(2);
		Click("New Game");
		Assert.True(Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
		// The player's dog (the animals' job) would join the fights: it stays home.
		GameObject.Find("Dog").SetActive(false);
		Engine.RunFrames(10);
		player = LevelStatus.player;
		t = player.transform;
	}

	static void Click(string text) { GUI.Click(text); Engine.Frame(); }
	static bool Shows(string line) { return GUI.screen.Contains(line); }
	static bool Heard(Component source, string clip) { return source.GetComponent<AudioSource>().clipsPlayed.Exists(c => c.name == clip); }

	static bool Until(Func<bool> condition, int max = 600)
	{
		for (int i = 0; i < max && !condition(); i++) Engine.Frame();
		return condition();
	}

	static void Walk(string axis, float value, int frames)
	{
		Input.SetAxis(axis, value);
		Engine.RunFrames(frames);
		Input.SetAxis(axis, 0);
	}

	// From the start east and north past the end of the compound wall, where the soldiers behind it see him.
	static void WalkIntoView()
	{
		Walk("Horizontal", 1, 210);
		Walk("Vertical", 1, 160);
	}

	// Fire1 raises the gun; each further press fires while held (a hit reaction makes him press again).
	static void Fire(int frames)
	{
		Input.Press("Fire1");
		Engine.RunFrames(5);
		for (int i = 0; i < frames; i += 10)
		{
			Input.Release("Fire1");
			Engine.Frame();
			Input.Hold("Fire1");
			Engine.RunFrames(9);
		}
		Input.Release("Fire1");
	}

	[Fact]
	public void TheAxesRunAndWalkJumpLandsCrouchShrinksSlowMotionKeepsTheSpeedAndALongFallHurts()
	{
		Walk("Vertical", 1, 50);
		Assert.InRange(t.position.z, 4.5f, 6f);
		Assert.Equal(6f, player.controller.velocity.z, 1);
		Input.Hold("left shift");
		Walk("Vertical", 1, 50);
		Input.Release("left shift");
		Assert.Equal(3f, player.controller.velocity.z, 1);

		Engine.RunFrames(20);
		Input.Press("Jump");
		float top = 0;
		for (int i = 0; i < 80; i++) { Engine.Frame(); top = Mathf.Max(top, t.position.y); }
		Assert.InRange(top, 0.9f, 1.2f);
		Assert.True(player.cm.grounded);
		Assert.True(Heard(player, "JumpGrunt") && Heard(player, "Land"));

		Input.Press("Crouch");
		Engine.RunFrames(5);
		Assert.Equal(0.9f, player.controller.height);
		Input.Press("Crouch");
		Engine.RunFrames(5);
		Assert.Equal(1.8f, player.controller.height);

		// At half time the player still covers 6 m a real second: 0.12 m a frame.
		Input.Press("[-]");
		Engine.RunFrames(150);
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(60);
		Vector3 before = t.position;
		Walk("Vertical", 1, 10);
		Assert.InRange(Time.timeScale, 0.45f, 0.55f);
		Assert.InRange((t.position - before).magnitude, 1.1f, 1.3f);
		Input.Press("[+]");
		Engine.RunFrames(150);

		// Off the 5 m lookout rock: half the hit points, the armor untouched.
		t.position = new Vector3(25, 5, -10);
		Engine.RunFrames(10);
		Walk("Vertical", 1, 100);
		Assert.Equal(0f, t.position.y, 2);
		Assert.InRange(player.playerHealth.hitPoints, 50f, 55f);
		Assert.Equal(100f, player.playerHealth.armor);

		// In the first-person view his head turns beyond his neck toward where the camera looks.
		Transform neck = t.Find("Hips/Spine/Neck"), head = neck.Find("Head");
		Input.Press("Camera");
		Walk("Mouse Y", 0.5f, 10);
		Engine.RunFrames(20);
		Vector3 look = Camera.main.transform.forward;
		Assert.True(look.y > 0.5f && Vector3.Angle(head.forward, look) < Vector3.Angle(neck.forward, look) - 10);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void Fire1ShootsTheRifleAnEmptyGunReloadsTheKeysSwitchWeaponsAndTheLaserSightToggles()
	{
		UniversalGun rifle = player.weapons[0].weapon;
		GameStatus.enableLights = true;
		// Firing north from south of the trader's stall.
		t.position = new Vector3(-10, 0, -4);
		Engine.RunFrames(10);
		Fire(10);
		Engine.RunFrames(5);
		// The gun is up with the left hand on it; each shot's muzzle flash is still at full light.
		Assert.True(Vector3.Distance(player.GetComponent<ArmIK>().arms[0].hand.position, rifle.leftArmPos.position) < 0.001f);
		Light[] flashes = Array.ConvertAll(UnityEngine.Object.FindObjectsOfType<FadeLight>(), f => f.GetComponent<Light>());
		Assert.True(flashes.Length == 2 && Array.TrueForAll(flashes, l => l.enabled && l.intensity == 2f));
		Assert.True(Until(() => Array.TrueForAll(flashes, l => !l.enabled), 40));
		Assert.Equal(28, rifle.bulletsLeft);
		Assert.Contains("GUIText: 28", GUI.screen);
		Assert.True(Heard(rifle, "M4ShotNear"));
		Assert.NotNull(GameObject.Find("EmptyHull(Clone)"));
		// The bullets passed the trader's stall (a trigger zone) and met the compound wall ahead.
		Assert.Contains(AudioSource.allClipsPlayed, c => c.name == "BulletConcrete");
		t.position = Vector3.zero;

		Fire(200);
		Assert.Contains(AudioSource.allClipsPlayed, c => c.name == "ShellDrop2");
		Assert.Equal(0, rifle.bulletsLeft);
		Assert.True(player.tpsAnim.reloading);
		Assert.Contains("GUIText: *", GUI.screen);
		Engine.RunFrames(80);
		Assert.Equal(30, rifle.bulletsLeft);
		Assert.Contains("GUIText: 3", GUI.screen);

		// A switch to the pistol in the middle of a reload stops the rifle's reload.
		Fire(10);
		Input.Press("Reload");
		Engine.RunFrames(10);
		Animation a = player.GetComponent<Animation>();
		Assert.True(a.IsPlaying("reload0"));
		Input.Press("1");
		Engine.RunFrames(2);
		Assert.False(player.tpsAnim.reloading || a.IsPlaying("reload0"));
		Engine.RunFrames(38);
		Assert.Equal(1, player.currentWeapon);
		Assert.False(rifle.gameObject.activeInHierarchy);
		Assert.Contains("GUIText: Single", GUI.screen);
		Assert.Contains("GUIText: 12", GUI.screen);
		Assert.Contains("GUITexture: PistolIcon", GUI.screen);
		Input.Press("`");
		Engine.RunFrames(40);
		Assert.Equal(0, player.currentWeapon);
		// SwitchWeapon swaps the rifle for its grenade launcher, the same slot's secondary weapon, and back.
		Input.Press("SwitchWeapon");
		Engine.RunFrames(40);
		Assert.Equal(2, player.currentWeapon);
		Assert.Contains("GUITexture: M203Icon", GUI.screen);
		Input.Press("SwitchWeapon");
		Engine.RunFrames(40);
		Assert.Equal(0, player.currentWeapon);

		LineRenderer laser = rifle.GetComponentInChildren<LineRenderer>();
		Assert.False(laser.enabled);
		Input.Press("LaserSight");
		Engine.RunFrames(2);
		Assert.True(laser.enabled);
		Assert.Equal(24.5f, laser.GetPosition(1).z, 1);
		Input.Press("LaserSight");
		Engine.RunFrames(2);
		Assert.False(laser.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SoldiersPatrolSpotAndShootSearchFleeAndShotEnoughDieForScoreLeavingABodyThatGoes()
	{
		EnemyAI brave = GameObject.Find("Soldier1").GetComponent<EnemyAI>();
		EnemyAI scared = GameObject.Find("Soldier2").GetComponent<EnemyAI>();
		Vector3 post = brave.transform.position;
		Engine.RunFrames(250);
		Assert.True(Vector3.Distance(post, brave.transform.position) > 2);

		// Auto-aim is on in the options: the gun turns to the enemy in sight.
		Assert.False(PlayerSpeech.autoAim);
		((GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus))).autoAim.autoAiming = true;
		WalkIntoView();
		Assert.True(brave.wasDetected);
		Assert.True(Heard(brave, "OpenFire"));
		Assert.True(Until(() => player.playerHealth.armor < 100));
		Assert.Equal(brave.lookFrom, PlayerSpeech.enemy);
		ArmChain arm = brave.GetComponent<ArmIK>().arms[0];
		Assert.True(Until(() => Vector3.Distance(arm.hand.position, arm.aimWeapon.position) < 0.001f));

		// Back west behind the wall, out of his sight at once: he searches for the player but runs into the wall
		// (rather than round its end, behind the player), gives up and goes back to his rounds.
		Walk("Horizontal", -1, 125);
		Assert.True(Until(() => Heard(brave, "WhereIsHe")));
		Assert.True(Until(() => !brave.wasDetected));

		// Back past the end of the wall, where the gun turns to him.
		Walk("Horizontal", 1, 160);
		Walk("Vertical", 1, 60);
		Fire(150);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Equal(100, GameStatus.levelScore);
		Assert.Contains("GUIText: Enemies: 1", GUI.screen);
		Assert.Contains("GUIText: Money: 100", GUI.screen);
		Assert.True(Until(() => brave == null));
		// His body falls, lies still and bleeds: the pool spreads on the ground under it.
		Transform hips = GameObject.Find("SoldierDead(Clone)").transform.Find("Hips");
		GameObject pool = null;
		Assert.True(Until(() => (pool = GameObject.Find("BloodPool(Clone)")) != null, 200));
		Assert.True(Vector3.Distance(new Vector3(hips.position.x, 0, hips.position.z), pool.transform.position) < 0.001f);
		float size = pool.GetComponentInChildren<Projector>().orthographicSize;
		Engine.RunFrames(50);
		Assert.True(pool.GetComponentInChildren<Projector>().orthographicSize > size);

		// The other one runs whenever he sees the player.
		Assert.True(Until(() => Heard(scared, "TakeCover")));
		Assert.True(Until(() => GameObject.Find("SoldierDead(Clone)") == null));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void HitsTakeArmorThenHealthDeathSlowsTimeRespawnsAtTheCheckpointAndTheLastLifeEndsTheGame()
	{
		Respawn checkpoint = GameObject.Find("Checkpoint").GetComponent<Respawn>();
		GUITexture armorBar = player.playerGUI.armorGUI, healthBar = player.playerGUI.healthGUI;
		Assert.Contains("GUIText: 2", GUI.screen);
		WalkIntoView();
		Assert.Equal(checkpoint, Respawn.currentRespawn);
		Assert.True(Until(() => player.playerHealth.armor < 100));
		Assert.True(armorBar.pixelInset.width < 200);
		Assert.True(Until(() => player.playerHealth.armor == 0 && player.playerHealth.hitPoints < 50));
		Assert.False(armorBar.enabled);
		Assert.True(healthBar.pixelInset.width < 100);

		Assert.True(Until(() => player.isDead));
		Assert.Contains("GUIText: You are dead", GUI.screen);
		Assert.True(Until(() => Time.timeScale < 0.5f));
		// The view is on his body's ragdoll camera, with his camera's image effects as they were.
		Assert.True(Until(() => LevelStatus.currCamera.name == "RagdollCamera"));
		Engine.RunFrames(2);
		Assert.True(LevelStatus.currCamera.GetComponent<MobileBloom>().enabled && !LevelStatus.currCamera.GetComponent<ColoredNoise>().enabled);
		Assert.True(Until(() => !player.isDead, 1000));
		Assert.Equal(checkpoint.transform.position, t.position);
		Assert.Equal(100f, player.playerHealth.hitPoints);
		Engine.Frame();
		Assert.Contains("GUIText: One life used", GUI.screen);
		Assert.Contains("GUIText: 1", GUI.screen);

		// Off the 10 m watchtower: the last life.
		Assert.True(Until(() => Time.timeScale == 1));
		t.position = new Vector3(35, 10, -10);
		Engine.RunFrames(10);
		Walk("Vertical", 1, 50);
		Assert.True(Until(() => player.isDead, 200));
		Assert.True(Until(() => Shows("Label: Game Over"), 500));
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Button: Main Menu", GUI.screen);
		Assert.Contains("Button: Restart Level", GUI.screen);
		Assert.DoesNotContain("Button: Continue", GUI.screen);
		Assert.DoesNotContain("Button: Resume", GUI.screen);
		Click("Main Menu");
		Assert.True(Until(() => Application.loadedLevelName == "StartMenu" && !GameStatus.fade));
		Assert.Empty(Engine.exceptions);
	}

	// A heavy hit rings in his ears and holds back his remarks; with health well above a third, both pass in time.
	[Fact]
	public void AHeavyHitRingsAWhileThenHisEarsAndRemarksComeBack()
	{
		player.SendMessage("ApplyDamage", new DamageInfo(40, Vector3.forward, DamageType.Explosion, false));
		Engine.RunFrames(20);
		Assert.True(PlayerSpeech.playing && player.playerHealth.damageFXau.isPlaying);
		Assert.True(Until(() => !PlayerSpeech.playing, 2500));
		Assert.False(player.playerHealth.damageFXau.isPlaying);
		Assert.Equal(GameStatus.listenerVolume, AudioListener.volume);
	}

	[Fact]
	public void EscapePausesContinueResumesRestartLevelReloadsAndMainMenuLeaves()
	{
		Walk("Vertical", 1, 25);
		Input.Press("escape");
		Engine.RunFrames(2);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Label: Paused", GUI.screen);
		Vector3 paused = t.position;
		Walk("Vertical", 1, 25);
		Assert.Equal(paused, t.position);

		Click("Continue");
		Assert.Equal(1f, Time.timeScale);
		Walk("Vertical", 1, 25);
		Assert.True(t.position.z > paused.z + 1);

		Input.Press("escape");
		Engine.RunFrames(2);
		Click("Restart Level");
		Assert.True(Until(() => LevelStatus.player != player && LevelStatus.player != null && !GameStatus.fade));
		Assert.Equal("Island_1", Application.loadedLevelName);
		Assert.True(LevelStatus.player.transform.position.magnitude < 0.01f);
		Assert.Equal(1f, Time.timeScale);

		Input.Press("escape");
		Engine.RunFrames(2);
		Click("Main Menu");
		Assert.True(Until(() => Application.loadedLevelName == "StartMenu" && !GameStatus.fade));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheHudShowsLivesAmmoBarsTheCrosshairWhileAimingAndTheMoneyWithItsFadingInfoText()
	{
		foreach (string line in new[] { "GUIText: 2", "GUIText: Auto", "GUIText: 30", "GUIText: 4", "GUITexture: M4Icon", "GUITexture: HealthBar", "GUITexture: ArmorBar" })
			Assert.Contains(line, GUI.screen);
		Assert.Equal(200f, player.playerGUI.healthGUI.pixelInset.width);
		Assert.DoesNotContain("GUITexture: crosshair", GUI.screen);
		Assert.DoesNotContain(GUI.screen, l => l.StartsWith("GUIText: Money"));

		Input.Press("Fire1");
		Engine.RunFrames(30);
		Assert.Contains("GUITexture: crosshair", GUI.screen);

		player.levelStateMachine.LevelScore(250, true);
		Engine.Frame();
		Assert.Contains("GUIText: Money: 250", GUI.screen);
		Assert.Contains("GUIText: Money + 250", GUI.screen);
		Engine.RunFrames(400);
		Assert.Contains("GUIText: Money: 250", GUI.screen);
		Assert.DoesNotContain("GUIText: Money + 250", GUI.screen);
		Assert.Empty(Engine.exceptions);
	}
}

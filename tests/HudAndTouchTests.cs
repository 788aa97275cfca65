using System;
using UnityEngine;
using Xunit;

// The HUD and the on-screen controls, and the radar, in a level entered from the main menu: the host's level parts
// (ground, LevelStatus and pause menu, the player with his HUD, the world) and the HudBuilder's controls and radar.
public class HudAndTouchTests
{
	public HudAndTouchTests()
	{
		Engine.Reset();
	}

	static void Level(Action more = null)
	{
		Scenes.Register();
		Engine.RegisterScene("Island_1", () =>
		{
			LevelScene.Ground("Island_1");
			LevelScene.Level("Island_1");
			LevelScene.Start(Vector3.zero, 0);
			PlayerBuilder.Build(Vector3.zero, 0);
			WorldBuilder.Build();
			HudBuilder.Build();
			if (more != null) more();
		});
		Engine.LoadScene("StartMenu", false);
		Engine.RunFrames(1);
		Engine.LoadScene("Island_1", false);
		Engine.RunFrames(10);
	}

	static Touch Finger(int id, float x, float y, TouchPhase phase)
	{
		return new Touch { fingerId = id, position = new Vector2(x, y), phase = phase };
	}

	// A tap on a button at the given viewport point.
	internal static void Tap(float x, float y)
	{
		Input.SetTouches(Finger(5, x * 1024, y * 768, TouchPhase.Began));
		Engine.RunFrames(1);
		Input.SetTouches(Finger(5, x * 1024, y * 768, TouchPhase.Ended));
		Engine.RunFrames(20);
	}

	static Joystick Control(string name) { return GameObject.Find(name).GetComponent<Joystick>(); }

	[Fact]
	public void TheStickWalksThePlayerThePadTurnsTheCameraAndASwipeFlipsThePanel()
	{
		Level();
		Player player = LevelStatus.player;
		Joystick stick = Control("MoveStick"), pad = Control("LookPad");

		// The stick's centre is at 12% and 20% of the screen; a finger pushed 64 pixels up holds it full forward.
		Input.SetTouches(Finger(0, 122.88f, 153.6f, TouchPhase.Began));
		Engine.RunFrames(1);
		Input.SetTouches(Finger(0, 122.88f, 217.6f, TouchPhase.Moved));
		Engine.RunFrames(50);
		Assert.Equal(new Vector2(0, 1), stick.position);
		Assert.True(player.transform.position.z > 2);
		Input.SetTouches(Finger(0, 122.88f, 217.6f, TouchPhase.Ended));
		Engine.RunFrames(1);
		Assert.Equal(Vector2.zero, stick.position);

		// A drag on the right half turns the camera: 128 pixels across the 512-wide pad is half a turn rate.
		Input.SetTouches(Finger(1, 700, 400, TouchPhase.Began));
		Engine.RunFrames(1);
		Input.SetTouches(Finger(1, 828, 400, TouchPhase.Moved));
		Engine.RunFrames(10);
		Assert.Equal(0.5f, pad.position.x, 3);
		Assert.InRange(player.camTransform.eulerAngles.y, 30f, 180f);
		Input.SetTouches(Finger(1, 828, 400, TouchPhase.Ended));
		Engine.RunFrames(1);
		Assert.Equal(Vector2.zero, pad.position);

		// A swipe to the left across the top of the screen flips the weapon panel to the inventory.
		Assert.False(player.playerGUI.inventoryGUI.gameObject.activeSelf);
		Input.SetTouches(Finger(2, 600, 645, TouchPhase.Began));
		Engine.RunFrames(1);
		Input.SetTouches(Finger(2, 450, 645, TouchPhase.Ended));
		Engine.RunFrames(1);
		Assert.True(player.playerGUI.inventoryGUI.gameObject.activeSelf);
		Assert.False(player.playerGUI.weaponGUI.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ButtonsActOnThePlayerAndShowHisStateThePanelsAndTheTask()
	{
		GameObject lamp = null;
		Level(() => ExplosivesBuilder.Switch("LampSwitch", new Vector3(0, 1, 1), lamp = new GameObject("Lamp")));
		TPSAnimation tps = LevelStatus.player.tpsAnim;
		Assert.Contains("GUITexture: CrouchButton", GUI.screen);

		// Action by touch works the switch beside him.
		Tap(0.5f, 0.08f);
		Assert.False(lamp.activeSelf);

		// Fire held by the start's touch command: the first touch raises the gun, the next one held fires on.
		UniversalGun rifle = LevelStatus.player.weapons[0].weapon;
		foreach (string phase in new[] { "Began", "Ended", "Began" }) Program.Run("touch 921 115 " + phase);
		Program.Run("frames 60");
		Program.Run("touch 921 115 Ended");
		Assert.True(rifle.bulletsLeft < 25);

		Tap(0.38f, 0.08f);
		Assert.True(tps.crouch);
		Assert.Contains("GUITexture: CrouchOn", GUI.screen);

		Tap(0.1f, 0.35f);
		Assert.Contains("GUITexture: WeaponInventoryOn", GUI.screen);
		Assert.True(LevelStatus.player.playerGUI.invNameGUI.gameObject.activeSelf);
		Assert.False(LevelStatus.player.playerGUI.bulletsLeftGUI.gameObject.activeSelf);

		Tap(0.5f, 0.93f);
		Assert.Contains("Label: Find the way off the beach", GUI.screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PauseAndResumeButtonsFollowThePauseAndTheHudHidesWhilePaused()
	{
		Level();
		Assert.Contains("GUITexture: MoveStick", GUI.screen);
		Assert.DoesNotContain("Button: Resume", GUI.screen);
		Assert.DoesNotContain("Button: PauseIcon", GUI.screen);

		GUI.Click("Pause");
		Engine.RunFrames(2);
		Assert.Equal(0f, Time.timeScale);
		Assert.Contains("Button: Continue", GUI.screen);
		Assert.Contains("Button: Resume", GUI.screen);
		Assert.DoesNotContain("GUITexture: MoveStick", GUI.screen);
		Assert.DoesNotContain("GUITexture: HealthBar", GUI.screen);

		GUI.Click("Resume");
		Engine.RunFrames(2);
		Assert.Equal(1f, Time.timeScale);
		Assert.Contains("GUITexture: MoveStick", GUI.screen);
		Assert.DoesNotContain("Button: Resume", GUI.screen);
		Assert.DoesNotContain("Button: Continue", GUI.screen);
	}

	[Fact]
	public void TheHudFitsTheScreenAndGrowsWithANewResolution()
	{
		Level(HudBuilder.FrameTime);
		GUITexture stick = Control("MoveStick").gui, vignette = GameObject.Find("Vignette").GetComponent<GUITexture>();
		Assert.Equal("Vignette4x3", vignette.texture.name);
		Assert.Equal(new Rect(-512, -384, 1024, 768), vignette.pixelInset);
		Assert.Equal(128f, stick.pixelInset.width);

		GUI.Click("Pause");
		Engine.RunFrames(1);
		GUI.Click("Options");
		Engine.RunFrames(1);
		GUI.Click("Graphics");
		Engine.RunFrames(1);
		GUI.Click("1920x1080");
		Engine.RunFrames(2);
		Assert.Equal(240f, stick.pixelInset.width, 3);
		Assert.Equal(58.88f * 1.875f, stick.pixelInset.x, 3);
		// Its centre stays at 20% of the new height, as in a level started at this size; the HUD's text grows too.
		Assert.Equal(216f, stick.pixelInset.y + stick.pixelInset.height / 2, 3);
		Assert.Equal(38, LevelStatus.player.playerGUI.livesGUI.fontSize);
		Assert.Equal(Mathf.RoundToInt(UnityEngine.Object.FindObjectOfType<GameStatus>().mainMenu.defaultFontSize * 1.875f), GameObject.Find("FrameTime").GetComponent<GUIText>().fontSize);
		Assert.Equal(new Rect(-720, -540, 1440, 1080), vignette.pixelInset);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheOxygenBarFadesInWhileShortOfAirAndInfoTextsFadeAway()
	{
		Level();
		Player player = LevelStatus.player;
		Engine.RunFrames(30);
		Assert.DoesNotContain("GUITexture: OxygenBar", GUI.screen);

		player.playerHealth.oxigenAmount = player.playerHealth.maxOxigenAmount / 2;
		Engine.RunFrames(30);
		Assert.Contains("GUITexture: OxygenBar", GUI.screen);
		Assert.True(player.playerGUI.oxigenGUI.color.a >= 0.5f);

		player.InfoText("Bomb activated");
		Engine.RunFrames(300);
		Assert.Contains("GUIText: Bomb activated", GUI.screen);
		Engine.RunFrames(75);
		Assert.DoesNotContain("GUIText: Bomb activated", GUI.screen);
		Assert.Equal(1f, player.playerGUI.infoTextGUI.material.color.a);
	}

	[Fact]
	public void FrameRateCountersShowTheFrameRate()
	{
		Level(HudBuilder.FrameTime);
		Assert.DoesNotContain("GUIText: 50.00", GUI.screen);
		Input.Press("0");
		Engine.RunFrames(50);
		Assert.Contains("GUIText: 50.00", GUI.screen);
		Assert.Contains("GUIText: 19.6ms 50.98FPS     AvgFPS : 50.98", GUI.screen);
		// The counter hides with the HUD while paused.
		GUI.Click("Pause");
		Engine.RunFrames(2);
		Assert.DoesNotContain("GUIText: 50.00", GUI.screen);
		GUI.Click("Resume");
		Engine.RunFrames(2);
		Assert.Contains("GUIText: 50.00", GUI.screen);
		Input.Press("0");
		Engine.RunFrames(1);
		Assert.DoesNotContain("GUIText: 50.00", GUI.screen);
	}

	[Fact]
	public void RadarShowsNearEnemiesFriendsAndTheTargetAndTheMapOfTheFloor()
	{
		Transform crate = null;
		Level(() =>
		{
			// A soldier near (one blip for the man) and something hostile far off.
			UniversalGun rifle = UnityEngine.Object.FindObjectOfType<Player>().weapons[0].weapon;
			EnemyBuilder.Soldier("Soldier", new Vector3(10, 0, 10), 0, "", rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody());
			Tagged("Enemy", new Vector3(50, 0, 0));
			Tagged("Friend", new Vector3(-5, 0, 5));
			crate = Tagged("Untagged", new Vector3(20, 0, 0));
			GameObject roof = new GameObject("Roof");
			roof.transform.position = new Vector3(-50, 4.5f, 0);
			roof.AddComponent<BoxCollider>().size = new Vector3(10, 1, 10);
		});
		Radar radar = LevelStatus.radar;
		Engine.RunFrames(50);
		Assert.Single(GUI.screen.FindAll(l => l == "Texture: RadarEnemy"));
		Assert.Single(GUI.screen.FindAll(l => l == "Texture: RadarFriend"));
		Assert.DoesNotContain("Texture: RadarTarget", GUI.screen);

		// A trigger gives the radar a target: its marker is drawn while inside the radar's view.
		radar.target = crate;
		Engine.RunFrames(1);
		Assert.Contains("Texture: RadarTarget", GUI.screen);
		Assert.True(radar.arrow.gameObject.activeSelf);

		// Zoomed out, the far enemy comes into view.
		Input.Press(";");
		Engine.RunFrames(30);
		Assert.Equal(80f, radar.radarCamera.GetComponent<Camera>().orthographicSize);
		Assert.Equal(Vector3.one * 2, radar.radarCamera.Find("PlayerMarker").localScale);
		Assert.Equal(2, GUI.screen.FindAll(l => l == "Texture: RadarEnemy").Count);

		Assert.Equal("IslandMap", radar.mapMaterial.mainTexture.name);
		LevelStatus.player.transform.position = new Vector3(-50, 5, 0);
		Engine.RunFrames(2);
		Assert.Equal(-50f, radar.transform.position.x);
		Assert.Equal("IslandMapUpper", radar.mapMaterial.mainTexture.name);
		Assert.Empty(Engine.exceptions);
	}

	static Transform Tagged(string tag, Vector3 at)
	{
		GameObject go = new GameObject(tag);
		go.tag = tag;
		go.transform.position = at;
		return go.transform;
	}
}

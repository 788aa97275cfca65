// The "StartMenu" scene: GameStatus with the game's levels and menu settings, the main menu (PauseMenuController
// with isMainMenu), and the camera that hears it.
using UnityEngine;

public static class StartMenuScene
{
	// The game is a story campaign of quests (arcadeMode off), or played level by level in arcade mode.
	public static void Build(bool arcade)
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0, 1, -10);
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();

		GameObject game = new GameObject("GameStatus");
		GameStatus status = game.AddComponent<GameStatus>();
		status.mainMenuLevel = "StartMenu";
		status.scoreLevel = "Score";
		status.gameOverLevel = "GameOver";
		status.arcadeMode = arcade;
		status.levels = new Levels[]
		{
			Level("Island_1", "Island: the beach", "Find the way off the beach", "Island_1_Camp", "Island_1_Radio"),
			Level("Island_2", "Island: the jungle", "Reach the airfield", "Island_2_Bridge", "Island_2_Airfield"),
		};
		status.levels[1].quests[0].activateNext = true; // the bridge leads straight on to the airfield
		status.questCompletedSound = Designer.Clip("QuestCompleted", 2f);
		status.showRadarMenu = true;
		status.shopGuiStyles.purchaseSound = Designer.Clip("Purchase", 1f);
		status.mainMenu = Menu();
		status.ingameMenu = IngameMenu();
		Designer.Serialized(status);

		// The menu's own LevelStatus reads the saved progress back (GameStatus.ResetScore): Load Game shows once it exists.
		new GameObject("LevelStatus").AddComponent<LevelStatus>();

		GameObject menu = new GameObject("MainMenu");
		menu.AddComponent<PauseMenuController>().isMainMenu = true;
	}

	static Levels Level(string scene, string description, string task, params string[] quests)
	{
		Levels level = new Levels
		{
			level = scene,
			levelDescription = description,
			levelTask = task,
			levelThumbnail = Designer.Texture(scene + "Thumb", 128, 72),
			loadFadeTexture = Designer.Texture(scene + "Loading", 1024, 768),
			quests = new Quests[quests.Length],
		};
		for (int i = 0; i < quests.Length; i++)
			level.quests[i] = new Quests { level = quests[i], questDescription = quests[i].Replace('_', ' '), isMandatory = true, questTask = "Quest " + (i + 1) };
		return level;
	}

	// The skins hold the styles the menus name: quitButtonStyleIndex 0 is the corner quit button.
	public static MainMenu Menu()
	{
		MainMenu m = new MainMenu();
		string[] styles = { "quitButton", m.titlesGuiStyle, m.textGuiStyle, m.backGuiStyle, m.loadingTextGuiStyle, "ingameMenu" };
		m.tabletSkin = Designer.Skin("TabletSkin", styles);
		m.phoneSkin = Designer.Skin("PhoneSkin", styles);
		foreach (GUISkin skin in new GUISkin[] { m.tabletSkin, m.phoneSkin })
		{
			GUIStyle quit = skin.customStyles[m.quitButtonStyleIndex];
			quit.normal.background = Designer.Texture("quitButton", 48, 48);
			quit.fixedWidth = quit.fixedHeight = 48;
			skin.toggle.fixedWidth = 24;
		}
		m.fadeTexture = Designer.Texture("FadeBlack", 4, 4);
		m.alternateBackground = Designer.Texture("PauseBackground", 1024, 768);
		m.creditIcons = new Texture[] { Designer.Texture("StudioLogo", 128, 128) };

		GameObject bar = new GameObject("ProgressBar");
		GUITexture barTexture = bar.AddComponent<GUITexture>();
		barTexture.texture = Designer.Texture("ProgressBar", 256, 16);
		barTexture.pixelInset = new Rect(-200, -8, 400, 16);
		bar.SetActive(false);
		m.progressBarPrefab = Engine.MakePrefab(bar);
		return m;
	}

	static IngameMenu IngameMenu()
	{
		IngameMenu m = new IngameMenu();
		m.fpsView = Designer.Texture("fpsView"); m.tpsView = Designer.Texture("tpsView");
		m.inSight = Designer.Texture("inSight"); m.outOfSight = Designer.Texture("outOfSight");
		m.crouched = Designer.Texture("crouched"); m.standing = Designer.Texture("standing");
		m.singleFireMode = Designer.Texture("singleFire"); m.burstFireMode = Designer.Texture("burstFire");
		m.autoFireMode = Designer.Texture("autoFire");
		m.primaryMode = Designer.Texture("primary"); m.secondaryMode = Designer.Texture("secondary");
		m.previousWeapon = Designer.Texture("previousWeapon"); m.nextWeapon = Designer.Texture("nextWeapon");
		m.dropWeapon = Designer.Texture("dropWeapon"); m.pauseMenu = Designer.Texture("pauseMenu");
		return m;
	}
}

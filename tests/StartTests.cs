/*
 * Drives the whole program from its start menu through the scenes it loads, using GUI clicks,
 * sliders and key presses, and reads back the screen list, PlayerPrefs and statics. The
 * constructor gives every test a fresh run with no prefs file, and tests that need saved settings
 * start another run on a temporary file. The helpers run frames after each input so the next
 * screen is drawn before assertions read it, and Until polls a condition frame by frame up to a
 * limit. The last test calls Program.Main itself with redirected console input.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// The start: the host's scenes (StartMenu, the levels, Score, GameOver) driven through the main menu, options,
// credits, a new game, pause, the score and game-over screens, and quitting.
public class StartTests
{
	public StartTests() { NewRun(null); }

	// A fresh run of the program: the engine and the game's statics as a new process has them, PlayerPrefs read
	// from a file (or none), the main menu loaded.
	static void NewRun(string prefsFile)
	{
		// Cleared so that the credits test sees only a URL opened during its own run.
		Application.openedURL = null;
		Island.NewRun(prefsFile);
	}

	static bool Shows(string line) { return Island.Shows(line); }
	/// <summary>
	/// Polls the condition for up to 600 frames by default.
	/// </summary>
	static bool Until(Func<bool> condition, int max = 600) { return Island.Until(condition, max); }

	// A click, and the frame after it that draws its outcome.
	static void Click(string text) { GUI.Click(text); Engine.RunFrames(2); }
	/// <summary>
	/// Moves a slider, then runs two frames so its label shows the new value.
	/// </summary>
	static void Slide(string label, float value) { GUI.Slide(label, value); Engine.RunFrames(2); }

	static void NewGame()
	{
		Click("New Game");
		// The level counts as entered only once its scene is loaded and the fade has ended.
		Assert.True(Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
	}

	// What a level's exit does: the level is over after its score was earned (as a pickup or a kill adds it).
	static void FinishLevel(string level, int score, string next)
	{
		Assert.Equal(level, Application.loadedLevelName);
		// The score is added directly, then LevelCompleted ends the level the way its exit would.
		LevelStatus.player.levelStateMachine.LevelScore(score, true);
		LevelStatus.player.SendMessage("LevelCompleted");
		Assert.True(Until(() => Application.loadedLevelName == "Score" && !GameStatus.fade));
		// Ten frames on the score screen before space is pressed.
		Engine.RunFrames(10);
		Input.Press("space");
		Assert.True(Until(() => Application.loadedLevelName == next && !GameStatus.fade));
	}

	[Fact]
	public void MainMenuShowsTheTitleAndItsButtons()
	{
		// The exact, ordered screen list: the title label first, then the four buttons.
		Assert.Equal(new[] { "Label: " + UnityEngine.Object.FindObjectOfType<GameStatus>().mainMenu.gameTitle, "Button: New Game", "Button: Options", "Button: Credits", "Button: Quit" }, GUI.screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void NewGameFadesIntoTheFirstLevelWhichPausesAndReturnsToTheMainMenu()
	{
		Click("New Game");
		// The click starts the fade at once, and the level's loading texture is shown.
		Assert.True(GameStatus.fade);
		Assert.Contains("GUITexture: Island_1Loading", GUI.screen);
		Assert.True(Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
		Assert.True(Until(() => Shows("Label: Island 1")));
		Assert.Contains("GUITexture: HealthBar", GUI.screen);
		Assert.Equal(1f, Time.timeScale);

		Input.Press("escape");
		Engine.RunFrames(2);
		// Pausing sets the time scale to 0 and hides the health bar.
		Assert.Equal(0f, Time.timeScale);
		foreach (string line in new[] { "Label: Paused", "Button: Continue", "Button: Restart Level", "Button: Main Menu" }) Assert.Contains(line, GUI.screen);
		Assert.DoesNotContain("GUITexture: HealthBar", GUI.screen);

		Click("Main Menu");
		Assert.True(Until(() => Application.loadedLevelName == "StartMenu" && !GameStatus.fade));
		Engine.RunFrames(2);
		Assert.Contains("Button: New Game", GUI.screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void OptionsChangeTheSettingsSaveThemAndANewRunReadsThemBack()
	{
		string file = Path.GetTempFileName();
		try
		{
			NewRun(file);
			Click("Options");
			// Brackets mark the selected tab.
			Assert.Contains("Toolbar: [Audio] | Graphics | Game | System", GUI.screen);
			Slide("Main volume", 0.4f);
			Slide("Music volume", 0.7f);
			Assert.Contains("Label: Main volume: 0.4", GUI.screen);

			Click("Graphics");
			Click("Enable lights and shadows");
			Assert.Contains("Toggle: [x] Enable lights and shadows", GUI.screen);

			Click("Game");
			Click("Autoaiming");
			Click("Hardcore Realistic Mode");
			Slide("Camera Sensitivity X", 25f);
			Assert.Contains("Toggle: [x] Autoaiming", GUI.screen);
			// Show Radar is on even though it was never clicked.
			Assert.Contains("Toggle: [x] Show Radar", GUI.screen);
			Assert.Contains("Label: Camera Sensitivity X: 25.0", GUI.screen);

			Click("System");
			// The value depends on the machine, so only the prefix is checked.
			Assert.Contains(GUI.screen, l => l.StartsWith("Label: System memory: "));

			Click("Save/Back");
			// Save/Back writes each setting to PlayerPrefs, and PlayerPrefs.Save then flushes them
			// to the file the next run reads.
			Assert.Equal(0.4f, PlayerPrefs.GetFloat("listenerVolume"));
			Assert.Equal(1, PlayerPrefs.GetInt("enableLights"));
			Assert.Equal(1, PlayerPrefs.GetInt("autoAiming"));
			Assert.Equal(1, PlayerPrefs.GetInt("realMode"));
			Assert.Equal(25f, PlayerPrefs.GetFloat("mouseSensitivityX"));
			PlayerPrefs.Save();
			Assert.Empty(Engine.exceptions);

			NewRun(file);
			// The new run loads the saved values back into the GameStatus statics and the auto-aim
			// option.
			Assert.Equal(0.4f, GameStatus.listenerVolume);
			Assert.Equal(0.7f, GameStatus.musicVolume);
			Assert.True(GameStatus.enableLights);
			Assert.True(((GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus))).autoAim.autoAiming);
			Click("Options");
			Assert.Contains("Label: Main volume: 0.4", GUI.screen);
		}
		finally { File.Delete(file); }
	}

	[Fact]
	public void CreditsShowTheLinesAndTheButtonOpensTheCreditsPage()
	{
		MainMenu menu = UnityEngine.Object.FindObjectOfType<GameStatus>().mainMenu;
		Click("Credits");
		Assert.Contains("Label: " + menu.credits[0], GUI.screen);
		Assert.Contains("Label: StudioLogo", GUI.screen);
		Click(menu.creditsButtonText);
		// The URL recorded in Application.openedURL must be the menu's creditsUrl.
		Assert.Equal(menu.creditsUrl, Application.openedURL);
		Click("Back");
		Assert.Contains("Button: New Game", GUI.screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ScoreShowsTheLevelsStatisticsAndTotalsThenAnyKeyGoesOn()
	{
		NewGame();
		LevelStatus.player.levelStateMachine.LevelScore(150, true);
		Engine.RunFrames(2);
		Assert.Contains("GUIText: Money: 150", GUI.screen);
		LevelStatus.player.SendMessage("LevelCompleted");
		Assert.True(Until(() => Application.loadedLevelName == "Score" && !GameStatus.fade));
		Engine.RunFrames(2);
		// Seven enemies and two items are the level's totals, and none were killed or found.
		foreach (string line in new[] { "Label: Island 1", "Label: Level score:", "Label: Enemies Killed: 0 from 7", "Label: Items Found: 0 from 2", "Label: Player Deaths: 0", "Label: Level Score: 150", "Label: Totals:", "Label: Total Score: 150" })
			Assert.Contains(line, GUI.screen);
		// Less than ten seconds have passed, so the time begins with 00:00:0.
		Assert.Contains(GUI.screen, l => l.StartsWith("Label: Level Time: 00:00:0"));

		Engine.RunFrames(50);
		Input.Press("space");
		Assert.True(Until(() => Application.loadedLevelName == "Island_2" && !GameStatus.fade));
		Assert.Equal("Island_2", GameStatus.currLevel);
		// Once its intro is over, with the first level done, the pause menu offers to load a level.
		Assert.True(Until(() => Shows("Label: Island 2")));
		Input.Press("escape");
		Engine.RunFrames(2);
		// With the first level finished, Load Game appears in the pause menu.
		Assert.Contains("Button: Load Game", GUI.screen);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GameOverShowsTheScoreAndRecordAndAnyKeySavesTheNewRecord()
	{
		PlayerPrefs.SetInt("rec", 100);
		NewGame();
		// 150 plus 50 makes a total of 200, above the stored record of 100.
		FinishLevel("Island_1", 150, "Island_2");
		FinishLevel("Island_2", 50, "GameOver");
		Engine.RunFrames(2);
		Assert.Contains("Label: Game Over", GUI.screen);
		Assert.Contains("Label: Your New High Score: 200", GUI.screen);
		Assert.Contains("Label: Your Previous High Score: 100", GUI.screen);

		Engine.RunFrames(50);
		Input.Press("return");
		Engine.Frame();
		// Return stores the new record before the start menu loads.
		Assert.Equal(200, PlayerPrefs.GetInt("rec"));
		Assert.True(Until(() => Application.loadedLevelName == "StartMenu" && !GameStatus.fade));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheArcadeArgumentOffersRestartLevelAndQuitEndsTheProgramSavingThePlayerPrefs()
	{
		string file = Path.GetTempFileName();
		TextReader stdin = Console.In;
		TextWriter stdout = Console.Out;
		StringWriter output = new StringWriter();
		try
		{
			// Each line is one command for Main's arcade mode: frames, click, slide, press and
			// screen, where screen prints a '--- screen' marker followed by the current screen.
			Console.SetIn(new StringReader("frames 2\nclick Options\nslide Main volume 0.5\nclick Save/Back\nclick New Game\nframes 150\npress escape\nscreen\nclick Main Menu\nframes 150\nclick Quit\nscreen\n"));
			Console.SetOut(output);
			// Main takes the prefs file and the arcade argument and returns 0 once the commands
			// end.
			Assert.Equal(0, Program.Main(new[] { file, "arcade" }));
		}
		finally { Console.SetIn(stdin); Console.SetOut(stdout); }
		// The file is read after Main returns, so the prefs saved on quit are in it.
		string saved = File.ReadAllText(file);
		File.Delete(file);
		Assert.True(Engine.quitRequested);
		Assert.Contains("float\tlistenerVolume\t0.5", saved);
		// In arcade mode the pause menu offers to restart the level; after Quit no command runs.
		string[] screens = output.ToString().Split("--- screen");
		// Two parts mean only one screen was printed: the second screen command, after Quit, never
		// ran.
		Assert.Equal(2, screens.Length);
		Assert.Contains("Button: Restart Level", screens[1]);
	}
}

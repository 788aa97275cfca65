using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The host's game played from its main menu: the steps a player takes, shared by the level, pickup, shop and save tests.
static class Island
{
	public static GameStatus game;

	// A fresh run of the program (PlayerPrefs from a file, or none): the story campaign, or as the start's arcade
	// argument sets it.
	public static void NewRun(string prefsFile = null, bool story = false)
	{
		Engine.Reset();
		if (prefsFile != null) PlayerPrefs.Load(prefsFile);
		Scenes.Register(!story);
		Engine.LoadScene(Scenes.first, false);
		game = (GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus));
		Engine.RunFrames(2);
	}

	public static void NewGame(bool story = false)
	{
		NewRun(null, story);
		Click("New Game");
		Assert.True(Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
	}

	// From the level's end (the message its exit sends) through the score screen into the next level.
	public static void NextLevel(string next)
	{
		LevelStatus.player.SendMessage("LevelCompleted");
		Assert.True(Until(() => Application.loadedLevelName == "Score" && !GameStatus.fade));
		Engine.RunFrames(50);
		Input.Press("space");
		Assert.True(Until(() => Application.loadedLevelName == next && !GameStatus.fade));
	}

	public static bool Shows(string line) { return GUI.screen.Contains(line); }

	public static void Click(string text) { GUI.Click(text); Engine.Frame(); }

	public static bool Until(Func<bool> condition, int max = 600)
	{
		for (int i = 0; i < max && !condition(); i++) Engine.Frame();
		return condition();
	}

	// Walks the player (facing north, +z) with the movement axes until he stands at x, z or the condition holds.
	public static void WalkTo(float x, float z, Func<bool> until = null)
	{
		for (int i = 0; i < 3000 && (until == null || !until()); i++)
		{
			Vector3 d = new Vector3(x, 0, z) - LevelStatus.player.transform.position;
			if (new Vector2(d.x, d.z).magnitude < 0.3f) break;
			Input.SetAxis("Horizontal", Mathf.Clamp(d.x, -1, 1));
			Input.SetAxis("Vertical", Mathf.Clamp(d.z, -1, 1));
			Engine.Frame();
		}
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 0);
		Engine.RunFrames(2);
	}

	public static bool Played(string clip) { return AudioSource.allClipsPlayed.Exists(c => c.name == clip); }
}

// A level's flow: its quests, goals and exit, the score between levels, the next level's intro, the penalty, and the
// story's finale.
public class LevelFlowTests
{
	[Fact]
	public void QuestsFromTheGiversPayAndUnlockTheExitWhichRefusedBeforeAndEndsTheLevel()
	{
		Island.NewGame(true);
		Island.WalkTo(0, -20);
		Island.WalkTo(-12, -20);
		Assert.True(Island.Shows("GUIText: Not all quests were completed yet"));

		Island.WalkTo(6, -20);
		Quests camp = Island.game.levels[0].quests[0], radio = Island.game.levels[0].quests[1];
		Assert.Equal(QuestState.Activated, camp.questState);
		Assert.NotNull(GameObject.Find("Island_1_Camp"));
		Assert.True(Island.Until(() => Island.Shows("Label: The fishermen's camp")));
		Assert.True(Island.Until(() => GameStatus.currLevelTask == "Quest 1"));
		Assert.True(Island.Shows("GUITexture: TaskOn"));
		Input.Press("ShowTask");
		Engine.RunFrames(2);
		Assert.True(Island.Shows("Label: Quest 1"));
		Island.Click("Ok");

		Island.WalkTo(18, -20);
		Assert.True(Island.Shows("GUIText: Radio parts found"));
		Assert.Equal(QuestState.Done, camp.questState);
		Assert.Equal(100, GameStatus.levelScore);
		BackgroundMusic music = (BackgroundMusic)UnityEngine.Object.FindObjectOfType(typeof(BackgroundMusic));
		Assert.True(music.pause);
		Assert.True(Island.Until(() => Island.Shows("GUIText: Quest completed")));
		Assert.True(Island.Played("QuestCompleted"));
		Assert.True(Island.Until(() => !music.pause));
		Assert.Null(GameObject.Find("Island_1_Camp"));

		// The radio operator's battery is carried to the mast in the bags, slowly, and shows placed there.
		Island.WalkTo(26, -20);
		Assert.Equal(QuestState.Activated, radio.questState);
		Island.WalkTo(26, -26);
		Assert.True(Island.Shows("GUIText: Radio battery found"));
		Assert.True(Island.Until(() => radio.questState == QuestState.Completed));
		Assert.True(GameObject.Find("MastFoot").activeSelf);
		Input.SetAxis("Horizontal", 1);
		Engine.RunFrames(30);
		Player player = LevelStatus.player;
		Assert.Equal(player.weapons.Length - 1, player.currentWeapon);
		Assert.Equal("LeftHand", GameObject.Find("LeftBag").transform.parent.name);
		Assert.Equal(1.5f, player.cm.movement.maxForwardSpeed);
		Island.WalkTo(32, -20);
		Assert.Equal(QuestState.Done, radio.questState);
		Assert.True(GameObject.Find("PlacedRadioBattery").activeSelf);
		// In the story the delivered bags are put away: the gun back in hand, the slot empty, the battery no longer an item.
		Engine.RunFrames(5);
		Assert.Null(GameObject.Find("LeftBag"));
		Assert.Equal(0, player.currentWeapon);
		Assert.Equal(0, player.inventory[player.GetComponent<CarringTheBags>().bagsInventoryIndex].amount);
		Assert.Equal(1, GameStatus.itemsFound);
		Assert.Equal(250, GameStatus.levelScore);
		Assert.True(Island.Until(() => Island.Shows("GUIText: Exit Unlocked")));
		Assert.True(GameObject.Find("Flare").activeSelf);
		Assert.Null(GameObject.Find("MooringChain"));
		Assert.True(Island.Played("ExitUnlocked"));

		Island.WalkTo(-12, -20);
		Assert.True(Island.Shows("GUIText: Level Completed"));
		Assert.True(Island.Until(() => Application.loadedLevelName == "Score" && !GameStatus.fade));
		Engine.RunFrames(2);
		Assert.True(Island.Shows("Label: Level Score: 250"));
		Assert.True(Island.Shows("Label: Total Score: 250"));
		Assert.True(Island.Shows("Label: Items Found: 1 from 2"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TheNextLevelOpensWithItsIntroWhichReturnSkips()
	{
		Island.NewGame();
		Island.NextLevel("Island_2");
		Assert.True(LevelStatus.introIsPlaying);
		Assert.Equal("IntroCamera", LevelStatus.currCamera.name);
		Engine.RunFrames(100);
		Assert.True(LevelStatus.introIsPlaying);
		Input.Press("return");
		Engine.RunFrames(2);
		Assert.False(LevelStatus.introIsPlaying);
		Assert.Equal("FPSCamera", LevelStatus.currCamera.name);
		Assert.Equal("Island 2", GameStatus.currentLevelName);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void EachVillagerLostCostsScoreUntilThePenaltyEndsTheGame()
	{
		Island.NewGame();
		// A quest runs: it keeps the level's limit.
		Island.WalkTo(0, -20);
		Island.WalkTo(6, -20);
		Assert.Equal(QuestState.Activated, Island.game.levels[0].quests[0].questState);
		GameObject.Find("Villager1").SendMessage("ApplyDamage", new DamageInfo(200, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(2);
		Assert.Equal(-60, GameStatus.negativeScore);
		Assert.True(Island.Shows("GUIText: Civilian hit!"));
		GameObject.Find("Villager2").SendMessage("ApplyDamage", new DamageInfo(200, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(2);
		Assert.True(Island.Shows("GUIText: Too many civilians hit"));
		Assert.True(Island.Until(() => Island.Shows("Label: Game Over")));
		Assert.Equal(0f, Time.timeScale);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AScoreGoalUnlocksTheExitOnce()
	{
		Island.NewGame();
		LevelStatus.player.levelStateMachine.scoreNeeded = 40;
		Island.WalkTo(0, -4);
		Island.WalkTo(13, -4);
		Assert.True(Island.Until(() => Island.Shows("GUIText: Exit Unlocked")));
		Island.WalkTo(-4, -4);
		Assert.Equal(80, GameStatus.levelScore);
		Engine.RunFrames(5);
		Assert.Single(AudioSource.allClipsPlayed.FindAll(c => c.name == "ExitUnlocked"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WithNoGoalSetTheExitUnlocksAtOnceOrWhenTheScoreGoalIsMet()
	{
		NewGameWithGoals(0);
		Assert.True(Island.Until(() => Island.Played("ExitUnlocked")));
		Assert.True(LevelStatus.player.levelStateMachine.levelGoal.activeSelf);

		NewGameWithGoals(40);
		Engine.RunFrames(100);
		Assert.False(Island.Played("ExitUnlocked"));
		Island.WalkTo(0, -4);
		Island.WalkTo(13, -4);
		Assert.True(Island.Until(() => Island.Shows("GUIText: Exit Unlocked")));
		Assert.True(LevelStatus.player.levelStateMachine.levelGoal.activeSelf);
		Island.WalkTo(-4, -4);
		Engine.RunFrames(5);
		Assert.Single(AudioSource.allClipsPlayed.FindAll(c => c.name == "ExitUnlocked"));
		Assert.Empty(Engine.exceptions);
	}

	// A new arcade game whose first level sets no goal flag, only the given score goal (0 for none).
	static void NewGameWithGoals(int scoreNeeded)
	{
		Island.NewRun();
		Engine.RegisterScene("Island_1", () =>
		{
			LevelScene.Build("Island_1");
			LevelStatus status = GameObject.Find("LevelStatus").GetComponent<LevelStatus>();
			status.needToCompleteQuests = false;
			status.scoreNeeded = scoreNeeded;
		});
		Island.Click("New Game");
		Assert.True(Island.Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
	}

	[Fact]
	public void TheBridgeQuestShowsItsCameraThePilotTakesOverAndTheFinaleEndsTheStoryIntoEndlessWar()
	{
		Island.NewGame(true);
		Island.NextLevel("Island_2");
		Input.Press("return");
		Island.WalkTo(0, -20);
		Quests bridge = Island.game.levels[1].quests[0], airfield = Island.game.levels[1].quests[1];
		Island.WalkTo(6, -20, () => bridge.questState == QuestState.Activated);
		Engine.RunFrames(2);
		Assert.Equal("BridgeCamera", LevelStatus.currCamera.name);
		Assert.True(Island.Until(() => !LevelStatus.introIsPlaying));
		Player player = LevelStatus.player;
		Assert.Same(player.camTransform, LevelStatus.currCamera);

		Island.WalkTo(18, -20);
		Assert.True(Island.Shows("GUIText: Demolition charges found"));
		Assert.True(Island.Until(() => bridge.questState == QuestState.Completed));
		Assert.True(GameObject.Find("BridgePillar").activeSelf);

		Island.WalkTo(32, -20, () => bridge.questState == QuestState.Done);
		Assert.Equal(QuestState.Activated, airfield.questState);
		Player pilot = LevelStatus.player;
		Assert.Equal("Pilot", pilot.name);
		Assert.False(player.gameObject.activeSelf);
		Assert.True(Vector3.Distance(new Vector3(15, 0, -45), pilot.transform.position) < 0.1f);
		Assert.Same(pilot.camTransform, LevelStatus.currCamera);

		// The pilot walks into the finale: slow motion and the final music walk him to the edge, which fades to the
		// after-scene; its final words, then the last quest completes into endless mode.
		FinalSceneScript finale = UnityEngine.Object.FindObjectOfType<FinalSceneScript>();
		Island.WalkTo(15, -30, () => LevelStatus.introIsPlaying);
		Engine.RunFrames(100);
		Assert.True(Time.timeScale < 0.7f && finale.playerCameraFrame.activeSelf);
		Assert.Contains(finale.finalMusic, finale.GetComponent<AudioSource>().clipsPlayed);
		Assert.True(Island.Until(() => LevelStatus.currCamera == finale.afterfadeCamera));
		Assert.Equal(finale.endlessPos.position, pilot.transform.position);
		Assert.False(finale.introObjs.activeSelf);
		Assert.True(Island.Until(() => Island.Shows("GUIText: " + finale.finalText)));
		Assert.True(Island.Until(() => airfield.questState == QuestState.Done));
		Assert.Equal(3, LevelStatus.aiZone);
		Assert.True(finale.afterfadeCamera.parent.parent == null && !LevelStatus.introIsPlaying);
		Assert.Same(player, LevelStatus.player);
		Assert.True(player.gameObject.activeSelf && !pilot.gameObject.activeSelf);
		Assert.Equal(GameType.FirstPerson, GameStatus.gameType);
		Assert.True(LevelStatus.questsCompleted);

		// The exit unlocks, shown from its camera; then his view and HUD are back and he walks to the boat. The story's
		// end: its score, the game over with the record, and the main menu offers Endless War.
		Assert.True(Island.Until(() => LevelStatus.currCamera == player.camTransform && !LevelStatus.pauseMenu.hideGUI));
		Assert.True(Island.Shows("GUITexture: HealthBar"));
		Island.WalkTo(-12, -20);
		Assert.True(Island.Until(() => Application.loadedLevelName == "Score" && !GameStatus.fade));
		Engine.RunFrames(50);
		Input.Press("space");
		Assert.True(Island.Until(() => Application.loadedLevelName == "GameOver" && !GameStatus.fade));
		Input.Press("space");
		Assert.True(Island.Until(() => Application.loadedLevelName == "StartMenu" && !GameStatus.fade));
		Engine.RunFrames(2);
		Assert.True(Island.Shows("Button: Endless War"));
		// A new game starts on Island_1 in third person again.
		Island.Click("New Game");
		Assert.True(Island.Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
		Assert.Same(LevelStatus.player.tpsCam.transform, LevelStatus.currCamera);
		Assert.Empty(Engine.exceptions);
	}
}

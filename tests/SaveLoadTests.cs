/*
 * Runs the program against a temporary PlayerPrefs file, saves from the pause menu, then starts a
 * fresh run on the same file and checks that loading restores what was saved. A NewRun on the same
 * path acts as the restart, so PlayerPrefs.Save must be called before it for the keys to reach the
 * file. Each test deletes the file in finally, whatever the outcome.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Saving and loading a campaign (the game in story mode): Save Game in the pause menu, Load Game after a restart of
// the program, the saved objects' states, and Endless War with its own save.
public class SaveLoadTests
{
	[Fact]
	public void SaveGameKeepsTheStateThatLoadGameBringsBackAfterARestart()
	{
		string file = Path.GetTempFileName();
		try
		{
			Island.NewRun(file, true);
			// A fresh prefs file holds no saved campaign, so the menu offers no Load Game.
			Assert.False(Island.Shows("Button: Load Game"));
			Island.Click("New Game");
			Assert.True(Island.Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
			Island.WalkTo(0, -20);
			Island.WalkTo(6, -20);
			Island.WalkTo(18, -20);
			Island.WalkTo(13, -20);
			Island.WalkTo(13, -4);
			Island.WalkTo(13, -7);
			// By this point the walk through the row has earned 150.
			Assert.Equal(150, GameStatus.levelScore);
			Player player = LevelStatus.player;
			int lives = player.playerHealth.lives;
			Input.Press("Fire1");
			Engine.RunFrames(5);
			Input.Hold("Fire1");
			Engine.RunFrames(20);
			Input.Release("Fire1");
			// Firing leaves the clip partly spent, so the reloaded count can be told apart from a
			// full clip.
			int bullets = player.weapons[0].weapon.bulletsLeft;
			Assert.True(bullets < player.weapons[0].weapon.bulletsPerClip);
			Input.Press("escape");
			Engine.RunFrames(2);
			Island.Click("Save Game");
			Assert.True(Island.Shows("GUIText: Game Saved"));
			Assert.Equal(13f, PlayerPrefs.GetFloat("resumeposX"), 0);
			Assert.Equal(0, PlayerPrefs.GetInt("resumeQuestIndex"));
			// This life is picked up after saving, so it must not survive the load: the reloaded
			// lives equal the count read before it.
			Island.WalkTo(10, -4);
			Assert.Equal(lives + 1, player.playerHealth.lives);
			PlayerPrefs.Save();

			Island.NewRun(file, true);
			Island.Click("Load Game");
			Engine.RunFrames(2);
			Assert.True(Island.Shows("Label: Island 1 Camp") && Island.Shows("Button: Load current"));
			Island.Click("Load current");
			Assert.True(Island.Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade));
			player = LevelStatus.player;
			Assert.True(Vector3.Distance(player.transform.position, new Vector3(13, 0, -7)) < 0.3f);
			Assert.Equal(lives, player.playerHealth.lives);
			Assert.Equal(bullets, player.weapons[0].weapon.bulletsLeft);
			Assert.Equal(150, GameStatus.levelScore);
			Assert.Equal(1, player.inventory[PickupsBuilder.Slot("Radio parts", 0, 0, 0)].amount);
			Assert.Equal(QuestState.Done, Island.game.levels[0].quests[0].questState);
			// The money taken before the save stays gone, while the extra life taken after the
			// save is back.
			Assert.True(Island.Until(() => GameObject.Find("Money") == null));
			Assert.NotNull(GameObject.Find("ExtraLife"));
			Assert.Empty(Engine.exceptions);
		}
		finally { File.Delete(file); }
	}

	[Fact]
	public void EndlessWarPlaysTheLastLevelAndSaveEndlessKeepsItsOwnState()
	{
		string file = Path.GetTempFileName();
		try
		{
			Island.NewRun(file, true);
			// The rec key is written and saved in a run of its own, before the run that plays.
			PlayerPrefs.SetInt("rec", 500);
			PlayerPrefs.Save();
			Island.NewRun(file, true);
			Island.Click("Endless War");
			Assert.True(Island.Until(() => Application.loadedLevelName == "Island_2" && !GameStatus.fade));
			Assert.True(Island.game.endless);
			Assert.False(GameObject.Find("FirstQuestMarker") != null || GameObject.Find("SecondQuestMarker") != null);
			Input.Press("return");
			Island.WalkTo(-5, -10);
			Input.Press("escape");
			Engine.RunFrames(2);
			// Endless War offers Save Endless instead of Save Game, and its save writes no
			// resumeposX key.
			Assert.False(Island.Shows("Button: Save Game"));
			Island.Click("Save Endless");
			Assert.True(Island.Shows("GUIText: Game Saved"));
			Assert.False(PlayerPrefs.HasKey("resumeposX"));
			PlayerPrefs.Save();

			Island.NewRun(file, true);
			Island.Click("Endless War");
			Assert.True(Island.Until(() => Application.loadedLevelName == "Island_2" && !GameStatus.fade));
			// Choosing Endless War again resumes at the saved spot, not at the level's start.
			Assert.True(Vector3.Distance(LevelStatus.player.transform.position, new Vector3(-5, 0, -10)) < 0.3f);
			Assert.Empty(Engine.exceptions);
		}
		finally { File.Delete(file); }
	}
}

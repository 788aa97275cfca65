using System;
using UnityEngine;

// A level as the game loads it: the main menu's GameStatus (kept over the load), then a scene with the level's
// ground, LevelStatus and pause menu, the start point, the host's player and the parts a test adds.
public static class TestLevel
{
	public static Player Load(Action parts, Func<Player> player = null)
	{
		Engine.RegisterScene("StartMenu", () => StartMenuScene.Build(false));
		Engine.RegisterScene("TestLevel", () =>
		{
			LevelScene.Ground("TestLevel");
			LevelScene.Level("TestLevel");
			LevelScene.Start(Vector3.zero, 0);
			if (player != null) player(); else PlayerBuilder.Build(Vector3.zero, 0);
			parts();
		});
		Engine.LoadScene("StartMenu", false);
		Engine.RunFrames(1);
		Engine.LoadScene("TestLevel", false);
		Engine.RunFrames(1);
		return LevelStatus.player;
	}
}

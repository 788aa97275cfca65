// The scenes the game's code names, built as the inspector would hold them: one builder a scene. The levels are
// those the StartMenu builder gives GameStatus.levels.
using UnityEngine;

public static class Scenes
{
	public const string first = "StartMenu";

	public static void Register(bool arcade = false)
	{
		Engine.RegisterScene("StartMenu", () => StartMenuScene.Build(arcade));
		Engine.RegisterScene("Island_1", () => LevelScene.Build("Island_1"));
		Engine.RegisterScene("Island_2", () => LevelScene.Build("Island_2"));
		Engine.RegisterScene("Score", ScoreScenes.BuildScore);
		Engine.RegisterScene("GameOver", ScoreScenes.BuildGameOver);
		QuestsBuilder.Register();
		DoorsBuilder.Register();
	}
}

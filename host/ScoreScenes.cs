// The "Score" scene (the statistics between levels) and the "GameOver" scene (score and record). Both read the
// GameStatus that the game carries over from the StartMenu.
using UnityEngine;

public static class ScoreScenes
{
	public static void BuildScore()
	{
		Camera();
		new GameObject("Score").AddComponent<Score>();
	}

	public static void BuildGameOver()
	{
		Camera();
		new GameObject("GameOver").AddComponent<GameOver>();
	}

	static void Camera()
	{
		GameObject camera = new GameObject("Main Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioListener>();
	}
}

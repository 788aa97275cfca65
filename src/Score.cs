/*
 * Shows the score screen, with per-level statistics when there is more than one level and totals
 * in every case. Any key or touch, once the menu fade time has passed, loads the next level once.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Score")]
public class Score : MonoBehaviour
{
	GameStatus gameStatus;
	bool isLoading;

	void  Start ()
	{
		// The cursor is unlocked so the screen can be dismissed with the mouse.
		Screen.lockCursor = false;
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
	}

	void  Update ()
	{
		// Input counts only after the fade time has elapsed since the level loaded, and isLoading
		// prevents a second load request.
		if((Input.anyKeyDown || Input.touchCount > 0) && !isLoading && Time.timeSinceLevelLoad > gameStatus.mainMenu.fadeTime)
		{
			GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);  
			isLoading = true;
		}
	}

	void  OnGUI ()
	{
		if(!isLoading)
		{
			if(gameStatus.mainMenu.guiSkin != null) GUI.skin = gameStatus.mainMenu.guiSkin;
			GUI.color = gameStatus.mainMenu.guiColor;
			// All GUI drawing is scaled by guiMult, so the area below divides screen sizes by
			// guiMult to stay in screen bounds after scaling.
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(GameStatus.guiMult, GameStatus.guiMult, 1));

			// The area starts 5% of the screen height down and fills the remaining 95%.
			GUILayout.BeginArea(new Rect(0, Screen.height / GameStatus.guiMult * 0.05f, Screen.width / GameStatus.guiMult, (Screen.height - Screen.height * 0.05f) / GameStatus.guiMult));

			GUILayout.BeginVertical();

			// A single-level game shows the game title instead of the level name.
			GUILayout.Label(gameStatus.levels.Length <= 1 ? gameStatus.mainMenu.gameTitle : GameStatus.currentLevelName, gameStatus.mainMenu.titlesGuiStyle);

			GUILayout.FlexibleSpace();

			// The per-level block is shown only for games with more than one level. In a
			// single-level game the totals appear under "Game Statistics:".
			if(gameStatus.levels.Length > 1)
			{
				GUILayout.Label("Level score:", gameStatus.mainMenu.textGuiStyle);
				GUILayout.Space(20);

				// Boss, enemy and item lines appear only when the level has any of them, while
				// deaths, time and score always appear.
				if(GameStatus.bossesOnLevel > 0)
					GUILayout.Label("Bosses Killed: " + GameStatus.bossesKilled, gameStatus.mainMenu.textGuiStyle);

				if(GameStatus.enemiesOnLevel > 0)
					GUILayout.Label("Enemies Killed: " + GameStatus.enemiesKilled + " from " + GameStatus.enemiesOnLevel, gameStatus.mainMenu.textGuiStyle);

				if(GameStatus.itemsOnLevel > 0)
					GUILayout.Label("Items Found: " + GameStatus.itemsFound + " from " + GameStatus.itemsOnLevel, gameStatus.mainMenu.textGuiStyle);

				GUILayout.Label("Player Deaths: " + GameStatus.playerDeaths, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Level Time: " + TimeConverter(GameStatus.levelTime), gameStatus.mainMenu.textGuiStyle);
				GUILayout.Label("Level Score: " + GameStatus.levelScore, gameStatus.mainMenu.textGuiStyle);
				GUILayout.Space(40);
			}

			GUILayout.Label(gameStatus.levels.Length <= 1 ? "Game Statistics:" : "Totals:", gameStatus.mainMenu.textGuiStyle);
			GUILayout.Space(20);

			if(GameStatus.totalBossesKilled > 0)
				GUILayout.Label("Total Bosses Killed: " + GameStatus.totalBossesKilled, gameStatus.mainMenu.textGuiStyle);

			if(GameStatus.totalEnemies > 0)
				GUILayout.Label("Total Enemies Killed: " + GameStatus.totalEnemiesKilled + " from " + GameStatus.totalEnemies, gameStatus.mainMenu.textGuiStyle);

			if(GameStatus.totalItems > 0)
				GUILayout.Label("Total Items Found: " + GameStatus.totalItemsFound + " from " + GameStatus.totalItems, gameStatus.mainMenu.textGuiStyle);

			GUILayout.Label("Total Player Deaths: " + GameStatus.totalPlayerDeaths, gameStatus.mainMenu.textGuiStyle);
			GUILayout.Label("Total Game Time: " + TimeConverter(GameStatus.totalGameTime), gameStatus.mainMenu.textGuiStyle);
			GUILayout.Label("Total Score: " + GameStatus.totalScore, gameStatus.mainMenu.textGuiStyle);

			GUILayout.FlexibleSpace();

			GUILayout.EndVertical();

			GUILayout.EndArea();
		}
	}

	/// <summary>
	/// Converts seconds into an hh:mm:ss string with leading zeros. For example, 3725 gives 1 hour,
	/// then 125 seconds left, 2 minutes, and 5 seconds, so "01:02:05". Hours of 100 or more print
	/// all their digits.
	/// </summary>
	public virtual string TimeConverter(float sec)
	{
		float hours = Mathf.Floor(sec / 3600);
		sec %= 3600;
		float minutes = Mathf.Floor(sec / 60);
		sec %= 60;
		float seconds = Mathf.Floor(sec);
		
		return (hours >= 10 ? hours.ToString() : "0" + hours.ToString()) + ":" + (minutes >= 10 ? minutes.ToString() : "0" + minutes.ToString()) + ":" + (seconds >= 10 ? seconds.ToString() : "0" + seconds.ToString());
	}

	void  Main ()
	{
	}
}

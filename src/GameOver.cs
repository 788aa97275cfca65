using UnityEngine;

/// <summary>
/// Defines application's game over screen
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Game Over")]

public class GameOver : MonoBehaviour {
	
	GameStatus gameStatus;
	int previousRecord;
	bool isLoading;
	
	/* MonoBehaviour overrides */
	
	public virtual void Start () {
		// Setup cursor
		Screen.lockCursor = false;
		gameStatus = (GameStatus) FindObjectOfType(typeof(GameStatus));
		// Reads the stored record once at start, so the screen keeps comparing against the old
		// value even after a new record is saved on exit.
		previousRecord = PlayerPrefs.GetInt("rec");
	}
	
	/// <summary>
	/// Input is ignored until the menu fade time has passed since load, so a key still held from
	/// play does not skip the screen.
	/// </summary>
	public virtual void Update () {
		// Game from beginning
		if((Input.anyKeyDown || Input.touchCount > 0) && !isLoading && Time.timeSinceLevelLoad > gameStatus.mainMenu.fadeTime) {
			// Save new record
			if(previousRecord < GameStatus.totalScore) {
				// Saved only when strictly higher, so an equal score leaves the record untouched.
				PlayerPrefs.SetInt("rec", GameStatus.totalScore);
			}
			
			// Reset game state
			gameStatus.ResetGame();
			// Load level after fade
			LevelLoadFade.FadeAndLoadLevel(
				gameStatus.mainMenuLevel, gameStatus.mainMenu.fadeColor, gameStatus.mainMenu.fadeTime
			);
			
			// Set after starting the load so later frames neither save again nor start a second
			// fade, and OnGUI stops drawing.
			isLoading = true;
		}
	}
	
	/// <summary>
	/// Called to draw messages
	/// </summary>
	// The OnGUI function is called for rendering and handling GUI events.
	public virtual void OnGUI () {
		// Nothing is drawn once loading has begun, leaving the fade unobstructed.
		if(!isLoading) {
			// Change GUI skin and color
			if(gameStatus.mainMenu.guiSkin != null) {
				GUI.skin = gameStatus.mainMenu.guiSkin;
			}
			GUI.color = gameStatus.mainMenu.guiColor;
			// Scale GUI by multiplier
			GUI.matrix = Matrix4x4.TRS(
				Vector3.zero, 
				Quaternion.identity, 
				new Vector3(GameStatus.guiMult, GameStatus.guiMult, 1)
			);
			// Make the writing area centered with 5% indent from top
			GUILayout.BeginArea(new Rect(
				0, 
				Screen.height / GameStatus.guiMult * 0.05f, 
				Screen.width / GameStatus.guiMult, 
				(Screen.height - Screen.height * 0.05f) / GameStatus.guiMult
			));
			
			// Write everything vertically
			GUILayout.BeginVertical();
			
			// Write game over
			GUILayout.Label("Game Over", gameStatus.mainMenu.titlesGuiStyle);	
			
			// Create flexible space
			GUILayout.FlexibleSpace();
			
			// A stored record of zero is treated as no record at all, so any score shows as new
			// and no previous record is listed.
			if(previousRecord == 0) {
				GUILayout.Label(
					"Your New High Score: " + GameStatus.totalScore, 
					gameStatus.mainMenu.textGuiStyle
				);
				
			} else if(previousRecord < GameStatus.totalScore) {
				GUILayout.Label(
					"Your New High Score: " + GameStatus.totalScore, 
					gameStatus.mainMenu.textGuiStyle
				);
				GUILayout.Label(
					"Your Previous High Score: " + previousRecord, 
					gameStatus.mainMenu.textGuiStyle
				);
				
			} else if(previousRecord >= GameStatus.totalScore) {
				// Covers equal scores too, so a tie is shown as an ordinary score beside the
				// unchanged record.
				GUILayout.Label(
					"Your Score: " + GameStatus.totalScore, 
					gameStatus.mainMenu.textGuiStyle
				);
				GUILayout.Label(
					"Your High Score: " + previousRecord, 
					gameStatus.mainMenu.textGuiStyle
				);
			}
			
			// Create flexible space
			GUILayout.FlexibleSpace();
			
			// End vertical writing
			GUILayout.EndVertical();
			
			// End writing area
			GUILayout.EndArea();
		}
	}
}

/*
 * On Awake, hands an optional object to LevelStatus for later destruction and, if a name is set,
 * publishes it as the current level name and has the pause menu show it.
 */
using System;
using System.Collections;
using UnityEngine;

[AddComponentMenu("Shooter Engine/Level/Additional Level Status")]
[Serializable]
public class AdditionalLevelStatus : MonoBehaviour {
	public string levelNameToShow = string.Empty;
	public GameObject levelToDestroy;
	
	public void Awake() {
		if (levelToDestroy!=null) {
			LevelStatus.addLevelToDestroy = levelToDestroy;
		}
		if (levelNameToShow!=string.Empty) {
			StartCoroutine(ShowLevelName());
		}
	}
	
	public IEnumerator ShowLevelName() {
		// Yielding any non-null value resumes the coroutine on the next frame.
		yield return Time.timeSinceLevelLoad > 0;
		
		GameStatus.currentLevelName=levelNameToShow;
		StartCoroutine(LevelStatus.pauseMenu.ShowLevelName());
	}
}

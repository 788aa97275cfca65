/*
 * Records whether this object has already been used, and removes it on load if saved PlayerPrefs
 * data says it belongs to an earlier stage of the same game. The save key is the object's name,
 * prefixed with the level index outside arcade mode.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Save Load State")]
public class SaveLoadState : MonoBehaviour
{
	string objectName;

	void  Start ()
	{
		StartCoroutine(CheckState());
	}
	
	void  OnDisable ()
	{
		// On disable, the object's key and its "counter" key are added to the game status lists.
		LevelStatus.gameStatus.counterStates.Add("counter" + objectName);
		LevelStatus.gameStatus.saveStates.Add(objectName);
	}

	public IEnumerator CheckState()
	{
		// Yielding a bool makes Unity wait one frame, whatever the comparison gives.
		yield return Time.timeSinceLevelLoad > 0;
		
		// For example, an object named "Crate" on level 2 gets the key "2Crate" outside arcade
		// mode and "Crate" in arcade mode.
		objectName = !LevelStatus.gameStatus.arcadeMode ? GameStatus.currLevelIndex + name : name;
		LevelStatus.gameStatus.pickups.Add(name);
		// A saved entry counts only if its counter matches newGameCounter, so entries left from an
		// earlier new game are ignored.
		if(PlayerPrefs.HasKey(objectName) && PlayerPrefs.GetInt("counter" + objectName) == LevelStatus.gameStatus.newGameCounter)
		{
			// The object is destroyed when its stored value is at most completedQuestsCounter, or
			// in arcade mode when the value is below the current level index.
			if(!LevelStatus.gameStatus.arcadeMode ? PlayerPrefs.GetInt(objectName) <= LevelStatus.gameStatus.completedQuestsCounter : PlayerPrefs.GetInt(objectName) < GameStatus.currLevelIndex)
			{
				Spawner.Destroy(gameObject);
			}
		}
	}

	public void  ResetState ()
	{
		if(LevelStatus.gameStatus.arcadeMode)
		{
			if(PlayerPrefs.HasKey("counter" + name))
			{
				PlayerPrefs.DeleteKey("counter" + name);
			}

			if(PlayerPrefs.HasKey(name))
			{
				PlayerPrefs.DeleteKey(name);
			}
		}
		else
		{
			// Because the non-arcade key depends on the level, both keys are deleted for every
			// level index.
			for(int i = 0; i < LevelStatus.gameStatus.levels.Length; i++)
			{
				if(PlayerPrefs.HasKey("counter" + i + name))
				{
					PlayerPrefs.DeleteKey("counter" + i + name);
				}

				if(PlayerPrefs.HasKey(i + name))
				{
					PlayerPrefs.DeleteKey(i + name);
				}
			}
		}
	}

	void  Main ()
	{
	}
}

/*
 * Switches sets of scene objects on and off to match the current quest, or uses a separate pair of
 * lists in endless mode. QuestObjects holds one activate/deactivate pair per quest index.
 */
using UnityEngine;

[System.Serializable]
public class QuestObjects
{
	public GameObject[] objectsToActivate;
	public GameObject[] objectsToDeactivate;
}

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Quests and Level Objects")]
public class QuestsAndLevelObjects : MonoBehaviour
{
	public QuestObjects[] questObjects = new QuestObjects[1];
	public GameObject[] endlessToActivate;
	public GameObject[] endlessToDeactivate;
	/// <summary>
	/// Holds the last quest index that was applied. Update reapplies only when
	/// GameStatus.currQuestIndex changes.
	/// </summary>
	int currQuest = -1;

	void  Start ()
	{
		// Negative indices are clamped to 0 at start, so quest 0's objects are applied when no
		// quest is set.
		currQuest = GameStatus.currQuestIndex > 0 ? GameStatus.currQuestIndex : 0;
		HideShowObjects(currQuest);
	}

	void  Update ()
	{
		// An index of -1 is ignored rather than applied, so the previous quest's objects stay as
		// they are.
		if(GameStatus.currQuestIndex != currQuest && GameStatus.currQuestIndex != -1)
		{
			currQuest = GameStatus.currQuestIndex;
			HideShowObjects(GameStatus.currQuestIndex);
		}
	}
	
	/// <summary>
	/// The index must be a valid position in questObjects whenever the array is not empty.
	/// Deactivation runs before activation, so an object listed in both ends up active.
	/// </summary>
	public virtual void HideShowObjects(int index)
	{
		if(LevelStatus.gameStatus.endless)
		{
			if(endlessToDeactivate.Length > 0)
			{
				foreach(GameObject t in endlessToDeactivate)
				{
					if(t != null)
					{
						t.SetActive(false);
					}
				}
			}
	
			if(endlessToActivate.Length > 0)
			{
				foreach(GameObject t in endlessToActivate)
				{
					if(t != null)
					{
						t.SetActive(true);
					}
				}
			}
		}
		else
		{
			if(questObjects.Length > 0)
			{
				foreach(GameObject t in questObjects[index].objectsToDeactivate)
				{
					if(t != null)
					{
						t.SetActive(false);
					}
				}
	
				foreach(GameObject t in questObjects[index].objectsToActivate)
				{
					if(t != null)
					{
						t.SetActive(true);
					}
				}
			}
		}
	}

	void  Main ()
	{
	}
}

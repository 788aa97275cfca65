/*
 * A trigger component that starts a quest once the player meets its requirements, and later
 * finishes it. If no quest is active, it checks the required weapons, inventory, time of day and
 * recruit count in that order. The first failure shows a message and sets a delayed task text
 * instead. Once every check passes, it activates the quest and switches to its finishing role. On
 * a later entry it completes the quest if that quest is current and marked Completed.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Quest")]
public class Quest : MonoBehaviour
{
	public int[] requiredWeapons;
	public int[] requiredInventory;
	public float requiredMinTime = 0f;
	public float requiredMaxTime = 1f;
	public int requiredRecruits = 0;

	public string requiredText = "";
	public int questIndex = 0;
	public GameObject questToActivate;
	public bool activateQuest = true;
	public bool finishQuest = true;

	void  OnTriggerEnter (Collider col)
	{
		Player player = col.GetComponent<Player>();
		if(player == null)
			return;

		// After activation, activateQuest is false, so every later entry takes the else branch
		// that handles finishing.
		if(activateQuest && !LevelStatus.gameStatus.IsAnyQuestActive())
		{
			if(requiredWeapons.Length > 0)
			{	
				foreach(int t in requiredWeapons)
				{
					// The entries in requiredWeapons and requiredInventory are indices into
					// player.weapons and player.inventory.
					if(!player.weapons[t].hasWeapon)
					{
						string s = "To start the quest, get " + player.weapons[t].weaponName + " firstly";
						player.InfoText(s);
		
						// The task text is the custom requiredText when it is set, and otherwise
						// the same message shown to the player.
						LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", requiredText != "" ? requiredText : s);
						return;
					}
				}
			}
		
			if(requiredInventory.Length > 0)
			{	
				foreach(int t in requiredInventory)
				{
					if(player.inventory[t].amount <= 0)
					{
						string s = "To start the quest, get " + player.inventory[t].inventoryName + " firstly";
						player.InfoText(s);
		
						LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", requiredText != "" ? requiredText : s);
						return;
					}
				}
			}
		
			// The defaults of 0 and 1 turn the time check off. Raising the minimum or lowering the
			// maximum turns it on.
			if(requiredMinTime > 0 || requiredMaxTime < 1)
			{
				bool time;
				// When min is not below max, the window wraps around. For example, min 0.8 and max
				// 0.2 accept a time above 0.8 or below 0.2.
				if(requiredMinTime < requiredMaxTime)
					time = LevelStatus.skySystem.time > requiredMinTime && LevelStatus.skySystem.time < requiredMaxTime;
				else
					time = LevelStatus.skySystem.time > requiredMinTime || LevelStatus.skySystem.time < requiredMaxTime;

				if(!time)
				{
					string s = "Return here between " + LevelStatus.skySystem.GetTime(requiredMinTime, false) + " and " + LevelStatus.skySystem.GetTime(requiredMaxTime, false);
					player.InfoText(s);

					LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", requiredText != "" ? requiredText : s);
					return;
				}
			}
		
			// The recruit requirement is skipped entirely when the player has no recruitFriend.
			if(requiredRecruits > 0 && player.recruitFriend != null && player.recruitFriend.recruitedFriends.Count < requiredRecruits)
			{
				string s = "You need " + requiredRecruits + " recruits to start the quest";
				player.InfoText(s);
	
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", requiredText != "" ? requiredText : s);
				return;
			}

			StartCoroutine(LevelStatus.gameStatus.QuestActivated(questIndex, questToActivate));
			activateQuest = false;
			// A quest that does not finish here has no further role, so the trigger object is
			// removed right after activation.
			if(!finishQuest)
				Spawner.Destroy(gameObject);
		}
		else
		{
			if(finishQuest && GameStatus.currQuestIndex == questIndex && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[questIndex].questState == QuestState.Completed)
			{
				LevelStatus.gameStatus.QuestCompleted();
				Spawner.Destroy(gameObject);
			}
		}
	}

	void  Main ()
	{
	}
}

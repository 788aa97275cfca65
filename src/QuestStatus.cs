/*
 * Tracks the current quest's completion conditions and completes the quest once they are met.
 * Start registers the component with LevelStatus, applies quest settings (negative score, reward,
 * an optional alternate player, spawn point and intro) and snapshots the global kill and item
 * counters. If any condition is enabled, CheckState polls it on a timer. OnTriggerEnter checks the
 * same conditions when a Player touches the trigger and shows a message naming the first unmet
 * one. Both paths call QuestCompleted and set used, so the quest completes at most once.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;


[Serializable]
[AddComponentMenu("Shooter Engine/Level/QuestStatus")]
public class QuestStatus : MonoBehaviour
{
	public string questNameToShow;
	public GameObject questToDestroy;
	
	public bool needToKillAllEnemies;
	public int questEnemies;
	public int questBosses;
	public EnemyRespawn[] enemyRespawns;
	public EnemyMassRespawn[] enemyMassRespawns;
	
	public bool needToFindAllItems;
	public int itemsNeeded;
	public Pickup[] itemsToFind;
	
	public bool needToOpenAllDoors;
	
	public bool needToDestroyObjects;
	public GameObject[] objectsToDestroy;
	
	public int questCompletionReward;
	public int negativeScoreNeeded;
	/// <summary>
	/// Set once the quest completes; both OnTriggerEnter and CheckState do nothing after that.
	/// </summary>
	private bool used;
	public float updateInterval = 0.5f;
	public QuestIntro questIntro = new QuestIntro();
	public AlternatePlayer alternatePlayer = new AlternatePlayer();
	/// <summary>
	/// Stays false until CheckEnemies first sees every spawner finished; until then CheckEnemies
	/// does not test for living enemies.
	/// </summary>
	private bool allSpawned;
	private bool enemiesKilled;
	/// <summary>
	/// Counter values read in Start, so only kills and pickups made after the quest starts count
	/// toward questEnemies, questBosses and itemsNeeded.
	/// </summary>
	private int wereEnemies;
	private int wereBosses;
	private int wereItems;
	
	public bool useQuestGoal;
	public GameObject questGoal;
	
	private LevelStatus levelStateMachine;
	
	public void Start ()
	{
		LevelStatus.questStatus = this;
		levelStateMachine = (LevelStatus) UnityEngine.Object.FindObjectOfType(typeof(LevelStatus));
		levelStateMachine.negativeScore.negativeScoreNeeded = negativeScoreNeeded;
		GameStatus.negativeScore = 0;
		GameStatus.questScore = questCompletionReward;
		if(questToDestroy != null)
			LevelStatus.questToDestroy = questToDestroy;
		if(questGoal!=null)
		{
			// A quest already marked Completed (see QuestCompleted with useQuestGoal) shows its
			// goal object again on reload.
			int state = (int) LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState;
			questGoal.SetActive(state==(int) QuestState.Completed);
		}
		if(levelStateMachine.alternatePlayer != null && alternatePlayer.useAlternatePlayer)
		{
			levelStateMachine.currPlayer = LevelStatus.player;
			LevelStatus.player = levelStateMachine.alternatePlayer;
			levelStateMachine.currPlayer.gameObject.SetActive(false);
			LevelStatus.player.transform.position = alternatePlayer.position.position;
			// Only the yaw of the spawn transform is applied; the player's pitch and roll are
			// kept.
			float spawnYaw = alternatePlayer.position.rotation.eulerAngles.y;
            Quaternion playerRotation = LevelStatus.player.transform.rotation;
            Vector3 playerAngles = playerRotation.eulerAngles;
            playerAngles.y = spawnYaw;
            playerRotation.eulerAngles = playerAngles;
            LevelStatus.player.transform.rotation = playerRotation;
			LevelStatus.player.gameObject.SetActive(true);
			levelStateMachine.ChangeCamera(LevelStatus.player.camTransform);
			int i = 0;
			while (i < LevelStatus.player.weapons.Length)
			{
				// Only the slot at alternatePlayer.currentWeapon stays owned, and only if it has a
				// weapon object; every other slot is cleared.
				if(i == alternatePlayer.currentWeapon)
				{
					LevelStatus.player.weapons[i].hasWeapon = LevelStatus.player.weapons[i].weapon!=null;
					LevelStatus.player.currentWeapon = LevelStatus.player.FindPrimary(i);
					LevelStatus.player.BroadcastMessage("SelectCurrentWeapon", LevelStatus.player.currentWeapon, SendMessageOptions.DontRequireReceiver);
				}
				else
					LevelStatus.player.weapons[i].hasWeapon = false;
				i++;
			}
			LevelStatus.player.playerHealth.hitPoints = LevelStatus.player.playerHealth.maximumHitPoints;
			LevelStatus.player.playerHealth.oxigenAmount = LevelStatus.player.playerHealth.maxOxigenAmount;
			LevelStatus.player.playerHealth.foodAmount = LevelStatus.player.playerHealth.maxFoodAmount;
			LevelStatus.player.playerHealth.armor = LevelStatus.player.playerHealth.maxArmor;
			BackgroundMusic musicStateMachine = (BackgroundMusic) UnityEngine.Object.FindObjectOfType(typeof(BackgroundMusic));
			if(musicStateMachine != null)
				musicStateMachine.ResetMusic();
			// The previous additional level is saved in currAddLevel before the new one loads;
			// loading is skipped if that level is already GameStatus.addLevel.
			if(alternatePlayer.additionalLevel != string.Empty && GameStatus.addLevel != alternatePlayer.additionalLevel)
			{
				GameStatus.currAddLevel = GameStatus.addLevel;
				StartCoroutine(levelStateMachine.LoadAdditionalLevel(alternatePlayer.additionalLevel));
			}
		}
		else if(alternatePlayer.position != null)
		{
			if(alternatePlayer.additionalLevel != string.Empty)
				StartCoroutine(levelStateMachine.LoadAdditionalLevel(alternatePlayer.additionalLevel));
			LevelStatus.player.gameObject.SetActive(false);
			LevelStatus.player.transform.position = alternatePlayer.position.position;
			float spawnYaw = alternatePlayer.position.rotation.eulerAngles.y;
            Quaternion playerRotation = LevelStatus.player.transform.rotation;
            Vector3 playerAngles = playerRotation.eulerAngles;
            playerAngles.y = spawnYaw;
            playerRotation.eulerAngles = playerAngles;
            LevelStatus.player.transform.rotation = playerRotation;
			// The player stays hidden only when an intro camera runs at quest start with
			// hidePlayer set.
			if(questIntro.introType != IntroType.IntroCamera || !questIntro.introOnQuestStart || !questIntro.hidePlayer)
				LevelStatus.player.gameObject.SetActive(true);
		}
		if(questIntro.introType != IntroType.NoIntro)
		{
			levelStateMachine.intro.introTime = questIntro.introTime;
			levelStateMachine.intro.hidePlayer = questIntro.hidePlayer;
		}
		if(questIntro.introType == IntroType.IntroMovie)
		{
			levelStateMachine.intro.iPhoneMoviePath = questIntro.iPhoneMoviePath;
			if(questIntro.introOnQuestStart)
				levelStateMachine.PlayIntroMovie();
		}
		else if(questIntro.introType == IntroType.IntroCamera)
		{
			levelStateMachine.intro.introCamera = questIntro.introCamera;
			levelStateMachine.intro.additionalLevel = questIntro.additionalLevel;
			if(!questIntro.introOnQuestStart && questIntro.introCamera!=null)
				questIntro.introCamera.gameObject.SetActive(false);
			if(questIntro.introOnQuestStart)
				StartCoroutine(levelStateMachine.PlayIntroCamera());
		}
		if(needToKillAllEnemies || needToFindAllItems || needToOpenAllDoors || needToDestroyObjects)
		{
			wereEnemies = GameStatus.enemiesKilled;
			wereBosses = GameStatus.bossesKilled;
			wereItems = GameStatus.itemsFound;
			// The random first delay spreads the polling of several quest objects over the
			// interval. With no condition enabled there is no polling, and only the trigger can
			// complete the quest.
			float firstDelay = UnityEngine.Random.Range(0, updateInterval);
            InvokeRepeating("CheckState", firstDelay, updateInterval);
        }
		StartCoroutine(ShowQuestName());
	}
	
	public void OnTriggerEnter (Collider col)
	{
		if(used)
			return;
		Player player = col.GetComponent<Player>();
		if(player!=null)
		{
			// Unlike in CheckState, this local is true while enemies remain. Example: wereEnemies
			// 10 and questEnemies 5 means it stays true until GameStatus.enemiesKilled reaches 15.
			bool enemiesKilled;
			if(needToKillAllEnemies)
			{
				if(questEnemies > 0 || questBosses > 0)
				{
					enemiesKilled = GameStatus.enemiesKilled < (wereEnemies + questEnemies);
					if(!enemiesKilled)
						enemiesKilled = GameStatus.bossesKilled < (wereBosses + questBosses);
				}
				else
					enemiesKilled = !CheckEnemies();
			}
			else
				enemiesKilled = false;
			if(enemiesKilled)
			{
				string message = "Not all enemies were killed yet";
				player.InfoText(message);
				LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", message);
			}
			else
			{
				if(needToFindAllItems)
				{
					bool itemsMissing;
					if(itemsNeeded > 0)
						itemsMissing = GameStatus.itemsFound < (wereItems + itemsNeeded);
					else
						itemsMissing = !CheckItems();
					if(itemsMissing)
					{
						string message = "Not all items were found yet";
						player.InfoText(message);
						LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", message);
						// Returning here skips the door and object checks, so the player only sees
						// the first unmet condition.
						return;
					}
				}
				// Doors count as opened only when all three key flags on the player are set.
				if(needToOpenAllDoors && (!LevelStatus.player.firstKeyUsed || !LevelStatus.player.secondKeyUsed || !LevelStatus.player.thirdKeyUsed))
				{
					string message = "Not all doors were opened yet";
					player.InfoText(message);
					LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", message);
				}
				else if(needToDestroyObjects && !CheckObjects())
				{
					string message = "Not all required objects were destroyed yet";
					player.InfoText(message);
					LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", message);
				}
				else
				{
					QuestCompleted();
					used = true;
				}
			}
		}
	}
	
	public void CheckState ()
	{
		if(!used)
		{
			bool enemiesKilled;
			if(needToKillAllEnemies)
			{
				if(questEnemies > 0 || questBosses > 0)
				{
					// Here the local is true when the goal is met; it hides the field of the same
					// name. Bosses are checked only after the enemy count is reached.
					enemiesKilled = GameStatus.enemiesKilled >= (wereEnemies + questEnemies);
					if(enemiesKilled)
						enemiesKilled = GameStatus.bossesKilled >= (wereBosses + questBosses);
				}
				else
					enemiesKilled = CheckEnemies();
			}
			else
				enemiesKilled = !needToKillAllEnemies;
			// Items use the counter when itemsNeeded is positive, otherwise the itemsToFind list.
			// Doors need all three keys, and objects must all be gone.
			if(enemiesKilled && (!needToFindAllItems || (itemsNeeded > 0 && GameStatus.itemsFound >= (wereItems + itemsNeeded)) || (itemsNeeded <= 0 && CheckItems())) && (!needToOpenAllDoors || (LevelStatus.player.firstKeyUsed && LevelStatus.player.secondKeyUsed && LevelStatus.player.thirdKeyUsed)) && (!needToDestroyObjects || CheckObjects()))
			{
				QuestCompleted();
				// Stops the repeating CheckState; used also guards any call that still runs.
				CancelInvoke();
				used = true;
			}
		}
	}
	
	public void QuestCompleted ()
	{
		if(useQuestGoal)
		{
			// With a quest goal, completion only records the state and shows the goal object. It
			// does not call gameStatus.QuestCompleted.
			LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState = QuestState.Completed;
			if(questGoal != null)
				questGoal.SetActive(true);
		}
		else
			LevelStatus.gameStatus.QuestCompleted();
	}

	public bool CheckEnemies ()
	{
		// Works in two phases across calls. While spawning is unfinished it returns the unchanged
		// enemiesKilled field, which is false unless an earlier call set it. The call that finds
		// spawning done still returns that old value, and only later calls test for remaining
		// enemies. With no spawners at all, the first call returns false and the second returns
		// true.
		bool spawningDone;
		if(!allSpawned)
		{
			spawningDone = true;
			
			for (int i = 0; i < enemyRespawns.Length; i++)
			{
				// Any EnemyRespawn flagged wasOutside, or any mass spawner below its
				// numberOfEnemies, keeps the spawning phase open.
				if(enemyRespawns[i].wasOutside)
					spawningDone = false;
			}
			for (int i = 0; i < enemyMassRespawns.Length; i++)
			{
				if(enemyMassRespawns[i].respawnedEnemies < enemyMassRespawns[i].numberOfEnemies)
					spawningDone = false;
			}
			allSpawned = spawningDone;
		}
		else
		{
			bool empty = true;
			
			for (int i = 0; i < enemyRespawns.Length; i++)
			{
				// A non-empty arr on any spawner counts as enemies still present.
				if(enemyRespawns[i].arr.Count > 0)
					empty = false;
			}
			for (int i = 0; i < enemyMassRespawns.Length; i++)
			{
				if(enemyMassRespawns[i].arr.Count > 0)
					empty = false;
			}
			enemiesKilled = empty;
		}
		return enemiesKilled;
	}
	
	public bool CheckItems ()
	{
		bool result;
		// Unity's overloaded equality treats destroyed objects as null, so an entry counts as
		// found once destroyed or unassigned. An empty array returns true.
		for (int i = 0; i < itemsToFind.Length; i++)
		{
			if(itemsToFind[i]!=null)
			{
				result = false;
				return result;
			}
		}
		result = true;
		return result;
	}
	
	public bool CheckObjects ()
	{
		bool result;
		// Same rule as CheckItems: every entry must be null or destroyed, and an empty array
		// passes.
		for (int i = 0; i < objectsToDestroy.Length; i++)
		{
			if(objectsToDestroy[i]!=null)
			{
				result = false;
				return result;
			}
		}
		result = true;
		return result;
	}
	
	public IEnumerator ShowQuestName ()
	{
		// Yielding a bool rather than a yield instruction makes Unity resume one frame later, so
		// the name shows after the first frame instead of during Start.
		yield return Time.timeSinceLevelLoad > 0;
		GameStatus.currentLevelName = questNameToShow;
		StartCoroutine(LevelStatus.pauseMenu.ShowLevelName());
	}
}

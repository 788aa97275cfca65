/*
 * Finishes the level when a player enters the trigger. First it checks, in order, each requirement
 * enabled on the player's levelStateMachine: enemies and bosses killed, items found, three keys
 * used, quests completed and objects destroyed. The first unmet requirement shows its message
 * through player.InfoText, sends it to the button controller as a delayed task and ends the
 * coroutine. When all checks pass, it plays the sound and any animation clip, then calls
 * player.LevelCompleted.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Level/Level Completed")]
[System.Serializable]
public class LevelCompleted : MonoBehaviour
{
	public AudioClip sound;//Звук прохождения уровня
	/// <summary>
	/// Set only after every check passes, so a failed attempt can be retried by entering again.
	/// </summary>
	private bool used;//Если true, то этот скрипт не будет работать

	//Прохождение уровня
	public virtual IEnumerator OnTriggerEnter(Collider col)
	{
		Player player = col.GetComponent<Player>();

		// Colliders without a Player component are ignored.
		if (used || player == null) yield break;

        if (player.levelStateMachine.needToKillAllEnemies)
        {
            // Either shortfall fails. For example, 5 of 6 enemies killed blocks completion even
            // when every boss is dead.
            if (GameStatus.enemiesKilled < GameStatus.enemiesOnLevel || GameStatus.bossesKilled < GameStatus.bossesOnLevel)
            {
                string needToKillEnemiesText = "Not all enemies were killed yet";
                player.InfoText(needToKillEnemiesText);
                LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToKillEnemiesText);
                yield break;
            }
        }

        if (player.levelStateMachine.needToFindAllItems)
        {
            if (GameStatus.itemsFound < GameStatus.itemsOnLevel)
            {
                string needToFindItemsText = "Not all items were found yet";
                player.InfoText(needToFindItemsText);
                LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToFindItemsText);
                yield break;
            }
        }

        if (player.levelStateMachine.needToOpenAllDoors)
        {
            // All three key flags must be set.
            if (!player.firstKeyUsed || !player.secondKeyUsed || !player.thirdKeyUsed)
            {
                string needToOpenDoorsText = "Not all doors were opened yet";
                player.InfoText(needToOpenDoorsText);
                LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToOpenDoorsText);
                yield break;
            }
        }

        if (player.levelStateMachine.needToCompleteQuests)
        {
            if (!LevelStatus.questsCompleted)
            {
                string needToCompleteText = "Not all quests were completed yet";
                player.InfoText(needToCompleteText);
                LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToCompleteText);
                yield break;
            }
        }

        if (player.levelStateMachine.needToDestroyObjects)
        {
            if (!player.levelStateMachine.CheckObjects())
            {
                string needToDestroyText = "Not all required objects were destroyed yet";
                player.InfoText(needToDestroyText);
                LevelStatus.buttonController.SendMessage("SetNewTaskDelayed", needToDestroyText);
                yield break;
            }
        }
        
        // Set before the animation wait, so entering again during the wait cannot complete the
        // level twice.
        used = true;

		if (sound)
		{
			LevelStatus.PlayAudioClip(sound, 1f, 1f, transform.position, 1f);
		}

		//Если есть анимация, то проиграть её перед завершением уровня.
		if (GetComponent<Animation>() && GetComponent<Animation>().clip)
		{
			GetComponent<Animation>().Play();
			// Delays the completion call by the length of the clip.
			yield return new WaitForSeconds(GetComponent<Animation>().clip.length);
		}

		player.LevelCompleted();
	}
}

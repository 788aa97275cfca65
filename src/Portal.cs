/*
 * A trigger component that teleports the player into another area when a Player collider enters
 * it. The Teleportation coroutine hides the player and waits for an additional level to load. It
 * then moves and turns the player to a random target and applies the area's sky, sound, time and
 * AI-zone settings. It also toggles scene objects, plays effects, shows the player again and
 * brings eligible recruited friends along. Finally it can complete the active quest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Portal")]
public class Portal : MonoBehaviour
{
	public bool setTime = false;
	public float teleportTime = 0.5f;
	public string levelToLoad = "";
	public Transform[] teleportPos;
	public GameObject teleportEffect;
	public AudioClip teleportSound;
	public GameObject[] objectsToActivate;
	public GameObject[] objectsToDeactivate;
	public string[] pathsToActivate;
	public string[] pathsToDeactivate;
	public int aiZone = 1;
	public bool inHouse = false;
	public bool caves = false;
	public bool completeQuest = false;

	/// <summary>
	/// Colliders without a Player component are ignored, so other physics bodies can pass through
	/// the trigger.
	/// </summary>
	void  OnTriggerEnter (Collider col)
	{
		Player player = col.GetComponent<Player>();
		if(player == null)
			return;

		StartCoroutine(Teleportation(player));
	}

	void  Main ()
	{
	}
	
	/// <summary>
	/// The player is hidden for the whole sequence and shown again only after the position,
	/// environment and objects are all updated.
	/// </summary>
	public IEnumerator Teleportation(Player player)
	{
		player.HidePlayer(true);
		
		player.tpsCam.gameObject.SetActive(true);
		player.tpsCam.thdTarget.gameObject.SetActive(true);

		// The friends are collected before the player moves. A friend is skipped if it is null,
		// inactive or has commandMove set, so friends given a move order stay behind.
		List<FriendlyAI> teleportedFriends = new List<FriendlyAI>();
		if(player.recruitFriend.recruitedFriends.Count > 0)
		{
			for(int j = 0; j < player.recruitFriend.recruitedFriends.Count; j++)
			{
				if(player.recruitFriend.recruitedFriends[j] != null && !player.recruitFriend.recruitedFriends[j].commandMove && player.recruitFriend.recruitedFriends[j].gameObject.activeSelf)
					teleportedFriends.Add(player.recruitFriend.recruitedFriends[j]);
			}
		}
		
		// Everything below runs only after the additional-level coroutine has finished.
		yield return StartCoroutine(player.levelStateMachine.LoadAdditionalLevel(levelToLoad));

		// Random.Range with integers excludes the upper bound, so with three targets the index is
		// 0, 1 or 2.
		Transform teleportTrans = teleportPos[Random.Range(0, teleportPos.Length)];
		
		player.transform.position = teleportTrans.position;
		// Only the yaw is taken from the target. For example, player angles (10, 30, 0) and a
		// target yaw of 90 give (10, 90, 0), so pitch and roll are kept.
		Quaternion playerRotation = player.transform.rotation;
		Vector3 playerAngles = playerRotation.eulerAngles;
		playerAngles.y = teleportTrans.rotation.eulerAngles.y;
		playerRotation.eulerAngles = playerAngles;
		player.transform.rotation = playerRotation;
		
		LevelStatus.skySystem.caves = caves;
		
		LevelStatus.skySystem.soundsScript.inHouse = inHouse;
		LevelStatus.skySystem.soundsScript.SetInHouseEffect();
		
		if(setTime)
			LevelStatus.skySystem.SetTime(teleportTime);
		
		LevelStatus.aiZone = aiZone;
		
		if(objectsToActivate.Length > 0)
		{
			foreach(GameObject objectToActivate in objectsToActivate)
			{
				objectToActivate.SetActive(true);
			}
		}
	
		if(objectsToDeactivate.Length > 0)
		{
			foreach(GameObject objectToDeactivate in objectsToDeactivate)
			{
				objectToDeactivate.SetActive(false);
			}
		}
	
		if(pathsToActivate.Length > 0)
		{
			// GameObject.Find does not return inactive objects, so a path ("Parent/Path") is looked
			// up under its active parent, where Transform.Find also sees inactive children.
			foreach(string path in pathsToActivate)
			{
				int slash = path.LastIndexOf('/');
				// For "A/B/C" the parent looked up is "A/B" and the child name is "C". A path
				// without a slash yields no parent and is skipped.
				GameObject parent = slash < 0 ? null : GameObject.Find(path.Substring(0, slash));
				Transform child = parent != null ? parent.transform.Find(path.Substring(slash + 1)) : null;
				if(child != null)
					child.gameObject.SetActive(true);
			}
		}
	
		if(pathsToDeactivate.Length > 0)
		{
			foreach(string path in pathsToDeactivate)
			{
				// Deactivation can use GameObject.Find on the full path directly, because the
				// objects being switched off are expected to be active.
				GameObject found = GameObject.Find(path);
				if(found != null)
					found.SetActive(false);
			}
		}
		
		if(teleportEffect != null)
			Spawner.Spawn(teleportEffect, teleportTrans.position, teleportTrans.rotation);
		
		if(teleportSound != null)
			LevelStatus.PlayAudioClip(teleportSound, 1f, 1f, teleportTrans.position, 1f);
		
		player.HidePlayer(false);
		
		player.BroadcastMessage("IsDead");
		
		if(teleportedFriends.Count > 0)
			player.recruitFriend.TeleportFriends(transform.position, teleportTrans, teleportedFriends, teleportEffect, teleportSound);

		// The quest is completed only when the current level's current quest is still in the
		// Activated state.
		if(completeQuest && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated)
			LevelStatus.gameStatus.QuestCompleted();

		yield return null;
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Recruit a Friend")]
public class RecruitFriend : MonoBehaviour 
{
	public int recruits = 2;	// How many AI characters can be recruited.
	public int price = 1000;	// Recruit price.
	public float recruitDistance = 3; // How close the player has to be to the AI character to recruit.
	public float minDistanceToPlayer = 4; // Minimum distance between player and recruit.
	public float maxDistanceToPlayer = 10; // Minimum distance between player and recruit if aiming backward.
	public float playerLostDistance = 60;	// Distance to the player when the recruit loses sight.
	public GameObject touchPrefab;	// Shown above the AI character and activates the recruit function if player is closer than recruiDistance.
	public float touchObjOffsetY = 2.0f; 	// Touch object height offset.
	public AudioClip[] recruitSound;  // Sound when recruiting with possibility to add more
	public string[] dialogText;	// Dialog to show if player can recruit friend and asks players if he wants to recruit the friend.
	public bool useDialog = true; // Use dialog before recruiting.
	[HideInInspector]
	public List<FriendlyAI> recruitedFriends = new List<FriendlyAI>();  // List of all recruited AI characters.
	[HideInInspector]
	public bool activated;	// Recruit friend is activated when player reach quest location. This way AI characters don't try to recruit friends outside the level area.
	
	private FriendlyAI friendlyAI;  // Quick reference to the FriendlyAI script;
	private Transform friend; // Friend transform
	private GameObject touchObject;	// Touch object.
	
	public void Update () 
	{
		
		// If in campaign mode check if recruit player is recruate friend activated;
		if(!LevelStatus.gameStatus.arcadeMode && GameStatus.currQuestIndex >= 0)
		{
			// If all storyline AI characters are recruited then active recruit friend
			if(!activated && recruitedFriends.Count > 0 && (LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated || 
				LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Completed))				
				activated = true;
				
			// If quest is done release friends.
			if(activated && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done)
				ReleaseFriends();
		}
		
		// If player is LevelStatus playerspeech has a friend and there are stil some friends can be recruited spawn touch Object above the AI character if he is closer than recruit distance. When player is closer than recruit ditance recruit friend.
		if(touchObject == null && LevelStatus.player.playerSpeech.friend != null && !AllFriendsRecruited())
		{
			// A friend is only handled once the player is within recruitDistance.
			if(LevelStatus.player.playerSpeech.friendDistance <= recruitDistance)
			{
				friend = LevelStatus.player.playerSpeech.friend;
				friendlyAI = friend.root.GetComponent<FriendlyAI>();
				// Only an AI whose playerLostDistance still equals recruitDistance counts as free
				// to recruit; ReleaseFriends sets it back to that value and Recruit changes it, so
				// this comparison also keeps an already recruited friend from being offered again.
				if(friendlyAI != null && friendlyAI.aiAnim.hasWeapon && friendlyAI.playerLostDistance == recruitDistance)
				{
					if(touchPrefab != null)
					{
						// The touch object is parented to the friend so it moves with him, and the
						// next frame's check destroys it when the player walks off or turns to
						// another friend.
						touchObject = Spawner.Spawn(touchPrefab, friend.root.position + Vector3.up * touchObjOffsetY, friend.root.rotation);
						touchObject.transform.parent = friend.root;
					}
					else
					{
						// With no touch prefab the recruit step starts as soon as the conditions
						// hold, and it repeats each frame while they keep holding.
						BeforeRecruit();
					}
				}
			}
		}
		else if(touchObject != null && (LevelStatus.player.playerSpeech.friend != friend || LevelStatus.player.playerSpeech.friendDistance > recruitDistance))
		{
			Spawner.Destroy(touchObject);
		}
		
		// If no touchprefab to spawn no need for touch or input button to recruit just respond to key input. Otherwise we need to check for touch or button input and overwrite KeyDown function.
		if(touchObject == null) 
			return; // No touch prefab
		
		Ray ray = new Ray();
		RaycastHit hit = new RaycastHit();
		
		// On pc respond to button Input
		if(Input.touchCount == 0)
		{
			if(Input.GetButtonDown("Action") || LevelStatus.player.action)
			{
				ray = new Ray(LevelStatus.player.playerTransform.position, touchObject.transform.position - LevelStatus.player.playerTransform.position);
				// The ray is capped at recruitDistance and must hit the touch object itself, so
				// anything in between blocks the recruit.
				if(Physics.Raycast(ray, out hit, recruitDistance) && hit.transform == touchObject.transform)
					BeforeRecruit();
			}
		}
		// On mobile check for touch- else
		else
		{
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if(touch.phase == TouchPhase.Began)
				{
					// Touch object and raycast			
					ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position); 

					// A touch only counts if its ray reaches the touch object's collider, which only
					// exists while the player is within recruitDistance.
					if(Physics.Raycast(ray, out hit, Mathf.Infinity) && hit.collider == touchObject.GetComponent<Collider>())
						BeforeRecruit();
				}
			}
		}
		
	}
	
	// Return the correct value if all AI characters are recruited. Used by game status to determine if completing a objective complete the task fully or just partially.
	public bool AllFriendsRecruited()
	{
		// Clean up recruited friends list first
		for(int i=0; i < recruitedFriends.Count; i++)	
		{
			// Destroyed friends compare equal to null, so they are dropped here before counting
			// against the recruits limit.
			if(recruitedFriends[i] == null)
			{
				recruitedFriends.RemoveAt(i);
				// Step back one place so the item shifted into this slot is checked as well.
				i--;
			}
		}
		
		// No AI characters available to recruit if all recruits are recruited.
		if(recruitedFriends.Count >= recruits)
			return true;
		
		return false;
	}	
	
	// Show dialog
	public void BeforeRecruit()
	{
		if(price > 0)
		{
			// The player may spend the score down to exactly zero but no lower.
			if(GameStatus.levelScore - price >= 0)
			{
				// The dialog is given this gameObject, and Recruit is noted as being triggered by
				// the dialog.
				LevelStatus.pauseMenu.Dialog("Recruit a Friend", dialogText, "Recruit", gameObject);
			}
			else
			{
				LevelStatus.player.InfoText("Recruit price is "+price+". Not enough money!");
			}							
		}
		// If no price check if confirmation should be used or not
		else if(useDialog)
			LevelStatus.pauseMenu.Dialog("Recruit a Friend", dialogText, "Recruit", gameObject);
		else
			Recruit();
	}
	
	// Dialog and pause will trigger this.
	public void Recruit()
	{
		// Remove touch object if there is one.
		if(touchObject != null)
			Spawner.Destroy(touchObject);
		
		// Check if it still meant to recruit or the conditions have changed?
		if(friendlyAI == null || !friendlyAI.aiAnim.hasWeapon || friendlyAI.playerLostDistance != recruitDistance)	
			return;
		
		// Charge the player
		if(price > 0)
			GameStatus.levelScore -= price;
		
		// Set recruited
		recruitedFriends.Add(friendlyAI);
		// Changing playerLostDistance below also marks this friend as taken for the check in
		// Update.
		friendlyAI.isRecruit = true;
		friendlyAI.playerDetection = true;
		
		// Add to playerSpeech detected friends
		LevelStatus.player.playerSpeech.detectedFriends.Add(friendlyAI.lookFrom);
		
		// Set player and player lost distance
		friendlyAI.minDistanceToPlayer = minDistanceToPlayer;
		friendlyAI.maxDistanceToPlayer = maxDistanceToPlayer;
		friendlyAI.playerLostDistance = playerLostDistance;
	
		// Set friendly AI on formation
		Formation();

		// Play some nice sound
		if(recruitSound.Length != 0)
			StartCoroutine(LevelStatus.player.playerSpeech.MaySpeak(recruitSound, 0.3f));

		LevelStatus.player.InfoText("Friend recruited");		
	}
	
	// Simple formation for recruited friend AI characters.
	public void Formation()
	{	
		// Offsets come from the list position, so removing a friend shifts the slots of those
		// after him; only the first six places get an offset.
		for(int i = 0; i < recruitedFriends.Count; i++)
		{		
			// Check for missing friendlyAI
			if(recruitedFriends[i] == null)
				continue;
			
			if(i == 0)
			{
				// Slots come in left and right pairs behind the player, each pair 1.5 units
				// further back; for example, place 2 is at x 3, z -3.
				recruitedFriends[i].offsetFromPlayer = new Vector3(1.5f, 0.0f, -1.5f);
			}
			else if(i == 1)
			{
				recruitedFriends[i].offsetFromPlayer = new Vector3(-1.5f, 0.0f, -1.5f);
			}
			else if(i == 2)
			{
				recruitedFriends[i].offsetFromPlayer = new Vector3(3, 0.0f, -3);
			}
			else if(i == 3)
			{
				recruitedFriends[i].offsetFromPlayer = new Vector3(-3, 0.0f, -3);
			}
			else if(i == 4)
			{
				recruitedFriends[i].offsetFromPlayer = new Vector3(4.5f, 0.0f, -4.5f);
			}
			else if(i == 5)
			{
				recruitedFriends[i].offsetFromPlayer = new Vector3(-4.5f, 0.0f, -4.5f);
			}													
		}
	}
	
	// Release friends
	public void ReleaseFriends()
	{
		// Set AI characters that got recruited free
		for(int i = 0 ; i < recruitedFriends.Count; i++)
		{
			// Check for missing friendlyAI
			if(recruitedFriends[i] == null)
				continue;
			
			recruitedFriends[i].commandMove = false;
			recruitedFriends[i].commandMoveReached = false;
			recruitedFriends[i].commandCease = false;
			recruitedFriends[i].idle = false;
			recruitedFriends[i].isRecruit = false;
			// Setting all three distances back to recruitDistance is what makes Update treat the
			// AI as free to recruit again.
			recruitedFriends[i].minDistanceToPlayer = recruitDistance;
			recruitedFriends[i].maxDistanceToPlayer = recruitDistance;
			recruitedFriends[i].playerLostDistance = recruitDistance;
		}
		
		// Remove all from the list
		recruitedFriends.Clear();
		
		// No need for release friend check anymore
		activated = false;
	}
	
	// Teleport friends to new position with a cool teleport effect
	public void TeleportFriends(Vector3 pos, Transform newPos, List<FriendlyAI> ai, GameObject e, AudioClip s)
	{
		for(int i = 0; i < ai.Count; i++)
		{
			// Check for missing friendlyAI
			if(ai[i] != null)
				StartCoroutine(TeleportFriend(pos, newPos, ai[i], i, e, s));
		}
	}
	/// <summary>
	/// The index i adds i seconds to the wait, so friends arrive one after another; for example, 12
	/// units at runSpeed 6 with i = 1 waits 2 + 1 + 1 = 4 seconds.
	/// </summary>
	public IEnumerator TeleportFriend(Vector3 pos, Transform newPos, FriendlyAI ai, int i, GameObject e, AudioClip s)
	{
		// Some quick referencens to components
		CharacterController controller = ai.GetComponent<CharacterController>();
		NavMeshAgent agent = ai.GetComponent<NavMeshAgent>();
		Transform t = ai.transform;
		
		// Check when AI has reached the player
		float moveTime = Vector3.Distance(pos, t.position)/ai.aiAnim.aiMovement.runSpeed + i + 1; // +i to keep movement fluent
		
		// Wait until AI has moved next to the player
		float time = 0;
		while(time < moveTime) 
		{
			time += Time.deltaTime;
			yield return null;
		}

		// Check for missing friendlyAI
		if(ai != null)
		{
			// Disable collision detection for fast teleportation
			controller.detectCollisions = false;
			// The controller and the nav agent are turned off while the position is set directly,
			// and turned back on after one physics step.
			controller.enabled = false;
			agent.enabled = false;
			
			// Set position 
			t.position = newPos.TransformPoint(ai.offsetFromPlayer);
			
			// Teleport effect
			if(e != null)
				Spawner.Spawn(e, t.position, t.rotation);
				
			// A little teleport sound
			if(s != null)
				LevelStatus.PlayAudioClip(s, 1, 1, t.position, 1);
			
			// Wait until dummys collider gets activated
			yield return new WaitForFixedUpdate();	
			
			// Reenable components
			controller.enabled = true;	
			agent.enabled = true;
			controller.detectCollisions = true;
		}
	}
}

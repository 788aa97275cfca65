//Saves a hostage and reroutes it to a othe waypoint
using UnityEngine;

/// <summary>
/// Save citizen.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Save Citizen")]
public class SaveCitizen : MonoBehaviour {

	//Vars
	public string newWaypointsName = "Shared";
	public bool moveCitizenThroughBarrier = true;
	public bool useHostageReward = true;
	private CharacterController controller;
	private FriendlyAI friend;
	/// <summary>
	/// busy blocks a second rescue through this trigger while the controller is off.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="col">Col.</param>
	public void OnTriggerEnter(Collider col){

		//Get friendly AI
		friend = col.gameObject.GetComponent<FriendlyAI>();

		//Check if already busy or if can save
		if(busy || friend == null || !friend.playerDetected || friend.aiAnim.hasWeapon || friend.playerLostDistance != LevelStatus.player.levelStateMachine.hostages.hostagesPlayerLostDist)
			return;

		//Move hostage over barrier
		if(moveCitizenThroughBarrier){
			
			//Move it a little bit up to avoid any mesh collisions
			busy = true;
			controller = friend.GetComponent<CharacterController>();
			// The controller is switched off before the teleport so it neither collides nor blocks
			// the position change.
			controller.detectCollisions = false;
			controller.enabled = false;
			// The lift is 2 units world-up plus 2 units along this trigger's up axis.
			friend.transform.position = friend.transform.position + Vector3.up * 2 + transform.up * 2;
			// The controller comes back after 0.2 seconds.
			Invoke("EnableController", 0.2f);
		}

		//Change citizen to new waypoints
		friend.waypointsGroupName = newWaypointsName;

		//Start movement
		friend.NextWaypoint();

		//Set friendly vars
		friend.playerLostDistance = LevelStatus.player.levelStateMachine.hostages.savedPlayerLostDist;
		// Overwriting playerLostDistance above takes it off hostagesPlayerLostDist. The entry
		// check treats that value as the mark of an unsaved hostage, so the same citizen is not
		// rewarded twice.
		friend.minDistanceToPlayer = LevelStatus.player.levelStateMachine.hostages.savedMinDistToPlayer;
		friend.maxDistanceToPlayer = LevelStatus.player.levelStateMachine.hostages.savedMaxDistToPlayer;

		//Reward
		if(useHostageReward){
			// The same savedHostageReward value is shown and added to the level score.
			LevelStatus.player.InfoText("Citizen saved, money + " + LevelStatus.player.levelStateMachine.hostages.savedHostageReward);

			//Give money
			LevelStatus.player.levelStateMachine.LevelScore(LevelStatus.player.levelStateMachine.hostages.savedHostageReward, false);
		}
	}

	/// <summary>
	/// Enables the controller.
	/// </summary>
	public void EnableController(){
		controller.enabled = true;
		controller.detectCollisions = true;
		// busy is only cleared here. Without moveCitizenThroughBarrier it is never set.
		busy = false;
	}
}

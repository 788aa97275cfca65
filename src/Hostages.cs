using UnityEngine;

/// <summary>
/// Hostage spawn and behaviour settings
/// </summary>
[System.Serializable]

public class Hostages{
	
	//Player will lose hostage if hostage's distance from is bigger than 'hostagesPlayerLostDist'
	public float hostagesPlayerLostDist;
	//If distance from player is longer than
	public float hostagesMinDistToPlayer;
	public float hostagesMaxDistToPlayer;
	
	//When player has saved a hostage than hostage distance cause must to be set
	public float savedPlayerLostDist;
	public float savedMinDistToPlayer;
	public float savedMaxDistToPlayer;
	//When hostage is saved a reward is given to a player
	public int savedHostageReward;
	
	/// <summary>
	/// Hostages stay 5 to 10 units from the player and are lost past 30; once saved, all three
	/// distances drop to 2 so they stay close.
	/// </summary>
	public Hostages()
	{
		hostagesPlayerLostDist = 30f;
		hostagesMinDistToPlayer = 5f;
		hostagesMaxDistToPlayer = 10f;
		savedPlayerLostDist = 2f;
		savedMinDistToPlayer = 2f;
		savedMaxDistToPlayer = 2f;
		savedHostageReward = 250;
	}
				
}

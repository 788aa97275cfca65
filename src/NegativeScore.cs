using UnityEngine;

/// <summary>
/// Save negative score variables (for game over)
/// </summary>
[System.Serializable]

public class NegativeScore{
		//Negative score needed for game over
		public int negativeScoreNeeded;
		//When negative score is reached, display info text (big text on the center of a screen) 
		public string scoreInfoText;
		//Text that is displayed on a game over screen
		public string gameOverText;

		/// <summary>
		/// Not serialized, so it is never kept with the scene and is filled in at run time when the
		/// quest event fires.
		/// </summary>
		[System.NonSerialized]
		//Save negative score needed for moment where the quest event is trigered
		public int currNegativeScoreNeeded;
	
		/// <summary>
		/// Defaults apply to new instances; values set in the inspector override them.
		/// </summary>
		public NegativeScore()
		{
			scoreInfoText = "Friend is down!";
			gameOverText = "Too many people died!";
		}

}

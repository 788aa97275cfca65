//Ladder script
using UnityEngine;

/// <summary>
/// Ladder.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Ladder")]
public class Ladder : MonoBehaviour {

	//Vars
	public GameObject ladderTop;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start (){
		// The top starts hidden, and ladderTop must be assigned.
		ladderTop.SetActive(false);
	}

	/// <summary>
	/// Toggles the top.
	/// </summary>
	public void ToggleTop (){
		// This flips activeSelf, so two calls restore the earlier state.
		ladderTop.SetActive(!ladderTop.activeSelf);
	}
}

//Jump pad script
using UnityEngine;

/// <summary>
/// Jumppad.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Jump Pad")]
public class Jumppad : MonoBehaviour {

	//Vars
	public float jumpHeight = 5;
	/// <summary>
	/// With trampoline set, the jump fires on every physics step while the player stays inside.
	/// Otherwise it fires once on entry.
	/// </summary>
	public bool trampoline = true;

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="col">Col.</param>
	public void OnTriggerEnter(Collider col){
		// Enter only serves the non-trampoline mode and Stay only the trampoline mode, so each pad
		// fires through one path.
		if(trampoline)
			return;

		//If is player
		Player player = col.GetComponent<Player>();
		// Player is looked up on the collider's own object, not its root.
		if(player != null){

			//Play sound
			if(GetComponent<AudioSource>())
				GetComponent<AudioSource>().Play();

			//Jump
			player.SendMessage("SuperJump", jumpHeight);

		}
	}

	/// <summary>
	/// Raises the trigger stay event.
	/// </summary>
	/// <param name="col">Col.</param>
	public void OnTriggerStay(Collider col){
		if(!trampoline)
			return;

		//If is player
		Player player = col.GetComponent<Player>();
		if(player != null){

			//Play sound
			if(GetComponent<AudioSource>())
				GetComponent<AudioSource>().Play();

			//Jump
			player.SendMessage("SuperJump", jumpHeight);

		}
	}
}

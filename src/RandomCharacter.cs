//Script that makes it easy to make diferent types of citizens
using UnityEngine;

/// <summary>
/// Random character.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Random Character")]
public class RandomCharacter : MonoBehaviour {
	
	//Vars
	public GameObject[] faces;
	public GameObject[] hairs;
	public GameObject[] tops;
	public GameObject[] pants;
	public GameObject[] shoes;
	/// <summary>
	/// Each index holds the one item kept for its array; Start picks it and OnEnable reuses it, so
	/// the outfit stays the same across re-enables.
	/// </summary>
	private int face;
	private int hair;
	private int top;
	private int pant;
	private int shoe;
	private bool started;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start(){


		// For each non-empty array, one index is drawn with Random.Range (upper bound exclusive)
		// and every other entry is deactivated; the chosen entry's active state is left as it was.
		// An empty array is skipped and its index stays 0.
		int c = 0;
		if(faces.Length != 0){
			face = Random.Range(0, faces.Length);
			c = 0;
			for(;c < faces.Length; c++){
				if(c != face)
					faces[c].SetActive(false);
			}
		}

		if(hairs.Length != 0){
			hair = Random.Range(0, hairs.Length);
			c = 0;
			for(; c < hairs.Length; c++){
				if(c != hair)
					hairs[c].SetActive(false);
			}
		}

		if(tops.Length != 0){
			top = Random.Range(0, tops.Length);
			c = 0;
			for(; c < tops.Length; c++){
				if(c != top)
					tops[c].SetActive(false);
			}
		}

		if(pants.Length != 0){
			pant = Random.Range(0, pants.Length);
			c = 0;
			for(; c < pants.Length; c++){
				if(c != pant)
					pants[c].SetActive(false);
			}
		}

		if(shoes.Length != 0){
			shoe = Random.Range(0, shoes.Length);
			c = 0;
			for(; c < shoes.Length; c++){
				if(c != shoe)
					shoes[c].SetActive(false);
			}
		}

		// Unity calls OnEnable before the first Start, so this flag makes that first OnEnable
		// return before any choice exists.
		started = true;
	}

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public void OnEnable(){

		//Skip first time
		if(!started)
			return;

		//Deactivate all but the chosen ones
		int c = 0;
		// Reapplies the stored choices: with three faces and face 1, faces 0 and 2 are deactivated
		// again.
		if(faces.Length != 0){
			c = 0;
			for(; c < faces.Length; c++){
				if(c != face)
					faces[c].SetActive(false);
			}
		}

		if(hairs.Length != 0){
			c = 0;
			for(; c < hairs.Length; c++){
				if(c != hair)
					hairs[c].SetActive(false);
			}
		}

		if(tops.Length != 0){
			c = 0;
			for(; c < tops.Length; c++){
				if(c != top)
					tops[c].SetActive(false);
			}
		}

		if(pants.Length != 0){
			c = 0;
			for(; c < pants.Length; c++){
				if(c != pant)
					pants[c].SetActive(false);
			}
		}

		if(shoes.Length != 0){
			c = 0;
			for(; c < shoes.Length; c++){
				if(c != shoe)
					shoes[c].SetActive(false);
			}
		}
	}
}

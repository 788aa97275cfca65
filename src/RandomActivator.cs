//Script that randomly activates a item
using UnityEngine;

/// <summary>
/// Random activator.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Random Activator")]
public class RandomActivator : MonoBehaviour {
	public GameObject[] objects;

	// Use this for initialization
	public void OnEnable(){
		// A fresh pick is made on every enable, so a reused object can change which child shows.
		// Exactly one entry stays active.
		int rand = Random.Range(0, objects.Length);
		for(int c=0;c<objects.Length;c++){
			objects[c].SetActive( c == rand );
		}
	}
}

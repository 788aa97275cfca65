/*
 * After delay seconds, activates the target, and it keeps setting it active on every later frame.
 */
using UnityEngine;

[System.Serializable]
public class activateWithDelay : MonoBehaviour {
	public GameObject activateThis;
	public float delay = 2.0f;
	private float delayTime; 
	public virtual void Update () {
		delayTime += Time.deltaTime;
		if (delayTime > delay) {
			activateThis.SetActive(true);
		}
	}
}

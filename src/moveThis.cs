/*
 * Moves the object each frame in local space at the given speed per axis, in units per second.
 */
using UnityEngine;

[System.Serializable]
public class moveThis : MonoBehaviour {
	public float translationSpeedX;
	public float translationSpeedY = 1.0f;
	public float translationSpeedZ;
	public virtual void Update () {
		transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
	} 
}

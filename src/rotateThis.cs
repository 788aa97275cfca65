/*
 * Spins the object each frame in local space by the given degrees per second around each axis, 90
 * around x by default.
 */
using UnityEngine;

[System.Serializable]
public class rotateThis : MonoBehaviour {
	public float rotationSpeedX = 90.0f;
	public float rotationSpeedY;
	public float rotationSpeedZ;
	public Vector3 rotationVector;
	public rotateThis () {
		rotationVector = new Vector3(rotationSpeedX, rotationSpeedY, rotationSpeedZ);
	}
	public virtual void Update () {
		transform.Rotate(new Vector3(rotationSpeedX, rotationSpeedY, rotationSpeedZ) * Time.deltaTime);
	} 
}

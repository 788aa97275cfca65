/*
 * Serializable data holder pairing a WheelCollider with its transform, GameObject, start position
 * and three float settings.
 */
using UnityEngine;

[System.Serializable]
public class MyWheelData 
{
	public Transform trans;
	public GameObject go;
	public WheelCollider col;
	public Vector3 startPos;
	public float rot;
	public float maxSteer;
	public float torque;
}

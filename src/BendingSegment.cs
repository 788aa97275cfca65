/*
 * Serializable settings for one bend chain from firstTransform to lastTransform, with inspector
 * limits and responsiveness; the internal fields hold runtime angles, reference directions and
 * rotations, and the inspector does not show them.
 */
using System;
using UnityEngine;

[Serializable]
public class BendingSegment {
	public Transform firstTransform;
	public Transform lastTransform;
	
	public float thresholdAngleDifference = 0.0f;
	public float bendingMultiplier = 0.6f;
	public float maxAngleDifference = 30.0f;
	public float maxBendingAngle = 80.0f;
	
	public float responsiveness = 5.0f;

	public bool useForAiming = false;

	public float effect = 1.0f;
	
	internal float angleH = 0.0f;
	
	internal float angleV = 0.0f;
	
	internal Vector3 dirUp;
	
	internal Vector3 referenceLookDir;
	
	internal Vector3 referenceUpDir;
	
	internal int chainLength = 0;
		
	internal Quaternion[] origRotations;
}

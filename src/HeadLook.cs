using UnityEngine;

/// <summary>
/// Turns the head bone toward where the main camera looks, by rotationMultiplier of the turn from
/// the body's facing (1 = all of it, 0 = none). TPSAnimation sets the multiplier to 0 while the
/// player shoots, is busy or is seen from the third-person view.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Character/Head Look")]
public class HeadLook : MonoBehaviour {

	public Transform head;
	public float rotationMultiplier = 1.0f;

	private Transform t;
	
	// The head's pose before the last turn and the pose the turn left; a head still holding
	// the latter was not posed again by an animation, so the former is put back first.
	private Quaternion basePose;
	private Quaternion turnedPose;
	private bool turned;

	public void Start () {
		t = transform;
	}

	public void LateUpdate () {
		if (head == null || Time.deltaTime == 0) {
			return;
		}
		if (t == null) {
			Start();
		}
		
		if (turned && head.localRotation == turnedPose) {
			head.localRotation = basePose;
		}
		basePose = head.localRotation;
		turned = false;
		
		Camera cam = Camera.main;
		if (cam == null || rotationMultiplier == 0) {
			return;
		}
		
		Vector3 look = cam.transform.forward;
		Quaternion turn = Quaternion.FromToRotation(t.forward, look);
		head.rotation = Quaternion.Slerp(Quaternion.identity, turn, Mathf.Clamp01(rotationMultiplier)) * head.rotation;
		
		turnedPose = head.localRotation;
		turned = true;
	}
}

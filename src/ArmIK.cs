using UnityEngine;

/// <summary>
/// Pulls a hand onto its aimWeapon (the left hand onto the weapon's grip) after the weapon has been
/// aimed: a two-bone solve that turns the upper arm and forearm so the hand reaches the target,
/// bending the elbow in the plane it already bends in, then gives the hand the target's rotation.
/// Each arm is weighted by its adjustment.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Character/Arm IK")]
public class ArmIK : MonoBehaviour {

	public ArmChain[] arms = new ArmChain[] { new ArmChain() };

	public void LateUpdate () {
		for (int i = 0; i < arms.Length; i++) {
			ArmChain arm = arms[i];
			if (arm == null || arm.aimWeapon == null || arm.upperArm == null || arm.forearm == null || arm.hand == null) {
				continue;
			}
			float weight = Mathf.Clamp01(arm.adjustment);
			if (weight <= 0) {
				continue;
			}
			Solve(arm, Vector3.Lerp(arm.hand.position, arm.aimWeapon.position, weight));
			arm.hand.rotation = Quaternion.Slerp(arm.hand.rotation, arm.aimWeapon.rotation, weight);
		}
	}

	private static void Solve (ArmChain arm, Vector3 target) {
		Vector3 shoulder = arm.upperArm.position;
		Vector3 elbow = arm.forearm.position;
		Vector3 wrist = arm.hand.position;
		
		float upperLength = Vector3.Distance(shoulder, elbow);
		float lowerLength = Vector3.Distance(elbow, wrist);
		if (upperLength <= 0 || lowerLength <= 0) {
			return;
		}
		
		Vector3 toTarget = target - shoulder;
		float reach = toTarget.magnitude;
		if (reach <= 0) {
			return;
		}
		Vector3 axis = toTarget / reach;
		// Out of reach the arm stretches toward it; too close it folds as far as it can.
		reach = Mathf.Clamp(reach, Mathf.Abs(upperLength - lowerLength) + 0.0001f, upperLength + lowerLength - 0.0001f);
		
		// The side the elbow bends to: its current offset from the shoulder-target line.
		Vector3 bend = (elbow - shoulder) - Vector3.Project(elbow - shoulder, axis);
		if (bend.sqrMagnitude < 0.000001f) {
			bend = (elbow - wrist) - Vector3.Project(elbow - wrist, axis);
		}
		if (bend.sqrMagnitude < 0.000001f) {
			bend = Vector3.Cross(axis, Vector3.up);
			if (bend.sqrMagnitude < 0.000001f) {
				bend = Vector3.Cross(axis, Vector3.forward);
			}
		}
		bend.Normalize();
		
		// Law of cosines: how far along the line the elbow sits, and how far off it.
		float along = (upperLength * upperLength - lowerLength * lowerLength + reach * reach) / (2 * reach);
		float off = Mathf.Sqrt(Mathf.Max(0, upperLength * upperLength - along * along));
		Vector3 newElbow = shoulder + axis * along + bend * off;
		
		arm.upperArm.rotation = Quaternion.FromToRotation(elbow - shoulder, newElbow - shoulder) * arm.upperArm.rotation;
		
		elbow = arm.forearm.position;
		wrist = arm.hand.position;
		Vector3 reachedTarget = shoulder + axis * reach;
		arm.forearm.rotation = Quaternion.FromToRotation(wrist - elbow, reachedTarget - elbow) * arm.forearm.rotation;
	}
}

using System;
using UnityEngine;

/// <summary>
/// Bends chains of bones (spine, neck, head) toward targetTransform after the animation has posed
/// them. Each BendingSegment turns its chain, spread evenly over the joints, by the horizontal and
/// vertical angles to the target, softened by its threshold and multiplier, capped by its limits,
/// eased by its responsiveness and weighted by its effect. Joints listed in nonAffectedJoints keep
/// (part of) the direction they had before the bend. On the third-person player it then sends
/// "LateUpdate4" down the hierarchy, so the weapons aim (AimWeapons) and the camera follows once the
/// body is bent.
/// </summary>
[AddComponentMenu("Shooter Engine/Character/Head Look Controller")]
public class HeadLookController : MonoBehaviour {
	
	public BendingSegment[] segments = new BendingSegment[0];
	public NonAffectedJoints[] nonAffectedJoints = new NonAffectedJoints[0];
	
	// What to look at; without a target the chains ease back to their own pose.
	public Transform targetTransform;
	
	private Transform t;
	
	private bool isPlayer;
	
	// The local rotations each chain was left with by the last bend, joint by joint from the
	// first transform. A joint still holding them was not posed again by an animation since,
	// so its pose before the bend (BendingSegment.origRotations) is put back before bending anew.
	private Quaternion[][] bentRotations;
	
	public void Start () {
		t = transform;
		isPlayer = GetComponent<Player>() != null;
		
		bentRotations = new Quaternion[segments.Length][];
		for (int s = 0; s < segments.Length; s++) {
			BendingSegment segment = segments[s];
			if (segment == null || segment.firstTransform == null || segment.lastTransform == null) {
				continue;
			}
			
			// The straight-ahead and up directions of the character, in the space of the
			// chain's parent: the angles to the target are measured from them.
			Quaternion parentInv = Quaternion.Inverse(ParentRotation(segment));
			segment.referenceLookDir = (parentInv * t.forward).normalized;
			segment.referenceUpDir = (parentInv * t.up).normalized;
			segment.dirUp = segment.referenceUpDir;
			segment.angleH = 0;
			segment.angleV = 0;
			
			segment.chainLength = 1;
			Transform joint = segment.lastTransform;
			while (joint != segment.firstTransform && joint.parent != null) {
				segment.chainLength++;
				joint = joint.parent;
			}
			
			segment.origRotations = new Quaternion[segment.chainLength];
			bentRotations[s] = new Quaternion[segment.chainLength];
			joint = segment.lastTransform;
			for (int i = segment.chainLength - 1; i >= 0; i--) {
				segment.origRotations[i] = joint.localRotation;
				bentRotations[s][i] = joint.localRotation;
				joint = joint.parent;
			}
		}
	}
	
	public void LateUpdate () {
		if (Time.deltaTime == 0) {
			return;
		}
		if (bentRotations == null) {
			Start();
		}
		
		// Directions of the joints that should not be affected, before bending.
		Vector3[] jointDirections = new Vector3[nonAffectedJoints.Length];
		for (int i = 0; i < nonAffectedJoints.Length; i++) {
			jointDirections[i] = JointDirection(nonAffectedJoints[i]);
		}
		
		for (int s = 0; s < segments.Length; s++) {
			if (bentRotations[s] != null) {
				Bend(segments[s], bentRotations[s]);
			}
		}
		
		for (int i = 0; i < nonAffectedJoints.Length; i++) {
			NonAffectedJoints joint = nonAffectedJoints[i];
			Vector3 bentDirection = JointDirection(joint);
			if (bentDirection == Vector3.zero || jointDirections[i] == Vector3.zero) {
				continue;
			}
			Vector3 kept = Vector3.Slerp(jointDirections[i], bentDirection, joint.effect);
			joint.joint.rotation = Quaternion.FromToRotation(bentDirection, kept) * joint.joint.rotation;
		}
		
		// Third person: the body is bent now, so the weapons may aim and the camera follow
		// (first person gets this from CameraAimTargets).
		if (isPlayer && GameStatus.gameType == GameType.ThirdPerson) {
			t.root.BroadcastMessage("LateUpdate4", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void Bend (BendingSegment segment, Quaternion[] bent) {
		// Restore the pose from before the last bend where no animation has posed the joints
		// since; a joint posed anew keeps its new pose as the base.
		Transform joint = segment.lastTransform;
		for (int i = segment.chainLength - 1; i >= 0; i--) {
			if (joint.localRotation == bent[i]) {
				joint.localRotation = segment.origRotations[i];
			}
			else {
				segment.origRotations[i] = joint.localRotation;
			}
			joint = joint.parent;
		}
		
		Quaternion parentRot = ParentRotation(segment);
		Quaternion parentInv = Quaternion.Inverse(parentRot);
		
		// Angles to the target around the reference up axis (horizontal) and the right axis
		// (vertical), in the parent's space.
		float hAngle = 0;
		float vAngle = 0;
		if (targetTransform != null) {
			Vector3 lookDirWorld = targetTransform.position - segment.lastTransform.position;
			if (lookDirWorld != Vector3.zero) {
				Vector3 goal = parentInv * lookDirWorld.normalized;
				hAngle = AngleAroundAxis(segment.referenceLookDir, goal, segment.referenceUpDir);
				Vector3 rightOfGoal = Vector3.Cross(segment.referenceUpDir, goal);
				Vector3 goalFlat = goal - Vector3.Project(goal, segment.referenceUpDir);
				vAngle = AngleAroundAxis(goalFlat, goal, rightOfGoal);
			}
		}
		hAngle = Limit(segment, hAngle);
		vAngle = Limit(segment, vAngle);
		
		float ease = Mathf.Clamp01(Time.deltaTime * segment.responsiveness);
		segment.angleH = Mathf.Lerp(segment.angleH, hAngle, ease);
		segment.angleV = Mathf.Lerp(segment.angleV, vAngle, ease);
		
		Vector3 referenceRight = Vector3.Cross(segment.referenceUpDir, segment.referenceLookDir);
		Vector3 lookDir = Quaternion.AngleAxis(segment.angleH, segment.referenceUpDir)
			* Quaternion.AngleAxis(segment.angleV, referenceRight)
			* segment.referenceLookDir;
		
		Vector3 upGoal = Perpendicular(segment.referenceUpDir, lookDir);
		segment.dirUp = Perpendicular(Vector3.Slerp(segment.dirUp, upGoal, Mathf.Clamp01(Time.deltaTime * 5)), lookDir);
		
		// The turn from straight ahead to the look direction, in world space, shared out
		// evenly over the joints of the chain and weighted by the segment's effect.
		Quaternion lookRot = parentRot * Quaternion.LookRotation(lookDir, segment.dirUp)
			* Quaternion.Inverse(parentRot * Quaternion.LookRotation(segment.referenceLookDir, segment.referenceUpDir));
		Quaternion share = Quaternion.Slerp(Quaternion.identity, lookRot, Mathf.Clamp01(segment.effect) / segment.chainLength);
		
		joint = segment.lastTransform;
		for (int i = 0; i < segment.chainLength; i++) {
			joint.rotation = share * joint.rotation;
			joint = joint.parent;
		}
		
		joint = segment.lastTransform;
		for (int i = segment.chainLength - 1; i >= 0; i--) {
			bent[i] = joint.localRotation;
			joint = joint.parent;
		}
	}
	
	/// <summary>
	/// Below the threshold the chain does not follow; above it, it follows by bendingMultiplier
	/// but never lags more than maxAngleDifference behind; it never bends past maxBendingAngle.
	/// </summary>
	private static float Limit (BendingSegment segment, float angle) {
		float size = Mathf.Abs(angle);
		float followed = Mathf.Max(0, size - segment.thresholdAngleDifference) * Mathf.Abs(segment.bendingMultiplier);
		size = Mathf.Max(followed, size - segment.maxAngleDifference);
		angle = size * Mathf.Sign(angle) * Mathf.Sign(segment.bendingMultiplier);
		return Mathf.Clamp(angle, -segment.maxBendingAngle, segment.maxBendingAngle);
	}
	
	private static Quaternion ParentRotation (BendingSegment segment) {
		Transform parent = segment.firstTransform.parent;
		return parent != null ? parent.rotation : Quaternion.identity;
	}
	
	private static Vector3 JointDirection (NonAffectedJoints joint) {
		if (joint == null || joint.joint == null || joint.joint.childCount == 0) {
			return Vector3.zero;
		}
		return joint.joint.GetChild(0).position - joint.joint.position;
	}
	
	/// <summary>
	/// The signed angle (degrees) from dirA to dirB, both projected on the plane of the axis.
	/// </summary>
	private static float AngleAroundAxis (Vector3 dirA, Vector3 dirB, Vector3 axis) {
		dirA = dirA - Vector3.Project(dirA, axis);
		dirB = dirB - Vector3.Project(dirB, axis);
		if (dirA == Vector3.zero || dirB == Vector3.zero) {
			return 0;
		}
		float angle = Vector3.Angle(dirA, dirB);
		return angle * (Vector3.Dot(axis, Vector3.Cross(dirA, dirB)) < 0 ? -1 : 1);
	}
	
	/// <summary>
	/// The unit vector of dir made perpendicular to the (unit) forward direction.
	/// </summary>
	private static Vector3 Perpendicular (Vector3 dir, Vector3 forward) {
		Vector3 f = forward.normalized;
		Vector3 p = dir - Vector3.Dot(dir, f) * f;
		return p == Vector3.zero ? Vector3.up : p.normalized;
	}
}

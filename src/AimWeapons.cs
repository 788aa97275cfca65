using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Aim Weapons")]
public class AimWeapons : MonoBehaviour
{	
	public bool on = true;					// Aim weapon on or off
	public bool smooth = true;				// Smooth animation when start, stop or changing targets
	public float aimSpeed = 15.0f;			// The speed the weapon turns to face the the target
	public Target targetType = Target.CustomTarget;	// Value used to determine what we should try to aim at
	public CustomTargetSettings customTargetSettings = new CustomTargetSettings();	// Settings for the above if its set to custom
	private Transform t;					// Used to store the transform
	private Transform tr;					// Used to store the transform root
	private Vector3 target=Vector3.zero;			// Used to store the position of target we want to aim at
	private Quaternion originalRotation;	// Used to store the original rotation so we can use it when not aiming to reset the weapon rotation
	/// <summary>
	/// When false, Aim eases the weapon back to originalRotation.
	/// </summary>
	private bool aimed;						// Used when aim does not or can not aim at its target
	
	// This function is called when the script loads	
	public virtual void Awake ()
	{
		t = transform;
		// The root is used so the broadcasts reach every object in the whole hierarchy.
		tr = t.root;
		
		// Record its original rotation
		originalRotation = t.localRotation;
		
		// If we don't have an angleFrom set it to use this gameObject's transform
		if (customTargetSettings.angleFrom == null)
		{
			// The fallbacks are set in Awake, so Update relies on Awake having run first.
			customTargetSettings.angleFrom = t;
		}
		
		// If we don't have an distanceFrom set it to use this gameObject's transform
		if (customTargetSettings.distanceFrom == null)
		{
			customTargetSettings.distanceFrom = t;
		}
	}
	
	// This function is called every frame
	public virtual void Update ()
	{
		// If we are aiming at enemy weapons and we have a custom target then do stuff
		if (targetType == Target.EnemyWeapon && customTargetSettings.customTarget != null)
		{
			// Record the target position
			target = customTargetSettings.customTarget.position;
			
			// Record the direction from the assigned object this object should be facing to the target
			Vector3 fwd = customTargetSettings.angleFrom.TransformDirection(Vector3.forward);
			// The angle is measured from angleFrom, which may differ from the weapon itself.
			Vector3 targetDir = target - customTargetSettings.angleFrom.position;
			
			// Check if we're within the max angle of the target
			aimed = (Vector3.Angle(fwd, targetDir) < customTargetSettings.maxAimAngle);

			// Also check if the target is further away than the minimum distance
			if (aimed) aimed = (Vector3.Distance(customTargetSettings.distanceFrom.position, target) > customTargetSettings.minAimDistance);

			// Aim the weapon
			Aim();
		}
	}
	
	// This function is called every frame-after all update functions have been called.
	public virtual void LateUpdate4 ()
	{
		// If enabled
		if (!enabled) return;
		
		// Get the target we're wanting to aim at
		if (targetType == Target.CameraAimTarget)
		{	// Cameras last raycast aim target
			// With auto aim on and an enemy present, the enemy's position overrides the camera's
			// aim point.
			target = (PlayerSpeech.autoAim && PlayerSpeech.enemy != null)?PlayerSpeech.enemy.position:CameraAimTargets.aimTargetPos;
			aimed = CameraAimTargets.aimed;
		}
		else if (targetType == Target.CameraFixedTarget)
		{	// Cameras last fixed raycast aim target
			target = (PlayerSpeech.autoAim && PlayerSpeech.enemy != null)?PlayerSpeech.enemy.position:CameraAimTargets.fixedTargetPos;
			aimed = CameraAimTargets.aimed;
		}
		else if (targetType == Target.CustomTarget)
		{
			// This branch has no null check, so customTarget must be assigned whenever targetType
			// is CustomTarget.
			target = customTargetSettings.customTarget.position;
			
			// Record the direction from the assigned object this object should be facing to the target
			Vector3 fwd = customTargetSettings.angleFrom.TransformDirection(Vector3.forward);
			Vector3 targetDir = target - customTargetSettings.angleFrom.position;
			
			// Check if we're within the max angle of the target
			aimed = (Vector3.Angle(fwd, targetDir) < customTargetSettings.maxAimAngle);

			// Also check if the target is further away than the minimum distance
			if (aimed) aimed = (Vector3.Distance(customTargetSettings.distanceFrom.position, target) > customTargetSettings.minAimDistance);
		}
		else if (targetType == Target.EnemyWeapon)
		{	// Send all our objects an update signal so they get the custom target and angle they are allowed to rotate
			// In this mode Aim is left to Update, and only the broadcast runs here;
			// DontRequireReceiver lets objects without LateUpdate5 be skipped silently.
			tr.BroadcastMessage("LateUpdate5", SendMessageOptions.DontRequireReceiver);
		}
		
		// If we're not aiming at the enemies weapon
		if (targetType != Target.EnemyWeapon) Aim();
	}

	// Rotate the weapon
	public virtual void Aim ()
	{				
		// Gets the a quaternion of the current rotation we would need to
		// face so we can face the target
		Vector3 targetDir = (target - t.position);
		Quaternion rot = Quaternion.LookRotation(targetDir, Vector3.up);
		
		// If aiming is on and we can aim at the target
		if (on && aimed)
		{		
			// Slerp clamps its factor to 0..1, so at 60 fps and aimSpeed 15 each frame covers 0.25
			// of the remaining turn; at low frame rates it snaps.
			if (smooth)
			{
				// If smoothing then slowly rotate to the required rotation
				// according to our aiming speed
				t.rotation = Quaternion.Slerp(t.rotation, rot, Time.deltaTime * aimSpeed);
				
				// If we only want to rotate about the Y axis
				if (targetType == Target.CameraFixedTarget && !PlayerSpeech.autoAim)
				{
					// Force the weapon's rotation about the Y axis to match the target rotation
					float fixedY = rot.eulerAngles.y;
					// Only yaw is forced: the smoothed pitch and roll are kept, but Y snaps to the
					// target's heading each frame.
					Quaternion rotation = t.rotation;
					Vector3 ang = rotation.eulerAngles;
					ang.y = fixedY;
					rotation.eulerAngles = ang;
					t.rotation = rotation;
				}
			}
			else
				// If not smoothing then simply rotate straight into the right position
				t.rotation = rot;
		}
		else
		{
			// The reset is in local space, so the weapon rests relative to its parent and returns
			// at 0.3 of aimSpeed, e.g. 15 gives 4.5 per second.
			if (smooth)
				t.localRotation = Quaternion.Slerp(t.localRotation, originalRotation, Time.deltaTime * aimSpeed * 0.3f);
			else
				t.localRotation = originalRotation;
		}

		// Send a message telling all objects on our weapon that we have aimed
		// again so they can do stuff that relies on our rotation (e.g. eject bullets)
		if (targetType == Target.CameraFixedTarget) tr.BroadcastMessage("LateUpdate5", SendMessageOptions.DontRequireReceiver);
	}
}

// The class for the custom settings
[System.Serializable]
public class CustomTargetSettings
{
	public Transform customTarget;
	/// <summary>
	/// In degrees; the check is strictly less than.
	/// </summary>
	public float maxAimAngle = 30.0f;
	public Transform angleFrom;
	/// <summary>
	/// The check is strictly greater than.
	/// </summary>
	public float minAimDistance = 1.0f;
	public Transform distanceFrom;
}

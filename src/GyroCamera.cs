using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Camera/Gyro Camera")]

public class GyroCamera : MonoBehaviour
{
	// Limit Y.
	public float yMinLimit = -80.0f;
	public float yMaxLimit = 80.0f;
	// Joystick for camera input, use null to ignore.
	public Joystick cameraJoystick;
	// For the gyro to work, this script has to be attached to a Camera.
	// We need this transform to rotate the camera according to the gyro.
	private Transform t;
	// Current rotation angles around the Y and X axes.
	private float x;
	private float y;
	// Get gyro from the device.
	private Gyroscope gyro; 
	// Base rotation of the camera the gyroscope rotation is applied to.
	private Quaternion cameraBase = Quaternion.identity;
	// Get the correct orientation of the device, since the gyroscope is acting weird.
	private Quaternion referenceRotation = Quaternion.identity;
	// Get gyro's rotation and set the camera orientation.
	private Quaternion gyroRotation = Quaternion.identity;	
	// Calibrate gyro and compensate for any device rotation.
	private Quaternion calibration = Quaternion.identity;
	// The orientation of the camera.
	private Quaternion baseOrientation = Quaternion.Euler(90, 0, 0);
	// Used to smooth out the Gyroscope output.
	private Quaternion gyroFiltered = Quaternion.identity;
	
    /// <summary>
    /// x and y start from the rotation the camera was placed with, so joystick and gyro input
    /// continue from it.
    /// </summary>
    public virtual void Start()
    {
        t = transform;
		x = t.eulerAngles.y;
		y = Mathf.DeltaAngle(0, t.eulerAngles.x);	
        // Check if the device has a gyroscope in the first place.
		if(GameStatus.gyroSupported)
		{
			// gyro is assigned only in AttachGyro. Update reads it whenever useGyro is set, so
			// useGyro depends on this branch having run.
			AttachGyro(true);
		}
    }
	
	public virtual void Update()
	{			
		// Joystick support.
		if(cameraJoystick != null)
		{
			x += cameraJoystick.position.x * GameStatus.mouseSensitivityX;
			y -= cameraJoystick.position.y * GameStatus.mouseSensitivityY;
		}
		
		if(GameStatus.useGyro && GameStatus.fullVR)
		{
			Quaternion cameraRotX = Quaternion.Euler(y, 0, 0);
			Quaternion cameraRotY = Quaternion.Euler(0, x, 0);
			// Filter gyro movement only if GyroSmoothing is less than 1.
			gyroFiltered = (GameStatus.gyroSmoothing != 1) ? 
			Quaternion.Slerp(gyroFiltered, gyro.attitude, GameStatus.gyroSmoothing) : gyro.attitude;
			// Use the orientation of gyroscope for rotating the camera.
			if(GameStatus.fingerRotation)
			{
				// Joystick yaw is applied before the device rotation, so it turns around world up.
				// Joystick pitch is applied after it, so it tilts around the device's own axis.
				gyroRotation = cameraRotY * ConvertRotation(referenceRotation * gyroFiltered) * cameraRotX;
			}
			else 
			{
				// In this mode, x and y from the joystick keep accumulating but do not affect the
				// camera.
				gyroRotation = cameraBase * ConvertRotation(referenceRotation * gyroFiltered);
			}
		}
		else 
        {
            // Use the orientation of the device for rotating the camera
            if (GameStatus.useGyro)
            {
                // The rotationRateUnbiased property provides the rotation rate vector with the device’s own rotation subtracted from the measurement.
                // Get the attitude (or position) of the devices gyroscope.
                x -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
                // Device rotation rate around y turns the view left or right, and rotation rate
                // around x tilts it up or down.
                y -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
            }
			// Should we limit the Y angle?
			y = ClampAngle(y, yMinLimit, yMaxLimit);
            // Apply the gyroscope rotation to our camera.
            gyroRotation = Quaternion.Euler(y, x, 0);
        }		
		// Apply rotation to the rotation of transform.
		t.rotation = gyroRotation;        
	}
	
	// Used to unlock and attach the gyroscope as well as request updates for the calibration.
	public virtual void AttachGyro(bool attach)
	{
		// Input.gyro is the device's single gyroscope, so disabling it here affects every script
		// that reads it.
		gyro = Input.gyro;
		gyro.enabled = attach;		
		if(attach)
		{
			// Calibration must be set before RecalculateReferenceRotation, because that method
			// reads it.
			UpdateCalibration(true);
			UpdateCameraBaseRotation(true);
			RecalculateReferenceRotation();
		}		
	}
	// Used to update the base orientation of the Camera rotation.
	// The flag specifies whether the horizontal axis is taken into account or we always calibrate for an upright position.
	public virtual void UpdateCameraBaseRotation(bool onlyHorizontal)
	{
		if(onlyHorizontal)
		{
			Vector3 fwd = t.forward;
			fwd.y = 0;			
			// When the camera looks straight up or down, forward has no horizontal part, so
			// identity is used instead.
			if(fwd == Vector3.zero)
			{
				cameraBase = Quaternion.identity;
			}
			else
			{
				// This takes the local yaw. It matches the world yaw only when the parent is
				// unrotated.
				cameraBase = Quaternion.Euler(0, t.localRotation.eulerAngles.y, 0);
			}
		}
		else
		{
			cameraBase = t.rotation; 
		}		
	}
	
	// Update the Gyro calibration. 
	// Works out the difference of the current gyroscope rotation and what the camera is facing to and make a correction rotation from it.
	public virtual void UpdateCalibration(bool onlyHorizontal)
	{			
		if(onlyHorizontal)
		{
			Vector3 fwd = gyro.attitude * -Vector3.forward;
			fwd.z = 0;
			// An attitude pointing along z only leaves no direction to align with, so the
			// correction falls back to identity.
			if(fwd == Vector3.zero)
			{
				calibration = Quaternion.identity;
			}
			else
			{
				calibration = Quaternion.FromToRotation(Vector3.up ,fwd);
			}		
		}
		else
		{
			calibration = gyro.attitude; 
		}
	}
	
	// Since gyro rotation is based on the horizon and the camera starts with the looking forward at the horizon,
	// the user has to tilt the device forward by ninety degrees at the start after this script is initialized.
	// We need a way to track device's horizontal plane rotation in space and compensate it.
	public virtual void RecalculateReferenceRotation()
	{
		// This undoes the fixed 90 degree X tilt of baseOrientation and the calibration offset
		// captured when attaching.
		referenceRotation = Quaternion.Inverse(baseOrientation) * Quaternion.Inverse(calibration);
	}	
	
	// Convert Rotation from RHS to Unity LHS.
    public static Quaternion ConvertRotation(Quaternion q)
    {
		// The gyroscope uses a right handed coordinate system, Unity is left handed.
		return new Quaternion(q.x, q.y, -q.z, -q.w); 
    }
	
	// Never exceed 360 degrees.
	public static float ClampAngle(float angle, float min, float max)
    {
        // The angle wraps only once before clamping. For example, 370 becomes 10, and -800 becomes
        // -440, which then clamps to min.
        if (angle < -360) 
			angle += 360;
        if (angle > 360) 
			angle -= 360;
        return Mathf.Clamp(angle, min, max);
    }
	
}

/*
 * Drives a four-wheeled rigidbody toward the direction and speed given by a VehicleAI, building
 * WheelColliders at runtime beside the visual wheel transforms. Start creates the colliders and a
 * marker at front-wheel height. FixedUpdate then turns the AI target into steering, motor and
 * brake torque, spins and seats the wheel meshes, and sets the engine sound pitch. The collision
 * callbacks overwrite the shared steering state (inFront, toRight, angle, collided, perpTime), so
 * the car backs or turns away from obstacles above wheel height until perpTime runs out. Update
 * pauses physics during GameStatus.fade and moves the detached lookFrom to lookPosition.
 */
using System;
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class SimpleCar : MonoBehaviour
{
	/// <summary>
	/// Once the body's speed reaches this value, FixedUpdate gives every wheel zero motor torque.
	/// </summary>
	public float maxAllowedSpeed = 15f;
	
	/// <summary>
	/// Unparented in Start and OnEnable and moved to lookPosition each Update; OnDisable and
	/// Disable put it back under the car.
	/// </summary>
	public Transform lookFrom;
	public Transform lookPosition;
	
	public Transform wheelFR;
	public Transform wheelFL;
	public Transform wheelBR;
	public Transform wheelBL;
	public float suspensionDistance = 0.2f;
	public float springs = 1000;
	public float dampers = 200;
	public float forwardFriction = 1;
	public float sidewaysFriction = 1;
	public float wheelRadius = 0.25f;
	public float torque = 400;
	public float brakeTorque = 80;
	public float wheelWeight = 2;
	public Vector3 shiftCenter = new Vector3(0, -1, 0);
	public float maxSteerAngle = 10;
	public float steerSmooth = 0.09f;
	
	/// <summary>
	/// Seconds that inFront and collided are held after a near-sideways target; a collision holds
	/// them for twice this.
	/// </summary>
	public float perpAngleInterval = 1;
	/// <summary>
	/// Floor for motorRPM and divisor of the pitch formula, so a zero value would divide by zero.
	/// </summary>
	public float idleRPM = 10;
	public float pitchMult = 0.1f;
	
	/// <summary>
	/// Ordered FR, FL, BL, BR; only indices 0 and 1 steer.
	/// </summary>
	MyWheelData[] wheels;
	Transform t;
	Rigidbody rb;
	/// <summary>
	/// Child at the front-right wheel's local height; contacts above it count as obstacles.
	/// </summary>
	Transform obstacleHeight;
	VehicleAI ai;
	AudioSource au;
	float acc = 0;
	Vector3 forward = Vector3.forward;
	bool inFront = true;
	bool toRight = true;
	float angle;
	bool collided;
	/// <summary>
	/// While Time.time is at or before this value, FixedUpdate leaves inFront and collided
	/// unchanged.
	/// </summary>
	float perpTime = -1;
	float stVelocity = 0;
	float motorRPM = 0;
	float killEngine = 0;
	float killEngineSoundTimeout = 3;
	/// <summary>
	/// Set by Disable; blocks motor torque, steering updates and starting the engine sound.
	/// </summary>
	bool busy = false;
	
	/// <summary>
	/// Reads t, so it can only run after Start has assigned it; the new collider sits under the car
	/// at the wheel's pose with zero motor torque.
	/// </summary>
	public virtual MyWheelData SetWheelParams(Transform wheel, float maxSteer, float torque)
	{
		GameObject wheelObject = default(GameObject);
		WheelCollider wheelCollider = default(WheelCollider);
		MyWheelData data = default(MyWheelData);
		
		wheelObject = new GameObject("WheelCollider");
		wheelObject.transform.parent = t;
		wheelObject.transform.position = wheel.position;
		wheelObject.transform.rotation = wheel.rotation;
		wheelCollider = (WheelCollider)wheelObject.AddComponent(typeof(WheelCollider));
		wheelCollider.motorTorque = 0;
		
		data = new MyWheelData();
		data.trans = wheel;
		data.go = wheelObject;
		data.col = wheelCollider;
		data.startPos = wheelObject.transform.localPosition;
		data.maxSteer = maxSteer;
		data.torque = torque;
		
		return data;
	}
	
	public virtual void Start()
	{
		Collider[] cols = default(Collider[]);
		WheelCollider wheelCollider = default(WheelCollider);
		
		t = GetComponent<Transform>();
		rb = GetComponent<Rigidbody>();
		ai = GetComponent<VehicleAI>();
		au = GetComponent<AudioSource>();
		
		// this object is used to determine the height at which
		// collisions happens and move away from them
		
		GameObject obstacleHeightObject = new GameObject("ObstacleHeight");
		
		obstacleHeight = obstacleHeightObject.transform;
		obstacleHeight.parent = t;
		obstacleHeight.rotation = t.rotation;
		obstacleHeight.position = t.position;
		obstacleHeight.localPosition = obstacleHeight.localPosition + new Vector3(0, t.InverseTransformPoint(wheelFR.position).y, 0);
		
		// Kept kinematic while the colliders are added and tuned, and made dynamic again after the
		// centre of mass shift.
		rb.isKinematic = true;
		
		wheels = new MyWheelData[4];
		wheels[0] = SetWheelParams(wheelFR, maxSteerAngle, torque);
		wheels[1] = SetWheelParams(wheelFL, maxSteerAngle, torque);
		wheels[2] = SetWheelParams(wheelBL, 0, torque);
		wheels[3] = SetWheelParams(wheelBR, 0, torque);
		foreach (MyWheelData wheelData in wheels)
		{
			wheelCollider = wheelData.col;
			wheelCollider.suspensionDistance = suspensionDistance;
			// JointSpring and WheelFrictionCurve are structs, so each is copied, changed and
			// assigned back; editing the copy alone would change nothing.
			JointSpring suspension = wheelCollider.suspensionSpring;
			suspension.spring = springs;
			suspension.damper = dampers;
			wheelCollider.suspensionSpring = suspension;
			WheelFrictionCurve friction = wheelCollider.forwardFriction;
			friction.stiffness = forwardFriction;
			wheelCollider.forwardFriction = friction;
			friction = wheelCollider.sidewaysFriction;
			friction.stiffness = sidewaysFriction;
			wheelCollider.sidewaysFriction = friction;
			wheelCollider.radius = wheelRadius;
			wheelCollider.mass = wheelWeight;
		}
		
		// With the default (0, -1, 0) the centre of mass drops one unit below where the physics
		// engine put it.
		rb.centerOfMass = rb.centerOfMass + shiftCenter;
		rb.isKinematic = false;
		
		// Enabled child colliders stop colliding with the root collider.
		if (GetComponent<Collider>() != null && GetComponent<Collider>().enabled)
		{
			cols = GetComponentsInChildren<Collider>();
			foreach (Collider col in cols)
			{
				if (col != GetComponent<Collider>() && col.enabled)
				{
					Physics.IgnoreCollision(col, GetComponent<Collider>(), true);
				}
			}
		}
		
		lookFrom.parent = null;
	}
	
	public virtual void FixedUpdate()
	{
		float dt = Time.fixedDeltaTime;
		Vector3 dir = ai.direction;
		acc = ai.speed;
		forward = t.forward;
		forward.y = 0;
		
		Vector3 localDir = t.InverseTransformDirection(dir);
		bool targetInFront = localDir.z > 0;
		
		// A collision with the AI asking for zero speed pushes the hold to two intervals from now,
		// every step that holds.
		if (collided && acc == 0)
		{
			perpTime = Time.time + perpAngleInterval * 2;
		}
		
		// Once the hold expires, the drive direction follows the target again and the collision
		// state clears.
		if (!(perpTime >= Time.time))
		{
			inFront = targetInFront;
			collided = false;
		}
		
		if (!collided)
		{
			// Measured against the backward vector when the target is behind, so the angle is
			// taken against the direction of travel. Above 89 degrees the target is nearly
			// sideways, and inFront is held so it does not flip between forward and reverse every
			// step.
			angle = Vector3.Angle((!targetInFront ? -forward : forward), dir);
			
			if (!(angle <= 89))
			{
				perpTime = Time.time + perpAngleInterval;
			}
			
			toRight = t.InverseTransformDirection(dir).x > 0;
		}
		
		float signedAngle = (toRight ? angle : (-angle));
		
		// Reversing turns the car the opposite way, so the steer sign flips.
		if (!inFront)
		{
			signedAngle = signedAngle * -1;
		}
		
		// Negative while inFront is false, so the car drives backwards.
		float driveTorque = (acc != 0 ? (!inFront ? (-acc) : acc) : 0);
		
		bool shouldBrake = acc == 0;
		
		float mTorque = 0;
		float bTorque = 0;
		
		if (!busy)
		{
			mTorque = driveTorque;
		}
		
		if (shouldBrake)
		{
			bTorque = brakeTorque;
		}
		
		motorRPM = 0;
		
		foreach (MyWheelData wheelData in wheels)
		{
			WheelHit hit = default(WheelHit);
			
			WheelCollider col = wheelData.col;
			
			// rpm times 360/60 gives degrees per second; 60 rpm over a 0.02 s step turns the mesh
			// 7.2 degrees.
			wheelData.rot = Mathf.Repeat(wheelData.rot + dt * col.rpm * 360 / 60, 360);
			wheelData.trans.localRotation = Quaternion.Euler(wheelData.rot, col.steerAngle, 0);
			
			if (col.GetGroundHit(out hit))
			{
				Vector3 wheelPos = wheelData.trans.localPosition;
				// Lowers the mesh by how far its centre is above the ground hit, minus the radius:
				// a 0.3 gap with radius 0.25 moves it down 0.05 so the tyre touches the ground.
				wheelPos.y = wheelPos.y - (Vector3.Dot((wheelData.trans.position - hit.point), t.up) - (col.radius));
				wheelData.trans.localPosition = wheelPos;
			}
			
			if (!(rb.velocity.magnitude >= maxAllowedSpeed))
			{
				wheelData.col.motorTorque = (mTorque * wheelData.torque);
				
				Debug.DrawRay(wheelData.trans.position, GetComponent<Rigidbody>().velocity, Color.red);
			}
			else
			{
				wheelData.col.motorTorque = 0;
			}
			
			wheelData.col.brakeTorque = bTorque;
			
			// Front wheels only. Steering updates only while drive torque is requested, so the
			// wheels keep their angle while stopped. Both wheels share one stVelocity.
			if (RuntimeServices.EqualityOperator(wheelData, wheels[0]) || RuntimeServices.EqualityOperator(wheelData, wheels[1]))
			{
				if (!busy && driveTorque != 0)
				{
					float steerAng = Mathf.Clamp(signedAngle, -wheelData.maxSteer, wheelData.maxSteer);
					
					wheelData.col.steerAngle = Mathf.SmoothDampAngle(col.steerAngle, steerAng, ref stVelocity, steerSmooth);
				}
			}
			
			// Sum of the four wheel rpms, capped at 6500 and raised to at least idleRPM.
			motorRPM += col.rpm;
		}
		
		if (!(motorRPM <= 6500))
		{
			motorRPM = 6500;
		}
		
		motorRPM = Mathf.Max(motorRPM, idleRPM);
		
		if (au != null)
		{
			// With idleRPM 10, motorRPM 110 and pitchMult 0.1, pitch is 1 + 10 * 0.1 = 2, kept
			// within 1 to 5.
			float pitch = Mathf.Clamp(1 + ((motorRPM - idleRPM) / idleRPM) * pitchMult, 1, 5);
			
			au.pitch = pitch;
			
			if (
				!busy
				&&
				(motorRPM > idleRPM + 1 || driveTorque != 0)
			)
			{
				if (!au.isPlaying)
				{
					au.Play();
				}
				
				// Each driving step pushes the stop deadline forward, so the sound stops
				// killEngineSoundTimeout seconds after driving ends.
				killEngine = Time.time + killEngineSoundTimeout;
			}
			else 
			if (
				au.isPlaying
				&&
				!(Time.time <= killEngine)
			)
			{
				au.Stop();
			}
		}
		
		// A roll beyond 45 degrees zeroes the z rotation to right the car; eulerAngles lies in 0
		// to 360, so the roll is first mapped to -180 to 180.
		if (!(Mathf.Abs(Mathf.DeltaAngle(0, t.localRotation.eulerAngles.z)) <= 45))
		{
			t.localRotation = Quaternion.Euler(t.localRotation.eulerAngles.x, t.localRotation.eulerAngles.y, 0);
		}
	}
	
	public virtual void Update()
	{
		// The fade pauses the car by making it kinematic; the check at 298 releases it when the
		// fade ends.
		if (GameStatus.fade)
		{
			rb.isKinematic = true;
		}
		else
		{
			if (rb.isKinematic)
			{
				rb.isKinematic = false;
			}
			
			lookFrom.position = lookPosition.position;
		}
	}
	
	/// <summary>
	/// Picks the highest contact, with later contacts winning ties. With no contacts, contactPoint
	/// stays zero and the guard below skips the rest.
	/// </summary>
	public virtual void OnCollisionEnter(Collision collision)
	{
		ContactPoint mainContact = default(ContactPoint);
		
		if (((Extensions.get_length(collision.contacts)) > 0))
		{
			mainContact = collision.contacts[0];
		}
		
		Vector3 contactPoint = default(Vector3);
		
		foreach (ContactPoint item in collision.contacts)
		{
			if (!(item.point.y < mainContact.point.y))
			{
				mainContact = item;
				contactPoint = obstacleHeight.InverseTransformPoint(item.point);
			}
		}
		
		// Only contacts above wheel height count. A contact behind the car makes dirPoint point
		// forward, so inFront is true and the car drives away from it.
		if (((Extensions.get_length(collision.contacts)) > 0) && !(contactPoint.y <= 0))
		{
			perpTime = Time.time + perpAngleInterval * 2;
			collided = true;
			Vector3 dirPoint = t.position - mainContact.point;
			dirPoint.y = 0;
			inFront = t.InverseTransformDirection(dirPoint).z > 0;
			
			Vector3 colDir = t.InverseTransformDirection(mainContact.normal);
			colDir.y = 0;
			
			// A hit mostly from the side steers by the angle to the contact; a front or back hit
			// uses the full maxSteerAngle, with toRight left as it was.
			if (!(Mathf.Abs(colDir.z) >= Mathf.Abs(colDir.x)))
			{
				toRight = colDir.x > 0;
				angle = -Vector3.Angle((!inFront ? -forward : forward), dirPoint);
				
				if (!inFront)
				{
					angle = -angle;
				}
			}
			else
			{
				angle = maxSteerAngle;
			}
		}
	}
	
	public virtual void OnCollisionStay(Collision collision)
	{
		ContactPoint mainContact = default(ContactPoint);
		
		if (((Extensions.get_length(collision.contacts)) > 0))
		{
			mainContact = collision.contacts[0];
		}
		
		Vector3 contactPoint = default(Vector3);
		
		foreach (ContactPoint item in collision.contacts)
		{
			if (!(item.point.y < mainContact.point.y))
			{
				mainContact = item;
				contactPoint = obstacleHeight.InverseTransformPoint(item.point);
				
				Debug.DrawRay(item.point, item.normal, Color.red);
			}
		}
		
		// Same logic as OnCollisionEnter, but skipped while collided is set, so a lasting contact
		// does not restart the hold every step.
		if (!collided
		&& ((Extensions.get_length(collision.contacts)) > 0)
		&& !(contactPoint.y <= 0))
		{
			perpTime = Time.time + perpAngleInterval * 2;
			collided = true;
			
			Vector3 dirPoint = t.position - mainContact.point;
			dirPoint.y = 0;
			inFront = t.InverseTransformDirection(dirPoint).z > 0;
			
			Vector3 colDir = t.InverseTransformDirection(mainContact.normal);
			colDir.y = 0;
			
			if (!(Mathf.Abs(colDir.z) >= Mathf.Abs(colDir.x)))
			{
				toRight = colDir.x > 0;
				angle = -Vector3.Angle((!inFront ? -forward : forward), dirPoint);
				
				if (!inFront)
				{
					angle = -angle;
				}
			}
			else
			{
				angle = maxSteerAngle;
			}
		}
	}
	
	public virtual void OnEnable()
	{
		// t is still null before Start has run, and Start detaches lookFrom itself.
		if (t != null)
		{
			lookFrom.parent = null;
		}
	}
	
	public virtual void OnDisable()
	{
		if (lookFrom != null && t != null)
		{
			lookFrom.parent = t;
		}
	}
	
	/// <summary>
	/// Unlike OnDisable, this leaves the component running but stops driving, steering and the
	/// engine sound.
	/// </summary>
	public virtual void Disable()
	{
		busy = true;
		if (au != null)
		{
			au.Stop();
		}
		
		lookFrom.parent = t;
	}
	
	public virtual void Detonate()
	{
		Spawner.Destroy(lookFrom.gameObject);
	}
	
	public virtual void Main()
	{
	}
}

using System;
using UnityEngine;

/// <summary>
/// Moves the CharacterController of the player, an AI soldier or an animal. The animation scripts
/// (TPS/FPS/AIAnimation, AnimalAI) fill in inputMoveDirection and inputJump every frame and turn the
/// body themselves; the motor turns that wish into a velocity (capped by the max speeds, reached at
/// the ground or air acceleration), adds gravity, jumps, slides down too steep ground and climbs
/// ladders, and reports whether the character stands on the ground.
/// </summary>
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Character/Character Motor")]
public class CharacterMotor : MonoBehaviour {
	
	// Does this script currently respond to input? Without control the character stops and
	// cannot jump, but gravity still acts.
	public bool canControl = true;
	
	// The wished movement in world space; its length scales the max speed (1 = full speed).
	[NonSerialized]
	public Vector3 inputMoveDirection = Vector3.zero;
	
	// Is the jump button held? A change from false to true is remembered as a jump request, so a
	// caller that clears the flag again in its own Update (AIAnimation) does not lose it.
	public bool inputJump {
		get { return jumpInput; }
		set {
			if (value && !jumpInput) {
				jumping.lastButtonDownTime = Time.time;
			}
			jumpInput = value;
		}
	}
	
	// While set (by a Ladder trigger) there is no gravity and the vertical part of
	// inputMoveDirection climbs.
	[NonSerialized]
	public bool ladderClimbing = false;
	
	// Set for characters walking on a ceiling; AnimalAI then measures distances differently.
	[NonSerialized]
	public bool upsidedown = false;
	
	public CharacterMotorMovement movement = new CharacterMotorMovement();
	
	public CharacterMotorJumping jumping = new CharacterMotorJumping();
	
	public CharacterMotorSliding sliding = new CharacterMotorSliding();
	
	// Does the character stand on the ground (after the last move)?
	[NonSerialized]
	public bool grounded = true;
	
	// Normal of the ground under the character; zero while airborne.
	[NonSerialized]
	public Vector3 groundNormal = Vector3.zero;
	
	private bool jumpInput = false;
	
	private Transform tr;
	
	private CharacterController controller;
	
	/// <summary>
	/// A request older than this (seconds) no longer starts a jump on landing.
	/// </summary>
	private const float jumpRequestTime = 0.2f;
	
	public void Awake () {
		controller = GetComponent<CharacterController>();
		tr = transform;
	}
	
	public void OnEnable () {
		movement.velocity = Vector3.zero;
		jumping.jumping = false;
		jumping.holdingJumpButton = false;
	}
	
	/// <summary>
	/// One step of the motor. It runs in FixedUpdate, before the callers' Update, so a jump request
	/// made in one frame is taken in the next one's step.
	/// </summary>
	public void FixedUpdate () {
		float dt = Time.deltaTime;
		if (dt <= 0 || controller == null || !controller.enabled) {
			return;
		}
		
		Vector3 velocity = movement.velocity;
		
		velocity = ApplyInputVelocityChange(velocity, dt);
		velocity = ApplyGravityAndJumping(velocity, dt);
		
		Vector3 lastPosition = tr.position;
		Vector3 offset = velocity * dt;
		
		// While grounded, push down by at least the step offset so the character follows
		// slopes and stairs downwards instead of flying off them.
		float pushDown = 0;
		if (grounded && !ladderClimbing) {
			pushDown = Mathf.Max(controller.stepOffset, new Vector3(offset.x, 0, offset.z).magnitude);
			offset -= pushDown * Vector3.up;
		}
		
		groundNormal = Vector3.zero;
		movement.collisionFlags = controller.Move(offset);
		if (groundNormal == Vector3.zero && (movement.collisionFlags & CollisionFlags.Below) != 0) {
			groundNormal = Vector3.up;
		}
		
		// The velocity the character really had. Horizontally it keeps the wished velocity
		// but loses what a wall took away; vertically a push-down or a fall keeps the
		// intended value, and a ceiling ends the rise.
		Vector3 realVelocity = (tr.position - lastPosition) / dt;
		Vector3 wishedH = new Vector3(velocity.x, 0, velocity.z);
		Vector3 realH = new Vector3(realVelocity.x, 0, realVelocity.z);
		Vector3 keptH = Vector3.zero;
		if (wishedH != Vector3.zero) {
			keptH = wishedH * Mathf.Clamp01(Vector3.Dot(realH, wishedH) / wishedH.sqrMagnitude);
		}
		float keptY = realVelocity.y;
		if (keptY < velocity.y - 0.001f) {
			if (keptY < 0) {
				keptY = velocity.y;
			}
			else {
				jumping.holdingJumpButton = false;
			}
		}
		movement.velocity = keptH + keptY * Vector3.up;
		
		bool onGround = groundNormal.y > 0.01f;
		if (grounded && !onGround) {
			// Left the ground: walked off an edge or jumped.
			grounded = false;
			if (pushDown > 0) {
				// The push-down found no ground: take it back, the fall starts from here.
				tr.position += pushDown * Vector3.up;
			}
		}
		else if (!grounded && onGround && movement.velocity.y <= 0.001f) {
			grounded = true;
			jumping.jumping = false;
			if (movement.velocity.y < 0) {
				movement.velocity = new Vector3(movement.velocity.x, 0, movement.velocity.z);
			}
		}
	}
	
	private Vector3 ApplyInputVelocityChange (Vector3 velocity, float dt) {
		if (ladderClimbing) {
			// Climbing: the wish, vertical part included, is the velocity; no gravity.
			Vector3 climb = canControl ? inputMoveDirection * movement.maxForwardSpeed : Vector3.zero;
			return Vector3.MoveTowards(velocity, climb, movement.maxGroundAcceleration * dt);
		}
		
		Vector3 desiredVelocity;
		if (grounded && TooSteep() && sliding.enabled) {
			// Slide down the slope; the input only steers a little.
			Vector3 downhill = new Vector3(groundNormal.x, 0, groundNormal.z).normalized;
			Vector3 input = canControl ? inputMoveDirection : Vector3.zero;
			Vector3 inputAlong = Vector3.Project(input, downhill);
			desiredVelocity = downhill + inputAlong * sliding.speedControl + (input - inputAlong) * sliding.sidewaysControl;
			desiredVelocity *= sliding.slidingSpeed;
		}
		else {
			desiredVelocity = canControl ? DesiredHorizontalVelocity() : Vector3.zero;
		}
		
		if (grounded && groundNormal != Vector3.zero) {
			// Follow the ground plane with the same speed.
			desiredVelocity = AlongGround(desiredVelocity);
		}
		else {
			velocity.y = 0;
		}
		
		float maxChange = (grounded ? movement.maxGroundAcceleration : movement.maxAirAcceleration) * dt;
		Vector3 change = desiredVelocity - velocity;
		if (change.sqrMagnitude > maxChange * maxChange) {
			change = change.normalized * maxChange;
		}
		
		// Speed along the ground may change freely; in the air only the horizontal part
		// changes here, the vertical one is gravity's.
		if (grounded) {
			velocity += change;
		}
		else {
			velocity += new Vector3(change.x, 0, change.z);
		}
		
		if (grounded) {
			// Gravity is added afterwards; a grounded character never keeps an upward speed.
			velocity.y = Mathf.Min(velocity.y, 0);
		}
		return velocity;
	}
	
	private Vector3 ApplyGravityAndJumping (Vector3 velocity, float dt) {
		if (!inputJump || !canControl) {
			jumping.holdingJumpButton = false;
		}
		
		if (ladderClimbing) {
			jumping.jumping = false;
			return velocity;
		}
		
		if (grounded) {
			velocity.y = Mathf.Min(0, velocity.y) - movement.gravity * dt;
		}
		else {
			velocity.y = movement.velocity.y - movement.gravity * dt;
			
			// Holding the button keeps the rise going for extraHeight more units: gravity is
			// cancelled for the time the take-off speed needs to cover them.
			if (jumping.jumping && jumping.holdingJumpButton) {
				float jumpSpeed = JumpVerticalSpeed(jumping.baseHeight);
				if (jumpSpeed > 0 && Time.time < jumping.lastStartTime + jumping.extraHeight / jumpSpeed) {
					velocity += jumping.jumpDir * movement.gravity * dt;
				}
			}
			velocity.y = Mathf.Max(velocity.y, -movement.maxFallSpeed);
		}
		
		if (grounded) {
			if (jumping.enabled && canControl && Time.time - jumping.lastButtonDownTime < jumpRequestTime) {
				grounded = false;
				jumping.jumping = true;
				jumping.lastStartTime = Time.time;
				jumping.lastButtonDownTime = -100;
				jumping.holdingJumpButton = inputJump;
				
				float perp = TooSteep() ? jumping.steepPerpAmount : jumping.perpAmount;
				Vector3 normal = groundNormal != Vector3.zero ? groundNormal : Vector3.up;
				jumping.jumpDir = Vector3.Slerp(Vector3.up, normal, perp);
				
				velocity.y = 0;
				velocity += jumping.jumpDir * JumpVerticalSpeed(jumping.baseHeight);
			}
			else {
				jumping.holdingJumpButton = false;
			}
		}
		return velocity;
	}
	
	/// <summary>
	/// The velocity the input asks for: its direction in the character's own space, its length
	/// times the max speed in that direction (an ellipse of forward or backwards by sideways).
	/// </summary>
	private Vector3 DesiredHorizontalVelocity () {
		Vector3 local = tr.InverseTransformDirection(inputMoveDirection);
		local.y = 0;
		if (local == Vector3.zero) {
			return Vector3.zero;
		}
		return tr.TransformDirection(local * MaxSpeedInDirection(local));
	}
	
	private float MaxSpeedInDirection (Vector3 localDirection) {
		Vector3 dir = localDirection.normalized;
		float side = Mathf.Max(movement.maxSidewaysSpeed, 0.0001f);
		float front = Mathf.Max(dir.z > 0 ? movement.maxForwardSpeed : movement.maxBackwardsSpeed, 0.0001f);
		float x = dir.x / side;
		float z = dir.z / front;
		return 1.0f / Mathf.Sqrt(x * x + z * z);
	}
	
	private Vector3 AlongGround (Vector3 horizontal) {
		Vector3 side = Vector3.Cross(Vector3.up, horizontal);
		Vector3 along = Vector3.Cross(side, groundNormal);
		if (along == Vector3.zero) {
			return horizontal;
		}
		return along.normalized * horizontal.magnitude;
	}
	
	private float JumpVerticalSpeed (float targetJumpHeight) {
		// The speed that reaches the height under this gravity: v = sqrt(2 g h).
		return Mathf.Sqrt(2 * Mathf.Max(targetJumpHeight, 0) * movement.gravity);
	}
	
	private bool TooSteep () {
		return groundNormal != Vector3.zero && groundNormal.y <= Mathf.Cos(controller.slopeLimit * Mathf.Deg2Rad);
	}
	
	/// <summary>
	/// Sliding down a slope steeper than the controller's slope limit.
	/// </summary>
	public bool IsSliding () {
		return grounded && sliding.enabled && TooSteep();
	}
	
	public void OnControllerColliderHit (ControllerColliderHit hit) {
		// The flattest surface met while moving down is the ground.
		if (hit.normal.y > 0 && hit.normal.y > groundNormal.y && hit.moveDirection.y < 0) {
			groundNormal = hit.normal;
		}
	}
}

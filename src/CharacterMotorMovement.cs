using System;
using UnityEngine;

/// <summary>
/// Speed, acceleration and gravity settings of a CharacterMotor, edited in the inspector as a nested
/// block. The NonSerialized fields below are the motor's runtime state.
/// </summary>
[Serializable]
public class CharacterMotorMovement {
	// The maximum horizontal speed when moving forwards, sideways and backwards.
	// Callers change them at runtime (AI walk and run speeds, unarmed player speeds).
	public float maxForwardSpeed = 6.0f;
	public float maxSidewaysSpeed = 5.0f;
	public float maxBackwardsSpeed = 4.0f;
	
	// How fast the velocity may change on the ground and in the air (units per second squared).
	// The ratio air/ground also scales how fast the AI and the player can turn while airborne.
	public float maxGroundAcceleration = 30.0f;
	public float maxAirAcceleration = 20.0f;

	// Gravity for the character, and the highest speed it may reach when falling.
	public float gravity = 10.0f;
	public float maxFallSpeed = 20.0f;
	
	/// <summary>
	/// Runtime state, never saved: the flags of the last move and the velocity the character
	/// really had in it.
	/// </summary>
	[NonSerialized]
	public CollisionFlags collisionFlags;

	[NonSerialized]
	public Vector3 velocity;
}

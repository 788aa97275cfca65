using System;
using UnityEngine;

/// <summary>
/// Serializable so these settings appear as a nested block in the owning component's inspector.
/// </summary>
[Serializable]
public class CharacterMotorJumping {
	// Can the character jump?
	public bool enabled = true;

	// How high do we jump when pressing jump and letting go immediately
	public float baseHeight = 1.0f;
	
	// We add extraHeight units (meters) on top when holding the button down longer while jumping
	public float extraHeight = 4.1f;
	
	// How much does the character jump out perpendicular to the surface on walkable surfaces?
	// 0 means a fully vertical jump and 1 means fully perpendicular.
	public float perpAmount = 0.0f;
	
	// How much does the character jump out perpendicular to the surface on too steep surfaces?
	// 0 means a fully vertical jump and 1 means fully perpendicular.
	public float steepPerpAmount = 0.0f;
	
	// For the next variables, NonSerialized tells Unity to not serialize the variable or show it in the inspector view.
	// Very handy for organization!
	
	// Are we jumping? (Initiated with jump button and not grounded yet)
	[NonSerialized]
	public bool jumping = false;
	
	[NonSerialized]
	public bool holdingJumpButton = false;

	// the time we jumped at (Used to determine for how long to apply extra jump power after jumping.)
	[NonSerialized]
	public float lastStartTime = 0.0f;
	
	/// <summary>
	/// Starts far below any Time.time value, so no button press counts as recent before the first
	/// real one.
	/// </summary>
	[NonSerialized] 
	public float lastButtonDownTime = -100;
	
	[NonSerialized] 
	public Vector3 jumpDir = Vector3.up;
}

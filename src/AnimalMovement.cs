/*
 * Speed and rotation tuning for animal movement, with defaults set in the constructor; every field
 * is serialized, so Inspector values replace them.
 */
using UnityEngine;
[System.Serializable]
public class AnimalMovement 
{
	public float maxRotationSpeed;
	public float minMovementSpeed;
	public float walkSpeed;
	public float runSpeed;
	public float waterMultiplier;
	
	public float depthToReduceSpeed;

	public AnimalMovement()
	{
		maxRotationSpeed=540;
		minMovementSpeed=0.1f;
		walkSpeed=2.5f;
		runSpeed=5;	
		waterMultiplier=0.6f;
		depthToReduceSpeed=0.6f;
	}
}

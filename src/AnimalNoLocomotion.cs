/*
 * Standing, walk and run clips, foot transforms, a swap flag and a speed multiplier defaulting to
 * 1; footstepTimer is unserialized runtime state.
 */
using UnityEngine;
[System.Serializable]
public class AnimalNoLocomotion {
	
	public bool hasNoLocomotion;
	public AnimationClip standingAnim;
	public AnimationClip walkAnim, runAnim;
	public float speedMultiplier;
	public Transform leftFoot;
	public Transform rightFoot;
	public bool swapFoot;
	[System.NonSerialized]
	public float footstepTimer;
	
	public AnimalNoLocomotion()
	{
		speedMultiplier=1;	
	}
}

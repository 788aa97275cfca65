using UnityEngine;
/// <summary>
/// Animations of an AI character for one weapon (one element per weapon index): upper-body
/// aiming, shooting and reloading clips, the walk state cross-faded while it moves, and the
/// clips used instead of the locomotion system when it has none.
/// </summary>
[System.Serializable]
public class AIAnims {
	
	public AnimationClip aimingAnim;
	public AnimationClip shootAnim;
	public AnimationClip reloadAnim;
	
	/// <summary>
	/// Name of the walk state made by the LegAnimator.
	/// </summary>
	public string locomotionAnim = "locomotion";
	
	public AnimationClip noLocomotionStand;
	public AnimationClip noLocomotionWalk;
	public AnimationClip noLocomotionRun;
}

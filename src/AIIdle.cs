using UnityEngine;
/// <summary>
/// Idle settings of an AI character: clips played after it stands still for idleTimeThreshold
/// seconds, optionally on an upper-body layer from idleAnimSpine, with a sound per clip.
/// </summary>
[System.Serializable]
public class AIIdle {
	
	public AnimationClip[] idleAnimations;
	public Transform idleAnimSpine;
	public AudioClip[] idleSounds;
	
	public float idleTimeThreshold;
	
	/// <summary>
	/// Runtime state below is not serialized, so each load starts from defaults.
	/// </summary>
	[System.NonSerialized]
	public bool doWaiting;
	[System.NonSerialized]
	public float idleTimer;
	[System.NonSerialized]
	public float idleLengthTimer;
	
	[System.NonSerialized]
	public AnimationClip waitingAnimation;

	public AIIdle()
	{
		idleTimeThreshold=5;
	}
}

/*
 * Idle settings: clips, a spine transform, sounds and an idle time threshold that defaults to 5,
 * plus unserialized timers and the current waiting clip.
 */
using UnityEngine;
[System.Serializable]
public class AnimalIdle {
	
	public AnimationClip[] idleAnim;
	public Transform idleAnimSpine;
	public AudioClip[] idleSounds;
	
	public float idleTimeThreshold;
	
	[System.NonSerialized]
	public bool doWaiting;
	[System.NonSerialized]
	public float idleTimer;
	[System.NonSerialized]
	public float idleLengthTimer;
	
		
	[System.NonSerialized]
	public AnimationClip waitingAnimation;

	public AnimalIdle()
	{
		idleTimeThreshold=5;
	}
}

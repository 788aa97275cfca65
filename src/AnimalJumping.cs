/*
 * Jump and fall settings: clips, start time, landing sound, a fall time threshold of 0.4 and
 * falling damage on by default, with injuredHeight 5 below deadHeight 10; unserialized fields hold
 * per-jump runtime state.
 */
using UnityEngine;
[System.Serializable]
public class AnimalJumping {
	
	
	public AnimationClip[] jumpAnim;
	public float jumpTimeStart;
	public AudioClip landingSound;


	public float fallTimeThreshold;
	public bool fallingDamage;
	public float injuredHeight;
	public float deadHeight;

	[System.NonSerialized]
	public bool doJumping;
	[System.NonSerialized]
	public bool jump;

	[System.NonSerialized]
	public float fallingTimer;
	[System.NonSerialized]
	public float startingHeight;

	[System.NonSerialized]
	public AnimationClip jumpingAnimation;
	
	public AnimalJumping()
	{
		fallTimeThreshold=0.4f;
		fallingDamage=true;
		injuredHeight=5;
		deadHeight=10;
	} 
}

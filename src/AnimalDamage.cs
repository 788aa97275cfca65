/*
 * Holds directional impact and death clip sets for an animal, with light and heavy impacts kept
 * apart, plus impact settings; noRepeat and damageAnimation are unserialized runtime state that
 * the Inspector never shows.
 */
using UnityEngine;
[System.Serializable]
public class AnimalDamage 
{
	public AnimationClip[] impactFront;
	public AnimationClip[] impactBack;
	public AnimationClip[] impactLeft;
	public AnimationClip[] impactRight;
	public AnimationClip[] impactHeavyFront;
	public AnimationClip[] impactHeavyBack;
	public AnimationClip[] impactHeavyLeft;
	public AnimationClip[] impactHeavyRight;
	public bool stopOnImpact;
	public float impactForce;

	public AnimationClip[] deathFront;
	public AnimationClip[] deathBack;
	public AnimationClip[] deathLeft;
	public AnimationClip[] deathRight;

	[System.NonSerialized]
	public bool noRepeat;
	[System.NonSerialized]
	public AnimationClip damageAnimation;
	
	public AnimalDamage()
	{
		stopOnImpact=true;
		impactForce=0.02f;
	}
}

/*
 * Picks a random clip and pitch each time the object is enabled, and plays at once if playAudio is
 * set. PlayAudio draws a new clip and pitch and then plays.
 */
using UnityEngine;

[AddComponentMenu ("Shooter Engine/Audio/Random Sound")]
[RequireComponent (typeof (AudioSource))]

[System.Serializable]
public class RandomSound : MonoBehaviour
{
	public AudioClip[] sounds= new AudioClip[1];
	public float pitchMin=0.9f;
	public float pitchMax=1.1f;
	public bool playAudio=false;
	
	private AudioSource au;

	public void OnEnable ()
	{
		au=GetComponent(typeof(AudioSource)) as AudioSource;
		au.pitch=Random.Range(pitchMin,pitchMax);
		// The int overload of Random.Range excludes its maximum, so the index runs from 0 to
		// Length-1.
		au.clip=sounds[Random.Range(0,sounds.Length)];
		if(playAudio) PlayAudio();
	}

	public void PlayAudio ()
	{
		au.pitch=Random.Range(pitchMin,pitchMax);
		au.clip=sounds[Random.Range(0,sounds.Length)];
		au.Play();
	}
}

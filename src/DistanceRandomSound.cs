/*
 * Plays a clip with random pitch chosen from paired near and far lists. Every frame it swaps
 * between the two clips of the pair by comparing the camera's distance with distanceThreshold.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]

[AddComponentMenu ("Shooter Engine/Audio/Distance Random Sound")]
[System.Serializable]
public class DistanceRandomSound : MonoBehaviour
{
	public AudioClip[] nearSounds= new AudioClip[1];
	public AudioClip[] farSounds=  new AudioClip[1];
	public float distanceThreshold=50.0f;
	public float pitchMin=0.9f;
	public float pitchMax=1.1f;
	public bool playAudio=false;
	
	private Transform t;
	private AudioSource au;
	private int clipIndex;

	public void OnEnable ()
	{
		t=transform;
		au=GetComponent(typeof(AudioSource)) as AudioSource;
		if(playAudio) PlayAudio();
	}

	public void PlayAudio ()
	{
		au.pitch=Random.Range(pitchMin,pitchMax);
		// One index serves both lists and is drawn below the shorter length, so the same index
		// applies whichever list is active. With 3 near and 2 far sounds, only indices 0 and 1
		// occur.
		clipIndex=Random.Range(0,Mathf.Min(nearSounds.Length,farSounds.Length));
		if(LevelStatus.currCamera!=null)
		{
			if(Vector3.Distance(LevelStatus.currCamera.position,t.position) < distanceThreshold)
			{
				au.clip=nearSounds[clipIndex];
			}
			else 
			{
				au.clip=farSounds[clipIndex];
			}
		}
		au.Play();
	}
	
	public void Update ()
	{
		if(LevelStatus.currCamera!=null)
		{
			if(Vector3.Distance(LevelStatus.currCamera.position,t.position) < distanceThreshold)
			{
				au.clip=nearSounds[clipIndex];
			}
			else
			{
				au.clip=farSounds[clipIndex];
			}
		}
	}
}

/*
 * Records the AudioSource's volume and distance range in Awake. Whenever its maxDistance later
 * drops below the recorded value, it replaces the source with a new one restored to those
 * settings, plays it and logs how many times it has done so.
 */
using UnityEngine;

[AddComponentMenu ("Shooter Engine/Audio/Forced AudioSource Restart")]

[System.Serializable]
public class ForcedAudioSourceRestart : MonoBehaviour
{
	private AudioSource au;
	private float vol;
	private float minDistance;
	private float maxDistance;
	private int counter=0;
	
	public void Awake ()
	{
		au=GetComponent(typeof(AudioSource)) as AudioSource;
		vol=au.volume;
		minDistance=au.minDistance;
		maxDistance=au.maxDistance;
	}
	
	public void Update ()
	{
		if(au.maxDistance < maxDistance)
		{
			Destroy(GetComponent(typeof(AudioSource)));
			AudioSource old=au;
			au=gameObject.AddComponent<AudioSource>();
			au.clip=old.clip;
			au.loop=old.loop;
			au.volume=vol;
			au.minDistance=minDistance;
			au.maxDistance=maxDistance;
			au.Play();
			counter++;
			Debug.LogWarning("Audio replaced on " + gameObject.name + " " + counter + " times");
		}
	}
}

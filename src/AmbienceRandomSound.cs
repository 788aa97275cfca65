/*
 * Plays a random clip from clips on the attached AudioSource, after fromStartDelay, whenever the
 * sky system's time lies inside the timeFrom to timeTo window, and waits a random gap between
 * clips. When muteBackMusic is set, the BackgroundMusic found in Awake is paused for the length of
 * each clip and resumed afterwards.
 */
using UnityEngine;
using System.Collections;

[RequireComponent (typeof (AudioSource))]

[AddComponentMenu ("Shooter Engine/Audio/Ambience Random Sound")]

[System.Serializable]
public class AmbienceRandomSound : MonoBehaviour
{
	public AudioClip[] clips= new AudioClip[1];
	public float fromStartDelay=0f;
	public float timeFrom=0f;
	public float timeTo=1f;
	public float nextClipDelayMin=0f;
	public float nextClipDelayMax=0f;
	public bool muteBackMusic=false;
	
	private AudioSource au;
	private BackgroundMusic backMusic;

	public void Awake ()
	{
		au=GetComponent(typeof(AudioSource)) as AudioSource;
		au.loop=false;
		au.playOnAwake=false;
		if(muteBackMusic) backMusic=FindObjectOfType(typeof(BackgroundMusic)) as BackgroundMusic;
	}
	
	public void OnEnable ()
	{
		au.pitch=1;
		StartCoroutine(PlayAudio());
	}
	
	public IEnumerator PlayAudio ()
	{
		var len = clips.Length;
		yield return new WaitForSeconds(fromStartDelay);
		while(true)
		{
			// The window may wrap: with timeFrom 0.9 and timeTo 0.1, times 0.95 and 0.05 both pass
			// and 0.5 does not. Outside the window the loop checks again on the next frame.
			if((timeFrom < timeTo && LevelStatus.skySystem.time > timeFrom && LevelStatus.skySystem.time < timeTo) || (timeFrom >= timeTo && (LevelStatus.skySystem.time > timeFrom || LevelStatus.skySystem.time < timeTo)))
			{
				if(backMusic) backMusic.pause=true;
				au.clip=clips[Random.Range(0,len)];
				au.Play();
				if(backMusic)
				{
					yield return new WaitForSeconds(au.clip.length);
					backMusic.pause=false;
					if(nextClipDelayMin != 0 || nextClipDelayMax != 0) yield return new WaitForSeconds(Random.Range(nextClipDelayMin,nextClipDelayMax));
				}
				else yield return new WaitForSeconds(au.clip.length + Random.Range(nextClipDelayMin,nextClipDelayMax));
			}
			else yield return null;
		}
	}
}

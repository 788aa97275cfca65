/*
 * Plays impact clips on collisions whose relative speed is over 2: weak clips for objects tagged
 * SmallThing and normal ones for others. It loops a move clip while the contact speed stays above
 * 0.15. When contact slows or ends the loop is paused, and StopSound stops it fully if it is still
 * paused after 10 seconds; the stop flag allows only one such timer at a time.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Shooter Engine/Audio/On Collision Triggered Sound")]
[RequireComponent (typeof (AudioSource))]
[RequireComponent(typeof(Rigidbody))]

[System.Serializable]
public class OnCollisionSound : MonoBehaviour
{
	public AudioClip[] weakHitSound;
	public AudioClip[] hitSound;
	public AudioClip[] moveSound;
	private AudioSource au;
	private bool stop;
	private float vol;

	public void OnEnable ()
	{
		au=GetComponent(typeof(AudioSource)) as AudioSource;
		au.loop=true;
		au.playOnAwake=false;
		vol=au.volume;
	}
	
	public void OnCollisionEnter (Collision collision)
	{
		if(weakHitSound.Length==0 && hitSound.Length==0) return;
		if(collision.transform.tag=="SmallThing" && collision.relativeVelocity.magnitude > 2)
		{
			// The hit volume depends on whether the move loop has changed the source volume. While
			// it still equals vol, the scale is 0.5 for weak hits and 1 for strong ones. After
			// that it is vol for weak hits and vol/0.5, that is 2×vol, for strong ones.
			if(weakHitSound.Length>0) au.PlayOneShot(weakHitSound[Random.Range(0,weakHitSound.Length)],au.volume != vol ? vol : 0.5f);
		}
		else if(collision.transform.tag!="SmallThing" && collision.relativeVelocity.magnitude > 2 && hitSound.Length>0) au.PlayOneShot(hitSound[Random.Range(0,hitSound.Length)],au.volume != vol ? vol/0.5f : 1);
	}
	
	public void OnCollisionStay (Collision collision)
	{
		if(moveSound.Length==0) return;
		if(!au.isPlaying && collision.relativeVelocity.magnitude > 0.15f)
		{
			au.clip=moveSound[Random.Range(0,moveSound.Length)];
			au.volume=vol*0.5f;
			au.Play();
		}
		else if(au.isPlaying && collision.relativeVelocity.magnitude <= 0.15f)
		{
			au.Pause();
			if(!stop) StartCoroutine(StopSound());
		}
	}
	
	public void OnCollisionExit ()
	{
		if(moveSound.Length==0) return;
		au.Pause();
		if(!stop) StartCoroutine(StopSound());
	}
	
	public IEnumerator StopSound ()
	{
		stop=true;
		yield return new WaitForSeconds(10);
		if(!au.isPlaying)
		{
			au.Stop();
		}
		stop=false;
	}
}

/*
 * Plays impact and move sounds on trigger contacts, using the speed of this object's own Rigidbody
 * instead of a relative velocity. Hits above speed 2 play a weak clip for SmallThing colliders and
 * a normal clip for others. The looping move clip pauses when the speed drops to 0.15 or the
 * trigger is left, and a 10 second StopSound timer then stops it if it is still paused.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Shooter Engine/Audio/On Trigger Collision Sound")]
[RequireComponent (typeof (AudioSource))]
[RequireComponent(typeof(Rigidbody))]

[System.Serializable]
public class OnTriggerSound : MonoBehaviour
{
	public AudioClip[] weakHitSound;
	public AudioClip[] hitSound;
	public AudioClip[] moveSound;
	private Rigidbody rb;
	private AudioSource au;
	private bool collision;
	private bool stop;
	private float vol;

	public void OnEnable ()
	{
		rb=GetComponent(typeof(Rigidbody)) as Rigidbody;
		au=GetComponent(typeof(AudioSource)) as AudioSource;
		au.loop=true;
		au.playOnAwake=false;
		vol=au.volume;
	}
	
	public void OnTriggerEnter ( Collider col )
	{
		if(weakHitSound.Length==0 && hitSound.Length==0) return;
		if(col.gameObject.tag=="SmallThing" && rb.velocity.magnitude > 2)
		{
			if(weakHitSound.Length>0) au.PlayOneShot(weakHitSound[Random.Range(0,weakHitSound.Length)],au.volume != vol ? vol : 0.5f);
		}
		else if(col.gameObject.tag!="SmallThing" && rb.velocity.magnitude > 2 && hitSound.Length>0) au.PlayOneShot(hitSound[Random.Range(0,hitSound.Length)],au.volume != vol ? vol/0.5f : 1);
	}
	
	public void OnTriggerStay ()
	{
		if(moveSound.Length==0) return;
		// OnCollisionStay sets collision and OnCollisionExit clears it. So the move loop starts
		// only while this object also touches a solid collider, but pausing needs no such contact.
		if(collision && !au.isPlaying && rb.velocity.magnitude > 0.15f)
		{
			au.clip=moveSound[Random.Range(0,moveSound.Length)];
			au.volume=vol*0.5f;
			au.Play();
		}
		else if(au.isPlaying && rb.velocity.magnitude <= 0.15f)
		{
			au.Pause();
			if(!stop) StartCoroutine(StopSound());
		}
	}
	
	public void OnTriggerExit ()
	{
		if(moveSound.Length==0) return;
		au.Pause();
		if(!stop) StartCoroutine(StopSound());
	}
	
	public void OnCollisionStay ()
	{
		collision=true;
	}
	
	public void OnCollisionExit ()
	{
		collision=false;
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

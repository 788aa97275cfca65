/*
 * Deals melee damage through a trigger collider. It strikes once on entering when continuous is
 * off, or repeatedly while staying when continuous is on, and a timer gates both. Strike filters
 * by speed, by who is attacking and by layer. It then sends ApplyDamage upwards, plays a sound,
 * pushes the body and sets the next allowed time.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapon/Strike")]
public class MeleeStrike : MonoBehaviour {
	
public bool isCharacter=true;

public AudioClip[] sounds;

public float damage=10;

public float force=5;

public bool continuous;

public float strikeInterval=1;

public bool considerSpeed;

public float minSpeed=0.5f;

public LayerMask damageLayers;

Rigidbody rb;

AudioSource au;

Player player;

AnimalAI animalAI;

float strikeTimer=-1;

public virtual void Awake (){
	rb=GetComponent<Rigidbody>();
	if(GetComponent<AudioSource>()){
		au=GetComponent<AudioSource>();
		au.loop=false;
		au.playOnAwake=false;
	}
	player=transform.root.GetComponent<Player>();
	animalAI=transform.root.GetComponent<AnimalAI>();
}

public virtual void OnTriggerEnter ( Collider coll  ){
	if(!continuous && Time.time>strikeTimer){
		Strike (coll);
	}
}

public virtual void OnTriggerStay ( Collider coll  ){
	if(continuous && Time.time>strikeTimer){
		Strike (coll);
	}
}

public virtual void Strike ( Collider col  ){
	if(considerSpeed && rb!=null && rb.velocity.magnitude<minSpeed){
		return;
	}
	
	// With isCharacter set, only another root object counts, and only while the owning player
	// fires (Fire1 with no touches, or its animator's shoot flag) or its AnimalAI attacks. With
	// isCharacter off, every contact passes.
	if(col.transform.root != transform.root && isCharacter ? ( player!=null && ( Input.touchCount==0 && Input.GetButton("Fire1") || ( player.fpsAnim!=null ? player.fpsAnim.shoot : player.tpsAnim.shoot ) ) || animalAI!=null && animalAI.attack ) : !isCharacter ){
		int layerBit=1 << col.gameObject.layer;
		if((layerBit & damageLayers.value) != 0){
			Vector3 hitForward=transform.forward;
			col.transform.SendMessageUpwards("ApplyDamage",new DamageInfo(damage, hitForward, DamageType.Strike ,false),SendMessageOptions.DontRequireReceiver);
	        if(au && sounds.Length!=0){
				au.clip=sounds[Random.Range(0,sounds.Length)];
				au.Play();
			}
		    if(col.attachedRigidbody){
		    	col.attachedRigidbody.AddForce(hitForward*force,ForceMode.Impulse);
		    }
		    // Spreads the wait to 0.75–1.25 times strikeInterval, so an interval of 1 gives 0.75
		    // to 1.25 seconds.
		    strikeTimer=Time.time+Random.Range(0.75f,1.25f)*strikeInterval;
		}
	}
}
}

/*
 * Moves a projectile and finds what it hit by raycasting across the segment it covered since the
 * last step. This keeps a fast bullet from skipping past thin colliders. Without a Rigidbody, it
 * moves its own position in Update; with one, FixedUpdate checks how far the physics body moved. A
 * hit chooses effects, holes and sounds by the surface tag, and glass and water can be passed
 * through while metal can ricochet. Every hit also sends ApplyDamage upwards. OnEnable resets the
 * per-shot state on each enable, and timed calls stop the trail and end the bullet.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Weapon/Universal Bullet")]
public class UniversalBullet : MonoBehaviour {

public float speed=500;

public float life=3;

public float emitTime=3;

public bool applyForceAndDamage=true;

public float impactForce=10;

public float damage=20;

public bool ricochets=true;

public bool shootThroughGlass=true;

public bool explodeOnGlass;

/// <summary>
/// Compared with &lt;=, so the default 6 lets up to seven glass or water surfaces be passed.
/// </summary>
public int glassWalls=6;

public LayerMask bulletLayerMask = -1;

public GameObject explosion;

public GameObject[] bulletThingImpact;

public GameObject[] bulletThingHole;

public AudioClip[] bulletThingSound;

public GameObject[] bulletDirtImpact;

public GameObject[] bulletDirtHole;

public AudioClip[] bulletDirtSound;

public GameObject[] bulletConcreteImpact;

public GameObject[] bulletConcreteHole;

public AudioClip[] bulletConcreteSound;

public GameObject[] bulletMetalImpact;

public GameObject[] bulletMetalHole;

public AudioClip[] bulletMetalSound;

public GameObject[] bulletWoodImpact;

public GameObject[] bulletWoodHole;

public AudioClip[] bulletWoodSound;

public GameObject[] bulletGlassImpact;

public GameObject[] bulletGlassHole;

public AudioClip[] bulletGlassSound;

public GameObject[] bulletWaterImpact;

public AudioClip[] bulletWaterSound;

public GameObject[] bulletFleshImpact;

public GameObject[] bulletFleshSplat;

public AudioClip[] bulletFleshSound;

public float audioMinDistance=1;

public float audioVolume=1;

public float pitchMin=0.9f;

public float pitchMax=1.1f;

/// <summary>
/// Fraction of the smallest collider extent held back when a rigidbody bullet is placed at a hit;
/// 0.1 keeps it at 90% of that extent.
/// </summary>
public float skinWidth=0.1f;

public bool detachChildren;

Transform t;

Rigidbody rb;

ParticleEmitter emitter;

Vector3 velocity;
Vector3 newPos;
Vector3 oldPos;
bool hasHit;

int ricoshetCounter;
int glassCounter;

/// <summary>
/// These keep the damage from the first enable, so halving on a ricochet does not carry into the
/// next enable.
/// </summary>
bool damageStored;
float startDamage;

/// <summary>
/// Set only when a Rigidbody exists; sqrMinimumExtent is the squared travel a rigidbody bullet
/// needs before it raycasts.
/// </summary>
float minimumExtent;
float partialExtent;
float sqrMinimumExtent;

public virtual void OnEnable (){
	emitter=GetComponentInChildren<ParticleEmitter>();
	t=transform;
	rb=GetComponent<Rigidbody>();
	newPos=t.position;
	oldPos=rb!=null?rb.position:newPos;
	velocity=speed*t.forward;
	hasHit=false;
	if(!damageStored){
		startDamage=damage;
		damageStored=true;
	}
	else{
		damage=startDamage;
	}
	ricoshetCounter=0;
	glassCounter=0;
	if(rb!=null){
		Collider thisCollider=GetComponent<Collider>();
		// Takes the smallest half-size of the collider's bounds. Extents of 0.05, 0.05 and 0.2
		// give 0.05, a partialExtent of 0.045 at skinWidth 0.1, and a squared threshold of 0.0025.
		minimumExtent=Mathf.Min(Mathf.Min(thisCollider.bounds.extents.x,thisCollider.bounds.extents.y),thisCollider.bounds.extents.z);
		partialExtent=minimumExtent*(1.0f-skinWidth);
		sqrMinimumExtent=minimumExtent*minimumExtent;
	}
	// StopEmit ends the particle trail after emitTime, and Kill ends the bullet after life
	// seconds; OnDisable cancels both.
	Invoke("StopEmit",emitTime);
	Invoke("Kill",life);
}

public virtual void OnDisable (){
	CancelInvoke();
}

public virtual void Update (){
	if(rb==null){
		BulletUpdate();
	}
}

/// <summary>
/// A rigidbody bullet is stepped in FixedUpdate to follow physics movement, while a raycast-only
/// bullet steps per frame in Update.
/// </summary>
public virtual void FixedUpdate (){
	if(rb!=null){
		BulletUpdate();
	}		
}

public virtual void BulletUpdate (){
	bool ai=true;
	if(hasHit)
		return;
	Vector3 moveDirection=new Vector3(0,0,0);
	float moveDistance=0;
	if(rb==null){
		// At speed 500 and a 0.02 second frame, the bullet advances 10 units, and that segment
		// from oldPos to newPos is what gets tested.
		newPos+=velocity*Time.deltaTime;
		moveDirection=newPos-oldPos;
		moveDistance=moveDirection.magnitude;
	}
	// A rigidbody bullet raycasts only after moving farther than its smallest extent. Otherwise
	// the step goes unchecked, though oldPos still moves up below.
	if(rb==null&&moveDistance>0 || rb!=null&&(oldPos-rb.position).sqrMagnitude>sqrMinimumExtent){
		if(rb!=null){
			moveDirection=rb.position-oldPos;
			moveDistance=moveDirection.magnitude;
		}
		RaycastHit hit = new RaycastHit();
		if(Physics.Raycast(oldPos,moveDirection,out hit,moveDistance,bulletLayerMask.value)){
			Quaternion hitRotation=Quaternion.FromToRotation(Vector3.up, hit.normal);			
			// Effects align their up axis with the surface normal, and an explosion appears half a
			// unit off the surface.
			Vector3 explosionPosition=hit.point+(hit.normal*0.5f);	
			if(hit.transform.tag=="Glass" || hit.transform.tag=="Water"){		
				if(hit.transform.tag=="Glass"){
					if(bulletGlassImpact.Length!=0){
						Spawner.Spawn(bulletGlassImpact[Random.Range(0,bulletGlassImpact.Length)],hit.point,hitRotation);
					}
					if(bulletGlassHole.Length!=0){
						GameObject glassHoleClone=Spawner.Spawn(bulletGlassHole[Random.Range(0,bulletGlassHole.Length)],hit.point,hitRotation);
						glassHoleClone.transform.parent=hit.transform;
					}
					if(bulletGlassSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletGlassSound[Random.Range(0,bulletGlassSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}
				else{
					if(bulletWaterImpact.Length!=0){
						Spawner.Spawn(bulletWaterImpact[Random.Range(0,bulletWaterImpact.Length)],hit.point,hitRotation);
					}
					if(bulletWaterSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletWaterSound[Random.Range(0,bulletWaterSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}			
				// Water never meets the explode-on-glass case. Glass explodes instead of passing
				// only when both explodeOnGlass and an explosion prefab are set.
				if(shootThroughGlass && glassCounter<=glassWalls && !(explodeOnGlass && explosion && hit.transform.tag=="Glass")){
					if(rb!=null){
						// Places the bullet just beyond the surface along its path, so the next
						// raycast starts past it and does not hit it again.
						rb.position=hit.point+moveDirection/moveDistance*partialExtent;
					}
					else{
						newPos=hit.point+moveDirection/moveDistance*0.1f;
					}
					glassCounter++;
				}
				else{
					if(rb!=null){
						// Stops the bullet short of the surface by partialExtent, on the side it
						// came from.
						rb.position=hit.point-moveDirection/moveDistance*partialExtent;
					}
					else{
						newPos=hit.point;
					}
					if(explosion){
						Spawner.Spawn(explosion,explosionPosition,hitRotation);
					}	
					Kill();
				}
			}
			else{
				if(rb!=null){
					rb.position=hit.point-moveDirection/moveDistance*partialExtent;
				}
				else{
					newPos=hit.point;
				}
				// Flesh effects face along the bullet's travel, not the surface normal.
				Quaternion fleshHitRotation=Quaternion.FromToRotation(Vector3.forward, moveDirection);
				if(explosion){
					Spawner.Spawn(explosion,explosionPosition,hitRotation);
				}			
				if(hit.transform.tag=="Thing"){
					if(bulletThingImpact.Length!=0){
						Spawner.Spawn(bulletThingImpact[Random.Range(0,bulletThingImpact.Length)],hit.point,hitRotation);
					}
					if(bulletThingHole.Length!=0){
						GameObject thingHoleClone=Spawner.Spawn(bulletThingHole[Random.Range(0,bulletThingHole.Length)],hit.point,hitRotation);
						thingHoleClone.transform.parent=hit.transform;
					}
					if(bulletThingSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletThingSound[Random.Range(0,bulletThingSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}
				if(hit.transform.tag=="Dirt"){
					if(bulletDirtImpact.Length!=0){
						Spawner.Spawn(bulletDirtImpact[Random.Range(0,bulletDirtImpact.Length)],hit.point,hitRotation);
					}
					if(bulletDirtHole.Length!=0){
						GameObject dirtHoleClone=Spawner.Spawn(bulletDirtHole[Random.Range(0,bulletDirtHole.Length)],hit.point,hitRotation);
						dirtHoleClone.transform.parent=hit.transform;
					}
					if(bulletDirtSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletDirtSound[Random.Range(0,bulletDirtSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}
				if(hit.transform.tag=="Concrete"){
					if(bulletConcreteImpact.Length!=0){
						Spawner.Spawn(bulletConcreteImpact[Random.Range(0,bulletConcreteImpact.Length)],hit.point,hitRotation);
					}
					if(bulletConcreteHole.Length!=0){
						GameObject concreteHoleClone=Spawner.Spawn(bulletConcreteHole[Random.Range(0,bulletConcreteHole.Length)],hit.point,hitRotation);
						concreteHoleClone.transform.parent=hit.transform;
					}
					if(bulletConcreteSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletConcreteSound[Random.Range(0,bulletConcreteSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}
				if(hit.transform.tag=="Metal"){
					if(bulletMetalImpact.Length!=0){
						Spawner.Spawn(bulletMetalImpact[Random.Range(0,bulletMetalImpact.Length)],hit.point,hitRotation);
					}
					if(bulletMetalHole.Length!=0){
						GameObject metalHoleClone=Spawner.Spawn(bulletMetalHole[Random.Range(0,bulletMetalHole.Length)],hit.point,hitRotation);
						metalHoleClone.transform.parent=hit.transform;
					}
					if(bulletMetalSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletMetalSound[Random.Range(0,bulletMetalSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
					// A ricochet needs ricochets on, a counter of 0 to 3 (so four bounces at
					// most), a glancing angle over 45 degrees from the inward normal, and a
					// one-in-two chance. A head-on hit, at 0 degrees, always ends the bullet.
					if(ricochets && ricoshetCounter<=3 && Vector3.Angle((rb!=null?rb.velocity:moveDirection),-hit.normal)>45 && Random.value<0.5f){
						if(rb!=null){
							rb.velocity=Vector3.Reflect(rb.velocity,-hit.normal);
							// A rigidbody bullet keeps 10–30% of its reflected speed, while a
							// raycast bullet keeps full speed; both lose half their damage.
							rb.velocity=rb.velocity*Random.Range(0.1f,0.3f);
						}
						else{
							velocity=Vector3.Reflect(velocity,-hit.normal);
						}
						damage*=0.5f;
						SendMessage("PlayAudio",SendMessageOptions.DontRequireReceiver);
						ricoshetCounter++;
					}
					else{
						Kill();
					}
				}
				if(hit.transform.tag=="Wood"){
					if(bulletWoodImpact.Length!=0){
						Spawner.Spawn(bulletWoodImpact[Random.Range(0,bulletWoodImpact.Length)],hit.point,hitRotation);
					}
					if(bulletWoodHole.Length!=0){
						GameObject woodHoleClone=Spawner.Spawn(bulletWoodHole[Random.Range(0,bulletWoodHole.Length)],hit.point,hitRotation);
						woodHoleClone.transform.parent=hit.transform;
					}
					if(bulletWoodSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletWoodSound[Random.Range(0,bulletWoodSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}
				if(hit.transform.tag=="Flesh" || hit.transform.tag=="Player" || hit.transform.tag=="Friend" || hit.transform.tag=="Enemy"){
					if(bulletFleshImpact.Length!=0){
						Spawner.Spawn(bulletFleshImpact[Random.Range(0,bulletFleshImpact.Length)],hit.point,fleshHitRotation);
					}
					// A splat spawns only while GameStatus.projectorsAllowed equals ai, which is
					// true here, and each splat raises GameStatus.projectors.
					if(bulletFleshSplat.Length!=0 && GameStatus.projectorsAllowed==ai){
						Spawner.Spawn(bulletFleshSplat[Random.Range(0,bulletFleshSplat.Length)],hit.point,fleshHitRotation);				
						GameStatus.projectors++;
					}
					if(bulletFleshSound.Length!=0){
						LevelStatus.PlayAudioClip (bulletFleshSound[Random.Range(0,bulletFleshSound.Length)],audioMinDistance,Random.Range(pitchMin,pitchMax),hit.point,audioVolume);
					}
				}
			}
			// Runs after a ricochet has halved damage, so a default 20-damage bullet that bounces
			// off metal sends 10 for that hit.
			if(applyForceAndDamage){
				hit.transform.SendMessageUpwards("ApplyDamage",new DamageInfo(damage, moveDirection, DamageType.Bullet ,false), SendMessageOptions.DontRequireReceiver);
	        	if(hit.rigidbody){
	        		hit.rigidbody.AddForce(t.forward*impactForce,ForceMode.Impulse);
	        	}
			}
			// Glass, water and metal already decided above whether the bullet goes on; every other
			// surface ends it here.
			if(hit.transform.tag!="Glass" && hit.transform.tag!="Water" && hit.transform.tag!="Metal"){
				Kill();
			}	
		}
	}
	// Hit or not, the next segment starts from the current position.
	if(rb!=null){
		oldPos=rb.position;
	}
	else{
		oldPos=newPos;
		// Raycast mover teleports the transform after the check to the end of the tested segment.
		t.position=newPos;
	}
}

public virtual void StopEmit (){
	if(emitter!=null){
		emitter.emit=false;
	}
}

public virtual void Kill (){
	// Once hasHit is set, further calls return early and BulletUpdate stops, so the hit path and
	// the life timer cannot both finish the bullet.
	if(hasHit)
		return;
	hasHit=true;
	if(emitter!=null){
		emitter.emit=false;
	}
    if(detachChildren){
		t.DetachChildren();
    }
    Spawner.Destroy(this.gameObject);
}
}

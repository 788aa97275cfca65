using UnityEngine;
using System.Collections;

/// <summary>
/// Defines object which can open other objects in the scene if required key is in player's inventory
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Level/Key Opens Door")]

public class KeyOpensDoor : MonoBehaviour {
	
	//Key for locked door
	public KeyType keyType = KeyType.FirstKey;
	
	//If key is any other type an inventory index is defined
	public int inventoryIndex;
	
	//Defines object which will be trigered when key is used to use
	public GameObject doorObject;
	
	//Sound when door is locked
	public AudioClip lockedSound;
	
	//Sound when door is openned
	public AudioClip openSound;
	
	/// <summary>
	/// Only used by CanSeeTarget; the trigger path does not check distance.
	/// </summary>
	public float openDistance = 1.5f;
	
	//Time before object is trigered
	public float actionDelay = 0.5f;
	
	/// <summary>
	/// With hideDoorOnAction on, a door that has Doors does not close by itself; on other objects
	/// the object is switched off after its animation.
	/// </summary>
	public bool hideDoorOnAction;
	public bool openDoorOnStart;
	//Can a object be used more than one time
	public bool oneTimeUse = true;
	
	/// <summary>
	/// busy blocks new attempts while DoorActions runs; used blocks them for good once a one-time
	/// door opens.
	/// </summary>
	bool busy;
	//Was object to use some key
	bool used;
	
	/* MonoBehaviour overrides */
	
	public virtual void Start () {
		if(openDoorOnStart) {
			OpenDoor();
		}
	}

	/// <summary>
	/// When player touches the gameobject a OpenDoor method is triger
	/// </summary>
	public virtual void OnTriggerEnter (Collider col) {
		// Only colliders with a Player component open the door; anything else entering the trigger
		// is ignored.
		Player player = col.GetComponent<Player>();
		if(player == null) {return;}
		
		OpenDoor();
	}
	
	/// <summary>
	/// Opens the door if the player has the required key
	/// </summary>
	public virtual void OpenDoor () {
		if(busy || used) {return;}
		// Check if the player has a key for the door
		if(keyType == KeyType.FirstKey) {
			if(LevelStatus.player.hasFirstKey) {
				LevelStatus.player.InfoText("Blue access card used");
				// Marks the card as used; the card itself is still held.
				LevelStatus.player.firstKeyUsed = true;
				StartCoroutine_Auto(DoorActions());
			} else {
				LevelStatus.player.InfoText("Blue access card required");
				LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				// Play locked sound if it's not null
				if(lockedSound) {
					GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}
			}
		} else if(keyType == KeyType.SecondKey) {
			if(LevelStatus.player.hasSecondKey) {
				LevelStatus.player.InfoText("Yellow access card used");
				LevelStatus.player.secondKeyUsed = true;
				StartCoroutine_Auto(DoorActions());
			} else {
				LevelStatus.player.InfoText("Yellow access card required");
				LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				// Play locked sound if it's not null
				if(lockedSound) {
					GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}				
			}
		} else if(keyType == KeyType.ThirdKey) {
			if(LevelStatus.player.hasThirdKey) {
				LevelStatus.player.InfoText("Red access card used");
				LevelStatus.player.thirdKeyUsed = true;
				StartCoroutine_Auto(DoorActions());
			} else {
				LevelStatus.player.InfoText("Red access card required");
				LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				// Play locked sound if it's not null
				if(lockedSound) {
					GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}
			}
		} else if(keyType == KeyType.AnotherInventory) {
			// Only checks that the amount is above zero; nothing is taken from the inventory.
			if(LevelStatus.player.inventory[inventoryIndex].amount > 0 ) {
				LevelStatus.player.InfoText(LevelStatus.player.inventory[inventoryIndex].inventoryName + " used");
				StartCoroutine_Auto(DoorActions());
			} else {
				LevelStatus.player.InfoText(LevelStatus.player.inventory[inventoryIndex].inventoryName + " required");
				LevelStatus.player.transform.SendMessage("NoKey", SendMessageOptions.DontRequireReceiver);
				// Play locked sound if it's not null
				if(lockedSound) {
					GetComponent<AudioSource>().PlayOneShot(lockedSound, GetComponent<AudioSource>().volume);
				}
			}
		}
	}
	
	/// <summary>
	/// Public and overridable method used to trigger door's animation and logic actions
	/// </summary>
	public virtual IEnumerator DoorActions () {
		// used is set before the first yield so a second trigger during the delay cannot start the
		// actions again.
		if(oneTimeUse) {
			used = true;
		}
		busy = true;
		// Play open sound if it's not null
		if(openSound) {LevelStatus.PlayAudioClip(openSound, 1.0f, 1.0f, transform.position, GetComponent<AudioSource>().volume);}
		// Delay opening
		yield return new WaitForSeconds(actionDelay);
		// Make sure the door is set to open
		if(doorObject.GetComponent<Doors>() != null) {
			// If it's an animation-based door
			doorObject.SendMessage("OpenDoors", true, SendMessageOptions.DontRequireReceiver);
			// Autoclose if we're allowed
			if(!oneTimeUse && !hideDoorOnAction) {
				// Reusable doors close again after 2 seconds; busy stays set until then, so they
				// cannot be reopened meanwhile.
				yield return new WaitForSeconds(2);
				doorObject.SendMessage("CloseDoors", true, SendMessageOptions.DontRequireReceiver);			
			}
		} else {
			// Any other animatable object, or maybe change the object state 
			if(doorObject.GetComponent<AudioSource>()) {
				doorObject.GetComponent<AudioSource>().Play();
			}
			if(doorObject.GetComponent<Animation>() && doorObject.GetComponent<Animation>().clip) {
				doorObject.GetComponent<Animation>().Play();
				// Waits for the whole clip so that hiding the object and clearing busy happen
				// after the animation ends.
				yield return new WaitForSeconds(doorObject.GetComponent<Animation>().clip.length);
			}
			if(hideDoorOnAction) {doorObject.gameObject.SetActive(false);}
		}
		busy = false;
	}
	
	/// <summary>
	/// Checks if player in range and if raycast can hit a player
	/// </summary>
	public virtual bool CanSeeTarget () {
		// Calculate player distance
		bool inLineOfSight = false;
		// Check if player is in line of sight
		RaycastHit hit = new RaycastHit();
		// Both checks are needed: the player must be within openDistance, and the first thing the
		// line hits must be the player's own transform.
		if (Vector3.Distance(transform.position, LevelStatus.player.playerTransform.position) <= openDistance &&
		    Physics.Linecast(transform.position, LevelStatus.player.playerTransform.position, out hit)) {
			// Player is seen
			if(hit.transform == LevelStatus.player.playerTransform) {inLineOfSight = true;}
		}
		return inLineOfSight;
	}
}

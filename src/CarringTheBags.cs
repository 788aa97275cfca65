/*
 * Lets the player carry a pair of bags. Once the bags' inventory slot holds an item, movement
 * speeds are lowered and the level or quest goal is shown. The bags are then held as a weapon
 * while the player moves, jumps, falls or climbs, and are set down beside the player when the
 * player stands still. Start stores the speeds and bag offsets that RemoveBags restores. A
 * finished quest saves through PlayerPrefs, and death respawns the bags as an item and hides the
 * goal again.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Player/Carring The Bags")]
[System.Serializable]
public class CarringTheBags : MonoBehaviour {
	
	public int bagsWeaponIndex = 7;
	public int bagsInventoryIndex = 12;
	
	public Transform leftBag;
	public Transform rightBag;
	public Transform leftHand;
	public Transform rightHand;
	
	public GameObject bagsItemPrefab;	
	
	public float maxForwardSpeed = 1.5f;
	public float maxSidewaysSpeed = 1.5f;
	public float maxBackwardsSpeed = 1.5f;
	public float walkMultiplier = 1f;
	
	
	/// <summary>
	/// True from pickup until the bags are saved or removed; the rest of Update is skipped while it
	/// is false.
	/// </summary>
	[HideInInspector]
	public bool switched;

	Animation a;
	Transform t;
	Player player;
	UnarmedTPSPlayerCorrections correctionsScript;
	UniversalGun weapon;
	Collider leftStrike;
	Collider rightStrike;
	/// <summary>
	/// Weapon index held before the bags took over, restored when the player stops or the bags are
	/// removed.
	/// </summary>
	int currWeapon;
	bool falling;
	bool jump;
	bool carringBags;
	
	/// <summary>
	/// Bag offsets in this object's local space, captured in Start and used to set the bags down
	/// beside the player.
	/// </summary>
	Vector3 leftOrigin;
	Vector3 rightOrigin;
	Vector3 deathPos;

	// Original Values
	float currForwardSpeed = 4f;
	float currSidewaysSpeed = 4f;
	float currBackwardsSpeed = 4f;
	float currMultiplier = 0.5f;

	
	public virtual void Start () {
	
		a = GetComponent<Animation>();
		t = transform;
		player = GetComponent<Player>();
		correctionsScript = GetComponent<UnarmedTPSPlayerCorrections>();
				
		// Read before any pickup changes the speeds, so RemoveBags can put the original values
		// back.
		currForwardSpeed = correctionsScript.maxForwardSpeed;
		currSidewaysSpeed = correctionsScript.maxSidewaysSpeed;
		currBackwardsSpeed = correctionsScript.maxBackwardsSpeed;
		currMultiplier = correctionsScript.walkMultiplier;
		
		leftStrike = leftBag.GetComponent<Collider>();
		rightStrike = rightBag.GetComponent<Collider>();
		
		leftStrike.enabled = false;
		rightStrike.enabled = false;

		// The bags are parented here first so that localPosition gives their offsets from the
		// player.
		leftBag.parent = t;
		rightBag.parent = t;
		
		leftOrigin = leftBag.localPosition;
		rightOrigin = rightBag.localPosition;
			
		leftBag.gameObject.SetActive(false);
		rightBag.gameObject.SetActive(false);
	
	}
	
	
	public virtual void Update () {
		
		// Initialize 
		if (!switched && player.inventory[bagsInventoryIndex].amount > 0) {	
			// Runs once per pickup, because switched is set at the end and only RemoveBags or
			// SaveBagsState clear it.
			correctionsScript.maxForwardSpeed = maxForwardSpeed;
			correctionsScript.maxSidewaysSpeed = maxSidewaysSpeed;
			correctionsScript.maxBackwardsSpeed = maxBackwardsSpeed;
			correctionsScript.walkMultiplier = walkMultiplier;
			
			// Unparented so the bags stay where they are placed instead of following the player.
			leftBag.parent = null;
			rightBag.parent = null;
			leftBag.gameObject.SetActive(true);
			rightBag.gameObject.SetActive(true);
			
			// In arcade mode with no quest, the level goal is revealed; otherwise the quest goal
			// is revealed if there is one.
			if (LevelStatus.gameStatus.arcadeMode && LevelStatus.questStatus == null && player.levelStateMachine.levelGoal != null) {
				player.levelStateMachine.levelGoal.SetActive(true);
			}
			else if (LevelStatus.questStatus != null && LevelStatus.questStatus.questGoal != null) {
				LevelStatus.questStatus.questGoal.SetActive(true);
			}
			
			switched = true;

		}
		
		if (!switched) {
			return;
		}
		
		bool moving = player.cm.inputMoveDirection != Vector3.zero;
		
		// Counts as falling only when the fall timer has passed its threshold, no jump is active
		// and vertical speed is above 0.01.
		falling = player.tpsAnim.tpsJumping.fallingTimer >= player.tpsAnim.tpsJumping.fallTimeThreshold 
			&& !player.tpsAnim.tpsJumping.jump && Mathf.Abs(player.controller.velocity.y) > 0.01f ? true : false;
		// A jump only counts if it starts while moving, and the flag then stays set until the jump
		// ends, even if input stops in mid-air.
		if (player.tpsAnim.tpsJumping.jump && moving) {
			jump = true;
		}
		else if (!player.tpsAnim.tpsJumping.jump) {
			jump = false;
		}
		
		
		carringBags = jump || falling || player.cm.ladderClimbing || moving ? true : false;
		
		
		if (!carringBags) {
			// Standing still with the bags in hand switches back to the saved weapon and sets the
			// bags down at their origin offsets, upright about the player's heading.
			if (player.currentWeapon == bagsWeaponIndex) {
				player.currentWeapon = currWeapon;

				BroadcastMessage("SelectCurrentWeapon", currWeapon, SendMessageOptions.DontRequireReceiver);
				player.weapons[bagsWeaponIndex].hasWeapon = false;
				
				leftBag.parent = null;
				rightBag.parent = null;
								
				leftBag.position = t.TransformPoint(leftOrigin);
				rightBag.position = t.TransformPoint(rightOrigin);

				leftBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
				rightBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
			}
		}
		else {
			
			// The bag colliders are enabled only while airborne.
			leftStrike.enabled = falling || jump ? true : false;
			rightStrike.enabled = falling || jump ? true : false;
			
			player.tpsAnim.aim = false;
			TPSCamera.downSight = false;

			weapon = player.weapons[player.currentWeapon].weapon;
			
			if (player.currentWeapon != bagsWeaponIndex) {
				// Wait for attack and reload
				if (weapon == null || Time.time > Mathf.Min(weapon.lastFireTime + 0.4f, weapon.nextFireTime + weapon.shotTime)) {
					if (player.tpsAnim.crouch) 
						player.tpsAnim.Crouch();
					// Stops whichever change-weapon or reload animation named with the current
					// weapon index is playing, checked in this order.
					if (a.IsPlaying("changeWeapon" + player.currentWeapon)) 
						a.Stop ("changeWeapon" + player.currentWeapon);
					else if (a.IsPlaying("cchangeWeapon" + player.currentWeapon)) 
						a.Stop ("cchangeWeapon" + player.currentWeapon);
					else if (a.IsPlaying("reload" + player.currentWeapon)) 
						a.Stop ("reload" + player.currentWeapon);
					else if (a.IsPlaying("creload" + player.currentWeapon)) 
						a.Stop ("creload" + player.currentWeapon);
						
	
					currWeapon = player.currentWeapon;
					player.currentWeapon = bagsWeaponIndex;
					player.weapons[player.currentWeapon].hasWeapon = true;
					
						BroadcastMessage("SelectCurrentWeapon", bagsWeaponIndex, SendMessageOptions.DontRequireReceiver);
						// The bags follow the hands with zero offset, and LateUpdate sets their
						// rotation.
						leftBag.parent = leftHand;
						rightBag.parent = rightHand;
						leftBag.localPosition = Vector3.zero;
						rightBag.localPosition = Vector3.zero;
				
					if (weapon == null) {
						correctionsScript.checkAgain = true;
					}
				}
			}
		}
	
		
		// Save State
		if (!LevelStatus.gameStatus.arcadeMode && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done) {
			// This is reached only while switched, and SaveBagsState clears switched before its
			// first yield, so it starts at most once per pickup.
			StartCoroutine(SaveBagsState());
		}
		
	}
	
	
	/// <summary>
	/// Runs after Update and animation, so these rotations win. In the hands while airborne they
	/// take the hand's rotation; otherwise they stay upright about the heading, turned 90 degrees
	/// less on a ladder.
	/// </summary>
	public virtual void LateUpdate() {
		if (switched && carringBags) {
			if (falling || jump) {
				leftBag.localRotation = Quaternion.identity;
				rightBag.localRotation = Quaternion.identity;
			}
			else {
				leftBag.rotation = Quaternion.Euler(-90, !player.cm.ladderClimbing ? t.eulerAngles.y : t.eulerAngles.y - 90, 0);
				rightBag.rotation = Quaternion.Euler(-90, !player.cm.ladderClimbing ? t.eulerAngles.y : t.eulerAngles.y - 90, 0);
			}
		}
	}
	
	
	public virtual IEnumerator SaveBagsState() {
		// Cleared first, with the bags' slot emptied, so Update neither sets the bags up again nor
		// starts this coroutine again on the next frame.
		switched = false;
		player.inventory[bagsInventoryIndex].amount = 0;
		// Waits one frame before counting the bags as delivered and writing the resume keys.
		yield return 0;

		GameStatus.itemsFound--;
			
		// The resume state keeps the weapon held before the bags, and saves the bags' weapon and
		// inventory slots as empty.
		PlayerPrefs.SetInt("resumecurrentWeapon", currWeapon);
		PlayerPrefs.SetInt("resumehasWeapon" + bagsWeaponIndex, 0);	
		PlayerPrefs.SetInt("resumeinvAmount" + bagsInventoryIndex, 0);		
		PlayerPrefs.SetInt("resumeitemsFound", GameStatus.itemsFound);

		RemoveBags();
		
	}
	
	
	/// <summary>
	/// Undoes a pickup: restores the speeds saved in Start, puts the bags back as hidden children
	/// at their original offsets and reselects the weapon held before them.
	/// </summary>
	public virtual void RemoveBags() {
		switched = false;


		correctionsScript.maxForwardSpeed = currForwardSpeed;
		correctionsScript.maxSidewaysSpeed = currSidewaysSpeed;
		correctionsScript.maxBackwardsSpeed = currBackwardsSpeed;
		correctionsScript.walkMultiplier = currMultiplier;
		
		leftBag.parent = t;
		rightBag.parent = t;
		
		leftBag.position = t.TransformPoint(leftOrigin);
		rightBag.position = t.TransformPoint(rightOrigin);

		leftBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
		rightBag.rotation = Quaternion.Euler(-90, t.eulerAngles.y, 0);
    
		leftBag.gameObject.SetActive(false);
		rightBag.gameObject.SetActive(false);

		player.currentWeapon = currWeapon;
		BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, SendMessageOptions.DontRequireReceiver);
		player.weapons[bagsWeaponIndex].hasWeapon = false;
		player.inventory[bagsInventoryIndex].amount = 0;
		
		if (player.weapons[player.currentWeapon].weapon == null) {
			correctionsScript.checkAgain = true;
		}

	}
	
	
	public virtual void IsDead() {
		if (switched) {
			GameStatus.itemsFound--;
			// deathPos is the position OnDisable records when the player is dead; the item appears
			// one unit above it.
			Spawner.Spawn(bagsItemPrefab, new Vector3(deathPos.x, deathPos.y + 1, deathPos.z), Quaternion.identity);

			if (LevelStatus.gameStatus.arcadeMode && LevelStatus.questStatus == null && player.levelStateMachine.levelGoal != null) {
				player.levelStateMachine.levelGoal.SetActive(false);
			}
			else if (LevelStatus.questStatus != null && LevelStatus.questStatus.questGoal != null) {
				LevelStatus.questStatus.questGoal.SetActive(false);
			}

			RemoveBags();
		}
	}
	
	
	/// <summary>
	/// Waits a frame after re-enabling, then shows the bags only if they are still picked up.
	/// </summary>
	public virtual IEnumerator CheckBags() {
		yield return 0;
	
		leftBag.gameObject.SetActive(switched);
		rightBag.gameObject.SetActive(switched);
	}
	
	
	public virtual void OnEnable() {
		// t is null until Start runs, so the first enable skips this check.
		if (t != null) {
			StartCoroutine(CheckBags());
		}
	}
	
	
	public virtual void OnDisable() {
		if (switched) {
			if (player.isDead) {
				// Kept so that IsDead can respawn the bags item at this spot.
				deathPos = t.position;
				player.weapons[bagsWeaponIndex].hasWeapon = false;
			}
			else if (LevelStatus.gameStatus.arcadeMode && !player.hidePlayer && GameStatus.currLevelIndex < player.gameStatus.levels.Length -1) {
				// The key is built as the next level's number followed by the slot: level index 2
				// and inventory slot 12 give "3invAmount12".
				PlayerPrefs.SetInt(GameStatus.currLevelIndex + 1 + "invAmount" + bagsInventoryIndex, 0);				
			}
		}
	}
	
}

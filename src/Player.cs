/*
 * Drives one player character: Awake gathers the sibling, child and scene components it relies on,
 * Update tracks water state, drains or regenerates health, oxygen and food and reads inventory
 * input, and LateUpdate redraws the HUD from that state. Damage enters through ApplyDamage, which
 * splits it between armor and hit points and then starts either Die or the muffled-audio
 * DamageAudioFX coroutine. Die hides the player, may spawn a corpse in its place, moves the player
 * to the current respawn point and, if lives remain, restores it after a delay. Weapons are
 * addressed by index into weapons, and the switchWeapons pairs make a primary and a secondary
 * index count as one carried weapon. gotHitTimer is shared by the pain and gasp sounds, and isDead
 * gates the health, input and HUD code.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/Player/Player")]

[System.Serializable]
public class Player : MonoBehaviour {

	/// <summary>
	/// Both scene controllers are found with FindObjectOfType in Awake, and a missing one is only
	/// logged.
	/// </summary>
	[System.NonSerialized] public GameStatus gameStatus;
	[System.NonSerialized] public LevelStatus levelStateMachine;
	
	public PlayerHealth playerHealth = new PlayerHealth();
	public PlayerGUI playerGUI = new PlayerGUI();
	
	[System.NonSerialized] public Collider col;
	[System.NonSerialized] public CharacterController controller;
	[System.NonSerialized] public CharacterMotor cm;
	
	[System.NonSerialized] public FPSCamera fpsCam;
	[System.NonSerialized] public TPSCamera tpsCam;
	
	[System.NonSerialized] public FPSAnimation fpsAnim;
	[System.NonSerialized] public TPSAnimation tpsAnim;
	
	[System.NonSerialized] public GameObject playerObject;
	[System.NonSerialized] public Transform playerTransform;
	
	[System.NonSerialized] public PlayerSpeech playerSpeech;
	[System.NonSerialized] public PlayerWeapons playerWeapons;
	[System.NonSerialized] public SwitchWeapons[] switchWeapons;
	
	[System.NonSerialized] public HeadLookController headLookControl;
	[System.NonSerialized] public RecruitFriend recruitFriend;

	[System.NonSerialized] public WaterInteractions waterScript;
	[System.NonSerialized] public FootPrints footprintsScript;
	[System.NonSerialized] public NavMeshAgent agent;
	
	/// <summary>
	/// Indexed by currentWeapon and by the primaryIndex and secondaryIndex values of the
	/// switchWeapons entries.
	/// </summary>
	public Weapons[] weapons = new Weapons[1];
	
	public int currentWeapon = 1;
	public int maxCarriedWeapons = 10;
	public AudioSource weaponChangeSource;
	
	/// <summary>
	/// Slots selected by currentInventory. Awake copies each slot's starting points into maxPoints,
	/// so the inspector value acts as the per-item capacity that is restored whenever one item of
	/// the slot is used up.
	/// </summary>
	public Inventory[] inventory;
	
	public int currentInventory;
	public int maxCarriedHealthBags = 2;
	public int maxCarriedFood = 4;
	
	[System.NonSerialized] public AudioSource au;
	
	[System.NonSerialized] public SlowMo timeScaler;
	
	public string drugsCameraEffect = "MotionBlur";
	/// <summary>
	/// Filled in Awake with the components named by drugsCameraEffect on the cameras under
	/// camTransform. They stay disabled except during the 15 seconds that UseDrugs runs.
	/// </summary>
	List<MonoBehaviour> drugsEffects = new List<MonoBehaviour>();
	
	[System.NonSerialized] public Transform camTransform;
	[System.NonSerialized] public bool inWater;
	[System.NonSerialized] public bool underWater;
	[System.NonSerialized] public bool flashlight;
	
	[System.NonSerialized] public bool primary = true;
	/// <summary>
	/// Set to true for one frame by the Action coroutine.
	/// </summary>
	[System.NonSerialized] public bool action;
	
	[System.NonSerialized] public bool isDead;
	/// <summary>
	/// The delay Die waits after starting a damage animation, before the body is swapped.
	/// </summary>
	[System.NonSerialized] public float deathTime;
	
	[System.NonSerialized] public bool hidePlayer;
	
	[System.NonSerialized] public Vector3[] path;
	
	/// <summary>
	/// Cached transform. It stays null until the first Start, which lets OnEnable tell a re-enable
	/// from the first enable.
	/// </summary>
	Transform t;
	AudioSource[] audioSources;
	/// <summary>
	/// Captured on hide, so unhiding re-enables exactly the set that the last hide disabled.
	/// </summary>
	Behaviour[] hiddenBehaviours;
	/// <summary>
	/// Time before which no pain or gasp sound may play. ApplyDamage and UnderwaterDamage share it,
	/// so their sounds never overlap. The initial -1 lets the first sound play at once.
	/// </summary>
	float gotHitTimer = -1;
	
	public bool hasFirstKey;
	public bool firstKeyUsed;
	
	public bool hasSecondKey;
	public bool secondKeyUsed;

	public bool hasThirdKey;
	public bool thirdKeyUsed;
	
	/// <summary>
	/// Stick latches: once an axis passes ±0.5 the flag stays set until the axis reads exactly 0,
	/// so holding the stick steps through the inventory only once.
	/// </summary>
	bool joystickAxe5;
	bool joystickAxe6;
	
	bool inventoryShown;
	/// <summary>
	/// Pending requests from NextInventory, PreviousInventory and UseInventory, consumed and
	/// cleared by UpdateInventory.
	/// </summary>
	bool nextInventory;
	bool previousInventory;
	bool useInventory;

	/// <summary>
	/// The AudioSource volume captured in Awake, used as the volume of every one-shot and looping
	/// player sound.
	/// </summary>
	float vol;

	public virtual void Awake() {
		col = GetComponent<Collider>();
		controller = GetComponent<CharacterController>();
		au = GetComponent<AudioSource>();
		cm = GetComponent<CharacterMotor>();

		fpsCam = GetComponentInChildren<FPSCamera>();
		tpsCam = GetComponentInChildren<TPSCamera>();

		fpsAnim = GetComponent<FPSAnimation>();
		tpsAnim = GetComponent<TPSAnimation>();
		
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		levelStateMachine = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		
		timeScaler = (SlowMo)FindObjectOfType(typeof(SlowMo));

		playerObject = GameObject.FindWithTag("Player");
		playerTransform = playerObject.transform;
		recruitFriend = GetComponent<RecruitFriend>();
		playerWeapons = GetComponentInChildren<PlayerWeapons>();
		switchWeapons = GetComponentsInChildren<SwitchWeapons>();

		headLookControl = GetComponent<HeadLookController>();
		playerSpeech = GetComponent<PlayerSpeech>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		footprintsScript = GetComponentInChildren<FootPrints>();

		agent = GetComponent<NavMeshAgent>();
		// The agent may neither move nor turn the transform, so movement stays with the
		// CharacterController and the agent keeps only its path role.
		if(agent != null) {
			agent.updatePosition = false;
			agent.updateRotation = false;
			agent.ResetPath();
		}

		// The first-person camera is preferred, and the third-person one is used only when no
		// FPSCamera child exists.
		camTransform = (fpsCam != null) ? fpsCam.transform : tpsCam.transform;

		// Inactive children are included, so HidePlayer can reset the pitch of every source.
		audioSources = GetComponentsInChildren<AudioSource>(true);

		Camera[] cameras = camTransform.GetComponentsInChildren<Camera>(true);

		MonoBehaviour effect;
		for(int c=0; c < cameras.Length; c++) {
			// The effect is looked up by type name, so any camera without a component of that name
			// is simply skipped.
			effect = cameras[c].GetComponent(drugsCameraEffect) as MonoBehaviour;
			if(effect != null) {
				drugsEffects.Add(effect);
				effect.enabled = false;
			}
		}

		if(gameStatus == null) {
			Debug.Log("GameStatus script not found!");
		}

		if(levelStateMachine == null) {
			Debug.Log("LevelStatus script not found!");
		}

		// Carrying a single weapon forces weapon autoselect on, both in the static setting and in
		// the GameStatus instance.
		if(maxCarriedWeapons == 1) {
			GameStatus.autoselectWeapon = true;
			gameStatus.autoselectWeapons = GameStatus.autoselectWeapon;
		}

		vol = au.volume;

		// The looping damage source is created only when both clips exist, which is the same test
		// DamageAudioFX applies before using it. It sits on the camera at zero offset and ignores
		// listener volume, so it stays audible while DamageAudioFX mutes AudioListener.volume.
		if(playerHealth.damageFX != null && playerHealth.explosionFX != null) {
			playerHealth.damageFXgo = new GameObject("DamageFX");
			playerHealth.damageFXgo.transform.parent = camTransform;
			playerHealth.damageFXgo.transform.localPosition = Vector3.zero;

			playerHealth.damageFXau = playerHealth.damageFXgo.AddComponent<AudioSource>();
			playerHealth.damageFXau.ignoreListenerVolume = true;
			playerHealth.damageFXau.volume = vol;
			playerHealth.damageFXau.playOnAwake = false;
			playerHealth.damageFXau.loop = true;
		}

		// The key slots take their amounts from the hasFirstKey, hasSecondKey and hasThirdKey
		// flags, so a key set in the inspector starts in the inventory.
		foreach (Inventory inv in inventory) {
			inv.maxPoints = inv.points;

			if(inv.inventoryType == PickupType.FirstKey) {
				inv.amount = hasFirstKey? 1 : 0;
			}
			if(inv.inventoryType == PickupType.SecondKey) {
				inv.amount = hasSecondKey? 1 : 0;
			}
			if(inv.inventoryType == PickupType.ThirdKey) {
				inv.amount = hasThirdKey? 1 : 0;
			}
		}

		if(inventory.Length > 0) {
			StartCoroutine(SelectInventory());
		}

		// Marks both halves of the starting weapon's switch pair as owned and activates only the
		// current half. An index in no pair is left unchanged.
		ActivateWeapon(currentWeapon, true, true);
	}

	public virtual void OnEnable() {
		// Restores the listener that the pause state or DamageAudioFX may have left paused or
		// lowered.
		AudioListener.pause = false;
		AudioListener.volume = GameStatus.listenerVolume;

		// On the first enable t is still null and Unity calls Start itself. Later enables call it
		// again so the scope layout is rebuilt.
		if(t != null) {
			Start();
		}
	}

	public virtual void Start() {
		// The inset is first sized to the scope texture to record its aspect. It is then rebuilt
		// at 1.1 times the screen height. For example, a 512×256 texture gives aspect 2, and on a
		// 1000-pixel-tall screen the inset becomes 2200×1100 with offset (−256, −128).
		if(playerGUI.scopeGUI != null) {
			if(playerGUI.scopeGUI.texture != null) {
				Rect inset = playerGUI.scopeGUI.pixelInset;
				inset.width = playerGUI.scopeGUI.texture.width;
				inset.height = playerGUI.scopeGUI.texture.height;
				playerGUI.scopeGUI.pixelInset = inset;
			}

			playerGUI.scopeAspect = playerGUI.scopeGUI.pixelInset.width / playerGUI.scopeGUI.pixelInset.height;
			playerGUI.scopePosition = playerGUI.scopeGUI.transform.position;

			playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, Screen.height * playerGUI.scopeAspect * 1.1f, Screen.height * 1.1f);
		}

		// The fade helpers are looked up only on the first Start.
		if(t == null) {
			if(playerGUI.oxigenGUI != null) {
				playerGUI.oxigenFadeGUI = playerGUI.oxigenGUI.GetComponent<FadeGUITexture>();
			}
			if(playerGUI.foodGUI != null) {
				playerGUI.foodFadeGUI = playerGUI.foodGUI.GetComponent<FadeGUITexture>();
			}
		}

		t = transform;
	}

	public virtual void Update() {
		//water check
		if(waterScript != null && GameStatus.enableWaterEffects) {
			inWater = waterScript.inWater;
			underWater = waterScript.underWater;
		} else if(LevelStatus.underwaterScript != null) {
			inWater = t.position.y < LevelStatus.underwaterScript.waterLevel;
			// Uses the top of the controller, position.y + height/2 + center.y. With y 0, height 2
			// and center.y 1, the player counts as underwater only when waterLevel is above 2.
			underWater = (t.position.y + controller.height * 0.5f + controller.center.y) < LevelStatus.underwaterScript.waterLevel;
		}

		//footprints 
		if(footprintsScript != null) {
			footprintsScript.inWater = inWater;
			footprintsScript.underWater = underWater;
		}

		//player health 
		if(playerHealth.regenerateHealth || playerHealth.underwaterDamage) {
			UnderwaterDamage();
		}
		if(playerHealth.hungerDamage) {
			HungerDamage();
		}

		//player inventory
		if(inventory.Length > 0) {
			UpdateInventory();
		}
	}

	//----------------------------------------

	public virtual void LateUpdate() {
		UpdateGUI();
	}

	//----------------------------------------

	public virtual IEnumerator SelectInventory() {
		// A yielded value that is not a yield instruction resumes on the next frame, so this only
		// postpones the selection by one frame.
		yield return Time.timeSinceLevelLoad > 0;

		SelectNextInventory();
	}

	//----------------------------------------

	public virtual void FoundItem(int index, int numFound) {
		// An index past the end of the inventory is ignored.
		if(inventory.Length > index) {

			// If the shown slot is empty, the found item becomes the selected slot so the HUD
			// shows it.
			if(inventory[currentInventory].amount <= 0) {
				currentInventory = index;
			}

			inventory[index].amount += numFound;

			GameStatus.itemsFound += numFound;

			InfoText(inventory[index].inventoryName+" found");

			SendMessage("GetItem", SendMessageOptions.DontRequireReceiver);
		}
	}

	//----------------------------------------

	public virtual void LevelCompleted() {
		StartCoroutine(levelStateMachine.LevelCompleted());
	}

	//----------------------------------------

	public virtual void WeaponChanged() {
		// A change sound that is still playing is not restarted.
		if(weapons[currentWeapon].weaponChangeSound != null && weaponChangeSource != null && !weaponChangeSource.isPlaying) {
			weaponChangeSource.clip = weapons[currentWeapon].weaponChangeSound;
			weaponChangeSource.volume = vol;
			weaponChangeSource.Play();
		}
	}

	//----------------------------------------

	public virtual void Path(Vector3[] p) {
		path = p;
	}

	//----------------------------------------

	public virtual void ApplyDamage(DamageInfo damageInfo) {
		// Hits on a player who is dead or at zero health are ignored, so Die starts once per
		// death.
		if(playerHealth.hitPoints <= 0 || isDead) {
			return;
		}
		
		// Armor absorbs 65% of strikes, 80% of bullets and 50% of explosions, and nothing of any
		// other damage type.
		playerHealth.armor -= (damageInfo.damageType == DamageType.Strike)? damageInfo.damage * 0.65f: (damageInfo.damageType == DamageType.Bullet)? damageInfo.damage * 0.8f: (damageInfo.damageType == DamageType.Explosion)? damageInfo.damage * 0.5f: 0;
		// Armor at or below zero is broken, and its visible object is hidden.
		if(playerHealth.hasArmor && playerHealth.armor <= 0) {
			playerHealth.hasArmor = false;
			if(playerHealth.armorObject != null) {
				playerHealth.armorObject.SetActive(false);
			}
		}

		// While armor remains, hit points take the complementary share: 35%, 20% or 50%. Other
		// types, and an unarmored player, take the full damage. For example, a 50-point bullet
		// against 100 armor leaves 60 armor and costs 10 hit points.
		playerHealth.hitPoints -= (playerHealth.hasArmor && playerHealth.armor >= 0)? (damageInfo.damageType == DamageType.Strike)? damageInfo.damage * 0.35f: (damageInfo.damageType == DamageType.Bullet)? damageInfo.damage * 0.2f: (damageInfo.damageType == DamageType.Explosion)? damageInfo.damage * 0.5f: damageInfo.damage: damageInfo.damage;
		playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);
		playerHealth.armor = Mathf.Clamp(playerHealth.armor, 0, playerHealth.maxArmor);

		// A hit is heavy when health ends below 20% of the maximum or the hit itself exceeds 20%.
		// With a maximum of 100, a 25-point hit is heavy at any health.
		if(playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f || damageInfo.damage > playerHealth.maximumHitPoints * 0.2f) {
			damageInfo.heavyDamage = true;

			// The pain sound is suppressed underwater and by gotHitTimer, which is then pushed 2
			// to 3 clip lengths ahead.
			if(playerHealth.painBig != null && Time.time > gotHitTimer && !underWater) {
				au.PlayOneShot(playerHealth.painBig, vol);
				gotHitTimer = Time.time + Random.Range(playerHealth.painBig.length * 2, playerHealth.painBig.length * 3);
			}
		} else {
			damageInfo.heavyDamage = false;

			if(playerHealth.painLittle != null && Time.time > gotHitTimer && !underWater) {
				au.PlayOneShot(playerHealth.painLittle, vol);
				gotHitTimer = Time.time + Random.Range(playerHealth.painLittle.length * 2, playerHealth.painLittle.length * 3);
			}
		}

		if(playerHealth.hitPoints <= 0) {
			StartCoroutine(Die(damageInfo));
		} else {
			// There is no flinch animation while climbing a ladder or for damage that has no
			// direction.
			if(!cm.ladderClimbing && damageInfo.direction != Vector3.zero) {
				SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
			}

			// Light hits skip the muffled audio. With a maximum of 100, health 50 and damage 10
			// skip it (ratio 5), while health 30 and damage 20 play it (ratio 1.5).
			if(playerHealth.hitPoints >= playerHealth.maximumHitPoints * 0.2f && damageInfo.damage <= playerHealth.maximumHitPoints * 0.2f && (playerHealth.hitPoints / damageInfo.damage) >= 2) {
				return;
			}

			StartCoroutine(DamageAudioFX(damageInfo));
		}
	}

	//----------------------------------------

	public virtual void UnderwaterDamage() {
		if(playerHealth.hitPoints <= 0 || isDead) {
			return;
		}

		// Regeneration runs only while oxygen and food are not exhausted, or while their damage is
		// switched off. Because the branches are chained, a regenerating frame never also drowns.
		if(playerHealth.regenerateHealth && (playerHealth.oxigenAmount > 0 || !playerHealth.underwaterDamage) && (playerHealth.foodAmount > 0 || !playerHealth.hungerDamage)) {
			playerHealth.hitPoints += Time.deltaTime * playerHealth.regeneratingSpeed;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);
		} else if(playerHealth.underwaterDamage && underWater && playerHealth.oxigenAmount <= 0) {
			playerHealth.hitPoints -= Time.deltaTime * playerHealth.oxigenSpeed;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);

			// Gasps share gotHitTimer with the pain sounds. The little gasp is spaced 4 to 6 clip
			// lengths apart.
			if(playerHealth.gaspBig != null && playerHealth.gaspLittle != null && Time.time > gotHitTimer) {
				if(playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.2f) {
					au.PlayOneShot(playerHealth.gaspBig, vol);
					gotHitTimer = Time.time + Random.Range(playerHealth.gaspBig.length * 2, playerHealth.gaspBig.length * 3);
				} else {
					au.PlayOneShot(playerHealth.gaspLittle, vol);
					gotHitTimer = Time.time + Random.Range(playerHealth.gaspLittle.length * 4, playerHealth.gaspLittle.length * 6);
				}
			}

			if(playerHealth.hitPoints <= 0) {
				// Drowning is passed with no direction, so Die does not wait for a damage
				// animation.
				StartCoroutine(Die(new DamageInfo(0, Vector3.zero, DamageType.Water, true)));
			}
		}

		// currAmount records the oxygen left on the last underwater frame, which the breath check
		// below compares against.
		if(underWater && playerHealth.underwaterDamage && !(playerHealth.oxigenAmount <= 0)) {
			playerHealth.oxigenAmount -= Time.deltaTime * playerHealth.oxigenSpeed;
			playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0, playerHealth.maxOxigenAmount);

			playerHealth.currAmount = playerHealth.oxigenAmount;
		} else if(!underWater && playerHealth.underwaterDamage) {
			// The breath plays on the first frame out of water, because currAmount still equals
			// the oxygen before refilling changes it. It is skipped at 90% oxygen or more.
			if(playerHealth.breathSound != null && playerHealth.currAmount == playerHealth.oxigenAmount && !(playerHealth.oxigenAmount >= playerHealth.maxOxigenAmount * 0.9f)) {
				au.PlayOneShot(playerHealth.breathSound, vol);
			}

			// Refills at 40 units per second, so an empty 100-unit tank is full again after 2.5
			// seconds.
			playerHealth.oxigenAmount += Time.deltaTime * 40;
			playerHealth.oxigenAmount = Mathf.Clamp(playerHealth.oxigenAmount, 0, playerHealth.maxOxigenAmount);
		}
	}

	//----------------------------------------

	public virtual void HungerDamage() {
		if(playerHealth.hitPoints <= 0 || isDead) {
			return;
		}

		// Starving drains health at twice foodSpeed. Otherwise food itself drains at foodSpeed
		// until it reaches zero.
		if(playerHealth.hungerDamage && playerHealth.foodAmount <= 0) {
			playerHealth.hitPoints -= Time.deltaTime * playerHealth.foodSpeed * 2;
			playerHealth.hitPoints = Mathf.Clamp(playerHealth.hitPoints, 0, playerHealth.maximumHitPoints);

			if(playerHealth.hitPoints <= 0) {
				StartCoroutine(Die(new DamageInfo(0, Vector3.zero, DamageType.Fall, true)));
			}
		}

		if(playerHealth.hungerDamage && !(playerHealth.foodAmount <= 0)) {
			playerHealth.foodAmount -= Time.deltaTime * playerHealth.foodSpeed;
			playerHealth.foodAmount = Mathf.Clamp(playerHealth.foodAmount, 0, playerHealth.maxFoodAmount);
		}
	}

	//----------------------------------------

	public virtual IEnumerator DamageAudioFX(DamageInfo damageInfo) {
		// damageFXau exists only when both clips are set, which Awake guarantees with the same
		// test.
		if(playerHealth.damageFX == null || playerHealth.explosionFX == null) {
			yield break;
		}

		playerHealth.explosion = (damageInfo.damageType == DamageType.Explosion)? true: false;
		
		yield return new WaitForSeconds(0.2f);
		
		// The listener is muted, while the effect, which ignores listener volume, is scaled by
		// hand to match it.
		playerHealth.currListenerVolume = 0;
		playerHealth.currFXVolume = vol * GameStatus.listenerVolume;
		
		// The listener stays silent for at least five seconds, even once fading is allowed.
		float silenceTimeout = Time.time + 5;
		
		while(true) {
			// Fading back starts at once without regeneration, or with it once health is above
			// 30%; until then the listener stays muted and the effect keeps playing.
			if(!playerHealth.regenerateHealth || playerHealth.hitPoints > (playerHealth.maximumHitPoints * 0.3f) || playerHealth.hitPoints <= 0 || isDead) {
				
				// After the timeout the listener eases back by a fraction of deltaTime×0.1 per
				// frame, a slow approach that ends in the 95% check below.
				playerHealth.currListenerVolume = (Time.time < silenceTimeout)? 0: Mathf.Lerp(playerHealth.currListenerVolume, GameStatus.listenerVolume, Time.deltaTime * 0.1f);
				playerHealth.currFXVolume = Mathf.Lerp(playerHealth.currFXVolume, 0, Time.deltaTime * 0.12f);

				// Ends once the listener is near its normal volume, or on death, and restores the
				// exact volume.
				if(playerHealth.currListenerVolume > GameStatus.listenerVolume * 0.95f || playerHealth.hitPoints <= 0 || isDead) {
					AudioListener.volume = GameStatus.listenerVolume;
					playerHealth.damageFXau.volume = 0;
					playerHealth.damageFXau.Stop();
					PlayerSpeech.playing = false;
					yield break;
				}
			}

			// In third-person mode the listener keeps full volume and the effect is silenced.
			AudioListener.volume = (tpsCam != null)? (tpsCam.startThirdPerson)? GameStatus.listenerVolume: playerHealth.currListenerVolume: playerHealth.currListenerVolume;
			playerHealth.damageFXau.volume = (tpsCam != null)? (tpsCam.startThirdPerson)? 0: playerHealth.currFXVolume: playerHealth.currFXVolume;
			playerHealth.damageFXau.clip = (!playerHealth.explosion)? playerHealth.damageFX: playerHealth.explosionFX;
			
			// The effect is not started while time is frozen.
			if(Time.timeScale != 0 && !playerHealth.damageFXau.isPlaying) {
				playerHealth.damageFXau.Play();
			}
			
			PlayerSpeech.playing = true;

			yield return null;
		}
	}

	//----------------------------------------

	public virtual IEnumerator Die(DamageInfo damageInfo) {
		// Re-entry guard. isDead stays true through the whole respawn and is cleared only at the
		// end.
		if(isDead) {
			yield break;
		}

		isDead = true;

		playerHealth.lives--;
		GameStatus.playerDeaths++;

		// A random death clip is played at pitch 0.95 to 1.05, and none is played underwater.
		if(playerHealth.dieSound.Length != 0 && !underWater) {
			LevelStatus.PlayAudioClip(playerHealth.dieSound[Random.Range(0, playerHealth.dieSound.Length)], 1f, Random.Range(0.95f, 1.05f), t.position, vol);
		}

		InfoText("You are dead");

		// The deathTime wait happens only when a damage animation was started.
		if(damageInfo.damageType != DamageType.Explosion && damageInfo.direction != Vector3.zero) {
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
			yield return new WaitForSeconds(deathTime);
		}

		HidePlayer(true);

		if(controller != null) {
			controller.detectCollisions = false;
		}

		Transform deadRef = null;

		// A first-person player gets the corpse raised by deadOffsetY with first-person view off.
		// A third-person player's corpse copies the pose bone by bone and keeps the current view
		// mode.
		if(playerHealth.deadReplacement != null) {
			if(fpsAnim != null) {
				deadRef = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position + Vector3.up * playerHealth.deadOffsetY, t.rotation).GetComponent<Transform>();
				deadRef.BroadcastMessage("SwitchView", false, SendMessageOptions.DontRequireReceiver);
			} else {
				deadRef = Spawner.Spawn(playerHealth.deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
				deadRef.BroadcastMessage("SwitchView", tpsCam.startThirdPerson, SendMessageOptions.DontRequireReceiver);
				CopyTransformsRecurse(t, deadRef);
			}

			deadRef.BroadcastMessage("SelectWeapon", currentWeapon, SendMessageOptions.DontRequireReceiver);
			// The camera moves to the corpse's TPSCamera while the player itself is hidden.
			levelStateMachine.ChangeCamera(deadRef.GetComponentInChildren<TPSCamera>().transform);

			if(playerHealth.armorObject != null) {
				// The corpse's armor is found by the path "corpseName/armorName" and shown only if
				// armor was still worn.
				GameObject deadArmor = GameObject.Find(deadRef.name +"/"+ playerHealth.armorObject.name);
				if(deadArmor != null) {
					deadArmor.SetActive(playerHealth.hasArmor);
				}
			}

			// On the last life the corpse's timed destructor is removed, so the body stays for
			// game over.
			if(playerHealth.lives <= 0 && deadRef.GetComponent<TimedObjectDestructor>() != null) {
				Destroy(deadRef.GetComponent<TimedObjectDestructor>());
			}
		}

		LevelStatus.pauseMenu.HideGUI(true);

		if(playerHealth.deathSlowsTime) {
			timeScaler.timeMultiplier = 0.25f;
		}

		// The hidden player is moved to the respawn point and takes only its yaw. Pitch and roll
		// are kept.
		t.position = Respawn.currentRespawn.transform.position;
		float respawnY = Respawn.currentRespawn.transform.rotation.eulerAngles.y;
		Quaternion rot = t.rotation;
		Vector3 euler = rot.eulerAngles;
		euler.y = respawnY;
		rot.eulerAngles = euler;
		t.rotation = rot;

		// At game over the coroutine stops here, leaving the player hidden and isDead still true.
		if(playerHealth.lives <= 0) {
			StartCoroutine(LevelStatus.pauseMenu.GameOver());
			yield break;
		}

		yield return new WaitForSeconds(playerHealth.deadTime);

		// The respawn's additional level is loaded only when both names are set and differ.
		if(Respawn.currentRespawn.additionalLevel != string.Empty && GameStatus.addLevel != string.Empty && Respawn.currentRespawn.additionalLevel != GameStatus.addLevel) {
			yield return StartCoroutine(levelStateMachine.LoadAdditionalLevel(Respawn.currentRespawn.additionalLevel));
		}

		if(deadRef != null) {
			Spawner.Destroy(deadRef.gameObject);
		}

		HidePlayer(false);
		LevelStatus.pauseMenu.HideGUI(false);

		if(playerHealth.deathSlowsTime) {
			timeScaler.timeMultiplier = 1;
		}

		if(controller != null) {
			controller.detectCollisions = true;
		}

		InfoText("One life used");

		playerHealth.hitPoints = playerHealth.maximumHitPoints;
		playerHealth.oxigenAmount = playerHealth.maxOxigenAmount;
		playerHealth.foodAmount = playerHealth.maxFoodAmount;

		// Tells every child the player has respawned and re-selects the weapon held at death.
		BroadcastMessage("IsDead");
		BroadcastMessage("SelectCurrentWeapon", currentWeapon);

		// The ambient sound and sky settings follow the respawn point's indoor and cave flags.
		LevelStatus.skySystem.soundsScript.inHouse = Respawn.currentRespawn.inHouse;
		LevelStatus.skySystem.caves = Respawn.currentRespawn.caves;
		LevelStatus.skySystem.soundsScript.SetInHouseEffect();

		LevelStatus.aiZone = Respawn.currentRespawn.aiZone;

		levelStateMachine.ChangeCamera(camTransform);

		StartCoroutine(Respawn.currentRespawn.FireEffect());

		// Cleared last, so damage, regeneration and HUD stay blocked during the whole respawn.
		isDead = false;
	}
	
	//----------------------------------------

	public virtual void UpdateGUI() {
		// Nothing is updated while the game is paused or time is frozen.
		if(Time.deltaTime == 0 || Time.timeScale == 0) {
			return;
		}
		
		// The scope overlay is shown only for a weapon with a scope texture that is currently in
		// scope, with the GUI visible and the player alive.
		if(playerGUI.scopeGUI != null && weapons[currentWeapon].weapon != null && weapons[currentWeapon].weapon.scopeTexture != null && weapons[currentWeapon].weapon.inScope && !LevelStatus.pauseMenu.hideGUI && !isDead) {
			
			playerGUI.scopeGUI.enabled = true;
			playerGUI.scopeGUI.texture = weapons[currentWeapon].weapon.scopeTexture;
			
			// Rebuilt every frame from Screen.height, so it follows resolution changes. The offset
			// is centred on the previous frame's size.
			playerGUI.scopeGUI.pixelInset = new Rect(-playerGUI.scopeGUI.pixelInset.width * 0.5f, -playerGUI.scopeGUI.pixelInset.height * 0.5f, Screen.height * playerGUI.scopeAspect * 1.1f, Screen.height * 1.1f);
			
			// While shooting, the scope tracks a point 0.3 units ahead of the sight, clamped to
			// 0.45–0.55 of the viewport on both axes, with z kept from the rest position.
			// Otherwise it eases back to rest at 12×deltaTime.
			if(((fpsAnim != null)? fpsAnim.shoot: tpsAnim.shoot)) {

				Transform sightTarget = weapons[currentWeapon].weapon.sightTarget;
				Vector3 fwd = sightTarget.TransformDirection(Vector3.forward);
					
				playerGUI.scopeGUI.transform.position = Camera.main.WorldToViewportPoint(sightTarget.position + fwd * 0.3f);

				Vector3 scopePos = playerGUI.scopeGUI.transform.position;
				scopePos.x = Mathf.Clamp(scopePos.x, 0.45f, 0.55f);
				playerGUI.scopeGUI.transform.position = scopePos;

				Vector3 scopePos2 = playerGUI.scopeGUI.transform.position;
				scopePos2.y = Mathf.Clamp(scopePos2.y, 0.45f, 0.55f);
				playerGUI.scopeGUI.transform.position = scopePos2;
				
				Vector3 scopePos3 = playerGUI.scopeGUI.transform.position;
				scopePos3.z = playerGUI.scopePosition.z;
				playerGUI.scopeGUI.transform.position = scopePos3;

			} else {
				playerGUI.scopeGUI.transform.position = Vector3.Lerp(playerGUI.scopeGUI.transform.position, playerGUI.scopePosition, Time.deltaTime * 12);
			}
			
		} else if(playerGUI.scopeGUI != null && playerGUI.scopeGUI.enabled) {
			playerGUI.scopeGUI.transform.position = playerGUI.scopePosition;
			playerGUI.scopeGUI.enabled = false;
		}
		
		if(playerGUI.crosshairGUI != null) {
			playerGUI.crosshairGUI.texture = weapons[currentWeapon].crosshairTexture;

			if(!LevelStatus.pauseMenu.hideGUI && !isDead) {
				// With auto aim on, the crosshair shows only when a target exists in front of the
				// camera, meaning a positive local z.
				playerGUI.crosshairGUI.enabled = (!PlayerSpeech.autoAim) || (PlayerSpeech.enemy != null && camTransform.InverseTransformPoint(PlayerSpeech.enemy.position).z > 0);
			}
		}
		
		if(playerGUI.weaponGUI != null) {
			playerGUI.weaponGUI.texture = weapons[currentWeapon].weaponTexture;
		}

		if(playerGUI.inventoryGUI != null) {
			// An empty slot shows no icon, name, amount or points.
			playerGUI.inventoryGUI.texture = (inventory[currentInventory].amount <= 0)? null: inventory[currentInventory].inventoryTexture;
		}

		if(playerGUI.invNameGUI != null) {
			playerGUI.invNameGUI.text = (inventory[currentInventory].amount <= 0)? string.Empty: inventory[currentInventory].inventoryName;
		}

		if(playerGUI.invAmountGUI != null) {
			playerGUI.invAmountGUI.text = (inventory[currentInventory].amount <= 0)? string.Empty: inventory[currentInventory].amount.ToString();
		}

		if(playerGUI.invPointsGUI != null) {
			playerGUI.invPointsGUI.text = (inventory[currentInventory].amount <= 0)? string.Empty: inventory[currentInventory].points.ToString();
		}
		
		//health
		playerHealth.healthFraction = Mathf.Clamp01(playerHealth.hitPoints / playerHealth.maximumHitPoints);
		playerHealth.foodFraction = Mathf.Clamp01(playerHealth.foodAmount / playerHealth.maxFoodAmount);
		playerHealth.armorFraction = Mathf.Clamp01(playerHealth.armor / playerHealth.maxArmor);
		float oxigenFraction = Mathf.Clamp01(playerHealth.oxigenAmount / playerHealth.maxOxigenAmount);
		
		if(playerGUI.healthGUI != null) {
			Rect rect = playerGUI.healthGUI.pixelInset;
			rect.xMax = rect.xMin + LevelStatus.pauseMenu.healthGUIWidth * playerHealth.healthFraction;
			playerGUI.healthGUI.pixelInset = rect;
		}
		
		if(playerGUI.oxigenGUI != null) {
			// The oxygen bar appears underwater and while oxygen is refilling, and it hides on
			// pause or death.
			if(underWater || playerHealth.oxigenAmount < playerHealth.maxOxigenAmount) {
				if(!LevelStatus.pauseMenu.hideGUI && !isDead) {
					if(playerGUI.oxigenFadeGUI != null) {
						playerGUI.oxigenFadeGUI.Fade(true);
					} else {
						playerGUI.oxigenGUI.enabled = true;
					}
					
					Rect rect = playerGUI.oxigenGUI.pixelInset;
					rect.xMax = rect.xMin + LevelStatus.pauseMenu.oxigenGUIWidth * oxigenFraction;
					playerGUI.oxigenGUI.pixelInset = rect;
				} else {
					if(playerGUI.oxigenFadeGUI != null) {
						playerGUI.oxigenFadeGUI.Fade(false);
					} else {
						playerGUI.oxigenGUI.enabled = false;
					}
				}
			} else {
				if(playerGUI.oxigenFadeGUI != null) {
					playerGUI.oxigenFadeGUI.Fade(false);
				} else {
					playerGUI.oxigenGUI.enabled = false;
				}
			}
		}
		
		if(playerGUI.foodGUI != null && playerHealth.hungerDamage && !LevelStatus.pauseMenu.hideGUI && !isDead) {
			if(playerGUI.foodFadeGUI != null) {
				playerGUI.foodFadeGUI.Fade(true);
			} else {
				playerGUI.foodGUI.enabled = true;
			}
			
			Rect rect = playerGUI.foodGUI.pixelInset;
			rect.xMax = rect.xMin + LevelStatus.pauseMenu.foodGUIWidth * playerHealth.foodFraction;
			playerGUI.foodGUI.pixelInset = rect;
		} else if(playerGUI.foodGUI != null) {
			if(playerGUI.foodFadeGUI != null) {
				playerGUI.foodFadeGUI.Fade(false);
			} else {
				playerGUI.foodGUI.enabled = false;
			}
		}
		
		if(playerGUI.armorGUI != null && playerHealth.hasArmor && !LevelStatus.pauseMenu.hideGUI && !isDead) {
			playerGUI.armorGUI.enabled = true;

			Rect rect = playerGUI.armorGUI.pixelInset;
			rect.xMax = rect.xMin + LevelStatus.pauseMenu.armorGUIWidth * playerHealth.armorFraction;
			playerGUI.armorGUI.pixelInset = rect;
		} else if(playerGUI.armorGUI != null) {
			playerGUI.armorGUI.enabled = false;
		}
		
		if(playerGUI.livesGUI != null) {
			playerGUI.livesGUI.text = (playerHealth.lives <= 0)? string.Empty: playerHealth.lives.ToString();
		}
		
		if(playerGUI.burstModeGUI != null) {
			playerGUI.burstModeGUI.text = (weapons[currentWeapon].weapon != null)? weapons[currentWeapon].weapon.burstMode.ToString(): string.Empty;
		}
		
		if(playerGUI.bulletsLeftGUI != null) {
			// "*" appears when the loaded clip is empty but spare clips remain on an active
			// weapon, meaning a reload is due.
			playerGUI.bulletsLeftGUI.text = (weapons[currentWeapon].weapon != null)? (weapons[currentWeapon].weapon.bulletsLeft == 0 && weapons[currentWeapon].weapon.clips > 0 && weapons[currentWeapon].weapon.gameObject.activeInHierarchy)? "*": weapons[currentWeapon].weapon.GetBulletsLeft().ToString(): string.Empty;
		}
		
		if(playerGUI.clipsGUI != null) {
			playerGUI.clipsGUI.text = (weapons[currentWeapon].weapon != null)? weapons[currentWeapon].weapon.GetClips().ToString(): string.Empty;
		}
		
		if(playerGUI.itemsGUI != null) {
			playerGUI.itemsGUI.text = (GameStatus.itemsFound > 0)? GameStatus.itemsFound.ToString(): string.Empty;
		}
		
		if(playerGUI.enemiesGUI != null) {
			playerGUI.enemiesGUI.text = (GameStatus.enemiesKilled > 0)? "Enemies: "+ GameStatus.enemiesKilled: string.Empty;
		}
		
		if(playerGUI.bossesGUI != null) {
			playerGUI.bossesGUI.text = (GameStatus.bossesKilled > 0)? "Bosses: "+ GameStatus.bossesKilled: string.Empty;
		}

		if(playerGUI.scoreGUI != null) {
			playerGUI.scoreGUI.text = (GameStatus.levelScore > 0)? "Money: "+ GameStatus.levelScore: string.Empty;
		}
	}
	
	//----------------------------------------

	public virtual void UpdateInventory() {
		// Cycling the inventory requires the inventory GUI object to be active.
		inventoryShown = (playerGUI.inventoryGUI != null && playerGUI.inventoryGUI.gameObject.activeSelf);
		
		// Scans forward from the slot after the current one and stops assigning at the first
		// non-empty slot. With amounts [1,0,3,2] and current 0, it selects 2. With no match, the
		// selection stays.
		if(inventoryShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") > 0.5f || Input.GetButtonDown("NextItem") || nextInventory)) {
			joystickAxe5 = true;
			nextInventory = true;
			
			for (int i = currentInventory + 1; i < inventory.Length; i++) {
				if(nextInventory && inventory[i].amount > 0) {
					currentInventory = i;
					nextInventory = false;
				}
			}
			
			nextInventory = false;
			
		} else if(inventoryShown && (!joystickAxe5 && Input.GetAxis("JoystickAxe5") < -0.5f || Input.GetButtonDown("PreviousItem") || previousInventory)) {
			joystickAxe5 = true;
			previousInventory = true;
			
			for (int i = currentInventory - 1; i >= 0; i--) {
				if(previousInventory && inventory[i].amount > 0) {
					currentInventory = i;
					previousInventory = false;
					
				}
			}
			
			previousInventory = false;
		} else if(joystickAxe5 && Input.GetAxis("JoystickAxe5") == 0) {
			joystickAxe5 = false;
		}

		if(!isDead) {
			// By operator precedence, the UseInventory button works even while the inventory GUI
			// is hidden. The stick and UseInventory() calls need it shown.
			if(inventoryShown && (!joystickAxe6 && Input.GetAxis("JoystickAxe6") > 0.5f || useInventory) || Input.GetButtonDown("UseInventory")) {
				joystickAxe6 = true;
				
				if(inventory[currentInventory].inventoryType == PickupType.HealthBag) {
					// Nothing happens when health is within 1 point of full.
					if(inventory[currentInventory].amount > 0 && !(playerHealth.hitPoints >= playerHealth.maximumHitPoints - 1)) {
						// A bag heals nothing while oxygen or food is exhausted.
						int points = (!(playerHealth.oxigenAmount <= 0) && playerHealth.foodAmount > 0)? inventory[currentInventory].points: 0;

						// Healing is capped at the missing health. A 50-point bag used at 80 of
						// 100 heals 20 and keeps 30 points.
						points = Mathf.Min(points, Mathf.RoundToInt(playerHealth.maximumHitPoints - playerHealth.hitPoints));
						
						InfoText("Health + "+ points);

						// The GetHealth message is sent only when at least half the maximum was
						// missing and the heal is at least 10% of it.
						if(!(playerHealth.maximumHitPoints - playerHealth.hitPoints < playerHealth.maximumHitPoints * 0.5f) && !(points < playerHealth.maximumHitPoints * 0.1f)) {
							SendMessage("GetHealth", SendMessageOptions.DontRequireReceiver);
						}
						
						playerHealth.hitPoints += points;
						playerHealth.hitPoints = Mathf.Min(playerHealth.hitPoints, playerHealth.maximumHitPoints);

						inventory[currentInventory].points -= points;
						// A drained item is consumed and the slot's points reset for the next
						// item, and the selection moves on if the slot emptied.
						if(inventory[currentInventory].points <= 0) {
							inventory[currentInventory].points = (int)inventory[currentInventory].maxPoints;
							inventory[currentInventory].amount--;
							SelectNextInventory();
						}
					}
				} else if(inventory[currentInventory].inventoryType == PickupType.Food) {
					if(inventory[currentInventory].amount > 0 && !(playerHealth.foodAmount >= playerHealth.maxFoodAmount - 1)) {
						
						int points = Mathf.Min(inventory[currentInventory].points, Mathf.RoundToInt(playerHealth.maxFoodAmount - playerHealth.foodAmount));
						
						InfoText("Hunger - "+ points);
						
						SendMessage("GetFood", SendMessageOptions.DontRequireReceiver);
						
						// Eating while food is at zero restores full health as well.
						if(!(playerHealth.foodAmount > 0)) {
							playerHealth.hitPoints = playerHealth.maximumHitPoints;
						}
						
						playerHealth.foodAmount += points;
						playerHealth.foodAmount = Mathf.Min(playerHealth.foodAmount, playerHealth.maxFoodAmount);
						
						inventory[currentInventory].points -= points;
						if(inventory[currentInventory].points <= 0) {
							inventory[currentInventory].points = (int)inventory[currentInventory].maxPoints;
							inventory[currentInventory].amount--;
							SelectNextInventory();
						}
					}
				} else if(inventory[currentInventory].inventoryType == PickupType.Drugs) {
					if(inventory[currentInventory].amount > 0) {
						StartCoroutine(UseDrugs());
					}
				}
				
				// The early return skips this frame's release check of the axis 6 latch.
				useInventory = false;
				return;
			}
		}
		
		if(joystickAxe6 && Input.GetAxis("JoystickAxe6") == 0) {
			joystickAxe6 = false;
		}
	}

	//----------------------------------------

	public virtual IEnumerator UseDrugs() {
		// Does nothing while slow motion is already active, for example during Die, so the effects
		// never stack.
		if(timeScaler == null || timeScaler.timeMultiplier != 1) {
			yield break;
		}

		InfoText(inventory[currentInventory].inventoryName+" used");
		SendMessage("GetFood", SendMessageOptions.DontRequireReceiver);

		// Food is restored as with Food items, but the whole item is consumed at once regardless
		// of its points.
		int pillsAmount = Mathf.Min(inventory[currentInventory].points, Mathf.RoundToInt(playerHealth.maxFoodAmount - playerHealth.foodAmount));
		
		if(!(playerHealth.foodAmount > 0)) {
			playerHealth.hitPoints = playerHealth.maximumHitPoints;
		}

		playerHealth.foodAmount += pillsAmount;
		playerHealth.foodAmount = Mathf.Min(playerHealth.foodAmount, playerHealth.maxFoodAmount);
		inventory[currentInventory].amount--;
		SelectNextInventory();

		timeScaler.timeMultiplier = 0.25f;
		for(int i = 0; i < drugsEffects.Count; i++) {
			drugsEffects[i].enabled = GameStatus.enableEffects;
		}

		yield return new WaitForSeconds(15);

		timeScaler.timeMultiplier = 1;
		for(int i = 0; i < drugsEffects.Count; i++) {
			drugsEffects[i].enabled = false;
		}
	}

	//----------------------------------------

	public virtual void SelectNextInventory() {
		// Moves only when the current slot holds exactly zero. It searches forward first and then
		// backward. With [0,2,0] and current 2, it lands on 1. If every slot is empty, the
		// selection stays.
		if(inventory[currentInventory].amount == 0) {
			int i;

			for (i = currentInventory; i < inventory.Length; i++) {
				if(inventory[i].amount > 0) {
					currentInventory = i;
					return;
				}
			}

			for (i = currentInventory; i >= 0; i--) {
				if(inventory[i].amount > 0) {
					currentInventory = i;
					return;
				}
			}
		}
	}

	//----------------------------------------

	public virtual int GetInventoryCount(PickupType invType) {
		// Sums the amounts of every slot of the given type.
		int invCount = 0;

		foreach (Inventory inv in inventory) {
			if(inv.inventoryType == invType) {
				invCount += inv.amount;
			}
		}

		return invCount;
	}

	//----------------------------------------

	public virtual void NextInventory() {
		// Requests are recorded only while the inventory GUI is shown, and the next
		// UpdateInventory carries them out.
		if(inventoryShown) {
			nextInventory = true;
		}
	}
	
	public virtual void PreviousInventory() {
		if(inventoryShown) {
			previousInventory = true;
		}
	}

	public virtual void UseInventory() {
		if(inventoryShown) {
			useInventory = true;
		}
	}
	
	/// <summary>
	/// Counts owned droppable weapons, then subtracts one per switch pair whose two halves are both
	/// owned. Two paired weapons plus one unpaired weapon give 3 − 1 = 2.
	/// </summary>
	public virtual int GetWeaponsCount() {
		int count = 0;

		for(int i = 0; i < weapons.Length; i++) {
			if(weapons[i].hasWeapon && weapons[i].droppableWeapon != null) {
				count++;
			}
		}

		for(int i = 0; i < switchWeapons.Length; i++) {
			if(switchWeapons[i].primaryWeapon != null && weapons[switchWeapons[i].primaryIndex].hasWeapon && switchWeapons[i].secondaryWeapon != null && weapons[switchWeapons[i].secondaryIndex].hasWeapon) {
				count--;
			}
		}

		return count;
	}

	//----------------------------------------

	public virtual bool IsSameWeapon(int index, int otherIndex) {
		// True when both indexes belong to the same switch pair. An index that matches otherIndex
		// but is in no pair gives false.
		for(int i = 0; i < switchWeapons.Length; i++) {
			if(switchWeapons[i].primaryIndex == index || switchWeapons[i].secondaryIndex == index) {
				if(switchWeapons[i].primaryIndex == otherIndex || switchWeapons[i].secondaryIndex == otherIndex) {
					return true;
				}
			}
		}

		return false;
	}

	//----------------------------------------

	public virtual int FindPrimary(int index) {
		// Maps either half of a pair to the pair's primary index, and returns an unpaired index
		// unchanged.
		for(int i = 0; i < switchWeapons.Length; i++) {
			if(switchWeapons[i].primaryIndex == index || switchWeapons[i].secondaryIndex == index) {
				return switchWeapons[i].primaryIndex;
			}
		}

		return index;
	}

	//----------------------------------------

	public virtual void ActivateWeapon(int index, bool has, bool activated) {
		// Ownership is set for both halves of the pair, but only the half matching index is shown
		// or hidden.
		for(int i = 0; i < switchWeapons.Length; i++) {
			if(switchWeapons[i].primaryIndex == index || switchWeapons[i].secondaryIndex == index) {
				if(switchWeapons[i].primaryWeapon != null) {
					weapons[switchWeapons[i].primaryIndex].hasWeapon = has;
					if(switchWeapons[i].primaryIndex == index) {
						switchWeapons[i].primaryWeapon.SetActive(activated);
					}
				}

				if(switchWeapons[i].secondaryWeapon != null) {
					weapons[switchWeapons[i].secondaryIndex].hasWeapon = has;
					if(switchWeapons[i].secondaryIndex == index) {
						switchWeapons[i].secondaryWeapon.SetActive(activated);
					}
				}
			}
		}
	}

	//----------------------------------------

	public virtual void Drop(int index, bool doSelect) {
		// A weapon without a droppable prefab is kept. When a new weapon is to be selected, the
		// last carried weapon cannot be dropped.
		if(weapons[index].droppableWeapon == null || doSelect && GetWeaponsCount() < 2) {
			return;
		}

		ActivateWeapon(index, false, false);
		
		Rigidbody rBody = Spawner.Spawn(weapons[index].droppableWeapon.gameObject, weapons[index].dropPosition.position, weapons[index].dropPosition.rotation).GetComponent<Rigidbody>();
		// Thrown with the player's velocity plus a forward push of 0.8 to 1.25 times dropSpeed.
		rBody.velocity = controller.velocity + t.forward * Random.Range(0.8f, 1.25f) * weapons[index].dropSpeed;
		
		rBody.gameObject.BroadcastMessage("SetAmount", 0, SendMessageOptions.DontRequireReceiver);
		
		// The pickup ignores the player's collider for two seconds so the throw is not blocked.
		StartCoroutine(HandleCollisions(rBody.gameObject));
		
		if(doSelect) {
			// Picks the highest-indexed weapon still owned, then maps it to its pair's primary
			// index.
			for(int i = 0; i < weapons.Length; i++) {
				if(weapons[i].hasWeapon) {
					currentWeapon = i;
				}
			}

			currentWeapon = FindPrimary(currentWeapon);
			BroadcastMessage("SelectCurrentWeapon", currentWeapon);
		}
	}
	
	//----------------------------------------
	
	public virtual IEnumerator Action() {
		if(action == true) {
			// A call while the flag is raised clears it immediately.
			action = false;
			yield break;
		}

		// Raised at the frame's end, so each reader's Update sees it once, wherever in the frame
		// the call came.
		yield return new WaitForEndOfFrame();
		action = true;
		// Yielding a bool waits one frame, so the flag stays true for exactly one frame.
		yield return action;
		action = false;
	}

	//----------------------------------------

	public virtual void InfoText(string text) {
		if(playerGUI.infoTextGUI != null) {
			// The info text object must carry a TimedFadeText component.
			playerGUI.infoTextGUI.GetComponent<TimedFadeText>().Fade(text);
		}
	}

	//----------------------------------------

	public virtual void HidePlayer(bool hide) {
		hidePlayer = hide;
		if(hide == true) {
			hiddenBehaviours = GetComponents<Behaviour>();
		}

		foreach(Behaviour behaviour in hiddenBehaviours) {
			// This component keeps its enabled state, so its own Update and LateUpdate keep
			// running and OnEnable does not re-run Start on unhide.
			if(behaviour != this) {
				behaviour.enabled = !hide;
			}
		}
	
		int i;
		for(i = 0; i < t.childCount; i++) {
			// On unhide the armor child reappears only if armor is still worn.
			if(!hide && t.GetChild(i).gameObject == playerHealth.armorObject) {
				playerHealth.armorObject.SetActive(playerHealth.hasArmor);
			} else {
				t.GetChild(i).gameObject.SetActive(!hide);
			}
		}

		// Every player audio source, including inactive ones, has its pitch reset to 1 on unhide.
		if(!hide) {
			foreach(AudioSource source in audioSources) {
				source.pitch = 1;
			}
		}
	}
	
	//----------------------------------------
	
	public virtual IEnumerator HandleCollisions(GameObject go) {
		Collider[] colliders = go.GetComponentsInChildren<Collider>();

		foreach(Collider c in colliders) {
			// Collisions between the player's collider and every collider on the object are
			// ignored for two seconds.
			Physics.IgnoreCollision(c, col, true);
		}

		yield return new WaitForSeconds(2);
		
		// The restore is skipped if the object was destroyed in the meantime.
		if(go != null) {
			foreach(Collider c in colliders) {
				Physics.IgnoreCollision(c, col, false);
			}
		}
	}
	
	//----------------------------------------
	
	public virtual void CopyTransformsRecurse(Transform src, Transform dst) {
		Collider dstCol = dst.GetComponent<Collider>();
		// Corpse colliders ignore the player collider where the matching player part is active.
		if(dstCol != null && src.gameObject.activeInHierarchy) {
			Physics.IgnoreCollision(dstCol, col);
		}
		
		dst.position = src.position;
		dst.rotation = src.rotation;
		
		// Children are matched by name among the source's direct children. A corpse child with no
		// match keeps its spawned pose.
		for(int i = 0; i < dst.childCount; i++) {
			Transform dstChild = dst.GetChild(i);
			Transform srcChild = src.Find(dstChild.name);
			if(srcChild != null) {
				CopyTransformsRecurse(srcChild, dstChild);
			}
		}
	}
}

using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's voice and eyes. It says a line on pickups (GetHealth, GetLife, GetFood, GetItem),
/// at a locked door (NoKey), at scripted triggers (TriggeredSound), when an enemy comes into sight
/// and when a new friend is met, and it speaks the squad orders (SayCommand, SayCommandWhere).
/// It notes the nearest friend in sight (friend, friendDistance: RecruitFriend offers him) and
/// whether the player sees an enemy (wasDetected: the level's fight state and triggers).
/// It also keeps the auto-aim state that the cameras, weapons and animation read: with
/// GameStatus.autoAim.autoAiming on and the current weapon allowing it, `enemy` is the Enemy-tagged
/// target in sight and range nearest to the aim (the camera's, or the player's facing with
/// relativeToPlayer); with isSelectable the target stays locked until the player picks another
/// (tap or click on an enemy). It is cleared when the target dies or goes out of sight or range.
/// </summary>
[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Speech")]
public class PlayerSpeech : MonoBehaviour
{
	public Commands commands = new Commands();
	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;
	public AudioSource voice;
	public float detectionRange = 50.0F;
	public AudioClip[] detectionSound = new AudioClip[0];
	public float detectionInterval = 10.0F;
	public float friendRange = 20.0F;
	public AudioClip[] friendSound = new AudioClip[0];
	public AudioClip[] healthSound = new AudioClip[0];
	public AudioClip[] lifeSound = new AudioClip[0];
	public AudioClip[] foodSound = new AudioClip[0];
	public AudioClip[] itemSound = new AudioClip[0];
	public AudioClip[] noKeySound = new AudioClip[0];
	public AudioClip[] triggeredSound = new AudioClip[0];
	public float autoAimRange = 50.0F;
	public float autoAimAngle = 60.0F;
	[HideInInspector]
	public Transform friend;
	[HideInInspector]
	public float friendDistance = Mathf.Infinity;
	[HideInInspector]
	public List<Transform> detectedFriends = new List<Transform>();
	[HideInInspector]
	public bool wasDetected;
	
	// A voice line (or the player's damage effect, see Player) is playing.
	[NonSerialized]
	public static bool playing;
	// Auto-aim state, written here every frame (fightCam* and currEnemy by TPSAnimation).
	[NonSerialized]
	public static bool autoAim;
	[NonSerialized]
	public static Transform enemy;
	[NonSerialized]
	public static Transform currEnemy;
	[NonSerialized]
	public static Vector3 targetDir = Vector3.forward;
	[NonSerialized]
	public static Quaternion enemyRotation = Quaternion.identity;
	[NonSerialized]
	public static bool downSight;
	[NonSerialized]
	public static bool tpsView;
	[NonSerialized]
	public static Vector3 fightCamDir;
	[NonSerialized]
	public static Vector3 fightCamNewDir;
	[NonSerialized]
	public static Quaternion fightCamRot = Quaternion.identity;
	[NonSerialized]
	public static Quaternion fightCamNewRot = Quaternion.identity;
	
	Transform t;
	Player player;
	AudioSource au;
	Transform detectedEnemy;
	AutoAim options;
	float detectionTimer = -1.0F;
	float vol = 1.0F;
	
	public virtual void Awake ()
	{
		t = transform;
		player = GetComponent<Player>();
		au = GetComponent<AudioSource>();
		
		if (au != null)
		{
			vol = au.volume;
		}
		
		ClearStatics();
	}
	
	public virtual void OnDisable ()
	{
		// The statics outlive this player: a new level or a replaced player starts clean.
		ClearStatics();
	}
	
	public static void ClearStatics ()
	{
		playing = false;
		autoAim = false;
		enemy = null;
		currEnemy = null;
		targetDir = Vector3.forward;
		enemyRotation = Quaternion.identity;
		downSight = false;
		tpsView = false;
	}
	
	public virtual void Update ()
	{
		UpdateView();
		
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		
		FindFriend();
		DetectEnemies(enemies);
		UpdateAutoAim(enemies);
	}
	
	// ---------------------------------------------------------------- view
	
	public virtual Transform AimTransform ()
	{
		if (player != null && player.camTransform != null)
		{
			return player.camTransform;
		}
		
		return Camera.main != null? Camera.main.transform: t;
	}
	
	public virtual void UpdateView ()
	{
		bool fps = player != null && player.fpsCam != null;
		bool tps = player != null && player.fpsCam == null && player.tpsCam != null;
		
		downSight = fps? FPSCamera.downSight: tps && TPSCamera.downSight;
		tpsView = tps && player.tpsCam.startThirdPerson && !TPSCamera.downSight;
	}
	
	// ---------------------------------------------------------------- sight
	
	/// <summary>
	/// True when target is within distanceToTarget of the player and the first thing on the line
	/// from the player's eyes (lookFrom) to it is the target itself. The player's own colliders and
	/// triggers do not block the view.
	/// </summary>
	public virtual bool CanSeeTarget (Transform target, float distanceToTarget)
	{
		if (t == null)
		{
			t = transform;
		}
		
		if (target == null || !target.gameObject.activeInHierarchy || Vector3.Distance(t.position, target.position) > distanceToTarget)
		{
			return false;
		}
		
		Vector3 from = lookFrom != null? lookFrom.position: t.position;
		Vector3 direction = target.position - from;
		float distance = direction.magnitude;
		
		if (distance < 0.001F)
		{
			return true;
		}
		
		RaycastHit[] hits = Physics.RaycastAll(from, direction / distance, distance + 0.01F, lookFromLayerMask.value);
		Transform first = null;
		float firstDistance = Mathf.Infinity;
		
		foreach (RaycastHit hit in hits)
		{
			if (hit.transform == null || hit.transform.root == t.root || (hit.collider != null && hit.collider.isTrigger && hit.transform != target))
			{
				continue;
			}
			
			if (hit.distance < firstDistance)
			{
				firstDistance = hit.distance;
				first = hit.transform;
			}
		}
		
		return first == target;
	}
	
	public virtual void FindFriend ()
	{
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		Transform closest = null;
		float closestDistance = Mathf.Infinity;
		
		foreach (GameObject f in friends)
		{
			Transform ft = f.transform;
			
			if (ft.root == t.root)
			{
				continue;
			}
			
			float distance = Vector3.Distance(t.position, ft.position);
			
			if (distance < closestDistance && CanSeeTarget(ft, friendRange))
			{
				closest = ft;
				closestDistance = distance;
			}
		}
		
		friend = closest;
		friendDistance = closestDistance;
		
		for (int i = detectedFriends.Count - 1; i >= 0; i--)
		{
			if (detectedFriends[i] == null)
			{
				detectedFriends.RemoveAt(i);
			}
		}
		
		// A friend met for the first time gets a greeting.
		if (friend != null && !detectedFriends.Contains(friend))
		{
			detectedFriends.Add(friend);
			StartCoroutine(MaySpeak(friendSound, 0.3F));
		}
	}
	
	public virtual void DetectEnemies (GameObject[] enemies)
	{
		bool seen = false;
		
		foreach (GameObject e in enemies)
		{
			if (IsAlive(e.transform) && CanSeeTarget(e.transform, detectionRange))
			{
				seen = true;
				break;
			}
		}
		
		// The detection line is said when enemies come into sight, at most once per interval.
		if (seen && !wasDetected && Time.time > detectionTimer)
		{
			StartCoroutine(MaySpeak(detectionSound, 0.3F));
			detectionTimer = Time.time + UnityEngine.Random.Range(0.75F, 1.25F) * detectionInterval;
		}
		
		wasDetected = seen;
	}
	
	public virtual bool IsAlive (Transform target)
	{
		if (target == null || !target.gameObject.activeInHierarchy || !target.CompareTag("Enemy"))
		{
			return false;
		}
		
		CharacterDamage cd = target.root.GetComponent<CharacterDamage>();
		
		return cd == null || !cd.isDead;
	}
	
	// ---------------------------------------------------------------- auto-aim
	
	public virtual bool AutoAimOn ()
	{
		GameStatus gameStatus = (player != null && player.gameStatus != null)? player.gameStatus: LevelStatus.gameStatus;
		// The game's auto-aim options, kept for the target choice that follows.
		options = gameStatus != null? gameStatus.autoAim: null;
		
		if (options == null || !options.autoAiming)
		{
			return false;
		}
		
		if (player == null)
		{
			return true;
		}
		
		if (player.isDead || player.weapons == null || player.currentWeapon < 0 || player.currentWeapon >= player.weapons.Length)
		{
			return false;
		}
		
		Weapons weapon = player.weapons[player.currentWeapon];
		
		// The weapon in hand must allow it: no auto-aim with bare hands or a weapon that turns it
		// off.
		return weapon != null && weapon.weapon != null && weapon.enableAutoAiming;
	}
	
	public virtual bool IsValidTarget (Transform target)
	{
		return IsAlive(target) && CanSeeTarget(target, autoAimRange);
	}
	
	/// <summary>
	/// The angle between the aim and the target: from the camera along its view, or with
	/// relativeToPlayer from the player along his facing (turn only).
	/// </summary>
	public virtual float AimAngle (Transform target)
	{
		if (options.relativeToPlayer)
		{
			Vector3 forward = t.forward;
			Vector3 direction = target.position - t.position;
			forward.y = 0;
			direction.y = 0;
			return Vector3.Angle(forward, direction);
		}
		
		Transform aim = AimTransform();
		return Vector3.Angle(aim.forward, target.position - aim.position);
	}
	
	/// <summary>
	/// The valid target within autoAimAngle of the aim that is nearest to the aim, or null.
	/// </summary>
	public virtual Transform NearestTarget (GameObject[] enemies)
	{
		Transform nearest = null;
		float nearestAngle = 0;
		
		foreach (GameObject e in enemies)
		{
			Transform et = e.transform;
			
			if (!IsValidTarget(et))
			{
				continue;
			}
			
			float angle = AimAngle(et);
			
			if (angle <= autoAimAngle && (nearest == null || angle < nearestAngle))
			{
				nearest = et;
				nearestAngle = angle;
			}
		}
		
		return nearest;
	}
	
	public virtual void UpdateAutoAim (GameObject[] enemies)
	{
		autoAim = AutoAimOn();
		
		if (!autoAim)
		{
			enemy = null;
		}
		else
		{
			// A dead, hidden or out-of-range target is dropped at once.
			if (enemy != null && !IsValidTarget(enemy))
			{
				enemy = null;
			}
			
			if (options.isSelectable)
			{
				Transform picked = PickedTarget();
				
				if (picked != null)
				{
					enemy = picked;
				}
			}
			
			// In selectable mode the target stays locked; only without one is the nearest to the aim taken.
			if (!options.isSelectable || enemy == null)
			{
				enemy = NearestTarget(enemies);
			}
		}
		
		Transform aim = AimTransform();
		
		targetDir = (enemy != null)? (enemy.position - aim.position).normalized: aim.forward;
		
		// The turn the player takes under auto-aim: toward the target, or the camera's turn.
		Vector3 direction = aim.forward;
		
		if (enemy != null)
		{
			direction = enemy.root.position - t.position;
		}
		else if (player != null && player.tpsAnim != null)
		{
			direction = player.tpsAnim.camRotation * Vector3.forward;
		}
		
		direction.y = 0;
		
		if (direction.sqrMagnitude > 0.0001F)
		{
			enemyRotation = Quaternion.LookRotation(direction, Vector3.up);
		}
	}
	
	/// <summary>
	/// In selectable mode, a touch or click on an enemy in reach picks it.
	/// </summary>
	public virtual Transform PickedTarget ()
	{
		Camera cam = Camera.main;
		
		if (cam == null)
		{
			return null;
		}
		
		Vector3 screenPoint;
		
		if (Input.touchCount != 0)
		{
			Touch touch = Input.GetTouch(0);
			
			if (touch.phase != TouchPhase.Began)
			{
				return null;
			}
			
			screenPoint = touch.position;
		}
		else if (Input.GetMouseButtonDown(0))
		{
			screenPoint = Input.mousePosition;
		}
		else
		{
			return null;
		}
		
		RaycastHit hit = new RaycastHit();
		
		if (!Physics.Raycast(cam.ScreenPointToRay(screenPoint), out hit, autoAimRange * 2, lookFromLayerMask.value))
		{
			return null;
		}
		
		Transform hitTransform = hit.transform;
		
		if (hitTransform.CompareTag("Enemy"))
		{
			return IsValidTarget(hitTransform)? hitTransform: null;
		}
		
		// A hit on an enemy's body picks its Enemy-tagged part.
		foreach (Transform part in hitTransform.root.GetComponentsInChildren<Transform>())
		{
			if (part.CompareTag("Enemy") && IsValidTarget(part))
			{
				return part;
			}
		}
		
		return null;
	}
	
	// ---------------------------------------------------------------- voice
	
	/// <summary>
	/// Says one of the lines after delay, unless another line is playing or the player is dead.
	/// </summary>
	public virtual IEnumerator MaySpeak (AudioClip[] sound, float delay)
	{
		if (sound == null || sound.GetLength(0) == 0)
		{
			yield break;
		}
		
		yield return new WaitForSeconds(delay);
		
		if (playing || (player != null && player.isDead))
		{
			yield break;
		}
		
		AudioClip clip = sound[UnityEngine.Random.Range(0, sound.GetLength(0))];
		
		if (clip != null)
		{
			yield return StartCoroutine(Say(clip));
		}
	}
	
	/// <summary>
	/// Plays the line on the voice source (or as a one-shot on the player's own source, which his
	/// breathing and footsteps use) and keeps `playing` set for its length.
	/// </summary>
	public virtual IEnumerator Say (AudioClip clip)
	{
		if (clip == null)
		{
			yield break;
		}
		
		if (voice != null)
		{
			voice.clip = clip;
			voice.Play();
		}
		else if (au != null)
		{
			au.PlayOneShot(clip, vol);
		}
		else
		{
			yield break;
		}
		
		playing = true;
		yield return new WaitForSeconds(clip.length);
		
		if (voice == null || voice.clip == clip)
		{
			playing = false;
		}
	}
	
	/// <summary>
	/// A squad order: the recruit's number (none when index is -1, all recruits), then the order:
	/// 1 move to, 2 return, 3 cease fire, 4 fire at will, 5 dismiss.
	/// </summary>
	public virtual IEnumerator SayCommand (int command, int index)
	{
		if (commands == null)
		{
			yield break;
		}
		
		if (index >= 0 && commands.numberedSound != null && index < commands.numberedSound.Length && commands.numberedSound[index] != null)
		{
			yield return StartCoroutine(Say(commands.numberedSound[index]));
		}
		
		AudioClip order = null;
		
		switch (command)
		{
			case 1:
				order = commands.moveToSound;
				break;
			case 2:
				order = commands.returnSound;
				break;
			case 3:
				order = commands.ceaseFireSound;
				break;
			case 4:
				order = commands.fireAtWillSound;
				break;
			case 5:
				order = commands.dismissSound;
				break;
		}
		
		yield return StartCoroutine(Say(order));
	}
	
	/// <summary>
	/// Said when the destination of a move order has been picked.
	/// </summary>
	public virtual IEnumerator SayCommandWhere ()
	{
		if (commands != null)
		{
			yield return StartCoroutine(Say(commands.thereSound));
		}
	}
	
	/// <summary>
	/// A scripted line from a PlayerSpeechTrigger; it is always said.
	/// </summary>
	public virtual void TriggeredSound (int index)
	{
		if (triggeredSound != null && index >= 0 && index < triggeredSound.Length && triggeredSound[index] != null)
		{
			StartCoroutine(Say(triggeredSound[index]));
		}
	}
	
	public virtual void GetHealth ()
	{
		StartCoroutine(MaySpeak(healthSound, 0.3F));
	}
	
	public virtual void GetLife ()
	{
		StartCoroutine(MaySpeak(lifeSound, 0.3F));
	}
	
	public virtual void GetFood ()
	{
		StartCoroutine(MaySpeak(foodSound, 0.3F));
	}
	
	public virtual void GetItem ()
	{
		StartCoroutine(MaySpeak(itemSound, 0.3F));
	}
	
	public virtual void NoKey ()
	{
		StartCoroutine(MaySpeak(noKeySound, 0.1F));
	}
	
	public virtual void Main () {}
}

/*
 * Tracks a character's hit points, its water state each frame, pain and gasp sounds, regeneration,
 * drowning and death. ApplyDamage and UnderwaterDamage lower hitPoints and, at zero, send
 * "Detonate". Detonate is a coroutine that counts the kill, may play a death animation, and spawns
 * a dead replacement posed like the body. It then destroys the character, or hides it and respawns
 * it. gotHitTimer is shared by all pain and gasp clips so they never overlap. weaponIndex arrives
 * through SetWeapon broadcasts and is passed back through SelectWeapon to the replacement or to
 * the respawned character.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Extensions = UnityScript.Lang.Extensions;

/// <summary>
/// Describes one hit; ApplyDamage overwrites heavyDamage from its own thresholds, so the caller's
/// value is replaced there.
/// </summary>
[Serializable]
public class DamageInfo
{
	[NonSerialized]
	public float damage;
	[NonSerialized]
	public Vector3 direction;
	[NonSerialized]
	public DamageType damageType;
	[NonSerialized]
	public bool heavyDamage;

	public DamageInfo(float damage, Vector3 direction, DamageType damageType, bool heavyDamage)
	{
		this.damage = damage;
		this.direction = direction;
		this.damageType = damageType;
		this.heavyDamage = heavyDamage;
	}
}

[Serializable]
[AddComponentMenu("Shooter Engine/Enemy/Character Damage")]
public class CharacterDamage : MonoBehaviour
{
	public float maximumHitPoints = 100f;
	public float hitPoints = 100f;
	public bool regenerateHealth = true;
	public float regeneratingSpeed = 2f;
	public bool underwaterDamage = true;
	public float maxUnderwaterTime = 30f;
	public float underwaterDamageSpeed = 5f;
	public Transform deadReplacement;
	public bool isRagdoll = true;
	public AudioClip painLittle;
	public AudioClip painBig;
	public AudioClip gaspLittle;
	public AudioClip gaspBig;
	public AudioClip[] dieSound;
	public bool respawn;
	public float respawnTime = 5f;
	public int lives = 5;
	public bool isEnemy = true;
	public bool isBoss;
	public int score;
	public bool showScoreInfo;

	[NonSerialized]
	public WaterInteractions waterScript;
	[NonSerialized]
	public FootPrints footprintsScript;
	[NonSerialized]
	public bool inWater;
	[NonSerialized]
	public bool underWater;
	[NonSerialized]
	public bool isDead;
	/// <summary>
	/// Seconds Detonate waits after sending PlayDamageAnim before swapping in the replacement; it
	/// is not assigned in this class.
	/// </summary>
	[NonSerialized]
	public float deathTime;
	[NonSerialized]
	public GameObject respawnObject;
	/// <summary>
	/// Stays -1 until a SetWeapon broadcast arrives.
	/// </summary>
	[NonSerialized]
	public int weaponIndex = -1;

	private Transform t;
	private Collider col;
	private CharacterController controller;
	private AudioSource[] aus;
	private Behaviour[] coms;
	private float underwaterTimer;
	/// <summary>
	/// Time.time before which no new pain or gasp clip may start; each clip pushes it 2 to 3 clip
	/// lengths ahead, so a 0.5 s clip blocks the next one for 1 to 1.5 s.
	/// </summary>
	private float gotHitTimer = -1f;
	/// <summary>
	/// Volume of this object's AudioSource, read in Start and reused for every one-shot and for the
	/// death sound.
	/// </summary>
	private float vol;

	public virtual void OnEnable()
	{
		t = transform;
		col = GetComponent<Collider>();
		// Re-enabling a dead character restores full health and collisions with the player.
		if (isDead)
		{
			hitPoints = maximumHitPoints;
			if (controller != null)
			{
				controller.detectCollisions = true;
				if (LevelStatus.player != null)
				{
					Physics.IgnoreCollision(LevelStatus.player.col, col, false);
				}
			}
			isDead = false;
		}
		// controller and aus are set only in Start, which runs after the first OnEnable, so the
		// pitch reset is skipped the first time; on later enables every child AudioSource,
		// inactive ones included, gets pitch 1.
		if (controller != null)
		{
			int i = 0;
			while (i < aus.Length)
			{
				AudioSource audioSource = aus[i];
				audioSource.pitch = 1f;
				i++;
			}
		}
	}

	public virtual void Start()
	{
		controller = GetComponent<CharacterController>();
		waterScript = GetComponentInChildren<WaterInteractions>();
		footprintsScript = GetComponentInChildren<FootPrints>();
		aus = GetComponentsInChildren<AudioSource>(true);
		vol = GetComponent<AudioSource>().volume;
	}

	public virtual void Update()
	{
		// Prefers the child WaterInteractions; otherwise it tests against the level water height.
		// The controller's top is y + height/2 + center.y, so at y 0 with height 2 and center.y 1,
		// underWater needs waterLevel above 2. If neither source exists, the last values persist.
		if (waterScript != null && GameStatus.enableWaterEffects)
		{
			inWater = waterScript.inWater;
			underWater = waterScript.underWater;
		}
		else if (LevelStatus.underwaterScript != null)
		{
			inWater = t.position.y < LevelStatus.underwaterScript.waterLevel;
			underWater = controller != null && t.position.y + controller.height * 0.5f + controller.center.y < LevelStatus.underwaterScript.waterLevel;
		}
		if (footprintsScript != null)
		{
			footprintsScript.inWater = inWater;
			footprintsScript.underWater = underWater;
		}
		if (regenerateHealth || underwaterDamage)
		{
			UnderwaterDamage();
		}
	}

	public virtual void ApplyDamage(DamageInfo damageInfo)
	{
		// Dead or drained characters ignore further hits, so this method requests Detonate only
		// once.
		if (hitPoints <= 0 || isDead)
		{
			return;
		}
		hitPoints -= damageInfo.damage;
		hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
		// A hit is heavy when it leaves under 20% of the maximum or deals over 20% itself; with a
		// maximum of 100, a 25-point hit at full health is heavy, and so is any hit that leaves
		// under 20 points.
		if (hitPoints < maximumHitPoints * 0.2f || damageInfo.damage > maximumHitPoints * 0.2f)
		{
			damageInfo.heavyDamage = true;
			// The clip plays only after the shared cooldown has passed.
			if (painBig != null && !(Time.time <= gotHitTimer))
			{
				GetComponent<AudioSource>().PlayOneShot(painBig, vol);
				gotHitTimer = Time.time + UnityEngine.Random.Range(painBig.length * 2, painBig.length * 3);
			}
		}
		else
		{
			damageInfo.heavyDamage = false;
			if (painLittle != null && !(Time.time <= gotHitTimer))
			{
				GetComponent<AudioSource>().PlayOneShot(painLittle, vol);
				gotHitTimer = Time.time + UnityEngine.Random.Range(painLittle.length * 2, painLittle.length * 3);
			}
		}
		if (hitPoints <= 0)
		{
			SendMessage("Detonate", damageInfo);
			return;
		}
		// A zero direction skips the hit reaction.
		if (damageInfo.direction != Vector3.zero)
		{
			SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
		}
	}

	public virtual void UnderwaterDamage()
	{
		if (hitPoints <= 0 || isDead)
		{
			return;
		}
		// Regeneration applies while above water or while breath remains. Drowning damage starts
		// only once underwaterTimer reaches maxUnderwaterTime. With the defaults, that is 30 s of
		// breath and then 5 points per second, so a full 100 lasts 20 more seconds.
		if (regenerateHealth && (underwaterTimer < maxUnderwaterTime || !underWater))
		{
			hitPoints += Time.deltaTime * regeneratingSpeed;
			hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
		}
		else if (underwaterDamage && underWater && !(underwaterTimer < maxUnderwaterTime))
		{
			hitPoints -= Time.deltaTime * underwaterDamageSpeed;
			hitPoints = Mathf.Clamp(hitPoints, 0, maximumHitPoints);
			if (gaspBig != null && gaspLittle != null && !(Time.time <= gotHitTimer))
			{
				if (hitPoints < maximumHitPoints * 0.2f)
				{
					GetComponent<AudioSource>().PlayOneShot(gaspBig, vol);
					gotHitTimer = Time.time + UnityEngine.Random.Range(gaspBig.length * 2, gaspBig.length * 3);
				}
				else
				{
					GetComponent<AudioSource>().PlayOneShot(gaspLittle, vol);
					gotHitTimer = Time.time + UnityEngine.Random.Range(gaspLittle.length * 2, gaspLittle.length * 3);
				}
			}
			// Sent every frame while drowning.
			SendMessage("Danger", SendMessageOptions.DontRequireReceiver);
			if (hitPoints <= 0)
			{
				// A drowning death carries DamageType.Water and a zero direction, so Detonate
				// skips the death animation when the character is a ragdoll.
				SendMessage("Detonate", new DamageInfo(0, Vector3.zero, DamageType.Water, true));
			}
		}
		// The timer stops at the maximum and resets only after surfacing; with underwaterDamage
		// off it stays at zero, so regeneration never pauses underwater.
		if (underwaterDamage && underWater && underwaterTimer < maxUnderwaterTime)
		{
			underwaterTimer += Time.deltaTime;
		}
		else if (underwaterDamage && !underWater)
		{
			underwaterTimer = 0;
		}
	}

	public virtual IEnumerator Detonate(DamageInfo damageInfo)
	{
		// isDead is set first so repeated Detonate messages, ApplyDamage and UnderwaterDamage all
		// stop at once.
		if (!isDead)
		{
			isDead = true;
			// The respawn object hears RemoveEnemy only on the final death: no respawning, or the
			// last life, checked before lives is decremented.
			if (respawnObject != null && (!respawn || lives <= 1))
			{
				respawnObject.SendMessage("RemoveEnemy", gameObject, SendMessageOptions.DontRequireReceiver);
			}
			if (isEnemy)
			{
				GameStatus.enemiesKilled++;
			}
			if (isBoss)
			{
				GameStatus.bossesKilled++;
			}
			if (LevelStatus.player != null)
			{
				LevelStatus.player.levelStateMachine.LevelScore(score, showScoreInfo);
			}
			if (Extensions.get_length(dieSound) != 0)
			{
				LevelStatus.PlayAudioClip(dieSound[UnityEngine.Random.Range(0, Extensions.get_length(dieSound))], 1f, UnityEngine.Random.Range(0.9f, 1.1f), t.position, vol);
			}
			// Parsed as (not explosion and has direction) or not ragdoll; explosions and
			// directionless hits on a ragdoll go straight to the replacement with no wait.
			if (damageInfo.damageType != DamageType.Explosion && damageInfo.direction != Vector3.zero || !isRagdoll)
			{
				SendMessage("PlayDamageAnim", damageInfo, SendMessageOptions.DontRequireReceiver);
				yield return new WaitForSeconds(deathTime);
			}
			if (controller != null)
			{
				controller.detectCollisions = false;
			}
			if (LevelStatus.player != null)
			{
				Physics.IgnoreCollision(LevelStatus.player.col, col);
			}
			// The replacement is posed part by part like the living body, then told which weapon
			// to show.
			if (deadReplacement != null)
			{
				Transform replacement = Spawner.Spawn(deadReplacement.gameObject, t.position, t.rotation).GetComponent<Transform>();
				CopyTransformsRecurse(t, replacement);
				replacement.gameObject.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
			}
			if (!respawn)
			{
				Spawner.Destroy(gameObject);
			}
			else
			{
				// Starting at 5 lives gives four respawns, and the fifth death destroys the
				// object.
				lives--;
				if (lives <= 0)
				{
					Spawner.Destroy(gameObject);
				}
				else
				{
					// The character is hidden and moved to the current respawn point, taking only
					// its yaw and keeping its own pitch and roll.
					HideCharacter(true);
					t.position = Respawn.currentRespawn.transform.position;
					float respawnYaw = Respawn.currentRespawn.transform.rotation.eulerAngles.y;
					Quaternion rotation = t.rotation;
					Vector3 eulerAngles = rotation.eulerAngles;
					eulerAngles.y = respawnYaw;
					rotation.eulerAngles = eulerAngles;
					t.rotation = rotation;
					yield return new WaitForSeconds(respawnTime);
					// Collision with the player stays off until the player is at least 1 unit
					// away, so the character cannot appear inside the player.
					if (LevelStatus.player != null)
					{
						Physics.IgnoreCollision(LevelStatus.player.col, col);
						while (Vector3.Distance(t.position, LevelStatus.player.playerTransform.root.position) < 1f)
						{
							yield return null;
						}
						Physics.IgnoreCollision(LevelStatus.player.col, col, false);
					}
					HideCharacter(false);
					if (controller != null)
					{
						controller.detectCollisions = true;
					}
					hitPoints = maximumHitPoints;
					SendMessage("IsDead", SendMessageOptions.DontRequireReceiver);
					gameObject.BroadcastMessage("SelectWeapon", weaponIndex, SendMessageOptions.DontRequireReceiver);
					StartCoroutine_Auto(Respawn.currentRespawn.FireEffect());
					// isDead is cleared last, so hits during the respawn wait are ignored.
					isDead = false;
				}
			}
		}
		yield break;
	}

	public virtual void SetRespawn(GameObject respawn)
	{
		respawnObject = respawn;
	}

	/// <summary>
	/// Disables collision with the player, Friend and Enemy roots within 1 unit horizontally, with
	/// height ignored. Every 0.3 s it restores collision for those that have moved beyond 1 unit
	/// and drops them, and it drops destroyed ones outright. It ends when none remain.
	/// </summary>
	public virtual IEnumerator CheckCollisions()
	{
		List<Transform> characters = new List<Transform>();
		List<Transform> ignored = new List<Transform>();
		if (LevelStatus.player != null)
		{
			characters.Add(LevelStatus.player.playerTransform.root);
		}
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		int i = 0;
		while (i < friends.Length)
		{
			characters.Add(friends[i].transform.root);
			i++;
		}
		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
		int j = 0;
		while (j < enemies.Length)
		{
			characters.Add(enemies[j].transform.root);
			j++;
		}
		if (characters.Count == 0)
		{
			yield break;
		}
		int k = 0;
		while (k < characters.Count)
		{
			if (characters[k] != t && characters[k].GetComponent<Collider>() != null)
			{
				Vector3 flatPosition = characters[k].position;
				flatPosition.y = t.position.y;
				if (Vector3.Distance(t.position, flatPosition) <= 1f)
				{
					Physics.IgnoreCollision(characters[k].GetComponent<Collider>(), col);
					ignored.Add(characters[k]);
				}
			}
			k++;
		}
		if (ignored.Count == 0)
		{
			yield break;
		}
		while (ignored.Count > 0)
		{
			int l = 0;
			while (l < ignored.Count)
			{
				if (ignored[l] != null)
				{
					Vector3 flatPosition = ignored[l].position;
					flatPosition.y = t.position.y;
					if (Vector3.Distance(t.position, flatPosition) > 1f)
					{
						// An inactive character is dropped without its collision being restored.
						if (ignored[l].gameObject.activeSelf)
						{
							Physics.IgnoreCollision(ignored[l].GetComponent<Collider>(), col, false);
						}
						ignored.RemoveAt(l);
					}
				}
				else
				{
					ignored.RemoveAt(l);
				}
				l++;
			}
			yield return new WaitForSeconds(0.3f);
		}
	}

	/// <summary>
	/// Hiding caches every Behaviour so unhiding re-enables the same set. This component is skipped
	/// so the running Detonate coroutine continues. Unhiding activates every direct child, even one
	/// that was inactive before.
	/// </summary>
	public virtual void HideCharacter(bool hide)
	{
		if (hide == true)
		{
			coms = GetComponents<Behaviour>();
		}
		int i;
		for (int j = 0; j < Extensions.get_length(coms); j++)
		{
			if (coms[j] != this)
			{
				coms[j].enabled = !hide;
			}
		}
		for (i = 0; i < t.childCount; i++)
		{
			t.GetChild(i).gameObject.SetActive(!hide);
		}
	}

	/// <summary>
	/// Walks the replacement hierarchy, matching each child by name among the source's direct
	/// children; unmatched branches keep their spawned pose. Collisions between replacement parts
	/// and this character's collider are ignored.
	/// </summary>
	public virtual void CopyTransformsRecurse(Transform src, Transform dst)
	{
		Collider dstCollider = dst.GetComponent<Collider>();
		if (dstCollider != null && src.gameObject.activeInHierarchy)
		{
			Physics.IgnoreCollision(dstCollider, col);
		}
		dst.position = src.position;
		dst.rotation = src.rotation;
		if (dst.GetComponent<Renderer>() != null)
		{
			// A part hidden on the living body is hidden on the replacement; otherwise the
			// replacement takes its material.
			if (!src.gameObject.activeSelf)
			{
				dst.gameObject.SetActive(false);
			}
			else
			{
				dst.GetComponent<Renderer>().material = src.GetComponent<Renderer>().material;
			}
		}
		for (int i = 0; i < dst.childCount; i++)
		{
			Transform child = dst.GetChild(i);
			Transform srcChild = src.Find(child.name);
			if (srcChild != null)
			{
				CopyTransformsRecurse(srcChild, child);
			}
		}
	}

	/// <summary>
	/// Receives the index broadcast by AIWeapons.SelectWeapon.
	/// </summary>
	public virtual void SetWeapon(int index)
	{
		weaponIndex = index;
	}

	public virtual void Main()
	{
	}
}

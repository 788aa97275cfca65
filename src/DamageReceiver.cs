/*
 * Tracks hit points for a damageable object and drives its breakdown and death. ApplyDamage lowers
 * hitPoints. When the value first lands in the broken band (above zero, at most brokenPoints), it
 * starts effects, starts the Crew coroutine and may schedule a detonation. When it reaches zero or
 * less, it broadcasts DelayedDetonate, which plays the death sound, waits, and sends Detonate.
 * Detonate marks the object dead, updates counters and score, and hands the object back to
 * Spawner. If deadReplacement is set, it also spawns that prefab posed like the original. OnEnable
 * clears the dead state, so a pooled object can be reused.
 */
using Boo.Lang.Runtime;
using UnityScript.Lang;

/// <summary>
/// Damage receiver.
/// Implement script for anything that can be damaged like ship.
/// </summary>
[System.Serializable]
[UnityEngine.AddComponentMenu("Shooter Engine/Enemy/Damage Receiver")]
public class DamageReceiver : UnityEngine.MonoBehaviour
{
    public float maximumHitPoints;
    public float hitPoints;
    /// <summary>
    /// A hit that leaves hit points at or below this value, but still above zero, moves the
    /// receiver into the broken state.
    /// </summary>
    public float brokenPoints;
    public UnityEngine.GameObject brokenParticleEffect;
    public UnityEngine.AudioClip brokenSound;
    /// <summary>
    /// Seconds between breaking and detonation; at zero or less, a broken receiver only dies from
    /// further damage.
    /// </summary>
    public float brokenDelay;
    public float detonationDelay;
    public UnityEngine.AudioClip dieSound;
    public UnityEngine.Transform explosion;
    public float crewSpawnDelay;
    /// <summary>
    /// Local offsets read with the same index as crewPrefabs, so this array needs at least as many
    /// entries as crewPrefabs.
    /// </summary>
    public UnityEngine.Vector3[] crewSpawnPoints;
    public UnityEngine.Transform[] crewPrefabs;
    public UnityEngine.Transform deadReplacement;
    public bool detachChildren;
    public bool isEnemy;
    public bool isBoss;
    public int score;
    public bool showScoreInfo;
    [System.NonSerialized]
    public bool isDead;
    [System.NonSerialized]
    public bool broken;
    [System.NonSerialized]
    public UnityEngine.GameObject respawnObject;
    private UnityEngine.Transform t;
    private UnityEngine.Collider col;
    private UnityEngine.AudioSource[] aus;
    private bool crewSpawned;
    /// <summary>
    /// Stays -1 until SetWeapon is called; Detonate passes it to the dead replacement through
    /// SelectWeapon.
    /// </summary>
    private int weaponIndex;
    /// <summary>
    /// Read from this object's own AudioSource in Start; it stays 0 when there is none.
    /// </summary>
    private float vol;

    public DamageReceiver()
    {
        this.maximumHitPoints = 100f;
        this.hitPoints = 100f;
        this.brokenPoints = 10f;
        this.brokenDelay = 10f;
        this.crewSpawnDelay = 3f;
        this.detachChildren = true;
        this.isEnemy = true;
        this.weaponIndex = -1;
    }

    public virtual void OnEnable()
    {
        // A pooled receiver is re-enabled after Detonate, so its full hit points and flags are
        // restored here.
        if (this.isDead)
        {
            this.hitPoints = this.maximumHitPoints;
            this.isDead = false;
            this.broken = false;
            this.crewSpawned = false;
        }
        // Unity runs Start after the first OnEnable, so t and aus are still unset then, and this
        // pitch reset only runs on later enables.
        if (this.t != null)
        {
            var i = 0;
            while (i < this.aus.Length)
            {
                this.aus[i].pitch = 1f;
                ++i;
            }
        }
    }

    public virtual void Start()
    {
        this.t = this.transform;
        this.col = this.GetComponent<UnityEngine.Collider>();
        this.aus = this.GetComponentsInChildren<UnityEngine.AudioSource>(true);
        if (this.GetComponent<UnityEngine.AudioSource>() != null)
        {
            this.vol = this.GetComponent<UnityEngine.AudioSource>().volume;
        }
    }

    public virtual System.Collections.IEnumerator ApplyDamage(DamageInfo damageInfo)
    {
        // Once dead or at zero, further hits are ignored, so detonation is triggered only once
        // from this method.
        if (this.hitPoints <= 0 || this.isDead)
        {
            yield break;
        }
        this.hitPoints -= damageInfo.damage;
        // Example with the defaults of 100 hit points and brokenPoints 10: a hit of 92 leaves 8,
        // which breaks the receiver; a later hit of 10 leaves -2 and goes to the else branch.
        if (!this.broken && this.hitPoints > 0 && this.hitPoints <= this.brokenPoints)
        {
            this.broken = true;
            if (this.GetComponent<UnityEngine.AudioSource>() != null && this.brokenSound != null)
            {
                this.GetComponent<UnityEngine.AudioSource>().PlayOneShot(this.brokenSound, this.vol);
            }
            if (this.brokenParticleEffect != null)
            {
                var childEmitters = this.brokenParticleEffect.GetComponentsInChildren<UnityEngine.ParticleEmitter>();
                var i = 0;
                while (i < childEmitters.Length)
                {
                    childEmitters[i].emit = true;
                    ++i;
                }
            }
            if (this.crewPrefabs.Length > 0)
            {
                this.StartCoroutine_Auto(this.Crew());
            }
            if (this.brokenDelay > 0)
            {
                // After this wait, detonation is broadcast even if no further damage arrives.
                yield return new UnityEngine.WaitForSeconds(this.brokenDelay);
                this.BroadcastMessage("DelayedDetonate");
            }
        }
        else if (this.hitPoints <= 0)
        {
            // A single hit that jumps from above brokenPoints to zero or less, such as 15 hit
            // points taking 20 damage, skips the broken effects entirely.
            this.BroadcastMessage("DelayedDetonate");
        }
    }

    public virtual System.Collections.IEnumerator Crew()
    {
        // Receivers of Disable are told before the wait, so they stop right when the crew sequence
        // begins.
        this.BroadcastMessage("Disable", (UnityEngine.SendMessageOptions.DontRequireReceiver));
        if (this.crewSpawnDelay > 0)
        {
            yield return new UnityEngine.WaitForSeconds(this.crewSpawnDelay);
        }
        var i = 0;
        while (i < this.crewPrefabs.Length)
        {
            bool canSpawn;
            if (this.isEnemy || this.isBoss)
            {
                // A cap of zero or less means unlimited. For example, maxEnemies 5 with 5 alive
                // skips this prefab, but the loop still checks later ones against the live count.
                canSpawn = LevelStatus.maxEnemies <= 0;
                if (!canSpawn)
                {
                    canSpawn = LevelStatus.enemyAliveCount < LevelStatus.maxEnemies;
                }
            }
            else
            {
                canSpawn = LevelStatus.maxFriends <= 0;
                if (!canSpawn)
                {
                    canSpawn = LevelStatus.friendAliveCount < LevelStatus.maxFriends;
                }
            }
            if (canSpawn)
            {
                // TransformPoint turns the stored local offset into a world position relative to
                // the receiver's current pose.
                var enemy = Spawner.Spawn(this.crewPrefabs[i].gameObject, this.t.TransformPoint(this.crewSpawnPoints[i]), UnityEngine.Quaternion.identity);
                if (this.respawnObject != null)
                {
                    this.respawnObject.SendMessage("AddEnemy", enemy, (UnityEngine.SendMessageOptions.DontRequireReceiver));
                }
            }
            ++i;
        }
        this.crewSpawned = true;
    }

    public virtual System.Collections.IEnumerator DelayedDetonate()
    {
        if (this.GetComponent<UnityEngine.AudioSource>() != null && this.dieSound != null)
        {
            // The sound plays only when this object has an AudioSource, although the clip itself
            // is handed to LevelStatus at the receiver's position.
            LevelStatus.PlayAudioClip(this.dieSound, 1f, UnityEngine.Random.Range(0.9f, 1.1f), this.t.position, this.vol);
        }
        if (this.detonationDelay > 0)
        {
            yield return new UnityEngine.WaitForSeconds(this.detonationDelay);
        }
        this.SendMessage("Detonate");
    }

    public virtual void Detonate()
    {
        // DelayedDetonate can arrive both from the broken delay and from reaching zero hit points,
        // so this guard keeps kills and score from counting twice.
        if (this.isDead)
        {
            return;
        }
        this.isDead = true;
        if (this.respawnObject != null)
        {
            this.respawnObject.SendMessage("RemoveEnemy", this.gameObject, (UnityEngine.SendMessageOptions.DontRequireReceiver));
        }
        if (this.isEnemy)
        {
            GameStatus.enemiesKilled++;
        }
        if (this.isBoss)
        {
            GameStatus.bossesKilled++;
        }
        if (LevelStatus.player != null)
        {
            LevelStatus.player.levelStateMachine.LevelScore(this.score, this.showScoreInfo);
        }
        if (this.explosion != null)
        {
            var explosionClone = Spawner.Spawn(this.explosion.gameObject, this.t.position, this.t.rotation).GetComponent<UnityEngine.Transform>();
            // With crewSpawnDelay set to 0, Crew never yields, so StartCoroutine runs it to the
            // end right away, and the crew appear before the object is removed below.
            if (!this.crewSpawned && this.crewPrefabs.Length > 0)
            {
                this.crewSpawnDelay = 0;
                this.StartCoroutine_Auto(this.Crew());
            }
        }
        if (this.brokenParticleEffect != null)
        {
            var childEmitters = this.brokenParticleEffect.GetComponentsInChildren<UnityEngine.ParticleEmitter>();
            var i = 0;
            while (i < childEmitters.Length)
            {
                childEmitters[i].emit = false;
                ++i;
            }
        }
        // The object is either deactivated back into its cache or queued for Unity's end-of-frame
        // destruction, so t can still be read by the replacement code that follows.
        Spawner.Destroy(this.gameObject);
        if (this.deadReplacement != null)
        {
            var deadCarrier = Spawner.Spawn(this.deadReplacement.gameObject, this.t.position, this.t.rotation).GetComponent<UnityEngine.Transform>();
            // Poses the replacement to match the live hierarchy and, where possible, stops it from
            // colliding with this object.
            this.CopyTransformsRecurse(this.t, deadCarrier);
            deadCarrier.DetachChildren();
            deadCarrier.BroadcastMessage("SelectWeapon", this.weaponIndex, (UnityEngine.SendMessageOptions.DontRequireReceiver));
        }
    }

    public virtual void SetRespawn(UnityEngine.GameObject respawn)
    {
        this.respawnObject = respawn;
    }

    public virtual void CopyTransformsRecurse(UnityEngine.Transform src, UnityEngine.Transform dst)
    {
        var dstCollider = dst.GetComponent<UnityEngine.Collider>();
        // Collision is ignored only when the source object is still active in the hierarchy.
        if (dstCollider != null && this.col != null && src.gameObject.activeInHierarchy)
        {
            UnityEngine.Physics.IgnoreCollision(dstCollider, this.col);
        }
        dst.position = src.position;
        dst.rotation = src.rotation;
        var i = 0;
        while (i < dst.childCount)
        {
            var dstChild = dst.GetChild(i);
            // Children are matched by name; a destination child with no same-named source keeps
            // the position it spawned with.
            var srcChild = src.Find(dstChild.name);
            if (srcChild != null)
            {
                this.CopyTransformsRecurse(srcChild, dstChild);
            }
            // This detaches the grandchildren, not dst's direct children, so childCount and the
            // index i stay valid. Subtrees that contain a particle emitter are left attached.
            if (this.detachChildren && dstChild.GetComponentInChildren<UnityEngine.ParticleEmitter>() == null)
            {
                dstChild.DetachChildren();
            }
            ++i;
        }
    }

    public virtual void SetWeapon(int index)
    {
        this.weaponIndex = index;
    }

    public virtual void Main()
    {
    }
}

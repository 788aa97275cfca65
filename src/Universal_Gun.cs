/*
 * Unity weapon logic in two parts. Weapons is a plain serializable record of per-weapon inventory,
 * price, HUD texture and drop settings. UniversalGun is the firing component. Each call to the
 * Fire coroutine checks ammo, reload state, burst limits and fire rate before starting
 * FireOneShot, which spawns projectiles with spread and recoil, spends a round and stamps
 * m_LastFrameShot. LateUpdate reads that stamp to show the shot's animation, light, particles,
 * muzzle flash and sound in that frame. It also compares lastFireTime with Time.time to tell a
 * held trigger from a released one, growing or decaying inaccuracy and resetting the burst
 * counter. Reload runs as a coroutine and sets busy while it runs, which blocks firing and a
 * second reload.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class Weapons
{
    public UniversalGun weapon;
    public bool hasWeapon = true;
    public bool enableAutoAiming = true;
    public int weaponMaxClips = 5;
    public string weaponName = "M16A2";
    public string ammoName = "M16A2 clips";
    public int weaponPrice;
    public int ammoPrice;
    public Texture weaponTexture;
    public Texture ammoTexture;
    public Texture crosshairTexture;
    public Rigidbody droppableWeapon;
    public Transform dropPosition;
    public float dropSpeed = 3;
    public AudioClip weaponChangeSound;
}

[AddComponentMenu("Shooter Engine/Weapon/Universal Gun")]
[RequireComponent(typeof(AudioSource))]
[System.Serializable]
public class UniversalGun : MonoBehaviour
{
    public GameObject[] bullet = new GameObject[1];
    public Animation animComponent;
    public AnimationClip fireAnim;
    public bool rewind = true;
    public AnimationClip emptyAnim;
    public AnimationClip reloadAnim;
    public GameObject loadedMissle;
    public Light lightFlash;
    public Renderer muzzleFlash;
    public GameObject particleEffect;
    public Light flashlight;
    public AudioClip shotNearSound;
    public AudioClip shotFarSound;
    public float farSoundStartDist = 6;
    public AudioClip emptySound;
    public AudioClip reloadSound;
    /// <summary>
    /// LateUpdate cycles this among the modes whose use flag is true.
    /// </summary>
    public BurstMode burstMode = BurstMode.Auto;
    public bool useSingleFire = true;
    public bool useBurstFire = true;
    public bool useAutoFire = true;
    /// <summary>
    /// This is the minimum number of seconds between shots. Fire sets nextFireTime to Time.time
    /// plus this value.
    /// </summary>
    public float fireRate = 0.1f;
    public float bulletSpeed = 20;
    public int bulletsPerClip = 30;
    /// <summary>
    /// Rounds in the current clip. FireOneShot decrements it and Reload refills it to
    /// bulletsPerClip.
    /// </summary>
    public int bulletsLeft;
    public int clips = 20;
    /// <summary>
    /// Sets how long shoot stays true after a shot. For example, with fireRate 0.1 and a shot at
    /// t=5, nextFireTime is 5.1; at t=5.15, 5.15+0.1-5.1=0.15 is greater than 0.1, so shoot is
    /// cleared.
    /// </summary>
    public float shotTime = 0.1f;
    public float shotDelay;
    public float reloadTime = 2;
    public Transform sightTarget;
    public Camera scopeCamera;
    public Texture scopeTexture;
    public float scopeFOV = 7.5f;
    public Transform throwPos;
    public Rigidbody emptyHull;
    public float hullDelay;
    public float hullSpeed = 3;
    public float hullTorque = 15;
    public Transform leftArmPos;
    public float baseInaccuracy = 0.5f;
    public float inaccuracyIncreaseOverTime = 0.03f;
    public float maximumInaccuracy = 2;
    /// <summary>
    /// Sets the spread scale. FireOneShot rotates each projectile by up to ±0.5×inaccuracy degrees
    /// on two axes. LateUpdate keeps the value between baseInaccuracy and maximumInaccuracy.
    /// </summary>
    public float inaccuracy;
    /// <summary>
    /// Half-width of the random camera kick on each axis, added to recoilOffset for every shot.
    /// </summary>
    public Vector2 recoil = new Vector2(0.5f, 0.5f);
    public Vector2 recoilOffset = new Vector2(0, -1);

    [HideInInspector]
    public bool inScope;

    [HideInInspector]
    public bool shoot;

    /// <summary>
    /// Frame handshake: FireOneShot writes the frame count when projectiles spawn, and LateUpdate
    /// plays the shot effects only when it matches the current frame.
    /// </summary>
    [HideInInspector]
    public int m_LastFrameShot = -1;

    [HideInInspector]
    public float nextFireTime;

    /// <summary>
    /// Fire writes this on every call, even when no shot fires. A match with Time.time in
    /// LateUpdate therefore means the trigger was held this frame.
    /// </summary>
    [HideInInspector]
    public float lastFireTime;

    private Transform t;
    private Rigidbody rb;
    private AudioSource au;
    private Player player;
    private CharacterController controller;
    private ParticleEmitter[] childEmitters;
    /// <summary>
    /// Shots fired during the current trigger hold. Single mode stops at 1, Burst at 3. LateUpdate
    /// resets it once Fire stops being called.
    /// </summary>
    private int count;
    /// <summary>
    /// Starts true so that the SetSpecialEffectActive(false) call in Awake actually runs and
    /// switches the emitters off.
    /// </summary>
    private bool effectActive = true;
    private bool switchMode;
    /// <summary>
    /// True while a reload runs. OnEnable and WeaponChanged clear it because a coroutine stops when
    /// its object is deactivated, and the flag would otherwise stay set.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Makes the empty click play once per trigger hold instead of every frame.
    /// </summary>
    private bool emptyAudio;
    private Quaternion currentRotation;
    /// <summary>
    /// Defaults apply only when no light is assigned; Awake overwrites them with the lights' own
    /// intensities.
    /// </summary>
    private float origLightflash = 1;
    private float origFlashlight = 1.5f;
    private float vol;

    public virtual void Awake()
    {
        t = transform;
        // These components come from the root so projectiles and casings can inherit the carrier's
        // motion; any of them may be null.
        rb = t.root.GetComponent<Rigidbody>();
        au = GetComponent<AudioSource>();
        player = t.root.GetComponent<Player>();
        controller = t.root.GetComponent<CharacterController>();

        if (particleEffect != null)
        {
            childEmitters = particleEffect.GetComponentsInChildren<ParticleEmitter>();
            SetSpecialEffectActive(false);
        }

        if (lightFlash != null)
        {
            origLightflash = lightFlash.intensity;
        }

        if (flashlight != null)
        {
            origFlashlight = flashlight.intensity;
        }

        inaccuracy = baseInaccuracy;

        // Volume is captured once, and every clip is played relative to it.
        vol = au.volume;

        if (animComponent != null)
        {
            if (fireAnim != null)
            {
                // ClampForever holds the fire clip on its last frame until LateUpdate rewinds it;
                // Loop is used when rewind is off.
                animComponent[fireAnim.name].wrapMode = rewind ? WrapMode.ClampForever : WrapMode.Loop;
            }

            if (reloadAnim != null)
            {
                animComponent[reloadAnim.name].wrapMode = WrapMode.Once;
            }
        }
    }

    public virtual void OnEnable()
    {
        busy = false;
    }

    public virtual void Update()
    {
        if (flashlight != null)
        {
            if (player != null)
            {
                if (Input.GetButtonDown("LaserSight"))
                {
                    player.flashlight = !player.flashlight;
                    flashlight.enabled = player.flashlight; 
                }
            }
            else
            {
                // When the gun has no Player on its root, the flashlight turns on only at quality
                // above 3 and in dark ambient light, where grayscale is below 0.1.
                flashlight.enabled = QualitySettings.GetQualityLevel() > 3 && RenderSettings.ambientLight.grayscale < 0.1f;
            }

            if (flashlight.enabled && LevelStatus.skySystem != null)
            {
                // Intensity rises as the scene darkens. For example, origFlashlight 1.5 with
                // ambient grayscale 0.2 gives baseFlashlight + 1.2.
                flashlight.intensity = LevelStatus.skySystem.baseFlashlight + (origFlashlight * (1 - RenderSettings.ambientLight.grayscale));
            }
        }

        if (scopeCamera != null && player != null)
        {
            // The scope camera is switched off in third-person view.
            scopeCamera.enabled = !PlayerSpeech.tpsView;
        }
    }

    public virtual void LateUpdate()
    {
        // Modes cycle in the order Single, Burst, Auto, skipping disabled ones. If no other mode
        // is enabled, the mode stays the same. SwitchMode requests one step through the switchMode
        // flag.
        if (Input.GetButtonDown("BurstMode") || switchMode)
        {
            if (burstMode == BurstMode.Single)
            {
                if (useBurstFire)
                {
                    burstMode = BurstMode.Burst;
                }
                else if (useAutoFire)
                {
                    burstMode = BurstMode.Auto;
                }
            }
            else if (burstMode == BurstMode.Burst)
            {
                if (useAutoFire)
                {
                    burstMode = BurstMode.Auto;
                }
                else if (useSingleFire)
                {
                    burstMode = BurstMode.Single;
                }
            }
            else if (burstMode == BurstMode.Auto)
            {
                if (useSingleFire)
                {
                    burstMode = BurstMode.Single;
                }
                else if (useBurstFire)
                {
                    burstMode = BurstMode.Burst;
                }
            }

            switchMode = false;
        }

        float animTime;

        // True only in the frame in which FireOneShot spawned projectiles; with a shotDelay this
        // can be later than the Fire call.
        if (m_LastFrameShot == Time.frameCount)
        {
            count++;

            if (animComponent != null && fireAnim != null)
            {
                if (rewind)
                {
                    // With rewind on, each shot restarts the fire clip from its first frame.
                    animComponent[fireAnim.name].time = 0;
                    animComponent[fireAnim.name].wrapMode = WrapMode.ClampForever;
                }

                animComponent.Play(fireAnim.name);
            }

            // The light flash is used only above quality 2 and is dimmed in bright ambient light.
            if (lightFlash != null && QualitySettings.GetQualityLevel() > 2)
            {
                lightFlash.enabled = GameStatus.enableLights;
                lightFlash.intensity = origLightflash * (1 - RenderSettings.ambientLight.grayscale);
            }

            if (particleEffect != null)
            {
                SetSpecialEffectActive(true);
            }

            if (muzzleFlash != null)
            {
                // A random roll keeps successive muzzle flashes from looking identical.
                muzzleFlash.transform.localRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.forward);
                muzzleFlash.enabled = true;
            }

            // The distance from the active camera picks the near or far shot clip.
            if (Vector3.Distance(LevelStatus.currCamera.transform.position, t.position) < farSoundStartDist)
            {
                if (shotNearSound != null)
                {
                    au.PlayOneShot(shotNearSound, vol);
                }
            }
            else if (shotFarSound != null)
            {
                au.PlayOneShot(shotFarSound, vol);
            }
        }
        else
        {
            if (lightFlash != null)
            {
                lightFlash.enabled = false;
            }

            if (particleEffect != null)
            {
                SetSpecialEffectActive(false);
            }

            if (muzzleFlash != null)
            {
                muzzleFlash.enabled = false;
            }

            if (animComponent != null)
            {
                // Once the fire interval has passed, the fire clip is stopped and the pose frozen.
                // Rewind samples frame 0; otherwise the current time is kept. With an empty clip,
                // the first frame of emptyAnim is applied on top.
                if (Time.time >= nextFireTime)
                {
                    if (fireAnim != null && animComponent.IsPlaying(fireAnim.name))
                    {
                        animTime = animComponent[fireAnim.name].time;
                        animComponent.Stop(fireAnim.name);
                        animComponent.gameObject.SampleAnimation(animComponent[fireAnim.name].clip, rewind ? 0 : animTime);

                        if (emptyAnim != null && bulletsLeft == 0)
                        {
                            animComponent.gameObject.SampleAnimation(animComponent[emptyAnim.name].clip, 0);
                        }
                    }
                }
            }

            // Clears shoot once more than shotTime has passed since the last shot.
            if (Time.time + fireRate - nextFireTime > shotTime)
            {
                shoot = false;
            }
        }

        if (Time.time == lastFireTime)
        {
            // Spread grows only during continuous fire in Burst or Auto. For example, with base
            // 0.5, a step of 0.03 and a maximum of 2, it reaches the cap after 50 firing frames.
            if (Time.time <= nextFireTime && burstMode != BurstMode.Single)
            {
                inaccuracy += inaccuracyIncreaseOverTime;

                if (inaccuracy >= maximumInaccuracy)
                {
                    inaccuracy = maximumInaccuracy;
                }
            }

            if (emptyAudio == false)
            {
                // The empty click is skipped while reloading.
                if (bulletsLeft == 0 && busy == false)
                {
                    if (emptySound != null)
                    {
                        au.PlayOneShot(emptySound, 0.3f * vol);
                    }

                    emptyAudio = true;
                }
            }
        }
        else
        {
            // After release, count returns to 0 so Single or Burst can fire again. Spread decays
            // three times faster than it grew; going from 2 back to 0.5 takes about 17 frames.
            count = 0;
            emptyAudio = false;
            inaccuracy -= inaccuracyIncreaseOverTime * 3;

            if (inaccuracy <= baseInaccuracy)
            {
                inaccuracy = baseInaccuracy;
            }
        }
    }

    /// <summary>
    /// Branches in order: fully empty sends GunIsEmpty; an empty clip with spares reloads;
    /// otherwise, unless busy, the burst limit is checked before fire rate and ammo.
    /// </summary>
    public virtual IEnumerator Fire()
    {
        if (bulletsLeft == 0 && clips == 0)
        {
            SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
        }
        else if (bulletsLeft == 0 && clips > 0)
        {
            // If a shot has just fired, the reload waits shotTime plus 0.3 seconds so it does not
            // start in the middle of the shot.
            if (Time.time < nextFireTime + shotTime)
            {
                yield return new WaitForSeconds(shotTime + 0.3f);
            }

            StartCoroutine(Reload());
        }
        else if (busy == false)
        {
            if (burstMode == BurstMode.Single && count >= 1)
            {
                SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
            }
            else if (burstMode == BurstMode.Burst && count >= 3)
            {
                SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
            }
            else if (Time.time > nextFireTime && bulletsLeft > 0)
            {
                StartCoroutine(FireOneShot());
                // nextFireTime is set right away, before any shotDelay, so the fire rate is
                // measured from the trigger.
                nextFireTime = Time.time + fireRate;
            }
        }

        // Every branch reaches this line, so LateUpdate sees the trigger as held even when no shot
        // fired.
        lastFireTime = Time.time;
    }

    public virtual IEnumerator FireOneShot()
    {
        // Raised before the optional delay so shoot is already true while the shot is pending.
        shoot = true;

        if (shotDelay > 0)
        {
            yield return new WaitForSeconds(shotDelay);
        }

        if (player != null)
        {
            Vector2 random = new Vector2(0, 0);

            if (player.fpsCam != null)
            {
                // Random.Range returns a value between the two bounds. For example, recoil
                // (0.5,0.5) with offset (0,-1) gives a vertical kick between -1.5 and -0.5.
                random = new Vector2(Random.Range(recoil.x, -recoil.x), Random.Range(recoil.y, -recoil.y));
                player.fpsCam.inertialX += recoilOffset.x + random.x;
                player.fpsCam.inertialY += recoilOffset.y + random.y;
            }
            else if (player.tpsCam != null)
            {
                // Third-person recoil applies only outside the third-person start mode or while
                // aiming down the sight.
                if (!player.tpsCam.startThirdPerson || TPSCamera.downSight)
                {
                    random = new Vector2(Random.Range(recoil.x, -recoil.x), Random.Range(recoil.y, -recoil.y));
                    player.tpsAnim.x += recoilOffset.x + random.x;
                    player.tpsAnim.y += recoilOffset.y + random.y;
                }
            }
        }

        // Each bullet gets its own random rotation, and the saved rotation is restored afterwards
        // so pellet spreads do not add up.
        currentRotation = t.localRotation;

        for (int i = 0; i < bullet.Length; i++)
        {
            if (bullet[i] != null)
            {
                t.Rotate(Random.Range(-0.5f, 0.5f) * inaccuracy, Random.Range(-0.5f, 0.5f) * inaccuracy, 0);

                // Projectiles that have a Rigidbody get a launch velocity; others are spawned at
                // the muzzle pose only.
                if (bullet[i].GetComponent<Rigidbody>() != null)
                {
                    Rigidbody instantiatedProjectile = Spawner.Spawn(bullet[i], t.position, t.rotation).GetComponent<Rigidbody>();

                    if (rb != null)
                    {
                        // The velocity of the root body at the muzzle is added so shots fired
                        // while moving keep the carrier's motion.
                        instantiatedProjectile.velocity = rb.GetPointVelocity(t.position) + t.TransformDirection(0, 0, bulletSpeed);
                    }
                    else if (controller != null)
                    {
                        instantiatedProjectile.velocity = controller.velocity + t.TransformDirection(0, 0, bulletSpeed);
                    }
                    else
                    {
                        instantiatedProjectile.velocity = t.TransformDirection(0, 0, bulletSpeed);
                    }

                    // Collisions with the shooter's own root collider are ignored so the
                    // projectile does not hit the shooter on spawn.
                    if (t.root.GetComponent<Collider>() != null && t.root.GetComponent<Collider>().enabled)
                    {
                        Physics.IgnoreCollision(instantiatedProjectile.GetComponent<Collider>(), t.root.GetComponent<Collider>());
                    }
                }
                else
                {
                    GameObject projectile = Spawner.Spawn(bullet[i], t.position, t.rotation);
                }

                t.localRotation = currentRotation;
            }
        }

        // One round is spent per shot, however many entries bullet holds.
        bulletsLeft--;
        m_LastFrameShot = Time.frameCount;

        if (loadedMissle != null)
        {
            // The loaded-round model is shown only while rounds remain.
            loadedMissle.SetActive(bulletsLeft > 0);
        }

        if (emptyHull != null)
        {
            StartCoroutine(Hull());
        }
    }

    /// <summary>
    /// Ejects one casing from throwPos after hullDelay, with a speed between 0.8 and 1.25 times
    /// hullSpeed plus the carrier's velocity.
    /// </summary>
    public virtual IEnumerator Hull()
    {
        if (hullDelay > 0)
        {
            yield return new WaitForSeconds(hullDelay);
        }

        Rigidbody instantiatedHull = Spawner.Spawn(emptyHull.gameObject, throwPos.position, throwPos.rotation).GetComponent<Rigidbody>();

        if (rb != null)
        {
            instantiatedHull.velocity = rb.GetPointVelocity(throwPos.position) + throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
        }
        else if (controller != null)
        {
            instantiatedHull.velocity = controller.velocity + throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
        }
        else
        {
            instantiatedHull.velocity = throwPos.TransformDirection(0, 0, Random.Range(0.8f, 1.25f) * hullSpeed);
        }

        // Angular velocity is capped at twice hullTorque, and the casing gets a random spin about
        // its local Y axis.
        instantiatedHull.maxAngularVelocity = hullTorque * 2;
        instantiatedHull.AddRelativeTorque(0, -Random.Range(0.5f, 2) * hullTorque, 0);

        if (t.root.GetComponent<Collider>() != null && t.root.GetComponent<Collider>().enabled)
        {
            Physics.IgnoreCollision(instantiatedHull.GetComponent<Collider>(), t.root.GetComponent<Collider>());
        }
    }

    public virtual void SetSpecialEffectActive(bool on)
    {
        // Emitters are toggled only on a change of state, so repeated calls each frame cost
        // nothing.
        if (on != effectActive)
        {
            for (int i = 0; i < childEmitters.Length; ++i)
            {
                childEmitters[i].emit = on;
            }

            effectActive = on;
        }
    }

    public virtual IEnumerator Reload()
    {
        if (player != null)
        {
            // A reload is skipped while the first- or third-person animation reports busy.
            if (player.fpsAnim != null && FPSAnimation.busy || player.tpsAnim != null && TPSAnimation.busy)
            {
                yield break;
            }
        }

        // A reload needs a clip that is not full, at least one spare clip, and no reload already
        // in progress.
        if (bulletsLeft < bulletsPerClip && clips > 0 && busy == false)
        {
            busy = true;
            SendMessageUpwards("Reloading", reloadTime, SendMessageOptions.DontRequireReceiver);

            if (reloadSound != null)
            {
                au.PlayOneShot(reloadSound, 0.4f * vol);
            }

            if (animComponent != null && reloadAnim != null)
            {
                animComponent.Play(reloadAnim.name);
            }

            yield return new WaitForSeconds(reloadTime);

            // A whole spare clip is spent even when the current clip still held rounds.
            clips--;
            bulletsLeft = bulletsPerClip;

            if (animComponent != null)
            {
                if (reloadAnim != null)
                {
                    animComponent.Stop(reloadAnim.name);
                }

                if (fireAnim != null)
                {
                    // Sets the weapon back to the first frame of the fire pose after the reload
                    // clip stops.
                    animComponent.gameObject.SampleAnimation(animComponent[fireAnim.name].clip, 0);
                }
            }

            if (loadedMissle != null)
            {
                loadedMissle.SetActive(true);
            }

            busy = false;
        }
    }

    /// <summary>
    /// Resets reload state, pitch, flashlight and pose when this weapon becomes active. It shows
    /// the empty pose if the clip is empty.
    /// </summary>
    public virtual void WeaponChanged()
    {
        busy = false;

        au.pitch = 1;

        if (player != null && flashlight != null)
        {
            flashlight.enabled = player.flashlight;
        }

        if (animComponent != null)
        {
            if (emptyAnim != null && bulletsLeft == 0)
            {
                animComponent.gameObject.SampleAnimation(animComponent[emptyAnim.name].clip, 0);
            }
            else if (fireAnim != null)
            {
                animComponent.gameObject.SampleAnimation(animComponent[fireAnim.name].clip, 0);
            }
        }

        if (loadedMissle != null)
        {
            loadedMissle.SetActive(bulletsLeft > 0);
        }
    }

    /// <summary>
    /// Does the same flashlight toggle as the LaserSight button in Update, for callers that use
    /// messages.
    /// </summary>
    public virtual void LaserSight()
    {
        if (player != null && flashlight != null)
        {
            player.flashlight = !player.flashlight;
            flashlight.enabled = player.flashlight;
        }
    }

    public virtual void TurnOn()
    {
        if (player != null && flashlight != null)
        {
            player.flashlight = true;
            flashlight.enabled = true;
        }
    }

    public virtual void TurnOff()
    {
        if (player != null && flashlight != null)
        {
            player.flashlight = false;
            flashlight.enabled = false;
        }
    }

    /// <summary>
    /// inScope is set only when a scope texture exists.
    /// </summary>
    public virtual void ShowOptics()
    {
        if (scopeTexture != null)
        {
            inScope = true;
        }
    }

    public virtual void HideOptics()
    {
        if (scopeTexture != null)
        {
            inScope = false;
        }
    }

    /// <summary>
    /// The mode change takes effect in the next LateUpdate.
    /// </summary>
    public virtual void SwitchMode()
    {
        switchMode = true;
    }

    public virtual int GetBulletsLeft()
    {
        return bulletsLeft;
    }

    public virtual int GetClips()
    {
        return clips;
    }
}

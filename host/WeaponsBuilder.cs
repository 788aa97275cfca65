// The guns of a level and what they throw, as the inspector would hold them: the bullet prefab (a raycast
// UniversalBullet with its impact sounds), the empty hull prefab the guns eject, the Spawner that pools both, a gun
// (UniversalGun with its sounds, sight target, shell ejection and left-hand points) and the player's guns in their
// SwitchWeapons slots under PlayerWeapons: the automatic rifle (slot 0, with a laser sight, its grenade launcher the
// slot's secondary weapon) and the pistol, which throw out a fading muzzle flash with each bullet.
using UnityEngine;

public static class WeaponsBuilder
{
	public static GameObject Bullet()
	{
		GameObject go = new GameObject("Bullet");
		UniversalBullet bullet = go.AddComponent<UniversalBullet>();
		bullet.speed = 400;
		bullet.life = 2;
		bullet.damage = 20;
		bullet.impactForce = 5;
		bullet.bulletLayerMask = ~(1 << Designer.ignoreRaycast);
		bullet.bulletFleshSound = new AudioClip[] { Designer.Clip("BulletFlesh", 0.3f) };
		bullet.bulletConcreteSound = new AudioClip[] { Designer.Clip("BulletConcrete", 0.3f) };
		bullet.bulletMetalSound = new AudioClip[] { Designer.Clip("BulletMetal", 0.3f) };
		Designer.Serialized(bullet);
		go.SetActive(false);
		return Engine.MakePrefab(go);
	}

	// The launcher's grenade: slow, and it bursts (the level's blast) where it lands.
	static GameObject Grenade()
	{
		GameObject go = new GameObject("Grenade");
		UniversalBullet grenade = go.AddComponent<UniversalBullet>();
		grenade.speed = 40;
		grenade.damage = 50;
		grenade.ricochets = false;
		grenade.bulletLayerMask = ~(1 << Designer.ignoreRaycast);
		grenade.explosion = ExplosivesBuilder.Blast().gameObject;
		Designer.Serialized(grenade);
		go.SetActive(false);
		return Engine.MakePrefab(go);
	}

	public static Rigidbody Hull()
	{
		GameObject go = new GameObject("EmptyHull");
		go.AddComponent<BoxCollider>().size = new Vector3(0.02f, 0.02f, 0.05f);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.mass = 0.05f;
		AudioSource au = go.AddComponent<AudioSource>();
		au.clip = Designer.Clip("ShellDrop", 0.2f);
		au.playOnAwake = false;
		// Each shell handed out takes one of the drop sounds at its own pitch.
		go.AddComponent<RandomSound>().sounds = new AudioClip[] { au.clip, Designer.Clip("ShellDrop2", 0.2f) };
		go.AddComponent<EmptyHull>().life = 5;
		go.SetActive(false);
		return Engine.MakePrefab(go).GetComponent<Rigidbody>();
	}

	// The flash a shot throws out at the muzzle: a light that holds a moment and fades, gone after a second. It is
	// inactive before its parts go on, as a prefab's scripts get no messages.
	public static GameObject MuzzleFlash()
	{
		GameObject go = new GameObject("MuzzleFlash");
		go.SetActive(false);
		go.AddComponent<Light>().intensity = 2f;
		go.AddComponent<FadeLight>();
		go.AddComponent<TimedObjectDestructor>().timeOut = 1f;
		return Engine.MakePrefab(go);
	}

	// The level's pools: each prefab gets a cache that Spawner.Spawn hands out and takes back.
	public static Spawner Pools(params GameObject[] prefabs)
	{
		Spawner spawner = new GameObject("Spawner").AddComponent<Spawner>();
		spawner.caches = new ObjectCache[prefabs.Length];
		for (int i = 0; i < prefabs.Length; i++) spawner.caches[i] = new ObjectCache { prefab = prefabs[i], cacheSize = 30 };
		return spawner;
	}

	// A gun pointing along its parent's forward; bullets leave from its own position.
	public static UniversalGun Gun(GameObject parent, string name, GameObject bullet, Rigidbody hull, BurstMode mode, int bulletsPerClip, int clips)
	{
		GameObject go = Designer.Child(parent, name, Vector3.zero);
		go.AddComponent<AudioSource>().playOnAwake = false;
		UniversalGun gun = go.AddComponent<UniversalGun>();
		gun.bullet = new GameObject[] { bullet };
		gun.emptyHull = hull;
		gun.throwPos = Designer.Child(go, "ShellEject", new Vector3(0.05f, 0.05f, 0.1f)).transform;
		gun.throwPos.localRotation = Quaternion.Euler(0, 90, 0);
		gun.sightTarget = Designer.Child(go, "SightTarget", new Vector3(0, 0.08f, -0.1f)).transform;
		gun.leftArmPos = Designer.Child(go, "LeftHand", new Vector3(0, -0.05f, 0.3f)).transform;
		gun.burstMode = mode;
		gun.useAutoFire = gun.useBurstFire = mode == BurstMode.Auto;
		gun.fireRate = mode == BurstMode.Auto ? 0.1f : 0.25f;
		gun.bulletsPerClip = gun.bulletsLeft = bulletsPerClip;
		gun.clips = clips;
		gun.reloadTime = 1.5f;
		gun.shotNearSound = Designer.Clip(name + "ShotNear", 0.4f);
		gun.shotFarSound = Designer.Clip(name + "ShotFar", 0.8f);
		gun.emptySound = Designer.Clip("GunEmpty", 0.2f);
		gun.reloadSound = Designer.Clip(name + "Reload", 1.2f);
		Designer.Serialized(gun);
		return gun;
	}

	// The player's rifle and pistol under the PlayerWeapons holder, their HUD and crosshair art, and the
	// third-person clips and locomotion groups each one uses.
	public static void ForPlayer(Player player, TPSAnimation tps, GameObject holder, GameObject bullet, Rigidbody hull)
	{
		SwitchWeapons rifleSlot = Slot(holder, "RifleSlot", 0);
		UniversalGun rifle = Gun(rifleSlot.gameObject, "M4", bullet, hull, BurstMode.Auto, 30, 4);
		rifleSlot.primaryWeapon = rifle.gameObject;
		// Its underbarrel grenade launcher is the slot's secondary weapon (weapon 2): PrimSec and SwitchWeapon swap them.
		UniversalGun launcher = Gun(rifleSlot.gameObject, "M203", Grenade(), hull, BurstMode.Single, 1, 5);
		rifleSlot.secondaryWeapon = launcher.gameObject;
		rifleSlot.secondaryIndex = 2;
		GameObject laser = Designer.Child(rifle.gameObject, "laserSight", new Vector3(0, -0.03f, 0.4f));
		laser.AddComponent<LineRenderer>().enabled = false;
		laser.AddComponent<LaserSightControl>().weaponIndex = 0;
		SwitchWeapons pistolSlot = Slot(holder, "PistolSlot", 1);
		UniversalGun pistol = Gun(pistolSlot.gameObject, "Pistol", bullet, hull, BurstMode.Single, 12, 3);
		pistolSlot.primaryWeapon = pistol.gameObject;
		// Each shot also throws out a muzzle flash: a light that holds a moment and fades.
		rifle.bullet = pistol.bullet = new GameObject[] { bullet, MuzzleFlash() };

		Texture crosshair = Designer.Texture("crosshair", 32, 32);
		player.weapons = new Weapons[]
		{
			new Weapons { weapon = rifle, weaponName = "M4", ammoName = "M4 clips", weaponTexture = Designer.Texture("M4Icon"), ammoTexture = Designer.Texture("M4Clip"), crosshairTexture = crosshair, weaponChangeSound = Designer.Clip("RifleDraw", 0.5f) },
			new Weapons { weapon = pistol, weaponName = "Pistol", ammoName = "Pistol clips", weaponTexture = Designer.Texture("PistolIcon"), ammoTexture = Designer.Texture("PistolClip"), crosshairTexture = crosshair, weaponChangeSound = Designer.Clip("PistolDraw", 0.4f) },
			new Weapons { weapon = launcher, weaponName = "M203", ammoName = "M203 grenades", weaponTexture = Designer.Texture("M203Icon"), ammoTexture = Designer.Texture("M203Grenade"), crosshairTexture = crosshair, weaponChangeSound = Designer.Clip("LauncherClick", 0.3f) },
		};
		player.currentWeapon = 0;

		tps.tpsAnims = new TPSAnims[] { Anims("Rifle"), Anims("Pistol"), Anims("Launcher") };
		tps.GetComponent<LegController>().motionGroups = new string[] { "locomotion", "aimLocomotion", "fireLocomotion", "crouchLocomotion", "crouchAimLocomotion", "crouchFireLocomotion" };
		AimWeapons aim = holder.AddComponent<AimWeapons>();
		aim.targetType = Target.CameraFixedTarget;
	}

	// A slot holds its gun as the primary; until a secondary is paired with it, both indices are the gun's.
	static SwitchWeapons Slot(GameObject holder, string name, int index)
	{
		SwitchWeapons slot = Designer.Child(holder, name, Vector3.zero).AddComponent<SwitchWeapons>();
		slot.primaryIndex = slot.secondaryIndex = index;
		return slot;
	}

	static TPSAnims Anims(string weapon)
	{
		return new TPSAnims
		{
			reloadAnim = new AnimationClip(weapon + "Reload", 1.5f),
			crouchReloadAnim = new AnimationClip(weapon + "CrouchReload", 1.5f),
			changeWeaponAnim = new AnimationClip(weapon + "Draw", 0.5f),
			crouchChangeWeapon = new AnimationClip(weapon + "CrouchDraw", 0.5f),
			normalGroup = "locomotion", normalAimGroup = "aimLocomotion", normalFireGroup = "fireLocomotion",
			crouchGroup = "crouchLocomotion", crouchAimGroup = "crouchAimLocomotion", crouchFireGroup = "crouchFireLocomotion",
		};
	}
}

// A sentry gun as the level's prefab holds it: a base that can be blown up (DamageReceiver), the turret that sweeps
// (hRotationObject) and the gun that tilts on it (vRotationObject) with the line-of-sight point at its muzzle, and
// an automatic UniversalGun under the gun, which the sentry's "Fire" broadcasts reach and whose "Reloading" and
// "GunIsEmpty" messages go back up to it.
using UnityEngine;

public static class SentryBuilder
{
	// The level's sentry guards the ridge north-east of the start, firing the level's bullets.
	public static void Build()
	{
		UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
		Build(new Vector3(45, 0, 70), 225, rifle.bullet[0]);
	}

	public static SentryGun Build(Vector3 position, float yaw, GameObject bullet)
	{
		GameObject root = new GameObject("SentryGun");
		root.transform.position = position;
		BoxCollider body = root.AddComponent<BoxCollider>();
		body.size = new Vector3(1, 1, 1);
		body.center = new Vector3(0, 0.5f, 0);
		AudioSource au = root.AddComponent<AudioSource>();
		au.playOnAwake = false;
		DamageReceiver damage = root.AddComponent<DamageReceiver>();
		damage.maximumHitPoints = damage.hitPoints = 150;
		damage.brokenPoints = 30;
		damage.brokenDelay = 5;
		damage.brokenSound = Designer.Clip("SentrySparks", 1f);
		damage.dieSound = Designer.Clip("SentryExplodes", 2f);
		damage.score = 200;
		damage.showScoreInfo = true;
		damage.crewSpawnPoints = new Vector3[0];
		damage.crewPrefabs = new Transform[0];

		GameObject turret = Designer.Child(root, "Turret", new Vector3(0, 1, 0));
		GameObject gun = Designer.Child(turret, "Gun", new Vector3(0, 0.2f, 0));
		GameObject muzzle = Designer.Child(gun, "Muzzle", new Vector3(0, 0, 0.8f));
		GameObject eye = Designer.Child(gun, "LookFrom", new Vector3(0, 0, 0.9f));

		AudioSource gunAudio = muzzle.AddComponent<AudioSource>();
		gunAudio.playOnAwake = false;
		UniversalGun universal = muzzle.AddComponent<UniversalGun>();
		universal.bullet = new GameObject[] { bullet };
		universal.burstMode = BurstMode.Auto;
		universal.fireRate = 0.15f;
		universal.bulletsPerClip = universal.bulletsLeft = 20;
		universal.clips = 3;
		universal.reloadTime = 3;
		universal.shotNearSound = Designer.Clip("SentryShotNear", 0.3f);
		universal.shotFarSound = Designer.Clip("SentryShotFar", 0.5f);
		universal.emptySound = Designer.Clip("SentryEmpty", 0.2f);
		universal.reloadSound = Designer.Clip("SentryReload", 1.5f);

		SentryGun sentry = root.AddComponent<SentryGun>();
		sentry.hRotationObject = turret.transform;
		sentry.vRotationObject = gun.transform;
		sentry.lookFrom = eye.transform;
		sentry.attackRange = 40;
		sentry.rotationSpeed = 90;
		sentry.tiltSpeed = 45;
		sentry.detectionSound = Designer.Clip("SentryAlarm", 1f);
		Designer.Serialized(universal);
		// Turned last: parenting keeps a child's world rotation, so the parts are made facing the root's way.
		root.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return sentry;
	}
}

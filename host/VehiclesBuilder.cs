// Vehicles as the level's prefabs hold them: a jeep (Rigidbody body, four wheels that SimpleCar fits with
// WheelColliders, its engine sound and the camera anchor it carries) driven by VehicleAI, whose driver's eyes are
// tagged for its side, and a DamageReceiver that breaks it (sparks, engine off) and blows it up into a burnt
// wreck. The level holds an enemy jeep patrolling the road east of the start.
using UnityEngine;

public static class VehiclesBuilder
{
	// The vehicles' own layer: the driver looks past his own car (lookFromLayerMask leaves it out).
	public const int layer = 11;

	public static void Build()
	{
		EnemyBuilder.Waypoints("Road", 4, new Vector3(60, 0, -40), new Vector3(60, 0, 40), new Vector3(100, 0, 40), new Vector3(100, 0, -40));
		Jeep("EnemyJeep", new Vector3(60, 0, -30), 0, "Enemy", "Road");
	}

	public static VehicleAI Jeep(string name, Vector3 position, float yaw, string side, string route)
	{
		GameObject car = new GameObject(name);
		car.transform.position = position;
		BoxCollider hull = car.AddComponent<BoxCollider>();
		hull.center = new Vector3(0, 1, 0);
		hull.size = new Vector3(1.8f, 0.9f, 3.6f);
		Rigidbody body = car.AddComponent<Rigidbody>();
		body.mass = 800;
		AudioSource engine = car.AddComponent<AudioSource>();
		engine.clip = Designer.Clip("JeepEngine", 2f);
		engine.loop = true;
		engine.playOnAwake = false;

		SimpleCar simple = car.AddComponent<SimpleCar>();
		simple.wheelFR = Designer.Child(car, "WheelFR", new Vector3(0.8f, 0.35f, 1.3f)).transform;
		simple.wheelFL = Designer.Child(car, "WheelFL", new Vector3(-0.8f, 0.35f, 1.3f)).transform;
		simple.wheelBR = Designer.Child(car, "WheelBR", new Vector3(0.8f, 0.35f, -1.3f)).transform;
		simple.wheelBL = Designer.Child(car, "WheelBL", new Vector3(-0.8f, 0.35f, -1.3f)).transform;
		simple.lookPosition = Designer.Child(car, "CameraPosition", new Vector3(0, 3, -6)).transform;
		simple.lookFrom = Designer.Child(car, "CameraAnchor", new Vector3(0, 3, -6)).transform;
		simple.maxSteerAngle = 30;
		simple.maxAllowedSpeed = 10;
		simple.brakeTorque = 400;

		GameObject driver = Designer.Child(car, "Driver", new Vector3(-0.4f, 1.8f, 0));
		driver.tag = side;
		VehicleAI ai = car.AddComponent<VehicleAI>();
		ai.lookFrom = driver.transform;
		ai.lookFromLayerMask = ~(1 << layer);
		ai.waypointsGroupName = route;
		ai.pickNextWaypointDistance = 4;
		ai.walkSpeed = 0.5f;
		ai.runSpeed = 1;
		ai.attackRange = 40;
		ai.dontComeCloserRange = 8;
		ai.detectionSound = new AudioClip[] { Designer.Clip("JeepHorn", 1f) };

		DamageReceiver damage = car.AddComponent<DamageReceiver>();
		damage.maximumHitPoints = damage.hitPoints = 300;
		damage.brokenPoints = 80;
		damage.brokenDelay = 4;
		damage.brokenSound = Designer.Clip("JeepBreaks", 1f);
		damage.dieSound = Designer.Clip("JeepExplodes", 2.5f);
		damage.isEnemy = side == "Enemy";
		damage.score = 300;
		damage.showScoreInfo = true;
		damage.brokenParticleEffect = Designer.Child(car, "Smoke", new Vector3(0, 1.5f, 1.5f));
		damage.brokenParticleEffect.AddComponent<ParticleEmitter>().emit = false;
		damage.explosion = Prefab("JeepExplosion", Designer.Clip("Explosion", 3f)).transform;
		damage.deadReplacement = Prefab("JeepWreck", null).transform;
		damage.crewSpawnPoints = new Vector3[0];
		damage.crewPrefabs = new Transform[0];

		foreach (Transform part in car.GetComponentsInChildren<Transform>(true)) part.gameObject.layer = layer;
		foreach (MonoBehaviour mb in car.GetComponentsInChildren<MonoBehaviour>(true)) Designer.Serialized(mb);
		// Turned last: parenting keeps a child's world rotation, so the parts are made facing the root's way.
		car.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return ai;
	}

	// The explosion (its sound on awake) and the wreck, both gone after a while.
	static GameObject Prefab(string name, AudioClip sound)
	{
		GameObject go = new GameObject(name);
		if (sound != null)
		{
			AudioSource au = go.AddComponent<AudioSource>();
			au.clip = sound;
			au.playOnAwake = true;
		}
		else
		{
			BoxCollider box = go.AddComponent<BoxCollider>();
			box.center = new Vector3(0, 0.8f, 0);
			box.size = new Vector3(1.8f, 0.9f, 3.6f);
		}
		go.AddComponent<TimedObjectDestructor>().timeOut = sound != null ? 5 : 30;
		go.SetActive(false);
		return Engine.MakePrefab(go);
	}
}

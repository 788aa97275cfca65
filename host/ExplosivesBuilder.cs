// Explosives and destructibles of a level, far west of the start, as the inspector would hold them: a charge the
// player arms (it then counts down, and can be defused until it blows), fuel barrels that break when shot and blow
// up, dropping ammo, the depot gate behind them, a laser trap sweeping a corridor with its switch, and a tank whose
// crew climbs out. Blasts are DetonatorDamage prefabs; the tank's checks what shelters from it.
using UnityEngine;

public static class ExplosivesBuilder
{
	public static void Build()
	{
		Transform blast = Blast();
		Charge("Charge", new Vector3(-95, 0, 10), BombType.ActivateBomb, 10, blast);
		DamageReceiver barrel = Barrel("FuelBarrel", new Vector3(-100, 0, 0), blast);
		Depot(new Vector3(-105, 0, 10), barrel, Barrel("FuelBarrel", new Vector3(-101.5f, 0, 0), blast));
		LaserTrap laser = Laser("LaserTrap", new Vector3(-105, 0.3f, 20), 90);
		Switch("LaserSwitch", new Vector3(-106, 1, 17), laser.gameObject);
		UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
		Tank("Tank", new Vector3(-115, 0, -10), SpawnersBuilder.Prefab(EnemyBuilder.Soldier("Tankman", Vector3.zero, 0, "", rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody()).gameObject));
		Crate("AmmoCrate", new Vector3(-118, 0, -10));
		EnemyBuilder.Block("Sandbags", new Vector3(-113.3f, 1, -10), new Vector3(0.4f, 2, 3), "Sand");
		Crate("ShelteredCrate", new Vector3(-112, 0, -10));
	}

	// The depot gate (LevelStatus's gate): once the barrels before it are destroyed, while the level's exit is still
	// locked, it stops humming and opens, shown from its camera. The barrels are tagged Damage: when one goes, the
	// depot's alarm sounds (a Trigger on damage, playing its own sound: the default action).
	public static void Depot(Vector3 position, params DamageReceiver[] barrels)
	{
		LevelStatus status = GameObject.Find("LevelStatus").GetComponent<LevelStatus>();
		GameObject gate = EnemyBuilder.Block("DepotGate", position + new Vector3(0, 1.5f, 0), new Vector3(6, 3, 0.5f), "Metal");
		gate.AddComponent<AudioSource>().clip = Designer.Clip("GateHum", 2f);
		GameObject camera = new GameObject("GateCamera", typeof(Camera));
		camera.transform.position = position + new Vector3(4, 4, -8);
		camera.transform.LookAt(gate.transform);
		status.gate = new Gate { gateType = GateType.AllObjectsDestroyed, gateObject = gate, gateCamera = camera.transform, gateSound = Designer.Clip("GateOpens", 2f) };
		status.objectsToDestroy = new GameObject[barrels.Length];
		for (int i = 0; i < barrels.Length; i++) (status.objectsToDestroy[i] = barrels[i].gameObject).tag = "Damage";

		Trigger alarm = new GameObject("DepotAlarm").AddComponent<Trigger>();
		alarm.transform.position = position;
		AudioSource siren = alarm.gameObject.AddComponent<AudioSource>();
		siren.clip = Designer.Clip("Siren", 4f);
		siren.playOnAwake = false;
		alarm.triggerType = TriggerType.OnDamage;
		alarm.actionObject = alarm.gameObject;
	}

	// A switch (a Trigger on the Action key, its default): Action next to it turns its object off, and on again.
	public static void Switch(string name, Vector3 position, GameObject target)
	{
		Trigger trigger = new GameObject(name).AddComponent<Trigger>();
		trigger.transform.position = position;
		trigger.actionType = ActionType.ActiveInactiveTrigger;
		trigger.actionObject = target;
	}

	// A tank (its pivot at its middle): shot down to 30 it breaks and a second later its crew climbs out behind it; at
	// none it blows up, dropping a clip. Its blast hurts and pushes less what is behind an obstacle.
	public static void Tank(string name, Vector3 position, GameObject crew)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position + new Vector3(0, 1, 0);
		go.AddComponent<BoxCollider>().size = new Vector3(2.5f, 2, 4);
		go.AddComponent<AudioSource>().playOnAwake = false;
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.brokenPoints = 30;
		receiver.brokenDelay = 0;
		receiver.brokenSound = Designer.Clip("MetalCreak", 1f);
		receiver.crewPrefabs = new Transform[] { crew.transform };
		receiver.crewSpawnPoints = new Vector3[] { new Vector3(0, -1, -6) };
		receiver.crewSpawnDelay = 1;
		GameObject blast = new GameObject("TankBlast");
		blast.AddComponent<DetonatorDamageCheckVisibility>();
		blast.AddComponent<AudioSource>().clip = Designer.Clip("Explosion", 2f);
		blast.AddComponent<TimedObjectDestructor>().timeOut = 3;
		blast.SetActive(false);
		receiver.explosion = Engine.MakePrefab(blast).transform;
		Loot(go, 1);
		Designer.Serialized(receiver);
	}

	// An ammo crate that can be shot to pieces and pushed, on the props' layer (8): obstacles to a blast are on the
	// default one.
	public static void Crate(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.layer = 8;
		go.transform.position = position + new Vector3(0, 0.5f, 0);
		go.AddComponent<BoxCollider>();
		go.AddComponent<Rigidbody>();
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.isEnemy = false;
		receiver.maximumHitPoints = receiver.hitPoints = 200;
		Designer.Serialized(receiver);
	}

	// The explosion: it hurts and pushes what is near as it appears, sounds, and is gone after a while.
	public static Transform Blast()
	{
		GameObject go = new GameObject("Explosion");
		go.AddComponent<DetonatorDamage>().explosionDamage = 150;
		AudioSource au = go.AddComponent<AudioSource>();
		au.clip = Designer.Clip("Explosion", 2f);
		go.AddComponent<TimedObjectDestructor>().timeOut = 3;
		go.SetActive(false);
		return Engine.MakePrefab(go).transform;
	}

	// A charge on the ground: its mesh, its tripwire laser, the DamageReceiver that blows it up.
	public static Bomb Charge(string name, Vector3 position, BombType type, float timer, Transform blast)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		Designer.Child(go, "Mesh", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "C4" };
		AudioSource au = go.AddComponent<AudioSource>();
		au.playOnAwake = false;
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.explosion = blast;
		receiver.isEnemy = false;
		receiver.detonationDelay = 0;
		Bomb bomb = go.AddComponent<Bomb>();
		bomb.bombType = type;
		bomb.isTimedBomb = timer > 0;
		bomb.timeToDetonate = timer;
		bomb.activatedSound = Designer.Clip("BombArmed", 0.5f);
		bomb.counterSound = Designer.Clip("BombTick", 1f);
		bomb.ghostMaterial = new Material[] { new Material(Shader.Find("Transparent/Diffuse")) { name = "Ghost" } };
		Designer.Serialized(receiver);
		return bomb;
	}

	// A barrel that breaks (leaking, creaking) at a fifth of its health, blows up at none, and drops a clip.
	public static DamageReceiver Barrel(string name, Vector3 position, Transform blast)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		CapsuleCollider body = go.AddComponent<CapsuleCollider>();
		body.center = new Vector3(0, 0.6f, 0);
		body.height = 1.2f;
		body.radius = 0.4f;
		go.AddComponent<AudioSource>().playOnAwake = false;
		DamageReceiver receiver = go.AddComponent<DamageReceiver>();
		receiver.isEnemy = false;
		receiver.brokenPoints = 20;
		receiver.brokenDelay = 5;
		receiver.brokenSound = Designer.Clip("MetalCreak", 1f);
		receiver.dieSound = Designer.Clip("BarrelBlast", 1.5f);
		receiver.explosion = blast;
		Loot(go, 0.5f);
		Designer.Serialized(receiver);
		return receiver;
	}

	// A clip of ammo the object drops as it blows up, as often as the probability says.
	static void Loot(GameObject go, float probability)
	{
		Droppable drop = go.AddComponent<Droppable>();
		drop.isRagdoll = false;
		drop.delay = 0;
		drop.probability = probability;
		GameObject ammo = PickupsBuilder.Pickup(null, "AmmoClip", PickupType.Ammo, 0, Vector3.zero, 30, "AmmoPickup");
		ammo.AddComponent<DroppableMover>();
		ammo.SetActive(false);
		drop.dropPrefab = new DroppableMover[] { Engine.MakePrefab(ammo).GetComponent<DroppableMover>() };
	}

	// A laser that bobs up and down across a corridor, hurting whatever it sweeps.
	public static LaserTrap Laser(string name, Vector3 position, float yaw)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.transform.rotation = Quaternion.Euler(0, yaw, 0);
		go.AddComponent<LineRenderer>();
		go.AddComponent<AudioSource>();
		LaserTrap laser = go.AddComponent<LaserTrap>();
		laser.workingSound = Designer.Clip("LaserHum", 2f);
		laser.damage = 40;
		laser.damageLayerMask = -1;
		GameObject sparks = new GameObject("LaserSparks");
		sparks.AddComponent<TimedObjectDestructor>().timeOut = 0.5f;
		sparks.SetActive(false);
		laser.hitEffect = Engine.MakePrefab(sparks);
		return laser;
	}
}

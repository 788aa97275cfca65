// Explosives and destructibles of a level, far west of the start, as the inspector would hold them: a charge the
// player arms (it then counts down, and can be defused until it blows), fuel barrels that break when shot and blow
// up, dropping ammo, and a laser trap sweeping a corridor. Blasts are DetonatorDamage prefabs.
using UnityEngine;

public static class ExplosivesBuilder
{
	public static void Build()
	{
		Transform blast = Blast();
		Charge("Charge", new Vector3(-95, 0, 10), BombType.ActivateBomb, 10, blast);
		Barrel("FuelBarrel", new Vector3(-100, 0, 0), blast);
		Barrel("FuelBarrel", new Vector3(-101.5f, 0, 0), blast);
		Laser("LaserTrap", new Vector3(-105, 0.3f, 20), 90);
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
		Droppable drop = go.AddComponent<Droppable>();
		drop.isRagdoll = false;
		drop.delay = 0;
		drop.probability = 0.5f;
		GameObject ammo = PickupsBuilder.Pickup(null, "AmmoClip", PickupType.Ammo, 0, Vector3.zero, 30, "AmmoPickup");
		ammo.AddComponent<DroppableMover>();
		ammo.SetActive(false);
		drop.dropPrefab = new DroppableMover[] { Engine.MakePrefab(ammo).GetComponent<DroppableMover>() };
		Designer.Serialized(receiver);
		return receiver;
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

// Enemy soldiers as the level's prefab holds them: the body (CharacterController, CharacterMotor, voice, Animation
// with the leg animator's "locomotion" group and the upper-body and death clips), EnemyAI with its eyes (the head,
// tagged Enemy), AIAnimation, AIWeapons with a rifle in the right hand that AimWeapons turns toward the target
// (AimOffscreen when unseen) and the left arm on it, CharacterDamage with its score and the dead body that replaces it
// and bleeds; and the waypoints (AutoWayPoint) of their patrol group.
using UnityEngine;

public static class EnemyBuilder
{
	// The compound north of the start: a wall hiding it from the start, two soldiers patrolling behind it, the level's
	// pools of bullets and hulls (the player's rifle's, which the soldiers fire too), a 5 m lookout rock and a 10 m
	// watchtower east of the start to fall from, and a checkpoint east of the wall.
	public static void Build()
	{
		UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
		GameObject bullet = rifle.bullet[0];
		WeaponsBuilder.Pools(bullet, rifle.emptyHull.gameObject);
		Block("CompoundWall", new Vector3(0, 2, 25), new Vector3(40, 4, 1), "Concrete");
		Block("LookoutRock", new Vector3(25, 2.5f, -10), new Vector3(6, 5, 6), "Dirt");
		Block("WatchTower", new Vector3(35, 5, -10), new Vector3(4, 10, 4), "Wood");
		GameObject checkpoint = DoorsBuilder.Zone("Checkpoint", new Vector3(25, 0, 5), new Vector3(4, 3, 4));
		checkpoint.AddComponent<Respawn>().respawnSound = Designer.Clip("Respawn", 1f);

		Waypoints("Compound", 3, new Vector3(2, 0, 35), new Vector3(18, 0, 35), new Vector3(10, 0, 42));
		Transform dead = DeadBody();
		Soldier("Soldier1", new Vector3(4, 0, 36), 180, "Compound", bullet, rifle.emptyHull, dead);
		// The second one has no heart for it: he runs whenever he sees the player.
		Soldier("Soldier2", new Vector3(16, 0, 36), 180, "Compound", bullet, rifle.emptyHull, dead).fleeProbability = 1;
	}

	public static GameObject Block(string name, Vector3 center, Vector3 size, string surface)
	{
		GameObject go = new GameObject(name);
		go.tag = surface;
		go.transform.position = center;
		go.AddComponent<BoxCollider>().size = size;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = surface };
		return go;
	}

	// Patrol points, linked to every other point of the same group.
	public static void Waypoints(string group, float pauseTime, params Vector3[] points)
	{
		for (int i = 0; i < points.Length; i++)
		{
			GameObject go = new GameObject(group + "Waypoint" + i);
			go.transform.position = points[i];
			AutoWayPoint point = go.AddComponent<AutoWayPoint>();
			point.groupName = group;
			point.pauseTime = pauseTime;
		}
	}

	// The body left behind: the same bones, so it takes the soldier's last pose, gone after a while.
	public static Transform DeadBody()
	{
		GameObject go = new GameObject("SoldierDead");
		Transform hips = Bones(go).parent;
		go.AddComponent<TimedObjectDestructor>().timeOut = 10;
		// The hips fall and lie still; then blood spreads under them.
		hips.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.4f, 0.3f, 0.3f);
		BloodPool blood = go.AddComponent<BloodPool>();
		blood.bloodPoolOrigin = hips.gameObject.AddComponent<Rigidbody>();
		blood.bloodPoolPrefab = Blood();
		blood.raycastLayerMask = -1;
		go.SetActive(false);
		return Engine.MakePrefab(go).transform;
	}

	// The pool a body bleeds: a blood decal projected on the ground, which grows; gone after a while.
	static Transform Blood()
	{
		GameObject go = new GameObject("BloodPool");
		Projector decal = Designer.Child(go, "Decal", Vector3.zero).AddComponent<Projector>();
		decal.orthographicSize = 0.1f;
		decal.material = new Material(Shader.Find("Projector/Multiply")) { name = "Blood" };
		TimedObjectDestructor timer = go.AddComponent<TimedObjectDestructor>();
		timer.timeOut = 30;
		timer.isProjector = true;
		go.SetActive(false);
		return Engine.MakePrefab(go).transform;
	}

	public static EnemyAI Soldier(string name, Vector3 position, float yaw, string group, GameObject bullet, Rigidbody hull, Transform deadBody)
	{
		GameObject body = Designer.Character(name, position);
		// The body is flesh to the bullets; the eyes are the Enemy that others (and the radar) find: a hit sphere wider
		// than the body's capsule, so a line of sight meets it first.
		body.tag = "Flesh";
		body.AddComponent<AudioSource>().playOnAwake = false;
		Transform spine = Bones(body);
		Transform head = spine.Find("Neck/Head");
		head.tag = "Enemy";
		SphereCollider eyes = head.gameObject.AddComponent<SphereCollider>();
		eyes.radius = 0.4f;
		eyes.isTrigger = true;
		PlayerBuilder.LeftArm(body, spine);

		GameObject hand = Designer.Child(spine.gameObject, "RightHand", new Vector3(0.2f, 0.3f, 0.3f));
		AimWeapons aim = hand.AddComponent<AimWeapons>();
		aim.targetType = Target.EnemyWeapon;
		aim.customTargetSettings.maxAimAngle = 60;
		hand.AddComponent<AimOffscreen>().aimObject = hand.transform;
		hand.GetComponent<AimOffscreen>().inaccuracy = 10;
		UniversalGun gun = WeaponsBuilder.Gun(hand, "AK47", bullet, hull, BurstMode.Auto, 30, 20);
		gun.baseInaccuracy = 1;

		Animation animation = body.AddComponent<Animation>();
		LegController legs = body.AddComponent<LegController>();
		legs.motionGroups = new string[] { "locomotion" };
		body.AddComponent<LegAnimator>();

		AIAnimation anim = body.AddComponent<AIAnimation>();
		anim.spine = spine;
		anim.aiAnims = new AIAnims[] { new AIAnims { aimingAnim = new AnimationClip("rifleAim", 1f), shootAnim = new AnimationClip("rifleShoot", 0.2f), reloadAnim = new AnimationClip("rifleReload", 2f), locomotionAnim = "locomotion" } };
		anim.aiDamage.deathFront = new AnimationClip[] { Clip(animation, "dieForward", 1.5f) };
		anim.aiDamage.deathBack = new AnimationClip[] { Clip(animation, "dieBackward", 1.5f) };
		anim.aiDamage.deathLeft = new AnimationClip[] { Clip(animation, "dieLeft", 1.5f) };
		anim.aiDamage.deathRight = new AnimationClip[] { Clip(animation, "dieRight", 1.5f) };

		AIWeapons weapons = body.AddComponent<AIWeapons>();
		weapons.weapons = new GameObject[] { gun.gameObject };
		weapons.selectWeaponOnStart = true;

		EnemyAI ai = body.AddComponent<EnemyAI>();
		ai.lookFrom = head;
		ai.waypointsGroupName = group;
		ai.attackRange = 30;
		ai.shootRange = 25;
		ai.fleeProbability = 0;
		ai.searchTimeMin = 5;
		ai.searchTimeMax = 8;
		ai.detectionSound = new AudioClip[] { Designer.Clip("EnemySpotted", 1f) };
		ai.searchSound = new AudioClip[] { Designer.Clip("WhereIsHe", 1f) };
		ai.panicSound = new AudioClip[] { Designer.Clip("TakeCover", 1f) };
		ai.beforeShootSound = new AudioClip[] { Designer.Clip("OpenFire", 0.8f) };
		ai.playerDeadSound = new AudioClip[] { Designer.Clip("TargetDown", 1f) };

		CharacterDamage damage = body.AddComponent<CharacterDamage>();
		damage.deadReplacement = deadBody;
		damage.score = 100;
		damage.showScoreInfo = true;
		damage.painLittle = Designer.Clip("EnemyPain", 0.4f);
		damage.painBig = Designer.Clip("EnemyPainBig", 0.6f);
		damage.dieSound = new AudioClip[] { Designer.Clip("EnemyDies", 1f) };

		foreach (MonoBehaviour mb in body.GetComponentsInChildren<MonoBehaviour>(true)) Designer.Serialized(mb);
		// Turned once its parts are in place: a child keeps its world rotation when parented.
		body.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return ai;
	}

	static Transform Bones(GameObject body)
	{
		Transform spine = Designer.Bones(body).parent.parent;
		Designer.Child(body, "Mesh", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "EnemyUniform" };
		return spine;
	}

	static AnimationClip Clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length);
		animation.AddClip(clip, name);
		return clip;
	}
}

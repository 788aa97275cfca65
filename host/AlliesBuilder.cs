// Allies as the level's prefabs hold them: a friendly soldier (FriendlyAI with its eyes tagged Friend, AIAnimation,
// AIWeapons with a rifle, CharacterDamage that is not an enemy's, its avatar for the recruit bar) and an unarmed
// citizen (a hostage to lead to safety, its look picked by RandomCharacter). The player's side of it: RecruitFriend
// (how many, the price, the dialog) and PlayerSpeech's squad lines. In the level: two soldiers to recruit at the
// beach camp south-west of the start, a hostage further out, the safe zone that rescues him (SaveCitizen), a spot where the
// player remarks on the view (PlayerSpeechTrigger).
using UnityEngine;

public static class AlliesBuilder
{
	public static void Build()
	{
		Player player = Object.FindObjectOfType<Player>();
		UniversalGun rifle = player.weapons[0].weapon;
		Recruiting(player);
		Transform dead = EnemyBuilder.DeadBody();
		Soldier("Sergeant", new Vector3(-30, 0, -24), 45, rifle.bullet[0], rifle.emptyHull, dead);
		Soldier("Private", new Vector3(-33, 0, -20), 45, rifle.bullet[0], rifle.emptyHull, dead);
		Citizen("Hostage", new Vector3(-40, 0, 40), 0);
		SafeZone(new Vector3(-30, 0, 30));
		SpeechSpot(new Vector3(-20, 0, -12), 0);
	}

	// The player recruits up to two soldiers for 500 each after a yes in the dialog, and gives them orders aloud.
	public static RecruitFriend Recruiting(Player player)
	{
		RecruitFriend recruit = player.gameObject.AddComponent<RecruitFriend>();
		recruit.recruits = 2;
		recruit.price = 500;
		recruit.recruitDistance = 3;
		recruit.dialogText = new string[] { "Join my squad?", "It costs 500." };
		recruit.recruitSound = new AudioClip[] { Designer.Clip("WelcomeAboard", 1f) };
		// The sign shown above a free ally while the player is within recruitDistance: Action (or a touch) on it asks.
		GameObject sign = new GameObject("RecruitSign");
		SphereCollider touch = sign.AddComponent<SphereCollider>();
		touch.radius = 0.5f;
		touch.isTrigger = true;
		sign.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "RecruitSign" };
		sign.SetActive(false);
		recruit.touchPrefab = Engine.MakePrefab(sign);

		PlayerSpeech speech = player.GetComponent<PlayerSpeech>();
		speech.commands.navmeshMask = 1 << LevelScene.groundLayer;
		speech.commands.numberedSound = new AudioClip[] { Designer.Clip("One", 0.4f), Designer.Clip("Two", 0.4f) };
		speech.commands.moveToSound = Designer.Clip("MoveTo", 0.6f);
		speech.commands.thereSound = Designer.Clip("There", 0.4f);
		speech.commands.returnSound = Designer.Clip("FallBack", 0.6f);
		speech.commands.ceaseFireSound = Designer.Clip("CeaseFire", 0.6f);
		speech.commands.fireAtWillSound = Designer.Clip("FireAtWill", 0.6f);
		speech.commands.dismissSound = Designer.Clip("Dismissed", 0.6f);
		speech.friendSound = new AudioClip[] { Designer.Clip("HelloThere", 0.8f) };
		speech.triggeredSound = new AudioClip[] { Designer.Clip("NiceView", 1.5f) };
		return recruit;
	}

	// An armed ally: free to recruit while its playerLostDistance equals the recruit distance (3).
	public static FriendlyAI Soldier(string name, Vector3 position, float yaw, GameObject bullet, Rigidbody hull, Transform deadBody)
	{
		FriendlyAI ai = Body(name, position, true);
		GameObject hand = Designer.Child(ai.transform.Find("Hips/Spine").gameObject, "RightHand", new Vector3(0.2f, 0.3f, 0.3f));
		AimWeapons aim = hand.AddComponent<AimWeapons>();
		aim.targetType = Target.EnemyWeapon;
		aim.customTargetSettings.maxAimAngle = 60;
		UniversalGun gun = WeaponsBuilder.Gun(hand, "M16", bullet, hull, BurstMode.Auto, 30, 20);
		AIWeapons weapons = ai.GetComponent<AIWeapons>();
		weapons.weapons = new GameObject[] { gun.gameObject };
		weapons.selectWeaponOnStart = true;
		ai.GetComponent<CharacterDamage>().deadReplacement = deadBody;
		ai.minDistanceToPlayer = ai.maxDistanceToPlayer = ai.playerLostDistance = 3;
		ai.avatar = Designer.Texture(name + "Avatar");
		ai.deactivatedAvatar = Designer.Texture(name + "AvatarAway");
		ai.detectionSound = new AudioClip[] { Designer.Clip("ContactFront", 1f) };
		ai.playerDetectionSound = new AudioClip[] { Designer.Clip("ReadyWhenYouAre", 1f) };
		return Finish(ai, yaw);
	}

	// An unarmed citizen: follows the player as a hostage does until a SaveCitizen zone takes him in.
	public static FriendlyAI Citizen(string name, Vector3 position, float yaw)
	{
		FriendlyAI ai = Body(name, position, false);
		Hostages hostages = new Hostages();
		ai.playerLostDistance = hostages.hostagesPlayerLostDist;
		ai.minDistanceToPlayer = hostages.hostagesMinDistToPlayer;
		ai.maxDistanceToPlayer = hostages.hostagesMaxDistToPlayer;
		ai.fleeProbability = 1;
		ai.panicSound = new AudioClip[] { Designer.Clip("Help", 1f) };
		ai.playerDetectionSound = new AudioClip[] { Designer.Clip("ThankGod", 1f) };
		RandomCharacter look = ai.gameObject.AddComponent<RandomCharacter>();
		Transform mesh = ai.transform.Find("Mesh");
		look.faces = Parts(mesh, "Face", 3);
		look.hairs = Parts(mesh, "Hair", 2);
		look.tops = Parts(mesh, "Shirt", 3);
		look.pants = Parts(mesh, "Jeans", 2);
		look.shoes = Parts(mesh, "Shoes", 2);
		return Finish(ai, yaw);
	}

	// The safe house door: a rescued hostage is lifted over the barrier, sent to the "Safe" waypoints and paid for.
	public static SaveCitizen SafeZone(Vector3 position)
	{
		GameObject zone = DoorsBuilder.Zone("SafeZone", position, new Vector3(4, 2, 4));
		SaveCitizen save = zone.AddComponent<SaveCitizen>();
		save.newWaypointsName = "Safe";
		EnemyBuilder.Waypoints("Safe", 30, position + new Vector3(-6, 0, 4), position + new Vector3(-8, 0, 8));
		return save;
	}

	// A spot where the player says his line once.
	public static PlayerSpeechTrigger SpeechSpot(Vector3 position, int line)
	{
		GameObject spot = DoorsBuilder.Zone("SpeechSpot", position, new Vector3(4, 2, 4));
		PlayerSpeechTrigger trigger = spot.AddComponent<PlayerSpeechTrigger>();
		trigger.soundIndex = line;
		trigger.delay = 0.5f;
		return trigger;
	}

	static FriendlyAI Body(string name, Vector3 position, bool armed)
	{
		GameObject body = Designer.Character(name, position);
		// The agent the portals turn off while they teleport a recruit (RecruitFriend.TeleportFriend).
		body.AddComponent<NavMeshAgent>();
		body.AddComponent<AudioSource>().playOnAwake = false;
		Transform head = Designer.Bones(body);
		Transform spine = head.parent.parent;
		// The eyes are what others look at: a hit box around the whole body, wider than its capsule, so a line of sight
		// meets it first from any side, even from a wolf's eyes at his feet.
		head.tag = "Friend";
		CapsuleCollider hitBox = head.gameObject.AddComponent<CapsuleCollider>();
		hitBox.center = new Vector3(0, -0.77f, 0);
		hitBox.height = 1.9f;
		hitBox.radius = 0.4f;
		hitBox.isTrigger = true;
		Designer.Child(body, "Mesh", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = armed ? "FriendUniform" : "CivilianClothes" };

		Animation animation = body.AddComponent<Animation>();
		body.AddComponent<LegController>().motionGroups = new string[] { "locomotion" };
		body.AddComponent<LegAnimator>();
		AIAnimation anim = body.AddComponent<AIAnimation>();
		anim.spine = spine;
		anim.hasWeapon = armed;
		anim.aiAnims = new AIAnims[] { new AIAnims { aimingAnim = new AnimationClip("rifleAim", 1f), shootAnim = new AnimationClip("rifleShoot", 0.2f), reloadAnim = new AnimationClip("rifleReload", 2f), locomotionAnim = "locomotion" } };
		anim.aiDamage.deathFront = new AnimationClip[] { Clip(animation, "dieForward", 1.5f) };
		anim.aiDamage.deathBack = new AnimationClip[] { Clip(animation, "dieBackward", 1.5f) };
		anim.aiDamage.deathLeft = new AnimationClip[] { Clip(animation, "dieLeft", 1.5f) };
		anim.aiDamage.deathRight = new AnimationClip[] { Clip(animation, "dieRight", 1.5f) };
		body.AddComponent<AIWeapons>().weapons = new GameObject[0];

		CharacterDamage damage = body.AddComponent<CharacterDamage>();
		damage.isEnemy = false;
		damage.painLittle = Designer.Clip("FriendPain", 0.4f);
		damage.dieSound = new AudioClip[] { Designer.Clip("FriendDies", 1f) };

		FriendlyAI ai = body.AddComponent<FriendlyAI>();
		ai.lookFrom = head;
		return ai;
	}

	static FriendlyAI Finish(FriendlyAI ai, float yaw)
	{
		foreach (MonoBehaviour mb in ai.GetComponentsInChildren<MonoBehaviour>(true)) Designer.Serialized(mb);
		// Turned once its parts are in place: a child keeps its world rotation when parented.
		ai.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return ai;
	}

	static GameObject[] Parts(Transform mesh, string name, int count)
	{
		GameObject[] parts = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			parts[i] = Designer.Child(mesh.gameObject, name + i, Vector3.zero);
			parts[i].AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = name + i };
		}
		return parts;
	}

	static AnimationClip Clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length);
		animation.AddClip(clip, name);
		return clip;
	}
}

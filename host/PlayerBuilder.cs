// The third-person player as the level's prefab holds it: the body (CharacterController, CharacterMotor, its
// voice AudioSource, Animation with the leg animator's locomotion groups, the head-look bones, the head that turns
// with the first-person view and the left arm that holds the gun), Player with its health, HUD and the body he leaves
// with its ragdoll camera, PlayerWeapons with the rifle and pistol, TPSAnimation and the TPS camera rig with its aim
// targets and image effects, PlayerSpeech. The "Player"-tagged object is the body model (the hips), not the root. The HUD (GUITexts and GUITextures) is a separate object, as HidePlayer hides the body's children.
using UnityEngine;

public static class PlayerBuilder
{
	public static Player Build(Vector3 position, float yaw)
	{
		GameObject body = Designer.Character("Player", position);
		AudioSource voice = body.AddComponent<AudioSource>();
		voice.playOnAwake = false;

		// Bones: the spine mixes the upper-body clips, spine to head bend toward the look target.
		Transform head = Designer.Bones(body);
		Transform neck = head.parent;
		Transform spine = neck.parent;
		Transform hips = spine.parent;
		// The body model is the "Player" (Player.playerObject): TPSAnimation lowers it when crouching, enemies look
		// at it and bullets hit it.
		hips.tag = "Player";
		CapsuleCollider hitBox = hips.gameObject.AddComponent<CapsuleCollider>();
		hitBox.isTrigger = true;
		hitBox.center = new Vector3(0, -0.05f, 0);
		hitBox.height = 1.8f;
		hitBox.radius = 0.4f;
		Designer.Child(body, "Mesh", Vector3.zero).AddComponent<MeshRenderer>().sharedMaterials =
			new Material[] { new Material(Shader.Find("Diffuse")) { name = "SoldierBody" }, new Material(Shader.Find("Diffuse")) { name = "SoldierHead" } };

		Animation animation = body.AddComponent<Animation>();
		AnimationClip jump = Clip(animation, "jump", 1.2f);
		AnimationClip idle = Clip(animation, "idleLookAround", 4f);
		LegController legs = body.AddComponent<LegController>();
		legs.motionGroups = new string[] { "locomotion", "crouchLocomotion" };
		body.AddComponent<LegAnimator>();

		HeadLookController look = body.AddComponent<HeadLookController>();
		look.segments = new BendingSegment[]
		{
			new BendingSegment { firstTransform = spine, lastTransform = neck, useForAiming = true, maxBendingAngle = 40 },
			new BendingSegment { firstTransform = head, lastTransform = head, maxBendingAngle = 60 },
		};
		body.AddComponent<HeadLook>().head = head;
		LeftArm(body, spine);

		Player player = body.AddComponent<Player>();
		player.currentWeapon = 0;
		player.inventory = new Inventory[]
		{
			new Inventory { inventoryType = PickupType.HealthBag, amount = 1, points = 50, inventoryName = "Medkit", inventoryTexture = Designer.Texture("medkitIcon") },
		};
		player.weaponChangeSource = voice;
		player.playerHealth.painLittle = Designer.Clip("PainLittle", 0.5f);
		player.playerHealth.painBig = Designer.Clip("PainBig", 0.8f);
		player.playerHealth.breathSound = Designer.Clip("Breath", 1.5f);
		player.playerHealth.dieSound = new AudioClip[] { Designer.Clip("Die", 1.2f) };
		player.playerHealth.armorTexture = Designer.Texture("armorIcon");
		player.playerHealth.lifeTexture = Designer.Texture("lifeIcon");

		GameObject holder = Designer.Child(spine.gameObject, "Weapons", new Vector3(0.2f, 0.3f, 0.3f));
		holder.AddComponent<PlayerWeapons>();

		TPSAnimation tps = body.AddComponent<TPSAnimation>();
		tps.spine = spine;
		tps.tpsJumping.jumpingAnimation = jump;
		tps.tpsJumping.jumpingSound = Designer.Clip("JumpGrunt", 0.4f);
		tps.tpsJumping.landingSound = Designer.Clip("Land", 0.3f);
		tps.tpsIdle.idleAnimations = new AnimationClip[] { idle };

		PlayerSpeech speech = body.AddComponent<PlayerSpeech>();
		speech.lookFrom = head;
		speech.voice = voice;
		speech.noKeySound = new AudioClip[] { Designer.Clip("NeedAKey", 1f) };
		// Over a fence tagged Barrier in one step.
		body.AddComponent<BarrierTeleporter>();

		// The camera rig: the third-person pivot above the shoulders, the first-person one at the eyes.
		Transform thdTarget = Designer.Child(body, "TPSTarget", new Vector3(0, 1.6f, 0)).transform;
		Transform fstTarget = Designer.Child(head.gameObject, "FPSTarget", new Vector3(0, 0.05f, 0.1f)).transform;
		GameObject rig = Designer.Child(body, "TPSCamera", new Vector3(0.6f, 1.9f, -1.2f));
		rig.tag = "MainCamera";
		Camera camera = rig.AddComponent<Camera>();
		camera.fieldOfView = 60;
		rig.AddComponent<AudioListener>();
		// The camera's own sound: UnderwaterEffects plays the underwater sound on it.
		rig.AddComponent<AudioSource>().playOnAwake = false;
		TPSCamera tpsCam = rig.AddComponent<TPSCamera>();
		tpsCam.rotateTransform = rig.transform;
		tpsCam.fstTarget = fstTarget;
		tpsCam.thdTarget = thdTarget;
		tpsCam.cameraR = camera;
		tpsCam.playerMesh = body.transform.Find("Mesh").GetComponent<Renderer>();
		tpsCam.replaceMat = new Material[0];
		rig.AddComponent<MobileBloom>();
		rig.AddComponent<ColoredNoise>().enabled = false;
		player.playerHealth.deadReplacement = DeadBody();

		ThirdPerson(player, tps, holder, camera);
		Hud(player.playerGUI);
		LookFrom(body, head);
		foreach (MonoBehaviour mb in body.GetComponentsInChildren<MonoBehaviour>(true)) Designer.Serialized(mb);
		// Turned once its parts are in place: a child keeps its world rotation when parented.
		body.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return player;
	}

	// What he fights with: the rifle and pistol (WeaponsBuilder), the aim rig (CameraAimTargets on the camera moves
	// the look target the head and the weapons turn to), hit and death reactions, armor and lives, the slow motion
	// of his death, and the corrections for empty hands.
	static void ThirdPerson(Player player, TPSAnimation tps, GameObject holder, Camera camera)
	{
		GameObject body = player.gameObject;
		WeaponsBuilder.ForPlayer(player, tps, holder, WeaponsBuilder.Bullet(), WeaponsBuilder.Hull());
		body.GetComponent<CharacterMotor>().jumping.extraHeight = 0.5f;

		Animation animation = body.GetComponent<Animation>();
		tps.tpsDamage.impactFront = new AnimationClip[] { Clip(animation, "hitFront", 0.4f) };
		tps.tpsDamage.impactBack = new AnimationClip[] { Clip(animation, "hitBack", 0.4f) };
		tps.tpsDamage.impactLeft = new AnimationClip[] { Clip(animation, "hitLeft", 0.4f) };
		tps.tpsDamage.impactRight = new AnimationClip[] { Clip(animation, "hitRight", 0.4f) };
		tps.tpsDamage.deathFront = new AnimationClip[] { Clip(animation, "dieFront", 1.2f) };
		tps.tpsDamage.deathBack = new AnimationClip[] { Clip(animation, "dieBack", 1.2f) };
		tps.tpsDamage.deathLeft = new AnimationClip[] { Clip(animation, "dieLeft", 1.2f) };
		tps.tpsDamage.deathRight = new AnimationClip[] { Clip(animation, "dieRight", 1.2f) };

		PlayerHealth health = player.playerHealth;
		health.hasArmor = true;
		health.armorObject = Designer.Child(body, "Vest", new Vector3(0, 1.3f, 0));
		health.armorObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Kevlar" };
		health.lives = 2;
		health.damageFX = Designer.Clip("HeartBeat", 2f);
		health.explosionFX = Designer.Clip("EarRinging", 3f);

		Transform aimTarget = Designer.Child(body, "AimTarget", new Vector3(0, 1.6f, 50)).transform;
		CameraAimTargets targets = camera.gameObject.AddComponent<CameraAimTargets>();
		targets.aimTarget = aimTarget;
		targets.angleFrom = body.transform;
		targets.distanceFrom = holder.transform;
		body.GetComponent<HeadLookController>().targetTransform = aimTarget;

		body.AddComponent<UnarmedTPSPlayerCorrections>().noLocomotionStand = new AnimationClip("unarmedStand", 1f);
	}

	// The point he is looked from: kept on his head while his torso is seen, eased back to its rest point unseen.
	static void LookFrom(GameObject body, Transform head)
	{
		GameObject torso = Designer.Child(body, "Torso", new Vector3(0, 1.3f, 0.2f));
		torso.AddComponent<MeshRenderer>();
		LookFromSnap snap = torso.AddComponent<LookFromSnap>();
		snap.lookFromTransform = Designer.Child(body, "LookFrom", new Vector3(0, 1.5f, 0)).transform;
		snap.snapToTransform = head;
	}

	// The left arm, from the shoulder: ArmIK lays its hand on the gun's left-hand point while the gun is up.
	public static void LeftArm(GameObject body, Transform spine)
	{
		ArmChain arm = body.AddComponent<ArmIK>().arms[0];
		arm.upperArm = Designer.Child(spine.gameObject, "LeftArm", new Vector3(-0.15f, 0.4f, 0.1f)).transform;
		arm.forearm = Designer.Child(arm.upperArm.gameObject, "LeftForeArm", new Vector3(0, -0.35f, 0)).transform;
		arm.hand = Designer.Child(arm.forearm.gameObject, "LeftHand", new Vector3(0, -0.3f, 0.15f)).transform;
	}

	// The body he leaves when he dies: his bones, which take his last pose, and the ragdoll camera the view moves to,
	// which takes on the image effects of his camera as they are then.
	static Transform DeadBody()
	{
		GameObject go = new GameObject("PlayerDead");
		Transform head = Designer.Bones(go);
		GameObject rig = Designer.Child(go, "RagdollCamera", new Vector3(0.6f, 1.9f, -1.2f));
		rig.tag = "MainCamera";
		TPSCamera cam = rig.AddComponent<TPSCamera>();
		cam.ragdollCamera = true;
		cam.switchViews = false;
		cam.cameraR = rig.AddComponent<Camera>();
		cam.cameraR.fieldOfView = 60;
		cam.rotateTransform = rig.transform;
		cam.thdTarget = Designer.Child(go, "TPSTarget", new Vector3(0, 1.6f, 0)).transform;
		cam.fstTarget = Designer.Child(head.gameObject, "FPSTarget", new Vector3(0, 0.05f, 0.1f)).transform;
		cam.replaceMat = new Material[0];
		rig.AddComponent<InheritedRagdollCameraEffects>();
		rig.AddComponent<MobileBloom>();
		rig.AddComponent<ColoredNoise>();
		go.SetActive(false);
		return Engine.MakePrefab(go).transform;
	}

	static AnimationClip Clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length);
		animation.AddClip(clip, name);
		return clip;
	}

	// The HUD: bars, counters and the crosshair, as GUITexts and GUITextures in viewport space, hidden while paused.
	static void Hud(PlayerGUI gui)
	{
		GameObject hud = new GameObject("HUD");
		gui.healthGUI = Bar(hud, "Health", 0.02f, 0.95f);
		gui.oxigenGUI = Bar(hud, "Oxygen", 0.02f, 0.91f);
		gui.oxigenGUI.gameObject.AddComponent<FadeGUITexture>();
		gui.foodGUI = Bar(hud, "Food", 0.02f, 0.87f);
		gui.foodGUI.gameObject.AddComponent<FadeGUITexture>();
		gui.armorGUI = Bar(hud, "Armor", 0.02f, 0.83f);
		gui.livesGUI = Text(hud, "Lives", 0.3f, 0.95f);
		gui.burstModeGUI = Text(hud, "BurstMode", 0.85f, 0.1f);
		gui.bulletsLeftGUI = Text(hud, "BulletsLeft", 0.9f, 0.1f);
		gui.clipsGUI = Text(hud, "Clips", 0.95f, 0.1f);
		gui.weaponGUI = Picture(hud, "WeaponIcon", 0.9f, 0.2f, 64, 32);
		gui.crosshairGUI = Picture(hud, "Crosshair", 0.5f, 0.5f, 32, 32);
		gui.crosshairGUI.gameObject.AddComponent<FadeGUITexture>();
		gui.crosshairGUI.gameObject.AddComponent<CrosshairAnimator>();
		gui.scopeGUI = Picture(hud, "Scope", 0.5f, 0.5f, 512, 512);
		gui.scopeGUI.enabled = false;
		gui.inventoryGUI = Picture(hud, "InventoryIcon", 0.1f, 0.2f, 48, 48);
		gui.invNameGUI = Text(hud, "InventoryName", 0.1f, 0.15f);
		gui.invAmountGUI = Text(hud, "InventoryAmount", 0.15f, 0.2f);
		gui.invPointsGUI = Text(hud, "InventoryPoints", 0.15f, 0.25f);
		gui.enemiesGUI = Text(hud, "Enemies", 0.7f, 0.95f);
		gui.bossesGUI = Text(hud, "Bosses", 0.7f, 0.91f);
		gui.itemsGUI = Text(hud, "Items", 0.7f, 0.87f);
		gui.scoreGUI = Text(hud, "Score", 0.85f, 0.95f);
		// The info text stays on while the HUD is hidden: the cut-scenes tell their words on it (the exit unlocked, the
		// final words).
		gui.infoTextGUI = Text(hud, "InfoText", 0.5f, 0.6f, false);
		gui.infoTextGUI.gameObject.AddComponent<TimedFadeText>();
	}

	static GUITexture Bar(GameObject hud, string name, float x, float y)
	{
		GUITexture bar = Picture(hud, name + "Bar", x, y, 200, 12);
		bar.pixelInset = new Rect(0, 0, 200, 12);
		return bar;
	}

	static GUITexture Picture(GameObject hud, string name, float x, float y, float width, float height)
	{
		GameObject go = Designer.Child(hud, name, Vector3.zero);
		go.transform.position = new Vector3(x, y, 0);
		go.transform.localScale = Vector3.zero;
		if (name != "Scope") go.AddComponent<HideGuiWhenPaused>();
		GUITexture t = go.AddComponent<GUITexture>();
		t.texture = Designer.Texture(name, (int)width, (int)height);
		t.pixelInset = new Rect(-width * 0.5f, -height * 0.5f, width, height);
		return t;
	}

	static GUIText Text(GameObject hud, string name, float x, float y, bool hideWhenPaused = true)
	{
		GameObject go = Designer.Child(hud, name, Vector3.zero);
		go.transform.position = new Vector3(x, y, 0);
		if (hideWhenPaused) go.AddComponent<HideGuiWhenPaused>();
		GUIText t = go.AddComponent<GUIText>();
		t.material = new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material" };
		t.fontSize = 20;
		return t;
	}
}

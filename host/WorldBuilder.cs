// A level's world, as the inspector would hold it: the sky system (time of day, sun and moon, clouds, ambient light
// and fog, the lamps that light at night), its day and night sound beds with the gulls, the background music and the
// slow-motion keys (the player's death slows time through them), the water with its underwater effects and the
// morning fog that rises and clears, a flood gate, a puddle that leaves wet footprints, a crate and a bottle that fall,
// the raided camp, and on the player its footsteps and water interactions. Call it after the player is built. Missing
// art is blank placeholders.
using UnityEngine;

public static class WorldBuilder
{
	public static MobileSkySystem Build()
	{
		Water(-2f).gameObject.AddComponent<OnStartFog>();
		Sounds();
		Music();
		MobileSkySystem sky = Sky();
		Puddle(new Vector3(6, 0, 6));
		Base(new Vector3(0, 0, 160));
		Props(new Vector3(10, 4, 14));
		Flood(new Vector3(25, 0, -50));
		// The "Player" tag is on the player's body model; its root holds the CharacterController.
		foreach (GameObject body in GameObject.FindGameObjectsWithTag("Player"))
			if (body.transform.root.GetComponent<FootPrints>() == null) Character(body.transform.root.gameObject);
		return sky;
	}

	public static MobileSkySystem Sky()
	{
		GameObject root = new GameObject("MobileSkySystem");
		MobileSkySystem sky = root.AddComponent<MobileSkySystem>();
		sky.clearSkyMesh = Designer.Child(root, "ClearSky", Vector3.zero).transform;
		sky.clearSkyMesh.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Sky")) { name = "ClearSky" };
		sky.cloudsMesh = Designer.Child(root, "Clouds", Vector3.zero).transform;
		sky.cloudsMesh.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Clouds")) { name = "Clouds" };
		sky.clouds = new Texture2D[] { Designer.Texture("Clouds1"), Designer.Texture("Clouds2") };
		sky.sunDirectLight = Light(root, "Sun", LightType.Directional);
		sky.moonDirectLight = Light(root, "Moon", LightType.Directional);
		sky.sunBillboard = Designer.Child(root, "SunBillboard", Vector3.zero).transform;
		sky.moonBillboard = Designer.Child(root, "MoonBillboard", Vector3.zero).transform;
		// Gradients read by the time of day, left to right: night, morning, afternoon, evening.
		sky.customAmbientLight = Gradient("AmbientGradient", new Color(0.05f, 0.05f, 0.12f), new Color(0.55f, 0.55f, 0.5f));
		sky.customFogColor = Gradient("FogGradient", new Color(0.1f, 0.1f, 0.2f), new Color(0.7f, 0.8f, 0.9f));
		sky.sunColorGradient = Gradient("SunGradient", new Color(0.4f, 0.2f, 0.1f), new Color(1f, 0.95f, 0.85f));
		sky.customCloudsTint = Designer.Texture("CloudsTint", 4, 1);
		sky.nightLightsRoot = Designer.Child(root, "NightLights", Vector3.zero);
		Transform lamp = Light(sky.nightLightsRoot, "CampLamp", LightType.Point);
		lamp.position = new Vector3(-8, 3, 12);
		lamp.gameObject.AddComponent<AudioSource>().playOnAwake = false;
		lamp.gameObject.AddComponent<FlickeringLight>().sounds = new AudioClip[] { Designer.Clip("LampBuzz", 0.5f) };
		return sky;
	}

	public static DayNightSounds Sounds()
	{
		GameObject go = new GameObject("DayNightSounds");
		DayNightSounds beds = go.AddComponent<DayNightSounds>();
		beds.daySounds = new AudioClip[] { Designer.Clip("DayBirds", 20f), Designer.Clip("DayWind", 20f) };
		beds.nightSounds = new AudioClip[] { Designer.Clip("NightCrickets", 20f) };
		beds.daySoundsSource = Designer.Child(go, "Day", Vector3.zero).AddComponent<AudioSource>();
		beds.nightSoundsSource = Designer.Child(go, "Night", Vector3.zero).AddComponent<AudioSource>();
		beds.otherSounds = Designer.Child(go, "OtherSounds", Vector3.zero);
		AmbienceRandomSound gulls = Designer.Child(beds.otherSounds, "Gulls", new Vector3(20, 5, 30)).AddComponent<AmbienceRandomSound>();
		gulls.clips = new AudioClip[] { Designer.Clip("Gull1", 2f), Designer.Clip("Gull2", 3f) };
		gulls.timeFrom = 0.25f;
		gulls.timeTo = 0.75f;
		gulls.nextClipDelayMin = 5f;
		gulls.nextClipDelayMax = 15f;
		// Thunder over the hills west of the start, heard each time the other sounds come back: far from the start, near
		// (within 50 m of the camera) out of the bunker past its outdoor step.
		DistanceRandomSound thunder = Designer.Child(beds.otherSounds, "Thunder", new Vector3(-70, 20, 10)).AddComponent<DistanceRandomSound>();
		thunder.nearSounds = new AudioClip[] { Designer.Clip("ThunderNear", 4f) };
		thunder.farSounds = new AudioClip[] { Designer.Clip("ThunderFar", 6f) };
		thunder.playAudio = true;
		return beds;
	}

	public static BackgroundMusic Music()
	{
		GameObject go = new GameObject("BackgroundMusic");
		BackgroundMusic music = Designer.Serialized(go.AddComponent<BackgroundMusic>());
		music.backMusic = new AudioClip[] { Designer.Clip("ExploreTheme", 90f) };
		music.fightMusic = new AudioClip[] { Designer.Clip("FightTheme", 60f) };
		music.backMusicSource = Designer.Child(go, "Back", Vector3.zero).AddComponent<AudioSource>();
		music.fightMusicSource = Designer.Child(go, "Fight", Vector3.zero).AddComponent<AudioSource>();
		music.backMusicSource.volume = music.fightMusicSource.volume = 0.6f;
		go.AddComponent<SlowMo>();
		return music;
	}

	// The sea: its surface seen from above and from below, the surf heard above it, the muffled sound below.
	public static UnderwaterEffects Water(float level)
	{
		GameObject go = new GameObject("Water");
		go.transform.position = new Vector3(0, level, 0);
		UnderwaterEffects water = Designer.Serialized(go.AddComponent<UnderwaterEffects>());
		water.waterLevel = level;
		water.uAudio = Designer.Clip("Underwater", 8f);
		water.uColor = new Color(0.2f, 0.45f, 0.5f);
		water.waterSurface = Designer.Child(go, "WaterSurface", Vector3.zero).AddComponent<MeshRenderer>();
		water.underwaterSurface = Designer.Child(go, "UnderwaterSurface", Vector3.zero).AddComponent<MeshRenderer>();
		water.aAudioObject = Designer.Child(go, "Surf", Vector3.zero);
		AudioSource surf = water.aAudioObject.AddComponent<AudioSource>();
		surf.clip = Designer.Clip("Surf", 12f);
		surf.loop = true;
		water.aAudioObject.AddComponent<RestorePitchOnActivation>();
		water.aAudioObject.AddComponent<ForcedAudioSourceRestart>();
		return water;
	}

	// The tide: while the quest runs, a moving surface takes the place of the sea's and rises a metre over the shore;
	// once the quest is done it ebbs back.
	public static void Tide(int questIndex)
	{
		UnderwaterEffects water = Object.FindObjectOfType<UnderwaterEffects>();
		WaterLevel tide = water.gameObject.AddComponent<WaterLevel>();
		tide.questIndex = questIndex;
		tide.waterSurfNormal = water.waterSurface.transform;
		tide.underwaterSurf = water.underwaterSurface.transform;
		tide.waterSurfToMove = Designer.Child(water.gameObject, "TideSurface", Vector3.zero).transform;
		tide.waterSurfToMove.gameObject.SetActive(false);
		tide.startWaterLevel = water.waterLevel;
		tide.maxWaterLevel = 1f;
		tide.speedWaterLevel = 0f;
		tide.upTime = tide.speedTime = tide.downTime = 0.5f;
	}

	// The flood gate south of the shore: walking through it raises the water 5 m, over the head; the sluice on its
	// landward side lets it back down to the sea's level.
	public static void Flood(Vector3 position)
	{
		GameObject gate = DoorsBuilder.Zone("FloodGate", position, new Vector3(4, 2, 1));
		gate.AddComponent<ChangeWaterLevel>().newWaterLevel = 5f;
		gate.AddComponent<TriggeredSound>().sound = Designer.Clip("FloodAlarm", 4f);
		DoorsBuilder.Zone("Sluice", position + new Vector3(0, 0, 6), new Vector3(4, 2, 1)).AddComponent<ChangeWaterLevel>().newWaterLevel = -2f;
	}

	// A crate and a bottle that fall onto the sand as the level starts: each sounds its hit as it lands.
	public static void Props(Vector3 position)
	{
		GameObject crate = new GameObject("Crate");
		crate.transform.position = position;
		crate.AddComponent<BoxCollider>();
		OnCollisionSound hit = Designer.Serialized(crate.AddComponent<OnCollisionSound>());
		hit.weakHitSound = new AudioClip[] { Designer.Clip("CrateWeak", 0.5f) };
		hit.hitSound = new AudioClip[] { Designer.Clip("CrateHit", 0.8f) };
		GameObject bottle = new GameObject("Bottle");
		bottle.transform.position = position + new Vector3(2, 0, 0);
		bottle.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.3f, 0.1f);
		// Its splash sphere, on the Ignore Raycast layer as the other zones are: bullets pass through it.
		GameObject splashZone = Designer.Child(bottle, "BottleSplash", Vector3.zero);
		splashZone.layer = Designer.ignoreRaycast;
		splashZone.AddComponent<SphereCollider>().isTrigger = true;
		OnTriggerSound splash = Designer.Serialized(bottle.AddComponent<OnTriggerSound>());
		splash.hitSound = new AudioClip[] { Designer.Clip("BottleHit", 0.6f) };
	}

	// A puddle of water: a character stepping out of it leaves wet footprints.
	public static FootPrintsStarter Puddle(Vector3 position)
	{
		GameObject go = new GameObject("Puddle");
		go.layer = Designer.ignoreRaycast;
		go.transform.position = position;
		BoxCollider area = go.AddComponent<BoxCollider>();
		area.isTrigger = true;
		area.size = new Vector3(2, 0.4f, 2);
		FootPrintsStarter starter = go.AddComponent<FootPrintsStarter>();
		starter.footprintsType = FootprintsType.Water;
		return starter;
	}

	// The camp that raiders attack at their hour when the player is near: one of its raider groups comes.
	public static BaseSeige Base(Vector3 position)
	{
		GameObject go = new GameObject("Camp");
		go.transform.position = position;
		BaseSeige raid = go.AddComponent<BaseSeige>();
		// Raiders come a quarter of an hour at most after the player arrives, and keep at it for an hour.
		raid.timeMin = 0.1f;
		raid.timeMax = 0.25f;
		raid.hoursActive = 1f;
		raid.randomObjects = new GameObject[2];
		for (int i = 0; i < 2; i++)
		{
			raid.randomObjects[i] = Designer.Child(go, "Raiders" + (i + 1), new Vector3(i * 10 - 5, 0, 20));
			Raiders(raid.randomObjects[i], go);
			raid.randomObjects[i].SetActive(false);
		}
		raid.@object = Designer.Child(go, "Alarm", Vector3.zero);
		raid.@object.AddComponent<AudioSource>().clip = Designer.Clip("Siren", 3f);
		raid.@object.SetActive(false);
		return raid;
	}

	// A raider group: while it is active a wave of two raiders comes out at it (EnemyRespawn), and when the wave is
	// beaten a Trigger broadcasts Detonate in the group, whose second Trigger broadcasts StopAttack to the camp two
	// seconds later (the camp then switches the group off, which takes back what is left of the wave).
	static void Raiders(GameObject group, GameObject camp)
	{
		UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
		GameObject raider = SpawnersBuilder.Prefab(EnemyBuilder.Soldier(group.name + "Raider", Vector3.zero, 0, "Shared", rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody()).gameObject);
		EnemyRespawn wave = group.AddComponent<EnemyRespawn>();
		// It comes whenever the raid is on: the camp calls the raid within 75 m of the player.
		wave.spawnRange = 100;
		wave.randomEnemy = new RandomEnemy[] { new RandomEnemy { enemyPrefab = new[] { raider, raider }, respawnPoint = new[] { group }, radius = 2 } };
		Designer.Serialized(wave);
		Trigger beaten = group.AddComponent<Trigger>();
		beaten.triggerType = TriggerType.AllSpawnEnemiesKilled;
		beaten.actionType = ActionType.BroadcastMsgDetonate;
		beaten.actionObject = group;
		Trigger over = group.AddComponent<Trigger>();
		over.triggerType = TriggerType.OnDetonate;
		over.actionType = ActionType.BroadcastMessage;
		over.infoText = "StopAttack";
		over.actionObject = camp;
		over.actionDelay = 2;
	}

	// A character's feet: its footsteps by the ground it walks on and the prints it leaves, and how it stands in
	// the water. Its LegController gets the ankles its steps are counted by.
	public static FootPrints Character(GameObject body)
	{
		LegController legs = body.GetComponent<LegController>();
		if (legs != null && legs.legs.Length == 0)
			legs.legs = new LegInfo[]
			{
				new LegInfo { ankle = Designer.Child(body, "LeftFoot", new Vector3(-0.12f, 0.1f, 0)).transform },
				new LegInfo { ankle = Designer.Child(body, "RightFoot", new Vector3(0.12f, 0.1f, 0)).transform },
			};
		FootPrints feet = Designer.Serialized(body.AddComponent<FootPrints>());
		feet.alternative = true;
		feet.footAudioSource = Designer.Child(body, "Footsteps", Vector3.zero).AddComponent<AudioSource>();
		feet.footAudioSource.playOnAwake = false;
		feet.dirtSteps = new AudioClip[] { Designer.Clip("StepDirt1", 0.3f), Designer.Clip("StepDirt2", 0.3f) };
		feet.concreteSteps = new AudioClip[] { Designer.Clip("StepConcrete", 0.3f) };
		feet.woodSteps = new AudioClip[] { Designer.Clip("StepWood", 0.3f) };
		feet.metalSteps = new AudioClip[] { Designer.Clip("StepMetal", 0.3f) };
		feet.soundLayers = -1;
		feet.footprintLayers = -1;
		feet.waterFootprintL = Print("WetPrintLeft");
		feet.waterFootprintR = Print("WetPrintRight");
		feet.bloodFootprintL = Print("BloodPrintLeft");
		feet.bloodFootprintR = Print("BloodPrintRight");
		Designer.Child(body, "WaterInteractions", Vector3.zero).AddComponent<WaterInteractions>().waterEffect =
			Designer.Child(body, "Ripples", Vector3.zero);
		return feet;
	}

	static GameObject Print(string name)
	{
		GameObject print = new GameObject(name);
		print.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Decal")) { name = name };
		print.AddComponent<TimedObjectDestructor>().timeOut = 30f;
		print.SetActive(false);
		return Engine.MakePrefab(print);
	}

	static Transform Light(GameObject parent, string name, LightType type)
	{
		Light l = Designer.Child(parent, name, Vector3.zero).AddComponent<Light>();
		l.type = type;
		return l.transform;
	}

	static Texture2D Gradient(string name, Color night, Color day)
	{
		Texture2D t = Designer.Texture(name, 4, 1);
		t.SetPixel(0, 0, night);
		t.SetPixel(1, 0, day);
		t.SetPixel(2, 0, day);
		t.SetPixel(3, 0, night);
		return t;
	}
}

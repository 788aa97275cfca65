// The doors and keys of a level, west of the start, as the inspector would hold them: the bunker door that swings
// open for whoever walks up to it and gives the indoor sound behind it, with a radio before it that crackles as one
// first walks past; the armory door whose lock wants the blue access card and the store door whose lock wants the
// crowbar (an inventory item), the card and the crowbar; a trigger that tells of the card; a jump pad; a ladder up a
// wall to a roof; a cave whose mouth and way out are portals; a yard behind a fence, with lava beyond; and two
// collision filters. Past the bunker door the bunker's inside streams in (an additive scene).
// Doors face +z: one walks through them northward.
using UnityEngine;

public static class DoorsBuilder
{
	// The bunker's inside is a part of the level streamed in as one walks through its door.
	public static void Register()
	{
		Engine.RegisterScene("Island_1_Bunker", () => Interior("BunkerInside", new Vector3(-40, 0, 16), "The bunker"));
	}

	// A streamed level part: its root names the part and is what the next part to stream in removes. Its concrete floor
	// stands a centimetre above the ground, so the footsteps' ray meets it first.
	public static GameObject Interior(string name, Vector3 position, string title)
	{
		GameObject root = new GameObject(name);
		root.transform.position = position;
		EnemyBuilder.Block(name + "Floor", position + new Vector3(0, -0.04f, 3), new Vector3(8, 0.1f, 6), "Concrete").transform.parent = root.transform;
		AdditionalLevelStatus status = root.AddComponent<AdditionalLevelStatus>();
		status.levelNameToShow = title;
		status.levelToDestroy = root;
		return root;
	}

	public static void Build()
	{
		// The bunker door sets the ambience: shut in behind it, past the step inside, one hears the indoor sound; out
		// past the step before it, the outdoor one again.
		Doors bunker = Door("BunkerDoor", new Vector3(-40, 0, 8), true);
		bunker.affectAmbience = true;
		Ambience("BunkerIndoors", new Vector3(-40, 0, 11.5f), ActionType.InHouseOn, bunker);
		Ambience("BunkerOutdoors", new Vector3(-40, 0, 4.5f), ActionType.InHouseOff, bunker);
		Radio("BunkerRadio", new Vector3(-40, 0, 3));
		Zone("BunkerEntrance", new Vector3(-40, 0, 13), new Vector3(3.5f, 2.4f, 1)).AddComponent<AdditionalLevel>().levelToLoad = "Island_1_Bunker";
		Doors armory = Door("ArmoryDoor", new Vector3(-50, 0, 8), false);
		Lock(armory, KeyType.FirstKey);
		PickupsBuilder.Pickup(null, "BlueCard", PickupType.FirstKey, PickupsBuilder.Slot("Blue access card", PickupType.FirstKey, 0, 0), new Vector3(-45, 0, -6), 1, "CardPickup");
		Doors store = Door("StoreDoor", new Vector3(-30, 0, 8), false);
		int crowbar = PickupsBuilder.Slot("Crowbar", PickupType.Item, 0, 0);
		Lock(store, KeyType.AnotherInventory).inventoryIndex = crowbar;
		PickupsBuilder.Pickup(null, "Crowbar", PickupType.Item, crowbar, new Vector3(-35, 0, -6), 1, "ItemFound");
		Note("ArmoryNote", new Vector3(-50, 0, 4), "The armory needs the blue access card");
		JumpPad("JumpPad", new Vector3(-60, 0, 0), 6);
		Ladder("Ladder", new Vector3(-70, 0, 8), 4);
		// Portal teleports by the third-person camera: a first-person level has no cave.
		if (Object.FindObjectOfType<TPSAnimation>() != null) Cave(new Vector3(-85, 0, -8), new Vector3(-85, 0, -60));
		Yard(new Vector3(-80, 0, 8));
		Filters(new Vector3(-120, 2, 40));
	}

	// A fence (tagged Barrier) that one vaults, the yard behind it whose ground wakes the level's navmesh collider
	// while the player is in it, and a pool of lava beyond, death to what falls in.
	public static void Yard(Vector3 fence)
	{
		EnemyBuilder.Block("Fence", fence + new Vector3(0, 0.5f, 0), new Vector3(4, 1, 0.2f), "Wood").tag = "Barrier";
		GameObject navmesh = new GameObject("NavmeshCollider");
		navmesh.SetActive(false);
		GameObject.Find("LevelStatus").GetComponent<LevelStatus>().navmeshCollider = navmesh;
		Zone("Yard", fence + new Vector3(0, 0, 6), new Vector3(4, 2, 4)).AddComponent<NavmeshColliderTrigger>();
		Zone("Lava", fence + new Vector3(0, 0, 16), new Vector3(4, 2, 2)).AddComponent<InstantDeathCollider>();
	}

	// Collision filters, each a kinematic body with a solid wall and a wider, taller trigger around it (facing west):
	// the wire fence lets crates (tagged Thing) and animals through, the scrap chute 20 m north takes crates and scrap.
	// As the level starts a crate falls onto the fence, and through it, and scrap and a crate drop into the chute.
	public static void Filters(Vector3 position)
	{
		GameObject fence = Filter("WireFence", position);
		fence.AddComponent<IgnoreCollisionByTag>();
		fence.AddComponent<IgnoreCollisionByLayer>().layersToIgnore = 1 << AnimalsBuilder.layer;
		GameObject chute = Filter("ScrapChute", position + new Vector3(0, 0, 20));
		chute.AddComponent<DestroyObjectByName>().nameToDestroy = "Scrap";
		chute.AddComponent<DestroyOnTriggerEnterByTag>();
		Vector3 size = new Vector3(0.5f, 0.5f, 0.5f);
		EnemyBuilder.Block("FenceCrate", position + new Vector3(0, 4, 0), size, "Wood").AddComponent<Rigidbody>().tag = "Thing";
		EnemyBuilder.Block("Scrap", position + new Vector3(0, 4, 19), size, "Metal").AddComponent<Rigidbody>();
		EnemyBuilder.Block("ChuteCrate", position + new Vector3(0, 4, 21), size, "Wood").AddComponent<Rigidbody>().tag = "Thing";
	}

	static GameObject Filter(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<Rigidbody>().isKinematic = true;
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 4, 4);
		// The trigger on the Ignore Raycast layer, as the other zones are: bullets pass through it.
		GameObject zone = Designer.Child(go, name + "Zone", Vector3.zero);
		zone.layer = Designer.ignoreRaycast;
		BoxCollider trigger = zone.AddComponent<BoxCollider>();
		trigger.center = new Vector3(0, 0.5f, 0);
		trigger.size = new Vector3(3, 5, 4);
		trigger.isTrigger = true;
		return go;
	}

	// The cave: its mouth takes one inside (dark, indoors, the AI's second zone, its patrol paths woken up), its way
	// out (4 m ahead of where one arrives) brings one back north of the mouth, putting the paths to sleep again.
	public static void Cave(Vector3 mouth, Vector3 inside)
	{
		GameObject cave = new GameObject("Cave");
		cave.transform.position = inside;
		GameObject paths = Designer.Child(cave, "CavePaths", Vector3.zero);
		for (int i = 0; i < 2; i++)
			Designer.Child(paths, "CaveWaypoint" + i, new Vector3(i * 6 - 3, 0, 8)).AddComponent<AutoWayPoint>().groupName = "Cave";
		paths.SetActive(false);
		Transform arrival = Designer.Child(cave, "CaveArrival", Vector3.zero).transform;
		Transform back = new GameObject("CaveOutside").transform;
		back.position = mouth + new Vector3(0, 0, 4);

		Portal into = Portal("CaveMouth", mouth, arrival);
		into.caves = into.inHouse = true;
		into.aiZone = 2;
		into.pathsToActivate = new string[] { "Cave/CavePaths" };
		Portal outOf = Portal("CaveExit", inside + new Vector3(0, 0, 4), back);
		outOf.pathsToDeactivate = new string[] { "Cave/CavePaths" };
	}

	public static Portal Portal(string name, Vector3 position, Transform destination)
	{
		GameObject go = Zone(name, position, new Vector3(3, 2.4f, 1));
		Portal portal = go.AddComponent<Portal>();
		portal.teleportPos = new Transform[] { destination };
		portal.teleportSound = Designer.Clip("Whoosh", 1f);
		return Designer.Serialized(portal);
	}

	// Two leaves hinged at mid-height on the sides of a 3.5 m doorway; Doors swings them up and apart about the
	// hinge axis (local z, the way through), as the game's gates turn.
	public static Doors Door(string name, Vector3 position, bool useTrigger)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		Doors doors = go.AddComponent<Doors>();
		doors.doorL = Leaf(go, "DoorL", -1.75f);
		doors.doorR = Leaf(go, "DoorR", 1.75f);
		doors.openSound = Designer.Clip("DoorOpen", 1f);
		doors.closeSound = Designer.Clip("DoorClose", 1f);
		doors.useTrigger = useTrigger;
		go.AddComponent<AudioSource>().playOnAwake = false;
		if (useTrigger)
		{
			BoxCollider zone = go.AddComponent<BoxCollider>();
			zone.isTrigger = true;
			go.layer = Designer.ignoreRaycast;
			zone.center = new Vector3(0, 1.2f, 0);
			zone.size = new Vector3(3.5f, 2.4f, 5);
		}
		return doors;
	}

	static Transform Leaf(GameObject door, string name, float x)
	{
		GameObject leaf = Designer.Child(door, name, new Vector3(x, 1.2f, 0));
		BoxCollider box = leaf.AddComponent<BoxCollider>();
		box.center = new Vector3(-x * 0.5f, 0, 0);
		box.size = new Vector3(1.75f, 2.4f, 0.1f);
		leaf.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "DoorMetal" };
		return leaf.transform;
	}

	// The card reader before a locked door: touching it uses the card (or refuses), then opens the door.
	public static KeyOpensDoor Lock(Doors door, KeyType key)
	{
		GameObject go = Zone(door.name + "Lock", door.transform.TransformPoint(new Vector3(0, 0, -1.5f)), new Vector3(3.5f, 2.4f, 1));
		go.transform.parent = door.transform;
		go.AddComponent<AudioSource>().playOnAwake = false;
		KeyOpensDoor lockScript = go.AddComponent<KeyOpensDoor>();
		lockScript.keyType = key;
		lockScript.doorObject = door.gameObject;
		lockScript.lockedSound = Designer.Clip("AccessDenied", 0.5f);
		lockScript.openSound = Designer.Clip("AccessGranted", 0.5f);
		return lockScript;
	}

	public static GameObject Zone(string name, Vector3 position, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.layer = Designer.ignoreRaycast;
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, size.y * 0.5f, 0);
		box.size = size;
		return go;
	}

	// A step that tells the door whether the player is in or out (SetOutside) as he walks over it.
	static void Ambience(string name, Vector3 position, ActionType action, Doors door)
	{
		Trigger trigger = Zone(name, position, new Vector3(3.5f, 2.4f, 1)).AddComponent<Trigger>();
		trigger.triggerType = TriggerType.OnCollide;
		trigger.actionType = action;
		trigger.actionObject = door.gameObject;
	}

	// A Trigger that shows a line when the player walks into it, once.
	public static Trigger Note(string name, Vector3 position, string text)
	{
		GameObject go = Zone(name, position, new Vector3(3, 2, 1));
		Trigger trigger = go.AddComponent<Trigger>();
		trigger.triggerType = TriggerType.OnCollide;
		trigger.actionType = ActionType.InfoText;
		trigger.infoText = text;
		trigger.oneTimeUse = true;
		return trigger;
	}

	// A radio that crackles once as the player first walks past it.
	public static TriggeredSound Radio(string name, Vector3 position)
	{
		GameObject go = Zone(name, position, new Vector3(3, 2, 1));
		go.AddComponent<AudioSource>().playOnAwake = false;
		TriggeredSound sound = go.AddComponent<TriggeredSound>();
		sound.sound = Designer.Clip("RadioChatter", 3f);
		return sound;
	}

	public static Jumppad JumpPad(string name, Vector3 position, float height)
	{
		GameObject go = Zone(name, position, new Vector3(2, 0.5f, 2));
		AudioSource au = go.AddComponent<AudioSource>();
		au.playOnAwake = false;
		au.clip = Designer.Clip("JumpPad", 0.6f);
		Jumppad pad = go.AddComponent<Jumppad>();
		pad.jumpHeight = height;
		return pad;
	}

	// A wall of the given height with a roof behind it; the ladder on its south face (a "Ladder" trigger facing
	// away from the wall), the "TopLadder" trigger above it, and the step at the top that Ladder shows while the
	// climber steps off.
	public static Ladder Ladder(string name, Vector3 position, float height)
	{
		GameObject wall = new GameObject(name + "Wall");
		wall.transform.position = position + new Vector3(0, height * 0.5f, 0.5f);
		wall.AddComponent<BoxCollider>().size = new Vector3(4, height, 1);
		GameObject roof = new GameObject(name + "Roof");
		roof.transform.position = position + new Vector3(0, height - 0.5f, 4);
		roof.AddComponent<BoxCollider>().size = new Vector3(4, 1, 6);

		GameObject ladder = new GameObject(name);
		ladder.tag = "Ladder";
		ladder.layer = Designer.ignoreRaycast;
		ladder.transform.position = position + new Vector3(0, 0, -0.4f);
		ladder.transform.rotation = Quaternion.Euler(0, 180, 0);
		BoxCollider climb = ladder.AddComponent<BoxCollider>();
		climb.isTrigger = true;
		climb.center = new Vector3(0, height * 0.5f, 0);
		climb.size = new Vector3(1, height, 0.8f);

		GameObject top = new GameObject(name + "Top");
		top.tag = "TopLadder";
		top.layer = Designer.ignoreRaycast;
		top.transform.position = position + new Vector3(0, height + 1.9f, -0.4f);
		BoxCollider exit = top.AddComponent<BoxCollider>();
		exit.isTrigger = true;
		exit.size = new Vector3(1, 0.2f, 0.8f);
		GameObject step = new GameObject(name + "Step");
		step.transform.position = position + new Vector3(0, height - 0.1f, -0.4f);
		step.AddComponent<BoxCollider>().size = new Vector3(1, 0.2f, 0.8f);
		Ladder script = top.AddComponent<Ladder>();
		script.ladderTop = step;
		return script;
	}
}

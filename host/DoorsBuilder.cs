// The doors and keys of a level, west of the start, as the inspector would hold them: the bunker door that swings
// open for whoever walks up to it, the armory door whose lock wants the blue access card and the store door whose
// lock wants the crowbar (an inventory item), the card and the crowbar, a trigger that tells of the card, a jump
// pad, and a ladder up a wall to a roof. Doors face +z: one walks through them northward.
using UnityEngine;

public static class DoorsBuilder
{
	public static void Build()
	{
		Door("BunkerDoor", new Vector3(-40, 0, 8), true);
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
		GameObject go = Designer.Child(door.gameObject, door.name + "Lock", new Vector3(0, 0, -1.5f));
		BoxCollider zone = go.AddComponent<BoxCollider>();
		zone.isTrigger = true;
		zone.center = new Vector3(0, 1.2f, 0);
		zone.size = new Vector3(3.5f, 2.4f, 1);
		go.AddComponent<AudioSource>().playOnAwake = false;
		KeyOpensDoor lockScript = go.AddComponent<KeyOpensDoor>();
		lockScript.keyType = key;
		lockScript.doorObject = door.gameObject;
		lockScript.lockedSound = Designer.Clip("AccessDenied", 0.5f);
		lockScript.openSound = Designer.Clip("AccessGranted", 0.5f);
		return lockScript;
	}

	// A Trigger that shows a line when the player walks into it, once.
	public static Trigger Note(string name, Vector3 position, string text)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, 1, 0);
		box.size = new Vector3(3, 2, 1);
		Trigger trigger = go.AddComponent<Trigger>();
		trigger.triggerType = TriggerType.OnCollide;
		trigger.actionType = ActionType.InfoText;
		trigger.infoText = text;
		trigger.oneTimeUse = true;
		return trigger;
	}

	public static Jumppad JumpPad(string name, Vector3 position, float height)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.center = new Vector3(0, 0.25f, 0);
		box.size = new Vector3(2, 0.5f, 2);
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
		ladder.transform.position = position + new Vector3(0, 0, -0.4f);
		ladder.transform.rotation = Quaternion.Euler(0, 180, 0);
		BoxCollider climb = ladder.AddComponent<BoxCollider>();
		climb.isTrigger = true;
		climb.center = new Vector3(0, height * 0.5f, 0);
		climb.size = new Vector3(1, height, 0.8f);

		GameObject top = new GameObject(name + "Top");
		top.tag = "TopLadder";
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

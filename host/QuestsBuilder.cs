// The quests of a level, as the inspector holds them: the quest givers whose triggers start the quests (Quest), the
// markers each quest shows (QuestsAndLevelObjects), on Island_1 the bags the (third-person) player carries the load of
// its radio quest in and the spot at the mast that shows it placed, and on Island_2 the pilot, the alternate player of
// its last quest, who walks into the finale. Quests write their task to the HUD's task button (HudBuilder's
// ButtonController). Each quest is an additive scene named in GameStatus.levels[].quests[].level, holding its
// QuestStatus and what the quest asks for. The quests lie along the shore, 20 m south of the start, eastward (+x): the
// giver, then each quest's place.
using UnityEngine;

public static class QuestsBuilder
{
	public static void Register()
	{
		Engine.RegisterScene("Island_1_Camp", Camp);
		Engine.RegisterScene("Island_1_Radio", Radio);
		Engine.RegisterScene("Island_2_Bridge", Bridge);
		Engine.RegisterScene("Island_2_Airfield", Airfield);
	}

	public static void Build(string level)
	{
		Giver("QuestGiver", new Vector3(6, 0, -20), 0);
		// On Island_1 the radio operator by the mast gives the second quest; on Island_2 the first one leads on to it.
		if (level == "Island_1") Giver("RadioOperator", new Vector3(26, 0, -20), 1);
		// The tide floods the shore while his quest runs.
		if (level == "Island_1") WorldBuilder.Tide(1);

		GameObject first = Marker("FirstQuestMarker", new Vector3(18, 3, -20));
		GameObject second = Marker("SecondQuestMarker", level == "Island_1" ? new Vector3(32, 3, -20) : new Vector3(15, 3, -35));
		QuestsAndLevelObjects objects = new GameObject("QuestObjects").AddComponent<QuestsAndLevelObjects>();
		objects.questObjects = new QuestObjects[]
		{
			new QuestObjects { objectsToActivate = new[] { first }, objectsToDeactivate = new[] { second } },
			new QuestObjects { objectsToActivate = new[] { second }, objectsToDeactivate = new[] { first } },
		};
		objects.endlessToActivate = new GameObject[0];
		objects.endlessToDeactivate = new[] { first, second };
		// Once the first quest is taken on, the radar points the way to its place.
		Trigger way = new GameObject("FirstQuestRadarTarget").AddComponent<Trigger>();
		way.triggerType = TriggerType.OnQuestActivate;
		way.foundItemNumber = 0;
		way.actionType = ActionType.SetNewRadarTarget;
		way.actionObject = first;

		Player player = GameObject.FindWithTag("Player").GetComponentInParent<Player>();
		// The third-person player of Island_1 carries the radio's battery to the mast in his bags; the first-person
		// one of Island_2 takes the bridge's charges in his inventory only.
		if (level == "Island_1") LoadSpot(new Vector3(32, 0, -20), Bags(player, "RadioBattery", "Radio battery").bagsWeaponIndex, "RadioBattery");
		if (level == "Island_2") Pilot(player);
	}

	static void Giver(string name, Vector3 position, int questIndex)
	{
		Quest quest = DoorsBuilder.Zone(name, position, new Vector3(1, 2, 3)).AddComponent<Quest>();
		quest.questIndex = questIndex;
		quest.requiredWeapons = new int[0];
		quest.requiredInventory = new int[0];
		quest.finishQuest = false;
	}

	// The pilot waits at the airfield, inactive until the last quest of Island_2 hands him the controls. He shows
	// himself on the level's one HUD: his PlayerGUI is the player's.
	static void Pilot(Player player)
	{
		Player pilot = PlayerBuilder.Build(new Vector3(15, 0, -45), 0);
		pilot.name = "Pilot";
		Object.DestroyImmediate(pilot.playerGUI.healthGUI.transform.parent.gameObject);
		pilot.playerGUI = player.playerGUI;
		pilot.gameObject.SetActive(false);
		GameObject.Find("LevelStatus").GetComponent<LevelStatus>().alternatePlayer = pilot;
	}

	// Quest 1 of Island_1: the radio parts lie in the fishermen's camp; finding them ends the quest.
	static void Camp()
	{
		GameObject root = new GameObject("Island_1_Camp");
		Pickup parts = PickupsBuilder.Pickup(root, "RadioParts", PickupType.Item, PickupsBuilder.Slot("Radio parts", PickupType.Item, 0, 0), new Vector3(18, 0, -20), 1, "ItemFound").GetComponent<Pickup>();
		QuestStatus quest = Status(root, "The fishermen's camp", 100);
		quest.needToFindAllItems = true;
		quest.itemsToFind = new[] { parts };
	}

	// Quest 2 of Island_1: the radio operator's spare battery stands by his hut, south of him; the player carries it
	// to the foot of the mast.
	static void Radio()
	{
		Carry("Island_1_Radio", "The radio mast", 150, 1, "RadioBattery", "Radio battery", new Vector3(26, 0, -26), "MastFoot", new Vector3(32, 0, -20));
	}

	// A quest of bringing a heavy load (the pickup load, in the inventory slot of that name) from one place to another:
	// once the player has it (a third-person one carries it in his bags, slowly) the quest's goal, the place, shows,
	// and bringing it there ends quest questIndex.
	static QuestStatus Carry(string scene, string title, int reward, int questIndex, string load, string slot, Vector3 from, string place, Vector3 to)
	{
		GameObject root = new GameObject(scene);
		Pickup item = Load(root, load, slot, from).GetComponent<Pickup>();
		QuestStatus quest = Status(root, title, reward);
		quest.needToFindAllItems = true;
		quest.itemsToFind = new[] { item };
		quest.useQuestGoal = true;
		quest.questGoal = DoorsBuilder.Zone(place, to, new Vector3(2, 2, 4));
		quest.questGoal.transform.parent = root.transform;
		Quest goal = quest.questGoal.AddComponent<Quest>();
		goal.questIndex = questIndex;
		goal.activateQuest = false;
		goal.requiredWeapons = new int[0];
		goal.requiredInventory = new int[0];
		return quest;
	}

	static GameObject Load(GameObject parent, string load, string slot, Vector3 position)
	{
		return PickupsBuilder.Pickup(parent, load, PickupType.Item, PickupsBuilder.Slot(slot, PickupType.Item, 0, 0), position, 1, "ItemFound");
	}

	// Quest 1 of Island_2 opens with a look at the bridge from the quest's own camera. The demolition charges lie in
	// the camp halfway, to be brought to the bridge pillar.
	static void Bridge()
	{
		QuestStatus quest = Carry("Island_2_Bridge", "The bridge", 100, 0, "DemolitionCharges", "Demolition charges", new Vector3(18, 0, -20), "BridgePillar", new Vector3(32, 0, -20));
		GameObject camera = Designer.Child(quest.gameObject, "BridgeCamera", new Vector3(22, 8, -30));
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>();
		quest.questIntro.introType = IntroType.IntroCamera;
		quest.questIntro.introCamera = camera.transform;
		quest.questIntro.introTime = 3f;
	}

	// The player's hands for a load: the bags he carries (CarringTheBags), their inventory slot and the empty weapon
	// slot he holds while carrying them (no gun: the unarmed stand), after his guns.
	static CarringTheBags Bags(Player player, string load, string slot)
	{
		Weapons[] weapons = new Weapons[player.weapons.Length + 1];
		player.weapons.CopyTo(weapons, 0);
		weapons[weapons.Length - 1] = new Weapons { weapon = null, hasWeapon = false, weaponName = slot, ammoName = "", weaponTexture = Designer.Texture(load + "Icon") };
		player.weapons = weapons;
		TPSAnimation tps = player.GetComponent<TPSAnimation>();
		TPSAnims[] anims = new TPSAnims[tps.tpsAnims.Length + 1];
		tps.tpsAnims.CopyTo(anims, 0);
		anims[anims.Length - 1] = new TPSAnims { normalGroup = "locomotion", normalAimGroup = "", normalFireGroup = "", crouchGroup = "crouchLocomotion", crouchAimGroup = "", crouchFireGroup = "", noLocomotionStand = player.GetComponent<UnarmedTPSPlayerCorrections>().noLocomotionStand };
		tps.tpsAnims = anims;

		CarringTheBags bags = player.gameObject.AddComponent<CarringTheBags>();
		bags.bagsWeaponIndex = weapons.Length - 1;
		bags.bagsInventoryIndex = PickupsBuilder.Slot(slot, PickupType.Item, 0, 0);
		Transform spine = player.transform.Find("Hips/Spine");
		bags.leftHand = Designer.Child(spine.gameObject, "LeftHand", new Vector3(-0.3f, -0.2f, 0.1f)).transform;
		bags.rightHand = Designer.Child(spine.gameObject, "RightHand", new Vector3(0.3f, -0.2f, 0.1f)).transform;
		bags.leftBag = Bag("LeftBag", new Vector3(-0.4f, 0, 0.3f));
		bags.rightBag = Bag("RightBag", new Vector3(0.4f, 0, 0.3f));
		// Dropped where he dies, to be picked up again.
		GameObject dropped = Load(null, load, slot, Vector3.zero);
		dropped.SetActive(false);
		bags.bagsItemPrefab = Engine.MakePrefab(dropped);
		return bags;
	}

	// Where a load is set down: walking in carrying the bags, once an item is found, shows the load placed there.
	static void LoadSpot(Vector3 position, int bagsWeaponIndex, string load)
	{
		ActivateObjectOnTriggerEnter spot = DoorsBuilder.Zone("LoadSpot", position, new Vector3(2, 2, 4)).AddComponent<ActivateObjectOnTriggerEnter>();
		spot.bagsWeaponIndex = bagsWeaponIndex;
		spot.objectToActivate = Designer.Child(spot.gameObject, "Placed" + load, new Vector3(0, 0.5f, 0));
		spot.objectToActivate.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = load };
		spot.objectToActivate.SetActive(false);
	}

	static Transform Bag(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.4f, 0.3f);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Canvas" };
		return go.transform;
	}

	// Quest 2 of Island_2, the story's last: the pilot takes over at the airfield, south of the shore, and walks
	// north to the plane, where the finale plays and completes the quest.
	static void Airfield()
	{
		GameObject root = new GameObject("Island_2_Airfield");
		root.transform.position = new Vector3(15, 0, -35);
		QuestStatus quest = Status(root, "The airfield", 200);
		SleepBuilder.Finale(root.transform.position, "").transform.parent = root.transform;
		quest.alternatePlayer.useAlternatePlayer = true;
		quest.alternatePlayer.currentWeapon = 0;
		quest.alternatePlayer.position = Designer.Child(quest.gameObject, "PilotStart", new Vector3(0, 0, -10)).transform;
	}

	static QuestStatus Status(GameObject root, string title, int reward)
	{
		QuestStatus quest = root.AddComponent<QuestStatus>();
		quest.questNameToShow = title;
		quest.questToDestroy = root;
		quest.questCompletionReward = reward;
		// A quest sets the level's penalty limit while it runs: the level's own.
		quest.negativeScoreNeeded = -100;
		return Designer.Serialized(quest);
	}

	static GameObject Marker(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		go.AddComponent<Light>().type = LightType.Point;
		return go;
	}
}

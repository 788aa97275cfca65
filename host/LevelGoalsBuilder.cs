// A level's goals and its ends, as the inspector holds them: LevelStatus wants the level's quests done, then
// unlocks the exit (its sound, "Exit Unlocked", the boat's mooring chain falls, the flare over it lights up, shown
// from the exit camera); the boat on the shore, 20 m south and 12 m west of the start, is the exit (LevelCompleted:
// until then it refuses with the unmet goal's text). The villagers on the beach count against the player: each one
// lost costs 60, past 100 the game is over. Island_2 opens with a flight over the island (the intro camera), which
// Return or Action skips.
using UnityEngine;

public static class LevelGoalsBuilder
{
	public static void Build(string level)
	{
		LevelStatus status = GameObject.Find("LevelStatus").GetComponent<LevelStatus>();
		status.needToCompleteQuests = true;
		status.unlockedGateSound = Designer.Clip("ExitUnlocked", 2f);
		status.levelCompleteSound = Designer.Clip("LevelCompleted", 3f);
		status.negativeScore.negativeScoreNeeded = -100;
		// What the score screen counts: the enemies placed in the level (the compound's two soldiers, two wolves, the
		// jeep, the sentry gun and the tank) and its items (the crowbar and the first quest's radio parts or charges).
		status.enemiesOnLevel = 7;
		status.itemsNeeded = 2;

		GameObject boat = DoorsBuilder.Zone("Boat", new Vector3(-12, 0, -20), new Vector3(2, 2, 4));
		boat.AddComponent<LevelCompleted>().sound = Designer.Clip("BoatEngine", 2f);
		status.exitGateway = Designer.Child(boat, "MooringChain", new Vector3(1, 0.5f, 0));
		status.exitGateway.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "RustyChain" };
		AudioSource creak = status.exitGateway.AddComponent<AudioSource>();
		creak.clip = Designer.Clip("ChainCreak", 3f);
		creak.loop = true;
		status.levelGoal = Designer.Child(boat, "Flare", new Vector3(0, 4, 0));
		status.levelGoal.AddComponent<Light>().type = LightType.Point;
		// The unlock's cut-scene: this camera shows the boat for unlockedGateTime, then the player's view and HUD return.
		GameObject exitCamera = Designer.Child(boat, "ExitCamera", new Vector3(8, 5, -8));
		exitCamera.tag = "MainCamera";
		exitCamera.AddComponent<Camera>();
		exitCamera.transform.LookAt(boat.transform);
		status.unlockedGateCamera = exitCamera.transform;

		Villager("Villager1", new Vector3(0, 0, -40));
		Villager("Villager2", new Vector3(2, 0, -40));

		if (level == "Island_2")
		{
			GameObject camera = new GameObject("IntroCamera");
			camera.tag = "MainCamera";
			camera.transform.position = new Vector3(-40, 30, -40);
			camera.AddComponent<Camera>();
			Animation flight = camera.AddComponent<Animation>();
			flight.AddClip(new AnimationClip("IntroFlight", 4f), "IntroFlight");
			flight.clip = flight.GetClip("IntroFlight");
			status.intro.introType = IntroType.IntroCamera;
			status.intro.introCamera = camera.transform;
		}
	}

	// A villager: a character the player must not harm (no enemy; losing one costs score and shows the info text).
	static void Villager(string name, Vector3 position)
	{
		GameObject go = new GameObject(name);
		go.transform.position = position;
		CharacterController body = go.AddComponent<CharacterController>();
		body.center = new Vector3(0, 0.9f, 0);
		body.height = 1.8f;
		go.AddComponent<AudioSource>().playOnAwake = false;
		CharacterDamage damage = go.AddComponent<CharacterDamage>();
		damage.isEnemy = false;
		damage.score = -60;
		damage.showScoreInfo = true;
		damage.painBig = Designer.Clip("VillagerCry", 0.8f);
		damage.dieSound = new[] { Designer.Clip("VillagerDie", 1f) };
	}
}

// A level scene ("Island_1", "Island_2"): the level's state machine (LevelStatus), its pause menu, the ground, the
// start point and the player. Build is a plain list of builder calls: each part of a level (weapons, enemies,
// doors, pickups, quests...) adds its own call here.
using UnityEngine;

public static class LevelScene
{
	public static void Build(string level)
	{
		Ground(level);
		Level(level);
		Start(new Vector3(0, 0, 0), 0);
		// Island_2's player prefab is the first-person one.
		if (level == "Island_2") FirstPersonPlayerBuilder.Build(new Vector3(0, 0, 0), 0);
		else PlayerBuilder.Build(new Vector3(0, 0, 0), 0);
		EnemyBuilder.Build();
		WorldBuilder.Build();
		PropsBuilder.Build();
		HudBuilder.Build();
		HudBuilder.FrameTime();
		DoorsBuilder.Build();
		ExplosivesBuilder.Build();
		SleepBuilder.Build();
		PickupsBuilder.Build(level);
		QuestsBuilder.Build(level);
		LevelGoalsBuilder.Build(level);
		ShopBuilder.Build();
		AlliesBuilder.Build();
		AnimalsBuilder.Build();
		VehiclesBuilder.Build();
		SentryBuilder.Build();
		SpawnersBuilder.Build();
		ReplacePlayerBuilder.Build(level);
	}

	// The ground's own layer: the squad's destination ray (Commands.navmeshMask) takes only it.
	public const int groundLayer = 9;

	// The floor: a wide flat box whose top is at y = 0.
	public static void Ground(string level)
	{
		GameObject ground = new GameObject(level + "Ground");
		ground.layer = groundLayer;
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
		ground.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Diffuse")) { name = "Sand" };
	}

	// LevelStatus with the level's name and goals (none yet: the exit is open), and the in-level pause menu with
	// its pause music.
	public static LevelStatus Level(string level)
	{
		GameObject go = new GameObject("LevelStatus");
		LevelStatus status = go.AddComponent<LevelStatus>();
		status.levelNameToShow = level.Replace('_', ' ');
		status.levelPauseMusic = Designer.Clip("PauseTheme", 60f);
		status.negativeScore.scoreInfoText = "Civilian hit!";
		status.negativeScore.gameOverText = "Too many civilians hit";
		Designer.Serialized(status);

		GameObject menu = new GameObject("PauseMenu");
		AudioSource music = menu.AddComponent<AudioSource>();
		music.playOnAwake = false;
		menu.AddComponent<PauseMenuController>().isMainMenu = false;
		return status;
	}

	// Where the level starts and the player comes back after a death.
	public static Respawn Start(Vector3 position, float yaw)
	{
		GameObject go = new GameObject("PlayerStart");
		go.transform.position = position;
		go.transform.rotation = Quaternion.Euler(0, yaw, 0);
		Respawn respawn = go.AddComponent<Respawn>();
		respawn.levelStart = true;
		respawn.respawnSound = Designer.Clip("Respawn", 1f);
		return respawn;
	}
}

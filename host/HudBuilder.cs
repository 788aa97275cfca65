// A level's on-screen controls and radar, as the inspector would hold them: the touch controls (the movement stick,
// also double-tapped to jump, the camera touch pad, the buttons the ButtonController shows and forwards, a swipe
// strip), the pause and resume buttons, the frame-rate counter (key 0), a full-screen vignette picked by the screen's
// shape, all under one GUIScaling root; and the radar (top right: its orthographic camera with the player's marker,
// the target arrow, the map for each floor; the player's NavMeshAgent plans its route). Call it after the player.
using UnityEngine;

public static class HudBuilder
{
	public static void Build()
	{
		Player player = Object.FindObjectOfType<Player>();
		TPSAnimation tps = player.GetComponent<TPSAnimation>();
		GameObject menu = Object.FindObjectOfType<PauseMenuController>().gameObject;

		GameObject root = new GameObject("OnScreenControls");
		GameObject buttons = Designer.Child(root, "Buttons", Vector3.zero);
		ButtonController bc = buttons.AddComponent<ButtonController>();
		GameObject body = player.gameObject;

		Joystick move = Stick(root, "MoveStick", JoystickType.Joystick, 0.12f, 0.2f, 128);
		Joystick pad = Stick(root, "LookPad", JoystickType.TouchPad, 0.5f, 0.3f, 0);
		pad.GetComponent<GUITexture>().pixelInset = new Rect(0, 0, 512, 384);
		bc.fireButton = Button(root, "Fire", 0.9f, 0.15f, null, "");
		bc.fireButtonAimed = Designer.Texture("FireAimed");
		// The sticks drive the player's moves, jumps, fire and look: his third-person parts, or his first-person ones.
		if (tps != null)
		{
			tps.tpsMovement.movementJoystick = tps.tpsMovement.jumpJoystick = move;
			tps.tpsMovement.fireJoystick = bc.fireButton;
			tps.tpsMovement.fireTapCount = 1;
			player.GetComponentInChildren<TPSCamera>().cameraJoystick = pad;
		}
		else
		{
			FPSAnimation first = player.GetComponent<FPSAnimation>();
			first.fpsMovement.movementJoystick = first.fpsMovement.jumpJoystick = move;
			first.fpsMovement.fireJoystick = bc.fireButton;
			first.fpsMovement.fireTapCount = 1;
			player.GetComponentInChildren<FPSCamera>().cameraJoystick = pad;
		}

		bc.levelTaskButton = Button(root, "Task", 0.5f, 0.93f, buttons, "ShowTask");
		bc.levelTaskSound = Designer.Clip("NewTask", 1f);
		bc.pauseMenuButton = Button(root, "Pause", 0.95f, 0.93f, menu, "PauseGame");
		bc.ingameMenuButton = Button(root, "IngameMenu", 0.05f, 0.93f, menu, "InGameMenu");
		bc.walkRunButton = Button(root, "WalkRun", 0.3f, 0.08f, body, "Run");
		bc.crouchButton = Button(root, "Crouch", 0.38f, 0.08f, buttons, "Crouch");
		// Action for a touch player: the switches, the bomb, the bed, the recruit sign and the shop read it.
		Button(root, "Action", 0.5f, 0.08f, body, "Action");
		bc.jumpButton = Button(root, "Jump", 0.78f, 0.08f, buttons, "Jump");
		// The view button switches the third-person camera to its first-person view: a first-person player has none.
		if (tps != null) bc.fpsTpsViewButton = Button(root, "View", 0.62f, 0.08f, buttons, "SwitchCamera");
		bc.aimButton = Button(root, "Aim", 0.78f, 0.2f, body, "Aim");
		bc.downSightButton = Button(root, "DownSight", 0.7f, 0.2f, buttons, "DownSight");
		bc.primSecModeButton = Button(root, "PrimSec", 0.62f, 0.2f, buttons, "PrimarySecondary");
		bc.previousWeaponButton = Button(root, "PreviousWeapon", 0.05f, 0.45f, buttons, "PreviousWeapon");
		bc.nextWeaponButton = Button(root, "NextWeapon", 0.15f, 0.45f, buttons, "NextWeapon");
		bc.previousInventoryButton = Button(root, "PreviousItem", 0.05f, 0.55f, buttons, "PreviousInventory");
		bc.nextInventoryButton = Button(root, "NextItem", 0.15f, 0.55f, buttons, "NextInventory");
		Button(root, "UseItem", 0.1f, 0.65f, buttons, "UseInventory");
		bc.weaponInventoryButton = Button(root, "WeaponInventory", 0.1f, 0.35f, buttons, "SwitchWeaponInventory");
		// An unseen strip across the top: a swipe either way flips the weapon and inventory panels.
		foreach (JoystickType swipe in new[] { JoystickType.SwipeLeft, JoystickType.SwipeRight })
		{
			Joystick strip = Stick(root, "PanelSwipe", swipe, 0.5f, 0.845f, 0);
			strip.GetComponent<GUITexture>().texture = null;
			strip.GetComponent<GUITexture>().pixelInset = new Rect(-205, -23, 410, 46);
			strip.touchExclusive = false;
			strip.singleTapTarget = buttons;
			strip.singleTapMessage = "SwitchWeaponInventory";
		}

		// For the mouse: a pause button while playing, and a resume button that runs only while paused.
		GUIButton pause = root.AddComponent<GUIButton>();
		pause.text = "Pause"; pause.texture = Designer.Texture("PauseIcon"); pause.x = 0.95f; pause.y = 0.05f;
		pause.target = menu; pause.message = "PauseGame";
		GUIButton resume = Designer.Child(root, "Resume", Vector3.zero).AddComponent<GUIButton>();
		resume.text = "Resume"; resume.y = 0.85f; resume.buttonWidth = 200; resume.showWhenPaused = true;
		resume.target = menu; resume.message = "UnPauseGame"; resume.enabled = false;
		resume.gameObject.AddComponent<EnableWhenPaused>().target = resume;

		GameObject fps = Designer.Child(root, "FPS", Vector3.zero);
		fps.transform.position = new Vector3(0.02f, 0.05f, 0);
		fps.AddComponent<GUIText>();
		fps.AddComponent<FramesPerSecond>();
		fps.AddComponent<HideGuiWhenPaused>();

		GameObject vignette = Designer.Child(root, "Vignette", Vector3.zero);
		vignette.AddComponent<GUITexture>().color = new Color(0.5f, 0.5f, 0.5f, 0.3f);
		vignette.AddComponent<GUITextureSelector>().imageSelect = new ImageSelect[]
		{
			new ImageSelect { aspectRatio = 1.3f, image = Designer.Texture("Vignette4x3", 1024, 768) },
			new ImageSelect { aspectRatio = 1.7f, image = Designer.Texture("Vignette16x9", 1280, 720) },
		};
		vignette.AddComponent<FullscreenGUITexture>().onlySpecificCamera = player.GetComponentInChildren<Camera>();

		// The player's HUD scales with the controls.
		player.playerGUI.healthGUI.transform.parent.parent = root.transform;
		Designer.Serialized(root.AddComponent<GUIScaling>());
		Radar(body);
	}

	static Joystick Stick(GameObject root, string name, JoystickType type, float x, float y, float size)
	{
		GameObject go = Designer.Child(root, name, Vector3.zero);
		go.transform.position = new Vector3(x, y, 0);
		go.transform.localScale = Vector3.zero;
		GUITexture gui = go.AddComponent<GUITexture>();
		gui.texture = Designer.Texture(name, 64, 64);
		gui.pixelInset = new Rect(-size * 0.5f, -size * 0.5f, size, size);
		go.AddComponent<HideGuiWhenPaused>();
		Joystick stick = go.AddComponent<Joystick>();
		stick.joystickType = type;
		stick.singleTapMessage = stick.doubleTapMessage = "";
		return stick;
	}

	// A button shows its name's picture, and "<name>On" while active; a tap sends the message to the target.
	static Joystick Button(GameObject root, string name, float x, float y, GameObject target, string message)
	{
		Joystick button = Stick(root, name + "Button", JoystickType.Button, x, y, 64);
		button.touchedTexture = Designer.Texture(name + "On", 64, 64);
		button.singleTapTarget = target;
		button.singleTapMessage = message;
		return button;
	}

	static void Radar(GameObject body)
	{
		body.AddComponent<NavMeshAgent>();
		GameObject root = new GameObject("Radar");
		root.transform.position = new Vector3(0, 100, 0);
		Radar radar = root.AddComponent<Radar>();
		GameObject eye = Designer.Child(root, "RadarCamera", Vector3.zero);
		Camera cam = eye.AddComponent<Camera>();
		cam.orthographic = true;
		cam.orthographicSize = 40;
		cam.depth = 10;
		cam.rect = new Rect(0.78f, 0.7f, 0.2f, 0.28f);
		radar.radarCamera = eye.transform;
		Designer.Child(eye, "PlayerMarker", new Vector3(0, 0, 50)).AddComponent<MeshRenderer>();
		GameObject arrow = Designer.Child(eye, "TargetArrow", new Vector3(0, 0, 50));
		arrow.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Particles/Additive")) { name = "Arrow" };
		radar.arrow = arrow.transform;
		radar.mapMaterial = new Material(Shader.Find("Particles/Additive")) { name = "RadarMap" };
		radar.mapTexture = Designer.Texture("IslandMap", 512, 512);
		radar.floors = new Floors[]
		{
			new Floors { floorHeight = -100, floorTexture = radar.mapTexture },
			new Floors { floorHeight = 4, floorTexture = Designer.Texture("IslandMapUpper", 512, 512) },
		};
		radar.friendsTexture = Designer.Texture("RadarFriend", 8, 8);
		radar.enemiesTexture = Designer.Texture("RadarEnemy", 8, 8);
		radar.targetTexture = Designer.Texture("RadarTarget", 16, 16);
	}

	// A debug line at the top left: the frame time and rate, each second, and their average so far (ShowFps), scaled
	// with the controls. Call it after Build.
	public static void FrameTime()
	{
		GameObject go = Designer.Child(GameObject.Find("OnScreenControls"), "FrameTime", Vector3.zero);
		go.transform.position = new Vector3(0.02f, 0.99f, 0);
		go.AddComponent<HideGuiWhenPaused>();
		go.AddComponent<GUIText>();
		go.AddComponent<ShowFps>();
	}
}

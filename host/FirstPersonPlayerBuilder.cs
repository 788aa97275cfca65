// The first-person player: the host's player (PlayerBuilder: body, health, HUD, speech, the rifle and pistol) with
// the third-person parts traded for the first-person ones: FPSAnimation with its settings, the camera at the eyes
// with FPSCamera (mouse look, head bob, zoom, down-sight) and GyroCamera, the arms that play the weapons'
// first-person clips and hold the guns, and FirstPersonPushBodies. The level is first-person from the start, as the
// FPS camera claims it.
using UnityEngine;

public static class FirstPersonPlayerBuilder
{
	public static Player Build(Vector3 position, float yaw)
	{
		Player player = PlayerBuilder.Build(Vector3.zero, 0);
		GameObject body = player.gameObject;
		// The parts are replaced before the scene wakes, so the third-person ones never run.
		Object.DestroyImmediate(body.GetComponent<TPSAnimation>());
		Object.DestroyImmediate(body.GetComponent<UnarmedTPSPlayerCorrections>());
		GameObject rig = body.GetComponentInChildren<TPSCamera>().gameObject;
		Object.DestroyImmediate(rig.GetComponent<TPSCamera>());

		// The eyes: the pivot that crouching lowers, the camera on it, the arms and the guns in front of the camera.
		GameObject eyes = Designer.Child(body, "Eyes", new Vector3(0, 1.6f, 0));
		rig.name = "FPSCamera";
		rig.transform.parent = eyes.transform;
		rig.transform.localPosition = Vector3.zero;
		rig.transform.localRotation = Quaternion.identity;
		GameObject arms = Designer.Child(rig, "Arms", new Vector3(0, -0.25f, 0.2f));
		Animation armsAnimation = arms.AddComponent<Animation>();
		Transform holder = body.GetComponentInChildren<PlayerWeapons>().transform;
		holder.parent = arms.transform;
		holder.localPosition = new Vector3(0.15f, 0, 0.3f);
		holder.localRotation = Quaternion.identity;

		FPSCamera fpsCam = rig.AddComponent<FPSCamera>();
		fpsCam.downSightObject = arms.transform;
		fpsCam.zoomFOV = 40;
		// The gyroscope's camera, unticked: enabled it would turn the rig by the device alone (with
		// GameStatus.useGyro) and otherwise hold it still, over FPSCamera's look.
		rig.AddComponent<GyroCamera>().enabled = false;

		FPSAnimation fps = body.AddComponent<FPSAnimation>();
		fps.playerObject = eyes.transform;
		fps.crouchedPlayerObjectY = 0.9f;
		fps.fpsJumping.jumpingSound = Designer.Clip("JumpGrunt", 0.4f);
		fps.fpsJumping.landingSound = Designer.Clip("Land", 0.3f);
		fps.fpsIdle.idleSounds = new AudioClip[0];
		fps.fpsAnims = new FPSAnims[player.weapons.Length];
		for (int i = 0; i < player.weapons.Length; i++) fps.fpsAnims[i] = Anims(armsAnimation, player.weapons[i].weaponName);

		FirstPersonPushBodies push = body.AddComponent<FirstPersonPushBodies>();
		push.pushPower = 2;
		foreach (MonoBehaviour mb in body.GetComponentsInChildren<MonoBehaviour>(true)) Designer.Serialized(mb);
		body.transform.position = position;
		body.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return player;
	}

	// One weapon's first-person clips on the arms: stand, walk and run, each plain, aimed and firing; reload, draw,
	// the jump, the hands at a bomb and the idle fidget.
	static FPSAnims Anims(Animation arms, string weapon)
	{
		return new FPSAnims
		{
			animatedMesh = arms,
			standAnim = Clip(arms, weapon + "Stand", 2f), standAimAnim = Clip(arms, weapon + "StandAim", 2f), standShootAnim = Clip(arms, weapon + "StandShoot", 0.2f),
			walkAnim = Clip(arms, weapon + "Walk", 1f), walkAimAnim = Clip(arms, weapon + "WalkAim", 1f), walkShootAnim = Clip(arms, weapon + "WalkShoot", 0.2f),
			runAnim = Clip(arms, weapon + "Run", 0.7f), runAimAnim = Clip(arms, weapon + "RunAim", 0.7f), runShootAnim = Clip(arms, weapon + "RunShoot", 0.2f),
			reloadAnim = Clip(arms, weapon + "Reload", 1.5f), changeWeaponAnim = Clip(arms, weapon + "Draw", 0.5f),
			jumpingAnimation = Clip(arms, weapon + "Jump", 0.8f), deactivateAnimation = Clip(arms, weapon + "Defuse", 2f),
			idleAnimations = new AnimationClip[] { Clip(arms, weapon + "Fidget", 3f) },
		};
	}

	static AnimationClip Clip(Animation animation, string name, float length)
	{
		AnimationClip clip = new AnimationClip(name, length);
		animation.AddClip(clip, name);
		return clip;
	}
}

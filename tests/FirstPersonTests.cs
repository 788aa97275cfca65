using System;
using UnityEngine;
using Xunit;

// First-person play: Island_2, whose player is the first-person one, driven by the keyboard and mouse axes and the
// HUD's buttons, and the gyroscope camera on his camera rig.
public class FirstPersonTests
{
	[Fact]
	public void Island2IsPlayedFirstPersonWalksLooksJumpsCrouchesFiresAimsDownSightsAndTurnsWithTheGyro()
	{
		Island.NewGame();
		Island.NextLevel("Island_2");
		Input.Press("return");
		Engine.RunFrames(2);
		Player player = LevelStatus.player;
		FPSCamera cam = player.fpsCam;
		Camera view = cam.GetComponent<Camera>();
		UniversalGun rifle = player.weapons[0].weapon;
		Assert.Same(cam.transform, LevelStatus.currCamera);
		Assert.Contains("GUITexture: HealthBar", GUI.screen);

		// Walking into a crate pushes it ahead.
		GameObject box = new GameObject("Crate");
		box.transform.position = new Vector3(0, 0.5f, 2);
		box.AddComponent<BoxCollider>();
		Rigidbody crate = box.AddComponent<Rigidbody>();
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(100);
		Input.SetAxis("Vertical", 0);
		Assert.True(player.transform.position.z > 2);
		Assert.True(crate.position.z > player.transform.position.z + 0.5f);

		// The mouse turns the view by the game's sensitivity, and the body follows.
		Input.SetAxis("Mouse X", 0.5f);
		Engine.RunFrames(10);
		Input.SetAxis("Mouse X", 0);
		Engine.RunFrames(30);
		Assert.Equal(5 * GameStatus.mouseSensitivityX, cam.x, 2);
		Assert.Equal(cam.x, player.transform.eulerAngles.y, 0);

		float ground = player.transform.position.y, top = ground;
		Input.Press("Jump");
		for (int i = 0; i < 60; i++) { Engine.RunFrames(1); top = Mathf.Max(top, player.transform.position.y); }
		Assert.True(top > ground + 0.5f);
		Assert.Equal(ground, player.transform.position.y, 1);
		Assert.Contains(player.fpsAnim.fpsJumping.jumpingSound, player.au.clipsPlayed);

		Input.Press("Crouch");
		Engine.RunFrames(60);
		Assert.True(player.fpsAnim.crouch);
		Assert.Equal(0.9f, player.controller.height);
		Assert.True(player.fpsAnim.playerObject.localPosition.y < 1);
		Input.Press("Crouch");
		Engine.RunFrames(60);
		Assert.False(player.fpsAnim.crouch);

		// The on-screen crouch and sight buttons work his first-person parts.
		HudAndTouchTests.Tap(0.38f, 0.08f);
		Assert.True(player.fpsAnim.crouch);
		HudAndTouchTests.Tap(0.38f, 0.08f);
		HudAndTouchTests.Tap(0.7f, 0.2f);
		Assert.True(FPSCamera.downSight);
		HudAndTouchTests.Tap(0.7f, 0.2f);

		// The first click raises the rifle, holding the trigger fires it.
		Input.Press("Fire1");
		Engine.RunFrames(5);
		Input.Hold("Fire1");
		Engine.RunFrames(30);
		Input.Release("Fire1");
		Assert.True(rifle.bulletsLeft < rifle.bulletsPerClip);
		Assert.Contains("GUIText: " + rifle.bulletsLeft, GUI.screen);

		// Down the sights: the view zooms in to the camera's zoom, and out again when let go.
		Input.Hold("Fire2");
		Engine.RunFrames(60);
		Assert.True(FPSCamera.downSight);
		Assert.True(view.fieldOfView < cam.zoomFOV + 2);
		Input.Release("Fire2");
		Engine.RunFrames(60);
		Assert.False(FPSCamera.downSight);
		Assert.True(view.fieldOfView > 58);

		// Ticked on a device with a gyroscope, the rig's GyroCamera turns the view with the device.
		GameStatus.gyroSupported = GameStatus.useGyro = true;
		GameStatus.fullVR = false;
		GyroCamera gyro = cam.GetComponent<GyroCamera>();
		gyro.enabled = true;
		Engine.RunFrames(1);
		Vector3 start = gyro.transform.eulerAngles;
		Input.gyro.rotationRateUnbiased = new Vector3(-0.5f, -1, 0);
		Engine.RunFrames(10);
		Assert.True(Input.gyro.enabled);
		Assert.Equal(10 * GameStatus.gyroSensitivity, Mathf.DeltaAngle(start.y, gyro.transform.eulerAngles.y), 2);
		Assert.Equal(5 * GameStatus.gyroSensitivity, Mathf.DeltaAngle(start.x, gyro.transform.eulerAngles.x), 2);
		Assert.Empty(Engine.exceptions);
	}
}

using System;
using UnityEngine;
using Xunit;

// First-person play: the first-person player in a level, driven by the keyboard and mouse axes, and the gyroscope
// camera.
public class FirstPersonTests
{
	public FirstPersonTests()
	{
		Engine.Reset();
	}

	[Fact]
	public void WalksLooksJumpsCrouchesFiresAndAimsDownSights()
	{
		Rigidbody crate = null;
		Player player = TestLevel.Load(() =>
		{
			GameObject box = new GameObject("Crate");
			box.transform.position = new Vector3(0, 0.5f, 2);
			box.AddComponent<BoxCollider>();
			crate = box.AddComponent<Rigidbody>();
		}, () => FirstPersonPlayerBuilder.Build(Vector3.zero, 0));
		FPSCamera cam = player.fpsCam;
		Camera view = cam.GetComponent<Camera>();
		UniversalGun rifle = player.weapons[0].weapon;
		Assert.Same(cam.transform, LevelStatus.currCamera);

		// Walking into the crate pushes it ahead.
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

		// The first click raises the rifle, holding the trigger fires it.
		Input.Press("Fire1");
		Engine.RunFrames(5);
		Input.Hold("Fire1");
		Engine.RunFrames(30);
		Input.Release("Fire1");
		Assert.True(rifle.bulletsLeft < rifle.bulletsPerClip);

		// Down the sights: the view zooms in to the camera's zoom, and out again when let go.
		Input.Hold("Fire2");
		Engine.RunFrames(60);
		Assert.True(FPSCamera.downSight);
		Assert.True(view.fieldOfView < cam.zoomFOV + 2);
		Input.Release("Fire2");
		Engine.RunFrames(60);
		Assert.False(FPSCamera.downSight);
		Assert.True(view.fieldOfView > 58);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void GyroCameraTurnsWithTheDevice()
	{
		GameStatus.gyroSupported = GameStatus.useGyro = true;
		GameStatus.fullVR = false;
		GyroCamera gyro = null;
		try
		{
			Engine.Build(() => gyro = new GameObject("GyroCamera").AddComponent<GyroCamera>());
			Engine.RunFrames(1);
			Input.gyro.rotationRateUnbiased = new Vector3(-0.5f, -1, 0);
			Engine.RunFrames(10);
			Assert.True(Input.gyro.enabled);
			Assert.Equal(10 * GameStatus.gyroSensitivity, gyro.transform.eulerAngles.y, 2);
			Assert.Equal(5 * GameStatus.gyroSensitivity, gyro.transform.eulerAngles.x, 2);
		}
		finally { GameStatus.gyroSupported = GameStatus.useGyro = false; GameStatus.fullVR = true; }
	}
}

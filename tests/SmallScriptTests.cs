/*
 * Loads a level or builds a small scene with Engine.Build, steps it with Engine.RunFrames, then
 * checks prop visibility by camera distance, the flare's flight, and what the effect scripts do to
 * positions, sounds and object lifetimes. The constructor resets the engine, so no scene carries
 * over between tests. Time passes only through RunFrames, so each check comes after enough frames
 * for the step it tests.
 */
using System;
using UnityEngine;
using Xunit;

// The level's props (PropsBuilder: level of detail by the camera's distance, random tree and material variants, the
// signal flare's effect scripts) and the small effect scripts, run through the engine stand-in's frames.
public class SmallScriptTests
{
	public SmallScriptTests() { Engine.Reset(); }

	// ---- the level's props (PropsBuilder) ----

	[Fact]
	public void FarmPropsShowByTheCameraDistanceAndTurnAndFaceTheCameraWhileSeen()
	{
		Player player = TestLevel.Load(PropsBuilder.Build);
		Transform farm = GameObject.Find("Farm").transform;
		Renderer rock = farm.Find("Rock").GetComponent<Renderer>(), palm = farm.Find("Palm").GetComponent<Renderer>();
		Renderer oak = farm.Find("Oak").GetComponent<Renderer>(), oakFar = farm.Find("Oak/OakLOD").GetComponent<Renderer>();
		GameObject barn = farm.Find("Barn").gameObject, shed = farm.Find("Shed").gameObject;
		Transform vane = farm.Find("WindVane"), glow = farm.Find("LanternGlow");
		// Checks begin after 50 frames so the distance scripts have run from the start position.
		Engine.RunFrames(50);
		// 180 m away only the hills show: their distance is widened to 500 m.
		Assert.True(farm.Find("Hills/Hill").GetComponent<Renderer>().enabled);
		Assert.False(rock.enabled || rock.GetComponent<Collider>().enabled || palm.enabled || oak.enabled || oakFar.enabled || barn.activeSelf || shed.activeSelf);
		// The palm's material is one of two variants picked at random, so either name passes.
		Assert.Contains(palm.sharedMaterial.name, new[] { "PalmA", "PalmB" });

		// At 70 m the oak is swapped for its far LOD renderer.
		player.transform.position = farm.position + new Vector3(0, 0, -70);
		Engine.RunFrames(50);
		Assert.True(oakFar.enabled && !oak.enabled);
		// At 20 m every near prop is on, the rock's collider included, and the far oak is off.
		player.transform.position = farm.position + new Vector3(0, 0, -20);
		Engine.RunFrames(50);
		Assert.True(rock.enabled && rock.GetComponent<Collider>().enabled && palm.enabled && oak.enabled && !oakFar.enabled && barn.activeSelf && shed.activeSelf);
		Quaternion turned = vane.rotation;
		Engine.RunFrames(10);
		// Ten frames turn the vane by 9 degrees, within one degree.
		Assert.Equal(9f, Quaternion.Angle(turned, vane.rotation), 1);
		// The glow's forward axis points at the camera.
		Assert.Equal(0f, Vector3.Angle(LevelStatus.currCamera.position - glow.position, glow.forward), 1);

		// Out of the camera's view again, the vane stops and the glow no longer turns.
		player.transform.position = Vector3.zero;
		// Two frames let the change of view reach the scripts before the new baseline rotation is
		// read.
		Engine.RunFrames(2);
		turned = vane.rotation;
		Engine.RunFrames(10);
		Assert.Equal(turned, vane.rotation);
		Assert.False(glow.GetComponent<PropEffectsLookAt>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void AsTheLevelStartsTheFarmSetsItsLooksAndTheSignalFlareGoesUpBurstsAndGoes()
	{
		TestLevel.Load(PropsBuilder.Build);
		Transform farm = GameObject.Find("Farm").transform;
		// Variants and settings are applied as the level starts, so no frames run before these
		// checks.
		Assert.Contains(farm.Find("Crate").GetComponent<Renderer>().sharedMaterial.name, new[] { "CrateA", "CrateB" });
		Assert.Equal(0.2f, farm.Find("ChimneySmoke").GetComponent<ParticleEmitter>().maxSize, 4);
		Assert.Equal(2f, farm.Find("ChimneySmoke").GetComponent<ParticleEmitter>().localVelocity.y, 4);
		Assert.Equal((int)AvatarPose.CrouchAim, farm.Find("Lookout").GetComponent<Animator>().GetInteger("pose"));
		Assert.Equal(2f, Shader.GetGlobalFloat("_VertexLitWaveScale"));
		// The grass wind colour is read now so that later frames can be seen changing it.
		Color wind = Shader.GetGlobalColor("_GrassWind");

		Transform shell = farm.Find("SignalFlare/Shell"), burst = farm.Find("SignalFlare/Burst");
		Engine.RunFrames(10);
		// After 10 frames the shell has left the ground.
		Assert.True(shell.position.y > 0.5f);
		Assert.NotEqual(wind.r, Shader.GetGlobalColor("_GrassWind").r);
		Engine.RunFrames(85);
		// By frame 95 the shell has come back down below 0.2, and the burst is not yet active.
		Assert.True(shell.position.y < 0.2f);
		Assert.False(burst.gameObject.activeSelf);

		// Lit after 2 s, a second later it has risen, turned 90 degrees, swollen threefold and dropped its sparks.
		Engine.RunFrames(56);
		Assert.True(burst.position.y > 10.5f);
		Assert.Equal(0f, burst.forward.z, 1);
		Assert.Equal(3f, burst.localScale.x, 2);
		Assert.True(burst.Find("Sparks").position.y < burst.position.y - 3);
		Engine.RunFrames(200);
		// After 200 more frames the burst object has been destroyed.
		Assert.True(burst == null);
		Assert.Empty(Engine.exceptions);
	}

	// ---- effect scripts ----

	[Fact]
	public void RaycastPlacesTheSelectedObjectWhereTheMouseRayHitsAndSpaceSelectsTheNext()
	{
		GameObject marker = null, barrel = null, crate = null;
		GUIText label = null;
		Engine.Build(() =>
		{
			GameObject cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.transform.position = new Vector3(0, 10, 0);
			// The camera sits 10 units above the origin looking straight down, so the mouse ray
			// meets the ground box from above.
			cam.transform.rotation = Quaternion.Euler(90, 0, 0);
			GameObject ground = new GameObject("Ground");
			ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);
			barrel = Engine.MakePrefab(new GameObject("Barrel"));
			crate = Engine.MakePrefab(new GameObject("Crate"));
			marker = new GameObject("Marker");
			label = new GameObject("Selected").AddComponent<GUIText>();
			Raycast tool = new GameObject("Tool").AddComponent<Raycast>();
			tool.moveThis = marker;
			tool.createThis = new GameObject[] { barrel, crate };
			tool.writeThis = label;
		});
		Input.SetMousePosition(new Vector3(512, 384, 0));
		Engine.RunFrames(1);
		// A 1-unit-high box centred on the origin has its top face at y = 0.5, where the marker is
		// expected.
		Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0.5f, 0), marker.transform.position), 3);
		// The label shows the index of the selected prefab, starting at 0.
		Assert.Equal("0", label.text);

		Input.Press("space");
		Engine.RunFrames(1);
		// Space moves the selection to index 1, the crate.
		Assert.Equal("1", label.text);
		Input.Press("mouse 0");
		Engine.RunFrames(1);
		GameObject made = GameObject.Find("Crate(Clone)");
		Assert.NotNull(made);
		Assert.Equal(marker.transform.position, made.transform.position);
		// Only the selected prefab is instantiated, and at the marker's position.
		Assert.Null(GameObject.Find("Barrel(Clone)"));
	}

	[Fact]
	public void TimedObjectDestructorLeavesItsEffectOnTheGroundAndSinksTheBodyAway()
	{
		GameObject corpse = null, blood = null;
		Engine.Build(() =>
		{
			new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);
			blood = Engine.MakePrefab(new GameObject("BloodPool"));
			corpse = new GameObject("Corpse");
			corpse.transform.position = new Vector3(3, 1, 0);
			Rigidbody bone = new GameObject("Bone").AddComponent<Rigidbody>();
			bone.transform.parent = corpse.transform;
			bone.useGravity = false;
			TimedObjectDestructor tod = corpse.AddComponent<TimedObjectDestructor>();
			tod.timeOut = 1;
			tod.effect = blood;
			tod.effectOrigin = corpse.transform;
			tod.moveEffect = true;
			tod.moveSpeed = 1;
		});
		Engine.RunFrames(51);
		GameObject pool = GameObject.Find("BloodPool(Clone)");
		// The pool is placed on the ground below the corpse: x and z from the corpse at (3, 1, 0),
		// and y = 0.5 from the box's top face.
		Assert.Equal(new Vector3(3, 0.5f, 0), pool.transform.position);
		// The child rigidbody is made kinematic, so physics no longer moves the body.
		Assert.True(corpse.GetComponentInChildren<Rigidbody>().isKinematic);
		Engine.RunFrames(50);
		// Fifty more frames at moveSpeed 1 lower the corpse from y = 1 to 0.
		Assert.Equal(0f, corpse.transform.position.y, 3);
		Engine.RunFrames(52);
		// The corpse itself is destroyed 52 frames later.
		Assert.True(corpse == null);
	}

	[Fact]
	public void EmptyHullClinksOnAHardLandingAndGoesAfterItsLife()
	{
		GameObject shell = null;
		// A real clip, so the list of played clips can be compared by reference.
		AudioClip clink = AudioClip.Create("ShellClink", 4410, 1, 44100, false);
		Engine.Build(() =>
		{
			new GameObject("Ground").AddComponent<BoxCollider>().size = new Vector3(50, 1, 50);
			shell = new GameObject("Shell");
			shell.transform.position = new Vector3(0, 4, 0);
			shell.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.1f);
			shell.AddComponent<Rigidbody>();
			AudioSource au = shell.AddComponent<AudioSource>();
			au.clip = clink;
			au.playOnAwake = false;
			shell.AddComponent<EmptyHull>().life = 3;
		});
		Engine.RunFrames(100);
		// Exactly one clink: the hull plays its sound once when it lands after falling from y = 4.
		Assert.Equal(new[] { clink }, shell.GetComponent<AudioSource>().clipsPlayed);
		Engine.RunFrames(60);
		// With life 3, the hull is gone 160 frames after the build.
		Assert.True(shell == null);
	}

	[Fact]
	public void LookFromSnapPinsThePointToTheHeadWhileTheBodyIsSeenAndEasesItBackInFirstPerson()
	{
		Player p = TestLevel.Load(() => { });
		Transform lookFrom = p.transform.Find("LookFrom"), head = p.transform.Find("Hips/Spine/Neck/Head");
		Engine.RunFrames(5);
		// While the body is seen, LookFrom sits exactly on the head.
		Assert.Equal(0f, Vector3.Distance(head.position, lookFrom.position), 3);
		Input.Press("Camera");
		Engine.RunFrames(100);
		// After the Camera key, LookFrom eases back to local (0, 1.5, 0).
		Assert.Equal(0f, Vector3.Distance(new Vector3(0, 1.5f, 0), lookFrom.localPosition), 2);
		Assert.Empty(Engine.exceptions);
	}
}

using System;
using UnityEngine;
using Xunit;

// Level of detail (objects switched by their distance to the level's camera, random tree and material variants) and
// the small effect scripts, each on objects as a scene holds them, run through the engine stand-in's frames.
public class SmallScriptTests
{
	public SmallScriptTests() { Engine.Reset(); }

	// A level without a player: LevelStatus takes the main camera as the current camera.
	static Transform Level(Vector3 cameraAt, Action more)
	{
		GameObject cam = null;
		Engine.Build(() =>
		{
			cam = new GameObject("Main Camera");
			cam.tag = "MainCamera";
			cam.AddComponent<Camera>();
			cam.transform.position = cameraAt;
			new GameObject("LevelStatus").AddComponent<LevelStatus>();
			more();
		});
		return cam.transform;
	}

	static GameObject Prop(string name, Vector3 at)
	{
		GameObject go = new GameObject(name);
		go.transform.position = at;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		return go;
	}

	// ---- level of detail ----

	[Fact]
	public void LevelOfDetailShowsWithinItsDistanceWhichChangeLODDistanceWidens()
	{
		GameObject near = null, far = null;
		Transform cam = Level(Vector3.zero, () =>
		{
			GameObject group = new GameObject("FarGroup");
			group.AddComponent<ChangeLODDistance>().newDistance = 500;
			far = Prop("rock", new Vector3(0, 0, 300));
			far.transform.parent = group.transform;
			far.AddComponent<LevelOfDetail>();
			near = Prop("crate", new Vector3(0, 0, 300));
			near.AddComponent<LevelOfDetail>();
		});
		Engine.RunFrames(1);
		Assert.False(near.GetComponent<Renderer>().enabled || far.GetComponent<Renderer>().enabled);
		Engine.RunFrames(50);
		Assert.True(far.GetComponent<Renderer>().enabled && far.GetComponent<Collider>().enabled);
		Assert.False(near.GetComponent<Renderer>().enabled || near.GetComponent<Collider>().enabled);
		cam.position = new Vector3(0, 0, 250);
		Engine.RunFrames(50);
		Assert.True(near.GetComponent<Renderer>().enabled && near.GetComponent<Collider>().enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DeactivateOnDistanceSwitchesItsObjectByTheCameraDistance()
	{
		GameObject house = null;
		Transform cam = Level(Vector3.zero, () =>
		{
			house = Prop("house", new Vector3(150, 0, 0));
			new GameObject("HouseLOD").AddComponent<DeactivateOnDistance>().objectToDeactivate = house;
		});
		Engine.RunFrames(51);
		Assert.False(house.activeSelf);
		cam.position = new Vector3(100, 0, 0);
		Engine.RunFrames(50);
		Assert.True(house.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void DeactivateObjectsOnDistKeepsEachObjectToItsOwnDistance()
	{
		GameObject tower = null, shed = null;
		Transform cam = Level(Vector3.zero, () =>
		{
			tower = Prop("tower", new Vector3(0, 0, 180));
			shed = Prop("shed", new Vector3(0, 0, 60));
			DeactivateObjectsOnDist lod = new GameObject("TownLOD").AddComponent<DeactivateObjectsOnDist>();
			lod.objectsToDeactivate = new GameObject[] { tower, shed };
			lod.activeDistances = new float[] { 200, 50 };
			lod.checkOnEnable = new bool[] { true, false };
		});
		Engine.RunFrames(2);
		Assert.True(tower.activeSelf);
		Assert.False(shed.activeSelf);
		cam.position = new Vector3(0, 0, 20);
		Engine.RunFrames(50);
		Assert.True(tower.activeSelf && shed.activeSelf);
		cam.position = new Vector3(0, 0, -30);
		Engine.RunFrames(50);
		Assert.False(tower.activeSelf || shed.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void RandomTreeTurnsScalesTintsAndHidesWhenFar()
	{
		GameObject tree = null;
		Material bark = new Material(Shader.Find("Diffuse")) { name = "Bark" };
		Transform cam = Level(Vector3.zero, () =>
		{
			tree = Prop("pine", new Vector3(0, 0, 120));
			RandomTree rt = tree.AddComponent<RandomTree>();
			rt.minScale = rt.maxScale = 1.5f;
			rt.materials = new Material[] { bark };
			rt.checkDistance = true;
			rt.treeTransform = tree.transform;
			rt.treeRenderer = tree.GetComponent<Renderer>();
			rt.treeCollider = tree.GetComponent<Collider>();
		});
		Engine.RunFrames(51);
		Assert.Equal(1.5f, tree.transform.localScale.x, 4);
		Assert.Equal("Bark (Instance)", tree.GetComponent<Renderer>().material.name);
		Assert.False(tree.GetComponent<Renderer>().enabled || tree.GetComponent<Collider>().enabled);
		cam.position = new Vector3(0, 0, 40);
		Engine.RunFrames(50);
		Assert.True(tree.GetComponent<Renderer>().enabled && tree.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void RandomTree2ShowsTheFullTreeNearTheLowDetailOneFartherAndNothingBeyond()
	{
		Renderer full = null, low = null;
		Transform cam = Level(new Vector3(0, 0, -70), () =>
		{
			GameObject tree = Prop("oak", Vector3.zero);
			full = tree.GetComponent<Renderer>();
			low = new GameObject("oakLOD").AddComponent<MeshRenderer>();
			low.transform.parent = tree.transform;
			RandomTree2 rt = tree.AddComponent<RandomTree2>();
			rt.materials = new Material[] { new Material(Shader.Find("Diffuse")) { name = "Oak" } };
			rt.lodMaterials = new Material[] { new Material(Shader.Find("Diffuse")) { name = "OakFar" } };
			rt.checkDistance = true;
			rt.prefabRootTransform = tree.transform;
			rt.treeRenderer = full;
			rt.lodRenderer = low;
		});
		Engine.RunFrames(51);
		Assert.Equal("OakFar (Instance)", low.material.name);
		Assert.True(low.enabled && !full.enabled);
		cam.position = new Vector3(0, 0, -30);
		Engine.RunFrames(50);
		Assert.True(full.enabled && !low.enabled);
		cam.position = new Vector3(0, 0, -120);
		Engine.RunFrames(50);
		Assert.False(full.enabled || low.enabled);
	}

	[Fact]
	public void RandomMaterialGivesTheProjectorOneOfItsMaterials()
	{
		Projector decal = null;
		Material[] stains = { new Material(Shader.Find("Projector")) { name = "Stain1" }, new Material(Shader.Find("Projector")) { name = "Stain2" } };
		Engine.Build(() =>
		{
			GameObject go = new GameObject("BloodDecal");
			decal = go.AddComponent<Projector>();
			RandomMaterial rm = go.AddComponent<RandomMaterial>();
			rm.materialType = MaterialType.ProjectorMaterial;
			rm.materials = stains;
		});
		Assert.Contains(decal.material, stains);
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
		Assert.Equal(0f, Vector3.Distance(new Vector3(0, 0.5f, 0), marker.transform.position), 3);
		Assert.Equal("0", label.text);

		Input.Press("space");
		Engine.RunFrames(1);
		Assert.Equal("1", label.text);
		Input.Press("mouse 0");
		Engine.RunFrames(1);
		GameObject made = GameObject.Find("Crate(Clone)");
		Assert.NotNull(made);
		Assert.Equal(marker.transform.position, made.transform.position);
		Assert.Null(GameObject.Find("Barrel(Clone)"));
	}

	[Fact]
	public void MoveThisAdvancedDriftsUpThenFallsUnderItsGravity()
	{
		GameObject spark = new GameObject("spark");
		moveThisAdvanced move = spark.AddComponent<moveThisAdvanced>();
		move.translationSpeedX = 2;
		Engine.RunFrames(5);
		Assert.True(spark.transform.position.y > 0);
		Engine.RunFrames(45);
		Assert.True(spark.transform.position.y < -3);
		Assert.True(spark.transform.position.x > 1);
	}

	[Fact]
	public void ActivateWithDelayTurnsItsObjectOnAfterTheDelay()
	{
		GameObject flare = new GameObject("flare");
		flare.SetActive(false);
		activateWithDelay a = new GameObject("fuse").AddComponent<activateWithDelay>();
		a.activateThis = flare;
		a.delay = 1;
		Engine.RunFrames(49);
		Assert.False(flare.activeSelf);
		Engine.RunFrames(2);
		Assert.True(flare.activeSelf);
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
		Assert.Equal(new Vector3(3, 0.5f, 0), pool.transform.position);
		Assert.True(corpse.GetComponentInChildren<Rigidbody>().isKinematic);
		Engine.RunFrames(50);
		Assert.Equal(0f, corpse.transform.position.y, 3);
		Engine.RunFrames(52);
		Assert.True(corpse == null);
	}

	[Fact]
	public void EmptyHullClinksOnAHardLandingAndGoesAfterItsLife()
	{
		GameObject shell = null;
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
		Assert.Equal(new[] { clink }, shell.GetComponent<AudioSource>().clipsPlayed);
		Engine.RunFrames(60);
		Assert.True(shell == null);
	}

	[Fact]
	public void ObjectRotatorTurnsOnlyWhileACameraSeesIt()
	{
		GameObject fan = null;
		Level(new Vector3(0, 0, -10), () =>
		{
			fan = Prop("fan", Vector3.zero);
			fan.AddComponent<ObjectRotator>().speedY = 90;
		});
		Engine.RunFrames(50);
		Assert.Equal(1f, fan.transform.forward.x, 3);
		fan.transform.position = new Vector3(0, 0, -20);
		Engine.RunFrames(2);
		Quaternion hidden = fan.transform.rotation;
		Engine.RunFrames(20);
		Assert.Equal(hidden, fan.transform.rotation);
		fan.transform.position = Vector3.zero;
		Engine.RunFrames(20);
		Assert.NotEqual(hidden, fan.transform.rotation);
	}

	[Fact]
	public void PropEffectsLookAtFacesTheCameraWhileSeen()
	{
		GameObject glow = null;
		Level(new Vector3(0, 0, -10), () => glow = Prop("glow", new Vector3(3, 0, 0)));
		glow.AddComponent<PropEffectsLookAt>();
		Engine.RunFrames(2);
		Vector3 facing = glow.transform.forward;
		Assert.Equal(0f, Vector3.Angle(new Vector3(-3, 0, -10), facing), 2);
		glow.transform.position = new Vector3(0, 0, -20);
		Engine.RunFrames(2);
		Assert.False(glow.GetComponent<PropEffectsLookAt>().enabled);
		facing = glow.transform.forward;
		glow.transform.position = new Vector3(5, 0, -25);
		Engine.RunFrames(2);
		Assert.Equal(facing, glow.transform.forward);
	}

	[Fact]
	public void LookFromSnapPinsThePointToTheHeadWhileTheBodyIsSeenAndEasesItBackInFirstPerson()
	{
		Transform lookFrom = null, head = null;
		TestLevel.Load(() =>
		{
			Player p = UnityEngine.Object.FindObjectOfType<Player>();
			head = p.transform.Find("Hips/Spine/Neck/Head");
			GameObject torso = Designer.Child(p.gameObject, "Torso", new Vector3(0, 1.3f, 0.2f));
			torso.AddComponent<MeshRenderer>();
			lookFrom = Designer.Child(p.gameObject, "LookFrom", new Vector3(0, 1.5f, 0)).transform;
			LookFromSnap snap = torso.AddComponent<LookFromSnap>();
			snap.lookFromTransform = lookFrom;
			snap.snapToTransform = head;
		});
		Engine.RunFrames(5);
		Assert.Equal(0f, Vector3.Distance(head.position, lookFrom.position), 3);
		Input.Press("Camera");
		Engine.RunFrames(100);
		Assert.Equal(0f, Vector3.Distance(new Vector3(0, 1.5f, 0), lookFrom.localPosition), 2);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void ParticleScaleScalesTheEmittersSizesAndSpeeds()
	{
		GameObject smoke = new GameObject("smoke");
		ParticleEmitter pe = smoke.AddComponent<ParticleEmitter>();
		pe.maxSize = 1;
		pe.localVelocity = new Vector3(0, 2, 0);
		pe.rndAngularVelocity = 10;
		smoke.AddComponent<ParticleScale>().particleScale = 3;
		Engine.RunFrames(1);
		Assert.Equal(3f, pe.maxSize, 4);
		Assert.Equal(6f, pe.localVelocity.y, 4);
		Assert.Equal(30f, pe.rndAngularVelocity, 4);
	}

	[Fact]
	public void AnimatorPoseSelectorSetsThePoseOnStart()
	{
		GameObject sniper = new GameObject("sniper");
		Animator anim = sniper.AddComponent<Animator>();
		sniper.AddComponent<AnimatorPoseSelector>().poseOnStart = AvatarPose.CrouchAim;
		Engine.RunFrames(1);
		Assert.Equal(3, anim.GetInteger("pose"));
	}

	[Fact]
	public void VegetationShaderSetupSetsTheGlobalsAndBlowsTheWind()
	{
		setupAtsMobileVegetationShaders veg = new GameObject("vegetation").AddComponent<setupAtsMobileVegetationShaders>();
		veg.vertexLitWaveScale = 3;
		Engine.RunFrames(1);
		Assert.Equal(3f, Shader.GetGlobalFloat("_VertexLitWaveScale"));
		Assert.Equal(veg.vertexLitTranslucencyColor, Shader.GetGlobalColor("_VertexLitTranslucencyColor"));
		Color first = Shader.GetGlobalColor("_GrassWind");
		Engine.RunFrames(10);
		Color later = Shader.GetGlobalColor("_GrassWind");
		Assert.NotEqual(first.r, later.r);
		Assert.Equal(0.5f, later.a);
	}
}

// A level's props, as the inspector would hold them: a farm far east of the start, 180 m away. Its rock, palm, oak,
// barn and shed show only within 100 m of the camera (LevelOfDetail, RandomTree, RandomTree2 with its low-detail oak
// beyond 50 m, DeactivateOnDistance, DeactivateObjectsOnDist); the hills behind it from 500 m (ChangeLODDistance).
// The trees and a crate take one of their materials, the wind vane turns and the lantern's glow faces the camera
// while seen, the chimney smoke is scaled up, a lookout crouches aiming (AnimatorPoseSelector), the vegetation
// shaders get their wind; and a signal flare goes up as the level starts: its shell flies, the burst lights 2 s later,
// rises, spins and swells, drops sparks and is gone after 5 s.
using UnityEngine;

public static class PropsBuilder
{
	public static void Build()
	{
		GameObject farm = new GameObject("Farm");
		farm.transform.position = new Vector3(150, 0, -100);
		Prop(farm, "Rock", new Vector3(-5, 0.5f, 0)).AddComponent<LevelOfDetail>();
		GameObject hills = Designer.Child(farm, "Hills", Vector3.zero);
		hills.AddComponent<ChangeLODDistance>();
		Prop(hills, "Hill", new Vector3(0, 2, 40)).AddComponent<LevelOfDetail>();

		GameObject palm = Prop(farm, "Palm", new Vector3(5, 2, 0));
		RandomTree tree = palm.AddComponent<RandomTree>();
		tree.materials = new Material[] { Material("PalmA"), Material("PalmB") };
		tree.checkDistance = true;
		tree.treeTransform = palm.transform;
		tree.treeRenderer = palm.GetComponent<Renderer>();
		tree.treeCollider = palm.GetComponent<Collider>();
		GameObject oak = Prop(farm, "Oak", new Vector3(-5, 2, 8));
		RandomTree2 tree2 = oak.AddComponent<RandomTree2>();
		tree2.materials = new Material[] { Material("Oak") };
		tree2.lodMaterials = new Material[] { Material("OakFar") };
		tree2.checkDistance = true;
		tree2.prefabRootTransform = oak.transform;
		tree2.treeRenderer = oak.GetComponent<Renderer>();
		tree2.lodRenderer = Designer.Child(oak, "OakLOD", Vector3.zero).AddComponent<MeshRenderer>();
		tree2.treeCollider = oak.GetComponent<Collider>();

		Designer.Child(farm, "BarnLOD", Vector3.zero).AddComponent<DeactivateOnDistance>().objectToDeactivate =
			Prop(farm, "Barn", new Vector3(12, 2, 10));
		Designer.Child(farm, "ShedLOD", Vector3.zero).AddComponent<DeactivateObjectsOnDist>().objectsToDeactivate[0] =
			Prop(farm, "Shed", new Vector3(-12, 1, 10));

		Prop(farm, "Crate", new Vector3(2, 0.5f, -3)).AddComponent<RandomMaterial>().materials =
			new Material[] { Material("CrateA"), Material("CrateB") };
		Designer.Child(farm, "WindVane", new Vector3(0, 6, 5)).AddComponent<MeshRenderer>().gameObject.AddComponent<ObjectRotator>();
		Designer.Child(farm, "LanternGlow", new Vector3(3, 2, 0)).AddComponent<MeshRenderer>().gameObject.AddComponent<PropEffectsLookAt>();
		GameObject smoke = Designer.Child(farm, "ChimneySmoke", new Vector3(12, 5, 10));
		smoke.AddComponent<ParticleEmitter>().localVelocity = new Vector3(0, 1, 0);
		smoke.AddComponent<ParticleScale>().particleScale = 2;
		GameObject lookout = Designer.Child(farm, "Lookout", new Vector3(-10, 0, 0));
		lookout.AddComponent<Animator>();
		lookout.AddComponent<AnimatorPoseSelector>().poseOnStart = AvatarPose.CrouchAim;
		Designer.Child(farm, "Vegetation", Vector3.zero).AddComponent<setupAtsMobileVegetationShaders>();
		Flare(farm);
	}

	static void Flare(GameObject farm)
	{
		GameObject flare = Designer.Child(farm, "SignalFlare", new Vector3(-20, 0, 10));
		GameObject shell = Designer.Child(flare, "Shell", new Vector3(0, 0.1f, 0));
		shell.transform.rotation = Quaternion.Euler(-90, 0, 0);
		shell.AddComponent<BoxCollider>().size = new Vector3(0.1f, 0.1f, 0.2f);
		shell.AddComponent<Rigidbody>();
		shell.AddComponent<AddForceOnStart>();
		GameObject burst = Designer.Child(flare, "Burst", new Vector3(0, 10, 0));
		burst.AddComponent<MeshRenderer>();
		burst.AddComponent<moveThis>();
		burst.AddComponent<rotateThis>();
		scaleThisTimed swell = burst.AddComponent<scaleThisTimed>();
		swell.scale = 3;
		swell.scaleUpTime = swell.scaleDownTime = 1;
		swell.remainScaled = 2;
		burst.AddComponent<destroyThisTimed>();
		Designer.Child(burst, "Sparks", Vector3.zero).AddComponent<moveThisAdvanced>();
		burst.SetActive(false);
		flare.AddComponent<activateWithDelay>().activateThis = burst;
	}

	static GameObject Prop(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject go = Designer.Child(parent, name, localPosition);
		go.AddComponent<MeshRenderer>().sharedMaterial = Material(name);
		go.AddComponent<BoxCollider>();
		return go;
	}

	static Material Material(string name)
	{
		return new Material(Shader.Find("Diffuse")) { name = name };
	}
}

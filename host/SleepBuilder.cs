// Sleep and the finale, as the inspector would hold them. The bed in the bunker: walked into (or touched, or used
// with Action) between evening and morning, it hides the player, fades out, skips to morning, heals and saves. The
// finale of the story's last quest: its zone slows time, plays the final music and walks the player to the edge;
// there a trigger fades to the after-scene (the player moved to where endless play starts, the after-fade camera
// flying over it and the final words); when the music is about to end, the quest completes and endless mode's
// world (zone, caves, house, additive level) is set up.
using UnityEngine;

public static class SleepBuilder
{
	public static void Build()
	{
		// GoSleep works the third-person camera and body throughout: a first-person level has no bed.
		if (Object.FindObjectOfType<TPSAnimation>() == null) return;
		Bed("Bed", new Vector3(-44, 0, 12));
	}

	public static GoSleep Bed(string name, Vector3 position)
	{
		GameObject go = DoorsBuilder.Zone(name, position, new Vector3(2.5f, 2, 3));
		go.AddComponent<AudioSource>().playOnAwake = false;
		GameObject touch = Designer.Child(go, "BedFrame", new Vector3(0, 0.25f, 0));
		touch.AddComponent<BoxCollider>().size = new Vector3(1, 0.5f, 2);
		touch.AddComponent<MeshRenderer>();
		GoSleep bed = go.AddComponent<GoSleep>();
		bed.touchObject = touch;
		bed.saveMaterial = new Material(Shader.Find("Diffuse")) { name = "BedSave" };
		bed.noSaveMaterial = new Material(Shader.Find("Diffuse")) { name = "BedNoSave" };
		bed.playerHideSound = Designer.Clip("BlanketOn", 1f);
		bed.playerUnhideSound = Designer.Clip("Yawn", 1.5f);
		bed.enemyText = new string[] { "You can't sleep now, enemies are near!" };
		bed.dialogText = new string[] { "Sleep till morning?" };
		return bed;
	}

	// The finale at a cliff's edge: the zone at position, the edge 8 m north of it, where endless play starts 40 m
	// south. The after-scene (its camera on a crane, the final words) waits inactive until the fade.
	public static FinalSceneScript Finale(Vector3 position, string endlessAddLevel)
	{
		GameObject go = DoorsBuilder.Zone("Finale", position, new Vector3(3, 2.4f, 3));
		go.AddComponent<AudioSource>().playOnAwake = false;
		FinalSceneScript finale = go.AddComponent<FinalSceneScript>();
		finale.finalMusic = Designer.Clip("FinalTheme", 12f);
		finale.weaponIndex = 0;
		finale.finalText = "The artifact was destroyed, and invasion will never happen.";
		finale.movementPos = Designer.Child(go, "Edge", new Vector3(0, 0, 8)).transform;
		finale.endlessPos = Designer.Child(go, "EndlessStart", new Vector3(0, 0, -40)).transform;
		finale.endlessAddLevel = endlessAddLevel;
		finale.endlessAiZone = 3;
		finale.playerCameraFrame = Designer.Child(go, "CameraFrame", Vector3.zero);
		finale.introObjs = Designer.Child(go, "Artifact", new Vector3(0, 0, 12));
		finale.detachObjs = Designer.Child(go, "Wreckage", new Vector3(0, 0, 12)).transform;
		GameObject after = Designer.Child(go, "AfterScene", Vector3.zero);
		finale.afterfadeObjs = after;
		finale.afterfadeLevel = "";
		GameObject crane = Designer.Child(after, "CameraCrane", new Vector3(0, 10, -50));
		GameObject camera = Designer.Child(Designer.Child(crane, "CameraDolly", Vector3.zero), "AfterfadeCamera", Vector3.zero);
		camera.AddComponent<Camera>();
		camera.tag = "MainCamera";
		finale.afterfadeCamera = camera.transform;
		camera.AddComponent<FinalSceneCamera>().finalSceneScript = finale;

		// The edge fades to the after-scene; the after-scene, once shown, has its camera tell the final words.
		Trigger fade = DoorsBuilder.Zone("EdgeTrigger", position + new Vector3(0, 0, 8), new Vector3(3, 2.4f, 1)).AddComponent<Trigger>();
		fade.triggerType = TriggerType.OnCollide;
		fade.actionType = ActionType.BroadcastMessage;
		fade.infoText = "DoFade";
		fade.actionObject = go;
		fade.oneTimeUse = true;
		Trigger words = Designer.Child(after, "FinalWords", Vector3.zero).AddComponent<Trigger>();
		words.triggerType = TriggerType.OnSetActive;
		words.actionType = ActionType.BroadcastMessage;
		words.infoText = "InfoText";
		words.actionObject = camera;
		words.actionDelay = 0.5f;
		words.oneTimeUse = true;
		after.SetActive(false);
		return finale;
	}
}

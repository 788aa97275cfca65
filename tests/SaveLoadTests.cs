using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
	static void Dump(string tag)
	{
		GameStatus g = LevelStatus.gameStatus;
		Console.WriteLine(tag + " t=" + Time.time + " lvl=" + Application.loadedLevelName + " pos=" + (LevelStatus.player != null ? LevelStatus.player.transform.position.ToString() : "-") + " q=" + GameStatus.currQuestIndex + " task=" + GameStatus.currLevelTask + " score=" + GameStatus.levelScore + " items=" + GameStatus.itemsFound);
		if (g != null) foreach (var l in g.levels) foreach (var q in l.quests) Console.WriteLine("   " + q.level + " " + q.questState + " #" + q.number);
		foreach (var l in GUI.screen) if (!l.StartsWith("GUITexture") && !l.StartsWith("Texture: Radar")) Console.WriteLine("   | " + l);
		foreach (var e in Engine.exceptions) Console.WriteLine("EXC " + e);
		Engine.exceptions.Clear();
	}
	static void WalkTo(float x, float z)
	{
		for (int i = 0; i < 1500; i++)
		{
			Vector3 d = new Vector3(x, 0, z) - LevelStatus.player.transform.position;
			d.y = 0;
			if (d.magnitude < 0.3f) break;
			Input.SetAxis("Horizontal", Mathf.Clamp(d.x, -1, 1)); Input.SetAxis("Vertical", Mathf.Clamp(d.z, -1, 1));
			Engine.Frame();
		}
		Input.SetAxis("Vertical", 0); Input.SetAxis("Horizontal", 0);
	}
	static void NewRun(string file)
	{
		Engine.Reset();
		typeof(GameStatus).TypeInitializer.Invoke(null, null);
		typeof(LevelStatus).TypeInitializer.Invoke(null, null);
		PlayerPrefs.Load(file);
		Scenes.Register();
		Engine.LoadScene(Scenes.first, false);
		((GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus))).arcadeMode = false;
		Engine.RunFrames(2);
	}
	static void Until(Func<bool> c) { for (int i = 0; i < 600 && !c(); i++) Engine.Frame(); }

	[Fact]
	public void Scratch()
	{
		string file = Path.GetTempFileName();
		NewRun(file);
		Dump("menu");
		GUI.Click("New Game"); Engine.Frame();
		Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade);
		Engine.RunFrames(20);
		WalkTo(0, -20); WalkTo(6, -20); Engine.RunFrames(5); Dump("giver");
		WalkTo(18, -20); Engine.RunFrames(100); Dump("camp");
		Input.Press("escape"); Engine.RunFrames(2); Dump("paused");
		GUI.Click("Save Game"); Engine.RunFrames(2); Dump("saved");
		WalkTo(10, -20); Engine.RunFrames(2);
		PlayerPrefs.Save();
		Console.WriteLine(File.ReadAllText(file));
		NewRun(file);
		Dump("menu2");
		GUI.Click("Load Game"); Engine.RunFrames(2); Dump("loadpage");
		GUI.Click("Load current"); Engine.Frame();
		Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade);
		Engine.RunFrames(20); Dump("loaded");
		File.Delete(file);
	}
}

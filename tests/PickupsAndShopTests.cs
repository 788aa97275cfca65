using System;
using System.IO;
using UnityEngine;
using Xunit;

public class PickupsAndShopTests
{
	static void Dump(string tag)
	{
		Player p = LevelStatus.player;
		Console.WriteLine(tag + " t=" + Time.time + " pos=" + p.transform.position + " hp=" + p.playerHealth.hitPoints + " armor=" + p.playerHealth.hasArmor + "/" + p.playerHealth.armor + " lives=" + p.playerHealth.lives + " money=" + GameStatus.levelScore + " curInv=" + p.currentInventory + " clips=" + p.weapons[0].weapon.clips + "," + p.weapons[1].weapon.clips + " has=" + p.weapons[0].hasWeapon + "," + p.weapons[1].hasWeapon + " cw=" + p.currentWeapon);
		foreach (var i in p.inventory) Console.Write(" [" + i.inventoryName + " " + i.amount + "/" + i.points + "]");
		Console.WriteLine();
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
	static void Until(Func<bool> c) { for (int i = 0; i < 600 && !c(); i++) Engine.Frame(); }

	[Fact]
	public void Scratch()
	{
		Engine.Reset();
		typeof(GameStatus).TypeInitializer.Invoke(null, null);
		typeof(LevelStatus).TypeInitializer.Invoke(null, null);
		Scenes.Register();
		Engine.LoadScene(Scenes.first, false);
		Engine.RunFrames(2);
		GUI.Click("New Game"); Engine.Frame();
		Until(() => Application.loadedLevelName == "Island_1" && !GameStatus.fade);
		Engine.RunFrames(20);
		Dump("start");
		WalkTo(0, -4); WalkTo(4, -4); Engine.RunFrames(3); Dump("health");
		WalkTo(7, -4); Engine.RunFrames(3); Dump("armor");
		WalkTo(10, -4); Engine.RunFrames(3); Dump("life");
		WalkTo(13, -4); Engine.RunFrames(3); Dump("money");
		WalkTo(16, -4); Engine.RunFrames(3); Dump("food");
		WalkTo(19, -4); Engine.RunFrames(3); Dump("drugs");
		WalkTo(22, -4); Engine.RunFrames(3); Dump("medkit");
		WalkTo(25, -4); Engine.RunFrames(3); Dump("ammo");
		WalkTo(28, -4); Engine.RunFrames(3); Dump("weapon");
		LevelStatus.player.SendMessage("ApplyDamage", new DamageInfo(60, Vector3.forward, DamageType.Bullet, false));
		Engine.RunFrames(3); Dump("hurt");
		WalkTo(4, -4); Engine.RunFrames(3); Dump("health2");
		Engine.RunFrames(1100); Dump("respawned " + (GameObject.Find("HealthPack(Clone)") != null));
		Input.Press("ShowInventory"); Engine.RunFrames(2); Dump("inv");
		Input.Press("NextItem"); Engine.RunFrames(2); Dump("next");
		Input.Press("NextItem"); Engine.RunFrames(2); Dump("next2");
		Input.Press("PreviousItem"); Engine.RunFrames(2); Dump("prev");
		Input.Press("UseInventory"); Engine.RunFrames(2); Dump("use");
		WalkTo(0, -4); WalkTo(-10, 0); Engine.RunFrames(3); Dump("shop");
		GUI.Click("Buy Goods"); Engine.RunFrames(2); Dump("buy");
		GUI.Click("Other"); Engine.RunFrames(2); Dump("other");
		GUI.Click("armorIcon"); Engine.RunFrames(2); Dump("armorclick");
		GUI.Click("Canned_foodIcon"); Engine.RunFrames(2); Dump("foodclick");
		GUI.Click("Buy"); Engine.RunFrames(2); Dump("bought");
		GUI.Click("Sell Goods"); Engine.RunFrames(2); Dump("sell");
		GUI.Click("Other"); Engine.RunFrames(2); Dump("sellother");
		GUI.Click("lifeIcon"); Engine.RunFrames(2); GUI.Click("Sell"); Engine.RunFrames(2); Dump("sold");
		GUI.Click("Exit"); Engine.RunFrames(2); Dump("exit");
	}
}

using System;
using UnityEngine;
using Xunit;

public class ThirdPersonTests
{
	static Player player;

	public ThirdPersonTests()
	{
		Engine.Reset();
		typeof(GameStatus).TypeInitializer.Invoke(null, null);
		typeof(LevelStatus).TypeInitializer.Invoke(null, null);
		Scenes.Register();
		Engine.LoadScene(Scenes.first, false);
		Engine.RunFrames(2);
		GUI.Click("New Game");
		Engine.Frame();
		for (int i = 0; i < 600 && (Application.loadedLevelName != "Island_1" || GameStatus.fade); i++) Engine.Frame();
		player = LevelStatus.player;
	}

	static void P(string s) { Console.WriteLine(s); }
	[Fact]
	public void Move()
	{
		Engine.RunFrames(10);
		Transform t = player.transform;
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(50);
		P("after 1s forward: " + t.position + " vel " + player.controller.velocity);
		Input.Hold("left shift");
		Vector3 p0 = t.position;
		Engine.RunFrames(50);
		P("walk 1s: " + (t.position - p0) + " vel " + player.controller.velocity);
		Input.Release("left shift");
		Input.SetAxis("Vertical", 0);
		Engine.RunFrames(20);
		Input.Press("Jump");
		float top = 0; 
		for (int i = 0; i < 80; i++) { Engine.Frame(); top = Mathf.Max(top, t.position.y); }
		P("jump top " + top + " now " + t.position + " grounded " + player.cm.grounded + " sounds " + string.Join(",", player.au.clipsPlayed));
		Input.Press("[-]");
		Engine.RunFrames(150);
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(30);
		Vector3 q0 = t.position; Engine.RunFrames(10);
		P("slowmo ts " + Time.timeScale + " per frame " + (t.position - q0).magnitude / 10);
		Input.SetAxis("Vertical", 0);
		Input.Press("[+]");
		Engine.RunFrames(150);
		P("ts " + Time.timeScale);
		Input.Press("Crouch");
		Engine.RunFrames(5);
		P("crouch " + player.tpsAnim.crouch + " h " + player.controller.height);
		Input.Press("Crouch");
		Engine.RunFrames(5);
		t.position = new Vector3(25, 5, -10);
		Engine.RunFrames(10);
		P("on rock " + t.position + " hp " + player.playerHealth.hitPoints);
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(100);
		P("fell " + t.position + " hp " + player.playerHealth.hitPoints + " armor " + player.playerHealth.armor);
		foreach (var e in Engine.exceptions) Console.WriteLine("EXC " + e);
	}
	[Fact]
	public void Enemies()
	{
		EnemyAI s1 = GameObject.Find("Soldier1").GetComponent<EnemyAI>();
		EnemyAI s2 = GameObject.Find("Soldier2").GetComponent<EnemyAI>();
		Transform t = player.transform;
		for (int k = 0; k < 5; k++) { Engine.RunFrames(50); P("s1 " + s1.transform.position + " s2 " + s2.transform.position); }
		Input.SetAxis("Horizontal", 1);
		Engine.RunFrames(125);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(160);
		Input.SetAxis("Vertical", 0);
		P("player " + t.position);
		for (int k = 0; k < 0; k++) { Engine.Frame(); if (s1.GetComponent<AIAnimation>().aim) { RaycastHit h; bool b = Physics.Linecast(s1.lookFrom.position, player.playerObject.transform.position, out h); var g = s1.GetComponentInChildren<UniversalGun>().transform; RaycastHit h2; bool b2 = Physics.Raycast(g.position, player.playerObject.transform.position - g.position, out h2, 40); P("k" + k + " csa " + s1.CanSeeAimed() + " lc " + b + " " + (b ? h.transform.name : "") + " rc " + b2 + " " + (b2 ? h2.transform.name + h2.distance : "") + " fwd " + s1.transform.forward + " gun " + g.forward + " nft " + g.GetComponent<UniversalGun>().nextFireTime + " t " + Time.time + " gunl " + g.localRotation.eulerAngles + " spine " + g.parent.parent.localRotation.eulerAngles + " hips " + g.parent.parent.parent.localRotation.eulerAngles + " root " + g.root.name + " hand " + g.parent.localRotation.eulerAngles + " on " + g.parent.GetComponent<AimWeapons>().on + " aimed " + typeof(AimWeapons).GetField("aimed", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance).GetValue(g.parent.GetComponent<AimWeapons>()) + " ct " + g.parent.GetComponent<AimWeapons>().customTargetSettings.customTarget + " af " + g.parent.GetComponent<AimWeapons>().customTargetSettings.angleFrom); } }
		for (int k = 0; k < 2; k++) { Engine.RunFrames(25); P("s1 " + s1.transform.position + " det " + s1.wasDetected + " aim " + s1.GetComponent<AIAnimation>().aim + " bl " + s1.GetComponentInChildren<UniversalGun>().bulletsLeft + " | s2 " + s2.transform.position + " det " + s2.wasDetected+ " bl " + s2.GetComponentInChildren<UniversalGun>().bulletsLeft + " || hp " + player.playerHealth.hitPoints + " ar " + player.playerHealth.armor); }
		P("s1 sounds " + string.Join(",", s1.GetComponent<AudioSource>().clipsPlayed) + " s2 sounds " + string.Join(",", s2.GetComponent<AudioSource>().clipsPlayed));
		Input.SetAxis("Vertical", -1); Engine.RunFrames(160); Input.SetAxis("Vertical", 0);
		Input.SetAxis("Horizontal", -1); Engine.RunFrames(125); Input.SetAxis("Horizontal", 0);
		P("player " + t.position);
		for (int k = 0; k < 20; k++) { Engine.RunFrames(25); P("s1 " + s1.transform.position + " det " + s1.wasDetected + " aim " + s1.GetComponent<AIAnimation>().aim + " | s2 " + s2.transform.position + " det " + s2.wasDetected+ " || hp " + player.playerHealth.hitPoints + " ar " + player.playerHealth.armor); }
		P("s1 sounds " + string.Join(",", s1.GetComponent<AudioSource>().clipsPlayed) + " s2 sounds " + string.Join(",", s2.GetComponent<AudioSource>().clipsPlayed));
		foreach (var e in Engine.exceptions) Console.WriteLine("EXC " + e);
	}
	[Fact]
	public void Shoot()
	{
		Engine.RunFrames(10);
		UniversalGun m4 = player.weapons[0].weapon;
		Input.Press("Fire1");
		Engine.RunFrames(20);
		P("aim " + player.tpsAnim.aim + " bl " + m4.bulletsLeft + " aimed " + CameraAimTargets.aimed + " fixed " + CameraAimTargets.fixedTargetPos + " aimpos " + CameraAimTargets.aimTargetPos + " tooClose " + CameraAimTargets.tooClose);
		Input.Press("Fire1");
		Engine.Frame();
		Input.Hold("Fire1");
		Engine.RunFrames(10);
		Input.Release("Fire1");
		Engine.RunFrames(5);
		P("bl " + m4.bulletsLeft + " clips " + m4.clips + " hulls " + GameObject.Find("EmptyHull(Clone)") + " gunsounds " + string.Join(",", m4.GetComponent<AudioSource>().clipsPlayed));
		foreach (var l in GUI.screen) if (l.StartsWith("GUIT")) P("SCR " + l);
		int n = 0; foreach (var a in UnityEngine.Object.FindObjectsOfType<AudioSource>()) if (a.name == "One shot audio") n++;
		P("oneshots " + n + " all " + string.Join(",", AudioSource.allClipsPlayed));
		Input.Press("Fire1"); Engine.Frame();
		Input.Hold("Fire1");
		Engine.RunFrames(60);
		P("bl " + m4.bulletsLeft + " clips " + m4.clips + " reloading " + player.tpsAnim.reloading);
		foreach (var l in GUI.screen) if (l.StartsWith("GUIText")) P("SCR " + l);
		Engine.RunFrames(80);
		P("bl " + m4.bulletsLeft + " clips " + m4.clips + " reloading " + player.tpsAnim.reloading);
		Input.Release("Fire1");
		Input.Press("1"); Engine.RunFrames(40);
		P("cur " + player.currentWeapon + " m4 active " + m4.gameObject.activeInHierarchy + " pistol " + player.weapons[1].weapon.gameObject.activeInHierarchy);
		foreach (var l in GUI.screen) if (l.StartsWith("GUIT")) P("SCR " + l);
		Input.Press("`"); Engine.RunFrames(40);
		LineRenderer lr = m4.GetComponentInChildren<LineRenderer>();
		P("cur " + player.currentWeapon + " laser " + lr.enabled);
		Input.Press("LaserSight"); Engine.RunFrames(3);
		P("laser " + lr.enabled + " " + lr.GetPosition(0) + " -> " + lr.GetPosition(1));
		foreach (var e in Engine.exceptions) Console.WriteLine("EXC " + e);
	}
	[Fact]
	public void Kill()
	{
		EnemyAI s1 = GameObject.Find("Soldier1").GetComponent<EnemyAI>();
		CharacterDamage d1 = s1.GetComponent<CharacterDamage>();
		Transform t = player.transform;
		((GameStatus)UnityEngine.Object.FindObjectOfType(typeof(GameStatus))).autoAim.autoAiming = true;
		Engine.RunFrames(250);
		Input.SetAxis("Horizontal", 1);
		Engine.RunFrames(125);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 1);
		Engine.RunFrames(160);
		Input.SetAxis("Vertical", 0);
		P("player " + t.position + " enemy " + PlayerSpeech.enemy + " autoaim " + PlayerSpeech.autoAim);
		var rf = typeof(TPSAnimation).GetField("readyToFire", System.Reflection.BindingFlags.NonPublic|System.Reflection.BindingFlags.Instance);
		Input.Press("Fire1"); for (int k = 0; k < 15; k++) { Engine.Frame(); P("aim " + player.tpsAnim.aim + " rf " + rf.GetValue(player.tpsAnim) + " busy " + TPSAnimation.busy + " nr " + player.tpsAnim.tpsDamage.noRepeat + " bl " + player.weapons[0].weapon.bulletsLeft); }
		Input.Press("Fire1"); Engine.Frame();
		Input.Hold("Fire1");
		for (int k = 0; k < 15; k++) { Engine.Frame(); P("aim " + player.tpsAnim.aim + " rf " + rf.GetValue(player.tpsAnim) + " busy " + TPSAnimation.busy + " nr " + player.tpsAnim.tpsDamage.noRepeat + " bl " + player.weapons[0].weapon.bulletsLeft); }
		for (int k = 0; k < 12; k++) { Input.Release("Fire1"); Engine.Frame(); Input.Hold("Fire1"); Engine.RunFrames(9); P("hp1 " + d1.hitPoints + " dead " + d1.isDead + " enemy " + PlayerSpeech.enemy + " killed " + GameStatus.enemiesKilled + " score " + GameStatus.levelScore + " php " + player.playerHealth.hitPoints + " bl " + player.weapons[0].weapon.bulletsLeft); }
		Input.Release("Fire1");
		P("body " + GameObject.Find("SoldierDead(Clone)") + " s1 " + (s1 == null));
		foreach (var l in GUI.screen) if (l.StartsWith("GUIText")) P("SCR " + l);
		EnemyAI s2 = GameObject.Find("Soldier2").GetComponent<EnemyAI>();
		for (int k = 0; k < 30; k++) { Engine.RunFrames(50); P("body " + GameObject.Find("SoldierDead(Clone)") + " s1 " + (s1 == null) + " php " + player.playerHealth.hitPoints + " s2 " + s2.transform.position + " det " + s2.wasDetected + " snd " + string.Join(",", s2.GetComponent<AudioSource>().clipsPlayed)); }
		foreach (var e in Engine.exceptions) Console.WriteLine("EXC " + e);
	}
	[Fact]
	public void Scratch()
	{
		Engine.RunFrames(50);
		foreach (var e in Engine.exceptions) Console.WriteLine("EXC " + e);
		foreach (var l in GUI.screen) Console.WriteLine("SCR " + l);
		Console.WriteLine("pos " + player.transform.position + " cam " + player.camTransform.position);
		Assert.Empty(Engine.exceptions);
	}
}

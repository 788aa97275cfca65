using UnityEngine;
using Xunit;

// Allies and recruits in a level with the player: recruiting through the dialog, orders from the recruit bar and
// the F-keys with the player's spoken lines, rescued citizens and the player's scripted lines, and the player traded
// for another (ReplacePlayer).
public class AlliesTests
{
	public AlliesTests()
	{
		Engine.Reset();
		LevelStatus.waypoints.Clear();
	}

	static bool OnScreen(string line) { return GUI.screen.Exists(s => s.Contains(line)); }

	[Fact]
	public void RecruitForAPriceThenOrderHimAboutAndDismissHim()
	{
		FriendlyAI soldier = null;
		RecruitFriend recruit = null;
		Player player = TestLevel.Load(() =>
		{
			recruit = AlliesBuilder.Recruiting(Object.FindObjectOfType<Player>());
			UniversalGun rifle = Object.FindObjectOfType<Player>().weapons[0].weapon;
			soldier = AlliesBuilder.Soldier("Sergeant", new Vector3(0, 0, 8), 180, rifle.bullet[0], rifle.emptyHull, EnemyBuilder.DeadBody());
		});
		AudioSource voice = player.playerSpeech.voice;

		// Seen 8 m off he asks nothing; walking up to him shows the sign above him, and Action on it without the
		// money tells the price.
		GameStatus.levelScore = 100;
		Engine.RunFrames(5);
		Assert.NotEqual("Recruit price is 500. Not enough money!", player.playerGUI.infoTextGUI.text);
		Input.SetAxis("Vertical", 1);
		for (int i = 0; i < 300 && GameObject.Find("RecruitSign(Clone)") == null; i++) Engine.RunFrames(1);
		Input.SetAxis("Vertical", 0);
		Assert.NotNull(GameObject.Find("RecruitSign(Clone)"));
		Input.Press("Action");
		Engine.RunFrames(2);
		Assert.Equal("Recruit price is 500. Not enough money!", player.playerGUI.infoTextGUI.text);
		Assert.Empty(recruit.recruitedFriends);

		// With the money, Action on the sign asks whether to recruit him.
		GameStatus.levelScore = 800;
		Input.Press("Action");
		Engine.RunFrames(2);
		Assert.True(OnScreen("Join my squad?"));
		GUI.Click("Ok");
		Engine.RunFrames(60);
		Assert.Equal(300, GameStatus.levelScore);
		Assert.Equal(new[] { soldier }, recruit.recruitedFriends);
		Assert.True(soldier.isRecruit);
		Assert.Equal(recruit.playerLostDistance, soldier.playerLostDistance);
		Assert.Contains(recruit.recruitSound[0], voice.clipsPlayed);

		// F1 opens the first recruit's orders: cease fire, said aloud with his number.
		Input.Press("f1");
		Engine.RunFrames(2);
		Assert.True(OnScreen("Cease Fire"));
		GUI.Click("Cease Fire");
		Engine.RunFrames(80);
		Assert.True(soldier.commandCease);
		Assert.Contains(player.playerSpeech.commands.ceaseFireSound, voice.clipsPlayed);
		Assert.Contains(player.playerSpeech.commands.numberedSound[0], voice.clipsPlayed);

		// His avatar on the recruit bar: move to the point clicked on the ground.
		GUI.Click("SergeantAvatar");
		Engine.RunFrames(2);
		GUI.Click("Move to ...");
		Engine.RunFrames(30);
		// Its ray passes by the player's body: only the ground takes it.
		Vector3 point = player.transform.position + new Vector3(-3, 0, 8);
		// A touch on it, as the start's command gives it, is the mouse's click.
		Vector3 screen = Camera.main.WorldToScreenPoint(point);
		foreach (string phase in new[] { "Began", "Ended" })
			Program.Run(string.Format(System.Globalization.CultureInfo.InvariantCulture, "touch {0} {1} {2}", screen.x, screen.y, phase));
		Engine.RunFrames(400);
		Assert.True(soldier.commandMove);
		Vector3 at = soldier.transform.position;
		Assert.True(new Vector2(at.x - point.x, at.z - point.z).magnitude < 2);
		Assert.Contains(player.playerSpeech.commands.thereSound, voice.clipsPlayed);

		Input.Press("f1");
		Engine.RunFrames(2);
		GUI.Click("Dismiss");
		Engine.RunFrames(80);
		Assert.Empty(recruit.recruitedFriends);
		Assert.False(soldier.isRecruit || soldier.commandMove || soldier.commandCease);
		Assert.Equal(recruit.recruitDistance, soldier.playerLostDistance);
		Assert.Contains(player.playerSpeech.commands.dismissSound, voice.clipsPlayed);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void PlayerRemarksOnTheWayAndLeadsAHostageToTheSafeZoneForTheReward()
	{
		FriendlyAI hostage = null;
		Player player = TestLevel.Load(() =>
		{
			AlliesBuilder.Recruiting(Object.FindObjectOfType<Player>());
			AlliesBuilder.SpeechSpot(new Vector3(0, 0, 4), 0);
			hostage = AlliesBuilder.Citizen("Hostage", new Vector3(4, 0, 10), 180);
			AlliesBuilder.SafeZone(new Vector3(0, 0, 14));
		});
		AudioSource voice = player.playerSpeech.voice;
		Hostages hostages = player.levelStateMachine.hostages;
		int score = GameStatus.levelScore;
		// His look: one of each kind of part.
		Transform mesh = hostage.transform.Find("Mesh");
		foreach (string part in new[] { "Face", "Hair", "Shirt", "Jeans", "Shoes" })
			Assert.Single(mesh.GetComponentsInChildren<Transform>(), p => p.name.StartsWith(part) && p.gameObject.activeSelf);

		// On the way the player says his line; the hostage follows him through the safe house door and is paid for.
		Input.SetAxis("Vertical", 1);
		for (int i = 0; i < 600 && player.transform.position.z < 20; i++) Engine.RunFrames(1);
		Input.SetAxis("Vertical", 0);
		Engine.RunFrames(300);
		Assert.Single(voice.clipsPlayed, c => c.name == "NiceView");
		Assert.Equal(hostages.savedPlayerLostDist, hostage.playerLostDistance);
		Assert.Equal("Safe", hostage.waypointsGroupName);
		Assert.Equal(score + hostages.savedHostageReward, GameStatus.levelScore);
		Assert.Equal("Citizen saved, money + 250", player.playerGUI.infoTextGUI.text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void WalkingOntoThePierHandsTheControlsToTheDiver()
	{
		Player diver = null;
		Player soldier = TestLevel.Load(() => diver = ReplacePlayerBuilder.Diver(Object.FindObjectOfType<Player>(), new Vector3(0, 0, 6), new Vector3(10, 0, 20)).playerToReplace.GetComponent<Player>());
		Engine.RunFrames(5);
		Assert.False(diver.gameObject.activeSelf);

		Input.SetAxis("Vertical", 1);
		Vector3 at = soldier.transform.position;
		for (int i = 0; i < 300 && soldier != null; i++) { at = soldier.transform.position; Engine.RunFrames(1); }
		Assert.True(soldier == null);
		Assert.True(diver.gameObject.activeInHierarchy);
		Assert.True(Vector3.Distance(diver.transform.position, at) < 0.5f);
		Assert.Same(diver.camTransform, LevelStatus.currCamera);
		Assert.Same(diver, LevelStatus.player);
		Engine.RunFrames(50);
		Input.SetAxis("Vertical", 0);
		Assert.True(diver.transform.position.z > at.z + 1);
		Assert.Empty(Engine.exceptions);
	}
}

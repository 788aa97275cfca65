using UnityEngine;
using Xunit;

// The player's auto-aim with selectable targets: the host's player in a level, two enemies ahead of him.
public class PlayerSpeechTests
{
	public PlayerSpeechTests() { Engine.Reset(); }

	// An enemy soldier: its damage script on the root, the Enemy-tagged head that is aimed at.
	static Transform EnemySoldier(string name, Vector3 position)
	{
		GameObject root = new GameObject(name);
		root.transform.position = position;
		root.AddComponent<AudioSource>();
		root.AddComponent<CharacterDamage>().dieSound = new AudioClip[0];
		GameObject head = new GameObject(name + "Head");
		head.tag = "Enemy";
		head.transform.parent = root.transform;
		head.transform.localPosition = new Vector3(0, 1.3f, 0);
		head.AddComponent<SphereCollider>().radius = 0.3f;
		return head.transform;
	}

	[Fact]
	public void AClickOnAnEnemyLocksTheAimOnIt()
	{
		Transform near = null, far = null;
		TestLevel.Load(() =>
		{
			far = EnemySoldier("Left", new Vector3(-6, 0, 8));
			near = EnemySoldier("Ahead", new Vector3(2, 0, 10));
		});
		AutoAim options = Object.FindObjectOfType<GameStatus>().autoAim;
		options.autoAiming = options.isSelectable = true;
		Engine.RunFrames(3);
		Assert.True(PlayerSpeech.enemy == near);

		Input.SetMousePosition(Camera.main.WorldToScreenPoint(far.position));
		Input.Press("mouse 0");
		Engine.RunFrames(30);
		Assert.True(PlayerSpeech.enemy == far);
		Assert.Empty(Engine.exceptions);
	}
}

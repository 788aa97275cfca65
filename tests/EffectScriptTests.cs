using UnityEngine;
using Xunit;

// The small effect scripts, each on an object as a scene holds it, run through the engine stand-in's frames.
public class EffectScriptTests
{
	public EffectScriptTests() { Engine.Reset(); }

	[Fact]
	public void MoveThisTranslatesAlongItsLocalAxesPerSecond()
	{
		GameObject go = new GameObject("mover");
		go.transform.rotation = Quaternion.Euler(0, 0, 90);
		go.AddComponent<moveThis>();
		Engine.RunFrames(50);
		Assert.Equal(-1f, go.transform.position.x, 3);
		Assert.Equal(0f, go.transform.position.y, 3);
	}

	[Fact]
	public void RotateThisTurnsByItsSpeedPerSecond()
	{
		GameObject go = new GameObject("rotor");
		go.AddComponent<rotateThis>();
		Engine.RunFrames(25);
		Assert.Equal(-Mathf.Sin(45 * Mathf.Deg2Rad), go.transform.forward.y, 3);
	}

	[Fact]
	public void DestroyThisTimedRemovesTheObjectAfterItsTime()
	{
		GameObject go = new GameObject("shell");
		go.AddComponent<destroyThisTimed>().destroyTime = 1f;
		Engine.RunFrames(49);
		Assert.True(go != null);
		Engine.RunFrames(3);
		Assert.True(go == null);
	}

	[Fact]
	public void ScaleThisTimedGrowsHoldsAndShrinksBack()
	{
		GameObject go = new GameObject("pulse");
		scaleThisTimed s = go.AddComponent<scaleThisTimed>();
		s.scale = 3; s.delayBeforeBegin = 0.5f; s.scaleUpTime = 1; s.remainScaled = 1; s.scaleDownTime = 1;
		Engine.RunFrames(20);
		Assert.Equal(1f, go.transform.localScale.x, 3);
		Engine.RunFrames(55);
		Assert.Equal(3f, go.transform.localScale.y, 3);
		Engine.RunFrames(100);
		Assert.Equal(1f, go.transform.localScale.z, 3);
	}

	[Fact]
	public void AddForceOnStartSetsTheBodyMovingForwardAfterItsDelay()
	{
		GameObject go = new GameObject("crate");
		go.transform.rotation = Quaternion.Euler(0, 90, 0);
		Rigidbody body = go.AddComponent<Rigidbody>();
		body.useGravity = false;
		AddForceOnStart push = go.AddComponent<AddForceOnStart>();
		push.fromStartDelay = 0.5f;
		Engine.RunFrames(10);
		Assert.Equal(0f, body.velocity.x, 3);
		Engine.RunFrames(20);
		Assert.Equal(5f, body.velocity.x, 3);
	}

	[Fact]
	public void LadderHidesItsTopAndTogglesItOnTheMessage()
	{
		GameObject ladder = null, top = null;
		Engine.Build(() =>
		{
			ladder = new GameObject("ladder");
			top = new GameObject("top");
			ladder.AddComponent<Ladder>().ladderTop = top;
		});
		Engine.RunFrames(1);
		Assert.False(top.activeSelf);
		ladder.SendMessage("ToggleTop");
		Assert.True(top.activeSelf);
		ladder.SendMessage("ToggleTop");
		Assert.False(top.activeSelf);
	}
}

using UnityEngine;
using Xunit;

// The ladder's top, on objects as a scene holds them, run through the engine stand-in's frames.
public class EffectScriptTests
{
	public EffectScriptTests() { Engine.Reset(); }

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

using UnityEngine;
using Xunit;

// Enemy soldiers, animals and the player turn spine and head toward what they look at: the HeadLookController
// bends its segments toward the target within their limits.
public class HeadLookControllerTests
{
	public HeadLookControllerTests() { Engine.Reset(); }

	[Fact]
	public void BendsTheSpineTowardTheTargetWithinItsLimits()
	{
		HeadLookController look = null;
		Transform head = null, target = null;
		Engine.Build(() =>
		{
			GameObject body = new GameObject("soldier");
			GameObject spine = new GameObject("spine");
			spine.transform.parent = body.transform;
			spine.transform.localPosition = new Vector3(0, 1, 0);
			head = new GameObject("head").transform;
			head.parent = spine.transform;
			head.localPosition = new Vector3(0, 0.7f, 0);

			target = new GameObject("target").transform;
			target.position = new Vector3(10, 1.7f, 0);

			look = body.AddComponent<HeadLookController>();
			look.segments = new BendingSegment[] { new BendingSegment { firstTransform = spine.transform, lastTransform = head } };
		});
		Engine.RunFrames(5);
		Assert.Equal(0f, head.forward.x, 3);

		// 90 degrees to the right: followed by 0.6 but never more than 30 behind, so 60 degrees.
		look.targetTransform = target;
		Engine.RunFrames(150);
		Assert.Equal(60f, Vector3.Angle(Vector3.forward, head.forward), 0);
		Assert.True(head.forward.x > 0);
		Engine.RunFrames(50);
		Assert.Equal(60f, Vector3.Angle(Vector3.forward, head.forward), 0);

		// Half the effect, half the turn; without a target it turns back.
		look.segments[0].effect = 0.5f;
		Engine.RunFrames(10);
		Assert.Equal(30f, Vector3.Angle(Vector3.forward, head.forward), 0);
		look.targetTransform = null;
		Engine.RunFrames(150);
		Assert.Equal(0f, Vector3.Angle(Vector3.forward, head.forward), 0);
	}
}

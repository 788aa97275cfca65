using UnityEngine;
using Xunit;

// Pickups: loot dropped by a destroyed prop bounces out, is busy (not collectable) while it moves and rests on the ground.
public class DroppableMoverTests
{
	public DroppableMoverTests() { Engine.Reset(); }

	[Fact]
	public void DroppedPickupBouncesAndRestsOnTheGround()
	{
		GameObject loot = new GameObject("medkit");
		loot.AddComponent<BoxCollider>().isTrigger = true;
		loot.AddComponent<DroppableMover>();
		Engine.MakePrefab(loot);

		Droppable crate = null;
		Engine.Build(() =>
		{
			GameObject ground = new GameObject("ground");
			ground.transform.position = new Vector3(0, -0.5f, 0);
			ground.AddComponent<BoxCollider>().size = new Vector3(100, 1, 100);

			crate = new GameObject("crate").AddComponent<Droppable>();
			crate.isRagdoll = false;
			crate.delay = 0;
			crate.dropPrefab = new DroppableMover[] { loot.GetComponent<DroppableMover>() };
		});
		Engine.RunFrames(1);

		crate.Detonate();
		Engine.RunFrames(1);
		DroppableMover drop = (DroppableMover)Object.FindObjectOfType(typeof(DroppableMover));
		Assert.NotNull(drop);
		Assert.True(drop.busy);
		Vector3 start = drop.transform.position;
		Assert.True(start.y > 1f);

		Engine.RunFrames(10);
		Assert.True(drop.busy);
		Engine.RunFrames(250);
		Assert.False(drop.busy);
		Assert.Equal(0f, drop.transform.position.y, 1);
		Vector3 rest = drop.transform.position;
		Engine.RunFrames(20);
		Assert.Equal(rest, drop.transform.position);
	}
}

using UnityEngine;
using Xunit;

// Spawning: the Spawner hands out copies from its ObjectCache in turn and takes them back instead of destroying them.
public class SpawnerTests
{
	public SpawnerTests() { Engine.Reset(); }

	[Fact]
	public void HandsOutPooledCopiesAndTakesThemBack()
	{
		GameObject prefab = Engine.MakePrefab(new GameObject("bullet"));
		Engine.Build(() =>
		{
			Spawner spawner = new GameObject("spawner").AddComponent<Spawner>();
			spawner.caches = new ObjectCache[] { new ObjectCache { prefab = prefab, cacheSize = 2 } };
		});
		Engine.RunFrames(1);

		GameObject first = Spawner.Spawn(prefab, new Vector3(1, 2, 3), Quaternion.identity);
		GameObject second = Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity);
		Assert.True(first.activeSelf && second.activeSelf);
		Assert.NotSame(first, second);
		Assert.NotSame(prefab, first);
		Assert.Equal(new Vector3(1, 2, 3), first.transform.position);

		// Taken back: inactive but not destroyed, and handed out again next.
		Spawner.Destroy(first);
		Engine.RunFrames(1);
		Assert.True(first != null);
		Assert.False(first.activeSelf);
		Assert.Same(first, Spawner.Spawn(prefab, Vector3.one, Quaternion.identity));

		// All in use: the next in turn is reused.
		GameObject third = Spawner.Spawn(prefab, Vector3.zero, Quaternion.identity);
		Assert.True(third == first || third == second);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Transform)).Length - 1);
	}
}

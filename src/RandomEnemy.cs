using System;
using UnityEngine;

/// <summary>
/// One wave setup of an EnemyRespawn: a RandomMassEnemy's prefabs, points, effects and waypoint groups, laid out
/// around the picked point either on a circle of radius or in a gridX by gridY grid of spacing.
/// </summary>
[Serializable]
public class RandomEnemy : RandomMassEnemy {

	/// <summary>
	/// Off: one of each prefab on a circle of radius. On: gridX * gridY random prefabs, spacing apart.
	/// </summary>
	public bool spawnInGrid;
	public int gridX = 1;
	public int gridY = 1;
	public float radius = 2.0f;
	public float spacing = 2.0f;
}

using System;
using UnityEngine;

/// <summary>
/// One wave setup of an EnemyRespawn: the prefabs, where they appear and how they are laid out
/// around the picked point, either on a circle of radius or in a gridX by gridY grid of spacing.
/// </summary>
[Serializable]
public class RandomEnemy {

	public GameObject[] enemyPrefab;

	public GameObject respawnEffect;
	public AudioClip respawnSound;
	public float respawnVolume = 1.0f;

	public GameObject[] respawnPoint;
	public GameObject[] invSpawnPoint;
	
	public float respawnDelayMin;
	public float respawnDelayMax;

	/// <summary>
	/// Off: one of each prefab on a circle of radius. On: gridX * gridY random prefabs, spacing apart.
	/// </summary>
	public bool spawnInGrid;
	public int gridX = 1;
	public int gridY = 1;
	public float radius = 2.0f;
	public float spacing = 2.0f;

	/// <summary>
	/// Defaults to the single group "Shared".
	/// </summary>
	public string[] waypointsGroupName = new string[] {"Shared"};
}

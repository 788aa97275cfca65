/*
 * Inspector settings for random mass enemy spawning: prefabs, spawn points, spawn effect and
 * sound, delay range, enemy count bounds, starting count, rate, and waypoint group names, which
 * default to the Shared group.
 */
using System;
using UnityEngine;

[Serializable]
public class RandomMassEnemy {

	public GameObject[] enemyPrefab;

	public GameObject respawnEffect;
	public AudioClip respawnSound;
	public float respawnVolume = 1.0f;

	public GameObject[] respawnPoint;
	public GameObject[] invSpawnPoint;
	
	public float respawnDelayMin;
	public float respawnDelayMax;

	public int minNumberOfEnemies = 12;
	public int maxNumberOfEnemies = 12;
	
	public int startRateEnemies = 6;

	public float respawnRate = 3.0f;

	public string[] waypointsGroupName = new string[] {"Shared"};
}

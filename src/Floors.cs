/*
 * Pairs a height threshold with the map texture the radar shows while the player is above it.
 */
using System;
using UnityEngine;

[Serializable]
public class Floors {
	public float floorHeight;
	public Texture floorTexture;
}

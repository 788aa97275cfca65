/*
 * Serializable container of player survival settings: health with optional regeneration, oxygen
 * for underwater damage, food for hunger damage, armor and lives with their prices and textures,
 * death handling values, and sounds. It has no methods, only data.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerHealth {

	public float maximumHitPoints = 100.0f;
	public float hitPoints = 100.0f;

	public bool healthAffectsSpeed = true;
	public bool regenerateHealth = true;
	public float regeneratingSpeed = 2.0f;
	
	public bool underwaterDamage = true;
	public float maxOxigenAmount = 100.0f;
	public float oxigenAmount = 100.0f;
	public float oxigenSpeed = 5.0f;
	
	public bool hungerDamage;
	public float maxFoodAmount = 100.0f;
	public float foodAmount = 100.0f;
	public float foodSpeed = 0.05f;
	
	public bool hasArmor;
	public float maxArmor = 100f;
	public float armor = 100f;
	public int armorPrice;
	public Texture armorTexture;
	public GameObject armorObject;
	
	public int lives = 5;
	public int lifePrice;
	
	public Texture lifeTexture;
	
	public Transform deadReplacement;
	public float deadOffsetY;
	
	public float deadTime = 3.0f;
	public bool deathSlowsTime = true;
	
	public AudioClip painLittle;
	public AudioClip painBig;
	
	public AudioClip gaspLittle;
	public AudioClip gaspBig;
	
	public AudioClip breathSound;
	
	public AudioClip damageFX;
	public AudioClip explosionFX;
	
	public AudioClip[] dieSound;

	/// <summary>
	/// The fields from here on are runtime state. NonSerialized keeps Unity from saving them, so
	/// each starts from its initializer, with the fractions at 1 meaning full.
	/// </summary>
	[NonSerialized]
	public float healthFraction = 1.0f;
	[NonSerialized]
	public float foodFraction = 1.0f;
	[NonSerialized]
	public float armorFraction = 1.0f;

	[NonSerialized]
	public float currAmount;

	[NonSerialized]
	public GameObject damageFXgo;
	[NonSerialized]
	public AudioSource damageFXau;
	
	[NonSerialized]
	public float currFXVolume = 1.0f;
	[NonSerialized]
	public float currListenerVolume = 1.0f;
	
	[NonSerialized]
	public bool explosion;
}

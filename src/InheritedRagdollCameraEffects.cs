using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Camera/Inherited Ragdoll Camera Effects")]

public class InheritedRagdollCameraEffects : MonoBehaviour
{
	// Attach this script to the Ragdoll Camera to inherit some of the Camera Effects of the player's current camera.
	public string[] inheritedEffects = new string[] {"MobileBloom", "ColoredNoise", "DepthOfField34"};

    private Player player; // All active player variables and references go here.
	private Transform playerCamera;

    public virtual void Start()
    {
        // Effect states are copied once, at Start. Later toggles on the player camera are not
        // mirrored.
        player = LevelStatus.player;
		// If FPS Cam is currently active, we use it, otherwise, we use TPS Cam.
		playerCamera = (player.fpsCam != null) ? player.fpsCam.transform : player.tpsCam.transform;
		// Enable only the effects that the player is using at the moment.
		foreach (string effect in inheritedEffects) 
		{
			// Lookup is by type name. A name missing on either camera is skipped, and only the
			// enabled flag is copied, not the settings.
			MonoBehaviour ragdollEff = GetComponent(effect) as MonoBehaviour; 
			MonoBehaviour playerEff = playerCamera.GetComponent(effect) as MonoBehaviour; 
			if(ragdollEff != null && playerEff != null)
			{
				ragdollEff.enabled = playerEff.enabled; 
			}
		}
    }
}

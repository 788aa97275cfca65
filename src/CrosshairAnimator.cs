using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/Crosshair Animator")]
[RequireComponent(typeof (GUITexture))]

public class CrosshairAnimator : MonoBehaviour
{	
	// Sets the min/max size of the crosshair.
	public float minSize = 32.0f;
	public float maxSize = 64.0f;
	// Change the smoothTime to set an overall change to the speed of the animation.
	public float smoothTime = 0.15f;
	// The transform of the crosshair.
	[NonSerialized]
	public static Transform t;
	// Crosshair is displayed as a GUI texture.
	private GUITexture gui;
	// The instance of the current weapon.
	private UniversalGun weapon;
	// The current size of the crosshair.
	private float crosshairSize;
	// For calculate the crosshair size while firing or if the player is running.
	private float growingSize;
	// Used to animate the crosshair.
	private float animSpeed;

    // Get references.
    public virtual void Start()
    {
		// t is static and shared, so the last CrosshairAnimator to run Start owns it. TPSCamera
		// moves the crosshair through this field, so Start must run before TPSCamera's LateUpdate
		// reads it.
		t = transform;
        gui = GetComponent<GUITexture>();
		// Always position the crosshair in the middle of the screen.
		t.position = new Vector3(0.5f, 0.5f, 0.0f);
		// We don't need to scale the crosshair texture.
		t.localScale = Vector3.zero;
		// Define the size for the GUI texture based on its minsize.
		gui.pixelInset = new Rect(-minSize * 0.5f, -minSize * 0.5f, minSize, minSize);
    }

    // Animate the crosshair.
    public virtual void LateUpdate()
    {
		// Get the weapon info.
		weapon = LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon;		
	
		// The crosshair animates in three different ways, when we are walking, firing or running.
		if(weapon && weapon.nextFireTime >= Time.time || Input.GetButtonDown("Crouch") || 
		!LevelStatus.player.controller.isGrounded || !(LevelStatus.player.controller.velocity.magnitude <= 0.6f))
		{
			// Calculate crosshair size based on inaccuracy and max size of the crosshair.
			growingSize = maxSize + maxSize*(weapon ? weapon.inaccuracy : 1.0f) * 0.5f;
			
			if(weapon && weapon.m_LastFrameShot == Time.frameCount)
			{
				// The size jumps, without smoothing, to 125% of growingSize on the frame a shot is
				// fired. Example: maxSize 64 and inaccuracy 0.5 give growingSize 64 + 16 = 80, so
				// the kick is 100, times guiMult.
				crosshairSize = (growingSize + growingSize * 0.25f) * GameStatus.guiMult;
			}
			else if(weapon && weapon.nextFireTime >= Time.time && weapon.burstMode != BurstMode.Single)
			{
				// SmoothDamp starts from the width currently shown, and animSpeed carries the
				// velocity between frames, so all three targets share one continuous animation.
				crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, growingSize * GameStatus.guiMult, ref animSpeed, smoothTime);
			}
			else
			{
				crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, maxSize * GameStatus.guiMult, ref animSpeed, smoothTime);
			}				
		}
		else
		{
			// Standing still and grounded with no recent shot shrinks the crosshair back toward
			// minSize.
			crosshairSize = Mathf.SmoothDamp(gui.pixelInset.width, minSize * GameStatus.guiMult, ref animSpeed, smoothTime);
		}
		
		// Set and update the GUI texture size.
		gui.pixelInset = new Rect(-crosshairSize * 0.5f, -crosshairSize * 0.5f, crosshairSize, crosshairSize);
    }
}

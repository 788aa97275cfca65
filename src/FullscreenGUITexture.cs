/*
 * Fills the screen with a GUITexture while keeping the texture's aspect ratio, either fitting it
 * wholly inside (inscribed) or covering the screen. Start centres the object and zeroes its x/y
 * scale, so only the pixel inset sets the size, and it reads the aspect ratio once. Update then
 * reapplies the fit every frame while the GUITexture is enabled, which also follows resolution
 * changes.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(GUITexture))]
[AddComponentMenu("Shooter Engine/GUI/Fullscreen GUITexture")]
public class FullscreenGUITexture : MonoBehaviour
{
    public bool inscribed = true ;
    public Camera onlySpecificCamera ;
    private GUITexture gui ;
    private float textureAspect ;
    public virtual void Start ()
    {
        transform.position = new Vector3(0.5f, 0.5f, - 1);
        transform.localScale = new Vector3(0, 0, 1);
        gui = (GUITexture)GetComponent(typeof(GUITexture));
        if (gui.texture != null)
        {
            Rect inset = gui.pixelInset;
            inset.width = gui.texture.width;
            inset.height = gui.texture.height;
            gui.pixelInset = inset;
        }
        // With no texture assigned, the aspect ratio comes from the inset set in the inspector.
        textureAspect = gui.pixelInset.width / gui.pixelInset.height;
        SetTexture();
    }
    
    public virtual void Update ()
    {
        if (onlySpecificCamera != null)
        {
            // When a camera is given, the texture shows only while that camera is Camera.main.
            gui.enabled = onlySpecificCamera == Camera.main;
        }
        if (gui.enabled)
        {
            SetTexture();
        }
    }
    
    public virtual void SetTexture ()
    {
        float screenWidth = ((float )(Screen.width));
        float screenHeight = ((float )(Screen.height));
        float screenAspect = screenWidth / screenHeight;
        float wScaled ;
        float hScaled ;
        // Take a 4:3 texture on a 1920x1080 screen. Inscribed, the wider screen lets the height
        // lead, giving 1440x1080 with side bars. Not inscribed, the width leads, giving 1920x1440
        // and cropping the top and bottom.
        if (!inscribed ? screenAspect < textureAspect : screenAspect > textureAspect)
        {
            wScaled = Screen.height * textureAspect;
            hScaled = ((float )(Screen.height));
        }
        else
        {
            wScaled = ((float )(Screen.width));
            hScaled = Screen.width / textureAspect;
        }
        // Negative half-size offsets centre the inset on the (0.5, 0.5) position set in Start.
        gui.pixelInset = new Rect(- wScaled * 0.5f, - hScaled * 0.5f, wScaled, hScaled);
    }
}

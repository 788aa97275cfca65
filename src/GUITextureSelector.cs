/*
 * Picks a GUITexture image once in Awake according to the screen's aspect ratio.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUITexture Selector")]
public class GUITextureSelector : MonoBehaviour
{
    public ImageSelect[] imageSelect = new ImageSelect[(1)] ;
    private GUITexture gui ;
    public virtual void Awake ()
    {
        gui = (GUITexture)GetComponent(typeof(GUITexture));
        // Without a GUITexture on this object, nothing is selected.
        if (gui != null)
        {
            SelectTexture();
        }
    }
    
    public virtual void SelectTexture ()
    {
        float screenWidth = Screen.width;
        float screenHeight = Screen.height;
        float screenAspect = screenWidth / screenHeight;
        {
            // Every entry whose aspectRatio is at most the screen's assigns its image, so the last
            // qualifying entry in array order wins. On a 1.78 screen with entries 1.33 then 1.6,
            // the 1.6 image stays. If no entry qualifies, the texture is left unchanged.
            for (int i = 0; i < imageSelect.Length; ++i)
            {
                if (!(screenAspect < imageSelect [i].aspectRatio))
                {
                    gui.texture = imageSelect [i].image;
                }
            }
        }
    }
}

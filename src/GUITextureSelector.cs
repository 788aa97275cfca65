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
        if (gui != null)
        {
            SelectTexture();
        }
    }
    
    public virtual void SelectTexture ()
    {
        float w1 = ((float )(Screen.width));
        float h2 = ((float )(Screen.height));
        float tK1 = w1 / h2;
        ImageSelect[] images = imageSelect;
        {
            int count = images.Length;
            for (int i = 0; i < count; ++i)
            {
                // Entries are checked in order, and the last one whose ratio the screen meets
                // wins, so list them in ascending ratio. If none match, the texture stays
                // unchanged.
                if (!(tK1 < images [i].aspectRatio))
                {
                    gui.texture = images [i].image;
                }
            }
        }
    }
}

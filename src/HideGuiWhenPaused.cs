/*
 * Responds to DidPause by disabling this object's GUITexture, GUIText and Camera while paused and
 * enabling them otherwise; each is touched only if present.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/Hide GUI When Paused")]
public class HideGuiWhenPaused : MonoBehaviour
{
    public bool showInHeadsetMode = true ;
    public virtual void DidPause (bool pause )
    {
        // In headset mode with showInHeadsetMode off, an unpause is treated as a pause, so these
        // elements stay hidden.
        if (!showInHeadsetMode && GameStatus.headsetMode && !pause)
        {
            pause = true;
        }
        if (((bool )(GetComponent(typeof(GUITexture)))))
        {
            GetComponent<GUITexture>().enabled = !pause;
        }
        if (((bool )(GetComponent(typeof(GUIText)))))
        {
            GetComponent<GUIText>().enabled = !pause;
        }
        if (((bool )(GetComponent(typeof(Camera)))))
        {
            GetComponent<Camera>().enabled = !pause;
        }
    }
}

/*
 * Fades a GUITexture's alpha between 0 and 0.5 over fadeDuration seconds. Each Fade call advances
 * by one frame's deltaTime, so the caller must call Fade every frame for as long as the fade
 * should run. A single timeLeft countdown serves both directions and is reset to fadeDuration once
 * the target alpha has been reached.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/Fade GUITexture")]
[RequireComponent(typeof(GUITexture))]
public class FadeGUITexture : MonoBehaviour
{
    public float fadeDuration = 0.5f ;
    private GUITexture gui ;
    private float timeLeft ;
    public virtual void Awake ()
    {
        gui = (GUITexture)GetComponent(typeof(GUITexture));
        timeLeft = fadeDuration;
    }
    
    public virtual void Fade (bool direction )
    {
        float timeRatio ;
        float addA ;
        float subA ;
        Color color ;
        if (direction)
        {
            if (!(gui.color.a >= 0.5f))
            {
                timeLeft -= Time.deltaTime;
                timeRatio = timeLeft / fadeDuration;
                // With fadeDuration 0.5, after 0.25 s timeLeft is 0.25 and the ratio is 0.5,
                // giving alpha 0.25. Alpha ramps from 0 toward 0.5.
                addA = 0.5f - timeRatio * 0.5f;
                color = gui.color;
                color.a = addA;
                gui.color = color;
            }
            else
            {
                // timeLeft can go negative, so the last step may overshoot 0.5 or drop below 0.
                // The following call sees the limit and restarts the timer here.
                timeLeft = fadeDuration;
            }
        }
        else
        {
            if (!(gui.color.a <= 0))
            {
                timeLeft -= Time.deltaTime;
                timeRatio = timeLeft / fadeDuration;
                subA = timeRatio * 0.5f;
                color = gui.color;
                color.a = subA;
                gui.color = color;
            }
            else
            {
                timeLeft = fadeDuration;
            }
        }
    }
}

/*
 * FPS counter toggled with the 0 key. While shown, it adds up a per-frame rate every frame. Every
 * updateInterval seconds it writes the average to the GUIText with two decimals, then clears the
 * sums. While hidden, the text is blanked each frame.
 */
using UnityEngine;
using System;
using Boo.Lang.Runtime;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/FPS Counter")]
[RequireComponent(typeof(GUIText))]
public class FramesPerSecond : MonoBehaviour
{
    public float updateInterval = 0.5f ;
    public bool show ;
    private GUIText gui ;
    private float accum ;
    private int frames ;
    private float timeleft ;
    public virtual void Start ()
    {
        gui = (GUIText)GetComponent(typeof(GUIText));
        timeleft = updateInterval;
    }
    
    public virtual void Update ()
    {
        string prefix ;
        string average ;
        if (Input.GetKeyDown("0"))
        {
            show = !show;
        }
        if (show)
        {
            timeleft -= Time.deltaTime;
            // deltaTime already includes timeScale, so dividing timeScale by it gives the unscaled
            // frame rate. A 0.02 s real frame adds 50.
            accum += Time.timeScale / Time.deltaTime;
            ++frames;
            if (!(timeleft > 0))
            {
                prefix = string.Empty ;
                // The f2 format rounds to two decimals, for example 50 frames summing to 2987.4
                // show as 59.75.
                average = ((accum / frames)).ToString("f2") ;
                gui.text = RuntimeServices.op_Addition(prefix, average);
                timeleft = updateInterval;
                accum = 0;
                frames = 0;
            }
        }
        else
        {
            gui.text = string.Empty;
        }
    }
}

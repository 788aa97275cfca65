/*
 * Writes frame time, current frames per second and a running average to a GUIText once per second
 * of real time, in the editor as well as in play.
 */
using System;
using UnityEngine;

[Serializable]
[ExecuteInEditMode]
public class ShowFps : MonoBehaviour {
	
	GUIText gui;
    float updateInterval = 1.0f;
    double lastInterval;
    int frames = 0;
    int framesavtick = 0;
    float framesav = 0;
	
	public void Start () {
		gui = GetComponent <GUIText>();
		
		lastInterval = Time.realtimeSinceStartup;
        frames = 0;

		framesav = 0;
	}
	
	public void Update () {
		frames++;
		float timeNow = Time.realtimeSinceStartup;
	
		if(timeNow > lastInterval + updateInterval) {
			// Divides the frames counted since the last report by the real time elapsed: 90 frames
			// in 1.5 s give 60 FPS and 16.7 ms. The average is the plain mean of these
			// per-interval readings.
			float fps = (float)(frames / (timeNow - lastInterval));
            float ms = 1000.0f / Mathf.Max(fps, 0.00001f);
            
			framesavtick++;
			framesav += fps;
			float fpsavg = framesav / framesavtick;

            gui.text = ms.ToString("f1") + "ms " + fps.ToString("f2") +
						"FPS     AvgFPS : " + fpsavg.ToString("f2");
            frames = 0;
            lastInterval = timeNow;
        }
	}
}

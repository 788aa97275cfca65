using System;
using UnityEngine;

// Simple script to control the Time.timeScale in realtime for slow motion. The pitch of all audio sources not tagged with excludeTag follows the time scale.

// To use this script just place it in the scene e.g. at the main camera. Then press the [+] and [-] keys to control the game time. It will affect (slow down) all scripts that rely on the Time.timeScale and Time.deltaTime variables .

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Slow Motion")]
public class SlowMo : MonoBehaviour
{
    public float timeMultiplier = 1f;
    public float smoothTime = 0.8f;
    public string excludeTag = "InCamera";
    private bool adjusted = false;
    private float timeScaleVelocity;

    public virtual void Update()
    {
        // Skipped while paused so the smoothing neither stalls nor resumes a paused game.
        if ((Time.deltaTime == 0) || (Time.timeScale == 0)) { return; }

        if (adjusted)
        {
            // SmoothDamp uses deltaTime, which itself shrinks with timeScale, so the approach
            // slows as the game slows.
            float timeScale = Mathf.SmoothDamp(Time.timeScale, timeMultiplier, ref timeScaleVelocity, smoothTime);
            Time.timeScale = timeScale;
            // Scans the whole scene every frame while adjusting.
            AudioSource[] audioSources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[]; // Adjust audio source pitch according to time scale 

            foreach (AudioSource audioSource in audioSources)            {                if (!audioSource.CompareTag(excludeTag))                {                    audioSource.pitch = Time.timeScale;                }            }


            // Snaps to exactly 1 once within 5 percent, since SmoothDamp only approaches the
            // target asymptotically.
            if ((Time.timeScale > 0.95f) && (Time.timeScale < 1.05f) && (timeMultiplier == 1))
            {
                Time.timeScale = 1;

                foreach (AudioSource audioSource in audioSources)
                {
                    // This reset also reaches sources with excludeTag, unlike the loop above.
                    audioSource.pitch = 1f;
                }

                adjusted = false;
            }
        }
        else
        {
            if (timeMultiplier != 1f)
            {
                adjusted = true;
            }
        }
        // Control the timeMultiplier variable with the keyboard
        if (Input.GetKeyDown("[+]"))
        {
            // Halving and doubling keep the multiplier within 0.125 to 1: 1, 0.5, 0.25, 0.125.
            timeMultiplier *= 2;

            if (timeMultiplier > 1f)
            {
                timeMultiplier = 1f;
            }
        }

        if (Input.GetKeyDown("[-]"))
        {
            timeMultiplier /= 2;

            if (timeMultiplier < 0.125f)
            {
                timeMultiplier = 0.125f;
            }
        }

    }
}

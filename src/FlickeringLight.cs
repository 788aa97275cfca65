/*
 * Each frame this script turns the required Light on or off from the sky system's night window,
 * the quality level and a global light switch. While the light is on, its color is the starting
 * color scaled by EvalWave. EvalWave returns 1 on most frames. With chance flickeringProbability
 * it returns a random level instead, and on some of those frames it plays a random clip through an
 * optional AudioSource.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Light))]
[AddComponentMenu("Shooter Engine/Misc/Flickering Light")]
public class FlickeringLight : MonoBehaviour
{
    /// <summary>
    /// Offset added to the random flicker level; with amplitude it sets the range base−amplitude to
    /// base+amplitude.
    /// </summary>
    public float @base = 0f;
    public float amplitude = 1f;
    public float phase = 0f;
    public float frequency = 0.5f;
    public float flickeringProbability = 0.05f;
    public float soundProbability = 0.5f;
    public AudioClip[] sounds;
    private Light l = null;
    private AudioSource au = null;
    /// <summary>
    /// Captured once in Start; every frame scales this color, so repeated flicker never compounds.
    /// </summary>
    private Color originalColor;
    private float originalVolume;
    /// <summary>
    /// Starts true, so with no sky system the light stays switched on.
    /// </summary>
    private bool switched = true;

    public virtual void Start()
    {
        l = GetComponent<Light>();
        originalColor = l.color;
        au = GetComponent<AudioSource>();

        if (au != null)
        {
            originalVolume = au.volume;
        }


    }



    public virtual void Update()
    {
        if (LevelStatus.skySystem != null)
        {
            // When nightStart < nightEnd, the window is the span between them. Otherwise it wraps
            // past midnight. With start 0.8 and end 0.2, times 0.9 and 0.1 are night and 0.5 is
            // not.
            switched = LevelStatus.skySystem.nightStart < LevelStatus.skySystem.nightEnd ? LevelStatus.skySystem.time >= LevelStatus.skySystem.nightStart && LevelStatus.skySystem.time <= LevelStatus.skySystem.nightEnd : LevelStatus.skySystem.time >= LevelStatus.skySystem.nightStart || LevelStatus.skySystem.time <= LevelStatus.skySystem.nightEnd;
        }

        l.enabled = switched && (QualitySettings.GetQualityLevel() >= LevelStatus.gameStatus.minLightsQualityLevel) && GameStatus.enableLights;

        // A disabled light keeps its last color; the next enabled frame overwrites it.
        if (l.enabled) { l.color = originalColor * EvalWave(); }
    }



    public virtual float EvalWave()
    {
        float w;
        float x;
        float v;

        // With the default 0.05, roughly one frame in twenty flickers.
        if ((UnityEngine.Random.value <= flickeringProbability))
        {
            if ((au != null) && (sounds.Length != 0))
            {
                if ((UnityEngine.Random.value <= soundProbability))
                {
                    au.volume = originalVolume;

                    if (!au.isPlaying)
                    {
                        au.PlayOneShot(sounds[UnityEngine.Random.Range(0, sounds.Length)], originalVolume);
                    }
                }
                else
                {
                    // A flicker frame that skips sound mutes the source, cutting off any clip
                    // still playing.
                    au.volume = 0f;
                }
            }

            w = (Time.time + phase) * frequency;
            w -= Mathf.Floor(w);
            // x is uniform in [-1, 1]; with base 0 and amplitude 1, x = 0.4 gives 40% of the
            // original color.
            x = 1f - (UnityEngine.Random.value * 2f);
            v = (x * amplitude) + @base;
        }
        else
        {
            v = 1f;
        }

        return v;
    }

}

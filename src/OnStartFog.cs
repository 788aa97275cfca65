/*
 * Runs a one-off fog pulse at scene start. After fromStartDelay seconds, density rises to
 * fogDensity over half a second, holds for a tenth of fogTime, then returns to the original
 * density over fogTime. Until that ends and used is set, Update writes the target density each
 * frame, or the underwater density while below water.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class OnStartFog : MonoBehaviour
{
    public float fromStartDelay = 16.5f;
    public float fogDensity = 0.12f;
    public float fogTime = 60.0f;
    private UnderwaterEffects underwaterScript;
    private float underwaterFogDensity;
    private float originalFogDensity;
    private float desuredFogDensity;
    private bool used;

    public virtual void Start()
    {
        underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
        RenderSettings.fog = true;
        originalFogDensity = RenderSettings.fogDensity;
        desuredFogDensity = originalFogDensity;
        if (underwaterScript != null) {
            underwaterFogDensity = underwaterScript.uDensity;
        }
        StartCoroutine(Fog());
    }

    public virtual void Update()
    {
        if (!used) {
            RenderSettings.fogDensity = (((underwaterScript != null) && underwaterScript.belowWater) ? underwaterFogDensity : desuredFogDensity);
        }
    }

    public virtual IEnumerator Fog()
    {
        yield return new WaitForSeconds(fromStartDelay);
        yield return StartCoroutine(DownFog(originalFogDensity, fogDensity, 0.5f));
        yield return new WaitForSeconds(fogTime * 0.1f);
        yield return StartCoroutine(DownFog(fogDensity, originalFogDensity, fogTime));
        used = true;
    }

    public virtual IEnumerator DownFog(float startFog, float endFog, float time)
    {
        float endTime = Time.time + time;
        // This is a per-second rate that lands on endFog after time seconds. For example, 0.12
        // down to 0.02 over 10 s is 0.01 per second; a negative step makes density rise.
        float secondStep = (startFog - endFog) / time;
        desuredFogDensity = startFog;
        while (endTime > Time.time) {
            desuredFogDensity -= secondStep * Time.deltaTime;
            yield return null;
        }
        // Snaps to the exact end value, since frame steps rarely sum to it.
        desuredFogDensity = endFog;
    }

}

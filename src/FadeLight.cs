/*
 * Each time it is enabled, fades the light out after a delay and switches it off at zero
 * intensity, then restores the intensity on disable. When lights are disabled globally, it turns
 * the light and itself off, and without a Light it removes itself.
 */
using UnityEngine;

[System.Serializable]
public class FadeLight : MonoBehaviour {

	public float delay = 0.3f;
	public float fadeTime = 0.5f;
	
	Light fadingLight;
	
	float fadeSpeed;
	
	float delayLeft;
	
	float originalIntensity;
	
	public virtual void OnEnable () {
		
		fadingLight = GetComponent<Light>();
		if (!GameStatus.enableLights) {
			if (fadingLight != null) {
				fadingLight.enabled = false;
			}
			enabled = false;
			return;
		}
		
		if (fadingLight == null) {
			Destroy(this);
			return;
		}
		
		fadingLight.enabled = true;
		originalIntensity = fadingLight.intensity;
		delayLeft = delay;

		fadeTime = Mathf.Abs(fadeTime);
		if (fadeTime > 0) {
			// Intensity 2 over a fadeTime of 0.5 gives 4 per second, and a fadeTime of zero fades
			// the full intensity over one second.
			fadeSpeed = originalIntensity / fadeTime;
		}
		else {
			fadeSpeed = originalIntensity;
		}
		
	}

	public virtual void OnDisable () {
		
		// Intensity is restored so a pooled light starts bright again; OnEnable restarts the delay.
		fadingLight.intensity = originalIntensity;
	
	}

	public virtual void Update () {
		
		if (delayLeft > 0) {
			delayLeft -= Time.deltaTime;
		}
		else if (fadingLight.intensity > 0) {
			fadingLight.intensity = fadingLight.intensity - fadeSpeed * Time.deltaTime;
			if (fadingLight.intensity <= 0) {
				fadingLight.enabled = false;
			}
		}
		
	}
	
}

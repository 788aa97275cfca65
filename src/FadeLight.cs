using UnityEngine;

[System.Serializable]
public class FadeLight : MonoBehaviour {

	public float delay = 0.3f;
	public float fadeTime = 0.5f;
	
	Light l;
	
	float fadeSpeed;
	
	float delayLeft;
	
	float originalIntensity;
	
	public virtual void OnEnable () {
		
		l = GetComponent<Light>();
		if (!GameStatus.enableLights) {
			if (l != null) {
				l.enabled = false;
			}
			// With lights off globally, the light is hidden and no fade runs.
			enabled = false;
			return;
		}
		
		if (l == null) {
			Destroy(this);
			return;
		}
		
		l.enabled = true;
		originalIntensity = l.intensity;
		delayLeft = delay;

		fadeTime = Mathf.Abs(fadeTime);
		if (fadeTime > 0) {
			// Linear fade: for example, an intensity of 2 over 0.5 s fades at 4 per second. A zero
			// fade time gives a one-second fade.
			fadeSpeed = originalIntensity / fadeTime;
		}
		else {
			fadeSpeed = originalIntensity;
		}
		
	}

	public virtual void OnDisable () {
		
		// Intensity is restored so a pooled light starts bright again; OnEnable restarts the delay.
		l.intensity = originalIntensity;
	
	}

	public virtual void Update () {
		
		if (delayLeft > 0) {
			delayLeft -= Time.deltaTime;
		}
		else if (l.intensity > 0) {
			l.intensity = l.intensity - fadeSpeed * Time.deltaTime;
			if (l.intensity <= 0) {
				l.enabled = false;
			}
		}
		
	}
	
}

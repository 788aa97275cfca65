/*
 * Shows text on a GUIText and, once Fade is called, keeps it for liveTime seconds. It then lowers
 * the material alpha smoothly over fadeTime and clears the text, restoring the original alpha for
 * the next message. Fade, Update and ResetText share the time counter and the fade and isFading
 * flags.
 */
using System;
using UnityEngine;

[AddComponentMenu("Shooter Engine/GUI/Timed Fade Text")]
[Serializable]
[RequireComponent(typeof(GUIText))]
public class TimedFadeText : MonoBehaviour {
	
	public float liveTime = 5.0f;
	public float fadeTime = 2.0f;
	private GUIText gui;
	private float time;
	private float startAlpha = 1.0f;

	private bool isFading;
	private bool fade;
	
	public void Awake() {
		gui = GetComponent <GUIText>();
		// Alpha is read and written through the material, so without one the component turns
		// itself off.
		if (!gui.material) {
			Debug.Log("TimedFadeText script requires a material assigned to GUIText component!");
			enabled = false;
		} else {
			startAlpha = gui.material.color.a;
		}
	}
	
	public void Update() {
		if (fade) {
			time += Time.deltaTime;
		}
		if (isFading) {
			// Resetting before the alpha is computed means the last frame writes the alpha for
			// time 0, which is startAlpha, onto text that is already empty.
			if (time >= fadeTime) {
				ResetText();
			}

			float alpha = CalculateAlpha();
			Color color = gui.material.color;
			color.a = alpha;
			gui.material.color = color;
		}
		else if (time >= liveTime) {
			isFading = true;
			time = 0;
		}
	}
	
	public void Fade(string textToDisplay)	{
		ResetText();
		gui.text = textToDisplay;
		fade = true;
	}
	
	public void ResetText() {
		gui.text = string.Empty;
		Color color = gui.material.color;
		color.a = startAlpha;
		gui.material.color = color;
		fade = false;
		time = 0;
		isFading = false;
	}

	public float CalculateAlpha() {
		// With fadeTime 2 and time 0.5, l is 0.75 and SmoothStep gives about 0.84 of startAlpha.
		float l = Mathf.Clamp01((fadeTime - time) / fadeTime);
		float alpha = Mathf.SmoothStep(0, startAlpha, l);
		
		return alpha;
	}
}

using UnityEngine;

[System.Serializable]
public class scaleThisTimed : MonoBehaviour {
	public float scale;
	public float delayBeforeBegin;
	public float scaleUpTime;
	public float remainScaled;
	public float scaleDownTime;
	private Vector3 originalScale;
	private float timer;
	public virtual void Start () {
		originalScale = transform.localScale;
	}
	public virtual void Update () {
		// Waits delayBeforeBegin, grows to scale times the original size over scaleUpTime, holds it for
		// remainScaled, then shrinks back over scaleDownTime.
		timer += Time.deltaTime;
		float t = timer - delayBeforeBegin;
		float amount;
		if (t < 0) amount = 0;
		else if (t < scaleUpTime) amount = t / scaleUpTime;
		else if (t < scaleUpTime + remainScaled) amount = 1;
		else if (scaleDownTime > 0) amount = 1 - Mathf.Clamp01((t - scaleUpTime - remainScaled) / scaleDownTime);
		else amount = 0;
		transform.localScale = Vector3.Lerp(originalScale, originalScale * scale, amount);
	}
}

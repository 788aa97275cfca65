/*
 * Moves the object with randomized starting speeds plus constant forces, optional dampening and
 * accumulating gravity. Gravity is applied in world space separately from the local movement, so
 * it always pulls along world Y whatever the object's rotation.
 */
using UnityEngine;

[System.Serializable]
public class moveThisAdvanced : MonoBehaviour {
	public float translationSpeedX;
	public float translationSpeedY = 1;
	public float translationSpeedZ;
	public float translationSpeedXRnd;
	public float translationSpeedYRnd;
	public float translationSpeedZRnd;
	public float forceX;
	public float forceY;
	public float forceZ;
	public float forceXRnd;
	public float forceYRnd;
	public float forceZRnd;
	public float gravity = -10.0f;
	public float dampening = 1.0f;
	private float dampeningTargetAtNextSecond;
	private float dampeningTime;
	public float speedTreshold = 0.001f;
	private float gravityAdd;
	public virtual void Start () {
		// Each random part adds a uniform offset between minus and plus half its value. For
		// example, a forceXRnd of 4 adds between -2 and 2.
		forceX += Random.value * forceXRnd - forceXRnd/2;
		forceY += Random.value * forceYRnd - forceYRnd/2;
		forceZ += Random.value * forceZRnd - forceZRnd/2;
		translationSpeedX += translationSpeedXRnd * Random.value - translationSpeedXRnd/2;
		translationSpeedY += translationSpeedYRnd * Random.value - translationSpeedYRnd/2;
		translationSpeedZ += translationSpeedZRnd * Random.value - translationSpeedZRnd/2;
	}
	public virtual void Update () {
		// Speeds below the threshold snap to zero before the forces are added.
		if (Mathf.Abs(translationSpeedX) < speedTreshold) { translationSpeedX = 0; }
		if (Mathf.Abs(translationSpeedY) < speedTreshold) { translationSpeedY = 0; }
		if (Mathf.Abs(translationSpeedZ) < speedTreshold) { translationSpeedZ = 0; }
		translationSpeedX += Time.deltaTime * forceX;
		translationSpeedY += Time.deltaTime * forceY;
		translationSpeedZ += Time.deltaTime * forceZ;
		dampeningTime += Time.deltaTime;
		dampeningTargetAtNextSecond = translationSpeedX * (dampening);
		// Lerp clamps its t, so once dampeningTime reaches one second the speed is multiplied by
		// dampening in full every frame. For example, 0.9 cuts it by a tenth per frame, and 1
		// leaves it unchanged.
		translationSpeedX = Mathf.Lerp(translationSpeedX, dampeningTargetAtNextSecond, dampeningTime);
		dampeningTargetAtNextSecond = translationSpeedY * (dampening);
		translationSpeedY = Mathf.Lerp(translationSpeedY, dampeningTargetAtNextSecond, dampeningTime);
		dampeningTargetAtNextSecond = translationSpeedZ * (dampening);
		translationSpeedZ = Mathf.Lerp(translationSpeedZ, dampeningTargetAtNextSecond, dampeningTime);
		transform.Translate(new Vector3(translationSpeedX, translationSpeedY, translationSpeedZ) * Time.deltaTime);
		// Gravity builds up over time as a velocity, so the fall speeds up each frame.
		gravityAdd += gravity * Time.deltaTime;
		transform.Translate(new Vector3(0, gravityAdd, 0) * Time.deltaTime, Space.World);
	} 
}

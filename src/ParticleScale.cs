/*
 * Once at Start, multiplies the legacy ParticleEmitter's particle sizes and all its velocities by
 * particleScale, so a value of 2 doubles both size and speed.
 */
using UnityEngine;

[System.Serializable]
public class ParticleScale : MonoBehaviour {
	public float particleScale = 1.0f;
	public virtual void Start () {
		GetComponent<ParticleEmitter>().minSize *= particleScale;
		GetComponent<ParticleEmitter>().maxSize *= particleScale;
		GetComponent<ParticleEmitter>().worldVelocity *= particleScale;
		GetComponent<ParticleEmitter>().localVelocity *= particleScale;
		GetComponent<ParticleEmitter>().rndVelocity *= particleScale;
		GetComponent<ParticleEmitter>().angularVelocity *= particleScale;
		GetComponent<ParticleEmitter>().rndAngularVelocity *= particleScale;
	}
}

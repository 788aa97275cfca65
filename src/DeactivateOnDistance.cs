/*
 * Keeps one object active only while the level camera is within activeDistance, polled with
 * InvokeRepeating. Enabling either checks as soon as a camera exists or switches the object off
 * until the first poll. A missing object disables the component.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/Deactivate On Distance")]
[System.Serializable]
public class DeactivateOnDistance : MonoBehaviour {
	
	public GameObject objectToDeactivate;
	public float activeDistance = 100f;
	public float updateInterval =1f;	
	public bool checkOnEnable;
	
	
	public virtual void OnEnable() {
		StartChecking();
	}
	
	public virtual void StartChecking() {
		
		if (objectToDeactivate == null) {
			enabled = false;
			return;
		}

		if (checkOnEnable) {
			StartCoroutine(CheckOnEnable());
		}
		else {
			objectToDeactivate.SetActive(false);
		}
		
		// A random first delay spreads components apart: with interval 1, the first check falls
		// within the first second and then repeats every second.
		float start = Random.Range(0, updateInterval);
		InvokeRepeating("CheckLOD", start, updateInterval);
		
	}
	
	public virtual IEnumerator CheckOnEnable() {
		while (LevelStatus.currCamera == null) {
			// Waits frame by frame until a level camera is assigned.
			yield return null;
		}
		while (Application.isLoadingLevel) {
			yield return null;
		}
		CheckLOD();
		
	}
		
	public virtual void CheckLOD() {
		if (objectToDeactivate == null) {
			enabled = false;
			return;
		}

		float distanceFromObject = Vector3.Distance(objectToDeactivate.transform.position, LevelStatus.currCamera.position);
		objectToDeactivate.SetActive(distanceFromObject < activeDistance);
	}
		
	public virtual void OnDisable() {		
		// Stops the polling; CheckOnEnable coroutines are not stopped here.
		CancelInvoke();	
	}
	
	/// <summary>
	/// Draws the activation radius around the target in the editor.
	/// </summary>
	public virtual void OnDrawGizmosSelected() {
		if (objectToDeactivate != null) {
			Gizmos.color = Color.yellow;
			Gizmos.DrawWireSphere(objectToDeactivate.transform.position, activeDistance);
		}
	}
	
}

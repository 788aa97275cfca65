/*
 * Turns each listed object on or off by its distance from the level camera. On enable, each
 * non-null object is either checked once through CheckOnEnable or switched off. CheckLOD then
 * rechecks it every updateInterval. Both are requested by SendMessage, and disabling stops all
 * coroutines.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Shooter Engine/Misc/Deactivate Objects On Distance")]
[System.Serializable]
public class DeactivateObjectsOnDist : MonoBehaviour {
	
	/// <summary>
	/// The three arrays are parallel, and index i in each describes the same object, so
	/// checkOnEnable and activeDistances must be at least as long as this one.
	/// </summary>
	public GameObject[] objectsToDeactivate = new GameObject[1];
	public float[] activeDistances = new float[]{100f};
	public bool[] checkOnEnable = new bool[1];
	public float updateInterval = 1f;
	
	
	public virtual void OnEnable() {
		StartChecking();
	}
	
	public virtual void StartChecking() {
		
		bool trueCond = true;

		if (objectsToDeactivate.Length != 0) {
			for (int i = 0; i < objectsToDeactivate.Length; i++) {
				if (objectsToDeactivate[i] != null) {
					if (checkOnEnable[i] == trueCond) {
						SendMessage("CheckOnEnable", i);
					}
					else {
						objectsToDeactivate[i].SetActive(false);
					}
					SendMessage("CheckLOD", i);
				}
			}
		}

	}
	
	public virtual IEnumerator CheckOnEnable(int index) {
		while (LevelStatus.currCamera == null) {
			// Yields one frame at a time until the camera exists.
			yield return null;
		}
		while (Application.isLoadingLevel) {
			yield return null;
		}
		float distanceFromObject = Vector3.Distance(objectsToDeactivate[index].transform.position, LevelStatus.currCamera.position);
		// Active only when strictly closer: with distance 100, a camera exactly 100 away switches
		// the object off.
		objectsToDeactivate[index].SetActive(distanceFromObject < activeDistances[index]);
		
	}
		
	public virtual IEnumerator CheckLOD(int index) {
	
		// A random start spreads the checks for different objects across the interval.
		float startIn = Random.Range(0, updateInterval);
		yield return new WaitForSeconds(startIn);

		while (true) {
			// A destroyed entry ends its own loop and leaves the others running.
			if (objectsToDeactivate[index] == null) {
				yield break;
			}

			float distanceFromObject = Vector3.Distance(objectsToDeactivate[index].transform.position, LevelStatus.currCamera.position);
			objectsToDeactivate[index].SetActive(distanceFromObject < activeDistances[index]);
			
			yield return new WaitForSeconds(updateInterval);
		}
	}	
	
	public virtual void OnDisable() {
		StopAllCoroutines();
	}
	
}

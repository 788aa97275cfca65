using UnityEngine;
using System.Collections;

/// <summary>
/// Level of detail.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/LevelOfDetail")]
public class LevelOfDetail : MonoBehaviour {

	//Vars
	public float activeDistance = 100;
	public float updateInterval = 1.0f;
	public bool checkOnEnable = false;
	public Transform thisTransform;
	public Renderer thisRenderer;
	public Collider thisCollider;
	/// <summary>
	/// -1 means Start has not run yet.
	/// </summary>
	private float startIn = -1;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public void OnEnable(){
		// The first OnEnable runs before Start, so Start makes the first StartChecking call. Later
		// enables restart the polling that OnDisable cancelled.
		if(startIn >= 0)
			StartChecking();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start(){

		//Get transforms
		if(thisTransform == null){
			// Renderer and collider are only looked up when thisTransform was left empty.
			thisTransform = transform;
			if(thisRenderer == null)
				thisRenderer = gameObject.GetComponent<Renderer>();
			// The collider is skipped when the object has a Rigidbody, so physics objects keep
			// colliding at any distance.
			if(thisCollider == null && GetComponent<Rigidbody>() == null)
				thisCollider = gameObject.GetComponent<Collider>();
		}

		//Start
		StartChecking();
	}

	/// <summary>
	/// Starts the checking.
	/// </summary>
	public void StartChecking(){

		//Check now
		if(checkOnEnable){
			StartCoroutine(CheckOnEnable());

		//Wait
		}else{
			// Without checkOnEnable the object stays hidden until the first CheckLOD.
			thisRenderer.enabled = false;
			if(thisCollider != null)
				thisCollider.enabled = false;
		}

		//Start checking
		startIn = Random.Range(0, updateInterval);
		// A random first delay in [0, updateInterval) spreads many instances over different
		// frames. With interval 1, each starts within the first second and then repeats every
		// second.
		InvokeRepeating("CheckLOD", startIn, updateInterval);
	}

	/// <summary>
	/// Checks the on enable.
	/// </summary>
	public IEnumerator CheckOnEnable(){

		//Wait
		while(LevelStatus.currCamera == null)
			yield return null;

		//Wait for level load
		while(Application.isLoadingLevel)
			yield return null;

		//Check
		CheckLOD();
	}

	/// <summary>
	/// Checks the LOD.
	/// </summary>
	public void CheckLOD(){

		//Check Dist
		bool isOn = (Vector3.Distance(thisTransform.position, LevelStatus.currCamera.position) < activeDistance );

		//Renderer
		thisRenderer.enabled = isOn;

		//Collider
		if(thisCollider != null)
			thisCollider.enabled = isOn;

	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public void OnDisable(){
		// This stops the repeating CheckLOD, and OnEnable starts it again.
		CancelInvoke();
	}

	/// <summary>
	/// Raises the draw gizmos selected event.
	/// </summary>
	public void OnDrawGizmosSelected(){

		Gizmos.color = Color.gray;
		// The sphere shows the activeDistance radius.
		Gizmos.DrawWireSphere(transform.position, activeDistance);

	}
}

using UnityEngine;

/// <summary>
/// Random tree.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Random Tree")]
public class RandomTree : MonoBehaviour {

	//Vars
	public float minScale = 1.0f;
	public float maxScale = 2.0f;
	public Material[] materials;
	public bool checkDistance = false;
	public float activeDistance = 100;
	public float updateInterval = 1.0f;
	public Transform treeTransform;
	public Renderer treeRenderer;
	public Collider treeCollider;
	/// <summary>
	/// -1 means Start has not run yet. OnEnable only restarts checking after that.
	/// </summary>
	private float startIn = -1;

	/// <summary>
	/// Raises the enable event.
	/// </summary>
	public void OnEnable(){
		if(startIn >= 0)
			StartChecking();
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start() {

		//Rotate
		treeTransform.localRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.up); 
		// This multiplies the current scale. A scale of 1 with range 1..2 ends between 1 and 2,
		// and each Start compounds it.
		treeTransform.localScale = treeTransform.localScale * Random.Range(minScale, maxScale);

		//Random material
		if(materials.Length != 0)
			treeRenderer.material = materials[Random.Range(0, materials.Length)];

		//Start
		StartChecking();
	}

	/// <summary>
	/// Starts the checking.
	/// </summary>
	public void StartChecking(){

		//Check now
		if(checkDistance){

			//Off
			treeRenderer.enabled = false;
			if(treeCollider != null)
				treeCollider.enabled = false;

			//Next
			startIn = Random.Range(0, updateInterval);
			// Only with checkDistance are the renderer and collider hidden and polled. Otherwise
			// the tree is always shown.
			InvokeRepeating("CheckLOD", startIn, updateInterval);
		}

	}

	/// <summary>
	/// Checks the LOD.
	/// </summary>
	public void CheckLOD(){

		//Check Dist
		bool isOn = (Vector3.Distance(treeTransform.position, LevelStatus.currCamera.position) < activeDistance );

		//Renderer
		treeRenderer.enabled = isOn;

		//Collider
		if(treeCollider != null)
			treeCollider.enabled = isOn;

	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public void OnDisable(){
		// CancelInvoke only runs when polling could have been started.
		if(checkDistance)
			CancelInvoke();
	}
}

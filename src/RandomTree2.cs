using UnityEngine;

/// <summary>
/// Random tree 2.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Random Tree 2")]
public class RandomTree2 : MonoBehaviour {

	//Vars
	public float minScale = 1.0f;
	public float maxScale = 2.0f;
	public Material[] materials;
	public Material[] lodMaterials;
	public bool checkDistance = false;
	/// <summary>
	/// Within lodDistance the full tree shows. Between lodDistance and activeDistance the LOD
	/// renderer shows, and beyond both nothing shows. At 50 and 100: 30 shows full, 70 shows LOD,
	/// 120 shows nothing.
	/// </summary>
	public float lodDistance = 50;
	public float activeDistance = 100;
	public float updateInterval = 1.0f;
	public Transform prefabRootTransform;
	public Renderer treeRenderer;
	public Renderer lodRenderer;
	public Collider treeCollider;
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
		prefabRootTransform.localRotation = Quaternion.AngleAxis(Random.value * 360, Vector3.up); 
		prefabRootTransform.localScale = prefabRootTransform.localScale * Random.Range(minScale, maxScale);

		//Random material
		if(materials.Length != 0){
			int matIndex = Random.Range(0, materials.Length);
			treeRenderer.material = materials[matIndex];
			// lodMaterials uses the same index as materials, so entries pair by position and it
			// needs at least as many entries.
			lodRenderer.material = lodMaterials[matIndex];
		}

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
			// Both renderers start hidden until the first CheckLOD.
			lodRenderer.enabled = false;
			if(treeCollider != null)
				treeCollider.enabled = false;

			//Next
			startIn = Random.Range(0, updateInterval);
			InvokeRepeating("CheckLOD", startIn, updateInterval);
		}

	}

	/// <summary>
	/// Checks the LOD.
	/// </summary>
	public void CheckLOD(){

		//Check Dist
		float activeDist = Vector3.Distance(prefabRootTransform.position, LevelStatus.currCamera.position);
		// Exactly lodDistance counts as the full tree. The collider follows the full tree only.
		treeRenderer.enabled = (activeDist <= lodDistance);
		lodRenderer.enabled = (activeDist > lodDistance && activeDist < activeDistance );

		//Collider
		if(treeCollider != null)
			treeCollider.enabled = (activeDist <= lodDistance);

	}

	/// <summary>
	/// Raises the disable event.
	/// </summary>
	public void OnDisable(){
		if(checkDistance)
			CancelInvoke();
	}
}

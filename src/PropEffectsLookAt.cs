using UnityEngine;

/// <summary>
/// Prop effects look at.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Prop Effects Look At")]
public class PropEffectsLookAt : MonoBehaviour {

	//Other vars
	private Transform t;

	/// <summary>
	/// Raises the start event.
	/// </summary>
	public void Start(){
		// The transform is cached for the per-frame LookAt.
		t = transform;
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	public void Update(){

		//Look at camera
		t.LookAt(LevelStatus.currCamera);
	}

	/// <summary>
	/// Raises the became visible event.
	/// </summary>
	public void OnBecameVisible(){
		// The component is disabled offscreen, so LookAt only runs while seen. Visibility
		// callbacks still reach it while disabled.
		enabled = true;
	}

	/// <summary>
	/// Raises the became invisible event.
	/// </summary>
	public void OnBecameInvisible(){
		enabled = false;
	}
}

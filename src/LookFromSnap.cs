using UnityEngine;

/// <summary>
/// Look from snap.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/LookFrom Snap")]
public class LookFromSnap : MonoBehaviour {

	//Vars
	public Transform lookFromTransform;
	public Transform snapToTransform;
	private Transform t;
	private Vector3 initialPos;
	private bool snap = false;

	/// <summary>
	/// Start this instance.
	/// </summary>
	public void Start(){
		// The starting local position is the rest point the transform eases back to.
		initialPos = lookFromTransform.localPosition;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public void LateUpdate4(){
		// While visible, lookFromTransform is pinned to snapToTransform in world space. Otherwise
		// it closes a Time.deltaTime * 6 fraction of the gap each call, which is 0.1 at 60 fps.
		if(snap == true)
			lookFromTransform.position = snapToTransform.position;
		else
			lookFromTransform.localPosition = Vector3.Lerp(lookFromTransform.localPosition, initialPos, Time.deltaTime * 6);
	}

	/// <summary>
	/// Raises the became visible event.
	/// </summary>
	public void OnBecameVisible(){
		// Visibility callbacks need a Renderer on this object.
		snap = true;
	}

	/// <summary>
	/// Raises the became invisible event.
	/// </summary>
	public void OnBecameInvisible(){
		snap = false;
	}
}

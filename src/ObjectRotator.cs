using UnityEngine;

/// <summary>
/// Object rotator.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Object Rotator")]
public class ObjectRotator : MonoBehaviour {

	//Vars
	public bool rotateAroundX = false;
	/// <summary>
	/// Speeds are in degrees per second.
	/// </summary>
	public float speedX = 45;
	public bool rotateAroundY = true;
	public float speedY = 45;
	public bool rotateAroundZ = false;
	public float speedZ = 45;

	//Other vars
	private Transform t;

	/// <summary>
	/// Raises the start event.
	/// </summary>
	public void Start(){
		t = transform;
	}

	/// <summary>
	/// Raises the update event.
	/// </summary>
	public void Update(){

		//Rotate
		if(rotateAroundX)
			t.Rotate(speedX * Time.deltaTime, 0, 0);
		// Each axis gets its own Rotate call, applied in X, Y, Z order.
		if(rotateAroundY)
			t.Rotate(0, speedY * Time.deltaTime, 0);
		if(rotateAroundZ)
			t.Rotate(0, 0, speedZ * Time.deltaTime);

	}

	/// <summary>
	/// Raises the became visible event.
	/// </summary>
	public void OnBecameVisible(){
		// Update only runs while a camera sees the object. Visibility callbacks still arrive while
		// the component is disabled, so this switches it back on.
		enabled = true;
	}

	/// <summary>
	/// Raises the became invisible event.
	/// </summary>
	public void OnBecameInvisible(){
		enabled = false;
	}
}

/*
 * While the renderer is off camera, turns aimObject toward the target every frame with random
 * jitter; once visible again, jitter stops and the local rotation saved in Start is restored.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/Enemy/AimOffscreen")]
[System.Serializable]

public class AimOffscreen : MonoBehaviour 
{
	public Transform aimObject;
	public float inaccuracy;
	
	public Transform target;

	private Quaternion originalRotation;
	private bool invisible;

	 void Start()
	{
		originalRotation = aimObject.localRotation;
	}

	
	 void Update()
	{ 
		if(target==null)
			return;
		
		if(invisible)
		{
			aimObject.LookAt(target);
            // Each axis gets up to ±0.2 × inaccuracy degrees, so inaccuracy 10 gives at most ±2
            // degrees of jitter per frame.
            aimObject.Rotate(Random.Range(-0.2f,0.2f)*inaccuracy,Random.Range(-0.2f,0.2f)*inaccuracy,0);
            }
	
	}
	
	 void OnBecameInvisible()
	{
			invisible=true;
	}
	
	
	 void OnBecameVisible()
	{
			invisible=false;
			aimObject.localRotation = originalRotation;
		
	}
}

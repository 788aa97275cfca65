/*
 * Destroys this object destroyTime seconds after it starts.
 */
using UnityEngine;

[System.Serializable]
public class destroyThisTimed : MonoBehaviour {
	public float destroyTime = 5.0f;
	public virtual void Start () {
		Destroy(gameObject, destroyTime);
	}
}

/*
 * Destroys, through Spawner.Destroy, any object that enters this trigger and whose name exactly
 * equals nameToDestroy.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Shooter Engine/Misc/Destroy Object By Name")]
public class DestroyObjectByName : MonoBehaviour
{
    public string nameToDestroy = string.Empty;

    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == nameToDestroy)
            Spawner.Destroy(col.gameObject);
    }

    /// <summary>
    /// Reset runs when the component is added or reset in the editor, and makes the required
    /// Rigidbody kinematic so physics does not move it.
    /// </summary>
    public virtual void Reset()
    {
        if (GetComponent<Rigidbody>() != null)
            GetComponent<Rigidbody>().isKinematic = true;
    }
}

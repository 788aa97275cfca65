using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
[AddComponentMenu("Shooter Engine/Misc/Ignore Collision by Tag")]
// Ignores the collision with all gameobjects with the tag as the specified in the variable tagToIgnore
public class IgnoreCollisionByTag : MonoBehaviour
{
    /// <summary>
    /// Compared with CompareTag, which needs the tag to exist in the project.
    /// </summary>
    public string tagToIgnore = "Thing";
    public virtual void OnTriggerEnter(Collider col)
    {

        // Permanently disables collisions between this collider and the tagged one once it enters
        // the trigger.
        if (col.CompareTag(tagToIgnore))        {            Physics.IgnoreCollision(col, GetComponent<Collider>(), true);        }
    }

    public virtual void Reset()
    {

        // Editor-only default: makes the required Rigidbody kinematic.
        if (GetComponent<Rigidbody>() != null) { GetComponent<Rigidbody>().isKinematic = true; }

    }

}

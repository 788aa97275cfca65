using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Ignore Collision by Layer")]
[RequireComponent(typeof(Rigidbody))]
// Ignores the collision with all gameobjects with the layer as the specified in the list
public class IgnoreCollisionByLayer : MonoBehaviour
{
    public LayerMask layersToIgnore;

    public virtual void OnTriggerEnter(Collider col)
    {
        // Builds the layer's bit so it can be tested against the mask, e.g. layer 8 gives 256.
        int comparer = 1 << col.gameObject.layer;

        if ((comparer & layersToIgnore.value) == 0) { return; }

        // Ignoring is permanent for this collider pair; nothing in this class restores it.
        Physics.IgnoreCollision(col, GetComponent<Collider>(), true);
    }


    /// <summary>
    /// Runs when the component is added or reset in the editor, making the body kinematic by
    /// default.
    /// </summary>
    public virtual void Reset()
    {
        if (GetComponent<Rigidbody>() != null)
        {
            GetComponent<Rigidbody>().isKinematic = true;
        }
    }

}

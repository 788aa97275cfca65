/*
 * A shell casing that removes itself through Spawner life seconds after each enable. It plays its
 * AudioSource, if present, on impacts faster than 2 units per second.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Empty Hull")]
[RequireComponent(typeof(Rigidbody))]
public class EmptyHull : MonoBehaviour
{
    public float life = 20.0f;

    public virtual void OnEnable()
    {
        Invoke("Kill", life);
    }

    public virtual void OnDisable()
    {
        // Drops the pending Kill so a disabled or re-enabled casing starts a fresh timer.
        CancelInvoke();
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (GetComponent<AudioSource>() != null) {
            if (collision.relativeVelocity.magnitude > 2) {
                GetComponent<AudioSource>().Play();
            }
        }
    }

    public virtual void Kill()
    {
        Spawner.Destroy(gameObject);
    }

}

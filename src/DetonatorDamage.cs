/*
 * When this component starts, it damages each collider on explosionLayerMask within
 * explosionRadius of the object's position once, scaled by distance. If addForce is set, it then
 * pushes any rigidbodies in the same sphere outward.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage")]

public class DetonatorDamage : MonoBehaviour
{
    public float explosionRadius = 5.0f;
    public float explosionDamage = 250.0f;
    public bool addForce = true;
    public float explosionForce = 3500.0f;
    public LayerMask explosionLayerMask = -1;

    public virtual void Start()
    {
        Vector3 mPos = transform.position;
        Collider[] cols = Physics.OverlapSphere(mPos, explosionRadius, explosionLayerMask.value);
        foreach (Collider col in cols) {
            Vector3 closestPoint = col.ClosestPointOnBounds(mPos);
            float distance = Vector3.Distance(closestPoint, mPos);
            // Distance is measured to the nearest point of the collider's bounds, so a large
            // collider partly inside the sphere still takes damage. For example, with radius 5 and
            // a closest point 2 away, the factor is 1 - 0.4 = 0.6, times 250 = 150 damage.
            float hurtFactor = 1 - Mathf.Clamp01(distance / explosionRadius);
            hurtFactor *= explosionDamage;
            // SendMessageUpwards lets an ApplyDamage receiver on any parent of the collider take
            // the hit.
            col.SendMessageUpwards("ApplyDamage", new DamageInfo(hurtFactor, col.transform.position - mPos, DamageType.Explosion, false), SendMessageOptions.DontRequireReceiver);
        }
        if (addForce) {
            cols = Physics.OverlapSphere(mPos, explosionRadius, explosionLayerMask.value);
            foreach (Collider col in cols) {
                if (col.GetComponent<Rigidbody>()) {
                    col.GetComponent<Rigidbody>().AddExplosionForce(explosionForce, mPos, explosionRadius, 3.0f);
                }
            }
        }
    }

}

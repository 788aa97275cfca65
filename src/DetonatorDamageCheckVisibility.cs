/*
 * Applies a one-shot, distance-scaled explosion in Start, gated by line of sight. A linecast
 * against obstacleLayerMask decides whether a collider takes the full explosionDamage or the
 * smaller invisibleDamage. A second linecast chooses explosionForce or invisibleForce for any
 * rigidbody in the sphere.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage Check Visibility")]

public class DetonatorDamageCheckVisibility : MonoBehaviour
{
    public float explosionRadius = 5.0f;
    public float explosionDamage = 250.0f;
    public float invisibleDamage = 15.0f;
    public bool addForce = true;
    public float explosionForce = 3500.0f;
    public float invisibleForce = 350.0f;
    public LayerMask explosionLayerMask = -1;
    public LayerMask obstacleLayerMask = 1;

    public virtual void Start()
    {
        bool isObstacle = false;
        Vector3 mPos = transform.position;
        Collider[] cols = Physics.OverlapSphere(mPos, explosionRadius, explosionLayerMask.value);
        foreach (Collider col in cols) {
            Vector3 closestPoint = col.ClosestPointOnBounds(mPos);
            float distance = Vector3.Distance(closestPoint, mPos);
            // Any hit on obstacleLayerMask between the blast centre and the collider's nearest
            // bounds point counts as blocked.
            isObstacle = Physics.Linecast(mPos, closestPoint, obstacleLayerMask.value);
            float hurtFactor = 1 - Mathf.Clamp01(distance / explosionRadius);
            // With default values, a collider 2 units away in radius 5 gets factor 0.6, giving 150
            // damage when visible or 9 when blocked.
            hurtFactor *= !isObstacle ? explosionDamage : invisibleDamage;
            // SendMessage reaches only components on the collider's own GameObject, not its
            // parents.
            col.SendMessage("ApplyDamage", new DamageInfo(hurtFactor, col.transform.position - mPos, DamageType.Explosion, false), SendMessageOptions.DontRequireReceiver);
        }
        if (addForce) {
            cols = Physics.OverlapSphere(mPos, explosionRadius, explosionLayerMask.value);
            foreach (Collider col in cols) {
                // This check aims at the collider's pivot, not the nearest bounds point used for
                // damage, so force and damage can see different obstacles.
                isObstacle = Physics.Linecast(mPos, col.transform.position, obstacleLayerMask.value);
                if (col.GetComponent<Rigidbody>()) {
                    col.GetComponent<Rigidbody>().AddExplosionForce(!isObstacle ? explosionForce : invisibleForce, mPos, explosionRadius, 3.0f);
                }
            }
        }
    }

}

/*
 * Draws a laser line from this object along its forward axis, ending at the first raycast hit
 * within range or at full range when nothing is hit. The LineRenderer's enabled flag is the on/off
 * state. The LaserSight button toggles it only while weaponIndex is the player's current weapon,
 * WeaponChanged turns it off for any other weapon, and the public methods set it directly.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Laser Sight")]
[RequireComponent(typeof(LineRenderer))]
public class LaserSightControl : MonoBehaviour
{
    public int weaponIndex;
    public float range = 50.0f;
    public LayerMask raycastMask = -1;
    private Transform t;
    private LineRenderer lr;
    private Player player;
    private Vector3 target;

    public virtual void Awake()
    {
        t = transform;
        lr = GetComponent<LineRenderer>();
        // The Player is taken from the hierarchy root. Without one, the button and WeaponChanged
        // do nothing.
        player = t.root.GetComponent<Player>();
        lr.SetVertexCount(2);
    }

    public virtual void Update()
    {
        if ((player != null) && Input.GetButtonDown("LaserSight") && player.IsSameWeapon(weaponIndex, player.currentWeapon)) {
            lr.enabled = !lr.enabled;
        }
    }

    public virtual void LateUpdate()
    {
        if (!lr.enabled) {
            return;
        }
        Vector3 direction = t.TransformDirection(Vector3.forward);
        RaycastHit hit;
        if (Physics.Raycast(t.position, direction, out hit, range, raycastMask.value)) {
            target = hit.point;
        } else {
            target = t.position + direction * range;
        }

        lr.SetPosition(0, t.position);
        lr.SetPosition(1, target);
    }

    public virtual void LaserSight()
    {
        lr.enabled = !lr.enabled;
    }

    public virtual void WeaponChanged()
    {
        if ((player != null) && !player.IsSameWeapon(weaponIndex, player.currentWeapon)) {
        lr.enabled = false;
        }
    }

    public virtual void TurnOn()
    {
        lr.enabled = true;
    }

    public virtual void TurnOff()
    {
        lr.enabled = false;
    }

}

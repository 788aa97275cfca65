/*
 * When the CharacterController hits a non-kinematic Rigidbody on a layer in pushLayers, sets that
 * body's velocity to a horizontal push. The push is scaled by pushPower and by the player's speed,
 * capped at CharacterMotor's maxForwardSpeed.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu("Shooter Engine/Player/First Person Push Bodies")]
public class FirstPersonPushBodies : MonoBehaviour {

    public float pushPower = 1;
    public LayerMask pushLayers = -1;

    CharacterController controller;
    CharacterMotor cm;

    public virtual void Start()
    {
        controller = GetComponent<CharacterController>();
        cm = GetComponent<CharacterMotor>();
    }

    public virtual void OnControllerColliderHit(ControllerColliderHit hit) {
        Rigidbody body = hit.collider.attachedRigidbody;
        if (!(body == null || body.isKinematic)) {
            // The default mask of -1 has every bit set, so it accepts all layers.
            int layerBit = 1 << (body.gameObject.layer & 31);
            // Hits whose moveDirection.y is below -0.3, mostly downward moves, do not push.
            if ((layerBit & pushLayers.value) != 0 && hit.moveDirection.y >= -0.3f) {
                Vector3 pushDirection = new Vector3(hit.moveDirection.x, 0f, hit.moveDirection.z);
                // Example: pushPower 1, speed 6 and maxForwardSpeed 4 give a factor of 4. The
                // body's velocity is replaced, not added to.
                body.velocity = pushDirection * pushPower * Mathf.Min(controller.velocity.magnitude, cm.movement.maxForwardSpeed);
            }
        }
    }
}

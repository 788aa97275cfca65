/*
 * Waits fromStartDelay seconds after the object starts, then sets its Rigidbody velocity to
 * velocity units per second along the object's own forward axis.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class AddForceOnStart : MonoBehaviour
{
    public float fromStartDelay;
    public float velocity = 5.0f;

    public virtual System.Collections.IEnumerator Start()
    {
        yield return new WaitForSeconds(fromStartDelay);
        GetComponent<Rigidbody>().velocity = transform.TransformDirection(0, 0, velocity);
    }
}

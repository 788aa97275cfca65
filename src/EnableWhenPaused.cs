/*
 * Turns the target behaviour on when DidPause receives true and off when it receives false.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/Enable When Paused")]
public class EnableWhenPaused : MonoBehaviour
{
    public MonoBehaviour target ;
    public virtual void DidPause (bool pause )
    {
        target.enabled = pause;
    }
}

using System;
using UnityEngine;

/// <summary>
/// Pairs a joint with an effect weight; plain serialized data.
/// </summary>
[Serializable]
public class NonAffectedJoints
{
    public Transform joint;
    public float effect;
}

using System;
using UnityEngine;

/// <summary>
/// Jump and idle snapping stay off unless enabled in the inspector.
/// </summary>
[Serializable]
public class TPSLeftHand {
    public bool includingJump = false;
    public bool includingIdle = false;
}

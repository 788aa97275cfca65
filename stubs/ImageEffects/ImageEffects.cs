// Stand-in for the camera image effects of Unity's Standard Assets that the game switches on and off by name
// (InheritedRagdollCameraEffects' defaults): components with nothing to draw.
using UnityEngine;

public class MobileBloom : MonoBehaviour { }
public class ColoredNoise : MonoBehaviour { }

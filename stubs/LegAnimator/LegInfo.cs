// Stands in for the third-party procedural locomotion package (leg controller and leg animator),
// none of which the project holds. Only what the game's code uses is here.
using System;
using UnityEngine;

/// <summary>
/// One leg of a LegController: its ankle bone (leg 0 is the left, leg 1 the right).
/// </summary>
[Serializable]
public class LegInfo
{
	public Transform ankle;
}

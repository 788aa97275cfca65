// Stands in for the third-party procedural locomotion package (leg controller and leg animator),
// none of which the project holds. Only what the game's code uses is here.
using UnityEngine;

/// <summary>
/// The character's legs and the names of its walk motion groups. The LegAnimator on the same
/// object makes an animation state for each group, besides the master state "LocomotionSystem".
/// </summary>
public class LegController : MonoBehaviour
{
	public LegInfo[] legs = new LegInfo[0];

	public string[] motionGroups = new string[] { "locomotion" };
}

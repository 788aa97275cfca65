// Stands in for the third-party procedural locomotion package (leg controller and leg animator),
// none of which the project holds. Only what the game's code uses is here.
using System;

/// <summary>
/// The runtime state of one leg in a LegAnimator: how many steps it has taken.
/// </summary>
[Serializable]
public class LegState
{
	[NonSerialized]
	public int stepNr;
}

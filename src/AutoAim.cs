using System;
using UnityEngine;

/// <summary>
/// Auto-aim options of the game, edited in the options menu and saved with them.
/// </summary>
[Serializable]
public class AutoAim
{
	// Aim at an enemy in sight automatically.
	public bool autoAiming;
	// The player can switch between the visible enemies.
	public bool isSelectable;
	// Pick the enemy by the player's facing, not the camera's.
	public bool relativeToPlayer;
}

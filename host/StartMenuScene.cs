// The "StartMenu" scene: GameStatus with the game's levels, and the main menu.
using UnityEngine;

public static class StartMenuScene
{
	public static void Build()
	{
		new GameObject("Main Camera").tag = "MainCamera";
	}
}

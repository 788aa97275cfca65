// The scenes the game's code names, built as the inspector would hold them: one builder a scene.
using UnityEngine;

public static class Scenes
{
	public const string first = "StartMenu";

	public static void Register()
	{
		Engine.RegisterScene("StartMenu", StartMenuScene.Build);
	}
}

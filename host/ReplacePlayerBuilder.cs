// The player traded for another on the way (ReplacePlayer): on Island_1 the diver waits on the pier north of the
// start; walking onto the pier's end hands the controls to him where the soldier stood. He shows himself on the
// level's one HUD: his PlayerGUI is the player's. He is left active in the scene, as ReplacePlayer expects: he is set
// up in the level's first frame (his scripts' Start), then ReplacePlayer switches him off until the swap.
using UnityEngine;

public static class ReplacePlayerBuilder
{
	public static void Build(string level)
	{
		if (level == "Island_1") Diver(Object.FindObjectOfType<Player>(), new Vector3(0, 0, 120), new Vector3(3, 0, 125));
	}

	public static ReplacePlayer Diver(Player player, Vector3 pierEnd, Vector3 waiting)
	{
		Player diver = PlayerBuilder.Build(waiting, 0);
		diver.name = "Diver";
		Object.DestroyImmediate(diver.playerGUI.healthGUI.transform.parent.gameObject);
		diver.playerGUI = player.playerGUI;

		ReplacePlayer replace = DoorsBuilder.Zone("PierEnd", pierEnd, new Vector3(4, 2, 2)).AddComponent<ReplacePlayer>();
		replace.currentPlayer = player.transform;
		replace.playerToReplace = diver.transform;
		return replace;
	}
}

using UnityEngine;

/// <summary>
/// Tells a character (on a child of it) how it stands in the level's water, against
/// LevelStatus.underwaterScript.waterLevel: inWater when its feet are below the surface,
/// underWater when its head is too, and waterDepth, the surface height above the feet (0 when dry).
/// With on set (GameStatus switches it on when the quality allows water effects) it also shows
/// waterEffect (ripples, splashes) at the surface while the character wades.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Character/Water Interactions")]
public class WaterInteractions : MonoBehaviour {

	public bool on = false;
	
	// Shown at the water surface around the character while it is in the water but not under it.
	public GameObject waterEffect;
	
	[System.NonSerialized]
	public bool inWater;
	[System.NonSerialized]
	public bool underWater;
	[System.NonSerialized]
	public float waterDepth;

	private Transform root;
	private CharacterController controller;

	public void Start () {
		root = transform.root;
		controller = root.GetComponent<CharacterController>();
	}

	public void Update () {
		if (root == null) {
			Start();
		}
		
		if (LevelStatus.underwaterScript == null) {
			inWater = false;
			underWater = false;
			waterDepth = 0;
		}
		else {
			float surface = LevelStatus.underwaterScript.waterLevel;
			// The character's pivot is at its feet; its head is the top of the controller.
			float feet = root.position.y;
			float head = (controller != null) ? feet + controller.height * 0.5f + controller.center.y : feet;
			
			inWater = feet < surface;
			underWater = head < surface;
			waterDepth = inWater ? surface - feet : 0;
		}
		
		if (waterEffect != null) {
			bool show = on && inWater && !underWater;
			if (waterEffect.activeSelf != show) {
				waterEffect.SetActive(show);
			}
			if (show) {
				Vector3 pos = root.position;
				pos.y = LevelStatus.underwaterScript.waterLevel;
				waterEffect.transform.position = pos;
			}
		}
	}
}

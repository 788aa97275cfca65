/*
 * Each frame, a ray from the main camera through the mouse moves moveThis to the hit point.
 * Holding the left button spawns the selected prefab there, at most once per 0.1 s. Space or Up
 * selects the next prefab and Down the previous one, and the GUIText shows the index.
 */
using UnityEngine;

[System.Serializable]
public class Raycast : MonoBehaviour {
	public GameObject moveThis;
	public RaycastHit hit;
	public GameObject[] createThis;
	public float cooldown = 0;
	public float changeCooldown = 0;
	public int selected = 0;
	public GUIText writeThis;
	private float rndNr;
	public virtual void Start () {
		writeThis.text = selected.ToString();
	}
	public virtual void Update () {
		if (cooldown > 0) { cooldown -= Time.deltaTime; }
		if (changeCooldown > 0) { changeCooldown -= Time.deltaTime; }
		Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
		if (Physics.Raycast(ray, out hit)) {
			moveThis.transform.position = hit.point;
			if (Input.GetMouseButton(0)) {
				if (cooldown <= 0) {
					Instantiate(createThis[selected], moveThis.transform.position, moveThis.transform.rotation);
					cooldown = 0.1f;
				}
			}
		}
		if (Input.GetKeyDown("space")) {
			if (changeCooldown <= 0) {
				selected += 1;
				// The index wraps at the ends, so with three prefabs index 2 steps to 0.
				if (selected > createThis.Length - 1) { selected = 0; }
				writeThis.text = selected.ToString();
				changeCooldown = 0.1f;
			}
		}
		if (Input.GetKeyDown(KeyCode.UpArrow)) {
			if (changeCooldown <= 0) {
				selected += 1;
				if (selected > createThis.Length - 1) { selected = 0; }
				writeThis.text = selected.ToString();
				changeCooldown = 0.1f;
			}
		}
		if (Input.GetKeyDown(KeyCode.DownArrow)) {
			if (changeCooldown <= 0) {
				selected -= 1;
				if (selected < 0) { selected = createThis.Length - 1; }
				writeThis.text = selected.ToString();
				changeCooldown = 0.1f;
			}
		}
	}
}

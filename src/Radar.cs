/*
 * Drives a minimap: an orthographic camera that follows the player from above and turns with the
 * player's view. It shows a map texture chosen by caves state or floor height and tinted by
 * ambient light. Find periodically collects screen positions of Friend and Enemy tagged objects in
 * range, OnGUI draws icons for them and a target marker, and LateUpdate points and fades an arrow
 * toward the target. When a route mode is set, Update also draws the path to the target, taken
 * from the player's NavMesh agent or path array. Start must run before the others, since it caches
 * the camera, base scales and arrow material.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Shooter Engine/GUI/Radar")]
[Serializable]
public class Radar : MonoBehaviour {

	public RadarSnap snap = RadarSnap.Top;

	/// <summary>
	/// Static, so every Radar instance shares one zoom level; it multiplies both the camera size
	/// and the child scales.
	/// </summary>
	[NonSerialized]
	public static float radarScale = 1.0f;
	
	public PathType routePathfinding = PathType.None;
	public float repathInterval = 1.0f;
	public float routeWidth = 4.0f;
	
	public Texture2D friendsTexture;
	public Texture2D enemiesTexture;
	
	public Transform target;
	public Texture2D targetTexture;
	
	public float effectiveArea = 0.75f;
	public float updateInterval = 0.5f;
	
	public Transform radarCamera;
	public Transform arrow;
	
	public Material mapMaterial;
	public Color middayTint = new Color(0.50f, 0.50f, 0.50f, 1.0f);
	public Color midnightTint = new Color(0.235f, 0.235f, 0.235f, 1.0f);

	public Texture mapTexture;
	public Texture cavesTexture;

	public Floors[] floors;

	private Transform t;
	private Camera radarCam;
	
	private LineRenderer lr;
	private Transform origin;

	private List<Vector3> friendPositions = new List<Vector3>();
	private List<Vector3> enemyPositions = new List<Vector3>();

	private bool hideRadar;
	
	private float cameraSize;
	/// <summary>
	/// Child scales captured in Start, so zooming rescales from the originals instead of
	/// compounding.
	/// </summary>
	private Vector3[] objectScales;

	private Color currColor;
	private bool caves;

	private Material mat;
	private Color color;
	private float alpha = 1.0f;
	
	/// <summary>
	/// Index into floors, kept between frames; it keeps its last value when the player is below
	/// every floor height.
	/// </summary>
	private int currFloor;
	
	/// <summary>
	/// Time after which the next route update may run; -1 lets the first one happen at once.
	/// </summary>
	private float repathTimer = -1.0f;

	public void Awake () {
		// Registers itself on LevelStatus before any Start runs.
		LevelStatus.radar = this;
	}

	public void Start () {
		t = transform;
		radarCam = radarCamera.GetComponent <Camera>();

		if(routePathfinding != PathType.None) {
			lr = gameObject.GetComponentInChildren <LineRenderer>();
			origin = lr.transform;
		}
		
		// Must follow the radarCam lookup, since ScaleRadar reads and rewrites that camera's
		// viewport rect.
		ScaleRadar();
	
		// Base orthographic size; Update multiplies it by radarScale every frame, so it is stored
		// once here.
		cameraSize = radarCam.orthographicSize;
		
		objectScales = new Vector3[radarCamera.childCount];
		
    	for (int i=0;i<objectScales.Length;i++) {    
        	objectScales[i] = radarCamera.GetChild(i).localScale;
    	}

		mapMaterial.SetColor("_TintColor", middayTint);
		mapMaterial.mainTexture = mapTexture;
		
		if(arrow != null) {
			// Reading .material gives this renderer its own material instance, so changing the
			// arrow tint leaves other users of the shared material unchanged.
			mat = arrow.GetComponent <Renderer>().material;
			color = mat.GetColor("_TintColor");
		}

		// The player's agent starts disabled; the Internal route branch in Update turns it on when
		// needed.
		LevelStatus.player.agent.enabled = false;
		
		// Find first runs one second after Start, then every updateInterval seconds, so icon
		// positions lag by up to that interval.
		InvokeRepeating("Find", 1.0f, updateInterval);
	}
	
	public void Update () {
		// The radar is hidden while the GUI is hidden, while a camera other than the player's is
		// current, or during a fade.
		hideRadar =	LevelStatus.pauseMenu.hideGUI ||
					LevelStatus.currCamera != LevelStatus.player.camTransform ||
					GameStatus.fade;
		
		if(!GameStatus.showRadar ||
			GameStatus.headsetMode ||
			hideRadar) {
			radarCam.enabled = false;
		}
		else {
			radarCam.enabled = true;
		
			for(int i = 0; i < Input.touchCount; i++) {
				Touch touch = Input.GetTouch(i);

				if(touch.phase == TouchPhase.Began) {
					if(radarCam.pixelRect.Contains(touch.position)) {
						// Each tap inside the radar, or the ';' key, doubles the zoom and wraps to
						// 0.5 once it passes 4, giving the cycle 1, 2, 4, 0.5, 1.
						radarScale *= 2;
						
						if(radarScale > 4)
							radarScale = 0.5f;
					}
				}
			}
			
			if(Input.GetKeyDown(";")) {
				radarScale *= 2;
						
				if(radarScale > 4)
					radarScale = 0.5f;
			}

			radarCam.orthographicSize = cameraSize * radarScale;
			
			// Children are scaled by the same factor as the camera size, so markers keep their
			// on-screen size as the view widens or narrows.
			for(int i = 0; i < objectScales.Length; i++) {
				radarCamera.GetChild(i).localScale = objectScales[i] * radarScale;
			}
		
			if(!LevelStatus.player.isDead) {
				// Follows the player horizontally only and keeps the radar's own height; while the
				// player is dead it stays at its last position.
				Vector3 playerPos = t.position;
				playerPos.x = LevelStatus.player.playerTransform.position.x;
				playerPos.z = LevelStatus.player.playerTransform.position.z;
				t.position = playerPos;
			}
		
			// Looks straight down and turns with the camera yaw, so the top of the map is the view
			// direction.
			radarCamera.rotation = Quaternion.Euler(90, LevelStatus.player.camTransform.eulerAngles.y, 0);

			if(cavesTexture != null) {
				// Texture changes only on transitions into or out of caves, not every frame.
				if(!caves && LevelStatus.skySystem.caves) {				
					mapMaterial.SetColor("_TintColor", middayTint);
					mapMaterial.mainTexture = cavesTexture;
					
					caves = true;
				}
				else if(caves && !LevelStatus.skySystem.caves) {
					mapMaterial.mainTexture = mapTexture;
					
					caves = false;
				}
			}
		
			if(!caves) {
				if(floors.Length > 1) {
					// Picks the last floor whose height is below the player, so floors must be
					// listed lowest first: heights 0, 5 and 10 with the player at y 7 give index
					// 1.
					for(int i = 0; i < floors.Length; i++) {
						if(LevelStatus.player.playerTransform.position.y > floors[i].floorHeight) {
							currFloor = i;
						}
					}
					
					mapMaterial.mainTexture = floors[currFloor].floorTexture;
				}
				
				// An ambient grayscale of 0 gives the midnight tint and 1 gives the midday tint.
				currColor = Color.Lerp(midnightTint, middayTint,
								LevelStatus.skySystem.currentAmbientLight.grayscale);
				
				mapMaterial.SetColor("_TintColor", currColor);
			}

			if( routePathfinding != PathType.None)
			{
				// repathTimer limits route work to once every repathInterval seconds.
				if( target 
					&& Time.time > repathTimer )
				{
					if(routePathfinding == PathType.Internal)
					{
						Vector3 corner;
						
						if(!LevelStatus.player.agent.enabled) {
							LevelStatus.player.agent.enabled = true;
						}
						
						if(LevelStatus.player.agent.hasPath
							&& !LevelStatus.player.agent.pathPending
							&& LevelStatus.player.agent.path.corners.Length > 1)
						{
							lr.enabled = true;
							
							// The width follows the zoom so the line keeps its on-screen
							// thickness.
							lr.SetWidth(routeWidth * radarScale, routeWidth * radarScale);
							lr.SetVertexCount(LevelStatus.player.agent.path.corners.Length);
		
							for (int i = 0; i < LevelStatus.player.agent.path.corners.Length; i++)
							{
								// Corners are flattened to the line renderer's height so the route
								// lies on one plane under the radar camera.
								corner = LevelStatus.player.agent.path.corners[i];
								corner.y = origin.position.y;
								lr.SetPosition (i, corner);
							}
							
							// If the direction from the player to the next corner and the
							// direction from that corner to the target differ by more than 45
							// degrees, the path is dropped and requested again by the
							// SetDestination call below.
							if(Vector3.Angle(LevelStatus.player.agent.steeringTarget -
											LevelStatus.player.playerTransform.root.position,
											target.position - LevelStatus.player.agent.steeringTarget) > 45) {
								LevelStatus.player.agent.ResetPath();
							}
						}
						else {
							lr.enabled = false;
						}
						
						if(LevelStatus.player.agent.enabled) {
							LevelStatus.player.agent.SetDestination(target.position);
						}
					}
					else if(routePathfinding == PathType.AStar) {
						Vector3 position;
						
						if(LevelStatus.player.path != null &&
							LevelStatus.player.path.Length > 1)
						{
							lr.enabled = true;
								
							lr.SetWidth(routeWidth * radarScale, routeWidth * radarScale);
							lr.SetVertexCount(LevelStatus.player.path.Length);
							
							for (int i = 0; i < LevelStatus.player.path.Length; i++)
							{
								position = LevelStatus.player.path[i];
								position.y = origin.position.y;
								lr.SetPosition (i, position);
							}
						}
						else {
							lr.enabled = false;
						}
						
						if(!LevelStatus.player.hidePlayer) {
							// Requests a path toward the target by message; DontRequireReceiver
							// means nothing fails if no component handles it.
							LevelStatus.player.SendMessage("TargetPosition",
								target.position, SendMessageOptions.DontRequireReceiver);
						}
					}
					
					repathTimer = Time.time + repathInterval;
				}
				else if(!target) {
					lr.enabled = false;
					if(LevelStatus.player.agent.hasPath) {
						LevelStatus.player.agent.ResetPath();
						LevelStatus.player.agent.enabled = false;
					}
				}
			}
		}
	}
	
	public void LateUpdate () {
		if(radarCam.enabled && arrow != null) {
			// The arrow is shown only while a target exists.
			arrow.gameObject.SetActive(target != null);
		}
		
		if(!radarCam.enabled || arrow == null || target == null)
			return;

		// Turns the arrow so its back axis points at the target, projected to the arrow's height.
		arrow.rotation = Quaternion.FromToRotation(-Vector3.forward,
													(new Vector3(target.position.x,
														arrow.position.y, target.position.z) -
													arrow.position).normalized);
		
		Vector3 targetPos = target.position;
		targetPos.y = LevelStatus.player.playerTransform.position.y;
		
		// Distance is horizontal because the target is moved to the player's height. Inside the
		// radar radius the arrow fades out, since the target is already on the map, and outside it
		// fades back in, closing part of the gap each frame.
		if(Vector3.Distance(targetPos, LevelStatus.player.playerTransform.position)
			< radarCam.orthographicSize * effectiveArea) {
			alpha = Mathf.Lerp(alpha, 0, Time.deltaTime * 2.0f);
		}
		else {
			alpha = Mathf.Lerp(alpha, 1f, Time.deltaTime * 2.0f);
		}
		
		color.a = Mathf.Clamp(alpha, 0, 1);
		
		mat.SetColor("_TintColor", color);
	}
	
	public void OnGUI () {
		if(radarCam.enabled) {
			for(int i = 0; i < friendPositions.Count; i++) {
				Vector3 position = friendPositions[i];

				// WorldToScreenPoint counts y from the bottom while GUI counts from the top, hence
				// Screen.height minus y; each icon is centred on its point.
				GUI.DrawTexture(new Rect(position.x - friendsTexture.width * 0.5f,
										Screen.height - friendPositions[i].y -
										friendsTexture.height * 0.5f,
										friendsTexture.width, friendsTexture.height), friendsTexture);
			}

			for(int i = 0; i < enemyPositions.Count; i++) {
				Vector3 position = enemyPositions[i];
				
				GUI.DrawTexture(new Rect(position.x - enemiesTexture.width * 0.5f,
										Screen.height - enemyPositions[i].y -
										enemiesTexture.height * 0.5f,
										enemiesTexture.width, enemiesTexture.height), enemiesTexture);
			}
		}

		if( targetTexture != null
			&& target != null )
		{
			// With the radar shown, the marker appears only when the target is within the radar
			// radius; with the radar off, only when the target is above the radar camera.
			if( !radarCam.enabled
					? target.position.y > radarCamera.position.y
					: Vector3.Distance( target.position, LevelStatus.player.playerTransform.position )
						< radarCam.orthographicSize * effectiveArea )
			{
				Vector3 targetPos = !radarCam.enabled ?
									Camera.main.WorldToScreenPoint(target.position) :
									radarCam.WorldToScreenPoint(target.position);
				
				// When hideRadar is set this stays zero, so the z check below fails and no marker
				// is drawn; otherwise the target must be in front of the main camera.
				Vector3 targetRelativePos = !radarCam.enabled && !hideRadar ?
												Camera.main.transform.InverseTransformPoint(target.position) :
												Vector3.zero;
				
				if(radarCam.enabled ||
					targetRelativePos.z > 0) {
					GUI.DrawTexture(new
						 			Rect(targetPos.x - targetTexture.width * 0.5f,
									Screen.height - targetPos.y - targetTexture.height,
									targetTexture.width, targetTexture.height), targetTexture); 	
				}
			}
		}
	}
	
	public void Find () {
		if(!radarCam.enabled)
			return;

		// Both lists are rebuilt from scratch on each call and store screen positions taken at
		// this moment.
		friendPositions = new List<Vector3>();

		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");

		foreach(GameObject friend in friends) {
			Transform friendT = friend.transform;
			
			// In realMode an object counts only if the player can see it within range; otherwise a
			// 3D distance below orthographicSize times effectiveArea decides.
			if(GameStatus.realMode &&
				!LevelStatus.player.playerSpeech.CanSeeTarget(friendT,
					radarCam.orthographicSize * effectiveArea))
				continue;
			else if(!GameStatus.realMode &&
				!(Vector3.Distance(friendT.position, LevelStatus.player.playerTransform.position) <
				radarCam.orthographicSize * effectiveArea))
				continue;
				
			Vector3 friendScreenPos = radarCam.WorldToScreenPoint(friendT.position);
			
			friendPositions.Add(friendScreenPos);
		}
		
		enemyPositions = new List<Vector3>();

		GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");

		foreach(GameObject enemy in enemies) {
			Transform enemyT = enemy.transform;
			
			if(GameStatus.realMode &&
				!LevelStatus.player.playerSpeech.CanSeeTarget(enemyT,
					radarCam.orthographicSize * effectiveArea))
				continue;
			else if(!GameStatus.realMode &&
				!(Vector3.Distance(enemyT.position, LevelStatus.player.playerTransform.position) <
				radarCam.orthographicSize * effectiveArea))
				continue;
				
			Vector3 enemyScreenPos = radarCam.WorldToScreenPoint(enemyT.position);
			
			enemyPositions.Add(enemyScreenPos);
		}
	}
	
	public void ScaleRadar() {
		// Converts the width fraction into the height fraction that makes the viewport square in
		// pixels: a width of 0.2 on 1920x1080 is 384 px, giving a height of about 0.356.
		float pixelHeight = radarCam.rect.width * Screen.width;
		pixelHeight /= Screen.height;

		if(snap == RadarSnap.Top)
		{
			// Top snap keeps the top edge in place by moving y down by the new height.
			float yPos = radarCam.rect.yMax - pixelHeight;
			Rect radarRect = radarCam.rect;
			radarRect.y = yPos;
			radarCam.rect = radarRect;
		}

		float height = pixelHeight;
		Rect rect = radarCam.rect;
		rect.height = height;
		radarCam.rect = rect;
	}
}

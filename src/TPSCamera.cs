using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Camera/TPS Camera")]

public class TPSCamera : MonoBehaviour 
{
	// Fixed distance for the FPS camera.
	public float fstDistance = 0.01f;
	// Transform of the camera to shift and rotate.
	public Transform rotateTransform;	
	// The first person transform, which is aligned with the head, for the camera to rotate around.
	public Transform fstTarget;
	// The third person transform for the camera to rotate around.
	public Transform thdTarget;
	// The RIGHT camera of the TPS view.
	public Camera cameraR;
	// The LEFT camera of the TPS view.
	public Camera cameraL;
	// Offset for the TPS view while not zooming.
	public Vector3 camOffset = new Vector3(0.6f, 0.3f, -1.2f);
	// Offset for the TPS view while zooming.
	public Vector3 zoomOffset = new Vector3(0.45f, 0.3f, -0.35f);
	// Offset for close-up camera/zoom.
	public Vector3 closeOffset = new Vector3(0.6f, 0.3f, 0.0f);
	// Distance of the camera from the sight target while using iron sights.
	public float sightDistance = 0.01f;
	// Field of view while using iron sights.
	public float sightFOV = 45.0f;
	// Name of an effect script on the camera that is enabled only while using iron sights.
	public string sightEffect = string.Empty;
	// Field of view while zooming.
	public float zoomFOV = 45.0f;
	// Speed for the horizontal rotation.
	public float xSpeed = 20.0f;
	// Speed for the vertical rotation.
	public float ySpeed = 7.2f;
	// Limit Y.
	public float yMinLimit = -80.0f;
	public float yMaxLimit = 80.0f;
	// Joystick for camera input, use null to ignore.
	public Joystick cameraJoystick;
	// Distance to keep from objects like walls.
	// On TPS View, the camera will be aligned with the plane normal of the object in case objects are between player and camera.
	// So when using thin objects there may be issues.
	public float closerRadius = 0.2f;
	// Maximum and inimum scrolling zoom limit for TPS view.
	public float scrollMinLimit = 0.35f;
	public float scrollMaxLimit = 2.4f;
	// How fast the camera will smooth the zoom in and out when using the mouse scroll wheel, body tilt and switch views.
	public float smoothSpeed = 6.0f;
	// Should the inertia when moving the camera be active?
	public bool inertia = true;
	// Maximum speed of the inertia.
	public float maxInertialSpeed = 24.0f;
	// The mask of which the camera should collide with.
	public LayerMask lineOfSightMask = -1;
	// Should the game start on TPS view?
	public bool startThirdPerson = true;
	// Does the zoom use the bounds or mouse wheel scroll to zoom in/out?
	public bool zoomWhenAim = false;
	// Does the zoom use the bounds or mouse wheel scroll to zoom in/out?
	public bool zoomWhenAutoAim = false;
	// Set to false to deactivate the ability of the camera to switch views between FirstPerson and ThirdPerson modes.
	public bool switchViews = true;
	// Set to false to animate the distance while transitioning on and off iron sights or between views.
	public bool instantSwitching = true;
	// Set to true to animate the weapon reload inside the first person view.
	public bool animateWeaponReload = true;
	// Set to true to hide the head while using iron sights.
	public bool hideHead = false;
	// The player mesh renderer, which is used as a reference to hide the head or other parts of he body in TPS view using iron sights in first person.
	public Renderer playerMesh;
	// Materials for replacement to use hideHead feature in TPS view:
	// replaceMat[0] = upper body no head and no arms;
	// replaceMat[1] = arms;
	// replaceMat[2] = head.	
	public Material[] replaceMat;	
	// Set to true when this camera is used by the ragdoll.
	public bool ragdollCamera = false;
	// Stuff.
	[HideInInspector]
	public float distance;
	[HideInInspector]
	public float currentDistance;
	[HideInInspector]
	public float fovMultiplier = 1.0f;
	[HideInInspector]
	public bool zoom = false;
	[NonSerialized]
	public static Quaternion rotation;
	[NonSerialized]
	public static bool downSight;
		
	private float x = 0.0f;
	private float y = 0.0f;
	private float scrollDistance = 2.4f;
	private Transform tr;	
	// The parent of the camera is either fstTarget or thdTarget.
	private Transform target;	
	// Position camera should look at.
	private Vector3 direction;
	private Vector3 cameraOffset;
	private Vector3 smoothTargetPos;
	// Smooth the FOV anims.
	private float currentFOV;
	// Default rotation of the ragdoll camera.
	private Quaternion ragdollRot;
	private Quaternion camYRotation;
	// Original materials of the player mesh.
	private Material[] originalMat = new Material[0];
	// Effect to use while game is paused.
	private MonoBehaviour pauseEffect;
	// Instance of the sight effect for hiding while the camera isn't in iron sight mode.
	private MonoBehaviour sightEffectR;
	private MonoBehaviour sightEffectL;
	// Reference to the player.
	private Player player;
	// Reference to the tpsAnim.
	private TPSAnimation tpsAnim;
	// For gyro support.
	private Gyroscope gyro;
	
    public virtual void Awake()
    {
		// Any value assigned in the inspector is replaced by this object's own transform.
		rotateTransform = transform;
		tr = rotateTransform.root;
		
		if(!ragdollCamera)
		{
			// Player and TPSAnimation are expected on the root of the hierarchy.
			player = tr.GetComponent<Player>();
			tpsAnim = tr.GetComponent<TPSAnimation>();		
			if(GameStatus.gameType != GameType.ThirdPerson)
			{
				// Any non-ragdoll TPSCamera forces the game type to ThirdPerson.
				GameStatus.gameType = GameType.ThirdPerson;
			}
		}
	
		// Game can start at First Person or Third Person.    
		currentDistance = startThirdPerson ? scrollMaxLimit : fstDistance;
		// Default world offset.
        cameraOffset = camOffset;
		// Get FOV.
		currentFOV = cameraR.fieldOfView;
		
		if(GetComponent<Rigidbody>() != null)
		{
			// Freezing the rotation stops physics contacts from spinning the camera.
			GetComponent<Rigidbody>().freezeRotation = true;
		}
    }

    public virtual void Start()
    {
		if(ragdollCamera)
		{
			// The ragdoll camera is not under the player's root, so it reaches the player through
			// LevelStatus.
			player = LevelStatus.player;
			tpsAnim = LevelStatus.player.tpsAnim;
			cameraJoystick = (LevelStatus.player.tpsCam != null) ? LevelStatus.player.tpsCam.cameraJoystick : LevelStatus.player.fpsCam.cameraJoystick;	
			// downSight is static, so this clears iron sights for every TPSCamera.
			downSight = false;
			// Set default rotation for aiming animations.
			ragdollRot = rotateTransform.localRotation;
			x = rotateTransform.eulerAngles.y;			
			y = rotateTransform.eulerAngles.x;
			
			// Supports full VR headsets or just headtilt for small VR headsets.
			if(GameStatus.useGyro || GameStatus.headsetMode) 
			{
				// gyro is assigned only here and only for the ragdoll camera. LateUpdate5 reads it
				// under the same flags.
				gyro = Input.gyro;
			}
		}
    }
	
    public virtual void LateUpdate ()
    {	
		if(switchViews && Input.GetButtonDown("Camera"))
		{
			// Toggling here, before LateUpdate5 runs in the same frame, lets the new view apply
			// immediately.
			startThirdPerson = !startThirdPerson;
			// Exit from iron sight mode to avoid issues.
			downSight = false;
		}
		
		// Use iron sights.
		if(Input.GetButtonDown("DownSight")) 
		{
			DownSight();
		}
		
		if(ragdollCamera)
		{
			// LateUpdate5 is called from here only for the ragdoll camera.
			LateUpdate5();
		}
    }

    public virtual void LateUpdate5()
    {
    	// Do nothing while the game is paused.
		if(Time.deltaTime == 0 || Time.timeScale == 0)
		{
			return;
		}
		
		// Only rotate the camera if we have targets.
		if(fstTarget != null && thdTarget != null) 
		{
			// FOV multiplier.
			fovMultiplier = (Mathf.Abs(currentFOV - cameraR.fieldOfView) <= 0.1f) ? 1.0f : (cameraR.fieldOfView / currentFOV);
			
			// We leave options to use the scrolling input or bounds to zoom in/out in the TPS view.
			bool aiming = (zoomWhenAim && (zoomWhenAutoAim || !player.gameStatus.autoAim.autoAiming));
			// Third person with aiming zooms while tpsAnim.aim is set; otherwise zoom follows
			// holding Fire3. Zoom is never on while sighting, busy or on the ragdoll camera.
			zoom = (startThirdPerson ? ((aiming) ? (tpsAnim.aim && !TPSAnimation.busy) : Input.GetButton("Fire3")) : Input.GetButton("Fire3")) && !downSight && !TPSAnimation.busy && !ragdollCamera;
			
			// If for any reason the game is already zoomed in, we change the FOV.
			if(zoom)
			{
				// The fraction deltaTime * smoothSpeed is about 0.1 per frame at 60 fps with speed
				// 6.
				cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);			
				if(cameraL != null)
				{
					cameraL.fieldOfView = cameraR.fieldOfView;
				}
			}
			
			// Rotation of the camera.
			if (ragdollCamera)
			{
				// While any touch is active, only the joystick steers. Otherwise the mouse and the
				// extra axes are summed and clamped to [-1, 1] before scaling.
				x += Mathf.Clamp((Input.touchCount != 0) ? ((cameraJoystick != null) ? cameraJoystick.position.x : 0) : 
				Input.GetAxis("Mouse X") + Input.GetAxis("Horizontal3") + Input.GetAxis("Horizontal4"), -1, 1) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? xSpeed : GameStatus.mouseSensitivityX);
				y -= Mathf.Clamp((Input.touchCount != 0) ? ((cameraJoystick != null) ? cameraJoystick.position.y : 0) : 
				Input.GetAxis("Mouse Y") + Input.GetAxis("Vertical3") + Input.GetAxis("Vertical4"), -1, 1) * fovMultiplier * (GameStatus.gameType != GameType.ThirdPerson ? ySpeed : GameStatus.mouseSensitivityY);
				
				if(GameStatus.gameType == GameType.ThirdPerson)
				{
					// Handle full VR.
					if(GameStatus.useGyro && GameStatus.fullVR || GameStatus.headsetMode)
					{
						Quaternion cameraRotX = Quaternion.Euler(y, 0, 0);
						Quaternion cameraRotY = Quaternion.Euler(0, x, 0);
						if(GameStatus.headsetMode)
						{
							// headsetMode takes precedence over fingerRotation and applies no
							// pitch from y.
							tpsAnim.gyroRotation = cameraRotY * TPSAnimation.ConvertRotation(tpsAnim.referenceRotation * gyro.attitude);
						}
						else if(GameStatus.fingerRotation)
						{
							tpsAnim.gyroRotation = cameraRotY * TPSAnimation.ConvertRotation(tpsAnim.referenceRotation * gyro.attitude) * cameraRotX;
						}
						else 
						{
							tpsAnim.gyroRotation = tpsAnim.cameraBase * TPSAnimation.ConvertRotation(tpsAnim.referenceRotation * gyro.attitude);
						}
					}
					else 
					{
						if(GameStatus.useGyro)
						{
							x -= gyro.rotationRateUnbiased.y * GameStatus.gyroSensitivity;
							y -= gyro.rotationRateUnbiased.x * GameStatus.gyroSensitivity;
						}
						tpsAnim.gyroRotation = Quaternion.Euler(y, x, 0);
					}
					// Manipulate the body tilt a little with some lerping for smoothing the movement.
					tpsAnim.camRotation = inertia ? Quaternion.Slerp(tpsAnim.camRotation, tpsAnim.gyroRotation, Time.deltaTime * maxInertialSpeed) : tpsAnim.gyroRotation;
				}
			}
			
			// Equalize the body and head. 
			// First person view is only vertical and TPS view also uses body tilt.
			if(GameStatus.gameType == GameType.ThirdPerson)
			{				
				rotation = tpsAnim.camRotation;
				// Only the yaw of the tilted rotation is kept, so closeOffset stays level.
				camYRotation = Quaternion.Euler(0, rotation.eulerAngles.y, 0);
			}
			else
			{
				rotation = Quaternion.Euler(y, x, 0);
				camYRotation = Quaternion.Euler(0, x, 0);
			}
						
			// Use iron sight.
			if(downSight)
			{
				// If the player starts using sights in the middle of a transition from TPS to FPS view, we need to switch the targets.
				target = player.weapons[player.currentWeapon].weapon.sightTarget;
				// Resetting to the player lets the camera smooth from the player when leaving
				// sights into third person.
				smoothTargetPos = thdTarget.position;
				// If we want to change the distance smoothly.
				currentDistance = instantSwitching ? sightDistance : Mathf.Lerp(currentDistance, sightDistance, Time.deltaTime * smoothSpeed);
				
				// The camera has reached the sight position.
				if(Mathf.Abs(cameraR.fieldOfView - sightFOV) < 5 && Mathf.Abs(currentDistance - sightDistance) < 0.01f)
				{
					// If the weapon has a scope texture and a scope rendering camera, we need to adjust the fov.
					if(player.weapons[player.currentWeapon].weapon.scopeTexture != null)
					{
						cameraR.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
						if(cameraL != null)
						{
							cameraL.fieldOfView = cameraR.fieldOfView;
						}
						// This uses the default RequireReceiver option, so something under tr must
						// handle ShowOptics.
						tr.BroadcastMessage("ShowOptics");
					}
					// Hide Head.
					if(hideHead)
					{
						HideHead(true);
					}
				}
				else if(!player.weapons[player.currentWeapon].weapon.inScope)
				{
					cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, sightFOV, Time.deltaTime * smoothSpeed);
					if(cameraL != null)
					{
						cameraL.fieldOfView = cameraR.fieldOfView;
					}
				}
				rotateTransform.rotation = rotation;
				// The Direction is calculated with a vector3 forward multiplied by the rotation.
				direction = rotation * -Vector3.forward;
				rotateTransform.position = target.position + direction * currentDistance;
			}
			// To use the FPS view.
			else if(!startThirdPerson || GameStatus.headsetMode)
			{
				// The parent our camera is either the first person transform.
				rotateTransform.parent = fstTarget;
                target = fstTarget;
				// The target is the third person transform in case we need to switch between views.
				smoothTargetPos = thdTarget.position;
				// Hide Head.
				if(hideHead && Mathf.Abs(currentDistance - fstDistance) < 0.01f)
				{
					HideHead(true);
				}
				
				// Change matrix and rotation depending if we are animating the reload or not.
				if(ragdollCamera)
				{
					rotateTransform.localRotation = ragdollRot;
					direction = rotateTransform.rotation * -Vector3.forward;
				}
				else
				{
					// We don't want the animations mess up with the camera so we need to do some check to avoid issues.
					if(tpsAnim.reloading && animateWeaponReload || tpsAnim.weaponChanged || tpsAnim.tpsDamage.noRepeat || tpsAnim.deactivate || player.cm.ladderClimbing)
					{
						rotateTransform.rotation = target.rotation;
						if(tpsAnim.tpsDamage.noRepeat)
						{
							// After damage, the yaw input is set to the head's current yaw.
							tpsAnim.inputX = rotateTransform.rotation.eulerAngles.y;
						}
						Quaternion tiltedRotation = rotateTransform.rotation;
						tiltedRotation.eulerAngles = new Vector3(tiltedRotation.eulerAngles.x + tpsAnim.inputY, tiltedRotation.eulerAngles.y, tiltedRotation.eulerAngles.z);
						rotateTransform.rotation = tiltedRotation;
						direction = rotateTransform.rotation * -Vector3.forward;
					}
					else
					{
						rotateTransform.rotation = rotation;
						direction = rotation * -Vector3.forward;
					}
				}
				
				// If we want to change the distance smoothly.
				currentDistance = (instantSwitching || ragdollCamera) ? fstDistance : Mathf.Lerp(currentDistance, fstDistance, Time.deltaTime * smoothSpeed);
					
				// For freelook on first person view.
				// Camera has to be on top of the player's head always.
				rotateTransform.position = target.position + direction * currentDistance;
			}
			// Use TPS view.
			else if(startThirdPerson)
			{
				// The parent for our camera is the player itself.
				rotateTransform.parent = tr;
				rotateTransform.rotation = rotation;
				// For smoothing the camera to always look at where the player is looking.
				smoothTargetPos = Vector3.Lerp(smoothTargetPos, thdTarget.position, Time.deltaTime * smoothSpeed);
				// But force the horizontal and vertical axis to be equal to the player's position.
				smoothTargetPos.x = thdTarget.position.x;
				smoothTargetPos.z = thdTarget.position.z;
				// Using iron sight or not will modify the camera offset vector.
				cameraOffset = (!aiming || !zoom) ? Vector3.Lerp(cameraOffset, camOffset, Time.deltaTime * smoothSpeed) : 
				Vector3.Lerp(cameraOffset, zoomOffset, Time.deltaTime * smoothSpeed);
				// Calculate the camera position.
				Vector3 wantedPosition = smoothTargetPos + rotation * cameraOffset;
				// Calculate the close offset position.
				Vector3 closePosition = thdTarget.position + camYRotation * closeOffset;
				// Raycast on third person view to ignore objects between camera and player.
				RaycastHit ignoreHit = new RaycastHit();			
				// distanceC is the length of closeOffset, and dirC divides by it, so closeOffset
				// needs a non-zero length.
				float distanceC = Vector3.Distance(closePosition, thdTarget.position);
				Vector3 dirC = (closePosition - thdTarget.position) / distanceC;
				// If the camera gets real close to the player, it might be caught in impossible positions, so we adjust it here.
				if(Physics.Raycast(thdTarget.position, dirC, out ignoreHit, distanceC + closerRadius, lineOfSightMask.value))
				{
					// The pivot is pulled to 0.1 off the surface along its normal.
					closePosition = ignoreHit.point + ignoreHit.normal * 0.1f;
				}
				// Draw Lines is visible in the editor only.
				Debug.DrawLine(thdTarget.position, closePosition, Color.white);
				// Distance between camera and main player.
				distance = Vector3.Distance(wantedPosition, closePosition);
				
				if(zoom)
				{				
					// If we want zoom on bounds.
					currentDistance = (!aiming) ? scrollMinLimit : 
					Mathf.Lerp(currentDistance, distance, Time.deltaTime * smoothSpeed);
				}
				else
				{
					if(!GameStatus.scrollSelectsWeapons)
					{
						// One wheel step of 0.1 with speed 6 moves the camera 0.6 closer, kept
						// within the scroll limits.
						scrollDistance -= Input.GetAxis("Mouse ScrollWheel") * smoothSpeed;
						scrollDistance = Mathf.Clamp(scrollDistance, scrollMinLimit, scrollMaxLimit);
						currentDistance = Mathf.Lerp(currentDistance, scrollDistance, Time.deltaTime * smoothSpeed);
					}	
					else if(GameStatus.scrollSelectsWeapons)
					{
						currentDistance = Mathf.Lerp(currentDistance, distance, Time.deltaTime * smoothSpeed);
					}
				}
				
				// Check if another object is blocking the view.
				RaycastHit hitInfo = new RaycastHit();
				// direction divides by distance, so wantedPosition must differ from closePosition.
				direction = (wantedPosition - closePosition) / distance;
				// The ray length is the distance chosen above plus closerRadius.
				if(Physics.Raycast(closePosition, direction, out hitInfo, ((!zoom) ? ((GameStatus.scrollSelectsWeapons) ? distance : scrollDistance) : 
				(!aiming) ? scrollMinLimit : distance) + closerRadius, lineOfSightMask.value))
				{
					// A hit snaps the distance without easing, so the camera stays closerRadius in
					// front of the obstacle. A hit nearer than closerRadius makes the distance
					// negative.
					currentDistance = hitInfo.distance - closerRadius;
				}	            
	            rotateTransform.position = closePosition + direction * currentDistance;
				// Hide Head.
				if(hideHead)
				{
					HideHead(false);
				}
			}
		
			// If we are using iron sight with a effect script attached to the camera, we may need to disable the script in some cases.
			if(sightEffect != string.Empty)
			{
				DownSightEffect();
			}
			// Default FOV.
			if(!downSight && !ragdollCamera)
			{
				if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.inScope)
				{	
					// Since we are not using the TPS Camera for the scope target, everything that inherits from itself won't be visible. 
					// Use BroadCastMessage to send a message to the scripts we need to hide (or disable) while we are using iron sights.
					tr.BroadcastMessage("HideOptics", SendMessageOptions.DontRequireReceiver);
				}
				if(!zoom)
				{
					// Outside sights and zoom, the FOV eases back to the default captured in
					// Awake.
					cameraR.fieldOfView = Mathf.Lerp(cameraR.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
					if(cameraL != null)
					{
						cameraL.fieldOfView = cameraR.fieldOfView;
					}
				}
			}
			
			// Update the crosshair position.
			CrosshairAnimator.t.position = Vector3.Lerp(CrosshairAnimator.t.position, 
			PlayerSpeech.autoAim && PlayerSpeech.enemy != null ? Camera.main.WorldToViewportPoint(PlayerSpeech.enemy.position) : 
			new Vector3(0.5f, 0.5f, 0.0f), Time.deltaTime * smoothSpeed * 1.5f);
		}
	}
	
	// Downsight for TPS view.
	public virtual void DownSight()
	{
		// The ragdoll camera ignores sight toggles.
		if(!ragdollCamera)
		{
			if(downSight)
			{
				downSight = false;
			}
			else if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null
			&& !TPSAnimation.busy)
			{
				// While aiming, sights engage only once CameraAimTargets.aimed is set.
				if(!tpsAnim.aim || tpsAnim.aim && CameraAimTargets.aimed)
				{
					downSight = true;
				}
			}
		}
	}
	
	// Some scripts can disrupt the iron sights view, this will try to disable then while the camera isn't using it.
	public virtual void DownSightEffect()
	{
		if(sightEffectR == null)
		{
			// The lookup is retried every frame until it finds the component. The left camera is
			// searched only in headsetMode.
			sightEffectR = cameraR.GetComponent(sightEffect) as MonoBehaviour; 
		}
		if(sightEffectL == null && GameStatus.headsetMode)
		{
			sightEffectL = cameraL.GetComponent(sightEffect) as MonoBehaviour; 
		}
		if(sightEffectR != null)
		{
			// The effect is on only while sighting, with effects enabled, and with a weapon that
			// has no scopeCamera.
			sightEffectR.enabled = (downSight && GameStatus.enableEffects 
			&& player.weapons[player.currentWeapon].weapon.scopeCamera == null); 
		}
		if(sightEffectL != null)
		{
			sightEffectL.enabled = (downSight && GameStatus.enableEffects 
			&& player.weapons[player.currentWeapon].weapon.scopeCamera == null); 
		}
	}
	
	// To avoid breaking any code in tps view, this is used for switching between first and third person views without causing major issues.
	public virtual void SwitchCamera()
	{
		if (!switchViews) 
		{
			return;
		}
		startThirdPerson = !startThirdPerson;
		// Exit from iron sight mode to avoid issues.
		downSight = false;
	}
	
	// We should avoid changing the view directly, but in some cases, changing it directly may be needed.
	// Only to used with SwitchCamera = false.
	public virtual void SwitchView(bool thirdPerson)
	{
		// Unlike SwitchCamera, this ignores switchViews.
		startThirdPerson = thirdPerson;
		downSight = false;
	}
	
	// Method used to hide the players head (optional for first person). 
	public virtual void HideHead(bool hide)
	{
		// Whole material arrays are swapped. replaceMat lists its slots in the order given above
		// its field.
		if(!hideHead || playerMesh == null) return;
		playerMesh.sharedMaterials = !hide ? originalMat : replaceMat;
	}
	
	// Make sure the head is shown in case the script is somehow is disabled.
	public virtual void OnDisable()
	{
		HideHead(false);
	}
	
	public virtual void OnEnable()
	{
		// Store the original materials of the mesh renderer.
		if(hideHead && originalMat.Length == 0)
		{
			// Materials are captured only once. Later enables keep the first set.
			originalMat = playerMesh.sharedMaterials;
		}
		// Get the position of the TPS target.
		smoothTargetPos = thdTarget.position;
		// Disable the effect while paused.
		pauseEffect = cameraR.GetComponent(GameStatus.pauseEffect) as MonoBehaviour; 
		if(pauseEffect != null)
		{
			pauseEffect.enabled = false; 
		}
		if(cameraL != null)
		{
			pauseEffect = cameraL.GetComponent(GameStatus.pauseEffect) as MonoBehaviour; 
			if(pauseEffect != null)
			{
				pauseEffect.enabled = false; 
			}
		}
	}
	
}

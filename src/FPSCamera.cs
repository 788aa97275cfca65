/*
 * Turns look input from the mouse, gamepad axes or an on-screen joystick into yaw and pitch
 * angles, smooths them into the camera's rotation, and turns the character root's yaw to follow.
 * Update also decides each frame whether aim-down-sight is active, handles the zoom button, and
 * adds a sine-based head bob to a chosen transform whose local rotation feeds into the final
 * camera rotation. LateUpdate5 reads the shared downSight flag set by Update to slide the sight
 * object into line with the weapon's sight target and to adjust field of view and scope optics.
 * Start caches the components and rest poses that both methods use as baselines.
 */
using UnityEngine;
using System;

[AddComponentMenu ("Shooter Engine/Camera/FPS Camera")]
[Serializable]
public class FPSCamera : MonoBehaviour 
{
	public Joystick cameraJoystick;
	
	[NonSerialized]
	public static float fovMultiplier = 1;
	
	public float xSpeed = 20;
	public float ySpeed = 7.2f;

	public float yMinLimit = -60;
	public float yMaxLimit = 60;
	
	public bool invertY = true;
	
	public float zoomFOV = 40;
	public float smoothSpeed = 6;

	public bool inertia = true;
	public float maxInertialSpeed = 24;

	public Transform downSightObject;
	public float downSightSpeed = 0.06f;
	public float downSightStiffness = 0.04f;
	
	public bool headBobEnabled = true;
	public Transform headBobObject;
	public Vector3 headBobDistance = new Vector3(0.1f, -0.05f, 0.05f);
	public Vector3 headBobRotation = new Vector3(0.5f, 0.25f, 0.25f);
	
	/// <summary>
	/// Target yaw (x) and pitch (y) in degrees, accumulated from look input; y is kept within
	/// yMinLimit..yMaxLimit. inertialX and inertialY trail these targets and are what the camera
	/// rotation uses.
	/// </summary>
	[HideInInspector]
	public float x = 0;
	[HideInInspector]
	public float y = 0;
	[HideInInspector]
	public float inertialX;
	[HideInInspector]
	public float inertialY;
	[HideInInspector]
	public float headBobSpeed = 5;
	
	/// <summary>
	/// True while aim-down-sight is active. Update recomputes it from the Fire2 button or the
	/// toggled downsight flag plus weapon and animation state, and LateUpdate5 reads it.
	/// </summary>
	[NonSerialized]
	public static bool downSight;
	
	/// <summary>
	/// Toggle flipped by DownSight, so aim-down-sight can stay on without holding Fire2.
	/// </summary>
	[NonSerialized]
	public static bool downsight;
	
	private Camera c;
	private Transform t;
	private Transform tr;
	
	private CharacterController controller;
	private CharacterMotor cm;
	
	private Player player;
	private FPSAnimation fpsAnim;
	
	private MonoBehaviour pauseEffect;
	
	/// <summary>
	/// Field of view at Start: the value the view returns to when not zooming, and the denominator
	/// of fovMultiplier.
	/// </summary>
	private float currentFOV;
	private float time;
	/// <summary>
	/// Rest pose of headBobObject that bobbing oscillates around and eases back to.
	/// </summary>
	private Vector3 initialLocalPos;
	private Quaternion initialLocalRot;
	
	private Vector3 originalPosition;
	private Vector3 curDownSightObjPos;
	/// <summary>
	/// Parent origin expressed in camera-local space, used to move the camera onto the sight target
	/// while shooting in scope.
	/// </summary>
	private Vector3 camToParentDiff;
	/// <summary>
	/// Velocity state that SmoothDamp carries between calls for the sight object.
	/// </summary>
	private Vector3 downSightDump = Vector3.zero;

	public virtual void Start ()
	{
		this.c = GetComponent <Camera> ();
		
		this.t = transform;
		this.tr = t.root;
		
		// Without an assigned bob object, the camera itself bobs.
		if(this.headBobObject == null)
		{
			this.headBobObject = this.t;
		}
		
		this.controller = tr.GetComponent <CharacterController> ();
		this.cm = tr.GetComponent <CharacterMotor> ();

		this.player = tr.GetComponentInChildren <Player> ();
		this.fpsAnim = tr.GetComponentInChildren <FPSAnimation> ();
		
		this.currentFOV = c.fieldOfView;
		this.initialLocalPos = headBobObject.localPosition;
		this.initialLocalRot = headBobObject.localRotation;

		this.originalPosition = t.localPosition;
		// Requires downSightObject to be assigned; its position here is the rest spot it returns
		// to when not sighting.
		this.curDownSightObjPos = downSightObject.localPosition;

		this.camToParentDiff = t.InverseTransformPoint (t.parent.position);
	}

	public virtual void  Update ()
	{
		// Skips everything while time is frozen, so look input and bob timing do not advance.
		if (Time.deltaTime == 0 || Time.timeScale == 0)
		{
			return;
		}
		
		fovMultiplier = (Mathf.Abs(currentFOV - c.fieldOfView) <= 0.1f) ? 1 : (c.fieldOfView / currentFOV);

		// Fire3 zooms toward zoomFOV only when not sighting; while sighting, LateUpdate5 drives
		// the field of view.
		if(Input.GetButton ("Fire3") && !downSight)
		{
			c.fieldOfView = Mathf.Lerp (c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
		}		
		
		// Sighting needs Fire2 with no touches or the downsight toggle, a current weapon with a
		// sight target, no busy animation and, when aiming, CameraAimTargets.aimed.
		downSight = (Input.touchCount == 0 && Input.GetButton ("Fire2") || downsight) && player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.sightTarget != null && !FPSAnimation.busy && (!fpsAnim.aim || fpsAnim.aim && CameraAimTargets.aimed);
		
		if(!LevelStatus.pauseMenu.hideGUI)
		{
			// With any touch on screen, only the camera joystick drives looking (0 when none is
			// assigned); otherwise the mouse and the two extra axis pairs are summed.
			var x_axis = Input.touchCount != 0 ? (cameraJoystick != null ? cameraJoystick.position.x : 0) : (Input.GetAxis ("Mouse X") + (Input.GetAxis("Horizontal3")) + (Input.GetAxis("Horizontal4")));
			var y_axis = Input.touchCount != 0 ? (cameraJoystick != null ? cameraJoystick.position.y : 0) : (Input.GetAxis ("Mouse Y") + (Input.GetAxis("Vertical3")) + (Input.GetAxis("Vertical4")));
			
			// Each axis is clamped to -1..1 before scaling, so one frame turns at most the
			// sensitivity times fovMultiplier degrees.
			x += Mathf.Clamp(x_axis, -1, 1) * fovMultiplier * GameStatus.mouseSensitivityX;
			y += Mathf.Clamp(y_axis, -1, 1) * fovMultiplier * GameStatus.mouseSensitivityY * (invertY ? -1 : 1);
		}
		
		// Only pitch is clamped; yaw x grows without bound, which LerpAngle tolerates because it
		// takes the short way round.
		y = ClampAngle (y, yMinLimit, yMaxLimit);
		
		if(inertia)
		{
			// While shooting, the follow rate drops to a fifth. Pitch follow is scaled by
			// sensitivityX / sensitivityY, so sensitivities of 2 and 1 make pitch catch up twice
			// as fast as yaw.
			inertialX = Mathf.LerpAngle (inertialX, x, !fpsAnim.shoot ? Time.deltaTime * maxInertialSpeed : Time.deltaTime * maxInertialSpeed * 0.2f);
			inertialY = Mathf.LerpAngle (inertialY, y, !fpsAnim.shoot ? Time.deltaTime * maxInertialSpeed * GameStatus.mouseSensitivityX / GameStatus.mouseSensitivityY : Time.deltaTime * maxInertialSpeed * 0.2f);
		}
		else
		{
			// Without inertia the angles snap to the target, except while shooting, when they
			// still lag at a fifth of the rate.
			inertialX = !fpsAnim.shoot ? x : Mathf.LerpAngle (inertialX, x, Time.deltaTime * maxInertialSpeed * 0.2f);
			inertialY = !fpsAnim.shoot ? y : Mathf.LerpAngle (inertialY, y, Time.deltaTime * maxInertialSpeed * 0.2f);
		}
		
		if(!fpsAnim.moved)
		{
			var targetVec = tr.localRotation.eulerAngles;
			// The character root's yaw eases toward x, at 0.75 of maxInertialSpeed normally and
			// 0.25 while aiming.
			targetVec.y = Mathf.LerpAngle (targetVec.y, x, !fpsAnim.aim ? Time.deltaTime * maxInertialSpeed * 0.75f : Time.deltaTime * maxInertialSpeed * 0.25f);
			
			tr.localRotation = Quaternion.Euler (targetVec);
			
		}
			
		#region Head Bob

		if(headBobEnabled)
		{	
			if(headBobObject == fpsAnim.playerObject)
			{
				// When the bob object is the player object, its rest height follows
				// fpsAnim.playerObjectPos so bobbing stays centred on the current height.
				initialLocalPos.y = fpsAnim.playerObjectPos;
			}
			
			// Bobs only when moving faster than 0.6 and grounded; otherwise the object eases back
			// to rest at rate 6.
			if(controller.velocity.magnitude > 0.6f && fpsAnim.grounded)
			{
				time += Time.deltaTime;
				
				// amount weights bob strength from 0 to 1 using the movement direction: vertical
				// input on ladders, otherwise |x|+|z| capped at 1. A direction of (0.5, 0, 0.3)
				// gives 0.8, so each value is 80% bob and 20% rest.
				float amount = Mathf.Min (1f, cm.ladderClimbing ? Mathf.Abs(fpsAnim.directionVector.y) : Mathf.Abs(fpsAnim.directionVector.x) + Mathf.Abs(fpsAnim.directionVector.z));
				
				// Map the sine wave for both camera bounce and swaying.
				float camSine1 = Mathf.Sin(Time.time * headBobSpeed + (Mathf.PI / 2));
				// The y and z bounce runs at twice the frequency of the x sway, so the head dips
				// twice per side-to-side cycle.
				float camSine2 = Mathf.Sin(Time.time * 2 * headBobSpeed);
				
				float rotSine1 = Mathf.Sin(Time.time * 2 * headBobSpeed + (Mathf.PI / 2));
				float rotSine2 = Mathf.Sin(Time.time * headBobSpeed);

				//Set the position of the camera on the x, y, and z axis.
				float xNoAim = initialLocalPos.x + (headBobDistance.x * camSine1);
				Vector3 bobPosition = headBobObject.localPosition;
				bobPosition.x = initialLocalPos.x * (1 - amount) + xNoAim * amount;
				headBobObject.localPosition = bobPosition;
				
				float yNoAim = initialLocalPos.y + (headBobDistance.y * camSine2);
				bobPosition = headBobObject.localPosition;
				bobPosition.y = initialLocalPos.y * (1 - amount) + yNoAim * amount;
				headBobObject.localPosition = bobPosition;
				
				float zNoAim = initialLocalPos.z + (headBobDistance.z * camSine2);
				bobPosition = headBobObject.localPosition;
				bobPosition.z = initialLocalPos.z * (1 - amount) + zNoAim * amount;
				headBobObject.localPosition = bobPosition;
				
				Vector3 bobEuler = headBobObject.localRotation.eulerAngles;
				// Each rotation axis blends the rest angle with the rest angle plus its bob
				// amplitude, using the same amount weight as position.
				bobEuler.x = initialLocalRot.eulerAngles.x * (1 - amount) + ((initialLocalRot.eulerAngles.x + (headBobRotation.x * rotSine1)) * amount);
				headBobObject.localRotation = Quaternion.Euler (bobEuler);
				
				bobEuler = headBobObject.localRotation.eulerAngles;
				bobEuler.y = initialLocalRot.eulerAngles.y * (1 - amount) + ((initialLocalRot.eulerAngles.y + (headBobRotation.y * rotSine2)) * amount);
				headBobObject.localRotation = Quaternion.Euler (bobEuler);
				
				bobEuler = headBobObject.localRotation.eulerAngles;
				bobEuler.z = initialLocalRot.eulerAngles.z * (1 - amount) + ((initialLocalRot.eulerAngles.z + (headBobRotation.z * rotSine2)) * amount);
				headBobObject.localRotation = Quaternion.Euler (bobEuler);
 			}
			
			else
			{
				time = 0;
				
				headBobObject.localPosition = Vector3.Lerp (headBobObject.localPosition, initialLocalPos, Time.deltaTime * 6);
				headBobObject.localRotation = Quaternion.Lerp (headBobObject.localRotation, initialLocalRot, Time.deltaTime * 6);
			}
		}

		#endregion
		
		// The bob object's local rotation is added on top of the smoothed look angles, so its tilt
		// shows in the view.
		t.rotation = Quaternion.Euler (inertialY + headBobObject.localRotation.eulerAngles.x, inertialX + headBobObject.localRotation.eulerAngles.y, headBobObject.localRotation.eulerAngles.z);
		
		// The crosshair eases toward the enemy's viewport position when auto-aim has a target, and
		// otherwise toward screen centre (0.5, 0.5).
		CrosshairAnimator.t.position = Vector3.Lerp (CrosshairAnimator.t.position, PlayerSpeech.autoAim && PlayerSpeech.enemy != null ? Camera.main.WorldToViewportPoint (PlayerSpeech.enemy.position) : new Vector3 (0.5f, 0.5f, 0), Time.deltaTime * smoothSpeed * 1.5f);
	}

	public virtual void LateUpdate5 ()
	{
		if(downSight)
		{
			Transform sightTarget = player.weapons[player.currentWeapon].weapon.sightTarget;
			
			// Replaces the sight object's offset in camera space with its offset in sight-target
			// space, so that at sightedPosition the sight target sits where the camera is.
			Vector3 objectInCamera = t.InverseTransformPoint (downSightObject.position);
			Vector3 objectInSight = sightTarget.InverseTransformPoint (downSightObject.position);
			Vector3 sightedPosition = downSightObject.localPosition - objectInCamera + objectInSight;
			
			// Once the field of view is within 1 degree of zoomFOV, alignment uses
			// downSightStiffness. With a scope texture, the field of view jumps to scopeFOV and
			// ShowOptics is broadcast on the root.
			if(Mathf.Abs(c.fieldOfView - zoomFOV) < 1)
			{
				downSightObject.localPosition = Vector3.SmoothDamp (downSightObject.localPosition, sightedPosition, ref downSightDump, downSightStiffness);
				
				if(player.weapons[player.currentWeapon].weapon.scopeTexture != null)
				{
					c.fieldOfView = player.weapons[player.currentWeapon].weapon.scopeFOV;
					tr.BroadcastMessage ("ShowOptics");
				}
			}
			else
			{
				// When the field of view is away from zoomFOV and the weapon is in scope, the
				// camera is moved onto the sight target and copies its rotation while shooting;
				// otherwise it eases back to originalPosition.
				if(player.weapons[player.currentWeapon].weapon.inScope)
				{
					downSightObject.localPosition = Vector3.SmoothDamp (downSightObject.localPosition, sightedPosition, ref downSightDump, downSightStiffness);
					
					if(fpsAnim.shoot)
					{
						Vector3 sightInParent = t.parent.InverseTransformPoint (sightTarget.position);
						
						t.localPosition = t.localPosition - (sightInParent + camToParentDiff);
						t.rotation = sightTarget.rotation;
					}
					else
					{
						t.localPosition = Vector3.Lerp (t.localPosition, originalPosition, Time.deltaTime * 12);
					}
				}
				else
				{
					// Still zooming in: align at downSightSpeed and keep easing the field of view
					// toward zoomFOV.
					downSightObject.localPosition = Vector3.SmoothDamp (downSightObject.localPosition, sightedPosition, ref downSightDump, downSightSpeed);
					c.fieldOfView = Mathf.Lerp (c.fieldOfView, zoomFOV, Time.deltaTime * smoothSpeed);
				}
			}
		}
		else
		{
			// Leaving sight: the sight object returns to rest, the camera snaps back, optics are
			// hidden if the weapon is in scope, and the field of view eases back unless Fire3
			// holds the zoom.
			downSightObject.localPosition = Vector3.SmoothDamp (downSightObject.localPosition, curDownSightObjPos, ref downSightDump, downSightSpeed);
			t.localPosition = originalPosition;
			
			if(player.weapons[player.currentWeapon].weapon != null && player.weapons[player.currentWeapon].weapon.inScope)
			{
				tr.BroadcastMessage ("HideOptics", SendMessageOptions.DontRequireReceiver);
			}
			
			if(!Input.GetButton ("Fire3"))
			{
				c.fieldOfView = Mathf.Lerp (c.fieldOfView, currentFOV, Time.deltaTime * smoothSpeed);
			}
		}
	}

	public virtual void DownSight ()
	{
		downsight = !downsight;
	}

	/// <summary>
	/// Wraps by one turn when beyond ±360, then clamps: 370 becomes 10 and -400 becomes -40 before
	/// the clamp to min..max.
	/// </summary>
	public static float ClampAngle (float angle, float min, float max) 
	{
		if (angle < -360)
		{
			angle += 360;
		}
		if (angle > 360) 
		{
			angle -= 360;
		}
		return Mathf.Clamp (angle, min, max);
	}
	
	/// <summary>
	/// The pause effect is switched off whenever the camera is enabled, and the game type is
	/// first person again (also when the player comes back after a third-person alternate player).
	/// </summary>
	public virtual void OnEnable ()
	{
		// The pause effect is looked up on this camera by GameStatus.pauseEffect and may be
		// absent.
		this.pauseEffect = GetComponent (GameStatus.pauseEffect) as MonoBehaviour;
		
		if(pauseEffect != null)
		{
			pauseEffect.enabled = false;
		}
		
		if(GameStatus.gameType != GameType.FirstPerson)
		{
			GameStatus.gameType = GameType.FirstPerson;
		}
	}
}

/*
 * Turns touches on a GUITexture into an on-screen joystick, touch pad, button or swipe detector,
 * exposing the result through position, tapCount and messages broadcast to configured targets.
 * Start converts the texture's placement into pixel rectangles and knob bounds. Each frame, Update
 * latches a finger, moves the knob or measures the drag, fires tap or swipe messages and applies
 * the dead zone. Instances share a static array filled by EnumerateJoysticks, which lets an
 * exclusive control refuse touches another exclusive control covers and release fingers another
 * control has latched.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(GUITexture))]
[Serializable]
public class Joystick : MonoBehaviour
{
	[NonSerialized]
	private static Joystick[] joysticks;

	public JoystickType joystickType = JoystickType.Joystick;
	
	public bool touchPadEntireScreen = false;
	
	public float Xsensitivity = 0.5f;
	public float Ysensitivity = 0.5f;
	
	public bool buttonAsToggle;
	
	/// <summary>
	/// When true, this control releases a finger that another exclusive control latches, and it
	/// defers touches that another exclusive control also holds or covers.
	/// </summary>
	public bool touchExclusive = true;
	public Texture touchedTexture;
	public Rect touchZone;
	
	public Vector2 deadZone = Vector2.zero;
	public bool normalize = false;
	
	/// <summary>
	/// Per-axis output: -1..1 for Joystick and non-swipe TouchPad, or a direction scaled by the
	/// sensitivities in swipe mode. FPSCamera reads it for looking.
	/// </summary>
	public Vector2 position;
	
	public int tapCount;

	public GameObject singleTapTarget;
	public String singleTapMessage;
	
	public GameObject doubleTapTarget;
	public String doubleTapMessage;
	
	public bool continuous;
	
	public float minSwipeDelta = 10;
	
	[HideInInspector]
	public bool enumeratedJoysticks = false;
	
	[HideInInspector]
	public GUITexture gui;
	[HideInInspector]
	public int lastFingerId = -1;
	
	/// <summary>
	/// Seconds after a first press during which further presses count as extra taps.
	/// </summary>
	private float tapTimeDelta = 0.3f;
	private float tapTimeWindow;
	
	/// <summary>
	/// Screen point where the current finger latched; the origin for touch pad drag and swipe
	/// distance.
	/// </summary>
	private Vector2 fingerDownPos;
	
	private Texture normalTexture;
	
	private Rect defaultRect;
	private Boundary guiBoundary = new Boundary();
	private Vector2 guiTouchOffset;
	private Vector2 guiCenter;
	
	private Vector2 m_PreviousTouchPos;
	
	public virtual void Awake ()
	{
		
	}

	public virtual void Start ()
	{
		gui = GetComponent<GUITexture>();
		
		normalTexture = gui.texture;
		
		defaultRect = gui.pixelInset;
		
		// For Joystick and TouchPad, the transform's viewport position is folded into the pixel
		// inset and the transform is moved to 0,0, so only the inset places the texture. Position
		// x 0.1 on a 1000 px wide screen adds 100 px.
		if(joystickType == JoystickType.TouchPad || joystickType == JoystickType.Joystick)
		{
			defaultRect.x += transform.position.x * Screen.width;
			defaultRect.y += transform.position.y * Screen.height;
			
			Vector3 screenPosition = transform.position;
			screenPosition.x = 0;
			transform.position = screenPosition;
			
			screenPosition = transform.position;
			screenPosition.y = 0;
			transform.position = screenPosition;
			
			if(joystickType == JoystickType.TouchPad)
			{
				if(touchPadEntireScreen)
				{
					// The touch zone is the whole screen, or the texture's rect when there is a
					// texture; otherwise the inspector value stays.
					touchZone = new Rect(0, 0, Screen.width, Screen.height);
				}
				
				else if(gui.texture != null)
				{
					touchZone = defaultRect;
				}
			}
			
			else
			{
				guiTouchOffset.x = defaultRect.width * 0.5f;
				guiTouchOffset.y = defaultRect.height * 0.5f;
				
				guiCenter.x = defaultRect.x + guiTouchOffset.x;
				guiCenter.y = defaultRect.y + guiTouchOffset.y;
				
				// The knob's inset origin may move half its size either way. A 64 px knob at x 100
				// moves between 68 and 132, with guiCenter 132.
				guiBoundary.min.x = defaultRect.x - guiTouchOffset.x;
				guiBoundary.max.x = defaultRect.x + guiTouchOffset.x;
				guiBoundary.min.y = defaultRect.y - guiTouchOffset.y;
				guiBoundary.max.y = defaultRect.y + guiTouchOffset.y;
			}
		}
		
		ResetJoystick();
	}

	public virtual void OnEnable ()
	{
		if (!enumeratedJoysticks)
		{
			EnumerateJoysticks();
		}
	}

	public virtual void OnDisable ()
	{
		// Marks this instance as not enumerated, so other controls skip it in exclusivity checks
		// and it re-enumerates when enabled again.
		enumeratedJoysticks = false;
	}

	public virtual void EnumerateJoysticks ()
	{
		// Captures only the instances that exist now; later ones appear after another enumeration.
		joysticks = FindObjectsOfType(typeof(Joystick)) as Joystick[];
		enumeratedJoysticks = true;
	}
	
	public virtual void ResetJoystick ()
	{
		// Releases the finger: restores the inset and output, dims a touch pad to alpha 0.025, and
		// restores a button's normal texture unless it toggles.
		gui.pixelInset = defaultRect;
		
		lastFingerId = -1;
		position = Vector2.zero;
		fingerDownPos = Vector2.zero;
		
		if(joystickType == JoystickType.TouchPad)
		{
			var color = gui.color;
			float alpha = 0.025f;
			
			color.a = alpha;
			
			gui.color = color;
		}
		
		else if(touchedTexture != null && !buttonAsToggle)
		{
			gui.texture = normalTexture;
		}
	}

	public virtual bool IsFingerDown ()
	{
		return (lastFingerId != -1);
	}

	public virtual void LatchedFinger (int fingerId)
	{
		// Another control just latched fingerId; an exclusive control holding that same finger
		// lets it go.
		if (touchExclusive && lastFingerId == fingerId)
		{
			ResetJoystick();
		}
	}
	
	public virtual void Update ()
	{
		// Does nothing while the texture is hidden, unless the player is dead.
		if (!gui.enabled && !LevelStatus.player.isDead)
		{
			return;
		}
		
		int touchCount = Input.touchCount;
		
		// Adjust the tap time window while it still available
		if(tapTimeWindow > 0)
		{
			tapTimeWindow -= Time.deltaTime;
		}
		
		else
		{
			tapCount = 0;
		}
		
		// With no touches, the control is released every frame.
		if(touchCount == 0)
		{
			ResetJoystick();
		}
		
		else
		{
			for(int i = 0; i < touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				
				// Shifted by half the knob size so the knob's inset centres under the finger.
				Vector2 guiTouchPos = touch.position - guiTouchOffset;
				
				bool shouldLatchFinger = false;
				
				if(joystickType == JoystickType.TouchPad)
				{
					if(touchZone.Contains(touch.position))
					{
						shouldLatchFinger = true;
					}
				}
				
				else if(gui.HitTest(touch.position))
				{
					shouldLatchFinger = true;
				}
		
				// Latch the finger if this is a new touch
				if(shouldLatchFinger)
				{
					// Only when both are exclusive: another enumerated control vetoes this touch
					// if it already holds the finger or covers the point. A full-screen touch pad
					// never covers, so smaller controls on top of it win.
					foreach(Joystick j in joysticks)
					{
						if(j.enumeratedJoysticks && j != this)
						{
							if(touchExclusive && j.touchExclusive)
							{
								if(j.lastFingerId != touch.fingerId)
								{
									bool otherCoversTouch = false;
									
									if(j.joystickType == JoystickType.TouchPad)
									{
										otherCoversTouch = !j.touchPadEntireScreen && j.touchZone.Contains(touch.position);
									}
									
									else
									{
										otherCoversTouch = j.gui.HitTest(touch.position);
									}
									
									if(!otherCoversTouch)
									{
										continue;
									}
								}
					 
								shouldLatchFinger = false;
							}
						}
					}
				}
				
				if(shouldLatchFinger)
				{
					// Runs only for a finger not already held here.
					if(lastFingerId == -1 || lastFingerId != touch.fingerId)
					{
						if(joystickType == JoystickType.TouchPad)
						{
							var color = gui.color;
							color.a = 0.15f;
							gui.color = color;
						}
						
						else if(touchedTexture != null)
						{
							// A toggle button swaps textures on each new press.
							if(joystickType == JoystickType.Button && buttonAsToggle)
							{
								gui.texture = gui.texture == normalTexture ? touchedTexture : normalTexture;
							}
							
							else
							{
								gui.texture = touchedTexture;
							}
						}
						
						fingerDownPos = touch.position;
						lastFingerId = touch.fingerId;
						
						// A press inside the tap window counts as another tap; otherwise it starts
						// a new window of tapTimeDelta.
						if(tapTimeWindow > 0)
						{
							tapCount++;
						}
						
						else
						{
							tapCount = 1;
							tapTimeWindow = tapTimeDelta;
						}
						
						foreach(Joystick j in joysticks)
						{
							if(touchExclusive && j != this)
							{
								j.LatchedFinger(touch.fingerId);
							}
						}
						
						// Non-continuous buttons fire once per press: the single message on the
						// first tap, and the double message on later taps within the window.
						if(joystickType == JoystickType.Button && !continuous)
						{
							if(tapCount == 1)
							{
								if(singleTapTarget != null && singleTapMessage != String.Empty)
								{
									singleTapTarget.BroadcastMessage (singleTapMessage, SendMessageOptions.DontRequireReceiver);
								}
							}
							
							else if(tapCount > 1)
							{
								if(doubleTapTarget != null && doubleTapMessage != String.Empty)
								{
									doubleTapTarget.BroadcastMessage (doubleTapMessage, SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
				}
		 
				// Handle finger movements based on joysticks
				if(lastFingerId == touch.fingerId)
				{
					// Update the finger's tap count
					if(touch.tapCount > tapCount)
					{
						tapCount = touch.tapCount;
					}
		 
					if(joystickType == JoystickType.TouchPad)
					{
						if(GameStatus.swipe)
						{
							// In swipe mode only the drag direction counts. Otherwise the drag is
							// divided by half the zone size and clamped, so 200 px right in a 1000
							// px wide zone gives 0.4.
							position = new Vector2 ((touch.position.x - fingerDownPos.x), (touch.position.y - fingerDownPos.y)).normalized;
							
							position.x *= Xsensitivity;
							position.y *= Ysensitivity;
						}
						
						else
						{
							position.x = Mathf.Clamp ((touch.position.x - fingerDownPos.x) / (touchZone.width * 0.5f), -1, 1);
							position.y = Mathf.Clamp ((touch.position.y - fingerDownPos.y) / (touchZone.height * 0.5f), -1, 1);
						}
					}
					
					else if(joystickType == JoystickType.Joystick)
					{
						Rect inset = gui.pixelInset;
						inset.x = Mathf.Clamp(guiTouchPos.x, guiBoundary.min.x, guiBoundary.max.x);
						gui.pixelInset = inset;
						
						inset = gui.pixelInset;
						inset.y = Mathf.Clamp(guiTouchPos.y, guiBoundary.min.y, guiBoundary.max.y);
						gui.pixelInset = inset;
					}
					
					else if(joystickType == JoystickType.Button)
					{
						// Continuous buttons resend their message every frame the finger is held.
						if(continuous)
						{
							if(tapCount == 1)
							{
								if(singleTapTarget != null && singleTapMessage != String.Empty)
								{
									singleTapTarget.BroadcastMessage (singleTapMessage, SendMessageOptions.DontRequireReceiver);
								}
							}
							
							else if(tapCount > 1)
							{
								if(doubleTapTarget != null && doubleTapMessage != String.Empty)
								{
									doubleTapTarget.BroadcastMessage (doubleTapMessage, SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
					
					else
					{
						if(touch.phase == TouchPhase.Ended)
						{
							float x = touch.position.x - fingerDownPos.x;
							float y = touch.position.y - fingerDownPos.y;
							
							// Swipe types fire the single message on lift if the drag runs mostly
							// along their axis in their direction and is longer than
							// minSwipeDelta. SwipeLeft with a drag of (-30, 10) and minSwipeDelta
							// 10 fires.
							if(joystickType == JoystickType.SwipeLeft && !(x >= 0) && !(Mathf.Abs(x) <= Mathf.Abs(y)) && Mathf.Abs(x) > minSwipeDelta || (joystickType == JoystickType.SwipeRight && !(x <= 0) && !(Mathf.Abs(x) <= Mathf.Abs(y)) && Mathf.Abs(x) > minSwipeDelta || (joystickType == JoystickType.SwipeUp && !(y <= 0) && !(Mathf.Abs(y) <= Mathf.Abs(x)) && Mathf.Abs(y) > minSwipeDelta || joystickType == JoystickType.SwipeDown && !(y >= 0) && !(Mathf.Abs(y) <= Mathf.Abs(x)) && !(Mathf.Abs(y) <= minSwipeDelta))))
							{
			
								if(singleTapTarget != null && singleTapMessage != String.Empty)
								{
									singleTapTarget.BroadcastMessage (singleTapMessage, SendMessageOptions.DontRequireReceiver);
								}
							}
						}
					}
					
					if(touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
					{
						ResetJoystick();
					}
		 
					// A left mouse release also resets and ends this frame's work, skipping the
					// remaining touches and the dead-zone step.
					if(Input.GetMouseButtonUp(0))
					{
						ResetJoystick();
						return; 
					}
				}
			}
			
			if(joystickType == JoystickType.Joystick)
			{
				// Maps the knob inset to -1..1: with the 64 px knob at x 100, an inset of 132
				// gives (132+32-132)/32 = 1.
				position.x = (gui.pixelInset.x + guiTouchOffset.x - guiCenter.x) / guiTouchOffset.x;
				position.y = (gui.pixelInset.y + guiTouchOffset.y - guiCenter.y) / guiTouchOffset.y;
			}
			
			if(joystickType == JoystickType.TouchPad || joystickType == JoystickType.Joystick)
			{
				// Adjust for dead zone
				float absoluteX = Mathf.Abs (position.x);
				float absoluteY = Mathf.Abs (position.y);
				
				// With deadZone.x 0.2 and normalize on, 0.6 becomes (0.6-0.2)/0.8 = 0.5 and 0.1
				// becomes 0; without normalize, 0.6 stays 0.6.
				if(absoluteX >= deadZone.x)
				{
					if(normalize)
					{
						// Normalize the output after the dead zone
						position.x = Mathf.Sign(position.x) * (absoluteX - deadZone.x) / (1 - deadZone.x);
					}
				}
				
				else
				{
					position.x = 0;
				}
				
				if(absoluteY >= deadZone.y)
				{
					if(normalize)
					{
						// Normalize the output after the dead zone
						position.y = Mathf.Sign(position.y) * (absoluteY - deadZone.y) / (1 - deadZone.y);
					}
				}
				
				else
				{
					position.y = 0;
				}
			}
		}
	}
}

/*
 * Keeps the HUD's on-screen buttons in step with the player's state and relays button actions to
 * the player's components. Awake registers the instance in LevelStatus.buttonController. Start
 * caches each button's idle texture and its touchedTexture, then clears touchedTexture. Update
 * then sets each button's gui.texture and visibility every frame from animation, camera, weapon
 * and inventory state. A shared switched flag, flipped by SwitchWeaponInventory, decides whether
 * weapon or inventory widgets and buttons are visible. The action methods send a message to the
 * first-person component when one exists, otherwise to the third-person one.
 */
using UnityEngine;

[AddComponentMenu("Shooter Engine/GUI/Button Controller")]
[System.Serializable]
public class ButtonController : MonoBehaviour
{
	public Joystick levelTaskButton;
	public AudioClip levelTaskSound;
	public Joystick ingameMenuButton;
	public Joystick pauseMenuButton;
	public Joystick walkRunButton;
	public Joystick crouchButton;
	public Joystick jumpButton;
	public Joystick fpsTpsViewButton;
	public Joystick aimButton;
	public Joystick fireButton;
	/// <summary>
	/// Optional texture for the fire button while aiming but not shooting; when null the idle fire
	/// texture is used instead.
	/// </summary>
	public Texture fireButtonAimed;
	public Joystick downSightButton;
	public Joystick primSecModeButton;
	public Joystick previousWeaponButton;
	public Joystick nextWeaponButton;
	public Joystick flashLightButton;
	public Joystick previousInventoryButton;
	public Joystick nextInventoryButton;
	public Joystick weaponInventoryButton;

	/// <summary>
	/// Each xxxGUI/xxxTex pair holds a button's idle texture and its former touchedTexture,
	/// captured in Start and left null for unassigned buttons.
	/// </summary>
	private Texture levelTaskGUI;
	private Texture levelTaskTex;

	private Texture ingameMenuGUI;
	private Texture ingameMenuTex;

	/// <summary>
	/// Cached gameObjects are used for SetActive calls in Update.
	/// </summary>
	private GameObject pauseMenuObj;
	private Texture pauseMenuGUI;
	private Texture pauseMenuTex;

	private Texture walkRunGUI;
	private Texture walkRunTex;

	private GameObject crouchObj;
	private Texture crouchGUI;
	private Texture crouchTex;

	private Texture fpsTpsViewGUI;
	private Texture fpsTpsViewTex;

	private Texture aimGUI;
	private Texture aimTex;

	private GameObject fireObj;
	private Texture fireGUI;
	private Texture fireTex;

	private GameObject flashLightObj;
	private Texture flashLightGUI;
	private Texture flashLightTex;

	private GameObject downSightObj;
	private Texture downSightGUI;
	private Texture downSightTex;

	private GameObject primSecModeObj;
	private Texture primSecModeGUI;
	private Texture primSecModeTex;

	private GameObject previousWeaponObj;
	private GameObject nextWeaponObj;
	private GameObject previousInventoryObj;
	private GameObject nextInventoryObj;

	private Texture weaponInvGUI;
	private Texture weaponInvTex;

	/// <summary>
	/// True while weapon widgets and buttons are shown, false while inventory ones are; Start
	/// leaves it true.
	/// </summary>
	private bool switched;
	/// <summary>
	/// Latch so one push of the axis toggles the weapon/inventory view only once.
	/// </summary>
	private bool joystickAxe6;

	public virtual void Awake()
	{
		// Registering in Awake makes the instance reachable through LevelStatus before Start
		// methods run.
		LevelStatus.buttonController = this;
	}

	public virtual void Start()
	{
		// Each block below is skipped for an unassigned button, so its cached fields stay null and
		// Update skips it too.
		if ((levelTaskButton != null))
		{
			this.levelTaskGUI = levelTaskButton.GetComponent<GUITexture>().texture;
			this.levelTaskTex = levelTaskButton.touchedTexture;
			levelTaskButton.touchedTexture = null;
		}
		if ((ingameMenuButton != null))
		{
			this.ingameMenuGUI = ingameMenuButton.GetComponent<GUITexture>().texture;
			this.ingameMenuTex = ingameMenuButton.touchedTexture;
			ingameMenuButton.touchedTexture = null;
		}
		if ((pauseMenuButton != null))
		{
			this.pauseMenuObj = pauseMenuButton.gameObject;
			this.pauseMenuGUI = pauseMenuButton.GetComponent<GUITexture>().texture;
			this.pauseMenuTex = pauseMenuButton.touchedTexture;
			pauseMenuButton.touchedTexture = null;
		}
		if ((walkRunButton != null))
		{
			this.walkRunGUI = walkRunButton.GetComponent<GUITexture>().texture;
			this.walkRunTex = walkRunButton.touchedTexture;
			walkRunButton.touchedTexture = null;
		}
		if ((crouchButton != null))
		{
			this.crouchObj = crouchButton.gameObject;
			this.crouchGUI = crouchButton.GetComponent<GUITexture>().texture;
			this.crouchTex = crouchButton.touchedTexture;
			crouchButton.touchedTexture = null;
		}
		if ((fpsTpsViewButton != null))
		{
			this.fpsTpsViewGUI = fpsTpsViewButton.GetComponent<GUITexture>().texture;
			this.fpsTpsViewTex = fpsTpsViewButton.touchedTexture;
			fpsTpsViewButton.touchedTexture = null;
		}
		if ((aimButton != null))
		{
			this.aimGUI = aimButton.GetComponent<GUITexture>().texture;
			this.aimTex = aimButton.touchedTexture;
			aimButton.touchedTexture = null;
		}
		if ((fireButton != null))
		{
			this.fireObj = fireButton.gameObject;
			this.fireGUI = fireButton.GetComponent<GUITexture>().texture;
			this.fireTex = fireButton.touchedTexture;
			fireButton.touchedTexture = null;
			// The fire button takes exclusive touch only when gyro control is on and auto-aim is
			// off; LevelStatus.player must already be set here.
			fireButton.touchExclusive = !LevelStatus.player.gameStatus.autoAim.autoAiming && GameStatus.useGyro;
		}
		if ((flashLightButton != null))
		{
			this.flashLightObj = flashLightButton.gameObject;
			this.flashLightGUI = flashLightButton.GetComponent<GUITexture>().texture;
			this.flashLightTex = flashLightButton.touchedTexture;
			flashLightButton.touchedTexture = null;
		}
		if ((downSightButton != null))
		{
			this.downSightObj = downSightButton.gameObject;
			this.downSightGUI = downSightButton.GetComponent<GUITexture>().texture;
			this.downSightTex = downSightButton.touchedTexture;
			downSightButton.touchedTexture = null;
		}
		if ((primSecModeButton != null))
		{
			this.primSecModeObj = primSecModeButton.gameObject;
			this.primSecModeGUI = primSecModeButton.GetComponent<GUITexture>().texture;
			this.primSecModeTex = primSecModeButton.touchedTexture;
			primSecModeButton.touchedTexture = null;
		}
		if ((previousWeaponButton != null))
		{
			this.previousWeaponObj = previousWeaponButton.gameObject;
		}
		if ((nextWeaponButton != null))
		{
			this.nextWeaponObj = nextWeaponButton.gameObject;
		}
		if ((previousInventoryButton != null))
		{
			this.previousInventoryObj = previousInventoryButton.gameObject;
		}
		if ((nextInventoryButton != null))
		{
			this.nextInventoryObj = nextInventoryButton.gameObject;
		}
		if ((weaponInventoryButton != null))
		{
			this.weaponInvGUI = weaponInventoryButton.GetComponent<GUITexture>().texture;
			this.weaponInvTex = weaponInventoryButton.touchedTexture;
			weaponInventoryButton.touchedTexture = null;
		}
		// Resetting to false and toggling once starts the HUD in weapon mode with the inventory
		// widgets hidden.
		this.switched = false;
		SwitchWeaponInventory();
	}

	public virtual void Update()
	{
		// An axis value below -0.5 (e.g. -1) with the latch clear toggles once. The latch clears
		// only when the axis reads exactly 0, so moving between -1 and -0.3 without resting at 0
		// toggles nothing more.
		if ((!joystickAxe6 && !(Input.GetAxis("JoystickAxe6") >= -0.5f)))
		{
			joystickAxe6 = true;
			SwitchWeaponInventory();
		}
		else
		{
			if ((joystickAxe6 && (Input.GetAxis("JoystickAxe6") == 0)))
			{
				joystickAxe6 = false;
			}
		}
		if (Input.GetButtonDown("ShowTask"))
		{
			LevelStatus.pauseMenu.ShowTask();
		}
		if (Input.GetButtonDown("ShowInventory"))
		{
			SwitchWeaponInventory();
		}
		if ((ingameMenuButton != null))
		{
			// The touched texture marks the in-game menu as open.
			ingameMenuButton.gui.texture = ((!LevelStatus.pauseMenu.ingameMenu) ? ingameMenuGUI : ingameMenuTex);
		}
		if (((pauseMenuButton != null) && Input.touchSupported))
		{
			// Hidden along with the rest of the GUI; its texture is updated only while visible,
			// and the touched texture means the game is paused.
			pauseMenuObj.SetActive(!LevelStatus.pauseMenu.hideGUI);
			if (pauseMenuObj.activeSelf)
			{
				pauseMenuButton.gui.texture = ((!LevelStatus.pauseMenu.IsGamePaused()) ? pauseMenuGUI : pauseMenuTex);
			}
		}
		if ((walkRunButton != null))
		{
			// Run state comes from fpsAnim when it exists, otherwise tpsAnim; the touched texture
			// means running. Crouch and aim below follow the same rule.
			walkRunButton.gui.texture = (((!(LevelStatus.player.fpsAnim != null)) ? LevelStatus.player.tpsAnim.run : LevelStatus.player.fpsAnim.run) ? walkRunTex : walkRunGUI);
		}
		if ((crouchButton != null))
		{
			crouchButton.gui.texture = (((!(LevelStatus.player.fpsAnim != null)) ? LevelStatus.player.tpsAnim.crouch : LevelStatus.player.fpsAnim.crouch) ? crouchTex : crouchGUI);
		}
		if (((fpsTpsViewButton != null) && (LevelStatus.player.tpsCam != null)))
		{
			// The touched texture shows while the third-person camera is set to start in third
			// person.
			fpsTpsViewButton.gui.texture = ((!LevelStatus.player.tpsCam.startThirdPerson) ? fpsTpsViewGUI : fpsTpsViewTex);
		}
		if ((aimButton != null))
		{
			aimButton.gui.texture = (((!(LevelStatus.player.fpsAnim != null)) ? LevelStatus.player.tpsAnim.aim : LevelStatus.player.fpsAnim.aim) ? aimTex : aimGUI);
		}
		// Only with on-screen controls is the fire button hidden while the current weapon slot is
		// empty.
		if (((fireButton != null) && GameStatus.onScreenControls))
		{
			fireObj.SetActive((LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null));
			if (fireObj.activeSelf)
			{
				// Shooting shows fireTex. Otherwise fireButtonAimed shows only if it is assigned,
				// the player is aiming and TPSAnimation.busy is false, else fireGUI; e.g. aiming,
				// not shooting and not busy gives fireButtonAimed.
				fireButton.gui.texture = ((!((!(LevelStatus.player.fpsAnim != null)) ? LevelStatus.player.tpsAnim.shoot : LevelStatus.player.fpsAnim.shoot)) ? (((!(fireButtonAimed != null) || !((!(LevelStatus.player.fpsAnim != null)) ? LevelStatus.player.tpsAnim.aim : LevelStatus.player.fpsAnim.aim)) || TPSAnimation.busy) ? fireGUI : fireButtonAimed) : fireTex);
			}
		}
		if ((flashLightButton != null))
		{
			// Visible only in weapon mode with a weapon that has a flashlight; the touched texture
			// means that flashlight is enabled.
			flashLightObj.SetActive((switched && ((LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null) && (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.flashlight != null))));
			if (flashLightObj.activeSelf)
			{
				flashLightButton.gui.texture = ((!LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.flashlight.enabled) ? flashLightGUI : flashLightTex);
			}
		}
		if ((downSightButton != null))
		{
			downSightObj.SetActive((LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null));
			if (downSightObj.activeSelf)
			{
				// Reads FPSCamera's static down-sight flag when an fps camera exists, otherwise
				// TPSCamera's.
				downSightButton.gui.texture = (((!(LevelStatus.player.fpsCam != null)) ? TPSCamera.downSight : FPSCamera.downSight) ? downSightTex : downSightGUI);
			}
		}
		if ((primSecModeButton != null))
		{
			primSecModeObj.SetActive((LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null));
			if (primSecModeObj.activeSelf)
			{
				// The touched texture shows while primary is true.
				primSecModeButton.gui.texture = ((!LevelStatus.player.primary) ? primSecModeGUI : primSecModeTex);
			}
		}
		if ((previousWeaponButton != null))
		{
			// Weapon-stepping buttons appear only in weapon mode with a weapon in the current
			// slot; the inventory ones below only in inventory mode while the current item's
			// amount is above 0.
			previousWeaponObj.SetActive((switched && (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null)));
		}
		if ((nextWeaponButton != null))
		{
			nextWeaponObj.SetActive((switched && (LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon != null)));
		}
		if ((previousInventoryButton != null))
		{
			previousInventoryObj.SetActive(((!switched && (LevelStatus.player.inventory[LevelStatus.player.currentInventory].amount > 0))));
		}
		if ((nextInventoryButton != null))
		{
			nextInventoryObj.SetActive(((!switched && (LevelStatus.player.inventory[LevelStatus.player.currentInventory].amount > 0))));
		}
	}

	public virtual void ShowTaskButton(bool show)
	{
		if ((levelTaskButton != null))
		{
			levelTaskButton.gameObject.SetActive(show);
		}
	}

	public virtual void SetNewTaskDelayed(string newTask)
	{
		// Runs SetNewTask as an unread change after a 2-second wait.
		StartCoroutine_Auto(SetNewTask(newTask, true, 2f));
	}

	/// <summary>
	/// For a changed task, an unread change waits delay seconds, then shows the button for a
	/// non-empty task and plays the sound for an unread non-empty one. The button texture is then
	/// set and the task stored in GameStatus.currLevelTask.
	/// </summary>
	public virtual System.Collections.IEnumerator SetNewTask(string newTask, bool notread, float delay)
	{
		if ((GameStatus.currLevelTask != newTask))
		{
			if (notread)
			{
				yield return new WaitForSeconds(delay);
			}
			// Stops without storing the task when fewer than delay seconds have passed since the
			// level loaded; e.g. a read change asked for 1 s in with delay 2 does nothing.
			if ((Time.timeSinceLevelLoad < delay))
			{
				yield break;
			}
			if ((levelTaskButton != null))
			{
				levelTaskButton.gameObject.SetActive((newTask != string.Empty));
			}
			if ((levelTaskSound != null))
			{
				if ((notread && (newTask != string.Empty)))
				{
					LevelStatus.player.GetComponent<AudioSource>().PlayOneShot(levelTaskSound);
				}
			}
		}
		if ((levelTaskButton != null))
		{
			// A read call updates the texture even for an unchanged task, so marking the current
			// task as read resets the button.
			if (((GameStatus.currLevelTask != newTask) || !notread))
			{
				if ((levelTaskButton.gui == null))
				{
					// Yielding a plain value waits one frame before the gui is checked again.
					yield return (levelTaskButton.gui != null);
				}
				if ((levelTaskButton.gui != null))
				{
					// Unread shows the touched texture, read the idle one.
					levelTaskButton.gui.texture = ((!notread) ? levelTaskGUI : levelTaskTex);
				}
			}
		}
		GameStatus.currLevelTask = newTask;
	}

	/// <summary>
	/// Flips between weapon mode (weapon icon, burst mode, bullets left, clips) and inventory mode
	/// (item icon, name, amount, points); each widget may be unassigned and is then skipped.
	/// </summary>
	public virtual void SwitchWeaponInventory()
	{
		this.switched = !switched;
		if ((LevelStatus.player.playerGUI.weaponGUI != null))
		{
			LevelStatus.player.playerGUI.weaponGUI.gameObject.SetActive(switched);
		}
		if ((LevelStatus.player.playerGUI.burstModeGUI != null))
		{
			LevelStatus.player.playerGUI.burstModeGUI.gameObject.SetActive(switched);
		}
		if ((LevelStatus.player.playerGUI.bulletsLeftGUI != null))
		{
			LevelStatus.player.playerGUI.bulletsLeftGUI.gameObject.SetActive(switched);
		}
		if ((LevelStatus.player.playerGUI.clipsGUI != null))
		{
			LevelStatus.player.playerGUI.clipsGUI.gameObject.SetActive(switched);
		}
		if ((LevelStatus.player.playerGUI.inventoryGUI != null))
		{
			LevelStatus.player.playerGUI.inventoryGUI.gameObject.SetActive(!switched);
		}
		if ((LevelStatus.player.playerGUI.invNameGUI != null))
		{
			LevelStatus.player.playerGUI.invNameGUI.gameObject.SetActive(!switched);
		}
		if ((LevelStatus.player.playerGUI.invAmountGUI != null))
		{
			LevelStatus.player.playerGUI.invAmountGUI.gameObject.SetActive(!switched);
		}
		if ((LevelStatus.player.playerGUI.invPointsGUI != null))
		{
			LevelStatus.player.playerGUI.invPointsGUI.gameObject.SetActive(!switched);
		}
		if ((weaponInventoryButton != null))
		{
			// The button shows its touched texture in inventory mode.
			weaponInventoryButton.GetComponent<GUITexture>().texture = ((!switched) ? weaponInvTex : weaponInvGUI);
		}
	}

	/// <summary>
	/// Shows the virtual joysticks and jump button only with on-screen controls, and the pause
	/// button only on touch-capable devices.
	/// </summary>
	public virtual void ShowControls()
	{
		if ((LevelStatus.player.tpsAnim.tpsMovement.movementJoystick != null))
		{
			LevelStatus.player.tpsAnim.tpsMovement.movementJoystick.gameObject.SetActive(GameStatus.onScreenControls);
		}
		if ((LevelStatus.player.tpsAnim.tpsMovement.fireJoystick != null))
		{
			LevelStatus.player.tpsAnim.tpsMovement.fireJoystick.gameObject.SetActive(GameStatus.onScreenControls);
		}
		if ((LevelStatus.player.tpsCam.cameraJoystick != null))
		{
			LevelStatus.player.tpsCam.cameraJoystick.gameObject.SetActive(GameStatus.onScreenControls);
		}
		if ((jumpButton != null))
		{
			jumpButton.gameObject.SetActive(GameStatus.onScreenControls);
		}
		if ((pauseMenuButton != null))
		{
			pauseMenuButton.gameObject.SetActive(Input.touchSupported);
		}
	}

	/// <summary>
	/// Goes to fpsCam when present, otherwise tpsCam; with DontRequireReceiver, nothing happens if
	/// no receiver handles the message.
	/// </summary>
	public virtual void DownSight()
	{
		((!(LevelStatus.player.fpsCam != null)) ? (LevelStatus.player.tpsCam as MonoBehaviour) : LevelStatus.player.fpsCam).SendMessage("DownSight", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void LaserSight()
	{
		// Sent to the weapon in the current slot.
		LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.SendMessage("LaserSight", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void SwitchCamera()
	{
		LevelStatus.player.tpsCam.SendMessage("SwitchCamera", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void NextInventory()
	{
		LevelStatus.player.SendMessage("NextInventory", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void PreviousInventory()
	{
		LevelStatus.player.SendMessage("PreviousInventory", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void UseInventory()
	{
		LevelStatus.player.SendMessage("UseInventory", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Same first-person-first routing as DownSight, using the animation components.
	/// </summary>
	public virtual void Crouch()
	{
		((!(LevelStatus.player.fpsAnim != null)) ? (LevelStatus.player.tpsAnim as MonoBehaviour) : LevelStatus.player.fpsAnim).SendMessage("Crouch", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Jump()
	{
		((!(LevelStatus.player.fpsAnim != null)) ? (LevelStatus.player.tpsAnim as MonoBehaviour) : LevelStatus.player.fpsAnim).SendMessage("Jump", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void NextWeapon()
	{
		LevelStatus.player.playerWeapons.SendMessage("NextWeapon", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void PreviousWeapon()
	{
		LevelStatus.player.playerWeapons.SendMessage("PreviousWeapon", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void SwitchMode()
	{
		LevelStatus.player.weapons[LevelStatus.player.currentWeapon].weapon.SendMessage("SwitchMode", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void PrimarySecondary()
	{
		// BroadcastMessage reaches components on playerWeapons and all its children, not just that
		// object.
		LevelStatus.player.playerWeapons.BroadcastMessage("PrimarySecondary", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void ShowTask()
	{
		LevelStatus.pauseMenu.SendMessage("ShowTask", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void Main()
	{
	}
}

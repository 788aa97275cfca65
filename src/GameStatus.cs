/*
 * Holds the game's session and save state for a shooter: settings, level and quest progress,
 * per-level and running totals, and the player snapshot, mostly in static fields that other
 * scripts read and write without needing a reference. One instance survives scene loads, loads
 * settings from PlayerPrefs in Awake and draws the loading label and progress bar in OnGUI. At
 * level start ResetScore clears the level counters, reads quest progress and the resume
 * checkpoint, and restores a snapshot through GetKeys. At level end GetScore adds to the totals
 * and writes the next level's snapshot through SetKeys. In quest mode, QuestActivated and
 * QuestCompleted move quests through their states and save a checkpoint through SetCurrKeys, under
 * key prefixes such as "resume", "endless", a level index or "level-quest".
 */
#pragma warning disable 109,1591

/// <summary>
/// Inspector fields configure the game, static NonSerialized fields carry session state across
/// scenes, and HideInInspector fields carry the resume checkpoint and the key lists that other
/// scripts register for SaveStates.
/// </summary>
[global::System.Serializable]
[global::UnityEngine.AddComponentMenu("Shooter Engine/Level/Game Status")]
public class GameStatus : global::UnityEngine.MonoBehaviour
{
	
	/// <summary>
	/// Awake compares the loaded scene name to this; when they match, the running totals are reset.
	/// </summary>
	public string mainMenuLevel;
	
	public string scoreLevel;
	
	/// <summary>
	/// Becomes nextLevel when the current level is the last entry of levels.
	/// </summary>
	public string gameOverLevel;
	
	/// <summary>
	/// Loaded additively when an endless run restores a quest snapshot; an empty string means
	/// nothing is loaded.
	/// </summary>
	public string endlessModeLevel;
	
	/// <summary>
	/// QuestCompletedMusic pauses background music for the length of this clip; when null, the
	/// music is never paused.
	/// </summary>
	public global::UnityEngine.AudioClip questCompletedSound;
	
	/// <summary>
	/// Chooses between the two save schemes. Arcade mode clears quest states at level start and
	/// saves stats under the next level's index when a level ends. Quest mode also saves position,
	/// world state and a resume checkpoint at each quest.
	/// </summary>
	public bool arcadeMode;
	
	/// <summary>
	/// Together with resume, makes ResetScore restore the "resume" snapshot and the checkpointed
	/// quest state instead of the per-quest snapshot.
	/// </summary>
	public bool resumeGame;
	
	/// <summary>
	/// Ordered list of levels; an entry's array index is used as a save-key prefix, and the entry
	/// after the current one gives nextLevel.
	/// </summary>
	public global::Levels[] levels;
	
	public global::MainMenu mainMenu;
	
	public global::IngameMenu ingameMenu;
	
	public global::ShopGuiStyles shopGuiStyles;
	
	/// <summary>
	/// Its autoAiming, isSelectable and relativeToPlayer flags are overwritten from PlayerPrefs in
	/// Awake when those keys exist.
	/// </summary>
	public global::AutoAim autoAim;
	
	public bool autoselectWeapons;
	
	/// <summary>
	/// Only when true does Awake load the saved "radar" and "realMode" settings; otherwise the
	/// static defaults stay.
	/// </summary>
	public bool showRadarMenu;
	
	/// <summary>
	/// Update compares the static projectors count against this to set projectorsAllowed.
	/// </summary>
	public int maxProjectors;
	
	/// <summary>
	/// SetWaterEffects enables water effects only at this quality level or above.
	/// </summary>
	public int minWaterQualityLevel;
	
	public int minLightsQualityLevel;
	
	/// <summary>
	/// Defaults to third person; no code here changes it.
	/// </summary>
	[global::System.NonSerialized]
	public static global::GameType gameType = global::GameType.ThirdPerson;
	
	/// <summary>
	/// Written as the "AddLevel" save key when currAddLevel is empty; it also decides whether
	/// LoadLevelAdditive shows the level name in the loading text.
	/// </summary>
	[global::System.NonSerialized]
	public static string addLevel = global::System.String.Empty;
	
	/// <summary>
	/// When not empty it is saved instead of addLevel, and QuestCompleted loads it if it differs
	/// from addLevel, then clears it.
	/// </summary>
	[global::System.NonSerialized]
	public static string currAddLevel = global::System.String.Empty;
	
	/// <summary>
	/// Set from the state machine's levelNameToShow once every mandatory quest of the level is
	/// done.
	/// </summary>
	[global::System.NonSerialized]
	public static string currentLevelName;
	
	/// <summary>
	/// Scene name captured in ResetScore; it is matched against levels[i].level to find the current
	/// entry, and GetScore uses it again.
	/// </summary>
	[global::System.NonSerialized]
	public static string currLevel;
	
	/// <summary>
	/// Index into levels for the current scene, set by ResetScore and used by all the quest
	/// methods.
	/// </summary>
	[global::System.NonSerialized]
	public static int currLevelIndex;
	
	/// <summary>
	/// -1 means no quest is running; GetScore and ResetTotalScore put it back to -1, and
	/// SetCurrKeys does nothing while it is -1.
	/// </summary>
	[global::System.NonSerialized]
	public static int currQuestIndex = -1;
	
	/// <summary>
	/// Shown as the level task; ResetScore clears it in endless mode and keeps the checkpointed
	/// text when resuming.
	/// </summary>
	[global::System.NonSerialized]
	public static string currLevelTask = global::System.String.Empty;
	
	/// <summary>
	/// Fade texture for the current level, falling back to the main menu fade texture when the
	/// level has none.
	/// </summary>
	[global::System.NonSerialized]
	public static global::UnityEngine.Texture2D currTexture;
	
	/// <summary>
	/// Scene name after the current level; GetScore saves the snapshot under the index of the entry
	/// with this name.
	/// </summary>
	[global::System.NonSerialized]
	public static string nextLevel;
	
	[global::System.NonSerialized]
	public static global::UnityEngine.Texture2D nextTexture;
	
	/// <summary>
	/// Per-level counters, cleared by ResetScore and added into the total fields by GetScore.
	/// </summary>
	[global::System.NonSerialized]
	public static int enemiesOnLevel;
	
	[global::System.NonSerialized]
	public static int enemiesKilled;
	
	/// <summary>
	/// Derived in GetScore as enemiesOnLevel minus enemiesKilled instead of being counted directly.
	/// </summary>
	[global::System.NonSerialized]
	public static int enemiesLeftAlive;
	
	[global::System.NonSerialized]
	public static int bossesOnLevel;
	
	[global::System.NonSerialized]
	public static int bossesKilled;
	
	[global::System.NonSerialized]
	public static int itemsOnLevel;
	
	[global::System.NonSerialized]
	public static int itemsFound;
	
	[global::System.NonSerialized]
	public static int playerDeaths;
	
	/// <summary>
	/// Time.time when ResetScore ran; GetScore adds the time since then to levelTime.
	/// </summary>
	[global::System.NonSerialized]
	public static float timeOnLevelStart;
	
	/// <summary>
	/// Seconds on the level. In quest mode it is restored from the save, so a resumed level keeps
	/// counting from the stored value.
	/// </summary>
	[global::System.NonSerialized]
	public static float levelTime;
	
	[global::System.NonSerialized]
	public static int levelScore;
	
	/// <summary>
	/// Added to levelScore each time a quest completes.
	/// </summary>
	[global::System.NonSerialized]
	public static int questScore;
	
	[global::System.NonSerialized]
	public static int negativeScore;
	
	/// <summary>
	/// Running totals over the whole run, increased only by GetScore and cleared by
	/// ResetTotalScore; every snapshot stores them.
	/// </summary>
	[global::System.NonSerialized]
	public static int totalEnemies;
	
	[global::System.NonSerialized]
	public static int totalEnemiesKilled;
	
	[global::System.NonSerialized]
	public static int totalEnemiesLeftAlive;
	
	[global::System.NonSerialized]
	public static int totalBossesKilled;
	
	[global::System.NonSerialized]
	public static int totalItems;
	
	[global::System.NonSerialized]
	public static int totalItemsFound;
	
	[global::System.NonSerialized]
	public static int totalPlayerDeaths;
	
	[global::System.NonSerialized]
	public static float totalGameTime;
	
	[global::System.NonSerialized]
	public static int totalScore;
	
	/// <summary>
	/// Inserted between "Loading" and the percentage, so the default single space gives "Loading
	/// 42%" and an additive load can give "Loading Town 42%".
	/// </summary>
	[global::System.NonSerialized]
	public static string loadText = " ";
	
	[global::System.NonSerialized]
	public static bool fullscreenMode;
	
	[global::System.NonSerialized]
	public static global::UnityEngine.Resolution savedRes;
	
	/// <summary>
	/// Recomputed in Awake from screen dpi and height; it picks the tablet or phone skin.
	/// </summary>
	[global::System.NonSerialized]
	public static bool isTablet = true;
	
	/// <summary>
	/// GUI scale factor, Screen.width divided by the menu's reference width. It is computed only
	/// while zero, so it keeps its first value.
	/// </summary>
	[global::System.NonSerialized]
	public static float guiMult;
	
	/// <summary>
	/// Loaded from the "enableLights" key; nonzero stored ints mean true.
	/// </summary>
	[global::System.NonSerialized]
	public static bool enableLights;
	
	[global::System.NonSerialized]
	public static bool enableEffects;
	
	[global::System.NonSerialized]
	public static bool enableWaterEffects;
	
	/// <summary>
	/// Both volumes keep 1 unless a saved value exists.
	/// </summary>
	[global::System.NonSerialized]
	public static float listenerVolume = 1f;
	
	[global::System.NonSerialized]
	public static float musicVolume = 1f;
	
	[global::System.NonSerialized]
	public static bool onScreenControls = true;
	
	[global::System.NonSerialized]
	public static bool combinedControls = true;
	
	[global::System.NonSerialized]
	public static bool scrollSelectsWeapons = true;
	
	[global::System.NonSerialized]
	public static bool realMode;
	
	[global::System.NonSerialized]
	public static bool showRadar = true;
	
	[global::System.NonSerialized]
	public static bool fightCamera;
	
	[global::System.NonSerialized]
	public static bool swipe;
	
	[global::System.NonSerialized]
	public static float mouseSensitivityX = 30f;
	
	[global::System.NonSerialized]
	public static float mouseSensitivityY = 11f;
	
	/// <summary>
	/// Copied from the main menu's pause filter name in Awake.
	/// </summary>
	[global::System.NonSerialized]
	public static string pauseEffect;
	
	/// <summary>
	/// Count of active projectors, reset to 0 by ResetScore.
	/// </summary>
	[global::System.NonSerialized]
	public static int projectors;
	
	/// <summary>
	/// Recomputed every frame in Update.
	/// </summary>
	[global::System.NonSerialized]
	public static bool projectorsAllowed;
	
	/// <summary>
	/// Static copy of the inspector flag autoselectWeapons, made in Awake.
	/// </summary>
	[global::System.NonSerialized]
	public static bool autoselectWeapon;
	
	/// <summary>
	/// Set by LoadLevelWithProgress and used by OnGUI to stream, show progress and then fade into
	/// this scene.
	/// </summary>
	[global::System.NonSerialized]
	public static string levelToLoad;
	
	[global::System.NonSerialized]
	public static global::UnityEngine.Texture2D loadTexture;
	
	/// <summary>
	/// While true, OnGUI polls streaming progress each GUI call; it goes false once the
	/// fade-and-load starts.
	/// </summary>
	[global::System.NonSerialized]
	public static bool isLoading;
	
	[global::System.NonSerialized]
	public static bool fade;
	
	/// <summary>
	/// Set by AdShown, which also freezes or resumes game time.
	/// </summary>
	[global::System.NonSerialized]
	public static bool isAdShown;
	
	[global::System.NonSerialized]
	public static bool fullVR = true;
	
	/// <summary>
	/// Read from SystemInfo in Awake; when false, useGyro is forced off whatever was saved.
	/// </summary>
	[global::System.NonSerialized]
	public static bool gyroSupported;
	
	[global::System.NonSerialized]
	public static bool fingerRotation = true;
	
	[global::System.NonSerialized]
	public static bool headsetMode;
	
	[global::System.NonSerialized]
	public static bool useGyro;
	
	[global::System.NonSerialized]
	public static float gyroSensitivity = 3f;
	
	[global::System.NonSerialized]
	public static float gyroSmoothing = 1f;
	
	/// <summary>
	/// Loaded from the "rec" key in Awake when present.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public int previousRecord;
	
	/// <summary>
	/// Makes snapshots use the "endless" prefix and leaves the resume checkpoint where it is.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public bool endless;
	
	/// <summary>
	/// True while the level is being resumed from the checkpoint; QuestCompleted clears it.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public bool resume;
	
	/// <summary>
	/// Checkpoint written by SetCurrKeys under keys of the same names and read back by
	/// GetCurrLevelsQuests. resumeQuestState holds the quest state as an int, and QuestCompleted
	/// stores 3 when it marks a quest Done.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public int resumeLevelIndex;
	
	[global::UnityEngine.HideInInspector]
	public int resumeQuestIndex;
	
	[global::UnityEngine.HideInInspector]
	public int resumeQuestState;
	
	[global::UnityEngine.HideInInspector]
	public int resumeQuestNumber;
	
	/// <summary>
	/// Number of quests done on the current level so far; an activated quest gets this value plus
	/// one as its number, so numbers record completion order.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public int completedQuestsCounter;
	
	/// <summary>
	/// Incremented by ResetScore when a new game starts and stored by SaveStates, so state keys
	/// written in earlier games can be told apart.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public int newGameCounter;
	
	/// <summary>
	/// Key names that other scripts add; SaveStates writes newGameCounter to each one and then
	/// empties the list.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public global::System.Collections.Generic.List<string> counterStates;
	
	/// <summary>
	/// Key names that SaveStates sets to completedQuestsCounter in quest mode or currLevelIndex in
	/// arcade mode, then empties.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public global::System.Collections.Generic.List<string> saveStates;
	
	/// <summary>
	/// Key suffixes that QuestCompleted checks and may delete, prefixed with the level index.
	/// </summary>
	[global::UnityEngine.HideInInspector]
	public global::System.Collections.Generic.List<string> pickups;
	
	/// <summary>
	/// Mandatory quests on the current level and how many of them are done; QuestCompleted sets
	/// questsCompleted when the second reaches the first.
	/// </summary>
	private int mandatoryQuests;
	
	private int mandatoryCompleted;
	
	/// <summary>
	/// Player state cached by GetKeys when no Player object exists, so SetKeys can copy a snapshot
	/// from one prefix to another between levels.
	/// </summary>
	private float hitPoints;
	
	private float foodAmount;
	
	private bool hasArmor;
	
	private float armor;
	
	private int lives;
	
	private bool run;
	
	private bool thirdPerson;
	
	private int currentWeapon;
	
	/// <summary>
	/// Array lengths for the cached weapon and inventory data, taken from the player or from the
	/// "numberOfWeapons" and "inventoryLength" keys.
	/// </summary>
	private int numberOfWeapons;
	
	private bool[] hasWeapon;
	
	private int[] clips;
	
	private int[] bulletsLeft;
	
	private int inventoryLength;
	
	private int[] invAmount;
	
	private int[] invPoints;
	
	/// <summary>
	/// Cached sky time; 0.5 is the value written when no saved time was loaded.
	/// </summary>
	private float savedTime;
	
	/// <summary>
	/// Defaults only; Unity overwrites serialized fields with scene or prefab values after
	/// construction.
	/// </summary>
	public GameStatus()
	{
		this.mainMenuLevel = "StartMenu";
		this.scoreLevel = "Score";
		this.gameOverLevel = "GameOver";
		this.endlessModeLevel = global::System.String.Empty;
		this.arcadeMode = true;
		this.resumeGame = true;
		this.levels = new global::Levels[1];
		this.mainMenu = new global::MainMenu();
		this.ingameMenu = new global::IngameMenu();
		this.shopGuiStyles = new global::ShopGuiStyles();
		this.autoAim = new global::AutoAim();
		this.maxProjectors = 5;
		this.minWaterQualityLevel = 2;
		this.minLightsQualityLevel = 3;
		this.resumeQuestIndex = -1;
		this.counterStates = new global::System.Collections.Generic.List<global::System.String>();
		this.saveStates = new global::System.Collections.Generic.List<global::System.String>();
		this.pickups = new global::System.Collections.Generic.List<global::System.String>();
		this.savedTime = 0.5f;
	}
	
	/// <summary>
	/// Keeps a single instance across scene loads: the object that finds another GameStatus already
	/// present destroys its own GameObject, so the first one and its loaded settings survive.
	/// </summary>
	public virtual void Awake()
	{
		if (UnityEngine.Object.FindObjectsOfType(typeof(global::GameStatus)).Length > 1)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
		else
		{
			UnityEngine.Object.DontDestroyOnLoad(this);
			// Each setting is overwritten only when its key exists, so a fresh install keeps the
			// static defaults; bools are stored as ints where nonzero means true.
			if (UnityEngine.PlayerPrefs.HasKey("rec"))
			{
				this.previousRecord = UnityEngine.PlayerPrefs.GetInt("rec");
			}
			if (UnityEngine.PlayerPrefs.HasKey("listenerVolume"))
			{
				listenerVolume = UnityEngine.PlayerPrefs.GetFloat("listenerVolume");
			}
			if (UnityEngine.PlayerPrefs.HasKey("musicVolume"))
			{
				musicVolume = UnityEngine.PlayerPrefs.GetFloat("musicVolume");
			}
			if (UnityEngine.PlayerPrefs.HasKey("enableLights"))
			{
				enableLights = UnityEngine.PlayerPrefs.GetInt("enableLights") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("enableEffects"))
			{
				enableEffects = UnityEngine.PlayerPrefs.GetInt("enableEffects") != 0;
			}
			// Placed after the settings load; it reads only the quality level and this object's
			// threshold.
			this.SetWaterEffects();
			if (this.showRadarMenu)
			{
				if (UnityEngine.PlayerPrefs.HasKey("radar"))
				{
					showRadar = UnityEngine.PlayerPrefs.GetInt("radar") != 0;
				}
				if (UnityEngine.PlayerPrefs.HasKey("realMode"))
				{
					realMode = UnityEngine.PlayerPrefs.GetInt("realMode") != 0;
				}
			}
			if (UnityEngine.PlayerPrefs.HasKey("autoAiming"))
			{
				this.autoAim.autoAiming = UnityEngine.PlayerPrefs.GetInt("autoAiming") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("isSelectable"))
			{
				this.autoAim.isSelectable = UnityEngine.PlayerPrefs.GetInt("isSelectable") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("relativeToPlayer"))
			{
				this.autoAim.relativeToPlayer = UnityEngine.PlayerPrefs.GetInt("relativeToPlayer") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("fightCamera"))
			{
				fightCamera = UnityEngine.PlayerPrefs.GetInt("fightCamera") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("swipe"))
			{
				swipe = UnityEngine.PlayerPrefs.GetInt("swipe") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("mouseSensitivityX"))
			{
				mouseSensitivityX = UnityEngine.PlayerPrefs.GetFloat("mouseSensitivityX");
			}
			if (UnityEngine.PlayerPrefs.HasKey("mouseSensitivityY"))
			{
				mouseSensitivityY = UnityEngine.PlayerPrefs.GetFloat("mouseSensitivityY");
			}
			if (UnityEngine.PlayerPrefs.HasKey("headsetMode"))
			{
				headsetMode = UnityEngine.PlayerPrefs.GetInt("headsetMode") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("useGyro"))
			{
				useGyro = UnityEngine.PlayerPrefs.GetInt("useGyro") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("fullVR"))
			{
				fullVR = UnityEngine.PlayerPrefs.GetInt("fullVR") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("fingerRotation"))
			{
				fingerRotation = UnityEngine.PlayerPrefs.GetInt("fingerRotation") != 0;
			}
			if (UnityEngine.PlayerPrefs.HasKey("gyroSensitivity"))
			{
				gyroSensitivity = UnityEngine.PlayerPrefs.GetFloat("gyroSensitivity");
			}
			if (UnityEngine.PlayerPrefs.HasKey("gyroSmoothing"))
			{
				gyroSmoothing = UnityEngine.PlayerPrefs.GetFloat("gyroSmoothing");
			}
			// Starting in the main menu scene begins a new run, so the totals from earlier play
			// are cleared.
			if (global::UnityEngine.Application.loadedLevelName == this.mainMenuLevel)
			{
				this.ResetTotalScore();
			}
			// guiMult must be known before the layout test below, which divides by it.
			this.CalculateGUIMult();
			// Tablet layout needs dpi of 204 or less and enough scaled height. Example: height
			// 1080 and guiMult 1.5 give 720; with menuHeight 500 it needs 720 > 500 + 172.8 and
			// 720 > 500 + twice the skin's top padding.
			bool tabletLayout = !(global::UnityEngine.Screen.dpi > 204f);
			if (tabletLayout)
			{
				tabletLayout = global::UnityEngine.Screen.height / guiMult > this.mainMenu.menuHeight + global::UnityEngine.Screen.height * 0.16f;
			}
			if (tabletLayout)
			{
				tabletLayout = global::UnityEngine.Screen.height / guiMult > this.mainMenu.menuHeight + this.mainMenu.tabletSkin.window.padding.top * 2;
			}
			isTablet = tabletLayout;
			this.mainMenu.guiSkin = !isTablet ? this.mainMenu.phoneSkin : this.mainMenu.tabletSkin;
			if (this.mainMenu.progressBarPrefab != null)
			{
				// The bar prefab is created once and kept across loads; its GUITexture is hidden
				// until a load is in progress.
				this.mainMenu.progressBar = (global::UnityEngine.GameObject)UnityEngine.Object.Instantiate(this.mainMenu.progressBarPrefab, new global::UnityEngine.Vector3(0.5f, 0.1f, 2000), global::UnityEngine.Quaternion.identity);
				this.mainMenu.progressBarGUI = this.mainMenu.progressBar.GetComponent<global::UnityEngine.GUITexture>();
				// Scaling also records the scaled rect as originalPixelRect, the full-width
				// reference that later progress updates start from.
				this.ScaleProgress(guiMult);
				this.mainMenu.progressBarGUI.enabled = false;
				UnityEngine.Object.DontDestroyOnLoad(this.mainMenu.progressBar);
			}
			pauseEffect = this.mainMenu.pauseFilterEffect;
			autoselectWeapon = this.autoselectWeapons;
			gyroSupported = global::UnityEngine.SystemInfo.supportsGyroscope;
			if (!gyroSupported)
			{
				useGyro = false;
			}
		}
	}
	
	/// <summary>
	/// Each frame, allows new projectors only while fewer than maxProjectors are counted.
	/// </summary>
	public virtual void Update()
	{
		projectorsAllowed = projectors < this.maxProjectors;
	}
	
	/// <summary>
	/// Applies the chosen skin and color, then handles the load started by LoadLevelWithProgress
	/// and draws the percentage label that additive loads also use.
	/// </summary>
	public virtual void OnGUI()
	{
		if (this.mainMenu.guiSkin != null)
		{
			global::UnityEngine.GUI.skin = this.mainMenu.guiSkin;
		}
		global::UnityEngine.GUI.color = this.mainMenu.guiColor;
		if (isLoading)
		{
			// Example: progress 0.42 gives percents 42 and moves the bar's right edge to xMin +
			// 0.42 × width of the reference rect.
			float progress = global::UnityEngine.Application.GetStreamProgressForLevel(levelToLoad);
			this.mainMenu.percents = global::UnityEngine.Mathf.RoundToInt(progress * 100);
			if (this.mainMenu.progressBar != null)
			{
				this.mainMenu.progressBarGUI.enabled = true;
				global::UnityEngine.Rect rect = this.mainMenu.progressBarGUI.pixelInset;
				rect.xMax = this.mainMenu.originalPixelRect.xMin + progress * this.mainMenu.originalPixelRect.width;
				this.mainMenu.progressBarGUI.pixelInset = rect;
			}
			// Once the scene is fully streamed and loadable, the label and bar are hidden and the
			// fade uses loadTexture first, then the menu fade texture, and otherwise a plain
			// color.
			if (progress == 1 && global::UnityEngine.Application.CanStreamedLevelBeLoaded(levelToLoad))
			{
				this.mainMenu.percents = -1;
				if (this.mainMenu.progressBar != null)
				{
					this.mainMenu.progressBarGUI.enabled = false;
				}
				if (loadTexture != null)
				{
					global::LevelLoadFade.FadeAndLoadLevel(levelToLoad, loadTexture, this.mainMenu.fadeTime);
				}
				else if (this.mainMenu.fadeTexture != null)
				{
					global::LevelLoadFade.FadeAndLoadLevel(levelToLoad, this.mainMenu.fadeTexture, this.mainMenu.fadeTime);
				}
				else
				{
					global::LevelLoadFade.FadeAndLoadLevel(levelToLoad, this.mainMenu.fadeColor, this.mainMenu.fadeTime);
				}
				isLoading = false;
			}
		}
		// A negative percents hides the label. The GUI matrix scales by guiMult, so the rect is
		// given in unscaled units to cover the bottom tenth of the screen.
		if (this.mainMenu.percents >= 0)
		{
			global::UnityEngine.GUI.matrix = global::UnityEngine.Matrix4x4.TRS(global::UnityEngine.Vector3.zero, global::UnityEngine.Quaternion.identity, new global::UnityEngine.Vector3(guiMult, guiMult, 1));
			// "Downloaded" is shown while a streamed scene is still loading; "Loading" with
			// loadText is shown for additive loads, which set percents without isLoading.
			global::UnityEngine.GUI.Label(new global::UnityEngine.Rect(0, global::UnityEngine.Screen.height / guiMult * 0.9f, global::UnityEngine.Screen.width / guiMult, global::UnityEngine.Screen.height / guiMult * 0.1f), !isLoading ? "Loading" + loadText + this.mainMenu.percents + "%" : "Downloaded " + this.mainMenu.percents + "%", this.mainMenu.loadingTextGuiStyle);
		}
	}
	
	/// <summary>
	/// Editor context-menu command that removes saved progress: the global weapon, inventory and
	/// checkpoint keys, the "resume" snapshot and, for every level, its done key, its index
	/// snapshot and every quest key and snapshot. The settings keys read in Awake are left in
	/// place.
	/// </summary>
	[global::UnityEngine.ContextMenu("Delete All Saved Games")]
	public virtual void DeleteSaved()
	{
		// The player, when one exists in the scene, only sets how many weapon and inventory slots
		// DeleteKeys walks through.
		global::Player player = (global::Player)UnityEngine.Object.FindObjectOfType(typeof(global::Player));
		if (UnityEngine.PlayerPrefs.HasKey("numberOfWeapons"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("numberOfWeapons");
		}
		if (UnityEngine.PlayerPrefs.HasKey("inventoryLength"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("inventoryLength");
		}
		if (UnityEngine.PlayerPrefs.HasKey("resumeLevelIndex"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("resumeLevelIndex");
		}
		if (UnityEngine.PlayerPrefs.HasKey("resumeQuestIndex"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("resumeQuestIndex");
		}
		if (UnityEngine.PlayerPrefs.HasKey("resumeQuestState"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("resumeQuestState");
		}
		if (UnityEngine.PlayerPrefs.HasKey("resumeQuestNumber"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("resumeQuestNumber");
		}
		if (UnityEngine.PlayerPrefs.HasKey("resumeLevelTask"))
		{
			UnityEngine.PlayerPrefs.DeleteKey("resumeLevelTask");
		}
		this.DeleteKeys(player, "resume");
		for (int i = 0; i < this.levels.Length; i++)
		{
			if (UnityEngine.PlayerPrefs.HasKey(this.levels[i].level))
			{
				UnityEngine.PlayerPrefs.DeleteKey(this.levels[i].level);
			}
			this.DeleteKeys(player, i.ToString());
			this.DeleteQuests(player, i);
		}
	}
	
	/// <summary>
	/// Resets level i's quests to NotActivated in memory, then deletes each quest's state key, its
	/// "number" key and its "i-j" snapshot, e.g. prefix "2-0" for the first quest of the third
	/// level.
	/// </summary>
	public virtual void DeleteQuests(global::Player player, int i)
	{
		for (int j = 0; j < this.levels[i].quests.Length; j++)
		{
			this.levels[i].quests[j].questState = global::QuestState.NotActivated;
			if (UnityEngine.PlayerPrefs.HasKey(this.levels[i].quests[j].level))
			{
				UnityEngine.PlayerPrefs.DeleteKey(this.levels[i].quests[j].level);
			}
			if (UnityEngine.PlayerPrefs.HasKey(this.levels[i].quests[j].level + "number"))
			{
				UnityEngine.PlayerPrefs.DeleteKey(this.levels[i].quests[j].level + "number");
			}
			this.DeleteKeys(player, i + "-" + j);
		}
	}
	
	/// <summary>
	/// Deletes every snapshot key that SetKeys writes under prefix i, e.g. "resumelives" or
	/// "2-1posX"; each key is checked first, so missing keys are skipped.
	/// </summary>
	public virtual void DeleteKeys(global::Player player, string i)
	{
		if (UnityEngine.PlayerPrefs.HasKey(i + "enemiesKilled"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "enemiesKilled");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "enemiesLeftAlive"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "enemiesLeftAlive");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "bossesKilled"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "bossesKilled");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "itemsFound"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "itemsFound");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "playerDeaths"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "playerDeaths");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "levelTime"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "levelTime");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "levelScore"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "levelScore");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "negativeScore"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "negativeScore");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalEnemies"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalEnemies");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalEnemiesKilled"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalEnemiesKilled");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalEnemiesLeftAlive"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalEnemiesLeftAlive");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalBossesKilled"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalBossesKilled");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalItems"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalItems");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalItemsFound"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalItemsFound");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalPlayerDeaths"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalPlayerDeaths");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalGameTime"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalGameTime");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "totalScore"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "totalScore");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "time"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "time");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "hitPoints"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "hitPoints");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "foodAmount"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "foodAmount");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "hasArmor"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "hasArmor");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "armor"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "armor");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "lives"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "lives");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "run"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "run");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "thirdPerson"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "thirdPerson");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "currentWeapon"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "currentWeapon");
		}
		// With no Player in the scene it clears slots 0 to 10, so weapon keys saved at higher slot
		// numbers stay.
		for (int j = 0; j < (player == null ? 11 : player.weapons.Length); j++)
		{
			if (UnityEngine.PlayerPrefs.HasKey(i + "hasWeapon" + j))
			{
				UnityEngine.PlayerPrefs.DeleteKey(i + "hasWeapon" + j);
			}
			if (UnityEngine.PlayerPrefs.HasKey(i + "clips" + j))
			{
				UnityEngine.PlayerPrefs.DeleteKey(i + "clips" + j);
			}
			if (UnityEngine.PlayerPrefs.HasKey(i + "bulletsLeft" + j))
			{
				UnityEngine.PlayerPrefs.DeleteKey(i + "bulletsLeft" + j);
			}
		}
		// Likewise, slots 0 to 20 of the inventory are cleared when no Player exists.
		for (int k = 0; k < (player == null ? 21 : player.inventory.Length); k++)
		{
			if (UnityEngine.PlayerPrefs.HasKey(i + "invAmount" + k))
			{
				UnityEngine.PlayerPrefs.DeleteKey(i + "invAmount" + k);
			}
			if (UnityEngine.PlayerPrefs.HasKey(i + "invPoints" + k))
			{
				UnityEngine.PlayerPrefs.DeleteKey(i + "invPoints" + k);
			}
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "posX"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "posX");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "posY"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "posY");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "posZ"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "posZ");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "rotY"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "rotY");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "waterLevel"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "waterLevel");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "insideTrigger"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "insideTrigger");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "aiZone"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "aiZone");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "caves"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "caves");
		}
		if (UnityEngine.PlayerPrefs.HasKey(i + "inHouse"))
		{
			UnityEngine.PlayerPrefs.DeleteKey(i + "inHouse");
		}
	}
	
	/// <summary>
	/// Prepares the loaded level: clears the level counters and registered key lists, loads quest
	/// progress and the checkpoint, finds the current entry in levels, works out the counters for
	/// the quests, and restores a snapshot chosen by mode and resume state.
	/// </summary>
	public virtual void ResetScore(global::Player player)
	{
		enemiesKilled = 0;
		enemiesLeftAlive = 0;
		bossesKilled = 0;
		itemsFound = 0;
		playerDeaths = 0;
		// Starts the level clock that GetScore reads.
		timeOnLevelStart = global::UnityEngine.Time.time;
		levelTime = 0;
		levelScore = 0;
		negativeScore = 0;
		projectors = 0;
		this.counterStates.Clear();
		this.saveStates.Clear();
		this.pickups.Clear();
		// Saved quest states must be loaded before the loop below, which recounts them and may
		// overwrite them for arcade mode or the resumed quest.
		this.GetLevelsQuests();
		this.GetCurrLevelsQuests();
		currLevel = global::UnityEngine.Application.loadedLevelName;
		// Without a Player, sizes come from the values GetScore stored, so GetKeys and SetKeys can
		// allocate and walk the cached arrays.
		this.numberOfWeapons = (player == null ? UnityEngine.PlayerPrefs.GetInt("numberOfWeapons") : player.weapons.Length);
		this.inventoryLength = (player == null ? UnityEngine.PlayerPrefs.GetInt("inventoryLength") : player.inventory.Length);
		for (int i = 0; i < this.levels.Length; i++)
		{
			if (this.levels[i].level == currLevel)
			{
				currLevelIndex = i;
				currTexture = this.levels[i].loadFadeTexture == null ? this.mainMenu.fadeTexture : this.levels[i].loadFadeTexture;
				// A resumed game keeps the task text GetCurrLevelsQuests loaded from the
				// checkpoint; in every other case the level's own task is used, or none in endless
				// mode.
				if (!this.resumeGame || !this.resume)
				{
					currLevelTask = !this.endless ? this.levels[i].levelTask : global::System.String.Empty;
				}
				if (global::LevelStatus.buttonController != null)
				{
					global::LevelStatus.buttonController.ShowTaskButton(currLevelTask != global::System.String.Empty);
				}
				// The last level leads to gameOverLevel with the menu fade texture.
				nextLevel = i >= this.levels.Length - 1 ? this.gameOverLevel : this.levels[i + 1].level;
				nextTexture = i >= this.levels.Length - 1 ? this.mainMenu.fadeTexture : this.levels[i + 1].loadFadeTexture;
				this.mandatoryQuests = 0;
				this.mandatoryCompleted = 0;
				this.completedQuestsCounter = 0;
				if (this.resume || currQuestIndex != -1)
				{
					// Rebuilds how many quests were done before the one being restored. Resuming
					// with resumeGame gives resumeQuestNumber, minus one unless the stored state
					// is 3. Example: number 4 with an active quest gives 3, so QuestActivated
					// numbers it 4 again.
					this.completedQuestsCounter = !this.resumeGame || !this.resume ? (!this.resume ? this.levels[i].quests[currQuestIndex].number - 1 : this.resumeQuestNumber - 1) : (this.resumeQuestState != 3 ? this.resumeQuestNumber - 1 : this.resumeQuestNumber);
				}
				// A new game is counted on the first arcade level, or in quest mode when not
				// resuming and no quest or the first quest is being restored.
				this.newGameCounter = (this.arcadeMode ? i == 0 : !this.resume && currQuestIndex <= 0) ? UnityEngine.PlayerPrefs.GetInt("newGameCounter") + 1 : UnityEngine.PlayerPrefs.GetInt("newGameCounter");
				for (int j = 0; j < this.levels[i].quests.Length; j++)
				{
					// Arcade mode always starts quests fresh; in quest mode only the checkpointed
					// quest gets its stored state and number back.
					if (this.arcadeMode)
					{
						this.levels[i].quests[j].questState = global::QuestState.NotActivated;
						this.levels[i].quests[j].number = 0;
					}
					else if (this.resumeGame && this.resume && j == currQuestIndex)
					{
						this.levels[i].quests[j].questState = (global::QuestState)this.resumeQuestState;
						this.levels[i].quests[j].number = this.resumeQuestNumber;
					}
					if (this.levels[i].quests[j].isMandatory)
					{
						this.mandatoryQuests++;
						// A mandatory quest counts as done only if it is Done and its number is
						// within completedQuestsCounter, so quests finished later than the
						// restored point are ignored.
						if (this.levels[i].quests[j].number <= this.completedQuestsCounter && this.levels[i].quests[j].questState == global::QuestState.Done)
						{
							this.mandatoryCompleted++;
						}
					}
				}
				// The first arcade level restores nothing. Later arcade levels read the snapshot
				// GetScore saved under their index, and quest mode restores the resume, per-quest
				// or endless snapshot.
				if (i != 0 || !this.arcadeMode)
				{
					if (!this.arcadeMode)
					{
						if (this.resumeGame && this.resume)
						{
							this.GetKeys(player, "resume");
							// The checkpointed quest is started again only if it was stored as
							// state 1 or 2; any other stored state leaves it as it is.
							if (this.resumeQuestState == 1 || this.resumeQuestState == 2)
							{
								this.StartCoroutine_Auto(this.QuestActivated(currQuestIndex, null));
							}
						}
						else if (currQuestIndex != -1)
						{
							// Restores the snapshot QuestActivated took before this quest began,
							// or the endless snapshot.
							this.GetKeys(player, !this.endless ? i + "-" + currQuestIndex : "endless");
							if (!this.endless)
							{
								this.StartCoroutine_Auto(this.QuestActivated(currQuestIndex, null));
							}
							else if (this.endlessModeLevel != global::System.String.Empty)
							{
								this.StartCoroutine_Auto(this.LoadLevelAdditive(this.endlessModeLevel));
							}
						}
						else if (this.levels[i].runFirstQuestOnStart)
						{
							this.StartCoroutine_Auto(this.QuestActivated(0, null));
						}
					}
					else
					{
						this.GetKeys(player, i.ToString());
					}
				}
			}
		}
		// Runs after GetKeys so the restored weapon index and armor flag reach the weapon and
		// armor objects.
		if (player != null)
		{
			player.BroadcastMessage("SelectCurrentWeapon", player.currentWeapon, global::UnityEngine.SendMessageOptions.DontRequireReceiver);
			if (player.playerHealth.armorObject != null)
			{
				player.playerHealth.armorObject.SetActive(player.playerHealth.hasArmor);
			}
		}
	}
	
	/// <summary>
	/// Quest mode only: loads the resume checkpoint, keeping the current value for any missing key,
	/// so resumeQuestIndex stays -1 when nothing was ever saved.
	/// </summary>
	public virtual void GetCurrLevelsQuests()
	{
		if (this.arcadeMode)
		{
		}
		else
		{
			if (UnityEngine.PlayerPrefs.HasKey("resumeLevelIndex"))
			{
				this.resumeLevelIndex = UnityEngine.PlayerPrefs.GetInt("resumeLevelIndex");
			}
			if (UnityEngine.PlayerPrefs.HasKey("resumeQuestIndex"))
			{
				this.resumeQuestIndex = UnityEngine.PlayerPrefs.GetInt("resumeQuestIndex");
			}
			if (UnityEngine.PlayerPrefs.HasKey("resumeQuestState"))
			{
				this.resumeQuestState = UnityEngine.PlayerPrefs.GetInt("resumeQuestState");
			}
			if (UnityEngine.PlayerPrefs.HasKey("resumeQuestNumber"))
			{
				this.resumeQuestNumber = UnityEngine.PlayerPrefs.GetInt("resumeQuestNumber");
			}
			if (UnityEngine.PlayerPrefs.HasKey("resumeLevelTask"))
			{
				currLevelTask = UnityEngine.PlayerPrefs.GetString("resumeLevelTask");
			}
		}
	}
	
	/// <summary>
	/// Missing keys read as 0, so unseen levels are not done and their quests get state 0 and
	/// number 0. The level key counts completions, and any nonzero count means done.
	/// </summary>
	public virtual void GetLevelsQuests()
	{
		for (int i = 0; i < this.levels.Length; i++)
		{
			this.levels[i].levelDone = UnityEngine.PlayerPrefs.GetInt(this.levels[i].level) != 0;
			for (int j = 0; j < this.levels[i].quests.Length; j++)
			{
				this.levels[i].quests[j].questState = (global::QuestState)UnityEngine.PlayerPrefs.GetInt(this.levels[i].quests[j].level);
				this.levels[i].quests[j].number = UnityEngine.PlayerPrefs.GetInt(this.levels[i].quests[j].level + "number");
			}
		}
	}
	
	/// <summary>
	/// Restores the snapshot under prefix i. Totals are always read, per-level counters only in
	/// quest mode. A zero saved hitPoints means no player snapshot, and the player and world state
	/// are left alone.
	/// </summary>
	public virtual void GetKeys(global::Player player, string i)
	{
		if (!this.arcadeMode)
		{
			enemiesKilled = UnityEngine.PlayerPrefs.GetInt(i + "enemiesKilled");
			enemiesLeftAlive = UnityEngine.PlayerPrefs.GetInt(i + "enemiesLeftAlive");
			bossesKilled = UnityEngine.PlayerPrefs.GetInt(i + "bossesKilled");
			itemsFound = UnityEngine.PlayerPrefs.GetInt(i + "itemsFound");
			playerDeaths = UnityEngine.PlayerPrefs.GetInt(i + "playerDeaths");
			levelTime = UnityEngine.PlayerPrefs.GetInt(i + "levelTime");
			levelScore = UnityEngine.PlayerPrefs.GetInt(i + "levelScore");
			negativeScore = UnityEngine.PlayerPrefs.GetInt(i + "negativeScore");
		}
		totalEnemies = UnityEngine.PlayerPrefs.GetInt(i + "totalEnemies");
		totalEnemiesKilled = UnityEngine.PlayerPrefs.GetInt(i + "totalEnemiesKilled");
		totalEnemiesLeftAlive = UnityEngine.PlayerPrefs.GetInt(i + "totalEnemiesLeftAlive");
		totalBossesKilled = UnityEngine.PlayerPrefs.GetInt(i + "totalBossesKilled");
		totalItems = UnityEngine.PlayerPrefs.GetInt(i + "totalItems");
		totalItemsFound = UnityEngine.PlayerPrefs.GetInt(i + "totalItemsFound");
		totalPlayerDeaths = UnityEngine.PlayerPrefs.GetInt(i + "totalPlayerDeaths");
		totalGameTime = UnityEngine.PlayerPrefs.GetFloat(i + "totalGameTime");
		totalScore = UnityEngine.PlayerPrefs.GetInt(i + "totalScore");
		// With a live Player the values go straight into its components; the else branch below
		// caches them for a later SetKeys.
		if (player != null && UnityEngine.PlayerPrefs.GetFloat(i + "hitPoints") != 0)
		{
			// Sky time is restored only when the state machine asks for it and a time was saved.
			if (global::LevelStatus.skySystem != null && player.levelStateMachine.setSavedTimeOnStart && UnityEngine.PlayerPrefs.HasKey(i + "time"))
			{
				global::LevelStatus.skySystem.SetTime(UnityEngine.PlayerPrefs.GetFloat(i + "time"));
			}
			player.playerHealth.hitPoints = UnityEngine.PlayerPrefs.GetFloat(i + "hitPoints");
			player.playerHealth.foodAmount = UnityEngine.PlayerPrefs.GetFloat(i + "foodAmount");
			player.playerHealth.hasArmor = UnityEngine.PlayerPrefs.GetInt(i + "hasArmor") != 0;
			player.playerHealth.armor = UnityEngine.PlayerPrefs.GetFloat(i + "armor");
			player.playerHealth.lives = UnityEngine.PlayerPrefs.GetInt(i + "lives");
			if (player.fpsAnim != null)
			{
				player.fpsAnim.run = UnityEngine.PlayerPrefs.GetInt(i + "run") != 0;
			}
			if (player.tpsAnim != null)
			{
				player.tpsAnim.run = UnityEngine.PlayerPrefs.GetInt(i + "run") != 0;
			}
			if (player.tpsCam != null)
			{
				player.tpsCam.startThirdPerson = UnityEngine.PlayerPrefs.GetInt(i + "thirdPerson") != 0;
			}
			player.currentWeapon = UnityEngine.PlayerPrefs.GetInt(i + "currentWeapon");
			if (player.weapons.Length != 0)
			{
				for (int j = 0; j < player.weapons.Length; j++)
				{
					player.weapons[j].hasWeapon = UnityEngine.PlayerPrefs.GetInt(i + "hasWeapon" + j) != 0;
					if (player.weapons[j].weapon != null)
					{
						player.weapons[j].weapon.clips = UnityEngine.PlayerPrefs.GetInt(i + "clips" + j);
						player.weapons[j].weapon.bulletsLeft = UnityEngine.PlayerPrefs.GetInt(i + "bulletsLeft" + j);
					}
				}
			}
			if (player.inventory.Length != 0)
			{
				for (int k = 0; k < player.inventory.Length; k++)
				{
					player.inventory[k].amount = UnityEngine.PlayerPrefs.GetInt(i + "invAmount" + k);
					player.inventory[k].points = UnityEngine.PlayerPrefs.GetInt(i + "invPoints" + k);
					// Key flags are not saved separately; they are rebuilt from any key item with
					// an amount above zero.
					if (player.inventory[k].amount > 0)
					{
						if (player.inventory[k].inventoryType == global::PickupType.FirstKey)
						{
							player.hasFirstKey = true;
						}
						else if (player.inventory[k].inventoryType == global::PickupType.SecondKey)
						{
							player.hasSecondKey = true;
						}
						else if (player.inventory[k].inventoryType == global::PickupType.ThirdKey)
						{
							player.hasThirdKey = true;
						}
					}
				}
			}
			// Quest mode also restores position and yaw, the water state, the ground-trigger flag,
			// the AI zone, and the cave and indoor sound state.
			if (!this.arcadeMode)
			{
				// Each axis is written back on its own; only yaw is replaced, and the other
				// rotation axes keep their current values.
				global::UnityEngine.Vector3 position = player.transform.position;
				position.x = UnityEngine.PlayerPrefs.GetFloat(i + "posX");
				player.transform.position = position;
				position = player.transform.position;
				position.y = UnityEngine.PlayerPrefs.GetFloat(i + "posY");
				player.transform.position = position;
				position = player.transform.position;
				position.z = UnityEngine.PlayerPrefs.GetFloat(i + "posZ");
				player.transform.position = position;
				float rotationY = UnityEngine.PlayerPrefs.GetFloat(i + "rotY");
				global::UnityEngine.Quaternion rotation = player.transform.rotation;
				global::UnityEngine.Vector3 eulerAngles = rotation.eulerAngles;
				eulerAngles.y = rotationY;
				rotation.eulerAngles = eulerAngles;
				player.transform.rotation = rotation;
				if (global::LevelStatus.underwaterScript != null)
				{
					global::LevelStatus.underwaterScript.waterLevel = UnityEngine.PlayerPrefs.GetFloat(i + "waterLevel");
					// Underwater is derived from the saved water level and the current camera
					// height, not stored.
					global::LevelStatus.underwaterScript.belowWater = global::LevelStatus.underwaterScript.waterLevel < global::LevelStatus.currCamera.position.y;
				}
				global::LevelStatus.isPlayerInsideGroundTrigger = UnityEngine.PlayerPrefs.GetInt(i + "insideTrigger") != 0;
				// Checks the navmesh with the camera, or with null when the player was saved
				// inside a ground trigger.
				this.StartCoroutine_Auto(player.levelStateMachine.CheckNavmesh(!global::LevelStatus.isPlayerInsideGroundTrigger ? global::LevelStatus.currCamera : null));
				global::LevelStatus.aiZone = UnityEngine.PlayerPrefs.GetInt(i + "aiZone");
				if (global::LevelStatus.skySystem != null)
				{
					global::LevelStatus.skySystem.caves = UnityEngine.PlayerPrefs.GetInt(i + "caves") != 0;
					if (global::LevelStatus.skySystem.soundsScript != null)
					{
						global::LevelStatus.skySystem.soundsScript.inHouse = UnityEngine.PlayerPrefs.GetInt(i + "inHouse") != 0;
						global::LevelStatus.skySystem.soundsScript.SetInHouseEffect();
					}
				}
			}
		}
		else if (UnityEngine.PlayerPrefs.GetFloat(i + "hitPoints") != 0)
		{
			// No Player exists, so the data is cached in fields sized by numberOfWeapons and
			// inventoryLength, which must be set first, as ResetScore does.
			this.savedTime = UnityEngine.PlayerPrefs.GetFloat(i + "time");
			this.hitPoints = UnityEngine.PlayerPrefs.GetFloat(i + "hitPoints");
			this.foodAmount = UnityEngine.PlayerPrefs.GetFloat(i + "foodAmount");
			this.hasArmor = UnityEngine.PlayerPrefs.GetInt(i + "hasArmor") != 0;
			this.armor = UnityEngine.PlayerPrefs.GetFloat(i + "armor");
			this.lives = UnityEngine.PlayerPrefs.GetInt(i + "lives");
			this.run = UnityEngine.PlayerPrefs.GetInt(i + "run") != 0;
			this.thirdPerson = UnityEngine.PlayerPrefs.GetInt(i + "thirdPerson") != 0;
			this.currentWeapon = UnityEngine.PlayerPrefs.GetInt(i + "currentWeapon");
			this.hasWeapon = new bool[this.numberOfWeapons];
			this.clips = new int[this.numberOfWeapons];
			this.bulletsLeft = new int[this.numberOfWeapons];
			if (this.numberOfWeapons != 0)
			{
				for (int k = 0; k < this.numberOfWeapons; k++)
				{
					this.hasWeapon[k] = UnityEngine.PlayerPrefs.GetInt(i + "hasWeapon" + k) != 0;
					this.clips[k] = UnityEngine.PlayerPrefs.GetInt(i + "clips" + k);
					this.bulletsLeft[k] = UnityEngine.PlayerPrefs.GetInt(i + "bulletsLeft" + k);
				}
			}
			this.invAmount = new int[this.inventoryLength];
			this.invPoints = new int[this.inventoryLength];
			if (this.inventoryLength != 0)
			{
				for (int l = 0; l < this.inventoryLength; l++)
				{
					this.invAmount[l] = UnityEngine.PlayerPrefs.GetInt(i + "invAmount" + l);
					this.invPoints[l] = UnityEngine.PlayerPrefs.GetInt(i + "invPoints" + l);
				}
			}
		}
	}
	
	/// <summary>
	/// Ends the current level. With a Player it closes the level counters into the totals and
	/// stores the array sizes, then marks this level done and resets every later level. It saves
	/// the snapshot for the next level, or the endless one after the last level.
	/// </summary>
	public virtual void GetScore(global::Player player)
	{
		if (player != null)
		{
			// Example: enemiesOnLevel 20 and enemiesKilled 17 make 3 left alive, which is also
			// added to totalEnemiesLeftAlive.
			enemiesLeftAlive = enemiesOnLevel - enemiesKilled;
			levelTime += global::UnityEngine.Time.time - timeOnLevelStart;
			totalEnemies += enemiesOnLevel;
			totalEnemiesKilled += enemiesKilled;
			totalEnemiesLeftAlive += enemiesLeftAlive;
			totalBossesKilled += bossesKilled;
			totalItems += itemsOnLevel;
			totalItemsFound += itemsFound;
			totalPlayerDeaths += playerDeaths;
			totalGameTime += levelTime;
			totalScore += levelScore;
			currQuestIndex = -1;
			UnityEngine.PlayerPrefs.SetInt("numberOfWeapons", this.numberOfWeapons);
			UnityEngine.PlayerPrefs.SetInt("inventoryLength", this.inventoryLength);
		}
		for (int i = 0; i < this.levels.Length; i++)
		{
			if (this.levels[i].level == currLevel)
			{
				// Finishing a level again clears the done flag and quest progress of every level
				// after it, both in memory and in PlayerPrefs.
				for (int j = i + 1; j < this.levels.Length; j++)
				{
					if (this.levels[j].levelDone)
					{
						this.levels[j].levelDone = false;
						UnityEngine.PlayerPrefs.SetInt(this.levels[j].level, 0);
					}
					for (int k = 0; k < this.levels[j].quests.Length; k++)
					{
						this.levels[j].quests[k].questState = global::QuestState.NotActivated;
						this.levels[j].quests[k].number = 0;
						UnityEngine.PlayerPrefs.SetInt(this.levels[j].quests[k].level, 0);
						UnityEngine.PlayerPrefs.SetInt(this.levels[j].quests[k].level + "number", 0);
					}
				}
				this.levels[i].levelDone = true;
				// The level key counts completions: finishing it a second time stores 2.
				UnityEngine.PlayerPrefs.SetInt(this.levels[i].level, UnityEngine.PlayerPrefs.GetInt(this.levels[i].level) + 1);
				if (i == this.levels.Length - 1)
				{
					// After the last level the snapshot goes to "endless", which ResetScore reads
					// for endless quests.
					this.SetKeys(player, "endless");
				}
			}
			else if (this.levels[i].level == nextLevel)
			{
				// Saves under the next level's index, the key that level's ResetScore reads in
				// arcade mode; the totals above are already updated, so they are included.
				this.SetKeys(player, i.ToString());
			}
		}
		if (this.arcadeMode)
		{
			this.SaveStates();
		}
	}
	
	/// <summary>
	/// Writes the quest-mode checkpoint and snapshot while the player is alive, the game is not
	/// over and a quest is running. With check true it only moves the checkpoint forward; with
	/// false it always writes.
	/// </summary>
	public virtual void SetCurrKeys(bool check)
	{
		if (!this.arcadeMode && !global::LevelStatus.player.isDead && !global::LevelStatus.pauseMenu.gameOver && currQuestIndex != -1)
		{
			bool updateCheckpoint = true;
			// The same quest, still active, is already the checkpoint, so it is not saved twice.
			if (check && currLevelIndex == this.resumeLevelIndex && currQuestIndex == this.resumeQuestIndex && (this.levels[currLevelIndex].quests[currQuestIndex].questState == global::QuestState.Activated || this.levels[currLevelIndex].quests[currQuestIndex].questState == global::QuestState.Completed))
			{
				updateCheckpoint = false;
			}
			if (updateCheckpoint)
			{
				// Advance when the quest's number is above the saved one, or equal if it is Done
				// at or after the saved level, or when the saved checkpoint is the level's last
				// quest stored as 3. Example: saved number 3, activating a quest numbered 4 saves.
				if (!check || ((currLevelIndex < this.resumeLevelIndex || this.levels[currLevelIndex].quests[currQuestIndex].questState != global::QuestState.Done ? this.levels[currLevelIndex].quests[currQuestIndex].number > this.resumeQuestNumber : this.levels[currLevelIndex].quests[currQuestIndex].number >= this.resumeQuestNumber) || (currLevelIndex == this.resumeLevelIndex && this.resumeQuestNumber == this.levels[currLevelIndex].quests.Length && this.resumeQuestState == 3)))
				{
					// Endless play keeps the existing checkpoint indices and only refreshes the
					// endless snapshot.
					if (!this.endless)
					{
						this.resumeLevelIndex = currLevelIndex;
						this.resumeQuestIndex = currQuestIndex;
						this.resumeQuestState = (int)this.levels[currLevelIndex].quests[currQuestIndex].questState;
						this.resumeQuestNumber = this.levels[currLevelIndex].quests[currQuestIndex].number;
						UnityEngine.PlayerPrefs.SetInt("resumeLevelIndex", this.resumeLevelIndex);
						UnityEngine.PlayerPrefs.SetInt("resumeQuestIndex", this.resumeQuestIndex);
						UnityEngine.PlayerPrefs.SetInt("resumeQuestState", this.resumeQuestState);
						UnityEngine.PlayerPrefs.SetInt("resumeQuestNumber", this.resumeQuestNumber);
						UnityEngine.PlayerPrefs.SetString("resumeLevelTask", currLevelTask);
					}
					this.SetKeys(global::LevelStatus.player, !this.endless ? "resume" : "endless");
					// Registered state keys are saved with the checkpoint when resuming is on or
					// the save is forced.
					if (this.resumeGame || !check)
					{
						this.SaveStates();
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Writes a snapshot under prefix i: the additive-level name, level counters in quest mode,
	/// totals, and player state from the live Player or from the cached fields. For the alternate
	/// player only the sky time is written.
	/// </summary>
	public virtual void SetKeys(global::Player player, string i)
	{
		if (player != null && player == player.levelStateMachine.alternatePlayer)
		{
			if (global::LevelStatus.skySystem != null)
			{
				UnityEngine.PlayerPrefs.SetFloat(i + "time", global::LevelStatus.skySystem.time);
			}
		}
		else
		{
			if (currAddLevel != global::System.String.Empty)
			{
				UnityEngine.PlayerPrefs.SetString(i + "AddLevel", currAddLevel);
			}
			else
			{
				UnityEngine.PlayerPrefs.SetString(i + "AddLevel", addLevel);
			}
			if (!this.arcadeMode)
			{
				UnityEngine.PlayerPrefs.SetInt(i + "enemiesKilled", enemiesKilled);
				UnityEngine.PlayerPrefs.SetInt(i + "enemiesLeftAlive", enemiesLeftAlive);
				UnityEngine.PlayerPrefs.SetInt(i + "bossesKilled", bossesKilled);
				UnityEngine.PlayerPrefs.SetInt(i + "itemsFound", itemsFound);
				UnityEngine.PlayerPrefs.SetInt(i + "playerDeaths", playerDeaths);
				// Stored as an int, so 125.8 seconds is saved as 125.
				UnityEngine.PlayerPrefs.SetInt(i + "levelTime", (int)levelTime);
				UnityEngine.PlayerPrefs.SetInt(i + "levelScore", levelScore);
				UnityEngine.PlayerPrefs.SetInt(i + "negativeScore", negativeScore);
			}
			UnityEngine.PlayerPrefs.SetInt(i + "totalEnemies", totalEnemies);
			UnityEngine.PlayerPrefs.SetInt(i + "totalEnemiesKilled", totalEnemiesKilled);
			UnityEngine.PlayerPrefs.SetInt(i + "totalEnemiesLeftAlive", totalEnemiesLeftAlive);
			UnityEngine.PlayerPrefs.SetInt(i + "totalBossesKilled", totalBossesKilled);
			UnityEngine.PlayerPrefs.SetInt(i + "totalItems", totalItems);
			UnityEngine.PlayerPrefs.SetInt(i + "totalItemsFound", totalItemsFound);
			UnityEngine.PlayerPrefs.SetInt(i + "totalPlayerDeaths", totalPlayerDeaths);
			UnityEngine.PlayerPrefs.SetFloat(i + "totalGameTime", totalGameTime);
			UnityEngine.PlayerPrefs.SetInt(i + "totalScore", totalScore);
			if (player != null)
			{
				if (global::LevelStatus.skySystem != null)
				{
					UnityEngine.PlayerPrefs.SetFloat(i + "time", global::LevelStatus.skySystem.time);
				}
				UnityEngine.PlayerPrefs.SetFloat(i + "hitPoints", player.playerHealth.hitPoints);
				UnityEngine.PlayerPrefs.SetFloat(i + "foodAmount", player.playerHealth.foodAmount);
				UnityEngine.PlayerPrefs.SetInt(i + "hasArmor", !player.playerHealth.hasArmor ? 0 : 1);
				UnityEngine.PlayerPrefs.SetFloat(i + "armor", player.playerHealth.armor);
				UnityEngine.PlayerPrefs.SetInt(i + "lives", player.playerHealth.lives);
				// When both animation components exist, the third-person value is written last and
				// is the one kept.
				if (player.fpsAnim != null)
				{
					UnityEngine.PlayerPrefs.SetInt(i + "run", !player.fpsAnim.run ? 0 : 1);
				}
				if (player.tpsAnim != null)
				{
					UnityEngine.PlayerPrefs.SetInt(i + "run", !player.tpsAnim.run ? 0 : 1);
				}
				if (player.tpsCam != null)
				{
					UnityEngine.PlayerPrefs.SetInt(i + "thirdPerson", !player.tpsCam.startThirdPerson ? 0 : 1);
				}
				UnityEngine.PlayerPrefs.SetInt(i + "currentWeapon", player.currentWeapon);
				if (player.weapons.Length != 0)
				{
					for (int j = 0; j < player.weapons.Length; j++)
					{
						UnityEngine.PlayerPrefs.SetInt(i + "hasWeapon" + j, !player.weapons[j].hasWeapon ? 0 : 1);
						if (player.weapons[j].weapon != null)
						{
							UnityEngine.PlayerPrefs.SetInt(i + "clips" + j, player.weapons[j].weapon.clips);
							// Ammo is read through GetBulletsLeft here, while GetKeys writes the
							// loaded value straight to the bulletsLeft field.
							UnityEngine.PlayerPrefs.SetInt(i + "bulletsLeft" + j, player.weapons[j].weapon.GetBulletsLeft());
						}
					}
				}
				if (player.inventory.Length != 0)
				{
					for (int k = 0; k < player.inventory.Length; k++)
					{
						UnityEngine.PlayerPrefs.SetInt(i + "invAmount" + k, player.inventory[k].amount);
						UnityEngine.PlayerPrefs.SetInt(i + "invPoints" + k, player.inventory[k].points);
					}
				}
				// Position, yaw and world state are only needed to resume mid-level, so arcade
				// snapshots leave them out.
				if (!this.arcadeMode)
				{
					UnityEngine.PlayerPrefs.SetFloat(i + "posX", player.transform.position.x);
					UnityEngine.PlayerPrefs.SetFloat(i + "posY", player.transform.position.y);
					UnityEngine.PlayerPrefs.SetFloat(i + "posZ", player.transform.position.z);
					UnityEngine.PlayerPrefs.SetFloat(i + "rotY", player.transform.rotation.eulerAngles.y);
					if (global::LevelStatus.underwaterScript != null)
					{
						UnityEngine.PlayerPrefs.SetFloat(i + "waterLevel", global::LevelStatus.underwaterScript.waterLevel);
					}
					UnityEngine.PlayerPrefs.SetInt(i + "insideTrigger", !global::LevelStatus.isPlayerInsideGroundTrigger ? 0 : 1);
					UnityEngine.PlayerPrefs.SetInt(i + "aiZone", global::LevelStatus.aiZone);
					if (global::LevelStatus.skySystem != null)
					{
						UnityEngine.PlayerPrefs.SetInt(i + "caves", !global::LevelStatus.skySystem.caves ? 0 : 1);
						if (global::LevelStatus.skySystem.soundsScript != null)
						{
							UnityEngine.PlayerPrefs.SetInt(i + "inHouse", !global::LevelStatus.skySystem.soundsScript.inHouse ? 0 : 1);
						}
					}
				}
			}
			else if (this.hitPoints != 0)
			{
				UnityEngine.PlayerPrefs.SetFloat(i + "time", this.savedTime);
				UnityEngine.PlayerPrefs.SetFloat(i + "hitPoints", this.hitPoints);
				UnityEngine.PlayerPrefs.SetFloat(i + "foodAmount", this.foodAmount);
				UnityEngine.PlayerPrefs.SetInt(i + "hasArmor", !this.hasArmor ? 0 : 1);
				UnityEngine.PlayerPrefs.SetFloat(i + "armor", this.armor);
				UnityEngine.PlayerPrefs.SetInt(i + "lives", this.lives);
				UnityEngine.PlayerPrefs.SetInt(i + "run", !this.run ? 0 : 1);
				UnityEngine.PlayerPrefs.SetInt(i + "thirdPerson", !this.thirdPerson ? 0 : 1);
				UnityEngine.PlayerPrefs.SetInt(i + "currentWeapon", this.currentWeapon);
				if (this.numberOfWeapons != 0)
				{
					for (int k = 0; k < this.numberOfWeapons; k++)
					{
						UnityEngine.PlayerPrefs.SetInt(i + "hasWeapon" + k, !this.hasWeapon[k] ? 0 : 1);
						UnityEngine.PlayerPrefs.SetInt(i + "clips" + k, this.clips[k]);
						UnityEngine.PlayerPrefs.SetInt(i + "bulletsLeft" + k, this.bulletsLeft[k]);
					}
				}
				if (this.inventoryLength != 0)
				{
					for (int l = 0; l < this.inventoryLength; l++)
					{
						UnityEngine.PlayerPrefs.SetInt(i + "invAmount" + l, this.invAmount[l]);
						UnityEngine.PlayerPrefs.SetInt(i + "invPoints" + l, this.invPoints[l]);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Saves newGameCounter, then gives every registered key its value and empties both lists, so
	/// each registration is written once.
	/// </summary>
	public virtual void SaveStates()
	{
		UnityEngine.PlayerPrefs.SetInt("newGameCounter", this.newGameCounter);
		int i = 0;
		if (this.counterStates.Count > 0)
		{
			i = 0;
			for (; i < this.counterStates.Count; i++)
			{
				UnityEngine.PlayerPrefs.SetInt(this.counterStates[i], this.newGameCounter);
			}
			this.counterStates.Clear();
		}
		if (this.saveStates.Count > 0)
		{
			i = 0;
			for (; i < this.saveStates.Count; i++)
			{
				// Quest mode stores how many quests were done; arcade mode stores the level index.
				UnityEngine.PlayerPrefs.SetInt(this.saveStates[i], !this.arcadeMode ? this.completedQuestsCounter : currLevelIndex);
			}
			this.saveStates.Clear();
		}
	}
	
	/// <summary>
	/// True when any quest on the current level is Activated or Completed; Done and NotActivated
	/// quests do not count.
	/// </summary>
	public virtual bool IsAnyQuestActive()
	{
		for (int i = 0; i < this.levels[currLevelIndex].quests.Length; i++)
		{
			if (this.levels[currLevelIndex].quests[i].questState == global::QuestState.Activated || this.levels[currLevelIndex].quests[i].questState == global::QuestState.Completed)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Starts quest index on the current level, saves a checkpoint, loads the quest's scene
	/// additively when it has one, and then enables questToActivate.
	/// </summary>
	public virtual global::System.Collections.IEnumerator QuestActivated(int index, global::UnityEngine.GameObject questToActivate)
	{
		// On the first frame of a level that has an additional level it yields once, so activation
		// continues on a later frame.
		if (global::UnityEngine.Time.timeSinceLevelLoad == 0 && this.levels[currLevelIndex].additionalLevel != global::System.String.Empty)
		{
			yield return !global::UnityEngine.Application.isLoadingLevel;
		}
		// Before switching to a different quest, the state is saved under "level-quest" for
		// reloading that quest later; a first quest started automatically on level start does not
		// save.
		if (currQuestIndex != index)
		{
			if (!this.levels[currLevelIndex].runFirstQuestOnStart || index > 0)
			{
				this.SetKeys(global::LevelStatus.player, currLevelIndex + "-" + index);
			}
		}
		currQuestIndex = index;
		global::LevelStatus.questToDestroy = questToActivate;
		this.levels[currLevelIndex].quests[index].questState = global::QuestState.Activated;
		// The quest's number records completion order: one more than the quests done so far.
		this.levels[currLevelIndex].quests[index].number = this.completedQuestsCounter + 1;
		this.StartCoroutine_Auto(global::LevelStatus.buttonController.SetNewTask(this.levels[currLevelIndex].quests[index].questTask, true, this.levels[currLevelIndex].quests[index].showTaskDelay));
		// Runs after the state and number are set, because SetCurrKeys compares them with the
		// saved checkpoint.
		this.SetCurrKeys(true);
		if (this.levels[currLevelIndex].quests[index].level != global::System.String.Empty)
		{
			yield return this.StartCoroutine(this.LoadQuestAdditive(index));
		}
		if (questToActivate != null)
		{
			questToActivate.SetActive(true);
		}
	}
	
	/// <summary>
	/// Finishes the current quest. It switches back from the alternate player if one is in use and
	/// adds questScore. It marks the quest Done with its number, resets quests numbered later,
	/// removes later pickup keys and forces a checkpoint. It then checks the mandatory count, plays
	/// the jingle and may chain the next quest.
	/// </summary>
	public virtual void QuestCompleted()
	{
		if (global::LevelStatus.player.levelStateMachine.currPlayer != null)
		{
			global::LevelStatus.player = global::LevelStatus.player.levelStateMachine.currPlayer;
			if (global::LevelStatus.player.levelStateMachine.alternatePlayer != null)
			{
				global::LevelStatus.player.levelStateMachine.alternatePlayer.gameObject.SetActive(false);
			}
			if (global::LevelStatus.player != null)
			{
				global::LevelStatus.player.gameObject.SetActive(true);
			}
			global::BackgroundMusic backgroundMusic = (global::BackgroundMusic)UnityEngine.Object.FindObjectOfType(typeof(global::BackgroundMusic));
			if (backgroundMusic != null)
			{
				backgroundMusic.ResetMusic();
			}
			global::LevelStatus.player.levelStateMachine.ChangeCamera(global::LevelStatus.player.camTransform);
			// A level loaded during the quest is loaded again only if it differs from the base
			// additional level.
			if (currAddLevel != global::System.String.Empty && addLevel != currAddLevel)
			{
				this.StartCoroutine_Auto(global::LevelStatus.player.levelStateMachine.LoadAdditionalLevel(currAddLevel));
			}
			currAddLevel = global::System.String.Empty;
		}
		levelScore = levelScore + questScore;
		this.completedQuestsCounter++;
		// The stored state 3 is what ResetScore and SetCurrKeys treat as a completed checkpoint.
		UnityEngine.PlayerPrefs.SetInt(this.levels[currLevelIndex].quests[currQuestIndex].level, 3);
		this.levels[currLevelIndex].quests[currQuestIndex].questState = global::QuestState.Done;
		UnityEngine.PlayerPrefs.SetInt(this.levels[currLevelIndex].quests[currQuestIndex].level + "number", this.completedQuestsCounter);
		this.levels[currLevelIndex].quests[currQuestIndex].number = this.completedQuestsCounter;
		this.StartCoroutine_Auto(global::LevelStatus.buttonController.SetNewTask(this.levels[currLevelIndex].levelTask, false, 0));
		for (int i = 0; i < this.levels[currLevelIndex].quests.Length; i++)
		{
			// Example: with the counter now 3, a quest saved with number 5 from an earlier play is
			// reset to NotActivated and 0.
			if (UnityEngine.PlayerPrefs.GetInt(this.levels[currLevelIndex].quests[i].level + "number") > this.completedQuestsCounter)
			{
				this.levels[currLevelIndex].quests[i].questState = global::QuestState.NotActivated;
				this.levels[currLevelIndex].quests[i].number = 0;
				UnityEngine.PlayerPrefs.SetInt(this.levels[currLevelIndex].quests[i].level, 0);
				UnityEngine.PlayerPrefs.SetInt(this.levels[currLevelIndex].quests[i].level + "number", 0);
			}
		}
		if (this.pickups.Count > 0)
		{
			for (int j = 0; j < this.pickups.Count; j++)
			{
				// Deletes a pickup's level key and counter key only if both were written in this
				// new game and the stored value is at least the current completed count.
				if (UnityEngine.PlayerPrefs.HasKey(currLevelIndex + this.pickups[j]) && UnityEngine.PlayerPrefs.GetInt("counter" + currLevelIndex + this.pickups[j]) == global::LevelStatus.gameStatus.newGameCounter && UnityEngine.PlayerPrefs.GetInt(currLevelIndex + this.pickups[j]) >= this.completedQuestsCounter)
				{
					UnityEngine.PlayerPrefs.DeleteKey("counter" + currLevelIndex + this.pickups[j]);
					UnityEngine.PlayerPrefs.DeleteKey(currLevelIndex + this.pickups[j]);
				}
			}
		}
		// Clearing resume before the forced save makes later loads treat the checkpoint as normal
		// progress.
		this.resume = false;
		this.SetCurrKeys(false);
		global::LevelStatus.player.levelStateMachine.negativeScore.negativeScoreNeeded = global::LevelStatus.player.levelStateMachine.negativeScore.currNegativeScoreNeeded;
		if (global::LevelStatus.questToDestroy != null)
		{
			UnityEngine.Object.Destroy(global::LevelStatus.questToDestroy);
		}
		if (this.levels[currLevelIndex].quests[currQuestIndex].isMandatory)
		{
			this.mandatoryCompleted++;
		}
		// Levels without mandatory quests never set questsCompleted here.
		if (this.mandatoryQuests > 0 && this.mandatoryCompleted >= this.mandatoryQuests)
		{
			global::LevelStatus.questsCompleted = true;
			currentLevelName = global::LevelStatus.player.levelStateMachine.levelNameToShow;
		}
		this.StartCoroutine_Auto(this.QuestCompletedMusic());
		// With activateNext set and a scene for the next quest, that quest starts straight away.
		if (this.levels[currLevelIndex].quests[currQuestIndex].activateNext && this.levels[currLevelIndex].quests[currQuestIndex + 1].level != global::System.String.Empty)
		{
			this.StartCoroutine_Auto(this.QuestActivated(currQuestIndex + 1, null));
		}
	}
	
	/// <summary>
	/// Pauses background music for one second before the completion sound, then resumes it after
	/// the sound's length. When all quests are done it skips the message and leaves the music
	/// paused.
	/// </summary>
	public virtual global::System.Collections.IEnumerator QuestCompletedMusic()
	{
		global::BackgroundMusic backMusic = (global::BackgroundMusic)UnityEngine.Object.FindObjectOfType(typeof(global::BackgroundMusic));
		if (backMusic != null && this.questCompletedSound != null)
		{
			backMusic.pause = true;
			yield return new global::UnityEngine.WaitForSeconds(1f);
		}
		if (this.questCompletedSound != null)
		{
			global::LevelStatus.PlayAudioClip(this.questCompletedSound, 1f, 1f, global::LevelStatus.player.transform.position, 1f);
		}
		if (!global::LevelStatus.questsCompleted)
		{
			if (!this.endless)
			{
				global::LevelStatus.player.InfoText("Quest completed");
			}
			if (backMusic != null && this.questCompletedSound != null)
			{
				yield return new global::UnityEngine.WaitForSeconds(this.questCompletedSound.length);
				backMusic.pause = false;
			}
		}
	}
	
	/// <summary>
	/// Starts a new run's totals; ResetScore later clears the per-level counters.
	/// </summary>
	public virtual void ResetTotalScore()
	{
		totalEnemies = 0;
		totalEnemiesKilled = 0;
		totalBossesKilled = 0;
		totalItems = 0;
		totalItemsFound = 0;
		totalEnemiesLeftAlive = 0;
		totalPlayerDeaths = 0;
		totalGameTime = 0;
		totalScore = 0;
		currQuestIndex = -1;
	}
	
	/// <summary>
	/// Only records the request; the surviving instance's OnGUI streams the scene, shows progress
	/// and fades into it, so a GameStatus must exist.
	/// </summary>
	public static void LoadLevelWithProgress(string level, global::UnityEngine.Texture2D textureToFade)
	{
		global::GameStatus.levelToLoad = level;
		global::GameStatus.loadTexture = textureToFade;
		global::GameStatus.isLoading = true;
	}
	
	/// <summary>
	/// Without a Pro license the scene loads additively in one call. Otherwise it loads
	/// asynchronously, updating the percentage and bar each frame, and then hides them.
	/// </summary>
	public virtual global::System.Collections.IEnumerator LoadLevelAdditive(string level)
	{
		if (!global::UnityEngine.Application.HasProLicense())
		{
			global::UnityEngine.Application.LoadLevelAdditive(level);
		}
		else
		{
			// The level name is shown only when addLevel is not empty, e.g. " Town " gives
			// "Loading Town 42%".
			loadText = addLevel != global::System.String.Empty ? " " + level + " " : " ";
			global::UnityEngine.AsyncOperation @async = global::UnityEngine.Application.LoadLevelAdditiveAsync(level);
			while (!@async.isDone)
			{
				this.mainMenu.percents = global::UnityEngine.Mathf.RoundToInt(@async.progress * 100f);
				if (this.mainMenu.progressBar != null)
				{
					this.mainMenu.progressBarGUI.enabled = true;
					global::UnityEngine.Rect rect = this.mainMenu.progressBarGUI.pixelInset;
					rect.xMax = this.mainMenu.originalPixelRect.xMin + @async.progress * this.mainMenu.originalPixelRect.width;
					this.mainMenu.progressBarGUI.pixelInset = rect;
				}
				yield return null;
			}
			this.mainMenu.percents = -1;
			loadText = " ";
			if (this.mainMenu.progressBar != null)
			{
				this.mainMenu.progressBarGUI.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Same flow as LoadLevelAdditive for a quest's scene; the loading text reads "quest" when the
	/// level has an additional level.
	/// </summary>
	public virtual global::System.Collections.IEnumerator LoadQuestAdditive(int index)
	{
		if (!global::UnityEngine.Application.HasProLicense())
		{
			global::UnityEngine.Application.LoadLevelAdditive(this.levels[currLevelIndex].quests[index].level);
		}
		else
		{
			loadText = this.levels[currLevelIndex].additionalLevel != global::System.String.Empty ? " quest " : " ";
			global::UnityEngine.AsyncOperation @async = global::UnityEngine.Application.LoadLevelAdditiveAsync(this.levels[currLevelIndex].quests[index].level);
			while (!@async.isDone)
			{
				this.mainMenu.percents = global::UnityEngine.Mathf.RoundToInt(@async.progress * 100f);
				if (this.mainMenu.progressBar != null)
				{
					this.mainMenu.progressBarGUI.enabled = true;
					global::UnityEngine.Rect rect = this.mainMenu.progressBarGUI.pixelInset;
					rect.xMax = this.mainMenu.originalPixelRect.xMin + @async.progress * this.mainMenu.originalPixelRect.width;
					this.mainMenu.progressBarGUI.pixelInset = rect;
				}
				yield return null;
			}
			this.mainMenu.percents = -1;
			loadText = " ";
			if (this.mainMenu.progressBar != null)
			{
				this.mainMenu.progressBarGUI.enabled = false;
			}
		}
	}
	
	/// <summary>
	/// Both the progress bar and this object survive scene loads, so both are destroyed to let a
	/// new GameStatus start fresh.
	/// </summary>
	public virtual void ResetGame()
	{
		UnityEngine.Object.Destroy(this.mainMenu.progressBar);
		UnityEngine.Object.Destroy(gameObject);
	}
	
	/// <summary>
	/// Example: width 1920 with a reference width of 1280 gives 1.5. Once set it is never
	/// recomputed unless guiMult is put back to 0.
	/// </summary>
	public virtual void CalculateGUIMult()
	{
		if (guiMult != 0)
		{
		}
		else
		{
			float tempScaleX = global::UnityEngine.Screen.width / this.mainMenu.originalRes.x;
			guiMult = tempScaleX;
		}
	}
	
	/// <summary>
	/// Scales the bar's rect from its current value, so a second call would scale it again; the
	/// result becomes the reference rect for progress updates.
	/// </summary>
	public virtual void ScaleProgress(float mult)
	{
		global::UnityEngine.Rect pixelInset = this.mainMenu.progressBarGUI.pixelInset;
		pixelInset.x = pixelInset.x * mult;
		pixelInset.y = pixelInset.y * mult;
		pixelInset.width = pixelInset.width * mult;
		pixelInset.height = pixelInset.height * mult;
		this.mainMenu.progressBarGUI.pixelInset = pixelInset;
		this.mainMenu.originalPixelRect = this.mainMenu.progressBarGUI.pixelInset;
	}
	
	/// <summary>
	/// Time scale 0 freezes the game while an ad is shown, and 1 resumes it.
	/// </summary>
	public virtual void AdShown(bool shown)
	{
		isAdShown = shown;
		global::UnityEngine.Time.timeScale = !shown ? 1f : 0;
	}
	
	/// <summary>
	/// This can only switch the player's water script on; falling below the threshold clears the
	/// flag but leaves the script as it is.
	/// </summary>
	public virtual void SetWaterEffects()
	{
		enableWaterEffects = global::UnityEngine.QualitySettings.GetQualityLevel() >= this.minWaterQualityLevel;
		if (enableWaterEffects && global::LevelStatus.player != null && global::LevelStatus.player.waterScript != null)
		{
			global::LevelStatus.player.waterScript.on = true;
		}
	}
}

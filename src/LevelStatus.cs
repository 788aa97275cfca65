/*
 * Tracks one level's state and reacts to it. Awake finds the scene's shared components and stores
 * them in static fields, picks the starting camera, hides cutscene cameras and seeds the level
 * counters in GameStatus. Each frame, Update checks the enabled goal flags against those counters
 * and the player's keys, and starts the exit-unlock or gate-opening cutscene once. The intro,
 * gate, unlock and completion sequences are coroutines that share introDuration, introEndTime and
 * busy, which lets Update skip them on input. The class also keeps a static waypoint graph and
 * offers a one-shot positional audio helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
[AddComponentMenu("Shooter Engine/Level/Level Status")]
public class LevelStatus : MonoBehaviour
{
	[NonSerialized]
	public static GameStatus gameStatus;

	[NonSerialized]
	public static QuestStatus questStatus;

	[NonSerialized]
	public static PauseMenuController pauseMenu;

	[NonSerialized]
	public static MobileSkySystem skySystem;

	[NonSerialized]
	public static UnderwaterEffects underwaterScript;

	[NonSerialized]
	public static Player player;

	[NonSerialized]
	public static Transform currCamera;

	[NonSerialized]
	public static MonoBehaviour pauseEffect;

	[NonSerialized]
	public static ButtonController buttonController;

	[NonSerialized]
	public static Radar radar;

	/// <summary>
	/// True while an intro movie or intro camera plays; Update then only listens for skip input.
	/// </summary>
	[NonSerialized]
	public static bool introIsPlaying;

	/// <summary>
	/// Seconds left in the running cutscene. Each cutscene loop counts it down per frame, and
	/// Update sets it to 0 to skip.
	/// </summary>
	[NonSerialized]
	public static float introDuration;

	/// <summary>
	/// Time.time two seconds after a cutscene starts; a touch can skip the cutscene only after this
	/// time.
	/// </summary>
	[NonSerialized]
	public static float introEndTime;

	[NonSerialized]
	public static int maxFriends;

	[NonSerialized]
	public static int maxEnemies;

	[NonSerialized]
	public static int friendAliveCount;

	[NonSerialized]
	public static int enemyAliveCount;

	[NonSerialized]
	public static int bossAliveCount;

	[NonSerialized]
	public static bool fight;

	[NonSerialized]
	public static Doors currentDoor;

	/// <summary>
	/// Reset to 1 in Awake whenever a GameStatus exists.
	/// </summary>
	[NonSerialized]
	public static int aiZone = 1;

	[NonSerialized]
	public static GameObject addLevelToDestroy;

	[NonSerialized]
	public static GameObject questToDestroy;

	[NonSerialized]
	public static bool questsCompleted;

	/// <summary>
	/// Shared by every instance and by the static FindClosest; RebuildWaypointList replaces it.
	/// </summary>
	[NonSerialized]
	public static List<AutoWayPoint> waypoints = new List<AutoWayPoint>();

	[NonSerialized]
	public static List<BaseSeige> baseSeige = new List<BaseSeige>();

	[NonSerialized]
	public static bool isPlayerInsideGroundTrigger;

	public string levelNameToShow;

	public AudioClip levelPauseMusic;

	public bool setSavedTimeOnStart;

	public int maxFriendsOnLevel;

	public int maxEnemiesOnLevel;

	public int enemiesOnLevel;

	public int bossesOnLevel;

	public int itemsNeeded;

	public int scoreNeeded;

	public bool needToKillAllEnemies;

	public bool needToFindAllItems;

	public bool needToOpenAllDoors;

	public bool needToCompleteQuests;

	public bool needToDestroyObjects;

	public GameObject[] objectsToDestroy;

	public NegativeScore negativeScore;

	public Hostages hostages;

	public Intro intro;

	public Gate gate;

	public GameObject exitGateway;

	public Transform unlockedGateCamera;

	public AudioClip unlockedGateSound;

	public string unlockedGateText;

	public float unlockedGateTime;

	public bool useLevelGoal;

	public GameObject levelGoal;

	public Transform levelCompleteCamera;

	public AudioClip levelCompleteSound;

	public string levelCompleteText;

	public float levelCompleteTime;

	public bool hidePlayer;

	public GameObject navmeshCollider;

	public LayerMask waypointsMask;

	public Player alternatePlayer;

	public int seigeAiZone;

	[NonSerialized]
	public Player currPlayer;

	private EnemyRespawn[] enemySpawns;

	private EnemyMassRespawn[] enemyMassSpawns;

	private Pickup[] pickups;

	private int enemiesInSpawns;

	private int bossesInSpawns;

	private int itemsInPickups;

	/// <summary>
	/// Count of detected characters, recomputed from zero on each Fight call.
	/// </summary>
	private int counter;

	private Animation exitGatewayAnim;

	private Animation levelGoalAnim;

	private bool unlocked;

	/// <summary>
	/// Set during gate, unlock and completion cutscenes so Update pauses goal checks and accepts
	/// skip input.
	/// </summary>
	private bool busy;

	/// <summary>
	/// Set when an intro ends in a scene without GameStatus; OnGUI then shows download progress and
	/// loads the next level.
	/// </summary>
	private bool isLoading;

	/// <summary>
	/// Inspector defaults; Unity's serialized values replace them on scene load. A mask of 1
	/// selects only layer 0 for the waypoint visibility linecasts.
	/// </summary>
	public LevelStatus()
	{
		negativeScore = new NegativeScore();
		hostages = new Hostages();
		intro = new Intro();
		gate = new Gate();
		unlockedGateText = "Exit Unlocked";
		unlockedGateTime = 2f;
		useLevelGoal = true;
		levelCompleteText = "Level Completed";
		levelCompleteTime = 2f;
		waypointsMask = 1;
		seigeAiZone = 2;
	}

	public virtual void Awake()
	{
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		pauseMenu = (PauseMenuController)FindObjectOfType(typeof(PauseMenuController));
		skySystem = (MobileSkySystem)FindObjectOfType(typeof(MobileSkySystem));
		underwaterScript = (UnderwaterEffects)FindObjectOfType(typeof(UnderwaterEffects));
		player = (Player)FindObjectOfType(typeof(Player));
		if (Camera.main != null)
		{
			// With no Player found the main camera is used; otherwise the first-person camera when
			// the player has one, else the third-person rotate transform.
			currCamera = (!(player != null)) ? Camera.main.transform : ((player.GetComponentInChildren<FPSCamera>() == null) ? player.GetComponentInChildren<TPSCamera>().rotateTransform : player.GetComponentInChildren<FPSCamera>().transform);
			ChangeCamera(currCamera);
		}
		// The intro camera stays active only when it is the camera intro that plays at level
		// start.
		if (intro.introCamera != null)
		{
			if (intro.introType != IntroType.IntroCamera || !intro.introOnLevelStart)
			{
				intro.introCamera.gameObject.SetActive(false);
			}
		}
		// Cutscene cameras start disabled; ChangeCamera enables each one when its sequence begins.
		if (gate.gateCamera != null)
		{
			gate.gateCamera.gameObject.SetActive(false);
		}
		if (unlockedGateCamera != null)
		{
			unlockedGateCamera.gameObject.SetActive(false);
		}
		if (levelCompleteCamera != null)
		{
			levelCompleteCamera.gameObject.SetActive(false);
		}
		if (gate.gateObject != null)
		{
			gate.gateAnim = gate.gateObject.GetComponentInChildren<Animation>();
			if (gate.gateAnim != null)
			{
				// Gate, exit and goal animations must not play on load; OpenGate, UnlockLevelExit
				// and LevelCompleted play them.
				gate.gateAnim.playAutomatically = false;
			}
		}
		if (exitGateway != null)
		{
			exitGatewayAnim = exitGateway.GetComponentInChildren<Animation>();
			if (exitGatewayAnim != null)
			{
				exitGatewayAnim.playAutomatically = false;
			}
		}
		if (levelGoal != null)
		{
			levelGoalAnim = levelGoal.GetComponentInChildren<Animation>();
			if (levelGoalAnim != null)
			{
				levelGoalAnim.playAutomatically = false;
			}
			// The level goal stays hidden until UnlockLevelExit activates it.
			levelGoal.gameObject.SetActive(false);
		}
		// With no goal flag set the exit counts as unlocked from the start, so Update never runs
		// UnlockLevelExit and the gate checks never fire: a score goal is left to LevelScore. With no
		// score goal either, a level goal or exit gateway is unlocked by Update on the first frame.
		if (!needToKillAllEnemies && !needToFindAllItems && !needToOpenAllDoors && !needToCompleteQuests && !needToDestroyObjects && (scoreNeeded > 0 || (levelGoal == null && exitGateway == null)))
		{
			unlocked = true;
		}
		// With no GameStatus in the scene, only the intro loading bar is prepared. It is placed at
		// viewport 0.5, 0.1 and hidden until OnGUI shows it.
		if (gameStatus == null)
		{
			CalculateGUIMult();
			if (intro.isIntroLevel && intro.introProgressBarPrefab != null)
			{
				intro.progressBar = (GameObject)Instantiate(intro.introProgressBarPrefab, new Vector3(0.5f, 0.1f, 2000f), Quaternion.identity);
				intro.progressBarGUI = intro.progressBar.GetComponent<GUITexture>();
				ScaleProgress(intro.guiMult);
				intro.progressBarGUI.enabled = false;
			}
		}
		else
		{
			negativeScore.currNegativeScoreNeeded = negativeScore.negativeScoreNeeded;
			GameStatus.currentLevelName = levelNameToShow;
			// A zero inspector count falls back to the spawn count when that is positive. For
			// example, enemiesOnLevel 0 with enemiesInSpawns 5 gives 5, while enemiesOnLevel 3
			// stays 3.
			GameStatus.enemiesOnLevel = ((enemiesOnLevel != 0 || enemiesInSpawns <= 0) ? enemiesOnLevel : enemiesInSpawns);
			GameStatus.bossesOnLevel = ((bossesOnLevel != 0 || bossesInSpawns <= 0) ? bossesOnLevel : bossesInSpawns);
			GameStatus.itemsOnLevel = ((itemsNeeded != 0 || itemsInPickups <= 0) ? itemsNeeded : itemsInPickups);
			// Written back so later checks in this component use the same totals as GameStatus.
			enemiesOnLevel = GameStatus.enemiesOnLevel;
			bossesOnLevel = GameStatus.bossesOnLevel;
			itemsNeeded = GameStatus.itemsOnLevel;
			maxFriends = maxFriendsOnLevel;
			maxEnemies = maxEnemiesOnLevel;
			friendAliveCount = 0;
			enemyAliveCount = 0;
			bossAliveCount = 0;
			aiZone = 1;
			questsCompleted = false;
		}
	}

	public virtual void Start()
	{
		if (gameStatus != null)
		{
			// Clears any audio pause and restores the volume held in GameStatus. Without
			// GameStatus, the volume saved in PlayerPrefs is used when present.
			AudioListener.pause = false;
			AudioListener.volume = GameStatus.listenerVolume;
			gameStatus.ResetScore(player);
			gameStatus.SetWaterEffects();
		}
		else if (PlayerPrefs.HasKey("listenerVolume"))
		{
			AudioListener.volume = PlayerPrefs.GetFloat("listenerVolume");
		}
		introIsPlaying = false;
		if (intro.introOnLevelStart)
		{
			StartCoroutine(PlayIntro());
		}
		fight = false;
		// Refreshes the fight flag every half second, starting 0.2 s after Start.
		InvokeRepeating("Fight", 0.2f, 0.5f);
	}

	public virtual void Update()
	{
		// On an intro level, or while any cutscene runs, no goals or gates are checked. Return,
		// the Action button, or a touch after introEndTime sets introDuration to 0, which ends the
		// running countdown loop on its next frame.
		if (introIsPlaying || intro.isIntroLevel || busy)
		{
			if (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Action") || (Input.touchCount > 0 && !(Time.time <= introEndTime)))
			{
				introDuration = 0f;
			}
		}
		else
		{
			if (!unlocked)
			{
				bool enemiesGoalMet;
				if (needToKillAllEnemies)
				{
					enemiesGoalMet = GameStatus.enemiesKilled >= GameStatus.enemiesOnLevel;
					if (enemiesGoalMet)
					{
						enemiesGoalMet = GameStatus.bossesKilled >= GameStatus.bossesOnLevel;
					}
				}
				else
				{
					// A disabled goal counts as met; this branch always yields true.
					enemiesGoalMet = !needToKillAllEnemies;
				}
				if (enemiesGoalMet && (!needToFindAllItems || GameStatus.itemsFound >= GameStatus.itemsOnLevel))
				{
					bool doorsGoalMet;
					if (needToOpenAllDoors)
					{
						doorsGoalMet = player.firstKeyUsed;
						if (doorsGoalMet)
						{
							doorsGoalMet = player.secondKeyUsed;
						}
						if (doorsGoalMet)
						{
							doorsGoalMet = player.thirdKeyUsed;
						}
					}
					else
					{
						doorsGoalMet = !needToOpenAllDoors;
					}
					// Setting unlocked right away keeps Update from starting UnlockLevelExit again
					// on later frames.
					if (doorsGoalMet && (!needToCompleteQuests || questsCompleted) && (!needToDestroyObjects || CheckObjects()))
					{
						StartCoroutine(UnlockLevelExit());
						unlocked = true;
					}
				}
			}
			// Gate checks run only while the exit is still locked and the gate is unused. OpenGate
			// sets gateUsed first, so each gate opens once.
			switch (gate.gateType)
			{
			case GateType.AllEnemiesKilled:
				if (gate.gateObject != null && !gate.gateUsed && !unlocked && GameStatus.enemiesOnLevel == GameStatus.enemiesKilled && GameStatus.bossesOnLevel == GameStatus.bossesKilled)
				{
					StartCoroutine(OpenGate());
				}
				break;
			case GateType.AllItemsFound:
				if (gate.gateObject != null && !gate.gateUsed && !unlocked && GameStatus.itemsFound == GameStatus.itemsOnLevel)
				{
					StartCoroutine(OpenGate());
				}
				break;
			case GateType.AllDoorsOpened:
				if (gate.gateObject != null && !gate.gateUsed && !unlocked && player.firstKeyUsed && player.secondKeyUsed && player.thirdKeyUsed)
				{
					StartCoroutine(OpenGate());
				}
				break;
			case GateType.AllObjectsDestroyed:
				if (gate.gateObject != null && !gate.gateUsed && !unlocked && CheckObjects())
				{
					StartCoroutine(OpenGate());
				}
				break;
			}
		}
	}

	/// <summary>
	/// Draws only after an intro has ended in a scene without GameStatus, and shows how much of the
	/// streamed next level has downloaded.
	/// </summary>
	public virtual void OnGUI()
	{
		if (isLoading)
		{
			if (intro.introGuiSkin != null)
			{
				GUI.skin = intro.introGuiSkin;
			}
			GUI.color = intro.introGuiColor;
			float streamProgressForLevel = Application.GetStreamProgressForLevel(intro.introNextLevel);
			if (intro.progressBar != null)
			{
				intro.progressBarGUI.enabled = true;
				// The bar grows from its scaled left edge. For example, xMin 100, width 400 and
				// progress 0.25 give xMax 200.
				float barXMax = intro.originalPixelRect.xMin + streamProgressForLevel * intro.originalPixelRect.width;
				Rect pixelInset = intro.progressBarGUI.pixelInset;
				pixelInset.xMax = barXMax;
				intro.progressBarGUI.pixelInset = pixelInset;
			}
			int progressPercent = Mathf.RoundToInt(streamProgressForLevel * 100f);
			// Scaling the GUI matrix by guiMult lets the label rect be written in
			// reference-resolution units, so screen sizes are divided by guiMult. The label fills
			// the bottom tenth of the screen.
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(intro.guiMult, intro.guiMult, 1f));
			GUI.Label(new Rect(0f, (float)Screen.height / intro.guiMult * 0.9f, (float)Screen.width / intro.guiMult, (float)Screen.height / intro.guiMult * 0.1f), RuntimeServices.op_Addition(RuntimeServices.op_Addition("Downloaded ", progressPercent.ToString()), "%"), intro.loadingTextGuiStyle);
			// Once the level is fully streamed and loadable, the fade-load starts and isLoading is
			// cleared, so the load is requested only once.
			if (streamProgressForLevel == 1f && Application.CanStreamedLevelBeLoaded(intro.introNextLevel))
			{
				if (intro.progressBar != null)
				{
					intro.progressBarGUI.enabled = false;
				}
				if (intro.introFadeTexture != null)
				{
					LevelLoadFade.FadeAndLoadLevel(intro.introNextLevel, intro.introFadeTexture, intro.introFadeTime);
				}
				else
				{
					LevelLoadFade.FadeAndLoadLevel(intro.introNextLevel, intro.introFadeColor, intro.introFadeTime);
				}
				isLoading = false;
			}
		}
	}

	public virtual IEnumerator PlayIntro()
	{
		// Yielding a plain value waits one frame before the intro starts.
		yield return Time.timeSinceLevelLoad > 0f;
		switch (intro.introType)
		{
		case IntroType.IntroMovie:
			PlayIntroMovie();
			break;
		case IntroType.IntroCamera:
			StartCoroutine(PlayIntroCamera());
			break;
		}
	}

	public virtual void PlayIntroMovie()
	{
		if (player != null && intro.hidePlayer)
		{
			player.HidePlayer(true);
		}
		// The flag is set just before the movie call and cleared right after it returns.
		introIsPlaying = true;
		Handheld.PlayFullScreenMovie(intro.iPhoneMoviePath, intro.introFadeColor, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
		introIsPlaying = false;
		// An intro level always moves on after its movie: through GameStatus with score kept, or
		// through the OnGUI streaming path.
		if (intro.isIntroLevel)
		{
			if (gameStatus != null)
			{
				gameStatus.GetScore(player);
				GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
			}
			else
			{
				isLoading = true;
			}
		}
		else if (player != null && intro.hidePlayer)
		{
			player.HidePlayer(false);
		}
	}

	public virtual IEnumerator PlayIntroCamera()
	{
		// The current additive level and camera are saved so they can be restored once the intro
		// camera finishes.
		string currAddLevel = GameStatus.addLevel;
		Transform currentCam = currCamera;
		if (intro.additionalLevel != string.Empty && intro.additionalLevel != GameStatus.addLevel)
		{
			yield return StartCoroutine(LoadAdditionalLevel(intro.additionalLevel));
		}
		ChangeCamera(intro.introCamera);
		if (player != null)
		{
			pauseMenu.HideGUI(true);
			if (!intro.hidePlayer && player.tpsAnim != null)
			{
				player.tpsAnim.aim = false;
				if (player.tpsAnim.crouch)
				{
					player.tpsAnim.Crouch();
				}
			}
			else if (intro.hidePlayer)
			{
				player.HidePlayer(true);
			}
		}
		// Uses introTime when positive, otherwise the intro camera's animation clip length. With
		// no clip, a non-positive introTime ends the loop at once. For example, introTime 0 with a
		// 6 s clip gives 6 s.
		introDuration = ((intro.introTime > 0f || intro.introCamera.GetComponent<Animation>() == null || intro.introCamera.GetComponent<Animation>().clip == null) ? intro.introTime : intro.introCamera.GetComponent<Animation>().clip.length);
		introEndTime = Time.time + 2f;
		introIsPlaying = true;
		while (introDuration > 0f)
		{
			introDuration -= Time.deltaTime;
			yield return null;
		}
		introIsPlaying = false;
		if (!intro.isIntroLevel)
		{
			// The previous additive level and camera are restored only if the intro camera is
			// still the current one.
			if (currCamera == intro.introCamera && currAddLevel != string.Empty && currAddLevel != GameStatus.addLevel)
			{
				yield return StartCoroutine(LoadAdditionalLevel(currAddLevel));
			}
			if (player != null)
			{
				pauseMenu.HideGUI(false);
				if (intro.hidePlayer)
				{
					player.HidePlayer(false);
				}
			}
			if (currCamera == intro.introCamera)
			{
				ChangeCamera(currentCam);
			}
		}
		else if (gameStatus != null)
		{
			gameStatus.GetScore(player);
			GameStatus.LoadLevelWithProgress(GameStatus.nextLevel, GameStatus.nextTexture);
		}
		else
		{
			isLoading = true;
		}
	}

	public virtual IEnumerator OpenGate()
	{
		// Marked used before anything else, so the next frame's Update does not start a second
		// OpenGate.
		gate.gateUsed = true;
		if (gate.gateObject.GetComponentInChildren<AudioSource>() != null)
		{
			gate.gateObject.GetComponentInChildren<AudioSource>().Stop();
		}
		if (gate.gateSound != null)
		{
			PlayAudioClip(gate.gateSound, 1f, 1f, gate.gateObject.transform.position, 1f);
		}
		if (gate.gateAnim != null && gate.gateAnim.clip != null)
		{
			gate.gateAnim.Play();
		}
		else
		{
			// A gate without a playable animation is simply hidden.
			gate.gateObject.gameObject.SetActive(false);
		}
		player.InfoText(gate.gateText);
		// With no gate camera, the sequence ends after the sound, animation and message.
		if (!(gate.gateCamera != null))
		{
			yield break;
		}
		Transform currentCam = currCamera;
		ChangeCamera(gate.gateCamera);
		pauseMenu.HideGUI(true);
		// Duration follows the same rule as the intro: a positive gateTime, else the gate camera's
		// clip length.
		introDuration = ((gate.gateTime > 0f || gate.gateCamera.GetComponent<Animation>() == null || gate.gateCamera.GetComponent<Animation>().clip == null) ? gate.gateTime : gate.gateCamera.GetComponent<Animation>().clip.length);
		introEndTime = Time.time + 2f;
		busy = true;
		while (introDuration > 0f)
		{
			introDuration -= Time.deltaTime;
			yield return null;
		}
		busy = false;
		// If the player died during the cutscene, the GUI and camera are left as they are.
		if (!player.isDead)
		{
			pauseMenu.HideGUI(false);
			ChangeCamera(currentCam);
		}
	}

	public virtual void LevelScore(int score, bool showScoreInfo)
	{
		if (score > 0)
		{
			GameStatus.levelScore += score;
			if (showScoreInfo && player != null)
			{
				player.InfoText(RuntimeServices.op_Addition("Money + ", score.ToString()));
			}
			// It unlocks once: on a score-only level, which starts unlocked, as the score first
			// reaches scoreNeeded.
			if ((!unlocked || (GameStatus.levelScore - score < scoreNeeded && !needToKillAllEnemies && !needToFindAllItems && !needToOpenAllDoors && !needToCompleteQuests && !needToDestroyObjects)) && scoreNeeded > 0 && GameStatus.levelScore >= scoreNeeded)
			{
				StartCoroutine(UnlockLevelExit());
				unlocked = true;
			}
		}
		else
		{
			// A zero score does nothing.
			if (score >= 0)
			{
				return;
			}
			// Negative scores add up separately. Game over requires a negative threshold that the
			// total goes strictly below. For example, with a threshold of -100, a total of -120
			// ends the game and -100 does not.
			GameStatus.negativeScore += score;
			if (negativeScore.negativeScoreNeeded < 0 && GameStatus.negativeScore < negativeScore.negativeScoreNeeded)
			{
				if (player != null)
				{
					player.InfoText(negativeScore.gameOverText);
				}
				StartCoroutine(pauseMenu.GameOver());
			}
			else if (showScoreInfo && player != null)
			{
				player.InfoText(negativeScore.scoreInfoText);
			}
		}
	}

	public virtual IEnumerator UnlockLevelExit()
	{
		if (exitGateway != null)
		{
			// Any looping sound on the gateway is stopped before the unlock sound plays at its
			// position.
			if (exitGateway.GetComponentInChildren<AudioSource>() != null)
			{
				exitGateway.GetComponentInChildren<AudioSource>().Stop();
			}
			if (unlockedGateSound != null)
			{
				PlayAudioClip(unlockedGateSound, 1f, 1f, exitGateway.transform.position, 1f);
			}
			if (exitGatewayAnim != null && exitGatewayAnim.clip != null)
			{
				exitGatewayAnim.Play();
			}
			else
			{
				// A gateway without a playable animation is hidden to open the way.
				exitGateway.gameObject.SetActive(false);
			}
		}
		if (levelGoal != null)
		{
			levelGoal.gameObject.SetActive(true);
		}
		player.InfoText(unlockedGateText);
		if (unlockedGateCamera != null)
		{
			Transform currentCam = currCamera;
			ChangeCamera(unlockedGateCamera);
			pauseMenu.HideGUI(true);
			introDuration = ((unlockedGateTime > 0f || unlockedGateCamera.GetComponent<Animation>() == null || unlockedGateCamera.GetComponent<Animation>().clip == null) ? unlockedGateTime : unlockedGateCamera.GetComponent<Animation>().clip.length);
			introEndTime = Time.time + 2f;
			busy = true;
			while (introDuration > 0f)
			{
				introDuration -= Time.deltaTime;
				// Yielding false waits one frame, like null.
				yield return false;
			}
			busy = false;
			if (!player.isDead)
			{
				pauseMenu.HideGUI(false);
				ChangeCamera(currentCam);
			}
		}
		// Waits one more frame before completing the level.
		yield return !player.isDead;
		// Without a level goal, the level completes right after the unlock. Otherwise this
		// coroutine does not start LevelCompleted.
		if (!useLevelGoal)
		{
			StartCoroutine(LevelCompleted());
		}
	}

	public virtual IEnumerator LevelCompleted()
	{
		gameStatus.GetScore(player);
		if (levelGoal != null && useLevelGoal)
		{
			if (levelCompleteSound != null)
			{
				PlayAudioClip(levelCompleteSound, 1f, 1f, levelGoal.transform.position, 1f);
			}
			if (levelGoalAnim != null && levelGoalAnim.clip != null)
			{
				levelGoalAnim.Play();
			}
		}
		player.InfoText(levelCompleteText);
		if (levelCompleteCamera != null)
		{
			pauseMenu.HideGUI(true);
			if (hidePlayer)
			{
				player.HidePlayer(true);
			}
			else if (GameStatus.gameType == GameType.ThirdPerson)
			{
				// In third person, the head is sent a HideHead message with false so it shows in
				// the completion shot.
				player.BroadcastMessage("HideHead", false);
			}
			ChangeCamera(levelCompleteCamera);
			introDuration = ((levelCompleteTime > 0f || levelCompleteCamera.GetComponent<Animation>() == null || levelCompleteCamera.GetComponent<Animation>().clip == null) ? levelCompleteTime : levelCompleteCamera.GetComponent<Animation>().clip.length);
			introEndTime = Time.time + 2f;
			// busy is not cleared here. It keeps Update in skip-only mode until the score level
			// loads.
			busy = true;
			while (introDuration > 0f)
			{
				introDuration -= Time.deltaTime;
				yield return null;
			}
		}
		else
		{
			// Without a completion camera, the plain delay uses levelCompleteTime.
			yield return new WaitForSeconds(levelCompleteTime);
		}
		// Marks the game as over before loading the score level with the main menu's fade texture.
		pauseMenu.gameOver = true;
		GameStatus.LoadLevelWithProgress(gameStatus.scoreLevel, gameStatus.mainMenu.fadeTexture);
	}

	/// <summary>
	/// Activates newCamera and makes it current. The previous camera is disabled unless it is the
	/// same object, and viewport split and pause effects are set for every camera under the new
	/// one.
	/// </summary>
	public virtual void ChangeCamera(Transform newCamera)
	{
		if (currCamera != null && newCamera != currCamera)
		{
			currCamera.gameObject.SetActive(false);
		}
		newCamera.gameObject.SetActive(true);
		if (gameStatus != null && pauseMenu != null)
		{
			Camera[] componentsInChildren = newCamera.GetComponentsInChildren<Camera>(true);
			int i = 0;
			while (i < componentsInChildren.Length)
			{
				if (componentsInChildren[i].CompareTag("MainCamera"))
				{
					// The MainCamera-tagged camera takes the right half only in headset mode,
					// while unpaused, with exactly two cameras. Otherwise it fills the screen.
					componentsInChildren[i].rect = ((!GameStatus.headsetMode || pauseMenu.IsGamePaused() || componentsInChildren.Length != 2) ? new Rect(0f, 0f, 1f, 1f) : new Rect(0.5f, 0f, 0.5f, 1f));
				}
				else
				{
					// Any other camera gets the left half and is active only in headset mode while
					// unpaused.
					componentsInChildren[i].rect = new Rect(0f, 0f, 0.5f, 1f);
					componentsInChildren[i].gameObject.SetActive(GameStatus.headsetMode && !pauseMenu.IsGamePaused());
				}
				if (!pauseMenu.isMainMenu)
				{
					// The pause effect is the component type named in GameStatus.pauseEffect. It
					// is enabled only while paused with effects on, and the static field ends up
					// holding the last camera's component.
					pauseEffect = componentsInChildren[i].GetComponent(GameStatus.pauseEffect) as MonoBehaviour;
					if (pauseEffect != null)
					{
						pauseEffect.enabled = GameStatus.enableEffects && pauseMenu.IsGamePaused();
					}
				}
				i++;
			}
		}
		if (newCamera != currCamera)
		{
			if (underwaterScript != null)
			{
				underwaterScript.SwitchCamera(newCamera);
			}
			// A camera's own animation, usually a fly-through, starts when the camera becomes
			// current.
			if (newCamera.GetComponent<Animation>() != null && newCamera.GetComponent<Animation>().clip != null)
			{
				newCamera.GetComponent<Animation>().Play();
			}
			currCamera = newCamera;
		}
		// The navmesh check is skipped on calls made at level load time zero, such as the one from
		// Awake.
		if (!(Time.timeSinceLevelLoad <= 0f))
		{
			StartCoroutine(CheckNavmesh(newCamera));
		}
	}

	public virtual IEnumerator CheckNavmesh(Transform newCamera)
	{
		if (navmeshCollider != null)
		{
			// The navmesh collider stays active whenever the view is not the player's own camera,
			// or the player is inside the ground trigger. Otherwise it is turned off after 3 s if
			// the player is still outside that trigger.
			if (newCamera != player.camTransform || isPlayerInsideGroundTrigger)
			{
				navmeshCollider.SetActive(true);
			}
			else
			{
				yield return new WaitForSeconds(3f);
				if (navmeshCollider != null && !isPlayerInsideGroundTrigger)
				{
					navmeshCollider.SetActive(false);
				}
			}
		}
	}

	public virtual IEnumerator LoadAdditionalLevel(string levelToLoad)
	{
		// Loading is skipped for an empty name or the level already loaded additively.
		if (levelToLoad != string.Empty && GameStatus.addLevel != levelToLoad)
		{
			GameStatus.fade = true;
			GameStatus.addLevel = levelToLoad;
			// Captured before loading, so the object destroyed afterwards is the one referenced
			// before the load began.
			GameObject toDestroy = addLevelToDestroy;
			yield return StartCoroutine(gameStatus.LoadLevelAdditive(levelToLoad));
			if (toDestroy != null)
			{
				Destroy(toDestroy);
			}
			GameStatus.fade = false;
		}
	}

	/// <summary>
	/// Returns true when every entry in objectsToDestroy is null. Destroyed Unity objects compare
	/// equal to null, and an empty array gives true.
	/// </summary>
	public virtual bool CheckObjects()
	{
		int i = 0;
		bool result;
		while (true)
		{
			if (i < objectsToDestroy.Length)
			{
				if (objectsToDestroy[i] != null)
				{
					result = false;
					break;
				}
				i++;
				continue;
			}
			result = true;
			break;
		}
		return result;
	}

	/// <summary>
	/// Runs every half second from Start. The fight flag is true when the player or any
	/// Friend-tagged object's root FriendlyAI or AnimalAI has been detected.
	/// </summary>
	public virtual void Fight()
	{
		counter = 0;
		if (player != null && player.playerSpeech.wasDetected)
		{
			counter++;
		}
		GameObject[] friends = GameObject.FindGameObjectsWithTag("Friend");
		int i = 0;
		while (i < friends.Length)
		{
			FriendlyAI friendlyAI = friends[i].transform.root.GetComponent<FriendlyAI>();
			AnimalAI animalAI = friends[i].transform.root.GetComponent<AnimalAI>();
			if ((friendlyAI != null && friendlyAI.wasDetected) || (animalAI != null && animalAI.wasDetected))
			{
				counter++;
			}
			i++;
		}
		fight = counter > 0;
	}

	public virtual void CalculateGUIMult()
	{
		// GUI scale relative to the reference width. For example, a 1920-pixel screen with
		// originalRes.x 960 gives 2.
		float guiMult = (float)Screen.width / intro.originalRes.x;
		intro.guiMult = guiMult;
	}

	/// <summary>
	/// Scales the bar's pixel inset by mult and stores the result as originalPixelRect, the
	/// full-bar extent OnGUI fills by progress.
	/// </summary>
	public virtual void ScaleProgress(float mult)
	{
		Rect pixelInset = intro.progressBarGUI.pixelInset;
		pixelInset.x *= mult;
		pixelInset.y *= mult;
		pixelInset.width *= mult;
		pixelInset.height *= mult;
		intro.progressBarGUI.pixelInset = pixelInset;
		intro.originalPixelRect = intro.progressBarGUI.pixelInset;
	}

	[ContextMenu("Update Waypoints")]
	public virtual void UpdateWaypoints()
	{
		RebuildWaypointList();
	}

	/// <summary>
	/// All points are gathered first, because each point's connections are computed against the
	/// complete list.
	/// </summary>
	public virtual void RebuildWaypointList()
	{
		waypoints = new List<AutoWayPoint>();
		AutoWayPoint[] foundWaypoints = (AutoWayPoint[])FindObjectsOfType(typeof(AutoWayPoint));
		int j;
		int i = 0;
		while (i < foundWaypoints.Length)
		{
			waypoints.Add(foundWaypoints[i]);
			i++;
		}
		for (j = 0; j < waypoints.Count; j++)
		{
			RecalculateConnectedWaypoints(waypoints[j]);
		}
	}

	/// <summary>
	/// Links point to every other waypoint in the same group. If either point has useOnlyIfVisible
	/// set, the link also needs a clear linecast against waypointsMask.
	/// </summary>
	public virtual void RecalculateConnectedWaypoints(AutoWayPoint point)
	{
		point.connected = new List<AutoWayPoint>();
		for (int i = 0; i < waypoints.Count; i++)
		{
			if (!(waypoints[i] == null) && !(waypoints[i] == point) && waypoints[i].groupName == point.groupName && ((!point.useOnlyIfVisible && !waypoints[i].useOnlyIfVisible) || !Physics.Linecast(point.transform.position, waypoints[i].transform.position, waypointsMask)))
			{
				point.connected.Add(waypoints[i]);
			}
		}
		point.added = true;
	}

	/// <summary>
	/// Removes entries equal to point from the shared list and clears its added flag.
	/// </summary>
	public virtual void RemoveWaypointFromList(AutoWayPoint point)
	{
		for (int i = 0; i < waypoints.Count; i++)
		{
			if (point == waypoints[i])
			{
				waypoints.RemoveAt(i);
			}
		}
		point.added = false;
	}

	/// <summary>
	/// Returns the nearest waypoint in the named group, or null if none exists within 100000 units.
	/// On equal distances the earlier list entry wins, because only strictly closer points replace
	/// it.
	/// </summary>
	public static AutoWayPoint FindClosest(Vector3 pos, string name)
	{
		AutoWayPoint result = null;
		float closestDistance = 100000f;
		for (int i = 0; i < waypoints.Count; i++)
		{
			if (!(waypoints[i] == null) && name == waypoints[i].groupName)
			{
				float distance = Vector3.Distance(waypoints[i].transform.position, pos);
				if (!(distance >= closestDistance))
				{
					closestDistance = distance;
					result = waypoints[i];
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Plays the clip from a temporary object at position and destroys that object after the clip's
	/// length. The source is returned so callers can adjust it.
	/// </summary>
	public static AudioSource PlayAudioClip(AudioClip clip, float audioMinDistance, float pitch, Vector3 position, float volume)
	{
		GameObject gameObject = new GameObject("One shot audio");
		gameObject.transform.position = position;
		AudioSource audioSource = (AudioSource)gameObject.AddComponent(typeof(AudioSource));
		audioSource.clip = clip;
		audioSource.volume = volume;
		audioSource.minDistance = audioMinDistance;
		audioSource.pitch = pitch;
		audioSource.Play();
		Destroy(gameObject, clip.length);
		return audioSource;
	}
}

/*
 * Runs one configurable effect on a target object when one chosen condition is met. Start and
 * OnEnable set up state that depends on the condition: the cached transforms, the respawner
 * references, the sky day baseline and the repeating CheckRespawn poll. Update, OnTriggerEnter,
 * Detonate, the OnDamage coroutine and CheckRespawn then test their condition and start the Action
 * coroutine, while OnDisable instead sends an "Action" message to the target. Action is gated by
 * the shared used and busy flags, so runs never overlap and a spent trigger stays spent. It plays
 * optional sounds, waits, resolves the target by name if needed, then switches on actionType.
 * Several inspector fields serve more than one purpose depending on the action type.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
[UnityEngine.AddComponentMenu ("Shooter Engine/Misc/Trigger")]
public class Trigger : MonoBehaviour {
    /// <summary>
    /// Selects which condition starts Action; the checks for it are spread over Start, Update,
    /// OnEnable, OnDisable, OnTriggerEnter, Detonate, OnDamage and CheckRespawn.
    /// </summary>
    public TriggerType          triggerType                 = TriggerType.ActionKey;
    
    /// <summary>
    /// Compared with GameStatus.itemsFound for ItemFound and with currQuestIndex for the quest
    /// triggers (&gt;= in Start, == in Update); for PlayAudio, a value of 0 makes the played clip
    /// follow GameStatus.musicVolume every frame.
    /// </summary>
    public int                  foundItemNumber             = 1;
    
    public ActionType           actionType                  = ActionType.PlayAudio;
    
    /// <summary>
    /// Seconds waited between the trigger sound and the action itself; NewLevelTask also passes it
    /// to SetNewTask.
    /// </summary>
    public float                actionDelay;
    
    /// <summary>
    /// If left null and infoText holds a custom string, OnEnable and Action look the object up by
    /// that name. This lookup is skipped for InfoText and BroadcastMessage, where infoText is text
    /// or a method name instead.
    /// </summary>
    public GameObject           actionObject;
    
    /// <summary>
    /// Both clips play on this object's own AudioSource, so neither sounds without one. actionSound
    /// replaces triggerSound after the delay.
    /// </summary>
    public AudioClip            triggerSound;
    public AudioClip            actionSound;
    
    /// <summary>
    /// Maximum distance in world units for the ActionKey line-of-sight test in CanSeeTarget.
    /// </summary>
    public float                actionKeyDistance           = 1.5f;
    
    /// <summary>
    /// Seconds Start waits before running a FromStart trigger; it fires once.
    /// </summary>
    public float                fromStartDelay              = 15;
    
    /// <summary>
    /// Numeric parameter whose meaning depends on actionType: a target volume, a fallback duration
    /// in seconds for AnimatedCamera, a rounded integer for quest, score, count and zone actions,
    /// or a 0..1 time for SetTime.
    /// </summary>
    public float                audioNewVolume;
    
    /// <summary>
    /// Hides the player during AnimatedCamera. For PlayAudio it allows the object named by infoText
    /// to be deactivated while the clip plays. It is also passed as the argument for the door
    /// actions.
    /// </summary>
    public bool                 animCameraHidesPlayer;
    /// <summary>
    /// Shown text, broadcast method name, task text or object name, depending on actionType; the
    /// default value is excluded from the name lookups.
    /// </summary>
    public string               infoText                    = "MISSION FAILED";
    /// <summary>
    /// Marks the trigger used after its first completed Action, and stops the AllSpawnEnemiesKilled
    /// cycle from re-arming.
    /// </summary>
    public bool                 oneTimeUse;
    
    
    /// <summary>
    /// Only set for OnSetActive and ActionKey; OnEnable reads a null value as "Start has not run
    /// yet".
    /// </summary>
    private Transform           t;
    private Transform           target;
    
    private bool                allSpawned;
    private bool                enemiesKilled;
    
    /// <summary>
    /// Edge latch for the polled conditions, so Update starts Action once per rise. Only the
    /// detected, death and pause cases clear it again.
    /// </summary>
    private bool                triggered;
    
    /// <summary>
    /// Once true, Action exits immediately. It is set by oneTimeUse, OnDamage and several one-shot
    /// action types.
    /// </summary>
    private bool                used;
    
    /// <summary>
    /// True for the whole duration of an Action run, including its waits, so overlapping starts
    /// return at once.
    /// </summary>
    private bool                busy;
    
    /// <summary>
    /// Volume captured in Start; AudioChangeVolTrigger toggles between this and audioNewVolume.
    /// </summary>
    private float               currentvolume;
    
    /// <summary>
    /// Holds the highest count of "Damage"-tagged objects seen for OnDamage, and the last observed
    /// sky day for OnNextDayStarted.
    /// </summary>
    private int                 getDamageFrom;
    
    /// <summary>
    /// Seconds left in an AnimatedCamera shot; Update can zero it to skip the rest.
    /// </summary>
    private float               timeout;
    /// <summary>
    /// Earliest Time.time at which a touch may skip the shot.
    /// </summary>
    private float               endTime;

    /// <summary>
    /// Looked up on each SetNewRadarTarget run rather than cached in Start.
    /// </summary>
    private Radar               radar;
    /// <summary>
    /// Respawners read from actionObject, for AllSpawnEnemiesKilled and SetPlayerAsEnemyForRespawn.
    /// </summary>
    private EnemyRespawn        enemyRespawn;
    private EnemyMassRespawn    enemyMassRespawn;


    /// <summary>
    /// Returns IEnumerator so FromStart can wait inside it. OnEnable may also start it for
    /// OnSetActive triggers.
    /// </summary>
    public IEnumerator Start()
    {
        // Captured before any action can change the volume, so the toggle has a fixed reference
        // value.
        if (actionType == ActionType.AudioChangeVolTrigger && actionObject != null && actionObject.GetComponent<AudioSource>() != null)
        {
            currentvolume = actionObject.GetComponent<AudioSource>().volume;
        }

        // ActionKey needs the position for CanSeeTarget. Setting t for OnSetActive lets OnEnable
        // tell whether Start has run.
        if (triggerType == TriggerType.OnSetActive || triggerType == TriggerType.ActionKey)
        {
            t = transform;
        }

        switch (triggerType)
        {
            case TriggerType.ActionKey:
                // The player's transform is the target of the distance and line-of-sight test.
                target = LevelStatus.player.playerTransform;
                break;
            case TriggerType.FromStart:
                yield return new WaitForSeconds(fromStartDelay);
                StartCoroutine(Action());
                break;
            case TriggerType.OnDamage:
                // Polling runs in a separate coroutine, so Start finishes here.
                StartCoroutine(OnDamage());
                break;
            case TriggerType.AllSpawnEnemiesKilled:
                // Only the references are cached here; OnEnable starts the polling.
                if (actionObject != null)
                {
                    enemyRespawn = actionObject.GetComponent<EnemyRespawn>();
                }
                if (actionObject != null)
                {
                    enemyMassRespawn = actionObject.GetComponent<EnemyMassRespawn>();
                }
                break;
            case TriggerType.OnStartQuestNumber:
                // Uses >=, so a level that is already past the quest also fires; for example,
                // foundItemNumber 2 with currQuestIndex 3 fires.
                if (GameStatus.currQuestIndex >= foundItemNumber)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.OnNextDayStarted:
                // Sets the baseline day so that only a later change fires.
                getDamageFrom = LevelStatus.skySystem.day;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Polls the state-based conditions once per frame, and also handles the input that skips an
    /// animated camera.
    /// </summary>
    public void Update()
    {
        // Constant true used in the key comparisons.
        bool x = true;

        switch (triggerType)
        {
            case TriggerType.ActionKey:
                // Either the button or the player's action flag counts as a press, but Action
                // starts only if CanSeeTarget passes.
                if (Input.GetButtonDown("Action") || LevelStatus.player.action)
                {
                    if (CanSeeTarget())
                    {
                        StartCoroutine(Action());
                    }
                }
                break;
            case TriggerType.PlayerHasFirstKey:
                // The key cases have no latch, so Action is started every frame while the flag
                // holds. The used and busy checks then decide whether a run happens: once with
                // oneTimeUse, or again after each run ends without it.
                if (LevelStatus.player.hasFirstKey == x)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.PlayerUsedFirstKey:
                if (LevelStatus.player.firstKeyUsed == x)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.PlayerHasSecondKey:
                if (LevelStatus.player.hasSecondKey == x)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.PlayerUsedSecondKey:
                if (LevelStatus.player.secondKeyUsed == x)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.PlayerHasThirdKey:
                if (LevelStatus.player.hasThirdKey == x)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.PlayerUsedThirdKey:
                if (LevelStatus.player.thirdKeyUsed == x)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.ItemFound:
                // Uses equality, so it fires only while the count is exactly this number. For
                // example, 3 stops firing once a fourth item is found.
                if (GameStatus.itemsFound == foundItemNumber)
                {
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.PlayerDetectedEnemy:
                // Rising edge of detection. The latch clears when detection ends, so each new
                // detection fires again unless used is set.
                if (!triggered && LevelStatus.player.playerSpeech.wasDetected)
                {
                    triggered = true;
                    StartCoroutine(Action());
                }
                else if (!used && triggered && !LevelStatus.player.playerSpeech.wasDetected)
                {
                    triggered = false;
                }
                break;
            case TriggerType.OnQuestActivate:
                // Fires when the current quest index equals foundItemNumber and that quest is
                // Activated. triggered is never cleared for this type, so it fires at most once
                // per component instance.
                if (!triggered && GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated)
                {
                    triggered = true;
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.OnQuestComplete:
                // Additionally requires the quest's number to match completedQuestsCounter and its
                // state to be Done.
                if (!triggered && GameStatus.currQuestIndex == foundItemNumber && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].number == LevelStatus.gameStatus.completedQuestsCounter && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done)
                {
                    triggered = true;
                    StartCoroutine(Action());
                }
                break;
            case TriggerType.OnPlayerDeath:
                if (!triggered && LevelStatus.player.isDead)
                {
                    triggered = true;
                    StartCoroutine(Action());
                }
                else if (!used && triggered && !LevelStatus.player.isDead)
                {
                    triggered = false;
                }
                break;
            case TriggerType.OnGamePaused:
                // A timeScale of 0 counts as paused. WaitForSeconds in Action uses scaled time, so
                // any actionDelay will not elapse until the game resumes.
                if (!triggered && Time.timeScale == 0)
                {
                    triggered = true;
                    StartCoroutine(Action());
                }
                else if (!used && triggered && Time.timeScale != 0)
                {
                    triggered = false;
                }
                break;
            case TriggerType.OnNextDayStarted:
                // Each change of day fires once and becomes the new baseline. A change that
                // arrives while Action is busy is still consumed.
                if (getDamageFrom != LevelStatus.skySystem.day)
                {
                    getDamageFrom = LevelStatus.skySystem.day;
                    StartCoroutine(Action());
                }
                break;
            default:
                break;
        }

        // Return, the Action button, or a touch after endTime ends the AnimatedCamera loop on its
        // next frame.
        if (timeout > 0 && (Input.GetKeyDown(KeyCode.Return) || Input.GetButtonDown("Action") || (Input.touchCount > 0 && Time.time > endTime)))
        {
            timeout = 0;
        }
    }
    
    
    /// <summary>
    /// Fires when any collider carrying a Player component enters; Unity delivers this only for
    /// trigger colliders.
    /// </summary>
    public void OnTriggerEnter (Collider col)
    {
        if (triggerType == TriggerType.OnCollide && !used)
        {
            if (col.GetComponent<Player>() != null)
            {
                StartCoroutine(Action());
            }
        }
    }


    /// <summary>
    /// Runs on every enable, so these set-up steps repeat each time the object is reactivated.
    /// </summary>
    public void OnEnable ()
    {
        // Same name lookup as in Action, done early so the target is ready for OnSetActive and
        // OnDisable.
        if (actionObject == null && actionType != ActionType.InfoText && actionType != ActionType.BroadcastMessage && infoText != string.Empty && infoText != "MISSION FAILED")
        {
            actionObject = GameObject.Find(infoText);
        }

        if (triggerType == TriggerType.OnSetActive)
        {
            // On the first enable Unity calls OnEnable before Start, so t is still null; starting
            // Start here sets it.
            if (t == null)
            {
                StartCoroutine(Start());
            }
            // Fires on every enable, not only the first.
            StartCoroutine(Action());
        }

        if (triggerType == TriggerType.AllSpawnEnemiesKilled)
        {
            // Resetting both flags makes each enable wait for a full spawn-then-cleared cycle. The
            // random first delay spreads many triggers' polls across frames, after which they
            // repeat every second.
            allSpawned = false;
            enemiesKilled = false;
            float firstDelay = UnityEngine.Random.Range(0, 1f);
            InvokeRepeating("CheckRespawn", firstDelay, 1);
        }

        // Resets the day baseline on each enable, so days that passed while disabled do not fire.
        if (triggerType == TriggerType.OnNextDayStarted && LevelStatus.skySystem != null)
        {
            getDamageFrom = LevelStatus.skySystem.day;
        }
    }

    public void OnDisable ()
    {
        // The OnDisable type does not run its own Action; it only messages the target, and the
        // target need not have a receiver.
        if (triggerType == TriggerType.OnDisable && actionObject != null)
        {
            actionObject.SendMessage("Action", SendMessageOptions.DontRequireReceiver);
        }
        
        // Stops CheckRespawn polling so OnEnable can restart it from a clean state.
        CancelInvoke();
    }
    
    /// <summary>
    /// The baseline rises with the number of "Damage"-tagged objects, and the trigger fires the
    /// first time the count drops below the highest value seen. For example, 0, then 4 raises it to
    /// 4; a later 3 fires and ends the loop.
    /// </summary>
    public IEnumerator OnDamage()
    {        
        GameObject[] damageObjects;

        while (true)
        {
            damageObjects = GameObject.FindGameObjectsWithTag("Damage");
            if (getDamageFrom < damageObjects.Length)
            {
                getDamageFrom = damageObjects.Length;
            }
            else if (getDamageFrom > damageObjects.Length)
            {
                StartCoroutine(Action());
                // Set after StartCoroutine: Action runs synchronously up to its first yield, so
                // its used check has already passed, and used then blocks any later run.
                used = true;
                break;
            }
            // Polls at a random 0.2 to 0.5 second interval instead of every frame.
            yield return new WaitForSeconds(Random.Range(0.2f, 0.5f));
        }
    }

    /// <summary>
    /// Entry point for "Detonate" messages, such as those broadcast by a BroadcastMsgDetonate
    /// action; only the OnDetonate type reacts.
    /// </summary>
    public void Detonate()
    {
        if (triggerType == TriggerType.OnDetonate)
        {
            StartCoroutine(Action());
        }
    }

    /// <summary>
    /// Works in two phases: first it waits until the enemies have spawned, then until all of them
    /// are gone. Either respawner meeting the condition is enough for each phase.
    /// </summary>
    public void CheckRespawn()
    {
        if (!allSpawned)
        {
            bool respawn = false;
            // A single respawner counts as spawned when it is not marked wasOutside and its list
            // has entries.
            if (enemyRespawn != null && !enemyRespawn.wasOutside && enemyRespawn.arr.Count > 0)
            {
                respawn = true;
            }
            if (enemyMassRespawn != null && enemyMassRespawn.respawnedEnemies == enemyMassRespawn.numberOfEnemies)
            {
                respawn = true;
            }
            allSpawned = respawn;
        }
        else
        {
            bool killed = false;
            // An empty enemy list on either respawner counts as all killed.
            if (enemyRespawn != null && enemyRespawn.arr.Count == 0)
            {
                killed = true;
            }
            if (enemyMassRespawn != null && enemyMassRespawn.arr.Count == 0)
            {
                killed = true;
            }
            enemiesKilled = killed;
        }

        // Polling stops before Action runs, so it fires once per cycle; ReEnableScript re-arms it
        // unless oneTimeUse is set.
        if (enemiesKilled)
        {
            CancelInvoke("CheckRespawn");
            StartCoroutine(Action());
            if (!oneTimeUse)
            {
                StartCoroutine(ReEnableScript());
            }
        }
    }

    
    /// <summary>
    /// Waits, for each respawner that exists, until it reports wasOutside, then until the current
    /// Action run finishes, and then calls OnEnable to reset the flags and restart polling. A
    /// destroyed respawner also ends its wait.
    /// </summary>
    public IEnumerator ReEnableScript ()
    {
        if (enemyRespawn != null)
        {
            while (enemyRespawn != null && !enemyRespawn.wasOutside)
            {
                yield return null;
            }
        }
        if (enemyMassRespawn != null)
        {
            while (enemyMassRespawn != null && !enemyMassRespawn.wasOutside)
            {
                yield return null;
            }
        }
        while (busy)
        {
            yield return null;
        }
        OnEnable();
    }

    
    public IEnumerator Action ()
    {
        bool x = true;

        // Central gate: a spent trigger or a run already in progress makes every start request a
        // no-op.
        if (used || busy)
        {
            yield break;
        }

        // Set before the first yield, so a second start in the same frame already sees it.
        busy = true;

        // The trigger sound plays immediately. If it is still playing when actionSound starts on
        // the same source, it is replaced.
        if (triggerSound && GetComponent<AudioSource>())
        {
            GetComponent<AudioSource>().clip = triggerSound;
            GetComponent<AudioSource>().Play();
        }

        if (actionDelay > 0)
        {
            // Scaled time, so the delay stretches or stalls with Time.timeScale.
            yield return new WaitForSeconds(actionDelay);
        }

        if (actionSound && GetComponent<AudioSource>())
        {
            GetComponent<AudioSource>().clip = actionSound;
            GetComponent<AudioSource>().Play();
        }

        // Retries the name lookup in case the object did not exist yet when OnEnable ran.
        if (actionObject == null && actionType != ActionType.InfoText && actionType != ActionType.BroadcastMessage && infoText != string.Empty && infoText != "MISSION FAILED")
        {
            actionObject = GameObject.Find(infoText);
        }

        // Loop index for SetPlayerAsEnemyForRespawn.
        int i = 0;

        switch (actionType)
        {
            case ActionType.PlayAudio:
                AudioSource au = null;
                // A source that is already playing is left untouched, so retriggering during
                // playback plays nothing new.
                if (actionObject != null && actionObject.GetComponent<AudioSource>() != null && !actionObject.GetComponent<AudioSource>().isPlaying)
                {
                    au = actionObject.GetComponent<AudioSource>();
                }
                GameObject disabledObject = null;
                // The object named by infoText is hidden only while a clip actually plays, and
                // restored afterwards.
                if (animCameraHidesPlayer && infoText != string.Empty && infoText != "MISSION FAILED")
                {
                    disabledObject = GameObject.Find(infoText);
                }
                if (au != null)
                {
                    au.Play();
                    if (disabledObject != null)
                    {
                        disabledObject.SetActive(false);
                    }
                    // Counts the clip length down in scaled frame time. busy stays true
                    // throughout, so the trigger cannot restart before the clip ends.
                    float auTime = au.clip.length;
                    while (auTime > 0)
                    {
                        if (foundItemNumber == 0)
                        {
                            au.volume = GameStatus.musicVolume;
                        }
                        auTime -= Time.deltaTime;
                        yield return null;
                    }
                    if (disabledObject != null)
                    {
                        disabledObject.SetActive(true);
                    }
                }
                // Check only logs a missing target; the run still completes.
                Check();
                break;
            case ActionType.StopAudio:
                if (actionObject != null && actionObject.GetComponent<AudioSource>() != null && actionObject.GetComponent<AudioSource>().isPlaying)
                {
                    actionObject.GetComponent<AudioSource>().Stop();
                }
                Check();
                break;
            case ActionType.AudioPlayStopTrigger:
                if (actionObject != null && actionObject.GetComponent<AudioSource>() != null)
                {
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Play();
                    }
                    else
                    {
                        actionObject.GetComponent<AudioSource>().Stop();
                    }
                }
                Check();
                break;
            case ActionType.AudioPlayPauseTrigger:
                if (actionObject != null && actionObject.GetComponent<AudioSource>() != null)
                {
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Play();
                    }
                    else
                    {
                        actionObject.GetComponent<AudioSource>().Pause();
                    }
                }
                Check();
                break;
            case ActionType.AudioChangeVolTrigger:
                if (actionObject != null && actionObject.GetComponent<AudioSource>() != null)
                {
                    if (!actionObject.GetComponent<AudioSource>().isPlaying)
                    {
                        actionObject.GetComponent<AudioSource>().Play();
                    }
                    else
                    {
                        // Toggles against the captured volume, compared with exact float equality.
                        // For example, with currentvolume 0.8 and audioNewVolume 0.3 the first
                        // call sets 0.3 and the next sets 0.8.
                        if (actionObject.GetComponent<AudioSource>().volume == currentvolume)
                        {
                            actionObject.GetComponent<AudioSource>().volume = audioNewVolume;
                        }
                        else
                        {
                            actionObject.GetComponent<AudioSource>().volume = currentvolume;
                        }
                    }
                }
                Check();
                break;
            case ActionType.PlayAnimation:
                if (actionObject != null && actionObject.GetComponent<Animation>() != null && !actionObject.GetComponent<Animation>().isPlaying)
                {
                    actionObject.GetComponent<Animation>().Play();
                }
                Check();
                break;
            case ActionType.StopAnimation:
                if (actionObject != null && actionObject.GetComponent<Animation>() != null && actionObject.GetComponent<Animation>().isPlaying)
                {
                    actionObject.GetComponent<Animation>().Stop();
                }
                Check();
                break;
            case ActionType.AnimationPlayStopTrigger:
                if (actionObject != null && actionObject.GetComponent<Animation>() != null)
                {
                    if (!actionObject.GetComponent<Animation>().isPlaying)
                    {
                        actionObject.GetComponent<Animation>().Play();
                    }
                    else
                    {
                        actionObject.GetComponent<Animation>().Stop();
                    }
                }
                Check();
                break;
            case ActionType.SetActive:
                if (actionObject != null)
                {
                    actionObject.SetActive(true);
                }
                Check();
                break;
            case ActionType.SetInactive:
                if (actionObject != null)
                {
                    actionObject.SetActive(false);
                }
                Check();
                break;
            case ActionType.ActiveInactiveTrigger:
                if (actionObject != null)
                {
                    // Flips the object's own active flag, ignoring whether its parents are active.
                    if (actionObject.activeSelf == x)
                    {
                        actionObject.SetActive(false);
                    }
                    else
                    {
                        actionObject.SetActive(true);
                    }
                }
                Check();
                break;
            case ActionType.BroadcastMsgDetonate:
                if (actionObject != null)
                {
                    // Reaches Detonate on Trigger components on the object and its children.
                    actionObject.BroadcastMessage("Detonate", SendMessageOptions.DontRequireReceiver);
                }
                Check();
                break;
            case ActionType.DestroyObject:
                // With no target, this trigger's own GameObject is destroyed; used prevents a
                // repeat either way.
                Check();
                Spawner.Destroy(actionObject != null ? actionObject : gameObject);
                used = true;
                break;
            case ActionType.InfoText:
                // Here infoText is shown as text rather than used as a name.
                LevelStatus.player.InfoText(infoText);
                break;
            case ActionType.GameOver:
                LevelStatus.player.InfoText(infoText);
                StartCoroutine(LevelStatus.pauseMenu.GameOver());
                break;
            case ActionType.PlayIntroMovie:
                LevelStatus.player.levelStateMachine.PlayIntroMovie();
                break;
            case ActionType.PlayIntroCamera:
                StartCoroutine(LevelStatus.player.levelStateMachine.PlayIntroCamera());
                break;
            case ActionType.OpenLevelStatusGate:
                StartCoroutine(LevelStatus.player.levelStateMachine.OpenGate());
                break;
            case ActionType.AnimatedCamera:
                Check();
                if (actionObject != null)
                {
                    if (infoText != string.Empty)
                    {
                        LevelStatus.player.InfoText(infoText);
                    }
                    // The current camera is stored so it can be restored when the shot ends.
                    Transform lastCam = LevelStatus.currCamera;
                    LevelStatus.player.levelStateMachine.ChangeCamera(actionObject.transform);
                    LevelStatus.pauseMenu.HideGUI(true);
                    if (animCameraHidesPlayer)
                    {
                        LevelStatus.player.HidePlayer(true);
                    }
                    // The duration is the length of the target's default Animation clip, or
                    // audioNewVolume seconds if the target has no Animation or no clip. For
                    // example, no Animation with audioNewVolume 5 gives 5 seconds.
                    this.timeout = actionObject.GetComponent<Animation>() ? (actionObject.GetComponent<Animation>().clip ? actionObject.GetComponent<Animation>().clip.length : audioNewVolume) : audioNewVolume;
                    // Touch skipping is only allowed after two seconds; keys and the Action button
                    // can skip at once through Update.
                    endTime = Time.time + 2;
                    while (timeout > 0)
                    {
                        timeout -= Time.deltaTime;
                        yield return null;
                    }
                    // If the player died during the shot, the GUI, player visibility and camera
                    // are left as they are.
                    if (!LevelStatus.player.isDead)
                    {
                        LevelStatus.pauseMenu.HideGUI(false);
                        if (animCameraHidesPlayer)
                        {
                            LevelStatus.player.HidePlayer(false);
                        }
                        LevelStatus.player.levelStateMachine.ChangeCamera(lastCam);
                    }
                }
                break;
            case ActionType.LevelCompleted:
                LevelStatus.player.LevelCompleted();
                used = true;
                break;
            case ActionType.SetNewRadarTarget:
                // Searched on each run; a null actionObject clears the radar target.
                radar = (Radar) FindObjectOfType(typeof(Radar));
                radar.target = actionObject != null ? actionObject.transform : null;
                break;
            case ActionType.ActivateQuest:
                // Runs only when no quest is active. The quest number is audioNewVolume rounded,
                // so 2.4 gives 2. Otherwise used stays false and a later run can try again.
                if (!LevelStatus.gameStatus.IsAnyQuestActive())
                {
                    StartCoroutine(LevelStatus.gameStatus.QuestActivated(Mathf.RoundToInt(audioNewVolume), actionObject));
                    used = true;
                }
                break;
            case ActionType.CompleteQuest:
                // Completes only if the current quest index matches rounded audioNewVolume and its
                // state is Activated or Completed; actionObject is handed over as the quest object
                // to destroy.
                if (GameStatus.currQuestIndex == Mathf.RoundToInt(audioNewVolume))
                {
                    if (LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated
                        ||
                          LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Completed)
                    {
                        if (actionObject != null)
                        {
                            LevelStatus.questToDestroy = actionObject;
                        }
                        LevelStatus.gameStatus.QuestCompleted();
                        used = true;
                    }
                }
                break;
            case ActionType.PlayerHungerOn:
                LevelStatus.player.playerHealth.hungerDamage = true;
                used = true;
                break;
            case ActionType.PlayerHungerOff:
                LevelStatus.player.playerHealth.hungerDamage = false;
                used = true;
                break;
            case ActionType.SetRecruitNumber:
                LevelStatus.player.recruitFriend.recruits = Mathf.RoundToInt(audioNewVolume);
                break;
            case ActionType.SetMaxLevelFriends:
                LevelStatus.maxFriends = Mathf.RoundToInt(audioNewVolume);
                break;
            case ActionType.SetMaxLevelEnemies:
                LevelStatus.maxEnemies = Mathf.RoundToInt(audioNewVolume);
                break;
            case ActionType.BroadcastMessage:
                if (actionObject != null)
                {
                    // infoText names the method broadcast to the target and its children.
                    actionObject.BroadcastMessage(infoText, SendMessageOptions.DontRequireReceiver);
                }
                Check();
                break;
            case ActionType.AddLevelScore:
                if (infoText != string.Empty)
                {
                    LevelStatus.player.InfoText(infoText);
                }
                // The second argument is true only when no text was shown.
                LevelStatus.player.levelStateMachine.LevelScore(Mathf.RoundToInt(audioNewVolume), infoText == string.Empty);
                break;
            case ActionType.QuestCompletedMusic:
                StartCoroutine(LevelStatus.gameStatus.QuestCompletedMusic());
                break;
            case ActionType.NewLevelTask:
                // actionDelay is passed on as SetNewTask's third argument, in addition to the
                // delay already waited above.
                StartCoroutine(LevelStatus.buttonController.SetNewTask(infoText, true, actionDelay));
                break;
            case ActionType.SetDefaultTask:
                // Uses the level task when no quest is active, and the current quest's task
                // otherwise.
                StartCoroutine(LevelStatus.buttonController.SetNewTask(!LevelStatus.gameStatus.IsAnyQuestActive() ? LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].levelTask : LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questTask, false, 0));
                break;
            case ActionType.CavesOn:
                // Turning caves on hides the target, and CavesOff shows it again; the sound effect
                // is refreshed in both cases.
                LevelStatus.skySystem.caves = true;
                LevelStatus.skySystem.soundsScript.SetInHouseEffect();
                if (actionObject != null)
                {
                    actionObject.SetActive(false);
                }
                break;
            case ActionType.CavesOff:
                LevelStatus.skySystem.caves = false;
                LevelStatus.skySystem.soundsScript.SetInHouseEffect();
                if (actionObject != null)
                {
                    actionObject.SetActive(true);
                }
                break;
            case ActionType.InHouseOn:
                // With a target, only a SetOutside(false) message is sent; without one, the
                // in-house sound state is set directly. InHouseOff does both.
                if (actionObject != null)
                {
                    actionObject.SendMessage("SetOutside", false, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    LevelStatus.skySystem.soundsScript.inHouse = true;
                    LevelStatus.skySystem.soundsScript.SetInHouseEffect();
                }
                break;
            case ActionType.InHouseOff:
                LevelStatus.skySystem.soundsScript.inHouse = false;
                LevelStatus.skySystem.soundsScript.SetInHouseEffect();
                if (actionObject != null)
                {
                    actionObject.SendMessage("SetOutside", true, SendMessageOptions.DontRequireReceiver);
                }
                break;
            case ActionType.SetAIZone:
                LevelStatus.aiZone = Mathf.RoundToInt(audioNewVolume);
                break;
            case ActionType.SetPlayerAsEnemyForRespawn:
                // Points each respawner's currEnemy at the player and sends ForceEnemy with the
                // player's transform to every non-null spawned enemy.
                Check();
                if (actionObject != null)
                {
                    enemyRespawn = actionObject.GetComponent<EnemyRespawn>();
                }
                if (actionObject != null)
                {
                    enemyMassRespawn = actionObject.GetComponent<EnemyMassRespawn>();
                }
                if (enemyRespawn != null)
                {
                    enemyRespawn.currEnemy = LevelStatus.player.playerTransform;
                    if (enemyRespawn.arr.Count > 0)
                    {
                        for (i = 0; i < enemyRespawn.arr.Count; i++)
                        {
                            if (enemyRespawn.arr[i] != null)
                            {
                                enemyRespawn.arr[i].BroadcastMessage("ForceEnemy", LevelStatus.player.playerTransform, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                }
                if (enemyMassRespawn != null)
                {
                    enemyMassRespawn.currEnemy = LevelStatus.player.playerTransform;
                    if (enemyMassRespawn.arr.Count > 0)
                    {
                        for (i = 0; i < enemyMassRespawn.arr.Count; i++)
                        {
                            if (enemyMassRespawn.arr[i] != null)
                            {
                                enemyMassRespawn.arr[i].BroadcastMessage("ForceEnemy", LevelStatus.player.playerTransform, SendMessageOptions.DontRequireReceiver);
                            }
                        }
                    }
                }
                break;
            case ActionType.OpenDoors:
                if (actionObject != null)
                {
                    // animCameraHidesPlayer is passed as the message argument.
                    actionObject.SendMessage("OpenDoors", animCameraHidesPlayer, SendMessageOptions.DontRequireReceiver);
                }
                Check();
                break;
            case ActionType.CloseDoors:
                if (actionObject != null)
                {
                    actionObject.SendMessage("CloseDoors", animCameraHidesPlayer, SendMessageOptions.DontRequireReceiver);
                }
                Check();
                break;
            case ActionType.DoorsUseTrigger:
                if (actionObject != null && actionObject.GetComponent<Doors>() != null)
                {
                    actionObject.GetComponent<Doors>().useTrigger = animCameraHidesPlayer;
                }
                Check();
                break;
            case ActionType.RestartRespawn:
                if (actionObject != null)
                {
                    actionObject.SendMessage("RestartRespawn", SendMessageOptions.DontRequireReceiver);
                }
                Check();
                break;
            case ActionType.SetTime:
                // Clamped to 0..1 first, so 1.4 becomes 1.
                LevelStatus.skySystem.SetTime(Mathf.Clamp01(audioNewVolume));
                break;
            default:
                break;
        }

        // busy is cleared only after the whole run, including any audio or camera wait. oneTimeUse
        // then makes every later start a no-op.
        busy = false;

        if (oneTimeUse)
        {
            used = true;
        }
    }
    
    
    /// <summary>
    /// Diagnostic only: logs a red message that links to this object in the console and changes
    /// nothing.
    /// </summary>
    public void Check ()
    {
        if (actionObject == null)
        {
            Debug.Log(gameObject.name + "<color=red> - Action Object not defined</color>", gameObject);
        }
    }

    
    /// <summary>
    /// Relies on t and target, which Start sets only for ActionKey. The distance test runs first,
    /// so the linecast happens only within actionKeyDistance. For example, 1.2 units with a limit
    /// of 1.5 proceeds, and then the first collider hit must be the target itself.
    /// </summary>
    public bool CanSeeTarget()
    {
        bool canSee;
        if (Vector3.Distance(t.position, target.position) > actionKeyDistance)
        {
            canSee = false;
        }
        else
        {
            RaycastHit hit = new RaycastHit();
            canSee = Physics.Linecast(t.position, target.position, out hit) && hit.transform == target;
        }
        return canSee;
    }
}

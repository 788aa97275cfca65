/*
 * Runs a level's closing sequence. A Player entering the trigger starts Final1, which plays the
 * final music, slows time, points the camera and walks the player to movementPos. DoFade fades the
 * screen out, calls Final2 while it is fully covered, then fades back in; Final2 hides and
 * teleports the player to endlessPos, restores time and switches to the after-fade camera. Update
 * calls CompleteQuest once the music is levelCompleteTime seconds from its end. DoFade, SetTime,
 * Action, LoadLevel and InfoText are not called from within this class.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[AddComponentMenu("Shooter Engine/ScenarioScripts/Final Scene Script")]

public class FinalSceneScript : MonoBehaviour
{
    public float finalTime = 0.4f;
    public float timeMult = 0.5f;
    public float smoothTime = 1.5f;
    public AudioClip finalMusic;
    public string finalText = "The artifact was destroyed, and invasion will never happen.";
    public float finalTextDelay = 3.0f;
    public int weaponIndex = 3;
    public Transform movementPos;
    public Transform endlessPos;
    public bool endlessCaves;
    public bool endlessInHouse;
    public int endlessAiZone = 1;
    public string endlessAddLevel = "Island_2";
    public GameObject playerCameraFrame;
    public Texture2D fadeTexture;
    public Color fadeColor = Color.white;
    public float fadeTime = 1f;
    public float fullyFadedTime = 2f;
    public AudioSource shootoutSound;
    public GameObject introObjs;
    public GameObject afterfadeObjs;
    public Transform detachObjs;
    public string afterfadeLevel = "Island_2";
    public Transform afterfadeCamera;
    public string cameraLoadsLevel = "Island_1";
    /// <summary>
    /// Set only once the final music starts playing and cleared in CompleteQuest. It both blocks
    /// re-triggering and gates the end-of-music check in Update.
    /// </summary>
    private bool busy;
    /// <summary>
    /// Used only until Final1 copies the value from the level state machine.
    /// </summary>
    private float levelCompleteTime = 4f;
    private AudioSource au;

    public virtual void Awake()
    {
        au = GetComponent<AudioSource>();
        if (shootoutSound != null) {
            shootoutSound.playOnAwake = false;
            shootoutSound.loop = false;
        }
        // afterfadeCamera is read without a null check, so it must be assigned. It stays inactive
        // until Final2 hands it to ChangeCamera.
        afterfadeCamera.gameObject.SetActive(false);
        if (playerCameraFrame != null) {
            playerCameraFrame.SetActive(false);
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        // Only colliders carrying a Player component start the sequence.
        if (col.GetComponent<Player>() == null) {
            return;
        }
        if (!busy) {
            Final1();
        }
    }

    public virtual void Update()
    {
        // au.clip is only read once busy is true, which Final1 sets only after assigning
        // finalMusic. Example: a 120 s clip with levelCompleteTime 4 completes the quest when
        // playback reaches 116 s.
        if (busy && au.time >= au.clip.length - levelCompleteTime) {
            CompleteQuest();
        }
    }

    public virtual void Final1()
    {
        levelCompleteTime = LevelStatus.player.levelStateMachine.levelCompleteTime;
        if ((au != null) && (finalMusic != null)) {
            au.loop = false;
            au.clip = finalMusic;
            au.Play();
            busy = true;
        }
        LevelStatus.player.timeScaler.timeMultiplier = timeMult;
        LevelStatus.player.timeScaler.smoothTime = smoothTime;
        // With a camera frame present, intro mode is entered and the GUI hidden. The player's look
        // angles are then pointed from this trigger toward movementPos.
        if (playerCameraFrame != null) {
            LevelStatus.introIsPlaying = true;
            LevelStatus.pauseMenu.HideGUI(true);
            playerCameraFrame.SetActive(true);
            Vector3 dir = movementPos.position - transform.position;
            // Flattening y keeps the look rotation level, so its x euler angle, written to inputY,
            // is zero pitch.
            dir.y = 0;
            Quaternion desuredDir = Quaternion.LookRotation(dir);
            LevelStatus.player.tpsAnim.desuredX = desuredDir.eulerAngles.y;
            LevelStatus.player.tpsAnim.inputX = desuredDir.eulerAngles.y;
            LevelStatus.player.tpsAnim.inputY = desuredDir.eulerAngles.x;
        }
        // The weapon is set directly and also broadcast, so listeners in the player hierarchy
        // reselect weaponIndex.
        LevelStatus.player.currentWeapon = LevelStatus.player.FindPrimary(weaponIndex);
        LevelStatus.player.BroadcastMessage("SelectCurrentWeapon", weaponIndex);
        LevelStatus.player.tpsCam.startThirdPerson = false;
        LevelStatus.player.tpsCam.switchViews = false;
        TPSCamera.downSight = false;
        LevelStatus.player.tpsAnim.aim = false;
        // The walk runs as a coroutine on this component, so it stops if this object is
        // deactivated.
        StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(movementPos.position, 1.0f));
        LevelStatus.skySystem.SetTime(finalTime);
    }

    public virtual void Final2()
    {
        LevelStatus.player.HidePlayer(true);
        // Moves the player's root and copies only endlessPos's yaw, keeping the root's existing
        // pitch and roll.
        LevelStatus.player.playerTransform.root.position = endlessPos.position;
        float yRot = endlessPos.rotation.eulerAngles.y;
        Quaternion rot = LevelStatus.player.playerTransform.root.rotation;
        Vector3 eulers = rot.eulerAngles;
        eulers.y = yRot;
        rot.eulerAngles = eulers;
        LevelStatus.player.playerTransform.root.rotation = rot;
        if (playerCameraFrame != null) {
            playerCameraFrame.SetActive(false);
        }
        // Undoes the slow motion set in Final1.
        LevelStatus.player.timeScaler.timeMultiplier = 1.0f;
        LevelStatus.player.timeScaler.smoothTime = 0.5f;
        SetTime();
        StartCoroutine(LevelStatus.player.levelStateMachine.LoadAdditionalLevel(afterfadeLevel));
        afterfadeObjs.SetActive(true);
        LevelStatus.player.levelStateMachine.ChangeCamera(afterfadeCamera);
        LevelStatus.pauseMenu.HideGUI(true);
    }

    public virtual IEnumerator DoFade()
    {
        // Without a camera frame, Final1 did not enter intro mode, so it is entered here and the
        // radar is hidden.
        if (playerCameraFrame == null) {
            LevelStatus.radar.gameObject.SetActive(false);
            LevelStatus.introIsPlaying = true;
        }
        // A missing texture is replaced by a 1x1 texture filled with fadeColor.
        if (fadeTexture == null) {
            fadeTexture = new Texture2D(1, 1);
            fadeTexture.SetPixel(0, 0, fadeColor);
            fadeTexture.Apply();
        }
        GameObject fade = new GameObject("Fade");
        GUITexture gui = fade.AddComponent<GUITexture>();
        // GUITexture positions are in viewport units, so 0.5, 0.5 centres it, and the large z
        // draws it over other GUI elements.
        fade.transform.position = new Vector3(0.5f, 0.5f, 1000);
        gui.texture = fadeTexture;
        float a = 0;
        Color col = gui.color;
        col.a = a;
        gui.color = col;
        float time = 0;
        while (time < fadeTime) {
            time += Time.deltaTime;
            // Alpha rises linearly from 0 to 1 over fadeTime; for example, fadeTime 1 with 0.25 s
            // elapsed gives 0.25.
            a = Mathf.InverseLerp(0, fadeTime, time);
            col = gui.color;
            col.a = a;
            gui.color = col;
            yield return null;
        }
        // Also gives full opacity when fadeTime is 0 and the loop never runs.
        a = 1;
        col = gui.color;
        col.a = a;
        gui.color = col;
        yield return null;
        // Intro objects are switched off only while the screen is fully covered.
        introObjs.SetActive(false);
        if (shootoutSound != null) {
            shootoutSound.Play();
        }
        time = 0;
        while (time < fullyFadedTime) {
            time += Time.deltaTime;
            yield return null;
        }
        // The teleport and camera switch happen after fullyFadedTime seconds of full cover, so
        // they are never visible.
        Final2();
        time = 0;
        while (time < fadeTime) {
            time += Time.deltaTime;
            // Swapped bounds make alpha fall from 1 to 0 over fadeTime.
            a = Mathf.InverseLerp(fadeTime, 0, time);
            col = gui.color;
            col.a = a;
            gui.color = col;
            yield return null;
        }
        a = 0;
        col = gui.color;
        col.a = a;
        gui.color = col;
        yield return null;
        Destroy(fade);
        Destroy(fadeTexture);
    }

    /// <summary>
    /// Re-applies the final sky time and puts the sky and sounds back into outdoor mode, the
    /// reverse of Action.
    /// </summary>
    public virtual void SetTime()
    {
        LevelStatus.skySystem.SetTime(finalTime);
        LevelStatus.skySystem.caves = false;
        LevelStatus.skySystem.soundsScript.inHouse = false;
        LevelStatus.skySystem.soundsScript.SetInHouseEffect();
    }

    /// <summary>
    /// Puts the sky into cave mode and the sounds into the in-house effect.
    /// </summary>
    public virtual void Action()
    {
        LevelStatus.skySystem.caves = true;
        LevelStatus.skySystem.soundsScript.inHouse = true;
        LevelStatus.skySystem.soundsScript.SetInHouseEffect();
    }

    public virtual void LoadLevel()
    {
        StartCoroutine(LevelStatus.player.levelStateMachine.LoadAdditionalLevel(cameraLoadsLevel));
    }

    public virtual IEnumerator InfoText()
    {
        yield return new WaitForSeconds(finalTextDelay);
        LevelStatus.player.InfoText(finalText);
    }

    public virtual void CompleteQuest()
    {
        // Clearing busy first stops Update from calling this again on the next frame.
        busy = false;
        // Unparents this object, detachObjs and the camera rig two levels above afterfadeCamera;
        // all three must exist.
        transform.parent = null;
        detachObjs.parent = null;
        afterfadeCamera.parent.parent = null;
        // The endless-mode settings are written into the global level and game state before
        // QuestCompleted runs.
        LevelStatus.aiZone = endlessAiZone;
        LevelStatus.skySystem.caves = endlessCaves;
        LevelStatus.skySystem.soundsScript.inHouse = endlessInHouse;
        GameStatus.addLevel = endlessAddLevel;
        LevelStatus.introIsPlaying = false;
        LevelStatus.gameStatus.QuestCompleted();
    }

}

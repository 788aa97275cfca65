/*
 * This places a bed the player can sleep in. A repeating CheckLOD shows the bed only near the
 * camera, outside the sky-time window and while no sleep is running. The player starts sleeping by
 * entering the trigger, by pressing Action with a clear ray to the bed, or by touching it. During
 * a fight these paths only show enemyText. Otherwise they open a dialog or run Sleep. Sleep moves
 * and hides the player and fades out and in; while the screen is covered, sky time is reset and
 * respawns restart. It then restores health and the busy flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// This script place a bed to respawn in. Interact with the bed to hide the player in it to respawn all monster and restore health

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Go Sleep")]
public class GoSleep : MonoBehaviour
{
    /// <summary>
    /// Without a touchObject, OnEnable schedules no CheckLOD and Update returns at once.
    /// </summary>
    public GameObject touchObject;
    public Material saveMaterial;
    public Material noSaveMaterial;
    /// <summary>
    /// Seconds between CheckLOD calls. The first call is delayed by a random part of this, so
    /// several beds don't all check on the same frame.
    /// </summary>
    public float updateInterval = 1f;
    public float activeDistance = 10f;
    public float touchDistance = 5f;
    public float playerHideDistance = 1.5f;
    public AudioClip playerHideSound = null;
    public AudioClip playerUnhideSound = null;
    /// <summary>
    /// Sleeping is allowed when sky time is above minSleepTime or below maxSleepTime; DoFade sets
    /// the time to maxSleepTime. With the defaults, that is after 0.75 or before 0.333.
    /// </summary>
    public float minSleepTime = 0.75f;
    public float maxSleepTime = 0.333f;
    /// <summary>
    /// When useDialog is false, only element 0 is shown, so a fight needs at least one entry.
    /// </summary>
    public string[] enemyText = null;
    public string[] dialogText = null;
    public bool useDialog = false;
    public Texture2D fadeTexture = null;
    public Color fadeColor = Color.black;
    public GameObject respawnsToRestart = null;
    private Renderer render;
    /// <summary>
    /// True from Sleep's first step to its end; it blocks another Sleep and hides touchObject in
    /// CheckLOD.
    /// </summary>
    private bool busy;

    public virtual void OnEnable()
    {

        if (touchObject != null)
        {
            render = touchObject.GetComponent<Renderer>();
            touchObject.SetActive(false);
            float beginDelay = UnityEngine.Random.Range(0f, updateInterval);
            InvokeRepeating("CheckLOD", beginDelay, updateInterval);
        }
    }


    public virtual void OnDisable()
    {
        // Stops the repeating CheckLOD so the next OnEnable starts one fresh schedule.
        CancelInvoke();
    }

    // Player touch interaction
    public virtual void OnTriggerEnter(Collider col)
    {
        if (col.GetComponent<Player>() == null) { return; }

        if (busy) { return; }
        // Returns when time lies between maxSleepTime and minSleepTime, e.g. 0.5 with the
        // defaults; 0.8 passes.
        if ((LevelStatus.skySystem.time < minSleepTime) && (LevelStatus.skySystem.time > maxSleepTime)) { return; }

        if (LevelStatus.fight)
        {
            if (useDialog)
            {
                // Unlike the non-fight dialog, this passes null instead of this GameObject.
                LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
            }
            else
            {
                LevelStatus.player.InfoText(enemyText[0]);
            }
        }
        else
        {
            if (useDialog)
            {
                LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
            }
            else
            {
                StartCoroutine(Sleep());
            }
        }
    }


    // Action mouse button pressed
    public virtual void Update()
    {
        // An inactive touchObject (far away, busy, or wrong hours) disables button and touch
        // interaction.
        if ((touchObject == null) || !touchObject.activeSelf) { return; }

        Ray ray = new Ray();
        RaycastHit hit = new RaycastHit();

        // Any touch on screen switches to the touch path only; the Action button is checked only
        // with no touches.
        if (Input.touchCount == 0)
        {
            // Input Button pressed
            if (Input.GetButtonDown("Action") || LevelStatus.player.action)
            {
                // The ray goes from player to bed, and the hit must be the bed itself, so any
                // collider in between, or a distance over touchDistance, blocks it.
                ray = new Ray(LevelStatus.player.playerTransform.position, touchObject.transform.position - LevelStatus.player.playerTransform.position);

                if (Physics.Raycast(ray, out hit, touchDistance))
                {
                    if (hit.transform == touchObject.transform)
                    {
                        if (LevelStatus.fight)
                        {
                            if (useDialog)
                            {
                                LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
                            }
                            else
                            {
                                LevelStatus.player.InfoText(enemyText[0]);
                            }
                        }
                        else
                        {
                            if (useDialog)
                            {
                                LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
                            }
                            else
                            {
                                StartCoroutine(Sleep());
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // Touch platform detection
            for (int i = 0; i < Input.touchCount; i++)
            {

                Touch touch = Input.GetTouch(i);

                if (touch.phase == TouchPhase.Began)
                {
                    // The ray runs from the main camera through the touch point; the hit counts
                    // only if it is touchObject's own collider.
                    ray = Camera.main.ScreenPointToRay(Input.GetTouch(i).position);
                    // Check if touch hits the object
                    if (Physics.Raycast(ray, out hit, touchDistance))
                    {
                        if (hit.collider == touchObject.GetComponent<Collider>())
                        {
                            if (LevelStatus.fight)
                            {
                                if (useDialog)
                                {
                                    LevelStatus.pauseMenu.Dialog("Go Sleep!", enemyText, "Sleep", null);
                                }
                                else
                                {
                                    LevelStatus.player.InfoText(enemyText[0]);
                                }


                                // Only the fight branch stops the loop. A second touch in the same
                                // frame can reach Sleep again, but busy makes that call exit.
                                break;
                            }
                            else
                            {
                                if (useDialog)
                                {
                                    LevelStatus.pauseMenu.Dialog("Go Sleep!", dialogText, "Sleep", gameObject);
                                }
                                else
                                {
                                    StartCoroutine(Sleep());
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    public virtual void CheckLOD()
    {
        // Distance is measured to the current camera, not to the player.
        float disToCam = Vector3.Distance(touchObject.transform.position, LevelStatus.currCamera.position);
        touchObject.SetActive(!busy && (disToCam < activeDistance) && ((LevelStatus.skySystem.time > minSleepTime) || (LevelStatus.skySystem.time < maxSleepTime)));
        // Sets bed material according to quest status (save available or not)
        render.material = LevelStatus.gameStatus.IsAnyQuestActive() && !LevelStatus.gameStatus.endless ? noSaveMaterial : saveMaterial;
    }

    public virtual IEnumerator Sleep()
    {
        if (busy) { yield break; }
        // Set before the first yield, so a second Sleep started in the same frame exits at the
        // check above.
        busy = true;
        // Records whether third person was already on, so the step at the end switches it back
        // only if Sleep turned it on.
        bool wasTPSview = false;

        if (!LevelStatus.player.tpsCam.startThirdPerson)
        {
            LevelStatus.player.tpsCam.startThirdPerson = true;
        }
        else
        {
            wasTPSview = true;
        }

        TPSCamera.downSight = false;
        LevelStatus.player.tpsAnim.aim = false;
        // The rest of the sequence waits until the MovePlayer coroutine has finished.
        yield return StartCoroutine(LevelStatus.player.tpsAnim.MovePlayer(transform.position, playerHideDistance));

        if (GetComponent<AudioSource>() && (playerHideSound != null))
        {
            GetComponent<AudioSource>().clip = playerHideSound;
            GetComponent<AudioSource>().Play();
        }

        LevelStatus.player.HidePlayer(true);
        LevelStatus.player.tpsCam.gameObject.SetActive(true);
        LevelStatus.player.tpsCam.thdTarget.gameObject.SetActive(true);
        LevelStatus.player.tpsCam.ragdollCamera = true;
        LevelStatus.player.tpsCam.switchViews = false;
        // Sequence: 2 s hidden, then DoFade covers the screen, resets time and respawns, and
        // uncovers it; the new time is shown, then 2 s more.
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(DoFade());
        LevelStatus.player.InfoText(LevelStatus.skySystem.GetTime(-1f, false));
        yield return new WaitForSeconds(2f);
        // Only the yaw is replaced by the bed's; the player's pitch and roll are kept.
        float bedYaw = transform.rotation.eulerAngles.y;
        Quaternion rotation = LevelStatus.player.transform.rotation;
        Vector3 playerAngles = rotation.eulerAngles;
        playerAngles.y = bedYaw;
        rotation.eulerAngles = playerAngles;
        LevelStatus.player.transform.rotation = rotation;
        LevelStatus.player.tpsCam.ragdollCamera = false;
        LevelStatus.player.tpsCam.switchViews = true;

        if (GetComponent<AudioSource>() && (playerUnhideSound != null))
        {
            GetComponent<AudioSource>().clip = playerUnhideSound;
            GetComponent<AudioSource>().Play();
        }

        LevelStatus.player.HidePlayer(false);
        LevelStatus.player.playerHealth.hitPoints = LevelStatus.player.playerHealth.maximumHitPoints;
        LevelStatus.player.BroadcastMessage("TurnOff", SendMessageOptions.DontRequireReceiver);
        // SetCurrKeys gets false in endless mode and true otherwise.
        if (!LevelStatus.gameStatus.IsAnyQuestActive() || LevelStatus.gameStatus.endless) { LevelStatus.gameStatus.SetCurrKeys(!LevelStatus.gameStatus.endless); }

        if (!wasTPSview)
        {
            // Waits 1 s before leaving third person, so the view switch follows the unhide.
            yield return new WaitForSeconds(1f);
            LevelStatus.player.tpsCam.startThirdPerson = false;
        }

        busy = false;
    }

    // Fade effect when sleeping
    public virtual IEnumerator DoFade()
    {

        // fadeTexture is destroyed at the end of each fade. The next fade then finds it null and
        // builds a new 1×1 texture from fadeColor.
        if (fadeTexture == null)
        {
            fadeTexture = new Texture2D(1, 1);
            fadeTexture.SetPixel(0, 0, fadeColor);
            fadeTexture.Apply();
        }

        GameObject fade = new GameObject("Fade");
        GUITexture gui = fade.AddComponent<GUITexture>();
        // The GUITexture sits at the viewport centre; its high z draws it over other GUI elements.
        fade.transform.position = new Vector3(0.5f, 0.5f, 1000f);
        gui.texture = fadeTexture;
        // Raised for the whole fade and lowered once alpha is back to 0.
        GameStatus.fade = true;
        Color color = gui.color;
        color.a = 0;
        gui.color = color;
        float time = 0f;

        // Fade in
        while (time < LevelStatus.gameStatus.mainMenu.fadeTime)
        {
            time += Time.deltaTime;
            // With fadeTime 1 and time 0.25, alpha is 0.25.
            float alpha = Mathf.InverseLerp(0f, LevelStatus.gameStatus.mainMenu.fadeTime, time);
            color = gui.color;
            color.a = alpha;
            gui.color = color;
            yield return null;
        }

        // Forces full opacity even when fadeTime is zero or less and the loop never runs.
        color = gui.color;
        color.a = 1f;
        gui.color = color;
        yield return null;

        // These run while the screen is fully covered, so the time jump and enemy resets are
        // hidden.
        LevelStatus.player.timeScaler.timeMultiplier = 1f;
        Time.timeScale = 1f;
        LevelStatus.skySystem.SetTime(maxSleepTime);
        // Reset enemies
        if (respawnsToRestart != null)
        {
            respawnsToRestart.BroadcastMessage("RestartRespawn", SendMessageOptions.DontRequireReceiver);
        }

        time = 0f;

        // Fade out
        while (time < LevelStatus.gameStatus.mainMenu.fadeTime)
        {
            time += Time.deltaTime;
            // Reversed range: with fadeTime 1 and time 0.25, alpha is 0.75.
            float alpha = Mathf.InverseLerp(LevelStatus.gameStatus.mainMenu.fadeTime, 0f, time);
            color = gui.color;
            color.a = alpha;
            gui.color = color;
            yield return null;
        }

        color = gui.color;
        color.a = 0f;
        gui.color = color;
        GameStatus.fade = false;

        yield return null;

        // Destroyed one frame after alpha reaches 0.
        Destroy(fade);
        Destroy(fadeTexture);
    }

}

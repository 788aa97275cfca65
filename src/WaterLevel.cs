/*
 * Raises and lowers a water surface for one quest. When the current quest index equals questIndex
 * and that quest is Activated, LateUpdate swaps the still surface for a moving one set at
 * startWaterLevel and smooth-damps it toward maxWaterLevel. Once the current quest is Done, it
 * damps back to the still surface's height recorded in Start, then restores the still surface.
 * Every frame, the underwater surface and LevelStatus.underwaterScript.waterLevel follow the
 * moving height. Check sets the level directly if the quest is already Done when the level loads.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Water Level")]
public class WaterLevel : MonoBehaviour {

    public int questIndex = 12;

    public Transform waterSurfNormal;
    public Transform waterSurfToMove;
    public Transform underwaterSurf;
    public float maxWaterLevel = 20.0f;
    public float speedWaterLevel = 6.0f;
    public float startWaterLevel;
    public float speedTime = 30.0f;
    public float upTime = 320.0f;
    public float downTime = 30.0f;

    bool triggered;
    bool reached;
    /// <summary>
    /// Height of waterSurfNormal at Start, and the level the water returns to.
    /// </summary>
    float currWaterLevel;
    float waterVelocity;

    public virtual void Start()
    {
        currWaterLevel = waterSurfNormal.position.y;
        StartCoroutine(Check());
    }

    public virtual void LateUpdate()
    {
        if (!triggered && GameStatus.currQuestIndex == questIndex
            && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Activated)
        {
            triggered = true;
            Action(true);
        }
        if (triggered)
        {
            // The smooth time sets the speed. With the defaults, the surface rises with smooth
            // time 320 below height 6 and with 30 from 6 upward; the fall uses downTime.
            float waterHeight = Mathf.SmoothDamp(waterSurfToMove.position.y, reached ? currWaterLevel : maxWaterLevel, ref waterVelocity, reached ? downTime : (waterSurfToMove.position.y >= speedWaterLevel ? speedTime : upTime));
            waterSurfToMove.position = new Vector3(waterSurfToMove.position.x, waterHeight, waterSurfToMove.position.z);
            underwaterSurf.position = waterSurfToMove.position;
            LevelStatus.underwaterScript.waterLevel = waterHeight;
            // Reads the state of the current quest. Zeroing the velocity makes the fall start from
            // rest instead of keeping the rise speed.
            if (!reached && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done)
            {
                waterVelocity = 0;
                reached = true;
            }
            else if (reached && !(Mathf.Abs(waterSurfToMove.position.y - currWaterLevel) >= 0.01f))
            {
                Action(false);
                reached = false;
                triggered = false;
            }
        }
    }

    public virtual void Action(bool prepare)
    {
        waterSurfNormal.gameObject.SetActive(!prepare);
        waterSurfToMove.gameObject.SetActive(prepare);
        // Preparing puts the moving surface at startWaterLevel; ending puts it at the still
        // surface's height. The underwater surface then copies the moving surface's y.
        float surfaceY = !prepare ? waterSurfNormal.position.y : startWaterLevel;
        Vector3 surfacePosition = waterSurfToMove.position;
        surfacePosition.y = surfaceY;
        waterSurfToMove.position = surfacePosition;
        surfaceY = waterSurfToMove.position.y;
        surfacePosition = underwaterSurf.position;
        surfacePosition.y = surfaceY;
        underwaterSurf.position = surfacePosition;
    }

    public virtual System.Collections.IEnumerator Check()
    {
        // Yielding a non-null value waits one frame before the quest state is read.
        yield return Time.timeSinceLevelLoad > 0;
        //check whether the quest has been done
        if (GameStatus.currQuestIndex == questIndex && LevelStatus.gameStatus.levels[GameStatus.currLevelIndex].quests[GameStatus.currQuestIndex].questState == QuestState.Done)
        {
            //if so, place into the current level, without any smooth, etc.
            LevelStatus.underwaterScript.waterLevel = currWaterLevel;
        }
    }
}

/*
 * Forwards LoadLevel, InfoText and CompleteQuest to finalSceneScript. InfoText's coroutine runs on
 * this component, so disabling this object stops it.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/ScenarioScripts/Final Scene Camera")]
public class FinalSceneCamera : MonoBehaviour
{
    public FinalSceneScript finalSceneScript;

    public virtual void LoadLevel()
    {
        finalSceneScript.LoadLevel();
    }

    public virtual void InfoText()
    {
        StartCoroutine(finalSceneScript.InfoText());
    }

    public virtual void CompleteQuest()
    {
        // Detaches this transform's parent from its own parent before completing the quest, so a
        // parent is required.
        transform.parent.parent = null;
        finalSceneScript.CompleteQuest();
    }
}

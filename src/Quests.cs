/*
 * Serializable quest entry: level names, done, mandatory and activateNext flags, texts, thumbnail
 * and task delay in seconds, plus state and number hidden from the inspector.
 */
using UnityEngine;
using System;

[Serializable]
public class Quests
{
    public string level ;
    public string additionalLevel = string.Empty ;
    public bool questDone ;
    public bool isMandatory ;
    public bool activateNext ;
    public string questDescription ;
    public string questTask = string.Empty ;
    public Texture questThumbnail ;
    public float showTaskDelay = 6.0f ;
    [HideInInspector]
    public QuestState questState = QuestState.NotActivated ;
    [HideInInspector]
    public int number ;
}

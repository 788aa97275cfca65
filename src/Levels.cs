/*
 * Serializable settings for one level: level names, a done flag, descriptive texts and images, its
 * quests, and an option to run the first quest on start.
 */
using UnityEngine;
using System;

[Serializable]
public class Levels
{
    public string level = "Level01" ;
    public string additionalLevel = string.Empty ;
    public bool levelDone ;
    public string levelDescription = "Tiberius Station" ;
    public string levelTask = string.Empty ;
    public Texture levelThumbnail ;
    public Texture2D loadFadeTexture ;
    public Quests[] quests ;
    public bool runFirstQuestOnStart ;
}

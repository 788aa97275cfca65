/*
 * Serializable per-quest intro settings: the intro type, whether it plays at quest start, the
 * movie path, camera, duration, player hiding and an extra level.
 */
using UnityEngine;

[System.Serializable]
public class QuestIntro
{
	public IntroType introType = IntroType.NoIntro;
	public bool introOnQuestStart = true;
	public string iPhoneMoviePath = "Intro.mp4";
	public Transform introCamera;
	public float introTime;
	public bool hidePlayer;
	public string additionalLevel = "";
}

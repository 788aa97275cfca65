/*
 * Fades the screen to an image or a flat colour, loads a scene behind it, then fades back out. A
 * static FadeAndLoadLevel call builds a full-screen fade object, stores the target scene, fade
 * length and texture ownership in static fields, and hands control to the DoFade coroutine. DoFade
 * takes its GUI settings from a GameStatus or LevelStatus in the scene and may wait for an advert.
 * It then loads the scene, showing percentages and a progress bar while an asynchronous load runs,
 * and may load a saved or configured additional scene additively. Last, it fades out and destroys
 * the fade object.
 */
using UnityEngine;
using System.Collections;
using Boo.Lang.Runtime;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Level Load Fade")]
public class LevelLoadFade : MonoBehaviour
{
	
	/// <summary>
	/// Static, so each FadeAndLoadLevel call overwrites what DoFade and FadeInOut read.
	/// </summary>
	public static string loadFadeLevel;
	public static float loadFadeLength;
	/// <summary>
	/// True only when the fade texture was created here, so DoFade destroys it at the end.
	/// </summary>
	public static bool loadFadeTexture;
	private GameStatus gameStatus;
	private LevelStatus levelStatus;
	private GUITexture progressBarGUI;
	private Rect originalPixelRect;		//The initial pixelInset rect of the progress bar texture.
	private float time;									//The time variable used to make the texture fade.
	private int percents;								//The percents showed on the screen while loading.
	private float guiMult;								//The GUI scale multiplier.
	private GUISkin guiSkin;
	private Color guiColor;
	private string loadText;
	private string loadingTextGuiStyle;
	
	public LevelLoadFade()
	{
		// A negative value keeps OnGUI from drawing the loading label until loading starts.
		percents = -1;
		guiMult = 1;
		loadText = " ";
	}
	
	public static void FadeAndLoadLevel(string level, Texture2D fadeTexture, float fadeLength)
	{
		// Without a texture, this falls back to a plain black fade.
		if (fadeTexture == null)
		{
			FadeAndLoadLevel(level, Color.black, fadeLength);
			return;
		}
		GameObject fade = new GameObject("Fade");
		// Viewport centre (0.5, 0.5); the large z places this GUITexture above others. A zero
		// scale makes the size come only from pixelInset.
		fade.transform.position = new Vector3(0.5f, 0.5f, 1000);
		fade.transform.localScale = new Vector3(0, 0, 1);
		fade.AddComponent<LevelLoadFade>();
		GUITexture guiTexture = fade.AddComponent<GUITexture>();
		guiTexture.texture = fadeTexture;
		Rect inset = guiTexture.pixelInset;
		inset.width = fadeTexture.width;
		guiTexture.pixelInset = inset;
		inset = guiTexture.pixelInset;
		inset.height = fadeTexture.height;
		guiTexture.pixelInset = inset;
		float ratio = guiTexture.pixelInset.width / guiTexture.pixelInset.height;
		float screenRatio = (float)Screen.width / Screen.height;
		// Scales the texture to cover the screen while keeping its aspect. On a 1920x1080 screen
		// (ratio 1.78), a 1024x512 texture (ratio 2) takes the second branch: 2160x1080 at x
		// -1080, so the sides overflow the screen.
		guiTexture.pixelInset = (screenRatio >= ratio) ? new Rect(-Screen.width * 0.5f, -Screen.height * 0.5f, Screen.width, Screen.width / ratio) : new Rect(-Screen.height * ratio * 0.5f, -Screen.height * 0.5f, Screen.height * ratio, Screen.height);
		loadFadeLevel = level;
		loadFadeLength = fadeLength;
		loadFadeTexture = false;
		fade.GetComponent<LevelLoadFade>().SendMessage("DoFade");
	}
	
	/// <summary>
	/// A 1x1 texture with the default scale of 1 and an empty inset stretches the colour over the
	/// whole screen.
	/// </summary>
	public static void FadeAndLoadLevel(string level, Color color, float fadeLength)
	{		
		Texture2D fadeTexture = new Texture2D(1, 1);
		fadeTexture.SetPixel(0, 0, color);
		fadeTexture.Apply();
		GameObject fade = new GameObject("Fade");
		fade.AddComponent<LevelLoadFade>();
		fade.AddComponent<GUITexture>();
		fade.transform.position = new Vector3(0.5f, 0.5f, 1000);
		fade.GetComponent<GUITexture>().texture = fadeTexture;
		loadFadeLevel = level;
		loadFadeLength = fadeLength;
		loadFadeTexture = true;
		DontDestroyOnLoad(fadeTexture);
		fade.GetComponent<LevelLoadFade>().SendMessage("DoFade");
	}
	
	public virtual IEnumerator DoFade()
	{
		// Keeps the fade object alive across the scene load so it can fade back out afterwards.
		DontDestroyOnLoad(gameObject);
		gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
		levelStatus = (LevelStatus)FindObjectOfType(typeof(LevelStatus));
		progressBarGUI = (gameStatus != null) ? gameStatus.mainMenu.progressBarGUI : levelStatus.intro.progressBarGUI;
		originalPixelRect = (gameStatus != null) ? gameStatus.mainMenu.originalPixelRect : levelStatus.intro.originalPixelRect;
		// Settings come from GameStatus when one exists, otherwise from the LevelStatus intro.
		guiMult = (gameStatus != null) ? GameStatus.guiMult : levelStatus.intro.guiMult;
		guiSkin = (gameStatus != null) ? gameStatus.mainMenu.guiSkin : levelStatus.intro.introGuiSkin;
		guiColor = (gameStatus != null) ? gameStatus.mainMenu.guiColor : levelStatus.intro.introGuiColor;
		loadingTextGuiStyle = (gameStatus != null) ? gameStatus.mainMenu.loadingTextGuiStyle : levelStatus.intro.loadingTextGuiStyle;
		GameStatus.fade = true;
		// Stays -1 when there is no GameStatus or the scene is not listed; with duplicate entries
		// the last match wins.
		int level = -1;
		if (gameStatus != null)
		{
			for (int i = 0; i < gameStatus.levels.Length; i++)
			{
				if (gameStatus.levels[i].level == loadFadeLevel)
				{
					level = i;
				}
			}
		}
		//Make the texture transparent.
		Color color = GetComponent<GUITexture>().color;
		color.a = 0;
		GetComponent<GUITexture>().color = color;
		//Make the texture fade to opaque.
		yield return StartCoroutine(FadeInOut(true));
		// Adverts are only tried for listed levels. The wait below ends only when
		// GameStatus.isAdShown is cleared elsewhere.
		if (level >= 0 && Vungle.isAdvertAvailable())
		{
			GameStatus.isAdShown = true;
			Vungle.playAdWithOptions();
		}
		if (GameStatus.isAdShown)
		{
			while (GameStatus.isAdShown)
			{
				yield return null;
			}
		}
		if (!Application.HasProLicense())
		{
			// Without a Pro license the load is synchronous, so no progress is known; setting
			// percents to 0 makes OnGUI show a plain "Loading..." text.
			percents = 0;
			Application.LoadLevel(loadFadeLevel);
		}
		else
		{
			// The label reads "Loading level 45%" when an additional scene will follow, otherwise
			// "Loading 45%".
			loadText = ((level >= 0 && gameStatus.levels[level].additionalLevel != string.Empty) ? " level " : " ");
			//Load the next scene asynchronously.
			AsyncOperation async = Application.LoadLevelAsync(loadFadeLevel);
			while (!async.isDone)
			{
				// Progress 0.453 gives 45.
				percents = Mathf.RoundToInt(async.progress * 100);
				
				if (progressBarGUI != null)
				{
					progressBarGUI.enabled = true;
					Rect inset = progressBarGUI.pixelInset;
					// The bar grows from its left edge: with xMin 10, width 200 and progress 0.5,
					// xMax becomes 110.
					inset.xMax = originalPixelRect.xMin + async.progress * originalPixelRect.width;
					progressBarGUI.pixelInset = inset;
				}
				
				yield return null;
			}
			if (progressBarGUI != null)
			{
				progressBarGUI.enabled = false;
			}
		}
		percents = -1;
		if (level >= 0 && gameStatus.levels[level].additionalLevel != string.Empty)
		{
			// A quest index of -1 becomes 0 for levels set to run their first quest.
			int questIndex = (GameStatus.currQuestIndex == -1 && gameStatus.levels[level].runFirstQuestOnStart) ? 0 : GameStatus.currQuestIndex;
			if (!gameStatus.arcadeMode)
			{
				bool hasSavedAddLevel;
				if (gameStatus.resumeGame && gameStatus.resume)
				{
					hasSavedAddLevel = PlayerPrefs.HasKey("resumeAddLevel");
				}
				else
				{
					// Quest 0 never looks up a saved key. Other quests check a key built from the
					// level and quest, e.g. "2-1AddLevel".
					hasSavedAddLevel = !(questIndex == 0);
					if (hasSavedAddLevel)
					{
						hasSavedAddLevel = PlayerPrefs.HasKey(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(level, "-"), questIndex), "AddLevel"));
					}
				}
				if (hasSavedAddLevel)
				{
					// When not resuming, endless mode uses "endlessAddLevel". Otherwise the
					// quest's own additionalLevel is used, or the saved key if that is empty. When
					// resuming, the resumed quest's additionalLevel is used only if it is set and
					// resumeQuestState is 1; otherwise "resumeAddLevel" is used.
					GameStatus.addLevel = (!gameStatus.resumeGame || !gameStatus.resume) ? (!gameStatus.endless ? ((!(gameStatus.levels[level].quests[questIndex].additionalLevel != string.Empty)) ? PlayerPrefs.GetString(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(level, "-"), questIndex), "AddLevel"), string.Empty) : gameStatus.levels[level].quests[questIndex].additionalLevel) : PlayerPrefs.GetString("endlessAddLevel", string.Empty)) : ((!(gameStatus.levels[PlayerPrefs.GetInt("resumeLevelIndex")].quests[PlayerPrefs.GetInt("resumeQuestIndex")].additionalLevel != string.Empty) || PlayerPrefs.GetInt("resumeQuestState") != 1) ? PlayerPrefs.GetString("resumeAddLevel", string.Empty) : gameStatus.levels[PlayerPrefs.GetInt("resumeLevelIndex")].quests[PlayerPrefs.GetInt("resumeQuestIndex")].additionalLevel);
					// Holds the saved value only in the cases where addLevel took the quest's own
					// scene, and is empty otherwise.
					GameStatus.currAddLevel = (!gameStatus.resumeGame || !gameStatus.resume) ? (!gameStatus.endless ? ((!(gameStatus.levels[level].quests[questIndex].additionalLevel != string.Empty)) ? string.Empty : PlayerPrefs.GetString(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(level, "-"), questIndex), "AddLevel"), string.Empty)) : string.Empty) : ((!(gameStatus.levels[PlayerPrefs.GetInt("resumeLevelIndex")].quests[PlayerPrefs.GetInt("resumeQuestIndex")].additionalLevel != string.Empty) || PlayerPrefs.GetInt("resumeQuestState") != 1) ? string.Empty : PlayerPrefs.GetString("resumeAddLevel", string.Empty));
				}
				else
				{
					GameStatus.addLevel = gameStatus.levels[level].additionalLevel;
				}
			}
			else
			{
				GameStatus.addLevel = gameStatus.levels[level].additionalLevel;
			}
			// The additive scene finishes loading before the fade-out begins.
			yield return StartCoroutine(gameStatus.LoadLevelAdditive(GameStatus.addLevel));
		}
		yield return StartCoroutine(FadeInOut(false));
		GameStatus.fade = false;
		// Destroy takes effect at the end of the frame, so the component lookup below still works.
		Destroy(gameObject);
		if (loadFadeTexture)
		{
			Destroy(GetComponent<GUITexture>().texture);
		}
	}

	public virtual IEnumerator FadeInOut(bool fade)
	{
		// The timer restarts on each call, so fade-in and fade-out each last loadFadeLength.
		time = 0;
		while (time < loadFadeLength)
		{
			// While an advert is showing or the game is paused, deltaTime cannot drive the fade,
			// so it jumps straight to its end alpha.
			if (GameStatus.isAdShown || Time.timeScale == 0)
			{
				int color2 = (!fade) ? 0 : 1;
                Color color3 = GetComponent<GUITexture>().color;
                color3.a = color2;
				GetComponent<GUITexture>().color = color3;
				yield break;
			}
			time += Time.deltaTime;
			//Fade the texture in or out.
			Color color = GetComponent<GUITexture>().color;
            // With loadFadeLength 2 and time 0.5, alpha is 0.25 fading in and 0.75 fading out.
            float alpha = (!fade) ? Mathf.InverseLerp(loadFadeLength, 0, time) : Mathf.InverseLerp(0, loadFadeLength, time);
            color.a = alpha;
            GetComponent<GUITexture>().color = color;
			yield return null;
		}
		// Sets the exact end alpha, since the last step may stop short. This is also the only step
		// when loadFadeLength is 0 or less.
		int endAlpha = (!fade) ? 0 : 1;
        Color endColor = GetComponent<GUITexture>().color;
        endColor.a = endAlpha;
		GetComponent<GUITexture>().color = endColor;
	}

	public virtual void OnGUI()
	{
		if (percents >= 0)
		{
			GUI.skin = guiSkin;
			GUI.color = guiColor;
			GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, new Vector3(guiMult, guiMult, 1));
			// The GUI matrix scales by guiMult, so sizes are divided by it to fill the bottom
			// tenth of the screen. The string style is looked up by name in the current skin.
			GUI.Label(new Rect(0, Screen.height / guiMult * 0.9f, Screen.width / guiMult, Screen.height / guiMult * 0.1f), !Application.HasProLicense() ? "Loading..." : RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Loading", loadText), percents.ToString()), "%"), (GUIStyle)loadingTextGuiStyle);
		}
	}
	
}

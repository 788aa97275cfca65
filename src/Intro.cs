using UnityEngine;

/// <summary>
/// These are serialized intro settings for a level. The NonSerialized fields are filled at runtime
/// and are not stored with the scene.
/// </summary>
[System.Serializable]
public class Intro
{
	public IntroType introType = IntroType.NoIntro;
	public bool introOnLevelStart = true;
	public bool isIntroLevel = false;
	/// <summary>
	/// This is the scene name loaded after an intro level. It must match a scene added to the
	/// build.
	/// </summary>
	public string introNextLevel = "StartMenu";
	public GUISkin introGuiSkin;
	public Color introGuiColor = Color.white;
	public Color introFadeColor = Color.black;
	public Texture2D introFadeTexture;
	public float introFadeTime = 1f;
	/// <summary>
	/// This reference resolution sits beside guiMult and originalPixelRect, which hold runtime
	/// scaling state.
	/// </summary>
	public Vector2 originalRes = new Vector2(1024, 600);
	public string loadingTextGuiStyle = "loadingText";//Имя стиля к тексту загрузки
		
//Прогрессбар загрузки уровня
	public GameObject introProgressBarPrefab;
	//Путь к интро-фильму, воспроизводимому на iOS-платформах
	public string iPhoneMoviePath = "Intro.mp4";
	
	[System.NonSerialized]
	public Texture2D backdropTexture;//Подложка, загружается скриптом
	[System.NonSerialized]
	public GameObject movieAudioObj;
	public Transform introCamera;
	
	public float introTime;
	public bool hidePlayer;
	//Название дополнительного уровня для предзагрузки
	public string additionalLevel = string.Empty;
	
	//Обьект, отображаемый как прогрессбар
	[System.NonSerialized]
	public GameObject progressBar;
	[System.NonSerialized]
	public GUITexture progressBarGUI;
	[System.NonSerialized]
	public Rect originalPixelRect;
	[System.NonSerialized]
	public float guiMult = 1f;
}

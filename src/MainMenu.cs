/*
 * Serializable menu settings shared by the GUI: skins, colours, fade settings, layout sizes, style
 * names, credits and the game-over choice. It also holds fields that are set only at run time.
 */
using UnityEngine;
using System;

[Serializable]
public class MainMenu
{
    public GUISkin phoneSkin ;
    public GUISkin tabletSkin ;
    public Color guiColor = UnityEngine .Color .white ;
    public Color fadeColor = UnityEngine .Color .black ;
    public Texture2D fadeTexture ;
    public float fadeTime = 1.0f ;
    public Vector2 originalRes = new Vector2(1024, 768) ;
    /// <summary>
    /// GUIScaling uses this for any text whose own fontSize is 0 or less, before multiplying by the
    /// scale factor.
    /// </summary>
    public int defaultFontSize = 20 ;
    public float menuWidth = 520 ;
    public float menuHeight = 480 ;
    public string gameTitle = "Shooter Engine 2.5" ;
    public string titlesGuiStyle = "mainMenuTitle" ;
    public string textGuiStyle = "menuText" ;
    public string backGuiStyle = "background" ;
    public string loadingTextGuiStyle = "loadingText" ;
    public int quitButtonStyleIndex ;
    public GameObject progressBarPrefab ;
    public string pauseFilterEffect = "PauseMenuEffect" ;
    public Texture2D alternateBackground ;
    public WhenGameOver whenGameOver = WhenGameOver.RestartLevelMenu ;
    public string[] credits = new string[]{"Developer - http://alveren.com", "You can support further development,", "and receive content updates,", "buying Donate version of the game!"} ;
    public string creditsButtonText = "Occupation Donate page at Google Play" ;
    public string creditsUrl = "https://play.google.com/store/apps/details?id=com.alveren.OccDonate" ;
    public Texture[] creditIcons ;
    /// <summary>
    /// guiSkin is read by GUIButton, which applies it whenever it is not null.
    /// </summary>
    [NonSerialized]
    public GUISkin guiSkin ;
    [NonSerialized]
    public GameObject progressBar ;
    [NonSerialized]
    public GUITexture progressBarGUI ;
    [NonSerialized]
    public Rect originalPixelRect ;
    /// <summary>
    /// Starts at -1, below any real percentage.
    /// </summary>
    [NonSerialized]
    public int percents = - 1 ;
}

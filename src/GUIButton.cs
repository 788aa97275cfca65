/*
 * Draws one IMGUI button centred on a screen-fraction position, with x and y clamped to 0..1. When
 * clicked, it broadcasts message to target and its children. It appears only in the pause state
 * chosen by showWhenPaused, judged by timeScale being zero. Its skin and colour come from the main
 * menu settings of the GameStatus found in Awake.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Button")]
public class GUIButton : MonoBehaviour
{
    public float x = 0.5f ;
    public float y = 0.5f ;
    public float buttonWidth = 64 ;
    public float buttonHeight = 64 ;
    public string text ;
    public Texture texture ;
    public string guiStyle = "button" ;
    public bool showWhenPaused ;
    public GameObject target ;
    public string message = "InGameMenu" ;
    private GameStatus gameStatus ;
    public virtual void Awake ()
    {
        // OnGUI reads gameStatus.mainMenu directly, so a GameStatus must exist in the scene.
        gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
    }
    
    public virtual void OnGUI ()
    {
        // Returns while running if showWhenPaused is set, and while paused if it is not.
        if (Time.timeScale != 0 ? showWhenPaused : !showWhenPaused)
        {
            return;
        }
        if (gameStatus.mainMenu.guiSkin != null)
        {
            GUI.skin = gameStatus.mainMenu.guiSkin;
        }
        GUI.color = gameStatus.mainMenu.guiColor;
        // Text wins: the texture button is drawn only when text is empty. With x 0.5 on a
        // 1024-wide screen and width 64, the left edge is at 480.
        if (text != string.Empty && GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f, Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f, buttonWidth, buttonHeight), new GUIContent (text), guiStyle))
        {
            if (target != null && message != string.Empty)
            {
                target.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
            }
        }
        else if (text == string.Empty && texture != null && GUI.Button(new Rect(Mathf.Clamp01(x) * Screen.width - buttonWidth * 0.5f, Mathf.Clamp01(y) * Screen.height - buttonHeight * 0.5f, buttonWidth, buttonHeight), new GUIContent (texture), guiStyle) && target != null && message != string.Empty)
        {
            target.BroadcastMessage(message, SendMessageOptions.DontRequireReceiver);
        }
    }
}

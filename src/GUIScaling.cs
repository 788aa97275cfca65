using UnityEngine;
using System;


[Serializable]
[AddComponentMenu("Shooter Engine/GUI/GUI Scaling")]
public class GUIScaling : MonoBehaviour
{
    public GUIText[] texts ;
    public GUITexture[] textures ;
    public Joystick[] joysticks ;
    private GameStatus gameStatus ;
    private Vector3[] positions ;
    /// <summary>
    /// Scaling happens once on Awake. It is skipped entirely without a GameStatus or when the
    /// multiplier is already 1.
    /// </summary>
    public virtual void Awake ()
    {
        gameStatus = (GameStatus)FindObjectOfType(typeof(GameStatus));
        // Empty arrays are filled with all matching children, inactive ones included.
        if (texts.Length == 0)
        {
            texts = gameObject.GetComponentsInChildren<GUIText>(true);
        }
        if (textures.Length == 0)
        {
            textures = gameObject.GetComponentsInChildren<GUITexture>(true);
        }
        if (joysticks.Length == 0)
        {
            joysticks = gameObject.GetComponentsInChildren<Joystick>(true);
        }
        // The screen spots, kept before the sticks fold theirs into their insets (Joystick.Start).
        positions = Array.ConvertAll(textures, texture => texture.transform.position);
        if (gameStatus == null || GameStatus.guiMult == 1.0f)
        {
            return;
        }
        gameStatus.CalculateGUIMult();
        ScaleGUI(GameStatus.guiMult);
    }
    
    public virtual void ScaleGUI (float mult )
    {
        GUIText[] guiTexts = texts;
        {
            int textCount = guiTexts.Length;
            for (int i = 0; i < textCount; ++i)
            {
                Vector2 offsetX = guiTexts [i].pixelOffset;
                offsetX.x *= mult;
                guiTexts [i].pixelOffset = offsetX;
                Vector2 offsetY = guiTexts [i].pixelOffset;
                offsetY.y *= mult;
                guiTexts [i].pixelOffset = offsetY;
                // A font size of 0 means the default, so the menu default size is scaled instead.
                // Example: 20 × 1.5 = 30.
                float floatFont = (guiTexts [i].fontSize <= 0 ? gameStatus.mainMenu.defaultFontSize : guiTexts [i].fontSize) * mult;
                guiTexts [i].fontSize = Mathf.RoundToInt(floatFont);
            }
        }
        GUITexture[] guiTextures = textures;
        {
            int textureCount = guiTextures.Length;
            for (int i = 0; i < textureCount; ++i)
            {
                // Position and size are multiplied by mult, all but a stick's folded screen spot, which follows the
                // height (below). Calling this twice scales twice.
                Rect insetX = guiTextures [i].pixelInset;
                insetX.x *= mult;
                guiTextures [i].pixelInset = insetX;
                Rect insetY = guiTextures [i].pixelInset;
                insetY.y *= mult;
                // A stick folds its screen spot into its inset at Start (its transform is then at 0): that part
                // follows the height from the last size (savedRes), not mult (the width's), as a fresh level has it.
                if (guiTextures [i].transform.position.y == 0)
                {
                    insetY.y += positions [i].y * (Screen.height - GameStatus.savedRes.height * mult);
                }
                guiTextures [i].pixelInset = insetY;
                Rect insetWidth = guiTextures [i].pixelInset;
                insetWidth.width *= mult;
                guiTextures [i].pixelInset = insetWidth;
                Rect insetHeight = guiTextures [i].pixelInset;
                insetHeight.height *= mult;
                guiTextures [i].pixelInset = insetHeight;
            }
        }
    }
    
    /// <summary>
    /// Restarts each joystick so it recalculates its layout.
    /// </summary>
    public virtual void ScaleSticks ()
    {
        Joystick[] sticks = joysticks;
        {
            int count = sticks.Length;
            for (int i = 0; i < count; ++i)
            {
                sticks [i].Start();
            }
        }
    }
}

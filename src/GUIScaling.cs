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
        {
            for (int i = 0; i < texts.Length; ++i)
            {
                Vector2 offsetX = texts [i].pixelOffset;
                offsetX.x *= mult;
                texts [i].pixelOffset = offsetX;
                Vector2 offsetY = texts [i].pixelOffset;
                offsetY.y *= mult;
                texts [i].pixelOffset = offsetY;
                // A font size of 0 means the default, so the menu default size is scaled instead.
                // Example: 20 × 1.5 = 30.
                float floatFont = (texts [i].fontSize <= 0 ? gameStatus.mainMenu.defaultFontSize : texts [i].fontSize) * mult;
                texts [i].fontSize = Mathf.RoundToInt(floatFont);
            }
        }
        {
            for (int i = 0; i < textures.Length; ++i)
            {
                // Position and size are multiplied by mult, all but a stick's folded screen spot, which follows the
                // height (below). Calling this twice scales twice.
                Rect insetX = textures [i].pixelInset;
                insetX.x *= mult;
                textures [i].pixelInset = insetX;
                Rect insetY = textures [i].pixelInset;
                insetY.y *= mult;
                // A stick folds its screen spot into its inset at Start (its transform is then at 0): that part
                // follows the height from the last size (savedRes), not mult (the width's), as a fresh level has it.
                if (textures [i].transform.position.y == 0)
                {
                    insetY.y += positions [i].y * (Screen.height - GameStatus.savedRes.height * mult);
                }
                textures [i].pixelInset = insetY;
                Rect insetWidth = textures [i].pixelInset;
                insetWidth.width *= mult;
                textures [i].pixelInset = insetWidth;
                Rect insetHeight = textures [i].pixelInset;
                insetHeight.height *= mult;
                textures [i].pixelInset = insetHeight;
            }
        }
    }
    
    /// <summary>
    /// Restarts each joystick so it recalculates its layout.
    /// </summary>
    public virtual void ScaleSticks ()
    {
        {
            for (int i = 0; i < joysticks.Length; ++i)
            {
                joysticks [i].Start();
            }
        }
    }
}

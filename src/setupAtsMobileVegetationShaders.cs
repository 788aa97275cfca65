/*
 * Sets two global shader values once in Start. Every frame it sets the global _GrassWind color:
 * wind's xyz scaled by a sine of real time times grassWindFrequency, with alpha kept at wind.w.
 */
using System;
using UnityEngine;

[Serializable]
public class setupAtsMobileVegetationShaders : MonoBehaviour
{
    public Color vertexLitTranslucencyColor = new Color(0.73f, 0.85f, 0.4f);
    public float vertexLitWaveScale = 2;
    public Vector4 wind = new Vector4(0.85f, 0.075f, 0.4f, 0.5f);
    public float grassWindFrequency = 1.5f;
    private Color grassWindRGBA;

    public virtual void Start()
    {
        Shader.SetGlobalColor("_VertexLitTranslucencyColor", vertexLitTranslucencyColor);
        Shader.SetGlobalFloat("_VertexLitWaveScale", vertexLitWaveScale);
    }

    public virtual void Update()
    {
        // Vector4 converts to Color implicitly. With frequency 1.5 the sine repeats about every
        // 4.19 seconds, so red swings between -0.85 and 0.85. realtimeSinceStartup ignores
        // timeScale.
        grassWindRGBA = wind * Mathf.Sin(Time.realtimeSinceStartup * grassWindFrequency);
        grassWindRGBA.a = wind.w;
        Shader.SetGlobalColor("_GrassWind", grassWindRGBA);
    }
}

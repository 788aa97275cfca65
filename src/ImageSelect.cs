/*
 * One aspect-ratio threshold and the image GUITextureSelector uses at or above it.
 */
using UnityEngine;
using System;


[Serializable]
public class ImageSelect
{
    public float aspectRatio = 1.3333f ;
    public Texture image ;
}

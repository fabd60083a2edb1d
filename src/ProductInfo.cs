/*
 * Holds a product's name, description and video clip as Unity-serializable data.
 */
using System;
using UnityEngine;
using UnityEngine.Video;

[Serializable]
public class ProductInfo
{
    public enum Product
    {
        A, B, C
    }

    public string name;
    /// <summary>
    /// Inspector text box grows from 3 to 10 lines.
    /// </summary>
    [TextArea(3, 10)]
    public string description;
    public VideoClip videoClip;
}

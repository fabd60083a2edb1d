/*
 * Holds one animation state as plain serializable data: its sprite frames, curve and object-active
 * lists, frame rate, length and loop flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
/// <summary>
/// 编辑器状态栏内转换出的Clip类，包括最重要的曲线信息。
/// </summary>
public class AnimationStateData
{
    public string stateName;
    public Sprite[] sprites;
    public List<AnimationCurveData> curves;
    public List<GameObjectActiveData> gameObjectActives;
    public float frameRate;
    public float length;
    public bool isLoop;
}

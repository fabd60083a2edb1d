/*
 * Pairs a path string with a curve for its active state.
 */
using System;
using UnityEngine;

[Serializable]
public class GameObjectActiveData
{
    public string path;
    public AnimationCurve activeCurve;
}

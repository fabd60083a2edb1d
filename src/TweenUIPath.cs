/*
 * Asset holding an ordered list of Vector3 points, created from the Unity asset menu.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[CreateAssetMenu(fileName = "TweenUIPathScriptableObject", menuName = "TweenUIPathScriptableObject", order = 6)]
public class TweenUIPath : ScriptableObject
{
    public List<Vector3> Paths = new List<Vector3>();
}

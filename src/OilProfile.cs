/*
 * Inspector data for oil objects, as its headers label it: a delay before the oil starts to
 * disappear, the time for alpha to reach zero, and separate prefab lists for dead, hit and
 * shuriken dash oil.
 */
using System.Collections.Generic;
using UnityEngine;

public class OilProfile : ScriptableObject
{
    [Header("사라지기 시작하는데 걸리는 시간")]
    public float disappearTime = 2f;
    [Header("alpha가 0까지 내려가는 시간")]
    public float alphaTime = 1f;
    [Header("Dead Oil 프리팹들")]
    public List<GameObject> deadOilObjects = new List<GameObject>();
    [Header("Hit Oil 프리팹들")]
    public List<GameObject> hitOilObjects = new List<GameObject>();
    [Header("Shuriken Dash Oil 프리팹들")]
    public List<GameObject> shurikenDashOilObjects = new List<GameObject>();
}

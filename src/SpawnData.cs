/*
 * Serializable data grouping a phase object with lists of enemy state machines and 2D spawn
 * points.
 */
using System.Collections.Generic;
using UnityEngine;
using Enemy.StateMachine;

[System.Serializable]
public class SpawnData
{
    [SerializeField]
    public GameObject Phase;
    [SerializeField]
    public List<EnemyStateMachine> EnemyPrefab = new List<EnemyStateMachine>();
    [SerializeField]
    public List<Vector2> SpawnPoint = new List<Vector2>();
}

/*
 * Serializable record pairing an enemy's state machine with its respawn position and prefab.
 */
using Enemy.StateMachine;
using UnityEngine;

[System.Serializable]
public class EnemyData
{
    public EnemyStateMachine stateMachine;
    public Vector3 respawnPosition;
    public GameObject prefab;
}

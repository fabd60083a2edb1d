/*
 * Holds serializable data pairing a Transform with a distance and a wait time.
 */
using UnityEngine;

[System.Serializable]
public class TimeAttackTriggerTarget
{
    public Transform Transform;
    public float Distance;
    public float WaitTime;
}

/*
 * On enable, sets each listed particle system's start rotation to this object's local Z angle,
 * converted from degrees to radians.
 */
using System;
using UnityEngine;

public class EffectRotation : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem[] mainModules;

    [Obsolete]
    private void OnEnable()
    {
        for (int i = 0; i < mainModules.Length; i++)
        {
            mainModules[i].startRotation = transform.localEulerAngles.z * Mathf.Deg2Rad;
        }
    }
}

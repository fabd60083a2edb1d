/*
 * Unity component that holds one inspector-set value and defines no behavior.
 */
using UnityEngine;

public class Fog : MonoBehaviour
{
    /// <summary>
    /// Range clamps only the inspector slider to 0–1, not values set from code.
    /// </summary>
    [SerializeField, Range(0, 1)] private float decreaseSpeedAmount;
}

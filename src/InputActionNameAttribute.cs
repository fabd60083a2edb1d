/*
 * Marker property attribute with no data.
 */
using UnityEngine;

public class InputActionNameAttribute : PropertyAttribute
{
    public InputActionNameAttribute() { }
}

/*
 * Marker property attribute with no data.
 */
using UnityEngine;

public class CompositePartAttribute : PropertyAttribute
{
    public CompositePartAttribute() { }
}

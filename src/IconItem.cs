/*
 * Unity component that exposes one UI Image field, which Unity serializes and shows in the
 * inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class IconItem : MonoBehaviour
{
    public Image Icon;
}

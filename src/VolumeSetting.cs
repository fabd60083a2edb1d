/*
 * Declares VolumeSetting, a MonoBehaviour with no members and no behavior.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class VolumeSetting : MonoBehaviour
{
}

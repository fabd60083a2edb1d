/*
 * An empty abstract generic MonoBehaviour with no members of its own.
 */
using FMODUnity;
using UnityEngine;

public abstract class ObjectEmitter<T> : MonoBehaviour
{
}

/*
 * Declares an empty abstract generic component base deriving from MonoBehaviour.
 */
using UnityEngine;

public abstract class EnemyEmitter<T> : MonoBehaviour
{
    
}

using UnityEngine;

/// <summary>
/// Base of the game's one-of-a-kind behaviours. Instance is null until the object wakes, and null
/// again once that object is destroyed.
/// </summary>
public abstract class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    public static T Instance
    {
        get
        {
            // Unity's == turns true for a destroyed object, so a destroyed instance reads as null.
            if (instance == null)
            {
                return null;
            }

            return instance;
        }
    }

    protected virtual void Awake()
    {
        instance = this as T;
    }

    protected virtual void OnDisable()
    {
    }
}

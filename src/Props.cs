using System;
using UnityEngine;

/// <summary>
/// A background prop and the transform it moves with.
/// </summary>
[Serializable]
public class Props
{
    public Transform transform;
}

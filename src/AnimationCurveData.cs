/*
 * Holds one curve with its path, property name and owning type. Unity cannot serialize a Type, so
 * the assembly-qualified name is stored and resolved lazily through the type property.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationCurveData
{
    public string path;
    public string propertyName;
    [SerializeField] string typeAssemblyQualifiedName;
    public AnimationCurve curve;

    [NonSerialized] private Type _cachedType;
    public Type type
    {
        get
        {
            if (_cachedType == null && !string.IsNullOrEmpty(typeAssemblyQualifiedName))
                _cachedType = Type.GetType(typeAssemblyQualifiedName);
            return _cachedType;
        }
        set
        {
            _cachedType = value;
            typeAssemblyQualifiedName = value != null ? value.AssemblyQualifiedName : null;
        }
    }
}

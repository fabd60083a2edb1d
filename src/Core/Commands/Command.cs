/*
 * Abstract ScriptableObject base whose subclasses implement a generic Execute.
 */
using UnityEngine;

    [System.Serializable]
    public abstract class Command : ScriptableObject
    {
        public bool IgnoreSkip;
        
        /// <summary>
        /// T is unconstrained, so implementations accept an argument of any type.
        /// </summary>
        public abstract void Execute<T>(T type);
    }
